namespace Mitaro.Obscuring
{
    /// <summary>
    /// Marks a class whose [PrefsField] members are stored through a CryptedDataHolder.
    /// </summary>
    public interface ICryptedPrefsData
    {
    }
}
