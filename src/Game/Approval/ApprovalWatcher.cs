/*
 * Picks praise messages from cascades and shows them in step with damage events.
 * OnCombinationsFound counts combinations since the field last settled, and for long streaks or
 * special combinations it queues a pair of streak number and message index. OnViewDamaged counts
 * damage events while anything is queued and shows each entry whose streak number matches that
 * count. OnFieldStable restarts the combination count.
 */
using ValviNia.Game.Combinations;
using ValviNia.Game.Signals;
using System.Collections.Generic;
using System.Linq;
using Zenject;
using ValviNia.Signals;

namespace ValviNia.Game.Approval
{
    public class ApprovalWatcher : IInitializable, System.IDisposable
    {
        readonly CombinationsFound _combinationsFound;
        readonly ViewDamaged _viewDamaged;
        readonly ViewsStable _viewsStable;
        readonly ApprovalView _view;

        int _streak = 0;
        int _damageStreak = 0;
        /// <summary>
        /// Key is the combination count when the entry was queued; Value is the index passed to
        /// ApprovalView.Show.
        /// </summary>
        List<KeyValuePair<int, int>> _queue = new List<KeyValuePair<int, int>>();

        public ApprovalWatcher(CombinationsFound combinationsFound, ViewsStable viewsStable, ApprovalView view, ViewDamaged viewDamaged)
        {
            _combinationsFound = combinationsFound;
            _viewsStable = viewsStable;
            _view = view;
            _viewDamaged = viewDamaged;
        }

        public void Initialize()
        {
            _viewDamaged.Listen(OnViewDamaged);
            _combinationsFound.Listen(OnCombinationsFound);
            _viewsStable.Listen(OnFieldStable);
        }

        public void Dispose()
        {
            _viewDamaged.Unlisten(OnViewDamaged);
            _combinationsFound.Unlisten(OnCombinationsFound);
            _viewsStable.Unlisten(OnFieldStable);
        }
        
        private void OnViewDamaged(int score)
        {
            // With nothing queued, the damage count is not advanced.
            if (_queue.Count <= 0) return;

            _damageStreak++;

            for (int j = _queue.Count - 1; j >= 0; j--) {
                var item = _queue[j];

                if (item.Key != _damageStreak) continue;

                _view.Show(item.Value);

                // The loop walks back, so removing an entry shifts none of those still to be
                // checked, and entries with the same wave number all show.
                _queue.Remove(item);

                // An empty queue restarts the damage count, so the next queued entries are matched
                // from 1 again.
                if (_queue.Count <= 0)
                    _damageStreak = 0;
            }
        }
        
        private void OnFieldStable()
        {
            _streak = 0;
        }

        private void OnCombinationsFound(CombinationsContainer container)
        {
            _streak++;

            // Checked in priority order, each call queuing at most one entry: SwapDoubleSuperLong
            // gives 5 and Candypocalypse gives 4. Otherwise the streak alone gives 3 from 6 on, 2
            // at 5 and 1 at 4; for example, a plain fifth combination queues (5, 2).
            if (container.Combinations.ContainsKey(CombinationType.SwapDoubleSuperLong))
            {
                _queue.Add(new KeyValuePair<int, int>(_streak, 5));
                return;
            }

            if (container.Candypocalypse)
            {
                _queue.Add(new KeyValuePair<int, int>(_streak, 4));
                return;
            }
            
            if (_streak >= 6)
                _queue.Add(new KeyValuePair<int, int>(_streak, 3));
            else if (_streak >= 5)
                _queue.Add(new KeyValuePair<int, int>(_streak, 2));
            else if (_streak >= 4)
                _queue.Add(new KeyValuePair<int, int>(_streak, 1));
        }
    }
}
