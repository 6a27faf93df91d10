/*
 * Sets up Google Play Games with saved games enabled and signs the player in, reporting each
 * attempt's start and result to analytics. Initialize has to run before Authenticate. A successful
 * sign-in fires the Login event and stores a flag that LoginedBefore reads back later.
 */
using System;
using Mitaro.Obscuring;
using GooglePlayGames;
using GooglePlayGames.BasicApi;
using ValviNia.Data;

namespace ValviNia.GPGS
{
    public class Services
    {
        /// <summary>
        /// Static, but filled only by the constructor, so LoginedBefore reads false until a
        /// Services instance has been built.
        /// </summary>
        private static CryptedDataHolder<MiscData> _misc;
        
        public static event Action Login;

        public static bool Auth
        {
            get { return PlayGamesPlatform.Instance.IsAuthenticated(); }
        }

        public static bool LoginedBefore
        {
            get { return _misc != null && _misc.Data.LoginedBefore; }
        }
        
        public Services(CryptedDataHolder<MiscData> misc)
        {
            _misc = misc;
        }
        
        public static void Initialize(Action callback = null)
        {
            PlayGamesPlatform.InitializeInstance(new PlayGamesClientConfiguration.Builder().EnableSavedGames().Build());
            PlayGamesPlatform.DebugLogEnabled = false;
            PlayGamesPlatform.Activate();
            
            if (callback != null) callback.Invoke();
        }

        public static void Authenticate(Action<bool> callback, bool autoLogin = true)
        {
            if (autoLogin)
                Analytics.Events.AutoLogin("start");
            else
                Analytics.Events.ClickLogin("start");
            
            if (PlayGamesPlatform.Instance == null)
            {
                UnityEngine.Debug.Log("ACHTUNG GPGS NULL");
                // The caller's callback is not invoked on this path.
                return;
            }
            
            // On success, Login handlers run before the flag is saved. The caller's callback runs
            // last, on both success and failure.
            PlayGamesPlatform.Instance.Authenticate(success =>
            {
                if (autoLogin)
                    Analytics.Events.AutoLogin(success ? "success" : "fail");
                else
                    Analytics.Events.ClickLogin(success ? "success" : "fail");
                
                if (success)
                {
                    if (Login != null)
                        Login();
                    
                    _misc.Data.LoginedBefore = true;
                    _misc.Write();
                }

                if (callback != null)
                    callback(success);
            });
        }
    }
}
