// Stand-in for the physics server's framework: the assembly-information and assembly-update types it exchanges with a platform.
using System;
using System.Diagnostics;
using System.Reflection;

namespace Agilent.SAPhysics.VersionInformation
{
    /// <summary>
    /// The identification header of an assembly, as one comma-separated string.
    /// </summary>
    public class AssemblyEepromHeader
    {
        public string HeaderString { get; set; }
    }

    /// <summary>
    /// Where an assembly sits.
    /// </summary>
    public class AssemblyLocation
    {
    }

    /// <summary>
    /// An assembly on a serial bus: bus, slot and sub-address.
    /// </summary>
    public class SerialBusLocation : AssemblyLocation
    {
        public int Bus { get; set; }
        public int Slot { get; set; }
        public int SubAddress { get; set; }
    }

    /// <summary>
    /// One hardware assembly: its location and its header.
    /// </summary>
    public class HardwareAssembly
    {
        public AssemblyLocation LocationInformation { get; set; }
        public AssemblyEepromHeader IdentificationInformation { get; set; }
    }

    /// <summary>
    /// Version strings of loaded assemblies.
    /// </summary>
    public static class AssemblyVersionInfo
    {
        /// <summary>
        /// The file version of the assembly, in as many fields as the format has ("X.X.X.X").
        /// </summary>
        public static string GetFileVersion(Assembly assembly, string format)
        {
            AssemblyFileVersionAttribute attribute = assembly.GetCustomAttribute<AssemblyFileVersionAttribute>();
            Version version = attribute != null ? new Version(attribute.Version) : assembly.GetName().Version;
            return version.ToString(Math.Min(4, format.Split('.').Length));
        }
    }
}

namespace Agilent.SAPhysics.AssemblyUpdate
{
    /// <summary>
    /// An assembly the server may program.
    /// </summary>
    public class TargetAssembly
    {
        public string TargetSpecifier { get; set; }
        public string TargetDescription { get; set; }
        public string TargetHardwareIdRev { get; set; }
        public string TargetRevision { get; set; }
        public string UpdateFormat { get; set; }
        public string TargetHw { get; set; }
    }
}
