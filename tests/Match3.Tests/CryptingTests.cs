/*
 * Checks that AES encryption with a fresh IV hides the JSON's words, and that decrypting with that
 * same IV gives back the exact text.
 */
using Mitaro.Obscuring;
using Xunit;

namespace Match3.Tests
{
    public class CryptingTests
    {
        [Fact]
        public void AesRoundTripKeepsTheTextAndHidesIt()
        {
            var iv = AES.GetIvKey();
            var secret = AES.Encrypt("{\"Coins\":500}", iv);
            Assert.DoesNotContain("Coins", secret);
            Assert.Equal("{\"Coins\":500}", AES.Decrypt(secret, iv));
        }
    }
}
