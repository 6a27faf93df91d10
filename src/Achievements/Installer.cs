/*
 * Registers the achievement system in the Zenject container. It loads the achievements database
 * from Resources, exposes its regular and incremental achievements as a single sequence, and
 * creates the manager eagerly at startup.
 */
using System.Collections.Generic;
using System.Linq;
using ValviNia.Data;
using Mitaro.Obscuring;
using Zenject;

namespace ValviNia.Achievements
{
    public class Installer : Installer<Installer>
    {
        public override void InstallBindings()
        {
            Container.Bind<AchievementsDatabase>().FromResource("AchievementsDatabase").AsSingle();

            Container.Bind<IEnumerable<Achievement>>().FromMethod(GetAchievements);

            // NonLazy constructs the manager at startup even if nothing injects it, which fills
            // the static achievement table early.
            Container.BindInterfacesAndSelfTo<AchievementsManager>().AsSingle().NonLazy();
        }

        private IEnumerable<Achievement> GetAchievements(InjectContext injectContext)
        {
            var database  = Container.Resolve<AchievementsDatabase>();
            // Regular achievements come first, followed by incremental ones cast to the base type.
            return database.Achievements.Concat(database.Incremental.Cast<Achievement>());
        }
    }
}
