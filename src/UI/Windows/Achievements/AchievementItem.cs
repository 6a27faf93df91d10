/*
 * Fills one achievement row from an Achievement: icon, locked look, title, description, progress
 * percentage and reward badge. Rows are made by the nested Factory. Initialize returns the item so
 * creation and setup can be chained. Start collapses the row to zero scale.
 */
namespace ValviNia.UI.Windows.Achievements
{
    using System;
    using ValviNia.Achievements;
    using ValviNia.Extensions;
    using ValviNia.Languages;
    using ValviNia.Sprites;
    using TMPro;
    using UnityEngine;
    using UnityEngine.UI;
    using Zenject;

    public class AchievementItem : MonoBehaviour
    {
        [SerializeField]
        private Image _background;

        [SerializeField]
        private Image _icon;

        [SerializeField]
        private Image _reward;

        [SerializeField]
        private TextMeshProUGUI _rewardAmount;

        [SerializeField]
        private TextMeshProUGUI _title;

        [SerializeField]
        private TextMeshProUGUI _description;
        
        [SerializeField]
        private TextMeshProUGUI _progress;

        [SerializeField]
        private Sprite[] _sprites;

        [SerializeField]
        private Sprite _lockedBackground;

        [SerializeField]
        private Material _lockedMaterial;

        [SerializeField]
        private GameObject _rewardCheck;
        
        [Inject]
        private AchievementsWatcher _achievements;
        
        public AchievementItem Initialize(Achievement achievement)
        {
            // A null achievement leaves the prefab's defaults in place and still returns the item.
            if (achievement == null) return this;

            // The condition is equivalent to Revealed || Unlocked; hidden locked achievements keep
            // the prefab icon. The sprite index is the Kind's numeric value, so _sprites must
            // follow Achievement.Kind order.
            if (achievement.Revealed || ( !achievement.Revealed && achievement.Unlocked))
            {
                _icon.sprite = _sprites[(int)achievement.Type];
            }

            // Locked achievements get the locked background and material even when they are
            // revealed.
            if (!achievement.Unlocked)
            {
                _background.sprite = _lockedBackground;
                _icon.material = _lockedMaterial;
            }

            SetTexts(achievement);
            SetRewardSprite(achievement);

            return this;
        }

        private void SetTexts(Achievement achievement)
        {
            var revealed = achievement.Revealed;
            var unlocked = achievement.Unlocked;
            
            // A hidden, locked achievement gets a fixed literal title that does not go through
            // Localization.
            _title.text = revealed || unlocked ?
                GetName(achievement.Type) :
                "Скрытое достижение";

            // Hidden, locked achievements show only the title.
            if (!revealed && !unlocked)
            {
                _description.gameObject.SetActive(false);
                _progress.gameObject.SetActive(false);
                return;
            }
            
            _description.text = GetDescription(achievement.Type);

            // Achievements that are not incremental show no progress text.
            if (!( achievement is IncrementalAchievement inc ))
            {
                _progress.text = string.Empty;
                return;
            }
            
            // Unlocked achievements show no percentage. Example: MaxAchieved 3 of Total 8 gives
            // 3/8*100 = 37.5, shown as "37.50%". The float cast keeps the division from truncating
            // if both values are integers.
            _progress.text = unlocked ? string.Empty : 
                                        $"{( float ) inc.MaxAchieved / inc.Total * 100:0.00}%";
        }

        private string GetDescription(Achievement.Kind type)
        {
	        // Builds the LocalizationItem name by appending "Description" to the Kind's name.
	        // Enum.Parse throws ArgumentException when no such member exists.
	        return Localization.GetText( ( LocalizationItem ) Enum.Parse( typeof( LocalizationItem ), type + "Description" ) );
        }

        private string GetName(Achievement.Kind type)
        {
	        // Same lookup scheme with the "Name" suffix.
	        return Localization.GetText( ( LocalizationItem ) Enum.Parse( typeof( LocalizationItem ), type + "Name" ) );
        }

        private void SetRewardSprite(Achievement achievement)
        {
            var reward = _achievements.GetReward(achievement.Type);

            if (reward == null)
            {
                // With no reward configured, the whole reward group under the icon's parent is
                // hidden.
                _reward.transform.parent.gameObject.SetActive(false);
                return;
            }

            // The amount label is shown only for amounts above 1, though its text is always set.
            _rewardAmount.gameObject.SetActive(reward.Amount > 1);
            _rewardAmount.text = reward.Amount.ToString();
            _reward.sprite = SpriteCollection.Get<Resource.Type>(reward.Type);

            // The check mark appears only once the achievement is unlocked.
            _rewardCheck.SetActive(achievement.Unlocked);
        }

        private void Start()
        {
            // AchievementsWindow tweens each new row's scale up after creating it.
            transform.SetScale(0f);
        }

        public class Factory : Factory<AchievementItem> {}
    }
}
