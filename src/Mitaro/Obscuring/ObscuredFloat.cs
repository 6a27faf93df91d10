/*
 * A struct holding a float in a plain auto-property, exactly as it is set.
 */
namespace Mitaro.Obscuring
{
    public struct ObscuredFloat
    {
        public float Value { get; set; }
    }
}
