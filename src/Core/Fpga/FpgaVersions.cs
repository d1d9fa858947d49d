using System;
using System.Collections.Generic;
using System.IO;
using System.Xml.Linq;

namespace Keysight.ObtPhysics.NG.Core.Fpga
{
    /// <summary>
    /// Required FPGA and firmware versions per hardware ID, revision range and assembly name,
    /// and the assembly-name overrides, as loaded from a DeviceVersions document.
    /// </summary>
    public class FpgaVersions
    {
        private class Entry
        {
            public int HwId;
            public int MinRev;
            public int MaxRev;
            public string Assembly;
            public string Value;

            public bool Matches(int hwId, int hwRev, string assembly)
            {
                // The revision range is inclusive at both ends, and assembly names are compared
                // ignoring case.
                return HwId == hwId && hwRev >= MinRev && hwRev <= MaxRev && string.Equals(Assembly, assembly, StringComparison.OrdinalIgnoreCase);
            }
        }

        private List<Entry> m_Versions = new List<Entry>();
        private List<Entry> m_AssemblyNames = new List<Entry>();

        /// <summary>
        /// Loads the document: Version elements (hwId, minRev, maxRev, assembly, value) and
        /// AssemblyName elements (hwId, minRev, maxRev, assembly = the default name, value = the name to use).
        /// </summary>
        public void LoadFpgaIndexData(Stream stream)
        {
            XElement root = XDocument.Load(stream).Root;
            // Each load replaces the lists; before any load both are empty and every lookup
            // misses.
            m_Versions = ReadEntries(root, "Version");
            m_AssemblyNames = ReadEntries(root, "AssemblyName");
        }

        /// <summary>
        /// The name to use instead of the default name, or null when there is no override.
        /// </summary>
        public string GetAssemblyName(int hwId, int hwRev, string defaultName)
        {
            // Find returns the first match in document order, so of overlapping entries the
            // earlier one wins.
            Entry entry = m_AssemblyNames.Find(e => e.Matches(hwId, hwRev, defaultName));
            return entry?.Value;
        }

        /// <summary>
        /// The version the assembly must have; false when the document has none for it.
        /// </summary>
        public bool GetRequiredFpgaVersion(int hwId, int hwRev, string assemblyName, out uint requiredVersion)
        {
            Entry entry = m_Versions.Find(e => e.Matches(hwId, hwRev, assemblyName));
            // The value is hexadecimal: "1A2" gives 418. Text that is not hexadecimal throws a
            // FormatException.
            requiredVersion = entry == null ? 0 : Convert.ToUInt32(entry.Value, 16);
            return entry != null;
        }

        private static List<Entry> ReadEntries(XElement root, string elementName)
        {
            List<Entry> entries = new List<Entry>();
            foreach (XElement element in root.Elements(elementName))
            {
                // The (int) casts throw when hwId, minRev or maxRev is missing or not an integer,
                // while a missing assembly or value becomes null.
                entries.Add(new Entry()
                {
                    HwId = (int)element.Attribute("hwId"),
                    MinRev = (int)element.Attribute("minRev"),
                    MaxRev = (int)element.Attribute("maxRev"),
                    Assembly = (string)element.Attribute("assembly"),
                    Value = (string)element.Attribute("value")
                });
            }
            return entries;
        }
    }
}
