/*
 * Plays one-shot and looping effects by track title through two audio sources. Playback is gated
 * by the sound setting and by Enable, which must be called before Play does anything. Priority
 * tracks duck the music for the length of their clip. MatchSound queues sounds for the next match:
 * queued titles play together, and when none are queued it cycles through Match1 to Match5.
 */
namespace ValviNia.SoundFX
{
    using System;
    using System.Collections.Generic;
    using ValviNia.Splashes;
    using DG.Tweening;
    using UnityEngine;
    using Zenject;

    public class Sounds : IInitializable
    {
        public class MatchSound
        {
            /// <summary>
            /// Index of the last Match sound played, from 1 to 5; 0 means the cycle starts over.
            /// </summary>
            private static int _count;
            private static bool _containsOthers;
            private static readonly List<Track.Name> _tracksInternal = new List<Track.Name>();

            public static void Add(Track.Name title)
            {
                _containsOthers = true;
                _tracksInternal.Add(title);
            }

            public static void Play()
            {
                if (!_containsOthers)
                {
                    // Counts 1 through 5 and then wraps, so after Match5 the next call plays
                    // Match1; ResetSimple restarts the cycle at Match1.
                    if (++_count > 5)
                    {
                        _count = 1;
                    }
                    
                    // Builds the enum member from its name, so Match1 to Match5 must exist in
                    // Track.Name.
                    Sounds.Play((Track.Name) Enum.Parse(typeof(Track.Name), "Match" + _count));
                    return;
                }

                // All queued titles play at once and the queue empties; the cycle count is left
                // untouched for that match.
                foreach (var name in _tracksInternal)
                {
                    Sounds.Play(name);
                }

                _tracksInternal.Clear();
                _containsOthers = false;
            }

            public static void ResetSimple()
            {
                _count = 0;
            }
        }
        
        /// <summary>
        /// With the transient binding, the two AudioSource arguments are separate new components:
        /// one plays one-shots and the other plays loops.
        /// </summary>
        private Sounds(AudioSource source, Dictionary<Track.Name, Track> tracks, Settings settings, AudioSource loopSouce)
        {
            _source = source;
            _tracks = tracks;
            _settings = settings;
            _loopSouce = loopSouce;
        }

        public static void Enable()
        {
            _enabled = true;
        }

        public static void Play(Track.Name title)
        {
            if (!_enabled)
            {
                return;
            }

            if (!_settings.Sound)
            {
                return;
            }

            if (title == Track.Name.None)
            {
                return;
            }

            // The title must be a key of the tracks dictionary.
            var track = _tracks[title];

            if (!track.Stackable)
            {
                Play(track);
                return;
            }

            // A stackable title that was already started within the last 0.2 seconds is dropped,
            // so a burst of requests plays it once.
            if (_currentlyPlaying.Contains(title))
            {
                return;
            }

            _currentlyPlaying.Add(title);
            Play(track);

            DOTween.Sequence()
                .AppendInterval(0.2f)
                .AppendCallback(() => { _currentlyPlaying.Remove(title); });
        }

        public static void PlayWithDelay(Track.Name title, float delay)
        {
            // Only the sound setting is checked here; Play checks Enable and the setting again
            // when the delay ends.
            if (!_settings.Sound)
            {
                return;
            }

            if (title == Track.Name.None)
            {
                return;
            }
            
            DOTween.Sequence()
                .AppendInterval(delay)
                .AppendCallback(() => Play(title));
        }

        public static void PlayLoop(Track.Name title)
        {
            if (!_settings.Sound)
            {
                return;
            }
            
            if (title == Track.Name.None)
            {
                return;
            }
            
            _loopSouce.clip = _tracks[title].ClipAsset;
            _loopSouce.loop = true;
            _loopSouce.Play();
        }

        public static void StopLoop()
        {
            _loopSouce.Stop();
        }

        public void Initialize()
        {
            // Leaves both sources idle at startup.
            StopLoop();
            _source.clip = null;
        }

        private static void Play(Track track)
        {
            if (track.Priority)
            {
                // Ducks the music for exactly the clip's length before the one-shot starts.
                Music.Mute(track.ClipAsset.length);
            }
            
            _source.PlayOneShot(track.ClipAsset, track.Volume);
        }

        private static AudioSource _source;
        private static AudioSource _loopSouce;
        private static Dictionary<Track.Name, Track> _tracks;
        private static Settings _settings;
        private static bool _enabled;
        private static List<Track.Name> _currentlyPlaying = new List<Track.Name>();
    }
}
