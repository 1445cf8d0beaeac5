/*
 * Checks that the native netCDF library loads through the program's binding.
 */
using Xunit;

namespace JALTAVIK.Tests
{
    public class StartTests
    {
        [Fact]
        public void NetCdfLibraryLoadsThroughTheProgramsBinding()
        {
            Assert.True(NetCDF.CheckDll());
        }
    }
}
