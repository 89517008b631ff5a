using Xunit;

namespace Security.Tests
{
	public class PaletteTests
	{
		[Fact]
		public void Probe()
		{
			Assert.True(true);
		}
	}
}
