using System;
using System.Globalization;

namespace Keysight.ObtPhysics.NG.Core.IO
{
    /// <summary>
    /// A number written in hexadecimal in the latch map ("0x8090", or without the prefix).
    /// </summary>
    public class HexStringContainer
    {
        /// <summary>
        /// Surrounding white space and one "0x" or "0X" prefix are dropped. Empty digits, non-hex
        /// characters or a value beyond ulong throw FormatException; null text throws
        /// NullReferenceException.
        /// </summary>
        public HexStringContainer(string text)
        {
            string digits = text.Trim();
            if (digits.StartsWith("0x", StringComparison.OrdinalIgnoreCase))
            {
                digits = digits.Substring(2);
            }
            ulong value;
            if (!ulong.TryParse(digits, NumberStyles.AllowHexSpecifier, CultureInfo.InvariantCulture, out value))
            {
                throw new FormatException("Not a hexadecimal number: " + text);
            }
            Value = value;
        }

        public ulong Value { get; private set; }
    }
}
