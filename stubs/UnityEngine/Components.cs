// Stands in for Unity's built-in components, without rendering or physics: Camera, Canvas,
// AudioSource (plays printed), Animator (parameters, triggers, a state clock), Animation,
// SpriteRenderer, ParticleSystem, BoxCollider2D.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed class Camera : Behaviour
    {
        /// <summary>
        /// Returns the first Camera found, tagged or not, where Unity's Camera.main only considers
        /// cameras tagged MainCamera.
        /// </summary>
        public static Camera main => Object.FindObjectOfType<Camera>();
        public int pixelWidth => Screen.width;
        public int pixelHeight => Screen.height;
        public float aspect => (float)Screen.width / Screen.height;
    }

    public sealed class Canvas : Behaviour
    {
        public static void ForceUpdateCanvases() { }
    }

    public sealed class AudioSource : Behaviour
    {
        public AudioClip clip;
        public bool loop;
        public float volume = 1;

        public void Play()
        {
            if (clip != null) Console.WriteLine("audio: " + clip.name);
        }

        public void Stop() { }

        public void PlayOneShot(AudioClip clip, float volumeScale) => Console.WriteLine("audio: " + clip.name);
    }

    public struct AnimatorStateInfo
    {
        public float normalizedTime;
    }

    public sealed class Animator : Behaviour
    {
        internal readonly Dictionary<string, int> ints = new Dictionary<string, int>();
        readonly HashSet<string> m_Triggers = new HashSet<string>();
        float m_StateTime;

        public bool isInitialized => gameObject.activeInHierarchy;

        public void SetTrigger(string name)
        {
            m_Triggers.Add(name);
            m_StateTime = 0;
        }

        public void SetInteger(string name, int value) => ints[name] = value;
        public bool IsInTransition(int layerIndex) => false;
        /// <summary>
        /// Here normalizedTime counts seconds since the last trigger, where Unity gives the
        /// fraction of the current state's length played.
        /// </summary>
        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex) => new AnimatorStateInfo { normalizedTime = m_StateTime };

        void Update() => m_StateTime += Time.deltaTime;
    }

    public sealed class Animation : Behaviour { }

    public sealed class SpriteRenderer : Component
    {
        public Sprite sprite;
        public Color color = Color.white;
    }

    public sealed class ParticleSystem : Component
    {
        public void Play() { }
        public void Clear() { }
    }

    public sealed class BoxCollider2D : Behaviour { }
}
