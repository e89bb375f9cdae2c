using System.Globalization;

namespace Rennotra.Math
{
    public static class Math
    {
        static readonly string[] suffixes = { "", "K", "M", "B", "T" };

        /// <summary>
        /// Thousands become K, millions M and so on, with at most the given decimals; e.g. 1250 with
        /// 2 decimals gives "1.25K" and 1000 gives "1K".
        /// </summary>
        public static string GetNumberWithSuffix(double value, int decimals)
        {
            int suffix = 0;
            while (System.Math.Abs(value) >= 1000 && suffix < suffixes.Length - 1)
            {
                value /= 1000;
                suffix++;
            }
            return value.ToString("0." + new string('#', decimals), CultureInfo.InvariantCulture) + suffixes[suffix];
        }

        public static bool IntToBool(int value)
        {
            return value != 0;
        }

        public static int BoolToInt(bool value)
        {
            return value ? 1 : 0;
        }
    }
}
