/*
 * Asks the player to rate the game. Helper listens for views becoming stable. When the current
 * room is "Menu" and LeftMenu is set, it opens the window at most once, and only at level 5 or
 * above; the shown flag is saved when the window opens. In the window, clicking a star lights it
 * and every star before it, and enables accept. Accept without a connection shows a message and
 * closes with false. Otherwise, a fifth-or-higher star opens the store page and a lower choice
 * starts a rating mail, then the window closes with true.
 */
using ValviNia.Languages;
using ValviNia.Rooms;
using ValviNia.Signals;
using ValviNia.Support;
using System;
using System.Collections.Generic;
using System.Linq;
using Mitaro.Obscuring;
using DG.Tweening;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Zenject;

namespace ValviNia.UI.Windows.Rate
{
    public class RateWindow : Window
    {
        private const string ANDROID_URL = "market://details?id=com.brileren.valvinia";
        private const string IOS_URL = "itms-apps://itunes.apple.com/app/TODO ios store link";

        public class Helper : IInitializable, IDisposable
        {
            private readonly ViewsStable _viewsStable;
            /// <summary>
            /// Static so the static ShowWindow and LevelHighEnough can read them; they are set only
            /// when a Helper is constructed.
            /// </summary>
            private static Data.ProgressData _progress;
            private static CryptedDataHolder<Data.MiscData> _misc;

            public static bool LevelHighEnough
            {
                get
                {
                    // Uses the same level 5 threshold that ShowWindow checks.
                    return _progress.Level >= 5;
                }
            }

            public Helper(ViewsStable viewsStable, CryptedDataHolder<Data.ProgressData> progress, CryptedDataHolder<Data.MiscData> misc)
            {
                _viewsStable = viewsStable;
                _misc = misc;
                _progress = progress.Data;
            }

            public void Initialize()
            {
                _viewsStable.Listen(OnViewsStable);
            }
            
            public void Dispose()
            { 
                _viewsStable.Unlisten(OnViewsStable);
            }

            private void OnViewsStable()
            {
                if (RoomManager.Current != "Menu")
                {
                    return;
                }
                // Keeps the prompt from showing on menu views stable events unless
                // RoomManager.LeftMenu is set.
                if (!RoomManager.LeftMenu)
                {
                    return;
                }
                ShowWindow();
            }

            public static void ShowWindow (Action callback = null)
            {
                // The callback still runs when the prompt is skipped, so callers can continue the
                // same way in every case.
                if (_misc.Data.RateShown)
                {
                    if (callback != null)
                    {
                        callback();
                    }
                    return;
                }
                if (_progress.Level < 5)
                {
                    if (callback != null)
                    {
                        callback();
                    }
                    return;
                }
                var window = WindowsManager.Open<RateWindow>();
                window.OnClose(success => 
                               {
                                    if(callback != null)
                                    {
                                        callback();
                                    }
                               }
                              );
                // Marked and saved when the window opens, not when it closes, so cancelling also
                // counts as shown.
                _misc.Data.RateShown = true;
                _misc.Write();
            }
        }
        [SerializeField] private Button _cancel;
        [SerializeField] private Button _accept;
        [SerializeField] private Transform _finger;
        [Inject] private Popup _popup;

        private List<RateStar> _stars;
        private int _selected;

        public override void Init(Parameters parameters = null)
        {
            foreach (RateStar star in _stars)
            {
                star.Select (false);
            }
            _accept.interactable = false;
            // SetLoops(-1, Yoyo) pulses the finger between its scale and 1.3 every 0.5 s until it
            // is hidden by a star click.
            _finger.DOScale (1.3f, 0.5f).SetLoops (-1, LoopType.Yoyo);
        }
                
        protected override void OnEnable()
        {
            base.OnEnable();
            _cancel.onClick.AddListener(OnCloseClick);
            _accept.onClick.AddListener(OnAcceptClick);
            foreach (var star in _stars)
            {
                star.OnClick += OnStarClick;
            }
        }

        protected override void OnDisable()
        {
            base.OnDisable();
            _cancel.onClick.RemoveAllListeners();
            _accept.onClick.RemoveAllListeners();
            foreach (var star in _stars)
            {
                star.OnClick -= OnStarClick;
            }
        }

        private static void OpenMarket()
        {
            var url = string.Empty;
            switch (Application.platform)
            {
                // In the Windows editor the Android store link is used, as on Android.
                case RuntimePlatform.WindowsEditor:
                case RuntimePlatform.Android:
                  url = ANDROID_URL;
                  break;
                 case RuntimePlatform.IPhonePlayer:
                  url = IOS_URL;
                  break;
            }
            Application.OpenURL(url);
        }

        private void OnAcceptClick()
        {
            if (Application.internetReachability == NetworkReachability.NotReachable)
            {
                // Show bakes the text entry and queues the popup through PopupQueue, so it appears
                // after any popup already showing.
                _popup.SetText(Localization.GetText(LocalizationItem.MessageNoConnection)).Show();
                Close(false);
                return;
            }
            // _selected is a zero-based index, so only index 4 or above, the fifth star onward,
            // goes to the store.
            if (_selected > 3)
            {
                OpenMarket();
            }
            else
            {
                Mail.CreateRate();
            }
            Close(true);
        }

        private void Awake()
        {
            // Awake runs before OnEnable, so the list exists when OnEnable subscribes to each
            // star.
            _stars = GetComponentsInChildren<RateStar>().ToList();
        }

        private void OnStarClick(RateStar star)
        {
            // Zero-based position of the clicked star; e.g. the third star gives 2, and stars 0, 1
            // and 2 are lit below.
            _selected = _stars.ToList ().IndexOf (star);
	        for (int i = 0; i < _stars.Count; i++)
	        {
	            _stars[i].Select(i <= _selected);
	        }
            _accept.interactable = true;
	        _accept.GetComponentInChildren<TextMeshProUGUI>().color = Color.white;
            _finger.gameObject.SetActive (false);
        }
    }
}
