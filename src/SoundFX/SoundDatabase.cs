/*
 * Asset holding the track list and the title of the main theme track.
 */
namespace ValviNia.SoundFX
{
    using System.Collections.Generic;
    using UnityEngine;

    public class SoundDatabase : ScriptableObject
    {
        public List<Track> Tracks = new List<Track>();
        public Track.Name MainTheme;
    }
}
