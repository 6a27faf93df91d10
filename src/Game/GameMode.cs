namespace ValviNia.Game
{
    /// <summary>
    /// Classic is the moves mode.
    /// </summary>
    public enum GameMode
    {
        Classic,
        TimeTrial
    }
}
