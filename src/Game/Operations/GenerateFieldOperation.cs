/*
 * In the model step, the operation registers itself for visualization and the generator fills the
 * board model. The view step spawns and shows the views at most once, guarded by _viewGenerated,
 * and then fires the caller's callback and the final callback. GenerateView can be called earlier
 * to show the board before the operation is played.
 */
using System;
using ValviNia.Game.Field;

namespace ValviNia.Game.Operations
{
    /// <summary>
    /// Builds a new board; its views are spawned by GenerateView, or when the operation is played.
    /// </summary>
    public class GenerateFieldOperation : Operation
    {
        private readonly Generator _generator;
        private readonly Field.Field _field;
        private readonly Field.Field.View _view;
        private readonly Operator _operator;
        /// <summary>
        /// Set by GenerateView so that UpdateView does not spawn the views a second time.
        /// </summary>
        private bool _viewGenerated;

        public GenerateFieldOperation(Generator generator, Field.Field field, Field.Field.View view,
            Operator @operator)
        {
            _generator = generator;
            _field = field;
            _view = view;
            _operator = @operator;
        }

        public override void UpdateModel()
        {
            _operator.AddToVisualization(this);
            // GenerateView has to come after this, since it walks the items that the model now
            // holds.
            _generator.GenerateModel();
        }

        public void GenerateView()
        {
            _generator.GenerateView();
            // Relies on Generator.GenerateView having given every item and bottom a view, because
            // the indexer result is used directly.
            foreach (var item in _field.GetAllItemsAndBottoms())
                _view[item].Appear();
            _viewGenerated = true;
        }

        public override void UpdateView(Action callback = null)
        {
            if (!_viewGenerated) GenerateView();
            callback?.Invoke();
            FireFinalCallback();
        }

        public class Factory : Zenject.Factory<GenerateFieldOperation>
        {
        }
    }
}
