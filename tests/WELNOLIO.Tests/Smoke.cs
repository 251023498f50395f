using Xunit;
namespace WELNOLIO.Tests
{
    public class SmokeTests
    {
        [Fact]
        public void Tick() { Assert.NotEqual(0, WELNOLIO.TProtocol.GetTickCount()); Assert.Equal("!x_missing", new WELNOLIO.LanguageMsg().S("x_missing")); Assert.Equal("Error opening port", new WELNOLIO.LanguageMsg().S("Error_opening_port")); }
    }
}
