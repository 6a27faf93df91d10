/*
 * Turns pointer input on an item into selection signals and toggles the item's selection
 * indicator; the required BoxCollider2D gives pointer events a shape to hit.
 */
using ValviNia.Game.Components.Interfaces;
using ValviNia.Game.Items.Model;
using ValviNia.Game.Items.View;
using ValviNia.Game.Signals;
using UnityEngine;
using UnityEngine.EventSystems;
using Zenject;

namespace ValviNia.Game.Components
{
    [RequireComponent(typeof(BoxCollider2D))]
    public class DefaultSelectionComponent : MonoBehaviour, ISelectionComponent, IComponent, IPointerDownHandler, IPointerEnterHandler
    {
        [SerializeField]
        private GameObject _indicator;
        
        [Inject]
        private SelectableItemMouseDown _onMouseDown;
        [Inject]
        private SelectableItemMouseEnter _onMouseEnter;
        
        private Item _item;

        public void SetActive(bool active)
        {
            _indicator.SetActive(active);
        }

        public void Initialize()
        {
            // Reads the item from the ItemView on the same object, so events arriving before this
            // call fire with a null item.
            _item = GetComponent<ItemView>().Item;
            SetActive(false);
        }

        public void OnPointerEnter(PointerEventData eventData)
        {
            // Entering fires only while the left button is held, so dragging from one item onto
            // another reports the second item.
            if (!Input.GetMouseButton(0))
            {
                return;
            }
            _onMouseEnter.Fire(_item);
        }
        public void OnPointerDown(PointerEventData eventData)
        {
            _onMouseDown.Fire(_item);
        }
    }
}
