// Stands in for Zenject's factories (IFactory, Factory<..., T>) and memory pools
// (MemoryPool, MonoMemoryPool with their OnCreated/OnSpawned/OnDespawned/Reinitialize hooks).
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Zenject
{
	/// <summary>
	/// Factories build their value through the container, or through the binding BindFactory
	/// attached, and pass each call argument with its declared type. Pools create their items up
	/// front and hand them out from a stack; an empty pool grows by one item, or by its current
	/// total when doubling. A fixed pool that runs out throws InvalidOperationException here, where
	/// Zenject throws PoolExceededFixedSizeException.
	/// </summary>
	public interface IFactory<TValue>
	{
		TValue Create();
	}

	// Builds through the container with the arguments; BindFactory sets how (From...).
	public abstract class FactoryBase
	{
		[Inject]
		private DiContainer _container;
		internal Binding Target;

		internal object Make(Type value, params (Type, object)[] args)
		{
			var list = new List<(Type, object)>(args);
			return Target != null
				? Target.Create(new InjectContext { MemberType = value }, list, null)
				: _container.Instantiate(value, list);
		}
	}

	public class Factory<TValue> : FactoryBase, IFactory<TValue>
	{
		public TValue Create()
		{
			return (TValue)Make(typeof(TValue));
		}
	}

	public class Factory<TParam1, TValue> : FactoryBase
	{
		public TValue Create(TParam1 param1)
		{
			return (TValue)Make(typeof(TValue), (typeof(TParam1), param1));
		}
	}

	public class Factory<TParam1, TParam2, TValue> : FactoryBase
	{
		public TValue Create(TParam1 param1, TParam2 param2)
		{
			return (TValue)Make(typeof(TValue), (typeof(TParam1), param1), (typeof(TParam2), param2));
		}
	}

	public class Factory<TParam1, TParam2, TParam3, TValue> : FactoryBase
	{
		public TValue Create(TParam1 param1, TParam2 param2, TParam3 param3)
		{
			return (TValue)Make(typeof(TValue), (typeof(TParam1), param1), (typeof(TParam2), param2), (typeof(TParam3), param3));
		}
	}

	public abstract class MemoryPoolBase<TValue>
	{
		private readonly Stack<TValue> _inactive = new Stack<TValue>();
		private Func<TValue> _create;
		private PoolExpand _expand;
		private int _total;

		internal void Fill(int size, PoolExpand expand, Func<TValue> create)
		{
			_create = create;
			_expand = expand;
			Add(size);
		}

		private void Add(int count)
		{
			for (var i = 0; i < count; i++)
			{
				var item = _create();
				_total++;
				OnCreated(item);
				_inactive.Push(item);
			}
		}

		protected TValue Get()
		{
			if (_inactive.Count == 0)
			{
				if (_expand == PoolExpand.Fixed)
					throw new InvalidOperationException($"{GetType()} exceeded its fixed size {_total}");
				Add(_expand == PoolExpand.Doubling ? Math.Max(1, _total) : 1);
			}

			var item = _inactive.Pop();
			OnSpawned(item);
			return item;
		}

		public void Despawn(TValue item)
		{
			OnDespawned(item);
			_inactive.Push(item);
		}

		protected virtual void OnCreated(TValue item)
		{
		}

		protected virtual void OnSpawned(TValue item)
		{
		}

		protected virtual void OnDespawned(TValue item)
		{
		}
	}

	public class MemoryPool<TValue> : MemoryPoolBase<TValue>
	{
		public TValue Spawn()
		{
			var item = Get();
			Reinitialize(item);
			return item;
		}

		protected virtual void Reinitialize(TValue item)
		{
		}
	}

	public class MemoryPool<TParam1, TValue> : MemoryPoolBase<TValue>
	{
		public TValue Spawn(TParam1 param1)
		{
			var item = Get();
			Reinitialize(param1, item);
			return item;
		}

		protected virtual void Reinitialize(TParam1 param1, TValue item)
		{
		}
	}

	// Items wait inactive under the parent they were created under.
	public class MonoMemoryPool<TValue> : MemoryPool<TValue> where TValue : Component
	{
		private Transform _parent;

		protected override void OnCreated(TValue item)
		{
			item.gameObject.SetActive(false);
			_parent = item.transform.parent;
		}

		protected override void OnSpawned(TValue item)
		{
			item.gameObject.SetActive(true);
		}

		protected override void OnDespawned(TValue item)
		{
			item.gameObject.SetActive(false);
			if (item.transform.parent != _parent)
				item.transform.SetParent(_parent, false);
		}
	}

	public class MonoMemoryPool<TParam1, TValue> : MemoryPool<TParam1, TValue> where TValue : Component
	{
		private Transform _parent;

		protected override void OnCreated(TValue item)
		{
			item.gameObject.SetActive(false);
			_parent = item.transform.parent;
		}

		protected override void OnSpawned(TValue item)
		{
			item.gameObject.SetActive(true);
		}

		protected override void OnDespawned(TValue item)
		{
			item.gameObject.SetActive(false);
			if (item.transform.parent != _parent)
				item.transform.SetParent(_parent, false);
		}
	}
}
