/*
 * Shows a Google Play Games leaderboard selected by tabs. Selecting a leaderboard moves tabs
 * between the selected and hidden parents, clears the list, shows the blocker and loading dots,
 * and requests the top 8 rows when Services.Auth is set. If the player ranks in the top 8, all
 * eight rows go in the top list. Otherwise the top five go above a separator, and a player-centred
 * page of three rows goes below it. Each step waits for an asynchronous callback, and profiles are
 * loaded before items are built.
 */
using System.Linq;
using ValviNia.Extensions;
using ValviNia.GPGS;
using ValviNia.Languages;
using ValviNia.Sprites;
using GooglePlayGames;
using GooglePlayGames.BasicApi;
using TMPro;
using UnityEngine;
using UnityEngine.SocialPlatforms;
using UnityEngine.UI;
using Zenject;
using GpgsLeaderboards = ValviNia.GPGS.Leaderboards;

namespace ValviNia.UI.Windows.Leaderboards
{
    public class LeaderboardsWindow : Window
    {
        [SerializeField] private TextMeshProUGUI _title;
        [SerializeField] private Transform       _topContent;
        [SerializeField] private Transform       _bottomContent;
        [SerializeField] private Transform       _selectedTabs;
        [SerializeField] private Transform       _hiddenTabs;
        [SerializeField] private GameObject      _separator;
        [SerializeField] private LeaderboardItem[] _prefabs;
        [SerializeField] private LeaderboardTab[]  _tabs;
        [SerializeField] private DotsLoadingIndicator _dotsLoadingIndicator;

        /// <summary>
        /// The leaderboard last selected; used to ignore clicks on the open tab and to build the
        /// title key.
        /// </summary>
        private GpgsLeaderboards.Type _current;

        public override void Init(Parameters parameters = null)
        {
            // Each Init starts on the Classic leaderboard, whichever tab was open before.
            SelectLeaderboard(GpgsLeaderboards.Type.Classic);
        }

        protected override void OnEnable()
        {
            base.OnEnable();
            foreach (var tab in _tabs)
            {
                tab.OnClick += OnTabClick;
            }
        }

        protected override void OnDisable()
        {
            base.OnDisable();
            foreach (var tab in _tabs)
            {
                tab.OnClick -= OnTabClick;
            }
        }

        private void OnTabClick(GpgsLeaderboards.Type type)
        {
            if (_current == type)
            {
                return;
            }
            SelectLeaderboard(type);
        }

        private void SelectLeaderboard(GpgsLeaderboards.Type type)
        {
            _current = type;
            IndicateLoading(true);

            // Only tabs whose Leaderboard matches go under _selectedTabs; passing false keeps
            // local layout values, so the tab fits its new parent.
            _tabs.ForEach(x => x.transform.SetParent(x.Leaderboard == type ? _selectedTabs : _hiddenTabs, false));
            // Without authentication no request is made, so the blocker and loading dots set just
            // above stay active.
            if (Services.Auth)
                GpgsLeaderboards.GetRows(GpgsLeaderboards.Convert(type), LeaderboardStart.TopScores, 8, OnRowsLoaded);
        }

        private void IndicateLoading(bool loading)
        {
            Blocker.SetActive(loading);
            _dotsLoadingIndicator.SetActive (loading);
            // Clears the lists whenever loading starts or ends, so rows are added only after this
            // call in the fill callbacks.
            ClearView();
        }

        private void ClearView()
        {
            _separator.SetActive(false);
            _topContent.DestroyChildren();
            _bottomContent.DestroyChildren();
        }

        private void OnRowsLoaded(LeaderboardScoreData data)
        {
            if (data == null)
                return;
            // Without a player score no rank is known to choose a layout, so nothing is filled and
            // loading stays shown.
            if (data.PlayerScore == null)
                return;

            // The key is the enum name plus a suffix, e.g. Classic gives
            // "ClassicLeaderboardTitle"; Enum.Parse throws if LocalizationItem has no such member.
            _title.text = Localization.GetText((LocalizationItem)System.Enum.Parse(typeof(LocalizationItem), _current + "LeaderboardTitle"));
            // A rank from 1 to 8 means the player already appears in the top-8 page just loaded.
            if (data.PlayerScore.rank <= 8)
            {
                FillTopEight(data);
            }
            else
            {
                FillTopFive(data);
            }
        }

        private void FillTopFive(LeaderboardScoreData data)
        {
            // Profile i in top5 is paired with data.Scores[i] by position, so the profiles are
            // matched to the first five scores in order.
            PlayGamesPlatform.Instance.LoadUsers(data.Scores.Select(score => score.userID).Take(5).ToArray(), top5 =>
            {
                // Asks for 8 - 5 = 3 rows around the player, so both lists together show eight
                // rows.
                GpgsLeaderboards.GetRows(data.Id, LeaderboardStart.PlayerCentered, 8 - 5, newData =>
                {
                    PlayGamesPlatform.Instance.LoadUsers(newData.Scores.Select(score => score.userID).ToArray(), profiles =>
                    {
                        // Must come before the separator is turned on, because IndicateLoading
                        // clears the view and ClearView hides the separator.
                        IndicateLoading(false);
                        _separator.SetActive(true);
                        top5.ForEach((x, i) => NewUserItem(x, data.Scores[i]).transform.SetParent(_topContent, false));
                        profiles.ForEach((x, i) => NewUserItem(x, newData.Scores[i]).transform.SetParent(_bottomContent, false));
                    });
                });
            });
        }


        private void FillTopEight(LeaderboardScoreData data)
        {
            // The top-eight layout has no bottom list, so the separator stays hidden.
            _separator.SetActive(false);
            PlayGamesPlatform.Instance.LoadUsers(data.Scores.Select(score => score.userID).ToArray(), profiles =>
            {
                IndicateLoading(false);
                profiles.ForEach((x, i) => NewUserItem(x, data.Scores[i]).transform.SetParent(_topContent, false));
            });
        }

        private LeaderboardItem NewUserItem(IUserProfile user, IScore score)
        {
            // Prefab 1 is used for the signed-in user's own row, and prefab 0 for everyone else.
            LeaderboardItem item = Instantiate(_prefabs[user.id == PlayGamesPlatform.Instance.GetUserId() ? 1 : 0]);
            item.Initialize(user.userName, score.value, score.rank, 0);
            return item;
        }
    }
}
