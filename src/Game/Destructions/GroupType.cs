namespace ValviNia.Game.Destructions
{
    /// <summary>
    /// Picks the damage pattern Destroyer plays for a group; a new group is Simple.
    /// </summary>
    public enum GroupType
    {
        Simple,
        Sequential,
        MoveToCenter,
        HorizontalFromCenter,
        VerticalFromCenter,
        SquareFromCenter,
        VerticalRoll,
        SuperLong
    }
}
