/*
 * Lets the tester recolor tiles or give them a super type by clicking on the field. Clicking a
 * color or super button arms a mode: the status button appears with that button's sprite, and
 * _onItemClick holds the change to make. Each item selected afterwards gets that change in both
 * its model and its view controller, until clicking the status button disarms the mode and hides
 * it. Child buttons are gathered once in Awake, so only those present then are wired.
 */
using System;
using ValviNia.Game.Field;
using ValviNia.Game.Items.Model;
using ValviNia.Game.Signals;
using UnityEngine;
using UnityEngine.UI;
using Zenject;

namespace ValviNia.Cheats
{
    public class TileCheats : MonoBehaviour
    {
        [SerializeField] private Button _statusButton;

        /// <summary>
        /// Signal raised on mouse down over a selectable item; listened to only while enabled.
        /// </summary>
        [Inject] private SelectableItemMouseDown _itemSelected;
        [Inject] private Field.View _view;

        private TileCheatsSuper[] _supers;
        private TileCheatsColor[] _colors;

        private Image _statusImage;

        /// <summary>
        /// Null while no mode is armed, so selections then do nothing.
        /// </summary>
        private Action<Item> _onItemClick;

        private void Awake()
        {
            _statusImage = _statusButton.GetComponent<Image>();
            _supers = GetComponentsInChildren<TileCheatsSuper>();
            _colors = GetComponentsInChildren<TileCheatsColor>();
        }

        private void OnEnable()
        {
            _statusButton.onClick.AddListener(OnStatusClick);
            _itemSelected.Listen(OnItemSelected);
            foreach (var super in _supers)
            {
                super.OnClick += OnSuperClick;
            }
            foreach (var color in _colors)
            {
                color.OnClick += OnColorClick;
            }
        }

        private void OnItemSelected(Item item)
        {
            if (_onItemClick!=null) _onItemClick(item);
        }

        private void OnDisable()
        {
            _statusButton.onClick.RemoveAllListeners();
            _itemSelected.Unlisten(OnItemSelected);
            foreach (var super in _supers)
            {
                super.OnClick -= OnSuperClick;
            }
            foreach (var color in _colors)
            {
                color.OnClick -= OnColorClick;
            }
        }

        private void OnStatusClick()
        {
            ChangeMode(false, null, null);
        }

        private void OnColorClick(TileCheatsColor color)
        {
            // The lambda captures this button, so each later selection applies its Color.
            ChangeMode(true, color.Sprite, item => ChangeColor(item, color.Color));
        }

        private void OnSuperClick(TileCheatsSuper super)
        {
            ChangeMode(true, super.Sprite, item => ChangeSuper(item, super.SuperType));
        }

        /// <summary>
        /// One place that keeps the status button, its sprite and the pending action in step.
        /// </summary>
        private void ChangeMode(bool active, Sprite sprite, Action<Item> action)
        {
            _statusButton.gameObject.SetActive(active);
            _statusImage.sprite = sprite;
            _onItemClick = action;

        }

        /// <summary>
        /// The item is changed first, then its controller looked up in the view; each step stops
        /// silently if its object does not implement ISuperable.
        /// </summary>
        private void ChangeSuper(Item item, SuperType type)
        {
            var superable = item as ISuperable;
            if (superable == null) return;
            superable.SetSuperType(type);
            var controller = _view[item] as ISuperable;
            if (controller == null) return;
            controller.SetSuperType(type);
        }

        /// <summary>
        /// Same pattern with IColorable: an item that is not colorable is left as is and its
        /// controller is not touched.
        /// </summary>
        private void ChangeColor(Item item, ItemColor color)
        {
            var colorable = item as IColorable;
            if (colorable == null) return;
            colorable.SetColor(color);
            var controller = _view[item] as IColorable;
            if (controller == null) return;
            controller.SetColor(color);
        }
    }
}
