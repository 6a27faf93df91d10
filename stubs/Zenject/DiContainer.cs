// Stands in for Zenject's DiContainer, InjectContext and IInstantiator: bindings, resolution,
// injection and the lifecycle lists (IInitializable, ITickable, IDisposable) a context runs.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.SceneManagement;
using Object = UnityEngine.Object;

namespace Zenject
{
	/// <summary>
	/// Keeps bindings from contract types to Binding records and resolves a request by asking this
	/// container, then each parent in turn, building instances by reflection. Construction uses the
	/// constructor marked [Inject], or else the one with the fewest parameters; then fields and
	/// properties get values, then [Inject] methods run. Call arguments are matched by type before
	/// the container is asked. A context must call ResolveRoots before Initialize, Tick and
	/// Dispose, which do nothing until then because their lists stay null.
	/// </summary>
	public interface IInstantiator
	{
		T Instantiate<T>();
		T InstantiatePrefabForComponent<T>(Object prefab, Transform parent);
	}

	public interface IInitializable
	{
		void Initialize();
	}

	public interface ITickable
	{
		void Tick();
	}

	public class InjectContext
	{
		public Type ObjectType;
		public object ObjectInstance;
		public Type MemberType;
		public object Id;
		public bool Optional;
	}

	public class DiContainer : IInstantiator
	{
		private const BindingFlags Members = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

		private readonly DiContainer _parent;
		private readonly Dictionary<Type, List<Binding>> _bindings = new Dictionary<Type, List<Binding>>();
		private List<IInitializable> _initializables;
		private List<ITickable> _tickables;
		private List<IDisposable> _disposables;

		internal readonly Dictionary<(Type, object), object> Singles = new Dictionary<(Type, object), object>();
		internal readonly List<Binding> NonLazy = new List<Binding>();
		internal readonly HashSet<object> Injected = new HashSet<object>();
		internal Transform DefaultParent;
		internal Scene Scene;
		internal event Action Disposing;

		public DiContainer(DiContainer parent)
		{
			_parent = parent;
			BindInstance(this);
			Bind<IInstantiator>().FromInstance(this);
			Bind<ZenjectSceneLoader>().AsSingle();
		}

		public Binder Bind<T>()
		{
			return new Binder(Add(typeof(T), typeof(T)));
		}

		public Binder Rebind<T>()
		{
			if (_bindings.TryGetValue(typeof(T), out var list))
				list.RemoveAll(b => b.Id == null);
			return Bind<T>();
		}

		public Binder BindInterfacesAndSelfTo<T>()
		{
			return BindInterfacesAndSelfTo(typeof(T));
		}

		public Binder BindInterfacesAndSelfTo(Type type)
		{
			return new Binder(Add(type, type.GetInterfaces().Append(type).ToArray()));
		}

		public Binder BindInstance<T>(T instance)
		{
			return Bind<T>().FromInstance(instance);
		}

		public Binder DeclareSignal<T>()
		{
			return Bind<T>().AsCached();
		}

		public SignalBinder<TParam, TSignal> BindSignal<TParam, TSignal>() where TSignal : Signal<TParam, TSignal>
		{
			return new SignalBinder<TParam, TSignal>(this);
		}

		public Binder BindFactory<TValue, TFactory>()
		{
			return BindFactory(typeof(TValue), typeof(TFactory));
		}

		public Binder BindFactory<TParam1, TValue, TFactory>()
		{
			return BindFactory(typeof(TValue), typeof(TFactory));
		}

		public Binder BindFactory<TParam1, TParam2, TValue, TFactory>()
		{
			return BindFactory(typeof(TValue), typeof(TFactory));
		}

		public Binder BindFactory<TParam1, TParam2, TParam3, TValue, TFactory>()
		{
			return BindFactory(typeof(TValue), typeof(TFactory));
		}

		public Binder BindMemoryPool<TItem, TPool>() where TPool : MemoryPoolBase<TItem>
		{
			var item = new Binding { Container = this, Concrete = typeof(TItem) };
			var binder = new Binder(Add(typeof(TPool), typeof(TPool)), item);
			binder.Binding.Scope = Scope.Cached;
			binder.Binding.From = (context, args, made) =>
			{
				var pool = (TPool)Instantiate(typeof(TPool), null, made);
				pool.Fill(binder.Size, binder.Expand, () => (TItem)item.Create(new InjectContext { MemberType = typeof(TItem) }, null, null));
				return pool;
			};
			return binder;
		}

		public void Inject(object instance)
		{
			Injected.Add(instance);
			InjectMembers(instance, null);
		}

		public T Resolve<T>()
		{
			return (T)Resolve(new InjectContext { MemberType = typeof(T) });
		}

