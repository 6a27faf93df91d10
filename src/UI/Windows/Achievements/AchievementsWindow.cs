/*
 * Opens the achievements list. The window activates, plays its open sound and pops in with an
 * elastic scale. After that, one row per enabled achievement is created and popped in, one every
 * 0.05 s.
 */
namespace ValviNia.UI.Windows.Achievements
{
    using System;
    using System.Linq;
    using ValviNia.Achievements;
    using Extensions;
    using UnityEngine;
    using Zenject;
    using DG.Tweening;
    using SoundFX;

    public class AchievementsWindow : Window
    {
        [SerializeField]
        private Transform _itemsRoot;

        [Inject]
        private AchievementItem.Factory _factory;

        /// <summary>
        /// Parameters are ignored; this window needs no setup.
        /// </summary>
        public override void Init(Parameters parameters = null)
        {
        }

        public override void Show(Action callback = null)
        {
            gameObject.SetActive(true);

            Sounds.Play(OpenSound);

            // Row steps are appended to this same sequence after the AppearGUI callback, so rows
            // start appearing only once the window's pop-in has finished.
            var sequence = transform.SetScale(0f)
                .DoScaleFastElastic()
                .AppendCallback(() => { AppearGUI(callback); });

            // Covers every Kind except Error, in enum value order. Kinds with no achievement or
            // with a disabled one are dropped.
            var achievements = Enum.GetValues(typeof(Achievement.Kind))
                .Cast<Achievement.Kind>()
                .Where(x => x != Achievement.Kind.Error)
                .Select(AchievementsManager.GetAchievement)
                .Where(x => x != null && x.Enabled);

            foreach (var current in achievements)
            {
                // Example: ten achievements make the last row appear 0.5 s after AppearGUI. Each
                // callback captures its own loop variable, so each row gets its own achievement.
                sequence.AppendInterval(0.05f)
                    .AppendCallback(() =>
                                    {
                                        var item = _factory.Create()
                                                           .Initialize(current);

                                        // Passing false keeps the item's local transform values
                                        // under the new parent.
                                        item.transform.SetParent(_itemsRoot, false);

                                        item.transform.DoScaleFastElastic();
                                    });
            }
        }
    }
}
