/*
 * Builds SimulatedPlatform with several heads and models and checks the outcome. Heads 233.1 and
 * 213.0 build, reporting their missing board header and no failure or mismatch. Model E7760C fails
 * at IOManager with one error. Head 187.2 gets a RhControllerSingle, but the build fails at
 * HLControl with an error naming cal file 8181.
 */
using System.Linq;
using Keysight.ObtPhysics.NG.E7760x;
using Xunit;

namespace E7760x.Tests
{
    public class PlatformTests
    {
        [Theory]
        [InlineData("233.1", "M1740A")]
        [InlineData("213.0", "M1720A")]
        public void BuildsWithTheSimulatedHeadAndReportsItsMissingBoardHeader(string head, string model)
        {
            using (SimulatedPlatform sim = new SimulatedPlatform(head))
            {
                Assert.True(sim.Built, string.Join("; ", sim.Errors));
                Assert.Equal(model, sim.Head.Model);
                Assert.Contains(sim.Errors, e => e.Contains("Board header missing for Head_0"));
                Assert.DoesNotContain(sim.Errors, e => e.Contains("Failed") || e.Contains("mismatch"));
            }
        }

        [Fact]
        public void AnUnknownModelIsReportedAndNothingIsBuilt()
        {
            using (SimulatedPlatform sim = new SimulatedPlatform("233.1", model: "E7760C"))
            {
                Assert.False(sim.Built);
                Assert.StartsWith("BuildSystem.IOManager Failed", Assert.Single(sim.Errors));
            }
        }

        [Fact]
        public void AnOlderHeadGetsItsControllerAndTheMissingCalFileSetIsReported()
        {
            using (SimulatedPlatform sim = new SimulatedPlatform("187.2"))
            {
                Assert.False(sim.Built);
                Assert.IsType<RhControllerSingle>(sim.Head);
                Assert.Contains(sim.Errors, e => e.StartsWith("BuildSystem.HLControl Failed") && e.Contains("8181"));
            }
        }
    }
}
