using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Xml.Linq;
using Agilent.Physics.Logging;
using Keysight.ObtPhysics.NG.Core.IO.LatchAddress;

namespace Keysight.ObtPhysics.NG.Core.IO
{
    /// <summary>
    /// The registry of the instrument's latches, by name: latches of the devices' latch maps and back-door
    /// latches of the code. Platforms derive from it to build their devices' latches.
    /// </summary>
    public abstract class IOManager : IBackDoorLatchCreator
    {
        /// <summary>
        /// File name of the latch document, written in the configuration folder.
        /// </summary>
        public const string LatchDocumentFileName = "LatchDocument.csv";

        /// <summary>
        /// Names are ordinal, so names differing only in case are different latches. This
        /// dictionary is also the lock for m_names.
        /// </summary>
        private readonly Dictionary<string, Latch> m_latches = new Dictionary<string, Latch>(StringComparer.Ordinal);
        /// <summary>
        /// Keeps creation order for GetSupportedLatchNames. A replaced latch keeps its first place.
        /// </summary>
        private readonly List<string> m_names = new List<string>();

        /// <summary>
        /// Drops every latch: the devices behind them are no longer reached.
        /// </summary>
        public virtual void ShutDown()
        {
            // Both collections are cleared under one lock, so readers never see one without the
            // other.
            lock (m_latches)
            {
                m_latches.Clear();
                m_names.Clear();
            }
        }

        /// <summary>
        /// A flash of a device; a platform that has flashes provides them.
        /// </summary>
        public abstract IBlockFlash CreateFlash(int hwid, int hwrev, int logicalID = 0, int flashIndex = 0);

        /// <summary>
        /// The latch of that name; null when there is none.
        /// </summary>
        public Latch GetLatch(string latchName)
        {
            lock (m_latches)
            {
                Latch latch;
                // Dictionary throws on a null key; a null name gives null instead.
                return latchName != null && m_latches.TryGetValue(latchName, out latch) ? latch : null;
            }
        }

        /// <summary>
        /// The names of all latches, in the order they were created.
        /// </summary>
        public List<string> GetSupportedLatchNames()
        {
            lock (m_latches)
            {
                // A copy, so callers can enumerate it outside the lock while latches are added.
                return new List<string>(m_names);
            }
        }

        /// <summary>
        /// Sets the levels the trace writes.
        /// </summary>
        public void SetTraceLevel(SourceLevels level)
        {
            PhysicsTrace.TraceLevel = level;
        }

        /// <summary>
        /// Creates the latches of the latch map resourceName (an embedded resource of assembly) for each device
        /// instance, named "name_id". Faults go to errList.
        /// </summary>
        protected void BuildMultiLatchesFromFile(string resourceName, List<MultiDeviceParserInfo> deviceInstances, Assembly assembly, List<string> errList)
        {
            XElement root;
            using (Stream stream = assembly.GetManifestResourceStream(resourceName))
            {
                // GetManifestResourceStream gives null for a missing resource. That is reported,
                // not thrown.
                if (stream == null)
                {
                    errList.Add("Latch map " + resourceName + " not found");
                    return;
                }
                try
                {
                    root = XDocument.Load(stream, LoadOptions.SetLineInfo).Root;
                }
                catch (Exception ex)
                {
                    errList.Add("Latch map " + resourceName + " unreadable: " + ex.Message);
                    return;
                }
            }

            // The map is parsed once and shared by every instance.
            foreach (MultiDeviceParserInfo device in deviceInstances)
            {
                List<string> faults = new List<string>();
                List<Latch> latches = XmlLatchCreator.CreateLatches(root, device, faults);
                foreach (Latch latch in latches)
                {
                    // Map latches never replace one another. A duplicate name, whether from this
                    // map or an earlier one, is a fault and the first latch stays.
                    if (!Add(latch, false))
                    {
                        faults.Add("Latch " + latch.Name + " defined twice");
                    }
                }
                foreach (string fault in faults)
                {
                    string message = resourceName + ": " + fault;
                    PhysicsTrace.Trace(TraceEventType.Error, message);
                    errList.Add(message);
                }
                // The count includes latches rejected as duplicates.
                PhysicsTrace.Trace(TraceEventType.Information, string.Format("{0}: {1} latches for instance {2}", resourceName, latches.Count, device.id));
            }
        }

        /// <summary>
        /// Writes the latch document, one line per latch (LatchInfoDocumentBuilder), to LatchDocumentFileName
        /// in the configuration folder. A back-door write: value and param are not used.
        /// </summary>
        public void CreateLatchDocumentCsvFile(ulong value, int param)
        {
            // CreateDirectory does nothing when the folder exists.
            Directory.CreateDirectory(ConfigDir.BaseFolder);
            string path = Path.Combine(ConfigDir.BaseFolder, LatchDocumentFileName);
            // An existing document is overwritten.
            using (StreamWriter writer = new StreamWriter(path))
            {
                writer.WriteLine(LatchInfoDocumentBuilder.CsvHeader);
                // The names are a snapshot. A latch may be gone by the time GetLatch runs, for
                // example after ShutDown, hence the null check.
                foreach (string name in GetSupportedLatchNames())
                {
                    Latch latch = GetLatch(name);
                    if (latch != null)
                    {
                        writer.WriteLine(latch.GetDumpLine());
                    }
                }
            }
            PhysicsTrace.Trace(TraceEventType.Information, "Latch document written to " + path);
        }

        public DataLatchBool CreateBackDoorDataLatchBool(string name, bool defaultValue)
        {
            DataLatchBool latch = new DataLatchBool(name, defaultValue);
            // Back-door latches replace any latch of the same name, which keeps its place in the
            // name order.
            Add(latch, true);
            return latch;
        }

        public DataLatchInt32 CreateBackDoorDataLatchInt32(string name, int defaultValue)
        {
            DataLatchInt32 latch = new DataLatchInt32(name, defaultValue);
            Add(latch, true);
            return latch;
        }

        public Latch CreateBackDoorPropertyLatch(string name, string propertyName, object target, AccessType access)
        {
            // Only public instance properties are found. A missing or write-only property throws
            // ArgumentException.
            PropertyInfo property = target.GetType().GetProperty(propertyName, BindingFlags.Public | BindingFlags.Instance);
            if (property == null || !property.CanRead)
            {
                throw new ArgumentException(target.GetType().Name + " has no readable property " + propertyName, "propertyName");
            }
            Latch latch = new PropertyLatch(name, property, target, access);
            Add(latch, true);
            return latch;
        }

        public Latch CreateBackDoorLatch(string name, BackDoorReadDelegate read, BackDoorWriteDelegate write, int param = 0, AccessType access = AccessType.ReadWrite)
        {
            Latch latch = new DelegateLatch(name, read, write, param, access);
            Add(latch, true);
            return latch;
        }

        /// <summary>
        /// Returns false only when the name exists and replace is false; the registry is then
        /// unchanged.
        /// </summary>
        private bool Add(Latch latch, bool replace)
        {
            lock (m_latches)
            {
                if (m_latches.ContainsKey(latch.Name))
                {
                    if (!replace)
                    {
                        return false;
                    }
                }
                else
                {
                    m_names.Add(latch.Name);
                }
                m_latches[latch.Name] = latch;
                return true;
            }
        }
    }
}
