/*
 * Zenject memory pool of TextMeshProUGUI labels. Each spawned label takes the parent and local
 * position of the original passed in. Each despawned label goes back under the parent that the
 * first created label had.
 */
using TMPro;
using UnityEngine;
using Zenject;

namespace ValviNia.UI
{
	public class TextPool : MonoMemoryPool<TextMeshProUGUI, TextMeshProUGUI>
	{
		private Transform _root;

		protected override void Reinitialize( TextMeshProUGUI original, TextMeshProUGUI item )
		{
			// A null original leaves the item where it is and skips the base reinitialization.
			if ( original == null )
				return;

			item.transform.SetParent( original.transform.parent, false );
			item.transform.localPosition = original.transform.localPosition;

			base.Reinitialize( original, item );
		}

		protected override void OnCreated( TextMeshProUGUI item )
		{
			if ( _root == null )
			{
				_root = item.transform.parent;
			}

			base.OnCreated( item );
		}

		protected override void OnDespawned( TextMeshProUGUI item )
		{
			base.OnDespawned( item );

			item.transform.SetParent( _root, false );
		}
	}
}
