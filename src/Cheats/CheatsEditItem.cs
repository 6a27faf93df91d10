/*
 * Base for one cheat field that reloads its displayed value when asked.
 */
using UnityEngine;

namespace ValviNia.Cheats
{
    public abstract class CheatsEditItem : MonoBehaviour
    {
        public abstract void UpdateView();
    }
}
