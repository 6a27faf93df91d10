/*
 * Defines the tutorial steps and the flow they share. Each step waits for some signal and then
 * calls ShowView, which hides the settings window, shows the step view with the step's text,
 * button and glow, and marks the step Active. A step completes by firing StepPassed with its own
 * type and calling Dispose to drop its listeners. SecondStep and ForthStep chain onto the step
 * before them: if that step was passed in an earlier session they wait for a later signal,
 * otherwise they react to its StepPassed in the same session.
 */
using System;
using System.Linq;
using ValviNia.Game.Signals;
using ValviNia.Languages;
using ValviNia.Rooms.Signals;
using ValviNia.Signals;
using ValviNia.UI.Windows;
using ValviNia.UI.Windows.Settings;
using ValviNia.UI.Windows.Shop;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;
using Zenject;
using ValviNia.Ambient;
using ValviNia.Data;
using Mitaro.Obscuring;
using ValviNia.Game.Combinations;

namespace ValviNia.Tutorials
{
    public abstract class TutorialStep : IInitializable
    {
        protected readonly TutorialStepView View;
        protected readonly StepPassed Passed;
        private readonly SettingsWindow _settings;

        /// <summary>
        /// Set by ShowView and cleared by Dispose; Tutorial.Any and FifthStep read it.
        /// </summary>
        public bool Active;
        protected LocalizationItem LocalizationItem;
        protected int Glow;
        /// <summary>
        /// Forwarded to View.Show; steps that complete through other input set it to false.
        /// </summary>
        protected bool ShowButton = true;

        protected TutorialStep(TutorialStepView view, StepPassed passed, SettingsWindow settings)
        {
            View      = view;
            Passed    = passed;
            _settings = settings;
            
            Glow = -1; //-1 none positive number get quest and settings
        }

        public virtual void Initialize () { }

        /// <summary>
        /// Unsubscribes the view click and clears Active; the overrides call this first and then
        /// remove their own signal listeners.
        /// </summary>
        protected virtual void Dispose ()
        {
            View.OnClick -= OnViewClick;
            Active = false;
        }

        /// <summary>
        /// Default completion: it reopens the settings that ShowView hid, hides the view, reports
        /// this step's concrete type, and then disposes so a later click cannot report the pass
        /// again.
        /// </summary>
        protected virtual void OnViewClick ()
        {
            _settings.Open();
            View.Hide();
            Passed.Fire(GetType());
            Dispose();
        }

        protected virtual void ShowView (bool updateGranny = true)
        {
            _settings.Hide();
            View.Show(LocalizationItem, ShowButton, Glow, updateGranny);
            // Subscribing here means a click only counts while the step is shown; Dispose removes
            // the handler.
            View.OnClick += OnViewClick;
            Active = true;
        }
    }

    /// <summary>
    /// Fires the pass without hiding the view, and SecondStep shows in it next.
    /// </summary>
    public class FirstStep : TutorialStep
    {
        private readonly AppLoaded _appLoaded;
        private readonly MenuGranny _granny;

        public FirstStep(TutorialStepView view, StepPassed passed, SettingsWindow settings, AppLoaded appLoaded, MenuGranny granny) : base(view, passed, settings)
        {
            _appLoaded = appLoaded;
            _granny    = granny;
            
            LocalizationItem = LocalizationItem.TutorialFirstStep;
        }

        public override void Initialize ()
        {
            base.Initialize();
            
            _appLoaded.Listen(OnAppLoaded);
        }

        protected override void Dispose ()
        {
            base.Dispose();
            _appLoaded.Unlisten(OnAppLoaded);
        }

        /// <summary>
        /// Skips the base, so the settings window stays closed.
        /// </summary>
        protected override void OnViewClick ()
        {
            Passed.Fire(GetType());
            Dispose();
        }

        protected override void ShowView (bool updateGranny = true)
        {
            base.ShowView(updateGranny);

            _granny.Stop();
        }

        /// <summary>
        /// If any window is open the step waits; OnWindowClose shows it only once the last open
        /// window has closed, and then stops listening.
        /// </summary>
        private void OnAppLoaded ()
        {
            if ( !WindowsManager.AnyOpened )
            {
                ShowView();
                return;
            }
            
            WindowsManager.WindowClose.Listen(OnWindowClose);
        }

        private void OnWindowClose (Window window)
        {
            if ( WindowsManager.AnyOpened ) return;
            
            WindowsManager.WindowClose.Unlisten(OnWindowClose);

            ShowView();
        }
    }