		public T ResolveId<T>(object id)
		{
			return (T)Resolve(new InjectContext { MemberType = typeof(T), Id = id });
		}

		public T Instantiate<T>()
		{
			return (T)Instantiate(typeof(T), null);
		}

		public T InstantiatePrefabForComponent<T>(Object prefab, Transform parent)
		{
			return InstantiatePrefab(prefab, parent, null).GetComponentInChildren<T>();
		}

		private Binding Add(Type concrete, params Type[] contracts)
		{
			var binding = new Binding { Container = this, Concrete = concrete };
			foreach (var contract in contracts)
			{
				if (!_bindings.TryGetValue(contract, out var list))
					_bindings[contract] = list = new List<Binding>();
				list.Add(binding);
			}
			return binding;
		}

		private Binder BindFactory(Type value, Type factory)
		{
			var item = new Binding { Container = this, Concrete = value };
			var binding = Add(factory, factory);
			binding.Scope = Scope.Cached;
			binding.From = (context, args, made) =>
			{
				var instance = (FactoryBase)Instantiate(factory, null, made);
				instance.Target = item;
				return instance;
			};
			return new Binder(binding, item);
		}

		private IEnumerable<Binding> Matches(InjectContext context)
		{
			return _bindings.TryGetValue(context.MemberType, out var list)
				? list.Where(b => Equals(b.Id, context.Id) && (b.When == null || b.When(context))).ToList()
				: Enumerable.Empty<Binding>();
		}

		// The nearest container with a match answers; there a binding whose condition holds wins
		// over unconditional ones. Lists, arrays and IEnumerable take every match up the chain.
		internal object Resolve(InjectContext context)
		{
			for (var container = this; container != null; container = container._parent)
			{
				var found = container.Matches(context).ToList();
				if (found.Any(b => b.When != null))
					found.RemoveAll(b => b.When == null);
				// Both failures in Resolve throw InvalidOperationException, where Zenject throws
				// its own ZenjectException.
				if (found.Count > 1)
					throw new InvalidOperationException($"Found multiple matches for {context.MemberType} while building {context.ObjectType}");
				if (found.Count == 1)
					return found[0].Get(context);
			}

			var element = ElementType(context.MemberType);
			if (element != null)
			{
				var itemContext = new InjectContext { ObjectType = context.ObjectType, ObjectInstance = context.ObjectInstance, MemberType = element, Id = context.Id };
				var items = new List<object>();
				for (var container = this; container != null; container = container._parent)
					items.AddRange(container.Matches(itemContext).Select(b => b.Get(itemContext)));
				var array = Array.CreateInstance(element, items.Count);
				Array.Copy(items.ToArray(), array, items.Count);
				return context.MemberType.IsArray ? array : Activator.CreateInstance(typeof(List<>).MakeGenericType(element), array);
			}

			if (context.Optional)
				return context.MemberType.IsValueType ? Activator.CreateInstance(context.MemberType) : null;

			throw new InvalidOperationException($"Unable to resolve {context.MemberType}{(context.Id == null ? "" : " with id " + context.Id)} while building {context.ObjectType}");
		}

		private static Type ElementType(Type type)
		{
			if (type.IsArray)
				return type.GetElementType();
			if (type.IsGenericType && (type.GetGenericTypeDefinition() == typeof(List<>) || type.GetGenericTypeDefinition() == typeof(IEnumerable<>)))
				return type.GetGenericArguments()[0];
			return null;
		}

		// A singleton is known before its members are injected, so members may point back at it.
		internal object Instantiate(Type type, List<(Type Type, object Value)> args, Action<object> made = null)
		{
			args = args?.ToList();
			var constructor = type.GetConstructors(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)
				.OrderByDescending(c => c.IsDefined(typeof(InjectAttribute)))
				.ThenBy(c => c.GetParameters().Length)
				.First();
			var instance = constructor.Invoke(constructor.GetParameters()
				.Select(p => Value(type, null, p.ParameterType, p.GetCustomAttribute<InjectAttributeBase>(), args)).ToArray());
			made?.Invoke(instance);
			InjectMembers(instance, args);
			return instance;
		}

