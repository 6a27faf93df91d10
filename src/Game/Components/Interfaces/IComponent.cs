namespace ValviNia.Game.Components.Interfaces
{
    /// <summary>
    /// A part of a tile view, reset by the view each time it is spawned.
    /// </summary>
    public interface IComponent
    {
        void Initialize();
    }
}
