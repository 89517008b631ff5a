/*
 * Builds a list of System.Drawing colors for a chart with a given number of series. For sizes 1 to
 * 41 it picks a fixed hex palette by range and returns that palette whole. For 42 and above it
 * splits the count across six hue groups and fills each group with a gradient from its
 * PaletteStart side through PaletteMid to PaletteEnd. It then reads the groups out column by
 * column. Sizes below 1 match no branch and yield an empty list.
 */
using System.Collections.Generic;
using System.Drawing;

namespace Chart5D
{
    public static class ColorPaletteGenerator
    {
        /// <summary>
        /// PaletteEnd, PaletteStart and PaletteMid are indexed by group number in the gradient
        /// branch, so each needs at least GroupCount entries.
        /// </summary>
        internal static readonly string[] PaletteEnd = new string[] { "#ff6634", "#d012a8", "#a4cb00", "#0ed3d0", "#0078c4", "#8584ec" };
        internal static readonly string[] PaletteStart = new string[] { "#ff9c76", "#ea95ca", "#ccdd6e", "#34d1d1", "#50a0d8", "#9e9eef" };
        internal static readonly string[] PaletteMid = new string[] { "#fdb08b", "#fba5d9", "#bad42b", "#98dde0", "#87bbde", "#c1c0fc" };
        /// <summary>
        /// The fixed palettes are returned in full for their size range, so the list can hold more
        /// colors than were asked for.
        /// </summary>
        internal static readonly string[] Palette5 = new string[] { "#fdb08b", "#fba5d9", "#bad42b", "#98dde0", "#87bbde" };
        internal static readonly string[] Palette11 = new string[]
        { "#ff9c76", "#ea95ca", "#ccdd6e", "#34d1d1", "#50a0d8", "#9e9eef",
          "#fdb08b", "#fba5d9", "#bad42b", "#98dde0", "#87bbde" };
        internal static readonly string[] Palette17 = new string[]
        { "#40a2b9", "#ed702b", "#2f9e58", "#9e6f9d", "#fcb144", "#e84236",
          "#fdb08b", "#fba5d9", "#bad42b", "#98dde0", "#87bbde",
          "#FC953F", "#F73C36", "#19ECAA", "#CE85CD", "#DC5F5D", "#FF5757" };
        internal static readonly string[] Palette23 = new string[]
        { "#ceb1fb", "#77D9CB", "#80d59e", "#FF5757", "#ff0000", "#5754FF", "#ffd181", "#9475B5", "#ffa200", "#f94adb", "#1b24db", "#36a3ff",
          "#98befc", "#F1936D", "#2DB71A", "#5E62B2", "#6f75f7", "#AF93BE", "#7dfc98", "#FFC768", "#FC953F", "#F73C36", "#E62F2B" };
        internal static readonly string[] Palette29 = new string[]
        { "#ceb1fb", "#77D9CB", "#80d59e", "#FF5757", "#ff0000", "#5754FF",
          "#ff9c76", "#ea95ca", "#ccdd6e", "#34d1d1", "#50a0d8", "#9e9eef",
          "#fdb08b", "#fba5d9", "#bad42b", "#98dde0", "#6f75f7", "#c1c0fc",
          "#fdb08b", "#fba5d9", "#bad42b", "#98dde0", "#87bbde",
          "#003F72", "#00FF00", "#FFD5D5", "#D712B5", "#11569D", "#3183BD" };
        internal static readonly string[] Palette35 = new string[]
        { "#ceb1fb", "#77D9CB", "#80d59e", "#FF5757", "#ff0000", "#5754FF", "#ffd181", "#9475B5", "#ffa200", "#f94adb", "#1b24db", "#36a3ff",
          "#98befc", "#F1936D", "#2DB71A", "#5E62B2", "#6f75f7", "#AF93BE", "#7dfc98", "#FFC768", "#FC953F", "#F73C36", "#E62F2B",
          "#003F72", "#00FF00", "#FFD5D5", "#D712B5", "#11569D",
          "#3183BD", "#ff8a65", "#30A154", "#9475B5", "#ffd54f", "#e62e20", "#FFFF00" };
        internal static readonly string[] Palette41 = new string[]
        { "#ceb1fb", "#77D9CB", "#80d59e", "#FF5757", "#ff0000", "#5754FF",
          "#40a2b9", "#ed702b", "#2f9e58", "#9e6f9d", "#fcb144", "#e84236",
          "#98befc", "#F1936D", "#2DB71A", "#5E62B2", "#6f75f7", "#AF93BE",
          "#fdb08b", "#fba5d9", "#bad42b", "#98dde0", "#87bbde", "#FC953F",
          "#00FF00", "#FFD5D5", "#D712B5", "#11569D", "#3183BD", "#ff8a65",
          "#F73C36", "#19ECAA", "#CE85CD", "#DC5F5D", "#FF5757",
          "#FF00FF", "#57FFB6", "#05BCFF", "#FF9999", "#2CC1FF", "#40a2b9" };
        /// <summary>
        /// Number of hue groups used for sizes of 42 and above.
        /// </summary>
        internal static readonly int GroupCount = 6;


