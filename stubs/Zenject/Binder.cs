// Stands in for Zenject's fluent binding chain (To, From..., As..., When..., NonLazy, pool sizes).
// For a factory or pool the chain describes the items it makes, while WithId, As..., When and
// NonLazy apply to the factory or pool binding itself.
using System;
using System.Linq;
using UnityEngine;
using Object = UnityEngine.Object;

namespace Zenject
{
	internal enum PoolExpand
	{
		OneAtATime,
		Doubling,
		Fixed
	}

	public class Binder
	{
		internal readonly Binding Binding;
		private readonly Binding _target;
		internal int Size;
		internal PoolExpand Expand;

		internal Binder(Binding binding, Binding target = null)
		{
			Binding = binding;
			_target = target ?? binding;
		}

		private DiContainer Container => Binding.Container;

		public Binder To<TConcrete>()
		{
			return To(typeof(TConcrete));
		}

		public Binder To(Type type)
		{
			_target.Concrete = type;
			return this;
		}

		public Binder ToSelf()
		{
			return this;
		}

		public Binder WithId(object id)
		{
			Binding.Id = id;
			return this;
		}

		public Binder FromInstance(object instance)
		{
			return From((context, args, made) => instance);
		}

		public Binder FromMethod<TResult>(Func<InjectContext, TResult> method)
		{
			return From((context, args, made) => method(context));
		}

		public Binder FromResource(string path)
		{
			return From((context, args, made) => Resources.Load(path, _target.Concrete));
		}

		public Binder FromNewComponentOnNewGameObject()
		{
			return From((context, args, made) =>
			{
				var gameObject = new GameObject(_target.Name ?? _target.Concrete.Name);
				gameObject.SetActive(false);
				Container.Place(gameObject, _target.Parent?.Invoke(context));
				var component = Container.AddComponent(gameObject, _target.Concrete, args, made);
				gameObject.SetActive(true);
				return component;
			});
		}

		public Binder FromNewComponentOn(GameObject gameObject)
		{
			return From((context, args, made) => Container.AddComponent(gameObject, _target.Concrete, args, made));
		}

		// Takes the component already on the injected object's GameObject, else adds one.
		public Binder FromNewComponentSibling()
		{
			return From((context, args, made) =>
			{
				var gameObject = ((Component)context.ObjectInstance).gameObject;
				return gameObject.GetComponent(_target.Concrete) ?? Container.AddComponent(gameObject, _target.Concrete, args, made);
			});
		}

		public Binder FromComponentInHierarchy()
		{
			// Looks only at components on active GameObjects in every loaded scene and takes the
			// first. Zenject's version by default also includes inactive objects and searches from
			// the roots of the container's context.
			return From((context, args, made) => Object.FindObjectsOfType(_target.Concrete).FirstOrDefault());
		}

		public Binder FromComponentInNewPrefabResource(string path)
		{
			return From((context, args, made) =>
			{
				Component component = null;
				Container.InstantiatePrefab(Resources.Load(path), _target.Parent?.Invoke(context), _target.Name, gameObject =>
				{
					component = gameObject.GetComponentInChildren(_target.Concrete, true)
						?? throw new InvalidOperationException($"The prefab at Resources path {path} has no {_target.Concrete}");
					made?.Invoke(component);
				});
				return component;
			});
		}

		// The custom factory is made once by the container and asked for every item.
		public Binder FromFactory<TFactory>()
		{
			object factory = null;
			return From((context, args, made) =>
			{
				factory = factory ?? Container.Instantiate(typeof(TFactory), null);
				return typeof(TFactory).GetMethod("Create", Type.EmptyTypes).Invoke(factory, null);
			});
		}

		private Binder From(Source from)
		{
			_target.From = from;
			return this;
		}

		public Binder UnderTransform(Transform parent)
		{
			_target.Parent = context => parent;
			return this;
		}

		public Binder UnderTransform(Func<InjectContext, Transform> parent)
		{
			_target.Parent = parent;
			return this;
		}

		public Binder WithGameObjectName(string name)
		{
			_target.Name = name;
			return this;
		}

		public Binder AsSingle()
		{
			Binding.Scope = Scope.Single;
			return this;
		}

		public Binder AsCached()
		{
			Binding.Scope = Scope.Cached;
			return this;
		}

		public Binder AsTransient()
		{
			Binding.Scope = Scope.Transient;
			return this;
		}

		public Binder NonLazy()
		{
			Container.NonLazy.Add(Binding);
			return this;
		}

		public Binder When(Func<InjectContext, bool> condition)
		{
			Binding.When = condition;
			return this;
		}

		public Binder WhenInjectedInto<TTarget>()
		{
			return WhenInjectedInto(typeof(TTarget));
		}

		public Binder WhenInjectedInto(params Type[] targets)
		{
			return When(context => context.ObjectType != null && targets.Any(t => t.IsAssignableFrom(context.ObjectType)));
		}

		public Binder WithInitialSize(int size)
		{
			Size = size;
			return this;
		}

		public Binder WithFixedSize(int size)
		{
			Size = size;
			Expand = PoolExpand.Fixed;
			return this;
		}

		public Binder ExpandByDoubling()
		{
			Expand = PoolExpand.Doubling;
			return this;
		}

		public Binder ExpandByOneAtATime()
		{
			Expand = PoolExpand.OneAtATime;
			return this;
		}
	}
}
