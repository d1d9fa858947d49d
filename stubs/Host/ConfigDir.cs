// Stand-in for the physics server's framework: its configuration folders. The base folder is the setting
// E7760X_CONFIG_DIR, else <LocalApplicationData>/Keysight/E7760x.
using System;
using System.Collections.Generic;
using System.IO;

namespace Keysight.ObtPhysics
{
    /// <summary>
    /// The folder holding the instrument's stored cal data and override files.
    /// </summary>
    public static class ConfigDir
    {
        public static bool StandaloneApp { get; set; }

        public static bool AlignmentFallbackToCDrive { get; set; }

        /// <summary>
        /// The base folder, read from E7760X_CONFIG_DIR at each call.
        /// </summary>
        public static string BaseFolder
        {
            get
            {
                string folder = Environment.GetEnvironmentVariable("E7760X_CONFIG_DIR");
                if (string.IsNullOrEmpty(folder))
                {
                    folder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData, Environment.SpecialFolderOption.DoNotVerify), "Keysight", "E7760x");
                }
                return folder;
            }
        }

        /// <summary>
        /// Creates the base folder, reporting it when it cannot be created.
        /// </summary>
        public static void StartupVerifyBaseFolders(List<string> errList)
        {
            try
            {
                Directory.CreateDirectory(BaseFolder);
            }
            catch (Exception ex)
            {
                errList.Add(string.Format("Unable to create the configuration folder {0}: {1}", BaseFolder, ex.Message));
            }
        }

        /// <summary>
        /// The path of an override file in the base folder.
        /// </summary>
        public static string GetOverrideFileName(string fileName)
        {
            return Path.Combine(BaseFolder, fileName);
        }
    }

    /// <summary>
    /// Facts about the computer the server runs on.
    /// </summary>
    public static class SystemInfo
    {
        /// <summary>
        /// The processor's model name, from /proc/cpuinfo where there is one.
        /// </summary>
        public static string GetProcessorName()
        {
            const string cpuInfo = "/proc/cpuinfo";
            if (File.Exists(cpuInfo))
            {
                foreach (string line in File.ReadLines(cpuInfo))
                {
                    if (line.StartsWith("model name"))
                    {
                        return line.Substring(line.IndexOf(':') + 1).Trim();
                    }
                }
            }
            return Environment.GetEnvironmentVariable("PROCESSOR_IDENTIFIER") ?? System.Runtime.InteropServices.RuntimeInformation.ProcessArchitecture.ToString();
        }
    }
}
