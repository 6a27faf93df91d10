using System;

namespace ValviNia.Game.Operations
{
    /// <summary>
    /// A change of the board: UpdateModel changes the model at once and queues the operation on
    /// the Operator; UpdateView plays it later and ends with FireFinalCallback.
    /// </summary>
    public abstract class Operation
    {
        private Action _viewComplete;

        /// <summary>
        /// Set by the Operator to play the next queued operation.
        /// </summary>
        internal Action Finished;

        public abstract void UpdateModel();

        public abstract void UpdateView(Action callback = null);

        public Operation OnViewComplete(Action callback)
        {
            _viewComplete = callback;
            return this;
        }

        protected void FireFinalCallback()
        {
            if (_viewComplete != null) _viewComplete();
            if (Finished != null) Finished();
        }
    }
}
