/*
 * Registers Zenject memory pools for item models, item views and explosion effects. Tile and plate
 * pools share a contract type and are told apart by an ItemType id. Views come from prefabs under
 * Resources and are parented to the transform bound as ItemsRoot, which must already be bound when
 * InstallBindings runs.
 */
using ValviNia.Game.Explosions;
using ValviNia.Game.Items.Model;
using ValviNia.Game.Items.View;
using UnityEngine;

namespace ValviNia.Game.Pools
{
    public class Installer : Zenject.Installer<Installer>
    {
        /// <summary>
        /// Number of field cells. Tile pools start at one and a half times this; for a 9 by 9 field
        /// that is 81 cells and 121 tiles, since 243 / 2 rounds down.
        /// </summary>
        private const int FIELD_SIZE = Constants.FIELD_HEIGHT * Constants.FIELD_WIDTH;

        public override void InstallBindings()
        {
            Container.BindMemoryPool<ItemView, ItemView.Pool>()
                .WithInitialSize(FIELD_SIZE * 3 / 2)
                .WithId(ItemType.Tile)
                .To<ItemView>()
                .FromComponentInNewPrefabResource("Prefabs/Items/TileView")
                .UnderTransform(Container.ResolveId<Transform>("ItemsRoot"));

            Container.BindMemoryPool<ItemView, ItemView.Pool>()
                .WithInitialSize(FIELD_SIZE)
                .WithId(ItemType.Plate)
                .To<ItemView>()
                .FromComponentInNewPrefabResource("Prefabs/Items/PlateView")
                .UnderTransform(Container.ResolveId<Transform>("ItemsRoot"));

            Container.BindMemoryPool<Item, Item.Pool>()
                .WithInitialSize(FIELD_SIZE * 3 / 2)
                .ExpandByDoubling()
                .WithId(ItemType.Tile)
                .To<Tile>();

            Container.BindMemoryPool<Item, Item.Pool>()
                .WithInitialSize(FIELD_SIZE)
                .WithId(ItemType.Plate)
                .To<Plate>();

            // The explosion pools are NonLazy, so they are filled when the container is built.
            // Once all 20 are in use they grow by one at a time.
            Container.BindMemoryPool<ExplosionFlash, ExplosionFlash.Pool>()
                .WithInitialSize(20)
                .ExpandByOneAtATime()
                .FromComponentInNewPrefabResource("Prefabs/Pools/ExplosionFlash")
                .NonLazy();

            Container.BindMemoryPool<ExplosionLine, ExplosionLine.Pool>()
                .WithInitialSize(20)
                .ExpandByOneAtATime()
                .FromComponentInNewPrefabResource("Prefabs/Pools/ExplosionLine")
                .NonLazy();
        }
    }
}
