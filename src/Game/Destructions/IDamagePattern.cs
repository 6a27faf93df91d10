/*
 * Plays damage on a DestroyGroup, with an optional callback for when it is done.
 */
using System;

namespace ValviNia.Game.Destructions
{
    public interface IDamagePattern
    {
        void Run(DestroyGroup group, Action callback = null);
    }
}
