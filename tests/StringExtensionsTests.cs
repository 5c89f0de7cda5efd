/*
 * Checks that url_encode writes every UTF-8 byte, space and newline included, as lowercase
 * two-digit escapes.
 */
using Xunit;
using 羽搜.Extensions;

namespace 羽搜.Tests
{
    public class StringExtensionsTests
    {
        [Fact]
        public void url_encode_gives_two_hex_digits_for_every_byte()
        {
            Assert.Equal("%e5%9c%b0%20%0a", "地 \n".url_encode());
        }
    }
}
