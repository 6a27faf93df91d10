/*
 * Asset that holds the configured achievement instances, with incremental achievements kept in a
 * list of their own type.
 */
using System.Collections.Generic;
using UnityEngine;

namespace ValviNia.Achievements
{
    public class AchievementsDatabase : ScriptableObject
    {
        public List<Achievement> Achievements = new List<Achievement>();

        public List<IncrementalAchievement> Incremental = new List<IncrementalAchievement>();
    }
}
