// Stands in for Zenject's ProjectContext, SceneContext and ZenjectSceneLoader.
// The first SceneContext makes the ProjectContext from the Resources prefab "ProjectContext"
// (a GameObject with just ProjectContext and its MonoInstaller components). Each context installs
// the MonoInstallers on its GameObject, injects, resolves NonLazy bindings, runs Initialize on its
// first Start, Tick every Update and Dispose on destroy.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace Zenject
{
	public abstract class Context : MonoBehaviour
	{
		private bool _initialized;

		public DiContainer Container { get; private set; }

		protected void Install(DiContainer parent, IEnumerable<MonoBehaviour> behaviours, Action<DiContainer> extraBindings)
		{
			var toInject = behaviours.ToList();
			Container = new DiContainer(parent);
			Container.DefaultParent = parent == null ? transform : null;
			Container.Scene = gameObject.scene;
			extraBindings?.Invoke(Container);
			foreach (var installer in GetComponents<MonoInstaller>())
			{
				installer.InstallContainer = Container;
				installer.InstallBindings();
			}
			foreach (var behaviour in toInject.Where(b => !Container.Injected.Contains(b)))
				Container.InjectMembers(behaviour, null);
			Container.ResolveRoots();
		}

		internal void Initialize()
		{
			if (_initialized)
				return;
			_initialized = true;
			Container.Initialize();
		}

		protected void Update()
		{
			if (_initialized)
				Container.Tick();
		}

		protected void OnDestroy()
		{
			Container?.Dispose();
		}
	}

	public class ProjectContext : Context
	{
		private static ProjectContext _instance;

		static ProjectContext()
		{
			Host.Resetting += () => _instance = null;
		}

		public static ProjectContext Instance
		{
			get
			{
				if (_instance == null)
					Create();
				return _instance;
			}
		}

		// With no "ProjectContext" prefab registered, the engine hands back a blank one. The copy is
		// active while it installs, so the objects its container makes wake once injected.
		private static void Create()
		{
			var gameObject = Instantiate(Resources.Load<GameObject>("ProjectContext"));
			gameObject.name = "ProjectContext";
			DontDestroyOnLoad(gameObject);
			_instance = gameObject.GetComponent<ProjectContext>() ?? gameObject.AddComponent<ProjectContext>();
			_instance.Install(null, gameObject.GetComponentsInChildren<MonoBehaviour>(true), null);
		}
	}

	// Awake comes before every other Awake of its scene, so the scene's behaviours are injected first.
	[DefaultExecutionOrder(-9999)]
	public class SceneContext : Context
	{
		internal static DiContainer NextParent;
		internal static Action<DiContainer> NextExtraBindings;

		static SceneContext()
		{
			Host.Resetting += () =>
			{
				NextParent = null;
				NextExtraBindings = null;
			};
		}

		private void Awake()
		{
			var parent = NextParent ?? ProjectContext.Instance.Container;
			var extraBindings = NextExtraBindings;
			NextParent = null;
			NextExtraBindings = null;
			Install(parent, gameObject.scene.GetRootGameObjects().SelectMany(g => g.GetComponentsInChildren<MonoBehaviour>(true)), extraBindings);
		}

		private void Start()
		{
			ProjectContext.Instance.Initialize();
			Initialize();
		}
	}

	public enum LoadSceneRelationship
	{
		None,
		Child
	}

	public class ZenjectSceneLoader
	{
		private readonly DiContainer _container;

		public ZenjectSceneLoader(DiContainer container)
		{
			_container = container;
		}

		// A child scene's container has this loader's container as parent; otherwise the project's.
		public AsyncOperation LoadSceneAsync(string sceneName, LoadSceneMode loadMode = LoadSceneMode.Single, Action<DiContainer> extraBindings = null, LoadSceneRelationship containerMode = LoadSceneRelationship.None)
		{
			SceneContext.NextParent = containerMode == LoadSceneRelationship.Child ? _container : null;
			SceneContext.NextExtraBindings = extraBindings;
			return SceneManager.LoadSceneAsync(sceneName, loadMode);
		}
	}
}
