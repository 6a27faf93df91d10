/*
 * One star button in the rating window. Awake takes the first child as the star image, and Select
 * shows or hides it. A click raises OnClick with this star so the window can work out its
 * position.
 */
using UnityEngine;
using UnityEngine.UI;
using Zenject;

namespace ValviNia.UI.Windows.Rate
{
    [RequireComponent(typeof(Button))]
    public class RateStar : MonoBehaviour
    {
        [Inject] private Button _button;
        private GameObject _starImage;

        public event System.Action<RateStar> OnClick;

        public void Select(bool select)
        {
            _starImage.SetActive(select);
        }

        private void Awake()
        {
            // Needs at least one child; GetChild(0) throws when there are none.
            _starImage = transform.GetChild(0).gameObject;
        }
        
        private void OnEnable()
        {
            _button.onClick.AddListener(OnButtonClick);
        }
        
        private void OnDisable()
        {
            // Removes every listener on the button, including any added outside this class.
            _button.onClick.RemoveAllListeners();
        }
        
        private void OnButtonClick()
        {
            if (OnClick != null)
            {
                OnClick(this);
            }
        }
    }
}
