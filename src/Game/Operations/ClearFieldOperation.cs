using System;
using System.Collections.Generic;
using System.Linq;
using ValviNia.Game.Items.Model;

namespace ValviNia.Game.Operations
{
    /// <summary>
    /// Returns every item of the board to its pool; the view blows up and releases their views.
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

        /// <summary>
        /// Every view explodes; the callbacks run once all are released, so a new board never
        /// meets a view still registered for a reused item.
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
                    view.RequestRelease();
                    if (--left == 0) finish();
                }, 1f);
            if (views.Count == 0) finish();
        }

        public class Factory : Zenject.Factory<ClearFieldOperation>
        {
        }
    }
}
