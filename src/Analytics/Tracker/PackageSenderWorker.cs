using System;
using System.Linq;

namespace ValviNia.Analytics.Tracker
{
    /// <summary>
    /// Posts the oldest stored events as one packet and deletes them once the server has taken it.
    /// One packet is in flight at a time.
    /// </summary>
    public class PackageSenderWorker : IConfigurable
    {
        private readonly EventStorage _storage;
        private readonly Action<Action> _onMainThread;
        private readonly WebRequest _webRequest = new WebRequest();
        private readonly MetaAggregator _aggregator = new MetaAggregator();
        private bool _sending;

        public PackageSenderWorker(EventStorage storage, Action<Action> onMainThread)
        {
            _storage = storage;
            _onMainThread = onMainThread;
        }

        public Configuration Configuration
        {
            get { return _webRequest.Configuration; }
            set { _webRequest.Configuration = _aggregator.Configuration = value; }
        }

        public void Send()
        {
            if (_sending || Configuration == null)
                return;

            var events = _storage.Get().ToList();
            if (events.Count == 0)
            {
                // A window of entries already removed one by one is passed over.
                _storage.Delete();
                return;
            }

            _sending = true;
            _webRequest.PostPacket(_aggregator.CreatePackage(events), (error, response) => _onMainThread(() =>
            {
                _sending = false;
                if (error == null)
                    _storage.Delete();
                else
                    this.Log("Packet not sent: " + error.Message);
            }));
        }
    }
}
