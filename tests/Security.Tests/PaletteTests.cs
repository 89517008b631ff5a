/*
 * Checks the series palette generator. Sizes up to 41 give a fixed list that can be longer than
 * asked for, sizes above 41 are spread over six colour families, and 0 gives no colours.
 */
using System.Drawing;
using System.Linq;
using Chart5D;
using Xunit;

namespace Security.Tests
{
	public class PaletteTests
	{
		/// <summary>
		/// Colours are compared as ARGB values because Color equality also looks at whether a
		/// colour is named.
		/// </summary>
		static int[] Argb(params string[] html)
		{
			return html.Select(h => ColorTranslator.FromHtml(h).ToArgb()).ToArray();
		}

		static int[] Argb(System.Collections.Generic.IEnumerable<Color> colors)
		{
			return colors.Select(c => c.ToArgb()).ToArray();
		}

		[Fact]
		public void ThreeSeriesGetTheFixedFiveColourPalette()
		{
			Assert.Equal(Argb("#fdb08b", "#fba5d9", "#bad42b", "#98dde0", "#87bbde"), Argb(ColorPaletteGenerator.PaletteGenerator(3)));
		}

		/// <summary>
		/// Each band's fixed palette has five more colours than its lowest size: 6 gives 11 and 12
		/// gives 17.
		/// </summary>
		[Theory]
		[InlineData(6, 11)]
		[InlineData(12, 17)]
		[InlineData(18, 23)]
		[InlineData(24, 29)]
		[InlineData(30, 35)]
		[InlineData(36, 41)]
		public void EachBandFromItsLowestSizeGivesItsWholeFixedPalette(int size, int count)
		{
			Assert.Equal(count, ColorPaletteGenerator.PaletteGenerator(size).Count);
		}

		[Fact]
		public void AboveFortyOneSixFamiliesRunFromNearStartThroughMidToEnd()
		{
			var colors = ColorPaletteGenerator.PaletteGenerator(42);

			Assert.Equal(42, colors.Count);
			// Rows go across the families: row 0 is a third of the way from Mid back to Start.
			Assert.Equal(Color.FromArgb(254, 163, 125).ToArgb(), colors[0].ToArgb());
			// With 42 colours each of the six families has seven, laid out row by row. So indices
			// 12 to 17 are row 2, and 36 to 41 are the last row, the families' end colours.
			Assert.Equal(Argb("#fdb08b", "#fba5d9", "#bad42b", "#98dde0", "#87bbde", "#c1c0fc"), Argb(colors.Skip(12).Take(6)));
			Assert.Equal(Argb("#ff6634", "#d012a8", "#a4cb00", "#0ed3d0", "#0078c4", "#8584ec"), Argb(colors.Skip(36)));
		}

		[Fact]
		public void AboveFortyOneTheRemainderGoesToTheFirstFamilies()
		{
			var colors = ColorPaletteGenerator.PaletteGenerator(45);

			Assert.Equal(45, colors.Count);
			// 45 is 42 plus 3, and the three extra colours are the end colours of the first three
			// families.
			Assert.Equal(Argb("#ff6634", "#d012a8", "#a4cb00"), Argb(colors.Skip(42)));
		}

		[Fact]
		public void NoSeriesGetNoColours()
		{
			Assert.Empty(ColorPaletteGenerator.PaletteGenerator(0));
		}
	}
}
