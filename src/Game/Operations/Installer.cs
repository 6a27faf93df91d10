/*
 * Registers the board operations with Zenject: one shared Operator and a factory per operation
 * type. For each factory, the generic arguments before the operation type are the values a caller
 * passes to Create, in that order.
 */
using System.Collections.Generic;
using ValviNia.Game.Boosters;
using ValviNia.Game.Destructions;
using ValviNia.Game.Items.Model;
using UnityEngine;

namespace ValviNia.Game.Operations
{
    public class Installer : Zenject.Installer<Installer>
    {
        public override void InstallBindings()
        {
            // AsSingle means every operation that takes an Operator gets the same instance, so
            // they all queue in one place.
            Container.Bind<Operator>().AsSingle();
            Container.BindFactory<ShuffleOperation, ShuffleOperation.Factory>();
            Container.BindFactory<Dictionary<Coords, Vector3>, SpawnOperation, SpawnOperation.Factory>();
            Container.BindFactory<Item, Item, bool, SwapOperation, SwapOperation.Factory>();
            Container.BindFactory<List<Move>, MoveOperation, MoveOperation.Factory>();
            Container.BindFactory<List<DestroyGroup>, DamageOperation, DamageOperation.Factory>();
            Container.BindFactory<ClearFieldOperation, ClearFieldOperation.Factory>();
            Container.BindFactory<GenerateFieldOperation, GenerateFieldOperation.Factory>();
            Container.BindFactory<IBooster, BoosterOperation, BoosterOperation.Factory>();
        }
    }
}
