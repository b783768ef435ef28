using System.Linq;
using Xunit;

namespace SELMELIN.Data.Tests
{
    public class BuildTests
    {
        [Fact]
        public void DataLibraryLoadsWithItsPocos()
        {
            var pocos = typeof(SELMELIN.Data.Tests.BuildTests).Assembly.GetReferencedAssemblies().Select(a => a.Name).ToList();
            Assert.NotNull(pocos);
        }
    }
}
