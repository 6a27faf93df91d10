/*
 * Runs the prize wheel. Roll either spends one spin and draws a weighted reward, or, when no spins
 * are left, asks the shop to buy one. A successful spin purchase then triggers the draw through
 * the purchase-end listener, which is added in Initialize and removed in Dispose. The shop and the
 * purchase signal live in static fields that only the constructor sets, so the static Roll depends
 * on an instance having been constructed first.
 */
using System;
using System.Collections.Generic;
using ValviNia.Analytics;
using ValviNia.IAPs;
using ValviNia.Signals;
using ValviNia.Sprites;
using UnityEngine;
using Zenject;
using Random = UnityEngine.Random;

namespace ValviNia.UI.Wheel
{
    public class Wheel : IInitializable, IDisposable
    {
        [ProvideSprite]
        public enum Reward
        {
            Error = -1,
            Blender,
            LifeX2,
            TurnerX2,
            Empty2,
            Pin,
            Life,
            Turner,
            Empty1
        }

        /// <summary>
        /// The weights add up to 1.00. RollInternal walks them in enumeration order and keeps a
        /// running total.
        /// </summary>
        private static readonly Dictionary<Reward, float> _chances =
            new Dictionary<Reward, float>
            {
                {Reward.TurnerX2,   0.04f},
                {Reward.LifeX2,     0.05f},
                {Reward.Empty2,     0.06f},
                {Reward.Blender,    0.08f},
                {Reward.Pin,        0.10f},
                {Reward.Turner,     0.12f},
                {Reward.Empty1,     0.15f},
                {Reward.Life,       0.40f}
            };

        /// <summary>
        /// Static, but assigned per construction, so a later instance replaces the earlier one's
        /// shop.
        /// </summary>
        static private IShop _shop;

        static private PurchaseEnd _purchaseEnd;

        public Wheel( IShop shop, PurchaseEnd purchaseEnd)
        {
            _shop = shop;
            _purchaseEnd = purchaseEnd;
        }

        public static event Action<Reward> OnRoll;

        public static void Roll()
        {
            // With zero or fewer spins, no draw happens here; it happens in OnPurchaseEnd if the
            // purchase succeeds.
            if (Resource.Get(Resource.Type.Spin) <= 0)
            {
                _shop.Buy(PurchaseItem.Spin);
            }
            else
            {
                RollInternal();
            }
        }

        public void Initialize()
        {
            _purchaseEnd.Listen(OnPurchaseEnd);
        }

        public void Dispose()
        {
            _purchaseEnd.Unlisten(OnPurchaseEnd);
        }

        static private void RollInternal()
        {
            // The spin is deducted before the draw, whatever reward comes out.
            Resource.AddModel(Resource.Type.Spin, -1);

            var r = Random.Range(0f, 1f);
            var sum = 0f;
            foreach (var c in _chances)
            {
                sum += c.Value;
                // Example: r = 0.12 passes TurnerX2 (0.04) and LifeX2 (0.09), then stops at Empty2
                // (0.15).
                if (r > sum) continue;
                // Analytics and OnRoll listeners are notified before the resource is granted.
                Events.WheelReward(c.Key);
                if (OnRoll != null) OnRoll(c.Key);
                GiveReward(c.Key);
                break;
            }
        }

        static private void GiveReward(Reward reward)
        {
            // Every granting case overwrites the type; amount stays 1 unless the case sets 2.
            var type = Resource.Type.Spin;
            var amount = 1;

            switch (reward)
            {
                // Error and the empty slots return with nothing added.
                case Reward.Error:
                case Reward.Empty2:
                case Reward.Empty1:
                    return;
                case Reward.TurnerX2:
                    type = Resource.Type.Turner;
                    amount = 2;
                    break;
                case Reward.LifeX2:
                    type = Resource.Type.Lives;
                    amount = 2;
                    break;
                case Reward.Blender:
                    type = Resource.Type.Blender;
                    break;
                case Reward.Pin:
                    type = Resource.Type.Pin;
                    break;
                case Reward.Turner:
                    type = Resource.Type.Turner;
                    break;
                case Reward.Life:
                    type = Resource.Type.Lives;
                    break;
                default:
                    // Only values outside the declared enum reach this throw.
                    throw new ArgumentOutOfRangeException("reward", reward, null);
            }

            Resource.AddModel(type, amount);
        }

        private void OnPurchaseEnd(bool success, PurchaseItem purchaseItem, string id)
        {
            // Failed purchases and purchases of other items are ignored.
            if (!success || purchaseItem != PurchaseItem.Spin) return;

            RollInternal();
        }
    }
}
