/*
 * Drives a grandma character's Spine animations. Granny subscribes to the skeleton's Complete
 * event. Each completed track schedules the next "periodic" animation through a coroutine that
 * subclasses supply, after a delay that defaults to TimeBetweenPeriodics. Abort cancels a
 * scheduled coroutine. MenuGranny hides by sliding down with animation frozen while it waits, then
 * reappears and plays two periodic variants in alternation. It stops when a window opens, resumes
 * when one closes, and plays only while the room is "Menu".
 */
using System.Collections;
using ValviNia.Rooms.Signals;
using ValviNia.SoundFX;
using ValviNia.UI.Windows;
using DG.Tweening;
using Spine.Unity;
using UnityEngine;
using Zenject;
using AnimationState = Spine.AnimationState;
using TrackEntry = Spine.TrackEntry;

namespace ValviNia.Ambient
{
    public abstract class Granny : MonoBehaviour
    {
        [Inject] protected Sounds Sounds;

        /// <summary>
        /// Handle of the last scheduled periodic coroutine. Only Abort sets it back to null.
        /// </summary>
        protected Coroutine Coroutine;
        protected AnimationState Animation;

        [SerializeField] protected string Periodic = "RouletteIdle";
        [SerializeField] protected float TimeBetweenPeriodics = 8;

        protected abstract IEnumerator PlayPeriodicWithDelay(float seconds);

        protected virtual void OnEnable()
        {
            Animation.Complete += OnTrackComplete;
        }

        protected virtual void OnDisable()
        {
            Animation.Complete -= OnTrackComplete;
        }

        protected virtual void OnTrackComplete(TrackEntry trackEntry)
        {
            PlayPeriodic();
        }

        /// <summary>
        /// -1 means use TimeBetweenPeriodics, so the default of 8 gives an 8-second wait. Callers
        /// pass an int, so a fractional setting is truncated when they cast it.
        /// </summary>
        protected void PlayPeriodic(int delay = -1)
        {
            Coroutine = StartCoroutine(PlayPeriodicWithDelay(delay == -1 ? TimeBetweenPeriodics : delay));
        }

        protected void Abort()
        {
            if (Coroutine == null)
            {
                return;
            }

            StopCoroutine(Coroutine);
            Coroutine = null;
        }

        private void Awake()
        {
            // Needs a SkeletonAnimation on the same object. Awake runs before OnEnable, so
            // Animation is set before the Complete subscription.
            Animation = GetComponent<SkeletonAnimation>().AnimationState;
        }
    }

    public class MenuGranny : Granny
    {
        [Inject] private RoomChanged _roomChanged;
        [Inject] private Signals.WindowOpen _windowOpen;
        [Inject] private Signals.WindowClose _windowClose;

        private float _origin;
        /// <summary>
        /// Alternates between 2 and 1, starting with 2.
        /// </summary>
        private int _periodicNumber = 2;

        public bool Active = true;

        public void Play(int delay)
        {
            // Coroutine is cleared only by Abort, so once a periodic has been scheduled, Play does
            // nothing until Stop runs.
            if (!Active || Coroutine != null)
            {
                return;
            }

            PlayPeriodic(delay);
        }

        public void Stop()
        {
            Abort();
            Hide();
        }

        protected override void OnEnable()
        {
            base.OnEnable();

            _windowOpen.Listen(OnWindowOpen);
            _windowClose.Listen(OnWindowClose);
            _roomChanged.Listen(OnRoomChanged);
        }

        protected override void OnDisable()
        {
            base.OnDisable();

            _windowOpen.Unlisten(OnWindowOpen);
            _windowClose.Unlisten(OnWindowClose);
            _roomChanged.Unlisten(OnRoomChanged);
        }

        protected override IEnumerator PlayPeriodicWithDelay(float seconds)
        {
            Hide();

            yield return new WaitForSeconds(seconds);

            Show();

            // The name uses the number before it flips. The first run plays Periodic plus "2" with
            // the dust sound 3.6 seconds in; the next plays Periodic plus "1" without it.
            string animationName = Periodic + _periodicNumber;

            _periodicNumber = _periodicNumber == 1 ? 2 : 1;

            if (_periodicNumber == 1)
            {
                Sounds.PlayWithDelay(Track.Name.GrannyDust, 3.6f);
            }

            Animation.SetAnimation(0, animationName, false);
        }

        private void OnWindowOpen(Window window)
        {
            Stop();
        }

        private void OnWindowClose(Window window)
        {
            Play((int)TimeBetweenPeriodics);
        }

        private void Start()
        {
            // Show tweens back to this height, 10 units above the starting y. Hide tweens to -10.
            _origin = transform.localPosition.y + 10;
        }

        private void OnRoomChanged(string roomName)
        {
            // Any room other than "Menu" stops and hides her. Entering "Menu" schedules a periodic
            // with no delay.
            if (roomName != "Menu")
            {
                Stop();
                return;
            }

            Play(0);
        }

        private void Hide()
        {
            // TimeScale 0 freezes the skeleton while she is off screen.
            Animation.TimeScale = 0;

            transform.DOLocalMoveY(-10, 0.5f).SetEase(Ease.InBack);
        }

        private void Show()
        {
            Animation.TimeScale = 1;

            transform.DOLocalMoveY(_origin, 0.5f).SetEase(Ease.OutBack);
        }
    }
}
