/*
 * Fits a Mover built from the given moves into the Operation protocol. UpdateModel registers this
 * operation with the Operator before the Mover changes the model, and UpdateView passes on a
 * callback that ends the operation.
 */
using System;
using System.Collections.Generic;

namespace ValviNia.Game.Operations
{
    /// <summary>
    /// Falls after a refill: the items take their new cells, then their views slide there.
    /// </summary>
    public class MoveOperation : Operation
    {
        private readonly Operator _operator;
        private readonly Mover _mover;

        /// <summary>
        /// The moves come from the factory's Create, and Zenject injects the Operator.
        /// </summary>
        public MoveOperation(List<Move> moves, Operator @operator)
        {
            _operator = @operator;
            _mover = new Mover(moves);
        }

        public override void UpdateModel()
        {
            _operator.AddToVisualization(this);
            _mover.UpdateModel();
        }

        public override void UpdateView(Action callback = null)
        {
            _mover.UpdateView(() =>
            {
                callback?.Invoke();
                // This runs after the caller's callback, so the next queued operation starts only
                // after that callback has run.
                FireFinalCallback();
            });
        }

        public class Factory : Zenject.Factory<List<Move>, MoveOperation>
        {
        }
    }
}
