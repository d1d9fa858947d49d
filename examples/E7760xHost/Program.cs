// Does the physics server's part: loads the E7760x platform, builds it with the given model and start options,
// reports what was built and shuts it down.
// Usage: E7760xHost [model] [option ...]    (default: E7760B SIM)
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using Agilent.SAPhysics.VersionInformation;
using Keysight.ObtPhysics;
using Keysight.ObtPhysics.NG.E7760x;

namespace E7760xHost
{
    /// <summary>
    /// Reads a model and start options from the arguments and builds the platform. Late
    /// initialization runs only if the build succeeds. The build result and every collected error
    /// are printed. A successful build also lists each head found, each hardware assembly, and the
    /// latch and test-point counts. The platform is then shut down, and the exit code is 0 when
    /// built and 1 otherwise.
    /// </summary>
    public static class Program
    {
        public static int Main(string[] args)
        {
            string model = args.Length > 0 ? args[0] : "E7760B";
            // The slice takes every argument after the model, so "E7760A SIM X" gives the options
            // SIM and X.
            string[] options = args.Length > 1 ? args[1..] : new[] { "SIM" };

            PlatformE7760X platform = new PlatformE7760X();
            List<string> errors = new List<string>();
            // The error list is filled here and printed whether or not the build succeeded.
            bool built = platform.BuildHardwarePlatform(AppContext.BaseDirectory, errors, SourceLevels.Warning, options, model);
            if (built)
            {
                // Adds to the same error list as the build, so its messages print together with
                // the build's.
                platform.LateInit(errors);
            }

            Console.WriteLine("Platform {0} [{1}] built: {2}", model, string.Join(" ", options), built);
            foreach (string error in errors)
            {
                Console.WriteLine("  error: " + error);
            }

            if (built)
            {
                for (int i = 0; i < HwSystemConfig.MAX_RH; i++)
                {
                    IRhController head = platform.InstrumentServices.GetRhController(i);
                    // A null controller is skipped, so only slots that return a head are printed.
                    if (head != null)
                    {
                        Console.WriteLine("Head {0}: {1} (HwID {2}, rev {3}), FPGA {4}", i, head.Model, head.HwId, head.HwRev, head.GetFpgaVersion());
                    }
                }

                ArrayList assemblies = new ArrayList();
                platform.GetHardwareAssemblies(assemblies);
                foreach (HardwareAssembly assembly in assemblies)
                {
                    Console.WriteLine("Assembly: " + assembly.IdentificationInformation.HeaderString);
                }
                Console.WriteLine("Latches: {0}", platform.GetAllLatchNames().Count);
                Console.WriteLine("Test points: {0}", platform.FindAllTestPoints().Length);
            }

            // Runs even after a failed build, before the exit code is returned.
            platform.PlatformFinalShutdown();
            return built ? 0 : 1;
        }
    }
}
