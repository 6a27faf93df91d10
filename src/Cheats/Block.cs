/*
 * Base for a cheat-panel section tied to one scene: subclasses name that scene, and UpdateView
 * asks every injected edit item to reload its value.
 */
using System.Collections.Generic;
using ValviNia.Analytics.Tracker;
using UnityEngine;
using Zenject;


namespace ValviNia.Cheats
{
    public abstract class Block : MonoBehaviour
    {
        [Inject] private List<CheatsEditItem> _items;

        public abstract string ParentScene { get; }

        public void UpdateView()
        {
            foreach (var item in _items)
            {
                item.UpdateView();
            }
        }
    }
}
