// Stands in for the Spine runtime's AnimationState, TrackEntry and Animation: every animation lasts 1 s;
// Complete fires when it ends, and at each loop end for a looping one.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Spine
{
    public class Animation
    {
        public Animation(string name)
        {
            Name = name;
        }

        public string Name { get; }
    }

    public class TrackEntry
    {
        public Animation animation;
        internal bool Loop;
        internal float Time;
        internal int Completions;
    }

    public class AnimationState
    {
        private const float Length = 1f;
        private readonly Dictionary<int, TrackEntry> _tracks = new Dictionary<int, TrackEntry>();

        public float TimeScale { get; set; } = 1;

        public event Action<TrackEntry> Complete;

        // What track 0 plays, for the screen.
        internal string Current => _tracks.TryGetValue(0, out var entry) ? entry.animation.Name : null;

        public TrackEntry SetAnimation(int trackIndex, string animationName, bool loop)
        {
            var entry = new TrackEntry {animation = new Animation(animationName), Loop = loop};
            _tracks[trackIndex] = entry;
            return entry;
        }

        internal void Update(float delta)
        {
            foreach (var track in _tracks.ToList())
            {
                var entry = track.Value;
                entry.Time += delta * TimeScale;
                while (entry.Time >= (entry.Completions + 1) * Length && (entry.Loop || entry.Completions == 0) && _tracks[track.Key] == entry)
                {
                    entry.Completions++;
                    Complete?.Invoke(entry);
                }
            }
        }
    }
}
