using GooglePlayGames;

namespace ValviNia.GPGS
{
    /// <summary>
    /// Achievements on the game services, by service id; unlocks made while signed out are left to
    /// the sync after login.
    /// </summary>
    public static class Achievements
    {
        public static bool IsUnlocked(string id)
        {
            var achievement = PlayGamesPlatform.Instance.GetAchievement(id);
            return achievement != null && achievement.IsUnlocked;
        }

        public static void Unlock(string id)
        {
            if (!Services.Auth)
                return;

            PlayGamesPlatform.Instance.ReportProgress(id, 100.0, success => { });
        }
    }
}
