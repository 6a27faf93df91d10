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
			return From((context, args) => instance);
		}

		public Binder FromMethod<TResult>(Func<InjectContext, TResult> method)
		{
			return From((context, args) => method(context));
		}

		public Binder FromResource(string path)
		{
			return From((context, args) => Resources.Load(path, _target.Concrete));
		}

		public Binder FromNewComponentOnNewGameObject()
		{
			return From((context, args) =>
			{
				var gameObject = new GameObject(_target.Name ?? _target.Concrete.Name);
				gameObject.SetActive(false);
				gameObject.transform.SetParent(_target.Parent?.Invoke(context) ?? Container.DefaultParent, false);
				var component = Container.AddComponent(gameObject, _target.Concrete, args);
				gameObject.SetActive(true);
				return component;
			});
		}

		public Binder FromNewComponentOn(GameObject gameObject)
		{
			return From((context, args) => Container.AddComponent(gameObject, _target.Concrete, args));
		}

		// Takes the component already on the injected object's GameObject, else adds one.
		public Binder FromNewComponentSibling()
		{
			return From((context, args) =>
			{
				var gameObject = ((Component)context.ObjectInstance).gameObject;
				return gameObject.GetComponent(_target.Concrete) ?? Container.AddComponent(gameObject, _target.Concrete, args);
			});
		}

		public Binder FromComponentInHierarchy()
		{
			return From((context, args) => Object.FindObjectsOfType(_target.Concrete).FirstOrDefault());
		}

		public Binder FromComponentInNewPrefabResource(string path)
		{
			return From((context, args) => Container
				.InstantiatePrefab(Resources.Load(path), _target.Parent?.Invoke(context), _target.Name)
				.GetComponentInChildren(_target.Concrete, true));
		}

		// The custom factory is made once by the container and asked for every item.
		public Binder FromFactory<TFactory>()
		{
			object factory = null;
			return From((context, args) =>
			{
				factory = factory ?? Container.Instantiate(typeof(TFactory), null);
				return typeof(TFactory).GetMethod("Create", Type.EmptyTypes).Invoke(factory, null);
			});
		}

		private Binder From(Func<InjectContext, System.Collections.Generic.List<(Type Type, object Value)>, object> from)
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
