using System;
using System.Collections.Generic;
using System.Linq;
using ValviNia.Game.Items.Model;

namespace ValviNia.Game.Operations
{
    /// <summary>
    /// Blows up every piece of the board; each view takes its item back to the pool when its
    /// explosion ends.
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
        }

        /// <summary>
        /// The callbacks run when the explosions end. The last view is released just after them,
        /// so a board built by a callback takes other items from the pools.
        /// </summary>
        public override void UpdateView(Action callback = null)
        {
            var views = _items.Select(item => _view[item]).Where(view => view != null).ToList();
            var left = views.Count;
            Action finish = () =>
            {
                callback?.Invoke();
                FireFinalCallback();
            };
            foreach (var view in views)
                view.Explode(() =>
                {
                    if (--left == 0) finish();
                }, 1f);
            if (views.Count == 0) finish();
        }

        public class Factory : Zenject.Factory<ClearFieldOperation>
        {
        }
    }
}
