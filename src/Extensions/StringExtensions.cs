/*
 * String helpers for building search URLs and cleaning scraped text.
 */
using System;
using System.Linq;
using System.Text;

namespace 羽搜.Extensions
{
    public static class StringExtensions
    {
        /// <summary>
        /// Removes every space, including inner ones, so "1.2 GB" becomes "1.2GB"; tabs and
        /// newlines stay.
        /// </summary>
        public static string trim(this string source)
        {
            return source.Replace(" ", "");
        }

        /// <summary>
        /// Percent-encodes every UTF-8 byte, ASCII letters included, so "a" becomes "%61"; empty
        /// input gives an empty string.
        /// </summary>
        public static string url_encode(this string text)
        {
            StringBuilder sb = new StringBuilder();
            byte[] byStr = System.Text.Encoding.UTF8.GetBytes(text); //默认是System.Text.Encoding.Default.GetBytes(str)
            for (int i = 0; i < byStr.Length; i++)
            {
                // Two lowercase hex digits a byte: 0x0A becomes "%0a", 0xE4 becomes "%e4".
                sb.Append("%" + Convert.ToString(byStr[i], 16).PadLeft(2, '0'));
            }
            return (sb.ToString());
        }
    }
}
