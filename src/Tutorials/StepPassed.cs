/*
 * Zenject signal carrying the Type of the tutorial step that was just completed.
 */
using Zenject;

namespace ValviNia.Tutorials
{
    public class StepPassed : Signal<System.Type, StepPassed>
    {
    }
}
