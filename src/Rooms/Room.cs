namespace ValviNia.Rooms
{
    using System;
    using ValviNia.Rooms.Signals;
    using UnityEngine;
    using UnityEngine.SceneManagement;
    using Zenject;

    /// <summary>
    /// A place the camera moves to. A room with a scene of its own loads it as a child of the main
    /// scene's context on Load and unloads it on Dispose.
    /// </summary>
    public class Room : MonoBehaviour
    {
        public bool Default;

        [SerializeField]
        private string _scene;

        [Inject]
        protected ExitRoom ExitRoom;

        [Inject]
        private ZenjectSceneLoader _sceneLoader;

        [Inject]
        private DiContainer _container;

        public Vector3 Position
        {
            get { return transform.position; }
        }

        public bool Loaded { get; private set; }

        /// <summary>
        /// Fires once per load; the listeners are dropped after it fires.
        /// </summary>
        public event Action OnLoaded;

        public void Load()
        {
            if (string.IsNullOrEmpty(_scene))
            {
                SetLoaded();
                return;
            }

            SceneManager.sceneLoaded += OnSceneLoaded;
            _sceneLoader.LoadSceneAsync(_scene, LoadSceneMode.Additive, null, LoadSceneRelationship.Child);
        }

        public virtual void Init(Action callback = null)
        {
            if (callback != null) callback();
        }

        /// <summary>
        /// A room without its own exit rule always lets the player leave.
        /// </summary>
        public virtual void Exit(Action<bool> callback)
        {
            if (callback != null) callback(true);
        }

        public virtual void Dispose(Action callback)
        {
            Loaded = false;

            if (string.IsNullOrEmpty(_scene))
            {
                if (callback != null) callback();
                return;
            }

            UnityEngine.Events.UnityAction<Scene> onUnloaded = null;
            onUnloaded = scene =>
            {
                if (scene.name != _scene) return;
                SceneManager.sceneUnloaded -= onUnloaded;
                // The child scene re-injected the shared singletons with its bindings; they get this
                // scene's back.
                ReInstaller.Install(_container);
                if (callback != null) callback();
            };
            SceneManager.sceneUnloaded += onUnloaded;
            SceneManager.UnloadSceneAsync(_scene);
        }

        private void OnSceneLoaded(Scene scene, LoadSceneMode mode)
        {
            if (scene.name != _scene) return;

            SceneManager.sceneLoaded -= OnSceneLoaded;
            SetLoaded();
        }

        private void SetLoaded()
        {
            Loaded = true;

            var onLoaded = OnLoaded;
            OnLoaded = null;
            if (onLoaded != null) onLoaded();
        }
    }
}