		// Fields and properties first, then [Inject] methods, each from the base class down.
		internal void InjectMembers(object instance, List<(Type Type, object Value)> args)
		{
			var type = instance.GetType();
			var chain = new List<Type>();
			for (var t = type; t != null && t != typeof(object); t = t.BaseType)
				chain.Insert(0, t);

			foreach (var t in chain)
			{
				foreach (var field in t.GetFields(Members))
				{
					var attribute = field.GetCustomAttribute<InjectAttributeBase>();
					if (attribute != null)
						field.SetValue(instance, Value(type, instance, field.FieldType, attribute, args));
				}

				foreach (var property in t.GetProperties(Members))
				{
					var attribute = property.GetCustomAttribute<InjectAttributeBase>();
					if (attribute != null)
						property.SetValue(instance, Value(type, instance, property.PropertyType, attribute, args));
				}
			}

			foreach (var method in chain.SelectMany(t => t.GetMethods(Members)).Where(m => m.IsDefined(typeof(InjectAttribute))))
			{
				method.Invoke(instance, method.GetParameters()
					.Select(p => Value(type, instance, p.ParameterType, p.GetCustomAttribute<InjectAttributeBase>(), args)).ToArray());
			}
		}

		private object Value(Type owner, object instance, Type type, InjectAttributeBase attribute, List<(Type Type, object Value)> args)
		{
			var index = args == null ? -1 : args.FindIndex(a => type.IsAssignableFrom(a.Type));
			if (index >= 0)
			{
				var value = args[index].Value;
				args.RemoveAt(index);
				return value;
			}

			return Resolve(new InjectContext
			{
				ObjectType = owner,
				ObjectInstance = instance,
				MemberType = type,
				Id = attribute?.Id,
				Optional = attribute is InjectOptionalAttribute
			});
		}

		// The prefab is copied inactive, so its behaviours are injected before their Awake.
		internal GameObject InstantiatePrefab(Object prefab, Transform parent, string name, Action<GameObject> made = null)
		{
			var template = prefab as GameObject ?? ((Component)prefab).gameObject;
			var active = template.activeSelf;
			template.SetActive(false);
			var gameObject = Object.Instantiate(template);
			template.SetActive(active);
			Place(gameObject, parent);
			if (name != null)
				gameObject.name = name;
			made?.Invoke(gameObject);
			foreach (var behaviour in gameObject.GetComponentsInChildren<MonoBehaviour>(true))
				InjectMembers(behaviour, null);
			gameObject.SetActive(active);
			return gameObject;
		}

		// Under the parent given, else the context's default parent, else at the root of its scene.
		internal void Place(GameObject gameObject, Transform parent)
		{
			if ((parent ?? DefaultParent) is Transform transform)
				gameObject.transform.SetParent(transform, false);
			else
				SceneManager.MoveGameObjectToScene(gameObject, Scene);
		}

		internal Component AddComponent(GameObject gameObject, Type type, List<(Type Type, object Value)> args, Action<object> made)
		{
			var component = gameObject.AddComponent(type);
			made?.Invoke(component);
			InjectMembers(component, args);
			return component;
		}

		internal void ResolveRoots()
		{
			foreach (var binding in NonLazy.ToList())
				binding.Get(new InjectContext { MemberType = binding.Concrete });
			_initializables = Local<IInitializable>();
			_tickables = Local<ITickable>();
			_disposables = Local<IDisposable>();
		}

		private List<T> Local<T>()
		{
			var context = new InjectContext { MemberType = typeof(T) };
			return Matches(context).Select(b => (T)b.Get(context)).ToList();
		}

		internal void Initialize()
		{
			_initializables?.ForEach(i => i.Initialize());
		}

		internal void Tick()
		{
			_tickables?.ForEach(t => t.Tick());
		}

		internal void Dispose()
		{
			_disposables?.ForEach(d => d.Dispose());
			Disposing?.Invoke();
		}
	}

	internal enum Scope
	{
		Transient,
		Cached,
		Single
	}

	// Makes a binding's instance; made hears of it before its members are injected.
	internal delegate object Source(InjectContext context, List<(Type Type, object Value)> args, Action<object> made);

	internal class Binding
	{
		public DiContainer Container;
		public Type Concrete;
		public object Id;
		public Scope Scope;
		public Func<InjectContext, bool> When;
		public Source From;
		public Func<InjectContext, Transform> Parent;
		public string Name;

		// AsSingle built from the type itself is one instance per concrete type per container;
		// every other source keeps its own instance per binding.
		public object Get(InjectContext context)
		{
			if (Scope == Scope.Transient)
				return Create(context, null, null);

			var key = (Concrete, Scope == Scope.Single && From == null ? null : this);
			if (Container.Singles.TryGetValue(key, out var instance))
				return instance;
			instance = Create(context, null, made => Container.Singles[key] = made);
			return Container.Singles[key] = instance;
		}

		public object Create(InjectContext context, List<(Type Type, object Value)> args, Action<object> made)
		{
			return From != null ? From(context, args, made) : Container.Instantiate(Concrete, args, made);
		}
	}
}
