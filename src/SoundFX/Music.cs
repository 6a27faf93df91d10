/*
 * Plays the looping main theme on one audio source and keeps its volume in step with the music
 * setting. Its state is static so that Sounds can duck the music from anywhere. Initialize sets
 * the clip and volume without starting playback; Enable starts it. Mute briefly halves the volume
 * around a priority sound.
 */
namespace ValviNia.SoundFX
{
    using System;
    using DG.Tweening;
    using UnityEngine;
    using Zenject;

    public class Music : IInitializable, IDisposable
    {
        public Music(
            AudioSource source, 
            [Inject(Id = "MainTheme")]AudioClip clip,
            Settings settings)
        {
            _source = source;
            _clip = clip;
            _settings = settings;
        }

        public static void Mute(float duration)
        {
            // Skipped when music is off, so a duck cannot fade a muted track back up.
            if (!_settings.Music)
            {
                return;
            }

            const float DEFAULT_VOLUME = 1f; 
            
            _sequense?.Kill();
            // Killing the previous sequence restarts the duck. For example, a duration of 1.2
            // halves the volume over 0.05 s, holds it for 1.2 s, then returns to full over 0.05 s.
            _sequense = DOTween.Sequence().Append(SetVolume(0.5f, 0.05f)).AppendInterval(duration).Append(SetVolume(DEFAULT_VOLUME, 0.05f));
        }

        public static void Enable()
        {
            _source.Play();
        }

        public void Initialize()
        {
            _settings.Changed += SettingsOnChanged;
            
            _source.clip = _clip;
            _source.loop = true;
            _source.volume = _settings.Music ? 1f : 0f;
        }

        public void Dispose()
        {
            _settings.Changed -= SettingsOnChanged;
        }

        private static Tweener SetVolume(float endValue, float duration) => _source.DOFade(endValue, duration);

        /// <summary>
        /// Fades to the new level over 0.1 seconds, ending a running duck first so it cannot fade
        /// the music back in. The source keeps playing even when muted.
        /// </summary>
        private static void SettingsOnChanged()
        {
            var playing = _settings.Music;
            _sequense?.Kill();
            SetVolume(playing ? 1f : 0f, 0.1f);
        }

        private static AudioSource _source;
        private static AudioClip _clip;
        private static Settings _settings;
        private static Sequence _sequense;
    }
}
