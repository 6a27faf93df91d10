using System;
using System.Collections.Generic;
using ValviNia.Game.Items.Model;

namespace ValviNia.Game.Operations
{
    /// <summary>
    /// Returns every item of the board to its pool; the view releases their views.
    /// </summary>
    public class ClearFieldOperation : Operation
    {
        private readonly Field.Field _field;
        private readonly Field.Field.View _view;
        private readonly Operator _operator;
        private List<Item> _items;

        public ClearFieldOperation(Field.Field field, Field.Field.View view, Operator @operator)
        {
            _field = field;
            _view = view;
            _operator = @operator;
        }

        public override void UpdateModel()
        {
            _operator.AddToVisualization(this);
            _items = _field.GetAllItemsAndBottoms();
            _field.Clear();
        }

        public override void UpdateView(Action callback = null)
        {
            foreach (var item in _items)
            {
                var view = _view[item];
                if (view != null) view.RequestRelease();
            }
            callback?.Invoke();
            FireFinalCallback();
        }

        public class Factory : Zenject.Factory<ClearFieldOperation>
        {
        }
    }
}
