using Xunit;

namespace PST_RestorerLogic.Tests
{
    public class Global_UtilsTests
    {
        // SHA-256 of the UTF-16 little-endian bytes, its 64-bit values at bytes 0, 8 and 24 XORed,
        // worked out apart from the code under test.
        [Theory]
        [InlineData("Inbox", -2050553913803975644)]
        [InlineData("", 0)]
        public void StringToUniqueInt64_XorsThreeSlicesOfTheDigest(string text, long expected)
        {
            Assert.Equal(expected, new Global_Utils().StringToUniqueInt64(text));
        }
    }
}
