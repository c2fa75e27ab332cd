/*
 * Helpers for decimal amounts: threshold rounding to an int, and splitting a value into an integer
 * display string and a separator-plus-digits fractional string.
 */
using System;
using System.Globalization;

namespace Brarovo.Front.Api.ObreVex.Domain.Extensions
{
    public static class DecimalExtensions
    {
        public static int RoundBy(this decimal value, decimal rounding)
        {
            if (rounding == decimal.Zero)
            {
                return 0;
            }
            // A fraction at or above rounding rounds up: 2.3 with rounding 0.3 gives 2.5, which
            // becomes 3; with rounding 0.4 it gives 2.4, so 2.
            return (int)Math.Round(value + (0.5M - rounding), MidpointRounding.AwayFromZero);
        }

        public static string GetFormattedIntegerAmountPart(this decimal value)
        {
            // The cast truncates toward zero, so 1.9 shows as "1".
            return ((int)value).ToString(NumberFormatInfo.CurrentInfo);
        }

        public static string GetFormattedFractionalAmountPart(this decimal value)
        {
            value = Math.Round(value, 3, MidpointRounding.AwayFromZero);
            var float_part = value - Math.Floor(value);
            if (float_part <= 0)
            {
                return string.Empty;
            }
            var length = 0;
            // Shifts digits left until whole: 0.25 becomes 2.5, then 25 with length 2, so
            // "{0}{1:D2}" gives the separator plus "25".
            while (float_part != Math.Floor(float_part))
            {
                float_part *= 10;
                length += 1;
            }
            return string.Format(string.Format("{{0}}{{1:D{0}}}", length), NumberFormatInfo.CurrentInfo.NumberDecimalSeparator, (int)float_part);
        }
    }
}
