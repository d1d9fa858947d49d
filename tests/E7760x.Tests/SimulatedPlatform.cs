using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using Keysight.ObtPhysics;
using Keysight.ObtPhysics.NG.E7760x;

namespace E7760x.Tests
{
    /// <summary>
    /// The platform as the physics server builds it (option SIM, model E7760B unless named), with the simulated head that
    /// E7760X_SIM_HEAD names ("233.1", "213.0", ...), in a configuration folder of its own.
    /// </summary>
    public sealed class SimulatedPlatform : IDisposable
    {
        public SimulatedPlatform(string head, string configFolder = null, string model = "E7760B")
        {
            // Without a folder, each instance gets its own under the temp path, e.g.
            // "e7760x-platform-" plus 32 hex digits, so runs never share stored data.
            ConfigFolder = configFolder ?? Path.Combine(Path.GetTempPath(), "e7760x-platform-" + Guid.NewGuid().ToString("N"));
            // These variables are process-wide and are set before the platform is built, so two
            // instances alive at once see the last values set.
            Environment.SetEnvironmentVariable("E7760X_CONFIG_DIR", ConfigFolder);
            Environment.SetEnvironmentVariable("E7760X_SIM_HEAD", head);
            Platform = new PlatformE7760X();
            Built = Platform.BuildHardwarePlatform("", Errors, SourceLevels.Critical, new[] { "SIM" }, model);
            // A failed build leaves Built false with messages in Errors rather than throwing;
            // LateInit runs only after a successful build.
            if (Built)
            {
                Platform.LateInit(Errors);
            }
        }

        public string ConfigFolder { get; }

        public PlatformE7760X Platform { get; }

        public List<string> Errors { get; } = new List<string>();

        public bool Built { get; }

        public IRhController Head
        {
            get { return Platform.InstrumentServices.GetRhController(0); }
        }

        /// <summary>
        /// Shuts the platform down and forgets the settings; keepFolder leaves the stored data for a next start.
        /// </summary>
        public void Dispose(bool keepFolder)
        {
            Platform.PlatformFinalShutdown();
            // Cleared so a later platform does not inherit this one's folder or head.
            Environment.SetEnvironmentVariable("E7760X_CONFIG_DIR", null);
            Environment.SetEnvironmentVariable("E7760X_SIM_HEAD", null);
            if (!keepFolder && Directory.Exists(ConfigFolder))
            {
                Directory.Delete(ConfigFolder, true);
            }
        }

        public void Dispose()
        {
            Dispose(false);
        }
    }
}

namespace E7760x.Tests
{
    /// <summary>
    /// One platform with the simulated M1740A (233.1), shared by the tests of the "M1740A platform" collection.
    /// </summary>
    public sealed class M1740APlatform : IDisposable
    {
        public SimulatedPlatform Sim { get; } = new SimulatedPlatform("233.1");

        public void Dispose()
        {
            Sim.Dispose();
        }
    }

    /// <summary>
    /// One platform with the simulated M1720A (213.0), shared by the tests of the "M1720A platform" collection.
    /// </summary>
    public sealed class M1720APlatform : IDisposable
    {
        public SimulatedPlatform Sim { get; } = new SimulatedPlatform("213.0");

        public void Dispose()
        {
            Sim.Dispose();
        }
    }

    /// <summary>
    /// xUnit builds this fixture once for all tests whose Collection name matches exactly, and
    /// disposes it after the last.
    /// </summary>
    [Xunit.CollectionDefinition("M1740A platform")]
    public class M1740APlatformCollection : Xunit.ICollectionFixture<M1740APlatform>
    {
    }

    [Xunit.CollectionDefinition("M1720A platform")]
    public class M1720APlatformCollection : Xunit.ICollectionFixture<M1720APlatform>
    {
    }
}