    public class SecondStep : TutorialStep
    {
        private readonly StepPassed _stepPassed;
        private readonly AppLoaded _appLoaded;
        private readonly MenuGranny _granny;
        private readonly TutorialsData _data;
        private bool _firstWasPassed;

        /// <summary>
        /// Receives StepPassed twice: Passed fires its own completion and _stepPassed watches for
        /// FirstStep.
        /// </summary>
        public SecondStep(TutorialStepView view, StepPassed passed, StepPassed stepPassed, MenuGranny granny, CryptedDataHolder<TutorialsData> data, AppLoaded appLoaded, SettingsWindow settings) : base(view, passed, settings)
        {
            _stepPassed = stepPassed;
            _granny     = granny;
            _appLoaded  = appLoaded;
            _data       = data.Data;
            
            ShowButton        = false;
            LocalizationItem  = LocalizationItem.TutorialSecondStep;
            Glow              = 0;
        }

        /// <summary>
        /// Stops and deactivates the menu granny right away, before either listener is set.
        /// </summary>
        public override void Initialize ()
        {
            _granny.Stop();
            _granny.Active    = false;
            
            base.Initialize();
            
            // Read once and kept, so that Dispose unsubscribes from the same signal that was
            // subscribed here.
            _firstWasPassed = _data.StepsPassed.Contains(typeof(FirstStep));
            
            // For example, a first launch with nothing passed waits for FirstStep's pass in this
            // session, while a relaunch after only FirstStep was passed waits for AppLoaded.
            if (!_firstWasPassed) _stepPassed.Listen(OnStepPassed);
            else _appLoaded.Listen(OnAppLoaded);
        }

        protected override void Dispose ()
        {
            base.Dispose();
            
            if (!_firstWasPassed) _stepPassed.Unlisten(OnStepPassed);
            else _appLoaded.Unlisten(OnAppLoaded);

            // Searches the scene again at Dispose time, so it removes the listener from the play
            // buttons that are present then.
            foreach (var button in GameObject.FindObjectsOfType<Menu.PlayButton>())
                button.GetComponentInChildren<Button>().onClick.RemoveListener(OnViewClick);
        }

        protected override void ShowView (bool updateGranny = true)
        {
            // The argument is replaced by _firstWasPassed: when the step follows FirstStep in the
            // same session the granny is not updated, and on a later launch it is.
            base.ShowView(_firstWasPassed);

            var buttons = GameObject.FindObjectsOfType<Menu.PlayButton>();
            
            foreach (var button in buttons)
            {
                var theButton = button.GetComponentInChildren<Button>();
                // Any play button also completes this step; Dispose removes these listeners.
                theButton.onClick.AddListener(OnViewClick);
            }
        }

        /// <summary>
        /// Unlike the base, this does not reopen the settings.
        /// </summary>
        protected override void OnViewClick ()
        {
            View.Hide();
            Passed.Fire(GetType());
            Dispose();
        }
        
        private void OnAppLoaded ()
        {
            if ( !WindowsManager.AnyOpened )
            {
                ShowView();
                return;
            }
            
            WindowsManager.WindowClose.Listen(OnWindowClose);
        }

        private void OnWindowClose (Window window)
        {
            if ( WindowsManager.AnyOpened ) return;
            
            WindowsManager.WindowClose.Unlisten(OnWindowClose);

            ShowView();
        }
        
        /// <summary>
        /// Passes of other steps are ignored; only FirstStep's pass triggers the view.
        /// </summary>
        private void OnStepPassed (Type type)
        {
            if ( type != typeof(FirstStep) ) return;

            ShowView();
        }
    }

    public class ThirdStep : TutorialStep
    {
        private readonly GameStart _gameStart;

        public ThirdStep(TutorialStepView view, StepPassed passed, GameStart gameStart, SettingsWindow settings) : base(view, passed, settings)
        {
            _gameStart = gameStart;
        }

        public override void Initialize ()
        {
            base.Initialize();
            
            _gameStart.Listen(OnStart);
        }

        protected override void Dispose ()
        {
            base.Dispose();
            
            _gameStart.Unlisten(OnStart);
        }

        /// <summary>
        /// Runs on every game start until the step completes. The FAQ window's close callback
        /// passes the step whatever the success value, and this step does not show the step view
        /// itself.
        /// </summary>
        private void OnStart ()
        {
            WindowsManager.Open<FaqWindow>().OnClose(success =>
            {
                Passed.Fire(GetType());
                Dispose();
            });
        }
    }

