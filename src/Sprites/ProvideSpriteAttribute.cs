/*
 * Marker attribute that can be applied only to enum types; it carries no data.
 */
namespace ValviNia.Sprites
{
    using System;

    [AttributeUsage(AttributeTargets.Enum)]
    public class ProvideSpriteAttribute : Attribute
    {
    }
}
