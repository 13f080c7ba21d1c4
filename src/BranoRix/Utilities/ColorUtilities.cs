using System.Globalization;
using UnityEngine;

namespace BranoRix.Utilities
{
    /// <summary>
    /// Colour helpers.
    /// </summary>
    public static class ColorUtilities
    {
        /// <summary>
        /// Colour from hex text "RRGGBB" or "RRGGBBAA"; alpha is 1 when it is left out.
        /// </summary>
        public static Color HexToColor(string hex)
        {
            float r = byte.Parse(hex.Substring(0, 2), NumberStyles.HexNumber) / 255.0f;
            float g = byte.Parse(hex.Substring(2, 2), NumberStyles.HexNumber) / 255.0f;
            float b = byte.Parse(hex.Substring(4, 2), NumberStyles.HexNumber) / 255.0f;
            float a = hex.Length >= 8 ? byte.Parse(hex.Substring(6, 2), NumberStyles.HexNumber) / 255.0f : 1.0f;

            return new Color(r, g, b, a);
        }
    }
}
