using System;
using System.Linq;
using Belretec.Home;
using Xunit;

namespace Game.Tests.Home
{
    public class PlaneUIParametersTests
    {
        [Fact]
        public void EveryHomeScreenNameHasAParameterToOpenItBy()
        {
            // OpenUI aborts with "undefined plane ui" for a name missing from the table.
            var parameters = PlaneParentUISwitcher.PlaneUIParameters;
            var missing = Enum.GetValues(typeof(PlaneUIName)).Cast<PlaneUIName>().Where(n => !parameters.ContainsKey(n)).ToList();

            Assert.Empty(missing);
            Assert.All(parameters.Values, Assert.NotNull);
        }
    }
}
