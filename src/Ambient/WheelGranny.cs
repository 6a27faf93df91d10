/*
 * Runs the grandma on the prize wheel. On Start she slides up from 400 units below and schedules a
 * periodic animation. A roll begin plays the looping roll animation, and a roll end plays lose for
 * empty rewards or win otherwise. Finishing any non-looping animation schedules the next periodic,
 * switches to the looping idle and fires GrannyIsIdle. The exit-room signal slides her down and
 * then runs its callback.
 */
using System.Collections;
using ValviNia.Rooms.Signals;
using ValviNia.SoundFX;
using ValviNia.UI.Wheel;
using ValviNia.UI.Wheel.Signals;
using DG.Tweening;
using Spine;
using Spine.Unity;
using UnityEngine;
using Zenject;
using AnimationState = Spine.AnimationState;

namespace ValviNia.Ambient
{
    [RequireComponent(typeof(SkeletonAnimation))]
    public class WheelGranny : Granny
    {
        private const string LOSE = "RouletteLose";
        private const string WIN = "RouletteWin";
        private const string ROLL = "RouletteRoll";
        private const string IDLE = "RouletteIdle0";

        [Inject] private RollBegin _rollBegin;
        [Inject] private RollEnd _rollEnd;
        [Inject] private GrannyIsIdle _grannyIdle;
        [Inject] private RollButton _rollButton;
        [Inject] private ExitRoom _exitRoom;

        protected override void OnEnable()
        {
            base.OnEnable();

            _rollBegin.Listen(OnRollBegin);
            _exitRoom.Listen(OnExitRoom);
            _rollEnd.Listen(OnRollEnd);
        }

        protected override void OnDisable()
        {
            base.OnDisable();

            _rollBegin.Unlisten(OnRollBegin);
            _exitRoom.Unlisten(OnExitRoom);
            _rollEnd.Unlisten(OnRollEnd);
        }

        protected override void OnTrackComplete(TrackEntry trackEntry)
        {
            // Ends of the looping idle and roll are ignored, otherwise each loop would schedule
            // another periodic, and the roll would give way to the idle mid-spin.
            if (trackEntry.animation.Name == IDLE || trackEntry.animation.Name == ROLL)
            {
                return;
            }

            // The base class schedules the next periodic after TimeBetweenPeriodics before the
            // idle loop starts.
            base.OnTrackComplete(trackEntry);

            Animation.SetAnimation(0, IDLE, true);

            _grannyIdle.Fire();
        }

        protected override IEnumerator PlayPeriodicWithDelay(float seconds)
        {
            yield return new WaitForSeconds(seconds);

            // Random.Range with ints excludes 100, so 30 of the 100 values pick variant 1, a 30
            // percent chance.
            int periodicNumber = Random.Range(0, 100) < 30 ? 1 : 2;
            string animationName = Periodic + periodicNumber;

            // Variant 1 presses the roll button: the button-down sound plays and it tilts 5
            // degrees, then after 3 seconds it rotates back with the button-up sound.
            if (periodicNumber == 1)
            {
                Sounds.Play(Track.Name.WheelSpinButtonDown);
                Sounds.PlayWithDelay(Track.Name.WheelSpinButtonUp, 3);
                _rollButton.transform.DORotate(Vector3.forward * 5, 0.2f);
                _rollButton.transform.DORotate(Vector3.zero, 0.2f).SetDelay(3);
            }
            else
            {
                Sounds.Play(Track.Name.GrannyGoggles);
            }

            Animation.SetAnimation(0, animationName, false);
        }

        private void Start()
        {
            float origin = transform.localPosition.y;
            // Starts 400 units below its placed position and tweens up to it in half a second.
            transform.localPosition -= new Vector3(0, 400, 0);
            transform.DOLocalMoveY(origin, 0.5f).SetEase(Ease.OutBack);

            PlayPeriodic((int)TimeBetweenPeriodics);
        }

        private void OnExitRoom(System.Action callback)
        {
            // The callback runs only after the slide-out finishes, and a null callback is allowed.
            transform.DOLocalMoveY(-1100, 0.5f).SetEase(Ease.InBack).OnComplete(() => { callback?.Invoke(); });
        }

        private void PlayAnimation(string animationName, bool loop = false)
        {
            // Aborting cancels a pending periodic so that it cannot replace the roll or result
            // animation.
            Abort();
            Animation.SetAnimation(0, animationName, loop);
        }

        private void OnRollEnd(Wheel.Reward reward)
        {
            // Empty1 and Empty2 count as losses; every other reward plays the win animation.
            PlayAnimation(reward == Wheel.Reward.Empty2 || reward == Wheel.Reward.Empty1 ? LOSE : WIN);
        }

        private void OnRollBegin()
        {
            PlayAnimation(ROLL, true);
        }
    }
}
