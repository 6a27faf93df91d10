/*
 * Uses reflection to find each type in this assembly that derives from ICryptedPrefsData, and
 * binds one CryptedDataHolder for each of them, plus one Synchronizer, to their interfaces and own
 * types.
 */
using Zenject;
using System.Linq;
using ModestTree;
using Mitaro.Obscuring;

namespace ValviNia.Data
{
    public class Installer : Installer<Installer>
	{
        #region Methods

        public override void InstallBindings()
		{
			GetType().Assembly.GetTypes().Where(x => x.DerivesFrom(typeof(ICryptedPrefsData))).Select(x => typeof(CryptedDataHolder<>).MakeGenericType(x)).ToList().
				ForEach(x => Container.BindInterfacesAndSelfTo(x).AsSingle());
			Container.BindInterfacesAndSelfTo<Synchronizer>().AsSingle();
		}

        #endregion
    }
}
