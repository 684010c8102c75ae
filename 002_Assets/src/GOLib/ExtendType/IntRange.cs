/*
 * Holds an inclusive integer range. Parse reads a single number or a pair, and ToString writes it
 * back in the same form.
 */
namespace GOLib.ExtendType
{
    using System;

    /// <summary>
    /// 整数区间 [min, max]，表中写作 "min-max" 或 "n"
    /// </summary>
    [Serializable]
    public class IntRange
    {
        public int min;
        public int max;

        public IntRange(int min, int max)
        {
            this.min = min;
            this.max = max;
        }

        public static IntRange Parse(string text)
        {
            // A null or empty text gives 0..0 instead of throwing.
            if (string.IsNullOrEmpty(text))
            {
                return new IntRange(0, 0);
            }

            // Any of the four separators works, so "3-5", "3~5" and "3,5" all give 3..5; the order
            // of min and max is kept as written.
            string[] parts = text.Split(new char[] { '-', '~', ',', '|' }, StringSplitOptions.RemoveEmptyEntries);
            if (parts.Length == 1)
            {
                // int.Parse throws a FormatException for a part that is not a number.
                int n = int.Parse(parts[0].Trim());
                return new IntRange(n, n);
            }
            if (parts.Length == 2)
            {
                return new IntRange(int.Parse(parts[0].Trim()), int.Parse(parts[1].Trim()));
            }
            // Three or more parts, such as "1-2-3", are rejected.
            throw new FormatException("IntRange: bad range '" + text + "'");
        }

        public override string ToString()
        {
            return min == max ? min.ToString() : min + "-" + max;
        }
    }
}
