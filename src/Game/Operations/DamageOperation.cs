using System;
using System.Collections.Generic;
using ValviNia.Game.Counters;
using ValviNia.Game.Destructions;
using ValviNia.Game.Signals;

namespace ValviNia.Game.Operations
{
    /// <summary>
    /// Damages the groups in the model and fires DamageDealt, which refills the board; the view
    /// plays the groups' patterns and fires ViewDamaged with the score reached.
    /// </summary>
    public class DamageOperation : Operation
    {
        private readonly List<DestroyGroup> _groups;
        private readonly Operator _operator;
        private readonly Destroyer _destroyer;
        private readonly ScoresCounter _scores;
        private readonly DamageDealt _damageDealt;
        private readonly ViewDamaged _viewDamaged;
        private int _score;

        public DamageOperation(List<DestroyGroup> groups, Operator @operator, Destroyer destroyer,
            ScoresCounter scores, DamageDealt damageDealt, ViewDamaged viewDamaged)
        {
            _groups = groups;
            _operator = @operator;
            _destroyer = destroyer;
            _scores = scores;
            _damageDealt = damageDealt;
            _viewDamaged = viewDamaged;
        }

        public override void UpdateModel()
        {
            _operator.AddToVisualization(this);
            foreach (var group in _groups)
                group.Damage();
            _score = (int) _scores.Amount;
            _damageDealt.Fire();
        }

        public override void UpdateView(Action callback = null)
        {
            var left = _groups.Count;
            Action finish = () =>
            {
                callback?.Invoke();
                FireFinalCallback();
            };
            foreach (var group in _groups)
                _destroyer.VisualizeGroupDamage(group, () =>
                {
                    if (--left == 0) finish();
                });
            // Fired after the patterns have queued their sounds, which the match sound plays.
            _viewDamaged.Fire(_score);
            if (_groups.Count == 0) finish();
        }

        public class Factory : Zenject.Factory<List<DestroyGroup>, DamageOperation>
        {
        }
    }
}
