/*
 * Shuffles every item on the field at random and animates the result. UpdateModel registers the
 * operation for visualization and lets the shuffler assign new positions. It then builds one move
 * per item, applies those moves to the model and fires NewFieldState. UpdateView replays the same
 * moves, so it needs UpdateModel to have run first.
 */
using System;
using UnityEngine;
using System.Collections.Generic;
using System.Linq;
using ValviNia.Game.Items.Model;
using ValviNia.Game.Items.View;
using ValviNia.Game.Signals;

namespace ValviNia.Game.Operations
{
    public class ShuffleOperation : Operation
    {
        private readonly NewFieldState _newFieldState;
        private readonly Shuffler _shuffler;
        private readonly Operator _operator;
        private readonly Move.Factory _move;
        private List<Item> _movedItems;
        private List<Move> _moves;

        public ShuffleOperation(Shuffler shuffler, Operator @operator, NewFieldState newFieldState,
            Move.Factory move)
        {
            _shuffler = shuffler;
            _operator = @operator;
            _newFieldState = newFieldState;
            _move = move;
        }

        public override void UpdateModel()
        {
            _operator.AddToVisualization(this);
            _movedItems = _shuffler.Shuffle();
            // Shuffle has already rewritten each item's position, so each move targets the item's
            // new cell.
            _moves = _movedItems.Select(item => _move.Create(item, item.Position)).ToList();
            foreach (var move in _moves)
                move.UpdateModel();
            _newFieldState.Fire();
        }

        public override void UpdateView(Action callback = null)
        {
            new Mover(_moves).UpdateView(() =>
            {
                // The caller's callback runs before the operation's own final callback.
                callback?.Invoke();
                FireFinalCallback();
            });
        }

        public class Factory : Zenject.Factory<ShuffleOperation>
        {
        }
    }
}
