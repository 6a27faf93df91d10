/*
 * Base model for board pieces, with position, type, a Dead flag and a Damage call that marks the
 * item dead and fires ItemChanged. Pool attaches each spawned item's NeedRelease event to its own
 * Despawn, so RequestRelease returns the item to the pool that spawned it. The handler is detached
 * on despawn, and Reinitialize clears Dead when the item is reused.
 */
using System;
using ValviNia.Game.Signals;
using Zenject;

namespace ValviNia.Game.Items.Model
{
	public abstract class Item
	{
		public abstract int Cost { get; }
		public Coords Position { get; set; }
		public ItemType Type { get; set; }
		public bool Dead { get; private set; }

		public Item SetPosition(Coords coords)
		{
			Position = coords;
			return this;
		}

		public override string ToString()
		{
			return Type + Position.ToString();
		}

		protected readonly ItemChanged ItemChanged;

		protected Item(ItemChanged itemChanged)
		{
			ItemChanged = itemChanged;
		}

		public void Damage()
		{
			Dead = true;
			ItemChanged.Fire(this);
		}

		/// <summary>
		/// Nothing is raised while no pool is subscribed, since RequestRelease checks for null
		/// first.
		/// </summary>
		protected event Action<Item> NeedRelease;

		public void RequestRelease()
		{
			if (NeedRelease != null)
				NeedRelease(this);
		}

		protected virtual void Initialize()
		{
			Dead = false;
		}

		public class Pool : MemoryPool<Item>
		{
			protected override void OnSpawned(Item item)
			{
				base.OnSpawned(item);
				item.NeedRelease += OnNeedRelease;
			}

			protected override void OnDespawned(Item item)
			{
				base.OnDespawned(item);
				item.NeedRelease -= OnNeedRelease;
			}

			protected override void Reinitialize(Item item)
			{
				base.Reinitialize(item);
				item.Initialize();
			}

			private void OnNeedRelease(Item item)
			{
				Despawn(item);
			}
		}
	}
}
