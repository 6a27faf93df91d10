using System;
using UnityEngine;
using System.Collections.Generic;
using System.Linq;

namespace ValviNia.Analytics.Tracker
{
    /// <summary>
    /// Stored events live under keys event_N. New ones are written at LastEventIndex, batches are
    /// read and deleted from FirstEventIndex, and TotalEventsCount tracks how many are stored. When
    /// UseMemoryCache is set, events go to TmpCache instead.
    /// </summary>
    public class EventStorage : MonoBehaviour, IConfigurable
    {
        /// <summary>
        /// Конфигурация аналитики
        /// </summary>
        public Configuration Configuration { get; set; } 
        
        /// <summary>
        /// Индекс последнего сохраненного события
        /// </summary>
        protected int LastEventIndex
        {
            get { return CachedPlayerPrefs.GetInt("lastEventIndex"); }
            set { CachedPlayerPrefs.SetInt("lastEventIndex", value); }
        }
        
        /// <summary>
        /// Число событий в сторейдже
        /// </summary>
        protected int TotalEventsCount
        {
            get { return CachedPlayerPrefs.GetInt("totalEventsCount"); }
            set { CachedPlayerPrefs.SetInt("totalEventsCount", value); }
        }
        
        /// <summary>
        /// Индекс первого события в сторейдже
        /// </summary>
        protected int FirstEventIndex
        {
            get { return CachedPlayerPrefs.GetInt("firstEventIndex"); }
            set { CachedPlayerPrefs.SetInt("firstEventIndex", value); } 
        }
        
        /// <summary>
        /// Определяет, должны ли события сохраняться только в памяти или событие могут сохраняться для последующей отправки
        /// </summary>
        public bool UseMemoryCache;

        /// <summary>
        /// End, exclusive, of the range the last Get() read: the window end, or LastEventIndex when
        /// that is smaller. Delete() removes up to here.
        /// </summary>
        private int _fetchedTo;

        /// <summary>
        /// Добавление события в сторейдж
        /// </summary>
        /// <param name="node">событие</param>
        /// <returns>Ключ события</returns>
        public int Add(JSONNode node)
        {
            return SaveForce(node);
        }

        /// <summary>
        /// Удаление единичного события из сторейджа
        /// </summary>
        /// <param name="index">ключ события</param>
        public void Delete(int index)
        {
            // Only a key holding a non-empty value lowers TotalEventsCount, so deleting an empty
            // or absent key leaves the counters unchanged.
            if (CachedPlayerPrefs.HasKey(MakeEventName(index)) && !UseMemoryCache)
            {
                if (!string.IsNullOrEmpty(CachedPlayerPrefs.GetString(MakeEventName(index))))
                {
                    CachedPlayerPrefs.DeleteKey(MakeEventName(index));
                    this.Log(string.Format("Node {0} has been removed", index));
                    TotalEventsCount--;
                    // Once the storage is empty, both indices restart at 0, so the next event is
                    // written to event_0.
                    if (TotalEventsCount == 0)
                    {
                        LastEventIndex = 0;
                        FirstEventIndex = 0;
                    }
                }
            }
            else if (UseMemoryCache)
            {
                lock (TmpCache.Locker)
                {
                    // The memory cache keeps no counters, so only the entry itself is removed.
                    TmpCache.Cache.Remove(index);
                }
                this.Log(string.Format("Node {0} has been removed from memory", index));
            }
        }

        /// <summary>
        /// Удаление событий из сторейджа.
        /// Какая пачка событий будет удалена определяет параметр MaxPackageSize
        /// </summary>
        public void Delete()
        {
            // This removes the range that the last Get() read, so an event stored after that read
            // stays. For example, FirstEventIndex 20, size 10 and event_24 stored last cover
            // event_20 through event_24.
            int removedNodesCnt = 0;
            this.Log(string.Format("Delete nodes {0}-{1}", FirstEventIndex, _fetchedTo));
            for (int i = FirstEventIndex; i < _fetchedTo; i++)
            {
                if (CachedPlayerPrefs.HasKey(MakeEventName(i)))
                {
                    if (!string.IsNullOrEmpty(CachedPlayerPrefs.GetString(MakeEventName(i))))
                    {
                        // Empty values are deleted but not counted as removed events.
                        removedNodesCnt++;
                    }
                    CachedPlayerPrefs.DeleteKey(MakeEventName(i));   
                }
            }
            this.Log(String.Format("Nodes {0}-{1} has been removed", FirstEventIndex, FirstEventIndex + removedNodesCnt));

            // If every stored event fell inside the window, all three counters reset to 0.
            if (removedNodesCnt == TotalEventsCount)
            {
                LastEventIndex = 0;
                FirstEventIndex = 0;
                TotalEventsCount = 0;
            }
            else
            {
                // FirstEventIndex moves past the whole range, also past entries already removed
                // one by one.
                FirstEventIndex = _fetchedTo;
                TotalEventsCount -= removedNodesCnt;
            }
        }

        /// <summary>
        /// Получить пачку событий определенную по конфигу. Индекс первого ввента в пачке определяется FirstEventIndex
        /// </summary>
        /// <returns>Коллекция событий</returns>
        public IEnumerable<JSONNode> Get()
        {
            var maxPackageSize = Configuration != null ? Configuration.MaxPackageSize : 10;
            return Get(FirstEventIndex, FirstEventIndex + maxPackageSize);
        }

        /// <summary>
        /// The range is half-open, from inclusive and to exclusive. Empty entries are skipped, so
        /// the result can be shorter than the window.
        /// </summary>
        private IEnumerable<JSONNode> Get(int from, int to)
        {
            var buffer = new List<JSONNode>();
            _fetchedTo = Math.Min(to, LastEventIndex);
            for (int i = from; i < to; i++)
            {
                var node = CachedPlayerPrefs.GetString(MakeEventName(i));
                if (!string.IsNullOrEmpty(node))
                {
                    buffer.Add(JSONNode.Parse(node));
                }
            }
            this.Log(string.Format("Fetched events from storage: \n {0}", string.Join("\n", buffer.Select(x => x.ToString()).ToArray())));
            return buffer;
        }

        private int SaveForce(JSONNode node)
        {
            if (UseMemoryCache)
            {
                this.Log(string.Format("Save node {0} to memory", node));
                lock (TmpCache.Locker)
                {
                    // The key is one past the largest key in the cache, so it stays free after an
                    // earlier entry is removed, and it is returned as the event key.
                    var key = TmpCache.Cache.Count == 0 ? 0 : TmpCache.Cache.Keys.Max() + 1;
                    TmpCache.Cache.Add(key, node.ToString());
                    return key;
                }
            }

            this.Log(string.Format("Save node {0} to file", node));
            // With LastEventIndex 5, the event is saved as event_5, the index becomes 6, and 5 is
            // returned.
            CachedPlayerPrefs.SetString(MakeEventName(LastEventIndex), node.ToString());
            LastEventIndex++;
            TotalEventsCount++;
            return LastEventIndex-1;
        }

        private string MakeEventName(int number)
        {
            return "event_" + number;
        }
    }
}
