/*
 * Swaps two items on the field and swaps them back when the swap forms no combination. The
 * constructor records both starting positions and builds a two-move Mover before anything changes.
 * UpdateModel switches the cells, applies the moves, looks for combinations and reports them
 * through SwapComplete. A non-final swap that finds none creates a final swap of the same items,
 * which returns them to place. UpdateView animates the moves, then fires the callbacks.
 */
using System;
using System.Collections.Generic;
using ValviNia.Game.Combinations;
using ValviNia.Game.Items.Model;
using ValviNia.Game.Items.View;
using ValviNia.Game.Signals;

namespace ValviNia.Game.Operations
{
    public class SwapOperation : Operation
    {
        private readonly Combinator _combinator;
        private readonly Field.Field _model;
        private readonly Coords _firstPosition;
        private readonly Coords _secondPosition;
        private readonly Operator _operator;
        private readonly SwapComplete _swapComplete;
        private readonly Item _firstItem;
        private readonly Item _secondItem;
        private readonly bool _final;
        private readonly Mover _mover;

        private SwapOperation(Item firstItem, Item secondItem, bool final, Field.Field model, Combinator combinator,
            Operator @operator, SwapComplete swapComplete, Move.Factory move)
        {
            _firstItem = firstItem;
            _secondItem = secondItem;
            _model = model;
            _combinator = combinator;
            _operator = @operator;
            _swapComplete = swapComplete;
            // Captured before UpdateModel moves anything, so each move targets the other item's
            // original cell.
            _firstPosition = _firstItem.Position;
            _secondPosition = _secondItem.Position;
            _final = final;
            _mover = new Mover(new List<Move>
            {
                move.Create(_firstItem, _secondPosition),
                move.Create(_secondItem, _firstPosition)
            });
        }

        public override void UpdateModel()
        {
            _operator.AddToVisualization(this);
            _model.Switch(_firstPosition, _secondPosition);
            _mover.UpdateModel();

            var combinations = _combinator.FindCombinationsAfterSwap(_firstItem, _secondItem);

            if (!_final)
                _swapComplete.Fire(combinations);

            // The reverse swap has final set, so it fires no SwapComplete and cannot start another
            // reverse swap.
            if (!_final && combinations.IsEmpty())
                _operator.GetFactory<Factory>().Create(_firstItem, _secondItem, true).UpdateModel();
        }

        public override void UpdateView(Action callback = null)
        {
            _mover.UpdateView(() =>
            {
                callback?.Invoke();
                FireFinalCallback();
            });
        }

        public class Factory : Zenject.Factory<Item, Item, bool, SwapOperation>
        {
        }
    }
}
