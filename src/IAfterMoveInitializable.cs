namespace ValviNia
{
    /// <summary>
    /// Called by RoomManager when a room has loaded, before the room runs its Init.
    /// </summary>
    public interface IAfterMoveInitializable
    {
        void AfterMoveInitialize();
    }
}
