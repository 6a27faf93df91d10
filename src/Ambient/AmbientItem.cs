/*
 * Makes a clickable ambient prop. Each mouse release plays the configured sound and the next Spine
 * animation from its list, in rotation. Clicks are ignored while an animation is running, and the
 * animation's Complete event clears the running flag.
 */
using Spine;
using Spine.Unity;
using UnityEngine;
using AnimationState = Spine.AnimationState;

namespace ValviNia.Ambient
{
    [RequireComponent(typeof(BoxCollider2D))]
    [RequireComponent(typeof(SkeletonAnimation))]
    public class AmbientItem : MonoBehaviour
    {
        private bool _playing;
        private SkeletonAnimation _animation;
        /// <summary>
        /// Index of the next animation to play; PlayAnimation wraps it back to zero.
        /// </summary>
        private int _animationNumber;

        [SerializeField] private string[] _animations = { "animation" };

        [SerializeField] private SoundFX.Track.Name _track = SoundFX.Track.Name.None;

        private void Awake()
        {
            _animation = GetComponent<SkeletonAnimation>();
        }

        private void OnEnable()
        {
            // Awake runs before OnEnable, so _animation is already set when the subscription
            // happens.
            _animation.AnimationState.Complete += OnTrackComplete;
        }

        private void OnDisable()
        {
            _animation.AnimationState.Complete -= OnTrackComplete;
        }

        private void OnTrackComplete(TrackEntry trackEntry)
        {
            _playing = false;
        }

        private void OnMouseUp()
        {
            PlayAnimation();
        }

        private void PlaySound()
        {
            SoundFX.Sounds.Play(_track);
        }

        private void PlayAnimation()
        {
            if (_playing)
            {
                return;
            }

            PlaySound();

            // With an empty list the sound still plays, but _playing stays false, so every click
            // repeats the sound.
            if (_animations.Length <= 0)
            {
                return;
            }

            // With 3 animations, the index reads 3 after the third play and resets to 0 here.
            if (_animationNumber >= _animations.Length)
            {
                _animationNumber = 0;
            }

            _playing = true;

            _animation.AnimationState.SetAnimation(0, _animations[_animationNumber++], false);
        }
    }
}
