/*
 * In the model step, the operation registers itself for visualization and then uses the booster.
 * Its view step has nothing to animate, so it fires the caller's callback and then the final
 * callback right away.
 */
using System;
using ValviNia.Game.Boosters;

namespace ValviNia.Game.Operations
{
    /// <summary>
    /// Uses a booster; the hint stops first, since the booster moves or destroys pieces.
    /// </summary>
    public class BoosterOperation : Operation
    {
        private readonly IBooster _booster;
        private readonly Operator _operator;
        private readonly Hint _hint;

        public BoosterOperation(IBooster booster, Operator @operator, Hint hint)
        {
            _booster = booster;
            _operator = @operator;
            _hint = hint;
        }

        public override void UpdateModel()
        {
            _operator.AddToVisualization(this);
            _hint.Stop();
            // Use gets no callback, so nothing here waits for the booster to finish.
            _booster.Use();
        }

        public override void UpdateView(Action callback = null)
        {
            callback?.Invoke();
            FireFinalCallback();
        }

        public class Factory : Zenject.Factory<IBooster, BoosterOperation>
        {
        }
    }
}
