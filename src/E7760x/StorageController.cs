/*
 * Builds and loads the calibration files for the base box and each RF head, and reports and
 * programs the FPGA images of hardware assemblies. BuildEarly loads the early cal files; BuildLate
 * creates base-box and per-head cal files from embedded XML resources, registers them with the cal
 * data manager, loads them on parallel threads and then records which controllers carry assembly
 * support info. Head controllers are looked up through InstrumentServices.GetController, so
 * BuildLate only sees heads that were built before it runs. The assembly map filled by
 * LoadAssemblyInfo drives the version check, header reading and FPGA target discovery, and targets
 * are addressed by a "slot.subaddr" string that ProgramFpga parses back.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using Agilent.Physics.Logging;
using Agilent.SAPhysics.AssemblyUpdate;
using Agilent.SAPhysics.VersionInformation;
using Keysight.ObtPhysics.NG.Core.CalFiles;
using Keysight.ObtPhysics.NG.Core.CalFiles.XmlCreator;
using Keysight.ObtPhysics.NG.E7760x.Compensation;
using Keysight.ObtPhysics.NG.Core.IO;
using System.Reflection;

namespace Keysight.ObtPhysics.NG.E7760x
{
    //--------------------------------------------------------------------------
    internal class StorageController
    {
        CalDataManager m_CalDataManager;
        InstrumentServices m_InstrumentServices;
        /// <summary>
        /// Nothing in this class assigns it, so it stays false; it is passed to every
        /// StartupLoadCalFiles call.
        /// </summary>
        bool m_reportAlignmentBackupFileError;

        /// <summary>
        /// Maps each controller location to its non-empty support info; rebuilt by LoadAssemblyInfo
        /// and read by the version check, header reading and target discovery.
        /// </summary>
        Dictionary<HwAssemblyKey, HwAssemblySupportInfo[]> m_HwAssemblies = new Dictionary<HwAssemblyKey, HwAssemblySupportInfo[]>();

        /// <summary>
        /// Spacing of cal file numbers between heads: LogicalId n gets base offset 200 * n, so head
        /// 2 starts at 400.
        /// </summary>
        private const int RFHEAD_FILE_OFFSET = 200;
                                                       
        //------------------------------------------------------------------------
        public StorageController(InstrumentServices instrumentServices, CalDataManager cm)
        {
            this.m_CalDataManager = cm;
            m_InstrumentServices = instrumentServices;
        }

        //------------------------------------------------------------------------
        public void BuildEarly(List<string> errorList, HwSystemConfig config)
        {
            PhysicsTrace.Trace(System.Diagnostics.TraceEventType.Information, "StorageController.BuildEarly");

            // Reset to true before any load runs, so a previous build's result does not carry over
            // into this one.
            m_CalDataManager.AllCalDataLoadedOk = true;
            m_CalDataManager.AllAlignmentDataLoadedOk = true;

            // Base box first early startup
            m_CalDataManager.CalFileBaseBoxDefaultStream.SetPrefixes("Keysight.ObtPhysics.NG.DefaultDataB.", "Keysight.ObtPhysics.NG.DefaultDataB.");
            BuildEarlyCalFiles(false, errorList);

            // Early cal files loading
            ConcurrentBag<string> threadErrors = new ConcurrentBag<string>();
            // Errors go into a ConcurrentBag, the collection type the loader takes, and are then
            // copied into errorList.
            m_CalDataManager.StartupLoadCalFiles(m_reportAlignmentBackupFileError, threadErrors, null);
            errorList.AddRange(threadErrors.ToList());
        }

        //------------------------------------------------------------------------
        public void BuildLate(List<string> errorList, HwSystemConfig config)
        {
            PhysicsTrace.Trace(System.Diagnostics.TraceEventType.Information, "StorageController.BuildLate");

            // Cal files for the RF heads
            List<CalFile> baseBoxCalFiles;
            List<CalFile>[] headCalFiles;

            // Heads are resolved through GetController here, so BuildRhControllers must have run
            // for heads to get any cal files.
            BuildCalFiles(errorList, config, out baseBoxCalFiles, out headCalFiles);

            // Split CalFile loading into multiple threads
            ConcurrentBag<string> errorBag = new ConcurrentBag<string>();

            // Index 0 is the base box and each later index one head group; headCalFiles holds one
            // group, or two on split-band systems, giving two or three threads.
            Thread[] threads = new Thread[headCalFiles.Length + 1]; // base box + headCalFiles
            for (int i = 0; i < threads.Length; i++)
            {
                var files = i == 0 ? baseBoxCalFiles : headCalFiles[i - 1];
                if (files != null)
                {
                    // Each thread receives its own file list through the Start argument; all
                    // threads add errors to the shared ConcurrentBag, which accepts concurrent
                    // adds.
                    threads[i] = new Thread((param) =>
                    {
                        List<CalFile> filesInThread = (List<CalFile>)param;
                        // Each call loads only the list handed to this thread.
                        m_CalDataManager.StartupLoadCalFiles(m_reportAlignmentBackupFileError, errorBag, filesInThread);
                    });

                    threads[i].Start(files);
                }
            }
            // Every load must finish before the errors are copied and assembly info is read.
            for (int j = 0; j < threads.Length; j++)
            {
                threads[j].Join();
            }

            errorList.AddRange(errorBag.ToList());

            // Runs after loading so m_HwAssemblies reflects the controllers present at this point.
            LoadAssemblyInfo(config);
        }

        //------------------------------------------------------------------------
        string DetermineABaseBoxPrimaryDefaultData(HwSystemConfig config)
        {
            // Checks run in order and the first match wins: a non-simulated system with MainBoard
            // revision 3 and ModDemod revision 1 gets "V1.", while MainBoard revision 4 gets "V2."
            // whatever the ModDemod revision.
            if (config.HwStartupConfig.IsIOSimulation)
            {
                return "V2."; // Simulation always uses current data structure
            }
            if (config.HwAvailableVersion.MainBoard.HwRev >= 4)
            {
                return "V2."; // All MainBoard revision 4 or higher have 2nd revision data
            }
            if (config.HwAvailableVersion.ModDemod.HwRev > 0)
            {
                return "V1."; // All ModDemod boards have old data structure
            }
            // could be broken or early, use the default prefix setup 
            return "";
        }

        //--------------------------------------------------------------------------
        void BuildEarlyCalFiles(bool isARef, List<string> errList)
        {
        }

        //--------------------------------------------------------------------------
        void BuildCalFiles(List<string> errList, HwSystemConfig config, out List<CalFile> baseBoxCalFiles, out List<CalFile>[] headCalFiles)
        {
            string basePath = m_CalDataManager.BasePath;
            CalFileDefaultStream defaultStreamBaseBox = m_CalDataManager.CalFileBaseBoxDefaultStream;
            baseBoxCalFiles = new List<CalFile>();

            // *****************************************************************
            // CalFilesReceiver.xml
            // *****************************************************************
            {
                // Base-box files use offset 0 and head id -1 and are registered before being
                // queued for loading; any failure is traced as critical and rethrown with the
                // resource name, which aborts BuildLate.
                string resourceName = "Keysight.ObtPhysics.NG.xml.PA_CalFilesReceiver.xml";
                try
                {
                    using (Stream xmlStream = typeof(StorageController).Assembly.GetManifestResourceStream(resourceName))
                    {
                        List<CalFile> baseBoxFiles = CalFileXmlCreator.CreateCalFiles(xmlStream, basePath, CalFileDirectoryInfo.GetPrimaryDirectory(false), defaultStreamBaseBox, errList, 0, false, -1);
                        m_CalDataManager.AddFilesToCalManager(baseBoxFiles, errList);
                        baseBoxCalFiles.AddRange(baseBoxFiles);
                    }
                }
                catch (Exception ex)
                {
                    string msg = string.Format("StorageController.BuildCalFiles failed on {0}, {1}", resourceName, ex.Message);
                    PhysicsTrace.Trace(System.Diagnostics.TraceEventType.Critical, msg);
                    throw new Exception(msg);
                }
            }

            // *****************************************************************
            // CalFilesSource.xml
            // *****************************************************************
            {
                // Handled the same way as the receiver resource above, and appended to the same
                // base-box list.
                string resourceName = "Keysight.ObtPhysics.NG.xml.PA_CalFilesSource.xml";
                try
                {
                    using (Stream xmlStream = typeof(StorageController).Assembly.GetManifestResourceStream(resourceName))
                    {
                        List<CalFile> baseBoxFiles = CalFileXmlCreator.CreateCalFiles(xmlStream, basePath, CalFileDirectoryInfo.GetPrimaryDirectory(false), defaultStreamBaseBox, errList, 0, false, -1);
                        m_CalDataManager.AddFilesToCalManager(baseBoxFiles, errList);
                        baseBoxCalFiles.AddRange(baseBoxFiles);
                    }
                }
                catch (Exception ex)
                {
                    string msg = string.Format("StorageController.BuildCalFiles failed on {0}, {1}", resourceName, ex.Message);
                    PhysicsTrace.Trace(System.Diagnostics.TraceEventType.Critical, msg);
                    throw new Exception(msg);
                }
            }

            // One list per possible head, indexed by logical id and filled by the BuildRhCalFiles
            // calls below.
            headCalFiles = new List<CalFile>[HwSystemConfig.MAX_RH];
            for (int i = 0; i < headCalFiles.Length; i++)
            {
                headCalFiles[i] = new List<CalFile>();
            }

            // Apply cal files to all 213 RFHeads
            this.BuildRhCalFiles(basePath, "Keysight.ObtPhysics.NG.xml.CalFilesHead213.xml", 213, -1, -1, true, errList, ref headCalFiles);

            // Apply cal files to all non-flash RFHeads - same as above but with RfHead off and override Flash = null.
            this.BuildRhCalFiles(basePath, "Keysight.ObtPhysics.NG.xml.CalFilesHeadNoFlash213.xml", 213, -1, -1, false, errList, ref headCalFiles);

            // Apply cal files to all 233 RFHeads(13-26Ghz)
            this.BuildRhCalFiles(basePath, "Keysight.ObtPhysics.NG.xml.CalFilesHead_M1740A_1.xml", 233, 1, 2, true, errList, ref headCalFiles);
            // Head ID 233 gets one flash file for revisions 1 to 2 and another for 3 to 10, while
            // the no-flash file below covers revisions 1 to 10.
            this.BuildRhCalFiles(basePath, "Keysight.ObtPhysics.NG.xml.CalFilesHead_M1740A_3.xml", 233, 3, 10, true, errList, ref headCalFiles);
            // Apply cal files to all non-flash RFHeads 233 (13-26Ghz)- same as above but with override Flash = null but leaving RfHead on.			
            this.BuildRhCalFiles(basePath, "Keysight.ObtPhysics.NG.xml.CalFilesHeadNoFlash_M1740A_1.xml", 233, 1, 10, false, errList, ref headCalFiles);

            // Determining what we have for heads
            HwAvailableVersion availableVersions = config.HwAvailableVersion;
            int headIfHwId = availableVersions.HeadIF.HwID;
            int headId0 = availableVersions.HeadIF.HwID;
            // True only when HeadIF.HwID equals HWID_HEAD_IF2 and that same ID is greater than 1.
            bool isSplitBand = ((headIfHwId == HwSystemConfig.HWID_HEAD_IF2) && (headId0 > 1));

            // The per-head lists collapse into one group, or two when split band: heads 0 to 2 go
            // to group 0 and heads 3 and up to group 1, and BuildLate starts one loading thread
            // per group.
            List<CalFile>[] returnList = new List<CalFile>[isSplitBand ? 2 : 1];
            for (int i = 0; i < returnList.Length; i++)
            {
                returnList[i] = new List<CalFile>();
            }

            for (int i = 0; i < headCalFiles.Length; i++)
            {
                List<CalFile> calFileList = headCalFiles[i];
                if (calFileList != null)
                {
                    returnList[isSplitBand && i > 2 ? 1 : 0].AddRange(calFileList);
                }
            }
            // From here on headCalFiles holds the groups, not per-head lists.
            headCalFiles = returnList;

            // *****************************************************************
            // CalFileCableLossRedirect.xml
            // *****************************************************************

            int[] rfHeadHwIDs = new int[HwSystemConfig.MAX_RH];
            // Heads without a controller keep hardware ID 0 in rfHeadHwIDs.
            for (int i = 0; i < HwSystemConfig.MAX_RH; i++)
            {
                IRhController rhController = (IRhController)m_InstrumentServices.GetController(HwSystemConfig.SLOT_RH, i);
                if (rhController != null)
                {
                    rfHeadHwIDs[i] = rhController.HwId;
                }
            }

            // Keyed by head hardware ID, the same IDs collected in rfHeadHwIDs; 213 and 233 match
            // the head IDs used in the BuildRhCalFiles calls above.
            Dictionary<int, int> ucCableLossTables = new Dictionary<int, int>()
            {
                {187, 8181},
                {205, 8181},
                {213, 8181},
                {233, 8191},
            };
            var ucCableLossRedirect = new CalFileCableLossRedirect(this.m_CalDataManager, CalFileNumbers.CAL_FN_SRC_RH_UC_CABLE_LOSS_OFFSET, rfHeadHwIDs, ucCableLossTables);

            Dictionary<int, int> dcCableLossTables = new Dictionary<int, int>()
            {
                {187, 8180},
                {205, 8180},
                {213, 8180},
                {233, 8190},
            };

            var dcCableLossRedirect = new CalFileCableLossRedirect(this.m_CalDataManager, CalFileNumbers.CAL_FN_RCV_RH_DC_CABLE_LOSS_OFFSET, rfHeadHwIDs, dcCableLossTables);

            var cableLossRedirectFiles = new List<CalFile>()
            {
                ucCableLossRedirect,
                dcCableLossRedirect,
            };
            // The redirect files are registered and loaded with the base-box group, not with any
            // head group.
            m_CalDataManager.AddFilesToCalManager(cableLossRedirectFiles, errList);
            baseBoxCalFiles.AddRange(cableLossRedirectFiles);
        }

        //------------------------------------------------------------------------
        private void BuildRhCalFiles(string baseDir, String resourceName, int hwID, int minHwRev, int maxHwRev, bool isflash, List<string> errList, ref List<CalFile>[] headCalFiles)
        {
            try
            {
                // One resource stream serves every matching head in this call.
                using (Stream xmlStream = typeof(StorageController).Assembly.GetManifestResourceStream(resourceName))
                {
                    for (int headNum = 0; headNum < HwSystemConfig.MAX_RH; headNum++)
                    {
                        IRhController rfHead = (IRhController)m_InstrumentServices.GetController(HwSystemConfig.SLOT_RH, headNum);
                        if (rfHead != null)
                        {
                            // Generic files are not assigned to 213 and 233 Heads
                            if (hwID == 0 && (rfHead.HwId == HwSystemConfig.HWID_RH_DS || rfHead.HwId == HwSystemConfig.HWID_RH_DB))
                            {
                                // Only when hwID is 0 are heads of these two IDs skipped, leaving
                                // them to their specific files.
                                continue;
                            }

                            // Only assign if within min max rev range.
                            if (minHwRev != -1)
                            {
                                // A minHwRev of -1 turns this filter off; otherwise both bounds
                                // are inclusive, so a range of 1 to 2 takes revisions 1 and 2
                                // only.
                                if (rfHead.HwRev < minHwRev || rfHead.HwRev > maxHwRev)
                                {
                                    continue;
                                }
                            }

                            // Only assign specific HwIDs
                            if (hwID != 0 && rfHead.HwId != hwID)
                            {
                                // A non-zero hwID must match the head's ID exactly.
                                continue;
                            }

                            string defaultSid = rfHead.GetSerializationHwID();
                            CalFileDefaultStream rfHeadDefaultStream = rfHead.CalFileDefaultStream;
                            // A head with LogicalId 1 gets offset 200, keeping its file numbers
                            // apart from head 0's.
                            int baseOffset = RFHEAD_FILE_OFFSET * rfHead.LogicalId;
                            List<CalFile> calFileList = CalFileXmlCreator.CreateCalFiles(xmlStream, baseDir, defaultSid, rfHeadDefaultStream, errList, baseOffset, isflash, rfHead.LogicalId);
                            m_CalDataManager.AddFilesToCalManager(calFileList, errList);

                            // Only flash resources get the head attached as the flash device of
                            // their flash-backed arrays.
                            if (isflash)
                            {
                                SetFlashIO(calFileList, rfHead);
                            }

                            // Files are grouped under the head's LogicalId, not the loop index
                            // headNum.
                            headCalFiles[rfHead.LogicalId].AddRange(calFileList);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // A failure for any head aborts the whole resource and is rethrown with its name.
                string msg = string.Format("StorageController.BuildRhCalFiles failed on {0}, {1}", resourceName, ex.Message);
                PhysicsTrace.Trace(System.Diagnostics.TraceEventType.Critical, msg);
                throw new Exception(msg);
            }
        }

        //------------------------------------------------------------------------
        void SetFlashIO(List<CalFile> newCalFiles, ISmartFlash flash)
        {
            // Only files that are both flash files and CalFileArray get the device; all others are
            // left unchanged.
            foreach (CalFile calFile in newCalFiles)
            {
                if (calFile.IsFlashFile && calFile is CalFileArray)
                {
                    ((CalFileArray)calFile).Flash = flash;
                }
            }
        }
        
        //------------------------------------------------------------------------
        public bool CheckVersionsProgramableAssemblies()
        {
            // Returns false at the first controller holding programmable FPGA info whose versions
            // are not all ok; a missing controller does not count as a failure, and an empty map
            // gives true.
            foreach (KeyValuePair<HwAssemblyKey, HwAssemblySupportInfo[]> kvp in m_HwAssemblies)
            {
                foreach (HwAssemblySupportInfo info in kvp.Value)
                {
                    if (info.HasProgrammableFpga)
                    {
                        HwController ctrl = m_InstrumentServices.GetController(kvp.Key.Slot, kvp.Key.Subaddr);
                        if (ctrl != null)
                        {
                            if (!ctrl.AllFpgaVersionsOk)
                            {
                                return false;
                            }
                        }
                    }
                }
            }
            return true;
        }
        
        //------------------------------------------------------------------------
        void LoadAssemblyInfo(HwSystemConfig config)
        {
            // Cleared first because Dictionary.Add throws on a key already present, which a
            // repeated BuildLate would otherwise hit.
            m_HwAssemblies.Clear();

            foreach (HwAssemblyKey key in m_InstrumentServices.HwSystemConfig.GetSupportControllerIterationList())
            {
                HwController ctrl = m_InstrumentServices.GetController(key.Slot, key.Subaddr);
                if (ctrl != null)
                {
                    HwAssemblySupportInfo[] infoSet = ctrl.HwAssemblySupportInfo;
                    if (infoSet != null)
                    {
                        // Only controllers with at least one support info entry are kept, so every
                        // later loop over the map sees non-empty arrays.
                        if (infoSet.Length > 0)
                        {
                            m_HwAssemblies.Add(key, infoSet);
                        }
                    }
                }
            }
        }

        //--------------------------------------------------------------------------
        public void UpdateAssembly(HardwareAssembly assembly)
        {
            // The cast expects a SerialBusLocation; any other location type throws
            // InvalidCastException.
            SerialBusLocation location = (SerialBusLocation)assembly.LocationInformation;

            int slot = location.Slot;
            int subaddr = location.SubAddress;
            string headerString = assembly.IdentificationInformation.HeaderString;

            HwController ctrl = m_InstrumentServices.GetController(slot, subaddr);
            // Unlike FindAndReadAssemblyHeader, a missing controller here is an error thrown to
            // the caller.
            if (ctrl == null)
            {
                string msg = string.Format("UpdateAssembly no assembly found at location: {0}.{1}", slot, subaddr);
                PhysicsTrace.Trace(System.Diagnostics.TraceEventType.Error, msg);
                throw new Exception(msg);
            }

            ctrl.WriteAssemblyHeader(headerString);
        }

        //--------------------------------------------------------------------------
        public void GetHardwareAssemblies(System.Collections.ArrayList hardwareAssemblies)
        {
            // Only locations recorded by LoadAssemblyInfo are read, and any that give no assembly
            // are left out rather than failing the call.
            hardwareAssemblies.Clear();

            foreach (KeyValuePair<HwAssemblyKey, HwAssemblySupportInfo[]> kvp in m_HwAssemblies)
            {
                HardwareAssembly assembly = FindAndReadAssemblyHeader(kvp.Key.Slot, kvp.Key.Subaddr);
                if (assembly != null)
                {
                    hardwareAssemblies.Add(assembly);
                }
            }
        }

        //------------------------------------------------------------------------
        HardwareAssembly FindAndReadAssemblyHeader(int slot, int subAddr)
        {
            HwController ctrl = m_InstrumentServices.GetController(slot, subAddr);
            // Returns null instead of throwing so GetHardwareAssemblies can skip this location.
            if (ctrl == null)
            {
                string msg = string.Format("ReadAssemblyHeader no assembly found at location: {0}.{1}", slot, subAddr);
                PhysicsTrace.Trace(System.Diagnostics.TraceEventType.Error, msg);
                return null;
            }

            return ctrl.ReadAssemblyHeader(slot, subAddr);
        }

        //--------------------------------------------------------------------------
        private AssemblyLocation BuildLocation(int bus, int slot, int subAddress)
        {
            return new SerialBusLocation()
            {
                Slot = slot,
                SubAddress = subAddress,
                Bus = bus
            };
        }
      

        //------------------------------------------------------------------------
        TargetAssembly GetTargetAssembly(int slot, int subaddr, HwAssemblySupportInfo info)
        {
            TargetAssembly target = new TargetAssembly();
            // This "slot.subaddr" string is what ProgramFpga splits back into numbers, so "3.1"
            // gives slot 3 and subaddress 1.
            target.TargetSpecifier = string.Format("{0}.{1}", slot, subaddr);
            target.TargetDescription = info.DefaultAssemblyName;
            target.TargetHardwareIdRev = string.Format("{0}.{1}", info.HwID, info.HwRev);
            target.TargetRevision = "0.0.0.0";
            target.UpdateFormat = info.FileExt;
            target.TargetHw = info.DefaultAssemblyName;

            HwController ctrl = m_InstrumentServices.GetController(slot, subaddr);
            if (ctrl == null)
            {
                string msg = string.Format("GetTargetAssembly no assembly found at location: {0}.{1}", slot, subaddr);
                PhysicsTrace.Trace(System.Diagnostics.TraceEventType.Error, msg);
                throw new Exception(msg);
            }

            // The description picks which FPGA on the controller is read; an unknown description
            // on the RH slot throws.
            int subIndex = GetSubIndexForAssemblyUpdating(slot, subaddr, target.TargetDescription);
            target.TargetRevision = ctrl.GetFpgaVersion(subIndex);

            return target;
        }

        //--------------------------------------------------------------------------
        public void FindProgramableAssemblies(List<string> errList, System.Collections.ArrayList targets)
        {
            targets.Clear();

            foreach (KeyValuePair<HwAssemblyKey, HwAssemblySupportInfo[]> kvp in m_HwAssemblies)
            {
                foreach (HwAssemblySupportInfo info in kvp.Value)
                {
                    if (info.HasProgrammableFpga)
                    {
                        // A failure for one target is added to errList so the remaining targets
                        // are still collected.
                        try
                        {
                            TargetAssembly target = GetTargetAssembly(kvp.Key.Slot, kvp.Key.Subaddr, info);
                            if (target != null)
                            {
                                targets.Add(target);
                            }
                        }
                        catch (Exception e)
                        {
                            errList.Add(string.Format("Exception getting target assembly [{0}.{1}] info: {2}", kvp.Key.Slot, kvp.Key.Subaddr, e.ToString()));
                        }
                    }
                }
            }
        }

        //--------------------------------------------------------------------------
        public bool ProgramFpga(TargetAssembly target, string fileName)
        {
            // int.Parse throws unless the specifier is two integers joined by a dot.
            string[] arr = target.TargetSpecifier.Split(new char[] { '.' });
            int slot = int.Parse(arr[0].Trim());
            int subaddr = int.Parse(arr[1].Trim());

            HwController ctrl = m_InstrumentServices.GetController(slot, subaddr);
            // A missing controller gives false, but an unknown target description still throws
            // from GetSubIndexForAssemblyUpdating.
            if (ctrl == null)
            {
                string msg = string.Format("ProgramFpga no assembly found at location: {0}.{1}", slot, subaddr);
                PhysicsTrace.Trace(System.Diagnostics.TraceEventType.Critical, msg);
                return false;
            }

            int subIndex = GetSubIndexForAssemblyUpdating(slot, subaddr, target.TargetDescription);

            ctrl.UpdateFpga(fileName, subIndex);

            return true;
        }

        //------------------------------------------------------------------------
        int GetSubIndexForAssemblyUpdating(int slot, int subaddr, string targetDescription)
        {
            int subIndex;
            // On the RH slot the description picks the sub-FPGA: ASM_NAME_RH gives 0,
            // ASM_NAME_RH_FW gives 1 and anything else throws; every other slot uses 0.
            if (slot == HwSystemConfig.SLOT_RH)
            {
                if (targetDescription == HwSystemConfig.ASM_NAME_RH)
                {
                    subIndex = 0; // HeadCtrl
                }
                else if (targetDescription == HwSystemConfig.ASM_NAME_RH_FW)
                {
                    subIndex = 1; // FirmwareCtrl
                }
                else
                {
                    string msg = string.Format("ProgramFpga location: {0}.{1}, has unknown Target: {2}", slot, subaddr, targetDescription);
                    PhysicsTrace.Trace(System.Diagnostics.TraceEventType.Critical, msg);
                    throw new Exception(msg);
                }
            }
            else
            {
                subIndex = 0;
            }
            return subIndex;
        }

    }
}
