/*
 * Registers a product name with a path, reads it back, registers it again to overwrite the path,
 * then unregisters it. IsRegistered and GetRegistered are checked at each step, and GetRegistered
 * gives null once the name is gone.
 */
using FenraNix.Interop;
using Xunit;

namespace MovieMan.Tests
{
    /// <summary>J56: InteropRegistration keeps one value per product under HKLM\Software\Fenranix.</summary>
    public class InteropRegistrationTests
    {
        [Fact]
        public void RegisterReadUnregister()
        {
            var reg = InteropRegistration.Current;
            const string product = "MovieMan.Tests";
            reg.Register(product, "/a/b");
            Assert.True(reg.IsRegistered(product));
            Assert.Equal("/a/b", reg.GetRegistered(product));
            reg.Register(product, "/c");
            Assert.Equal("/c", reg.GetRegistered(product));
            reg.Unregister(product);
            Assert.False(reg.IsRegistered(product));
            Assert.Null(reg.GetRegistered(product));
        }
    }
}
