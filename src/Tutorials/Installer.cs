/*
 * Binds only the tutorial steps that are not yet recorded as passed in the saved TutorialsData, so
 * a finished step is not created again on a later launch.
 */
using System;
using System.Linq;
using ValviNia.Data;
using UnityEngine;
using Zenject;
using Mitaro.Obscuring;

namespace ValviNia.Tutorials
{
    public class Installer : Installer<Installer>
    {
        public override void InstallBindings ()
        {
            var passed = Container.Resolve<CryptedDataHolder<TutorialsData>>().Data.StepsPassed;
            // The array order is the tutorial order; any step whose type is already in StepsPassed
            // is filtered out.
            var steps  = new[] { typeof(FirstStep), typeof(SecondStep), typeof(ThirdStep), typeof(ForthStep), typeof(FifthStep) }
                .Where(x => !passed.Contains(x))
                .ToArray();
            
            foreach (var step in steps)
            {
                // The interface binding hands each step's IInitializable to Zenject so its
                // Initialize runs; the second binding adds the same single instance to the
                // List<TutorialStep> that Tutorial receives.
                Container.BindInterfacesAndSelfTo(step).AsSingle().NonLazy();
                Container.Bind<TutorialStep>().To(step).AsSingle();
            }

            Container.BindInterfacesAndSelfTo<Tutorial>().AsSingle().NonLazy();
            
            Container.Bind<TutorialStepView>().FromComponentInNewPrefabResource("Prefabs/Tutorial/StepView").UnderTransform(GameObject.FindGameObjectWithTag("TutorialRoot").transform).AsSingle();
            // The WhenInjectedInto condition gives ForthStep the GameStepView prefab, while every
            // other step gets the general StepView; both are placed under the object tagged
            // TutorialRoot.
            Container.Bind<TutorialStepView>().FromComponentInNewPrefabResource("Prefabs/Tutorial/GameStepView").UnderTransform(GameObject.FindGameObjectWithTag("TutorialRoot").transform).AsSingle().WhenInjectedInto<ForthStep>();
        }
    }
}
