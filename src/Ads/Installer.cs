/*
 * Binds VideoAds as an eagerly created singleton. On Android and iOS it also binds a
 * platform-specific SDK key string under the id "sdkKey". On other platforms no key is bound, so
 * VideoAds receives null through its optional injection.
 */
using UnityEngine;
using Zenject;

namespace ValviNia.Ads
{
    public class Installer : Installer<Installer>
    {
        public override void InstallBindings()
        {
            Container.BindInterfacesAndSelfTo<VideoAds>().AsSingle().NonLazy();

            switch (Application.platform)
            {
                case RuntimePlatform.Android:
                {
                    // The id must match the InjectOptional id on the VideoAds constructor.
                    Container.BindInstance("YOUR_ANDROID_TAPJOY_SDK_KEY").WithId("sdkKey").AsSingle();
                    break;
                }
                case RuntimePlatform.IPhonePlayer:
                {
                    Container.BindInstance("YOUR_IOS_TAPJOY_SDK_KEY").WithId("sdkKey").AsSingle();
                    break;
                }
            }
        }
    }
}
