/*
 * Records completed tutorial steps: from Initialize until Dispose it listens to StepPassed, adds
 * each reported step type to the saved TutorialsData, and writes the data at once.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using ValviNia.Data;
using Zenject;
using Mitaro.Obscuring;

namespace ValviNia.Tutorials
{
    public class Tutorial : IInitializable, IDisposable
    {
        /// <summary>
        /// Static so that Any can be checked without an instance; the constructor overwrites it
        /// with the list of steps still to be shown.
        /// </summary>
        private static List<TutorialStep> _steps;
        private readonly CryptedDataHolder<TutorialsData> _data;
        private readonly StepPassed _stepPassed;

        public Tutorial(CryptedDataHolder<TutorialsData> data, StepPassed stepPassed, List<TutorialStep> steps)
        {
            _data       = data;
            _stepPassed = stepPassed;
            _steps      = steps;
        }

        /// <summary>
        /// False before any Tutorial has been built, and also when no remaining step is currently
        /// showing its view.
        /// </summary>
        public static bool Any => _steps != null && _steps.Any(x => x.Active);

        public void Initialize ()
        {
            _stepPassed.Listen( OnStepPassed );
        }

        public void Dispose ()
        {
            _stepPassed.Unlisten( OnStepPassed );
        }

        private void OnStepPassed (Type type)
        {
            _data.Data.StepsPassed.Add(type);
            _data.Write();
        }
    }
}
