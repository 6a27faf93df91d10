/*
 * Base for splash screens; Play runs the animation and invokes the callback when it is done.
 */
namespace ValviNia.Splashes
{
    using System;
    using UnityEngine;

    public abstract class Splash : MonoBehaviour
    {
        public abstract void Play(Action callback = null);
    }
}
