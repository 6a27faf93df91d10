/*
 * Reacts to the wheel's static OnRoll event rather than the click itself. A click only asks Wheel
 * to roll, and whatever reward Wheel reports is animated. The button stays non-interactable from
 * the start of the spin until the tween completes, and then RollEnd carries the same reward.
 */
using ValviNia.SoundFX;
using ValviNia.UI.Wheel.Signals;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;
using Zenject;

namespace ValviNia.UI.Wheel
{
    /// <summary>
    /// Rolls the wheel. Each roll spins the disc to the reward's sector between RollBegin and RollEnd.
    /// </summary>
    public class RollButton : MonoBehaviour
    {
        private const float SPIN_TIME = 3f;

        // One sector per reward, in the order of Wheel.Reward.
        [SerializeField] private Transform _disc;

        [Inject] private Button _button;
        [Inject] private RollBegin _rollBegin;
        [Inject] private RollEnd _rollEnd;

        private void OnEnable()
        {
            _button.onClick.AddListener(OnClick);
            Wheel.OnRoll += OnRoll;
        }

        private void OnDisable()
        {
            _button.onClick.RemoveListener(OnClick);
            Wheel.OnRoll -= OnRoll;
        }

        private void OnClick()
        {
            Wheel.Roll();
        }

        private void OnRoll(Wheel.Reward reward)
        {
            _button.interactable = false;
            _rollBegin.Fire();
            Sounds.Play(Track.Name.WheelSpin);

            // The sector size counts all Reward values but one, so five values give 360 / 4 = 90
            // degrees.
            var sector = 360f / (System.Enum.GetValues(typeof(Wheel.Reward)).Length - 1);
            // Angle is a fresh local that starts at 0, so each spin begins at 0 degrees and the
            // same reward always ends at the same place.
            var angle = 0f;

            // The target is five full turns plus the reward's sectors. With 90-degree sectors,
            // reward value 2 ends at 1800 + 180 = 1980 degrees, which is shown as 180.
            DOTween.To(() => angle, x =>
                {
                    angle = x;
                    _disc.localRotation = Quaternion.Euler(0f, 0f, x);
                }, 360f * 5 + sector * (int) reward, SPIN_TIME)
                .SetEase(Ease.OutCubic)
                .OnComplete(() =>
                {
                    _button.interactable = true;
                    _rollEnd.Fire(reward);
                });
        }
    }
}
