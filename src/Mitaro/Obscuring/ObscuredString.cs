/*
 * A class holding a string in a plain auto-property, which is null by default.
 */
namespace Mitaro.Obscuring
{
    public class ObscuredString
    {
        public string Value { get; set; }
    }
}
