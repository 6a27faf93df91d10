/*
 * Declares the Read and Write pair that a data holder offers.
 */
namespace Mitaro.Obscuring
{
    public interface ICryptedDataHolder
    {
        void Read();

        void Write();
    }
}
