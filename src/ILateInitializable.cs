namespace ValviNia
{
    /// <summary>
    /// Called by RoomManager after the loaded room has run its Init.
    /// </summary>
    public interface ILateInitializable
    {
        void LateInitialize();
    }
}
