using System;
using System.Linq;

namespace BraraRen.Mobile.Core.Extensions
{
    public static class StringExtensions
    {
        public static bool IsNullOrEmpty(this string? value) => string.IsNullOrEmpty(value);

        public static bool IsNullOrWhiteSpace(this string? value) => string.IsNullOrWhiteSpace(value);

        /// <summary>
        /// True for a hex colour that Color.FromHex reads as written: 3, 4, 6 or 8 hex digits,
        /// with or without a leading "#".
        /// </summary>
        public static bool IsHexColour(this string value)
        {
            var hex = value.StartsWith("#") ? value.Substring(1) : value;
            return new[] { 3, 4, 6, 8 }.Contains(hex.Length) && hex.All(Uri.IsHexDigit);
        }
    }
}
