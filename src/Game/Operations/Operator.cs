/*
 * Operations join a first-in, first-out queue during their UpdateModel. VisualizeAll starts
 * playing them, and each operation's FireFinalCallback starts the next one through its Finished
 * hook. Once the queue is empty, Visualizing clears and OnVisualizationComplete fires.
 */
using System;
using System.Collections.Generic;
using Zenject;

namespace ValviNia.Game.Operations
{
    /// <summary>
    /// Queues operations whose model is already changed and plays their views one after another.
    /// </summary>
    public class Operator
    {
        private readonly DiContainer _container;
        private readonly Queue<Operation> _operations = new Queue<Operation>();

        public event Action OnVisualizationComplete;

        public bool Visualizing { get; private set; }

        /// <summary>
        /// True only when nothing waits and nothing plays. Visualizing stays true while the last
        /// view plays, because it clears only in the call that follows.
        /// </summary>
        public bool Empty
        {
            get { return _operations.Count == 0 && !Visualizing; }
        }

        public Operator(DiContainer container)
        {
            _container = container;
        }

        public TFactory GetFactory<TFactory>()
        {
            return _container.Resolve<TFactory>();
        }

        public void AddToVisualization(Operation operation)
        {
            _operations.Enqueue(operation);
        }

        /// <summary>
        /// Does nothing while already playing: operations queued meanwhile are played in turn.
        /// </summary>
        public void VisualizeAll()
        {
            if (Visualizing) return;
            Visualizing = true;
            VisualizeNext();
        }

        private void VisualizeNext()
        {
            if (_operations.Count == 0)
            {
                // Cleared before the event, so a handler can queue more work and call VisualizeAll
                // again.
                Visualizing = false;
                if (OnVisualizationComplete != null) OnVisualizationComplete();
                return;
            }
            var operation = _operations.Dequeue();
            // Set before UpdateView, because an operation with nothing to show finishes inside
            // UpdateView itself.
            operation.Finished = VisualizeNext;
            operation.UpdateView();
        }
    }
}
