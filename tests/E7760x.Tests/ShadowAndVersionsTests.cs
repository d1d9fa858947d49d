/*
 * Tests two helpers on their own: Shadow decides when a cached value is due for an update, and
 * FpgaVersions looks up required FPGA versions and assembly names from XML index data.
 */
using System.IO;
using System.Text;
using Keysight.ObtPhysics.NG.Core.Fpga;
using Keysight.ObtPhysics.NG.Core.Util;
using Xunit;

namespace E7760x.Tests
{
    public class ShadowAndVersionsTests
    {
        [Fact]
        public void ShadowIsDueFirstThenAfterTheIntervalOfItsTemperature()
        {
            // A fresh Shadow is due; after Update(20.0) it is not, yet Update(50.0) makes it due
            // at once, so being due depends on the value and not only on time passed.
            Shadow shadow = new Shadow(0, 3600, 45);
            Assert.True(shadow.UpdateRequired());

            shadow.Update(20.0);
            Assert.Equal(20.0, shadow.Value);
            Assert.False(shadow.UpdateRequired());

            shadow.Update(50.0);
            Assert.True(shadow.UpdateRequired());
        }

        [Fact]
        public void VersionsApplyWithinTheRevisionRangeAndRenameByOverride()
        {
            const string xml = "<DeviceVersions>" +
                "<Version hwId='233' minRev='1' maxRev='2' assembly='Head' value='0A0B0C0D' />" +
                "<AssemblyName hwId='187' minRev='0' maxRev='0' assembly='Head' value='Remote Head' />" +
                "</DeviceVersions>";
            FpgaVersions versions = new FpgaVersions();
            versions.LoadFpgaIndexData(new MemoryStream(Encoding.UTF8.GetBytes(xml)));

            // Revision 2 equals maxRev and is accepted, and "head" matches "Head" regardless of
            // case; for 187, revision 1 lies outside 0..0, so no name is returned.
            Assert.True(versions.GetRequiredFpgaVersion(233, 2, "head", out uint required));
            Assert.Equal(0x0A0B0C0Du, required);
            Assert.Equal("Remote Head", versions.GetAssemblyName(187, 0, "Head"));
            Assert.Null(versions.GetAssemblyName(187, 1, "Head"));
        }
    }
}
