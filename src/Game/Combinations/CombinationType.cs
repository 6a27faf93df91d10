namespace ValviNia.Game.Combinations
{
    /// <summary>
    /// HLong, VLong, Cross and SuperLong share their numbers with SuperType. A straight run of five
    /// (SwapLongAndSuper) makes a SuperLong piece, so it is the same value.
    /// </summary>
    public enum CombinationType
    {
        Simple = 0,
        HLong,
        VLong,
        Cross,
        SuperLong,
        SwapTwoLong,
        SwapSuperLong,
        SwapDoubleSuperLong,
        SwapLongAndSuper = SuperLong
    }
}
