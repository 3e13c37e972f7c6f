/*
 * Formats a byte array as lowercase two-digit hex, with or without a space after each byte.
 */
using System.Text;

namespace Common
{
    public class BinaryHp
    {
        public static string ToHexadecimalStr(byte[] buffer, bool isEmpty = false)
        {
            var builder = new StringBuilder();
            for (var i = 0; i < buffer.Length; i++)
            {
                if (isEmpty)
                {
                    builder.Append(buffer[i].ToString("x2") + " ");
                }
                else
                {
                    builder.Append(buffer[i].ToString("x2"));
                }
            }
            // Trim removes the trailing space of the spaced form: {0x0A, 0xFF} gives "0a ff"
            // spaced and "0aff" unspaced.
            return builder.ToString().Trim();
        }
    }
}
