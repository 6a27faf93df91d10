/*
 * Binds common Unity components so that injected fields receive them. Most bindings are resolved
 * at injection time from the object being injected into and its children, through the two helper
 * methods at the bottom. Camera and the CounterView array are found scene-wide instead, and
 * MenuGranny is taken from the hierarchy. The helpers read InjectContext.ObjectInstance, so child
 * lookups resolve only for MonoBehaviour targets; any other target gets null.
 */
using System.Collections.Generic;
using System.Linq;
using ValviNia.Ambient;
using ValviNia.Cheats;
using ValviNia.Counters.Views;
using ValviNia.UI;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Zenject;

namespace ValviNia
{
    public class ComponentsInstaller : Installer<ComponentsInstaller>
    {
        public override void InstallBindings()
        {
            Container.Bind<Animator>().ToSelf().FromMethod(ComponentInChildren<Animator>);
            Container.Bind<Animation>().ToSelf().FromMethod(ComponentInChildren<Animation>);

            Container.Bind<SpriteRenderer>().ToSelf().FromMethod(ComponentInChildren<SpriteRenderer>);
            Container.Bind<Image>().ToSelf().FromMethod(ComponentInChildren<Image>);
            Container.Bind<Button>().ToSelf().FromMethod(ComponentInChildren<Button>);
            Container.Bind<List<Button>>().FromMethod(ComponentsInChildren<Button>);
            Container.Bind<List<AnimatedAppearance>>().FromMethod(ComponentsInChildren<AnimatedAppearance>);

            Container.Bind<TMP_InputField>().FromMethod(ComponentInChildren<TMP_InputField>);
            Container.Bind<TextMeshProUGUI>().ToSelf().FromMethod(ComponentInChildren<TextMeshProUGUI>);

            // Takes the first Camera that FindObjectOfType returns, with no link to the target
            // object.
            Container.Bind<Camera>().ToSelf().FromMethod(injectContext => Object.FindObjectOfType<Camera>());

            Container.Bind<CounterView[]>()
                .FromMethod(ctx => Object.FindObjectsOfType<CounterView>());

            Container.Bind<List<CheatsEditItem>>().FromMethod(ComponentsInChildren<CheatsEditItem>);

            Container.Bind<MenuGranny>().FromComponentInHierarchy();

        }

        private List<T> ComponentsInChildren<T>(InjectContext injectContext) where T : Component
        {
            var monoBehaviour = injectContext.ObjectInstance as MonoBehaviour;

            // Passing true includes inactive children; the object's own components are part of the
            // result.
            return monoBehaviour != null ? monoBehaviour.GetComponentsInChildren<T>(true).ToList() : null;
        }

        private T ComponentInChildren<T>(InjectContext injectContext) where T : Component
        {
            var monoBehaviour = injectContext.ObjectInstance as MonoBehaviour;

            // Returns the first match, checking the object itself before its children, inactive
            // ones included.
            return monoBehaviour != null ? monoBehaviour.GetComponentInChildren<T>(true) : null;
        }
    }
}
