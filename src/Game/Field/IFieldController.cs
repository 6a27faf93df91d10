/*
 * Adds no members; it only combines Zenject's IInitializable and IDisposable.
 */
using System;
using Zenject;

namespace ValviNia.Game.Field
{
    public interface IFieldController : IInitializable, IDisposable
    {
    }
}