    public class ForthStep : TutorialStep
    {
        private readonly StepPassed _stepPassed;
        private readonly GameStart _gameStart;
        private readonly SwapComplete _swapComplete;
        private TutorialsData _data;
        private bool _thirdWasPassed;

        public ForthStep(TutorialStepView view, StepPassed passed, StepPassed stepPassed, CryptedDataHolder<TutorialsData> data, GameStart gameStart, SettingsWindow settings, SwapComplete swapComplete) : base(view, passed, settings)
        {
            _stepPassed = stepPassed;
            _gameStart  = gameStart;
            _swapComplete = swapComplete;
            _data       = data.Data;

            LocalizationItem = LocalizationItem.TutorialForthStep;
            ShowButton       = false;
        }

        public override void Initialize ()
        {
            base.Initialize();
            
            // Same pattern as SecondStep, keyed on ThirdStep: if it was passed earlier the step
            // waits for GameStart, otherwise it waits for ThirdStep's pass in this session.
            _thirdWasPassed = _data.StepsPassed.Contains(typeof(ThirdStep));
            
            if (!_thirdWasPassed) _stepPassed.Listen(OnStepPassed);
            else _gameStart.Listen(OnStart);
            // Subscribed from Initialize whether or not the view is shown yet, so any completed
            // swap finishes the step through the base OnViewClick, which reopens settings, hides
            // the view and fires the pass.
            _swapComplete.Listen(OnSwap);
        }

        private void OnSwap (CombinationsContainer combinationsContainer)
        {
            OnViewClick();
        }

        protected override void Dispose ()
        {
            base.Dispose();
            
            if (!_thirdWasPassed) _stepPassed.Unlisten(OnStepPassed);
            else _gameStart.Unlisten(OnStart);
            _swapComplete.Unlisten(OnSwap);
        }
        
        private void OnStart ()
        {
            ShowView();
        }
        
        private void OnStepPassed (Type type)
        {
            if ( type != typeof(ThirdStep) ) return;

            ShowView();
        }
    }

    public class FifthStep : TutorialStep
    {
        private readonly TutorialsData _data;
        private readonly RoomChanged _roomChanged;
        private readonly MenuGranny _granny;

        public FifthStep(TutorialStepView view, StepPassed passed, CryptedDataHolder<TutorialsData> data, RoomChanged roomChanged, MenuGranny granny, SettingsWindow settings) : base(view, passed, settings)
        {
            _roomChanged = roomChanged;
            _granny      = granny;
            _data        = data.Data;

            LocalizationItem = LocalizationItem.TutorialFifthStep;
            Glow             = 1;
        }

        public override void Initialize ()
        {
            base.Initialize();
            
            _roomChanged.Listen(OnRoomChanged);
        }

        protected override void Dispose ()
        {
            base.Dispose();
            
            _roomChanged.Unlisten(OnRoomChanged);
        }

        /// <summary>
        /// Plays the granny with argument 1 before the base reopens settings and reports the pass.
        /// </summary>
        protected override void OnViewClick ()
        {
            _granny.Play(1);
            
            base.OnViewClick();
        }

        /// <summary>
        /// Stops the granny before the view appears, the reverse of FirstStep's order.
        /// </summary>
        protected override void ShowView (bool updateGranny = true)
        {
            _granny.Stop();
            
            base.ShowView(updateGranny);
        }

        /// <summary>
        /// Acts only on entering the room named Menu after ForthStep is recorded in the saved data.
        /// A 0.2-second DOTween delay runs before the open-window check, and if windows are open it
        /// waits for the last one to close.
        /// </summary>
        private void OnRoomChanged (string room)
        {
            if (room != "Menu") return;
            
            if (!_data.StepsPassed.Contains(typeof(ForthStep))) return;

            // Still showing since an earlier return to the menu.
            if (Active) return;
            
            DOTween.Sequence()
                .AppendInterval(0.2f)
                .AppendCallback(() =>
                {
                    if ( !WindowsManager.AnyOpened )
                    {
                        ShowView();
                        return;
                    }
            
                    WindowsManager.WindowClose.Listen(OnWindowClose);
                });
        }

        private void OnWindowClose (Window window)
        {
            if ( WindowsManager.AnyOpened ) return;
            
            WindowsManager.WindowClose.Unlisten(OnWindowClose);
            ShowView();
        }
    }
}
