using Xunit;

namespace Robotics.Tests
{
    public class SmokeTests
    {
        [Fact]
        public void Placeholder() { Assert.Equal("#5", StringTable.StringLookup.GetString(5)); }
    }
}