        /// <summary>
        /// For sizes 1 to 41 the result has at least size entries; for example, size 3 gives all
        /// five entries of Palette5. For 42 or more it has exactly size entries.
        /// </summary>
        public static List<Color> PaletteGenerator(int size)
        {
            List<Color> colors = new List<Color>();
            if (size >= 1 && size <= 5)
            {
                for (int i = 0; i < 5; i++)
                {
                    colors.Add(ColorTranslator.FromHtml(Palette5[i]));
                }
            }
            else if (size >= 6 && size <= 11)
            {
                for (int i = 0; i < 11; i++)
                {
                    colors.Add(ColorTranslator.FromHtml(Palette11[i]));
                }
            }
            else if (size >= 12 && size <= 17)
            {
                for (int i = 0; i < 17; i++)
                {
                    colors.Add(ColorTranslator.FromHtml(Palette17[i]));
                }
            }
            else if (size >= 18 && size <= 23)
            {
                for (int i = 0; i < 23; i++)
                {
                    colors.Add(ColorTranslator.FromHtml(Palette23[i]));
                }
            }
            else if (size >= 24 && size <= 29)
            {
                for (int i = 0; i < 29; i++)
                {
                    colors.Add(ColorTranslator.FromHtml(Palette29[i]));
                }
            }
            else if (size >= 30 && size <= 35)
            {
                for (int i = 0; i < 35; i++)
                {
                    colors.Add(ColorTranslator.FromHtml(Palette35[i]));
                }
            }
            else if (size >= 36 && size <= 41)
            {
                for (int i = 0; i < 41; i++)
                {
                    colors.Add(ColorTranslator.FromHtml(Palette41[i]));
                }
            }
            else if (size >= 42)
            {
                // This is size modulo GroupCount; for size 44 it is 44 - 42 = 2.
                int NumberOfRest = size - size / GroupCount * GroupCount;
                int NumberOfOthers = (size - NumberOfRest) / GroupCount;
                int[] Num = new int[GroupCount];
                for (int i = 0; i < GroupCount; i++)
                {
                    Num[i] = NumberOfOthers;
                }
                // The remainder goes one at a time to the first groups, so Num for 44 is
                // {8,8,7,7,7,7} and Num[0] is always the largest.
                for (int i = 0; i < NumberOfRest; i++)
                {
                    Num[i]++;
                }
                // Columns are sized for the longest group. The last slot of a shorter group keeps
                // the default Color, whose IsEmpty is true, and the read-out loop relies on that.
                Color[,] gradients = new Color[GroupCount, Num[0]];
                for (int k = 0; k < GroupCount; k++)
                {
                    // The first half of each group, rounded down, holds the Start-to-Mid ramp and
                    // the rest holds the Mid-to-End ramp; for Num 7 that is 3 and 4 slots.
                    int number = Num[k] / 2;
                    Color c1 = System.Drawing.ColorTranslator.FromHtml(PaletteStart[k]);
                    Color c2 = System.Drawing.ColorTranslator.FromHtml(PaletteMid[k]);
                    // The ramp is filled back to front. i = 0 puts PaletteMid itself at slot
                    // number - 1, and larger i move toward PaletteStart without reaching it, since
                    // i / number stays below 1.
                    for (int i = 0; i < number; i++)
                    {
                        // The product is formed before the integer division, so small steps are
                        // not truncated to zero.
                        int r = c2.R - (c2.R - c1.R) * i / number;
                        int g = c2.G - (c2.G - c1.G) * i / number;
                        int b = c2.B - (c2.B - c1.B) * i / number;
                        gradients[k, number - i - 1] = Color.FromArgb(255, r, g, b);
                    }
                    int number2 = Num[k] - number;
                    c1 = Color.FromArgb(255, c2.R, c2.G, c2.B);
                    c2 = Color.FromArgb(255, ColorTranslator.FromHtml(PaletteEnd[k]).R, ColorTranslator.FromHtml(PaletteEnd[k]).G, ColorTranslator.FromHtml(PaletteEnd[k]).B);
                    // Starting at i = 1 avoids repeating PaletteMid, and ending at number2 makes
                    // the last slot exactly PaletteEnd[k]. The slots run from number to Num[k] -
                    // 1.
                    for (int i = 1; i < number2 + 1; i++)
                    {
                        int r = c1.R + (c2.R - c1.R) * i / number2;
                        int g = c1.G + (c2.G - c1.G) * i / number2;
                        int b = c1.B + (c2.B - c1.B) * i / number2;
                        gradients[k, i + number - 1] = Color.FromArgb(255, r, g, b);
                    }
                }
                // Reading column by column makes consecutive colors alternate between hue groups.
                // For 44 this gives 7 full columns of 6 plus 2 from the last column.
                for (int i = 0; i < Num[0]; i++)
                {
                    for (int j = 0; j < GroupCount; j++)
                    {
                        // Only trailing groups can be short, so the first empty cell means every
                        // later group in this column is empty too.
                        if (gradients[j, i].IsEmpty == true)
                        {
                            break;
                        }
                        else
                        {
                            colors.Add(gradients[j, i]);
                        }
                    }
                }
            }
            return colors;
        }
    }
}
