/*
 * Hosts the E7760X instrument platform. It builds the InstrumentServices hardware stack at
 * start-up and late-initialises the remote-head controllers. It then forwards latch,
 * calibration-file, FPGA programming, test-point, temperature and remote-head compensation
 * requests to those services. BuildHardwarePlatform must run first, because BuildSystem is the
 * only place m_InstrumentServices is assigned and most other members dereference it. The build
 * runs in ordered stages: IO manager, early storage and compensation flags, remote heads, late
 * storage, compensator, then the test-point list. Each stage's failure goes into the error list
 * and stops the build. Calibration access is served by this class itself.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Linq;
using System.Reflection;
using System.Xml.Serialization;

using Agilent.Physics.Logging;
using Agilent.SAPhysics.VersionInformation;
using Agilent.SAPhysics.AssemblyUpdate;
using Agilent.PhysicsServices;
using Agilent.RetailServices;
using Agilent.SAPhysics;

using Keysight.ObtPhysics.NG.E7760x;
using Keysight.ObtPhysics.NG.E7760x.Alignments;
using Keysight.ObtPhysics.NG.E7760x.Compensation;
using Keysight.ObtPhysics.NG.E7760x.DataAccess;
using Keysight.ObtPhysics.NG.Core;
using Keysight.ObtPhysics.NG.Core.DspLib;
using Keysight.ObtPhysics.NG.Core.Services;
using Keysight.ObtPhysics.NG.Core.IO;
using Keysight.ObtPhysics.NG.Core.IO.LatchAddress;
using Keysight.ObtPhysics.NG.Core.Util;
using Keysight.ObtPhysics;

namespace Keysight.ObtPhysics
{
    #region PlatformE7760X
    [Obfuscation(Exclude = true, ApplyToMembers = true)]
    public class PlatformE7760X : DynamicPlatform, IPimDiagCalDataAccess
    {
        #region Platform

        /// <summary>
        /// Assigned only in BuildSystem and null before it; PlatformFinalShutdown and SetTraceLevel
        /// guard against null, and GetLatch and GetAllLatchNames catch the resulting exception.
        /// </summary>
        private InstrumentServices m_InstrumentServices;

        /// <summary>
        /// Build the hardware simulation
        /// </summary>
        public override bool BuildHardwarePlatform(string path, List<string> errors, SourceLevels debugLevelSource, string[] options, string modelName="")
        {
            // An empty model name is replaced with a default model and logged as critical, so the
            // build still proceeds instead of failing.
            if (modelName == "")
            {
                modelName = "E7760A";
                PhysicsTrace.Trace(TraceEventType.Critical, "Error! BuildHardwarePlatform missing model");
            }
            return BuildSystem(errors, debugLevelSource, options, modelName);
        }

        /// <summary>
        /// Build the hardware modules
        /// Called only once at application instanciation
        /// </summary>
        private bool BuildSystem(List<string> errList, SourceLevels debugLevelSource, string[] options, string modelName)
        {
            try
            {
                // Each call creates a fresh InstrumentServices, replacing any earlier instance
                // held by this platform.
                m_InstrumentServices = new InstrumentServices();

                //Set the trace level from here, since we aren't holding the BBH IO or controller
                m_InstrumentServices.IOManager.SetTraceLevel(debugLevelSource);

                ConfigDir.StandaloneApp = false;
                ConfigDir.AlignmentFallbackToCDrive = true;
                ConfigDir.StartupVerifyBaseFolders(errList);

                // Hardware assignments are loaded before the model and options are applied, and
                // both precede IOManager.Build, which receives this same configuration.
                m_InstrumentServices.HwSystemConfig.HwStartupConfig.LoadInitialHwAssignments(errList);
                m_InstrumentServices.HwSystemConfig.HwStartupConfig.SetModelAndOptions(modelName, options);
                m_InstrumentServices.HwSystemConfig.LoadFPGAVersionInfo();

                // The processor name and assembly version are queried and formatted only when the
                // trace level includes Information.
                if (PhysicsTrace.TraceLevel.HasFlag((SourceLevels)TraceEventType.Information))
                {
                    PhysicsTrace.Trace(TraceEventType.Information, string.Format("Starting {0} on: {1}.", modelName, SystemInfo.GetProcessorName()));
                    PhysicsTrace.Trace(TraceEventType.Information, "OBTPhysics Version: " + AssemblyVersionInfo.GetFileVersion(Assembly.GetExecutingAssembly(),"X.X.X.X"));
                }

                // A failure anywhere in this first stage returns false at once with the message in
                // errList; none of the later stages run.
                m_InstrumentServices.IOManager.Build(errList, m_InstrumentServices.HwSystemConfig);
            }
            catch (Exception ex)
            {
                PhysicsTrace.TraceException("BuildSystem.IOManager", ex);
                errList.Add("BuildSystem.IOManager Failed: " + ex.Message);
                return false;	//Nothing else to do unless it is built
            }

            try
            {
                m_InstrumentServices.StorageController.BuildEarly(errList, m_InstrumentServices.HwSystemConfig);
                // Compensation flags are created from the IO manager and hardware configuration
                // set up by the previous stage.
                CompensationFlags.CreateFlags(m_InstrumentServices.IOManager, m_InstrumentServices.HwSystemConfig);

            }
            catch (Exception ex)
            {
                PhysicsTrace.TraceException("BuildSystem.Primary", ex);
                errList.Add("BuildSystem.Primary Failed: " + ex.Message);
                return false;	//Nothing else to do if these work
            }

            //Build RemoteHeads
            try
            {
                HwAvailableVersion availableVersions = m_InstrumentServices.HwSystemConfig.HwAvailableVersion;

                // A session is opened here only when IO simulation is on and FindAndOpen succeeds;
                // otherwise this block registers no session.
                bool isIOSimulation = m_InstrumentServices.HwSystemConfig.HwStartupConfig.IsIOSimulation;
                {
                    RHSession rhSession;
                    if (isIOSimulation && RHSession.FindAndOpen(errList, isIOSimulation, out rhSession))
                    {
                        uint[] ver = new uint[5];
                        int status = rhSession.GetStatus(ver, true);
                        if (status == 0)
                        {
                            // The fifth status word packs the hardware revision, upper 16 bits
                            // major and lower 16 bits minor, so 0x00020003 gives 2.3; it is
                            // recorded for head 0 only.
                            uint hw_major = ver[4] >> 16;
                            uint hw_minor = ver[4] & 0xFFFF;
                            PhysicsTrace.Trace(TraceEventType.Information, string.Format("RRH present - HW:{0}.{1}, FPGA:{2:x8}, FW:{3:x8}, Protocol:{4}",
                                hw_major,hw_minor, ver[0],ver[1],rhSession.protoVersion));
                            availableVersions.RfHead(0).Set((int)hw_major, (int)hw_minor);
                        }
                        else
                        {
                            // A non-zero status is reported as critical and added to errList, but
                            // the session is still registered below and the build continues.
                            string errTxt = string.Format("RRH not connected status error: {0}", status);
                            PhysicsTrace.Trace(TraceEventType.Critical, errTxt);
                            errList.Add(errTxt);
                        }
                        InstrumentServices.RegisterRhSessions(new RHSession[] { rhSession });
                    }
                }

                //Create/register RemoteHeads
                List<MultiDeviceParserInfo> rhAccess = new List<MultiDeviceParserInfo>();
                // Each head index below MAX_RH that HwAvailableVersion marks available gets one
                // parser entry; unavailable indices are skipped, so the list may be empty.
                for (int h = 0; h < HwSystemConfig.MAX_RH; ++h)
                {
                    if (m_InstrumentServices.HwSystemConfig.HwAvailableVersion.HeadAvailable(h))
                    {
                        MultiDeviceParserInfo adapter;
                        adapter.id = h;
                        // Every head uses the same base offset with no per-head increment; heads
                        // are told apart by their own ioSession and id.
                        adapter.offset = 0x8090000;
                        adapter.offsetIncrement = false;
                        adapter.ioSession = m_InstrumentServices.RemoteHeadSession((uint)h);
                        adapter.latchLockGroup = m_InstrumentServices.IOManager.GetLockGroupForRemoteHead();
                        rhAccess.Add(adapter);
                    }
                }
                // Latches are built from the parser list before the controllers, which are built
                // from the same hardware configuration.
                m_InstrumentServices.IOManager.BuildRemoteHeadLatches(errList, rhAccess);
                m_InstrumentServices.BuildRhControllers(errList, m_InstrumentServices.HwSystemConfig);
            }
            catch (Exception ex)
            {
                PhysicsTrace.TraceException("BuildSystem.RemoteHeads", ex);
                errList.Add("BuildSystem.RemoteHeads Failed: " + ex.Message);
                return false;	//Nothing else to do if these work
            }

            try
            {
                // The late storage build runs only after the remote-head latches and controllers
                // exist.
                m_InstrumentServices.StorageController.BuildLate(errList, m_InstrumentServices.HwSystemConfig);
            }
            catch (Exception ex)
            {
                PhysicsTrace.TraceException("BuildSystem.HLControl", ex);
                errList.Add("BuildSystem.HLControl Failed: " + ex.Message);
                return false;	//Nothing else to do if these work
            }

            //Afterwards because it uses variable features
            try
            {
                // A failure here returns false before the analog test-point list is built.
                m_InstrumentServices.BuildRhCompensator(errList);
            }
            catch (Exception ex)
            {
                PhysicsTrace.TraceException("BuildSystem.Compensators", ex);
                errList.Add("BuildSystem.Compensators Failed: " + ex.Message);
                return false;	//Nothing else to do if these work
            }

            // Runs outside any try block, so an exception raised here propagates to the caller
            // instead of being added to errList.
            BuildAnalogDebugTestPointList();

            // True is reached only when every stage above completed without an exception.
            return true;
        }

        public override void LateInit(List<string> errors)
        {
            // Child controllers are late-initialised before the base class's own LateInit runs.
            LateInitChildComponents(errors);
            base.LateInit(errors);
        }

        public override void CheckForSpecificErrors(out bool fpgaVersionMismatch)
        {
            // The out flag is the negation of the storage controller's programmable-assembly
            // version check, so a failed check reports a mismatch.
            fpgaVersionMismatch = !m_InstrumentServices.StorageController.CheckVersionsProgramableAssemblies();
        }

        private void LateInitChildComponents(List<string> errors)
        {
            for (int i = 0; i < HwSystemConfig.MAX_RH; i++)
            {
                // GetController may return null for a head with no controller; such heads are
                // skipped.
                HwController currentController = m_InstrumentServices.GetController(HwSystemConfig.SLOT_RH, i);
                if (currentController != null)
                {
                    // Each controller runs in its own try inside DoLateInit, so one failure is
                    // logged and recorded while the remaining heads still initialise.
                    DoLateInit(errors, currentController, "RhController." + i.ToString());
                }
            }

            try
            {
                // Calibration diagnostics are gathered only when Warning tracing is enabled;
                // exceptions are logged as critical but, unlike controller failures, not added to
                // errors.
                if (PhysicsTrace.TraceLevel.HasFlag((SourceLevels)TraceEventType.Warning))
                {
                    bool needsAlignments = m_InstrumentServices.CalDataManager.DiagnosticInfoAlignmentsRequired();
                    bool needsOf = m_InstrumentServices.CalDataManager.DiagnosticInfoFactoryCalRequired();
                    if (needsAlignments)
                        PhysicsTrace.Trace(TraceEventType.Warning, ">> ALIGNMENTS POTENTIALLY REQUIRED << - Some alignment data loaded from defaults - ");
                    if (needsOf)
                        PhysicsTrace.Trace(TraceEventType.Warning, ">>>>>>> OF CAL REQUIRED <<<<<<<<<<<<< - Some Factory cal data loaded from defaults - ");
                }
            }
            catch (System.Exception e)
            {
                PhysicsTrace.Trace(TraceEventType.Critical, "Exception gathering cal data diag info: " + e.Message);
            }

            // Failures while reporting limited hardware support are also logged only and leave the
            // errors list untouched.
            try
            {
                //Our first foray into reporting limited functionality, due to lack of HW/FW/Licensing
                m_InstrumentServices.HwSystemConfig.ReportLimitedHardwareSupport(errors);
            }
            catch (System.Exception e)
            {
                PhysicsTrace.Trace(TraceEventType.Critical, "Exception gathering hw support info: " + e.Message);
            }
        }

        private void DoLateInit(List<string> errors, HwController ctrl, string name)
        {
            try
            {
                if (ctrl != null)
                {
                    ctrl.LateInit(errors);
                }
            }
            catch (System.Exception ex)
            {
                string msg = name + ".LateInit errors: " + ex.Message;
                PhysicsTrace.Trace(TraceEventType.Critical, msg);
                errors.Add(msg);
            }
        }

        public override void PlatformFinalShutdown()
        {
            try
            {
                // Skipped when BuildSystem never ran; any exception during shutdown is traced and
                // not rethrown.
                if (m_InstrumentServices != null)
                    m_InstrumentServices.ShutDown();
            }
            catch (Exception ex)
            {
                PhysicsTrace.TraceException("PlatformFinalShutdown", ex);
            }
        }

        #endregion Platform

        #region Accessors

        /// <summary>
        /// Debugger to access the resources
        /// </summary>
        public InstrumentServices InstrumentServices { get { return m_InstrumentServices; } }

        /// <summary>
        /// Get a PIM object
        /// </summary>
        public override PimObject GetPim(HwDeploymentType type)
        {
            // This platform exposes no PIM objects: GetPim returns null for every type and
            // GetAllPims a new empty list.
            return null;
        }

        /// <summary>
        /// Get all PIM objects
        /// </summary>
        public override IEnumerable<PimObject> GetAllPims()
        {
            return new List<PimObject>();
        }

        /// <summary>
        /// Support the latch access
        /// </summary>
        public override IPimLatchAccess GetLatch(string latchName)
        {
            IPimLatchAccess latch = null;

            try
            {
                // Any exception from the lookup is traced and the method returns null instead of
                // throwing.
                latch = m_InstrumentServices.IOManager.GetLatch(latchName);
            }
            catch (Exception ex)
            {
                PhysicsTrace.TraceException("GetLatch", ex);
            }

            return latch;
        }

        /// <summary>
        /// Return a complete list of latch names that this system currently supports.
        /// </summary>
        public override List<string> GetAllLatchNames()
        {
            List<string> latchNames = new List<string>();

            try
            {
                // If the query throws, the empty list created above is returned.
                latchNames = m_InstrumentServices.IOManager.GetSupportedLatchNames();
            }
            catch (Exception ex)
            {
                PhysicsTrace.TraceException("GetAllLatchNames", ex);
            }

            return latchNames;
        }

        /// <summary>
        /// Primary interface to the cal/diagnostic data
        /// </summary>
        public override IPimDiagCalDataAccess GetCalDataAccess(int calFileNumber)
        {
            //Only a single interface is supported for access to this data for a model such as this.
            return this;
        }

        public override void ResetAllCalData(CalFileResetType level)
        {
            // ReloadFilesOnly only reloads files; each update level calls ResetAllCalFiles with
            // its own pattern of the three flags, and any other value throws ArgumentException.
            switch (level)
            {
                case CalFileResetType.ReloadFilesOnly:
                    m_InstrumentServices.CalDataManager.ReloadAllCalData();
                    break;
                case CalFileResetType.UpdateAlignmentCalData:
                    m_InstrumentServices.CalDataManager.ResetAllCalFiles(true, true, false);
                    break;
                case CalFileResetType.UpdateAllCalData:
                    m_InstrumentServices.CalDataManager.ResetAllCalFiles(true, true, true);
                    break;
                case CalFileResetType.UpdateOutputCalData:
                    m_InstrumentServices.CalDataManager.ResetAllCalFiles(true, false, true);
                    break;
                case CalFileResetType.UpdateFactoryCalData:
                    m_InstrumentServices.CalDataManager.ResetAllCalFiles(false, true, true);
                    break;
                default:
                    throw new ArgumentException("Unknown reset mode", "level");
            }
        }

        public void ClearCalFile(int fileN)
        {
            m_InstrumentServices.CalDataManager.ClearCalFile(fileN);
        }

        public void LoadDefaultCalData(int fileN, bool purge)
        {
            m_InstrumentServices.CalDataManager.LoadDefaultData(fileN, purge);
        }

        public void LoadImportCalData(int fileN)
        {
            m_InstrumentServices.CalDataManager.ImportData(fileN);
        }

        public void WriteCalFile(int fileN)
        {
            // Negative numbers select bulk operations. -1 stores every file. -2 to -4 write a zip
            // backup with different flag sets, named with a minute-resolution local timestamp
            // (yyyyMMddHHmm). Any other number, including other negatives, goes to WriteCalFile.
            switch (fileN)
            {
                case -1: //Specific code for ALL cal files
                    m_InstrumentServices.CalDataManager.StoreAllCalFiles();
                    break;
                case -2: //Specific code for all Alignment cal files (includes out/err buffers)
                    // Two backups of the same kind started within the same minute get the same
                    // file name.
                    string alignPath = "BackupAlign_" + System.DateTime.Now.ToString("yyyyMMddHHmm") + ".zip";
                    m_InstrumentServices.CalDataManager.BackupAllCalFiles(alignPath, true, false, false);
                    break;
                case -3: //Specific code for all OF cal files
                    string ofPath = "BackupFactory_" + System.DateTime.Now.ToString("yyyyMMddHHmm") + ".zip";
                    m_InstrumentServices.CalDataManager.BackupAllCalFiles(ofPath, false, true, true);
                    break;
                case -4: //Specific code for all cal files
                    string allPath = "Backup_" + System.DateTime.Now.ToString("yyyyMMddHHmm") + ".zip";
                    m_InstrumentServices.CalDataManager.BackupAllCalFiles(allPath, true, true, true);
                    break;
                default:
                    m_InstrumentServices.CalDataManager.WriteCalFile(fileN);
                    break;
            }
        }

        public void ReadCalFile(int fileN)
        {
            m_InstrumentServices.CalDataManager.ReadCalFile(fileN);
        }

        /// <summary>
        /// This and the following value accessors forward unchanged to CalDataManager and return
        /// its boolean result.
        /// </summary>
        public bool SetCalFileValue(int fileN, int index, double value)
        {
            return m_InstrumentServices.CalDataManager.SetCalFileValue(fileN, index, value);
        }

        public bool SetCalFileRangeValue(int fileN, int startindex, int endindex, double[] value)
        {
            return m_InstrumentServices.CalDataManager.SetCalFileRangeValue(fileN, startindex, endindex, value);
        }

        public bool GetCalFileValue(int fileN, int index, out double value)
        {
            return m_InstrumentServices.CalDataManager.GetCalFileValue(fileN, index, out value);
        }

        public bool GetCalFileRangeValue(int fileN, int startindex, int endindex, out double[] value)
        {
            return m_InstrumentServices.CalDataManager.GetCalFileRangeValue(fileN, startindex, endindex, out value);
        }


        #endregion Accessors

        #region Pim: Programmable

        /// <summary>
        /// Get a snapshot of current hardware information
        /// </summary>
        /// <param name="hardwareAssemblies">[out] An ArrayList of the current the assembly information ArrayList</param>
        public override void GetHardwareAssemblies(ArrayList hardwareAssemblies)
        {
            m_InstrumentServices.StorageController.GetHardwareAssemblies(hardwareAssemblies);
        }

        /// <summary>
        /// Fix up any headers in the assembly. This is supposed to be a temporary patch for the new headers.
        /// </summary>
        /// <param name="assembly">[in] A single assembly/DUT entry.</param>
        public override void UpdateAssemblyHeader(HardwareAssembly assembly)
        {
            m_InstrumentServices.StorageController.UpdateAssembly(assembly);
        }

        /// <summary>
        /// Find all assemblies that can be programmed.
        /// </summary>
        /// <param name="errList">A list of error messages</param>
        /// <param name="potentialTargets">A list of assemblies that the UI should present as ones to program.</param>
        public override void FindProgramableAssemblies(List<string> errList, ArrayList potentialTargets)
        {
            m_InstrumentServices.StorageController.FindProgramableAssemblies(errList, potentialTargets);
        }

        /// <summary>
        /// Program the assembly indicated in target with the hex records from the given file name.
        /// </summary>
        /// <param name="target">The specific DUT to be updated.</param>
        /// <param name="fileName">The file to program into the specific DUT.</param>
        /// <returns>true for success; false on error</returns>
        public override bool ProgramFpga(TargetAssembly target, string fileName)
        {
            // The storage controller's result is returned directly as this method's success flag.
            return m_InstrumentServices.StorageController.ProgramFpga(target, fileName);
        }
        #endregion Pim: Programmable

        #region Pim: Diagnostics

        /// <summary>
        /// Query all the available test points
        /// </summary>
        public override string[] FindAllTestPoints()
        {
            // Names come from the map filled by BuildAnalogDebugTestPointList at the end of
            // BuildSystem.
            return m_InstrumentServices.AnalogDebugTestPoints.Keys.ToArray();
        }

        /// <summary>
        /// Get the value of a specific test point
        /// </summary>
        public override bool MeasureTestPoint(string name, out double value)
        {
            IAnalogDebug access;
            // TryGetValue leaves access null for an unknown name, which is reported as false with
            // a value of 0.
            InstrumentServices.AnalogDebugTestPoints.TryGetValue(name, out access);
            if (access == null)
            {
                value = 0;
                return false;
            }

            // The controller that registered the name performs the measurement.
            value = access.MeasureTestPoint(name);
            return true;
        }
        #endregion

        #region Self-Test

        /// <summary>
        /// Performs a self-test at the indicated level, returning an HTML complient report with results
        /// </summary>
        /// <param name="level">The intensity of the test. 0-quick; 5-full. Unknown meanings are currently considered 0</param>
        /// <param name="reportName">The output file name in which the report will be saved</param>
        /// <returns>True on success; false on failure</returns>
        public override bool RunSelfTests(int level, string reportName)
        {
            //Currently nothing available here
            return true;
        }

        #endregion Self-Test

        public override void UpdateThermometersAndTemperatures(out string[] thermometerList, out double[] tempSensorShadowValueList)
        {
            m_InstrumentServices.ShadowTemperatures.UpdateThermometersAndTemperatures(out thermometerList, out tempSensorShadowValueList);
        }

        public override void SetTraceLevel(SourceLevels debugLevelSource)
        {
            // The null-conditional makes this a no-op before BuildSystem has created the services.
            this.InstrumentServices?.IOManager.SetTraceLevel(debugLevelSource);
        }

        private void BuildAnalogDebugTestPointList()
        {
            // Cleared first so a rebuild starts from an empty map.
            m_InstrumentServices.AnalogDebugTestPoints.Clear();

            // Only controllers that exist and implement IAnalogDebug contribute; each point name
            // maps to the controller that reported it.
            foreach (HwAssemblyKey key in m_InstrumentServices.HwSystemConfig.GetSupportControllerIterationList())
            {
                HwController hwController = m_InstrumentServices.GetController(key.Slot, key.Subaddr);

                if (hwController != null)
                {
                    IAnalogDebug analogDebug = hwController as IAnalogDebug;

                    if (analogDebug != null)
                    {
                        foreach (string point in analogDebug.GetAllTestPoints())
                        {
                            // An Add that throws is traced and skipped, so the remaining points of
                            // this and later controllers still register.
                            try
                            {
                                m_InstrumentServices.AnalogDebugTestPoints.Add(point, analogDebug);
                            }
                            catch (Exception ex)
                            {
                                PhysicsTrace.TraceException("BuildAnalogDebugTestPointList", ex);
                            }
                        }
                    }
                }
            }
        }

        public void UpdateRhGain(RhDcCompensatorConfig config, double inputPower, RhDcCompensatorResult setup, bool tempCompOn)
        {
            // Both gain and output-power updates forward straight to the remote-head compensator.
            m_InstrumentServices.RhCompensator.UpdateRhGain(config, inputPower, setup, tempCompOn);
        }

        public void UpdateRhOutputPower(RhUcCompensatorConfig config, RhUcCompensatorResult setup, bool tempCompOn)
        {
            m_InstrumentServices.RhCompensator.UpdateRhOutputPower(config, setup, tempCompOn);
        }

        public double GetDetectorPowerRef(RhCompensatorConfig config, IRhCompensatorResult result)
        {
            // Get Rf Reference, VSA in the case of HW
            IRhRfResponseCalData rfRespData = m_InstrumentServices.RhCompensator.RhRfResponseCalData[config.headIndex];
            // The frequency is converted to an IF-cable-alignment offset, and the concrete
            // cal-data type then chooses the query. RhRfResponseCalDataDouble uses the generic
            // target query with that offset. RhRfResponseCalData_M1740A_1 ignores the offset and
            // reads the UC detector target for an RhUcCompensatorConfig, otherwise the DC one.
            double freqOffset = rfRespData.QueryFrequencyIndex_IFCableAlign(config.Frequency);
            if (rfRespData is RhRfResponseCalDataDouble)
            {
                return rfRespData.QueryTargetIfDrive(config, result, freqOffset);
            }
            else if (rfRespData is RhRfResponseCalData_M1740A_1)
            {
                if (config is RhUcCompensatorConfig)
                {
                    return ((RhRfResponseCalData_M1740A_1)rfRespData).QueryUCDetectorTargetIfDrive(AlignConstants.HeadChannels.Channel1);
                }
                else
                {
                    return ((RhRfResponseCalData_M1740A_1)rfRespData).QueryDCDetectorTargetIfDrive();
                }
            }
            else
            {
                // Any other cal-data type throws ArgumentException naming that type.
                throw new ArgumentException("The calibration response " + rfRespData.GetType().Name + " is not supported.");
            }
        }

        public double GetDetectorTargetLevel(int headIndex, double frequency, bool isUplink)
        {
            // Get Rf Reference, VSA in the case of HW
            IRhRfResponseCalData rfRespData = m_InstrumentServices.RhCompensator.RhRfResponseCalData[headIndex];
            double freqOffset = rfRespData.QueryFrequencyIndex_IFCableAlign(frequency);
            // For RhRfResponseCalDataDouble the UC reference is returned whatever isUplink says;
            // the offset is truncated to int, so 12.7 indexes 12.
            if (rfRespData is RhRfResponseCalDataDouble)
            {
                return rfRespData.QueryUCReference((int)freqOffset);
            }
            else if (rfRespData is RhRfResponseCalData_M1740A_1)
            {
                // For RhRfResponseCalData_M1740A_1, isUplink true selects the DC reference and
                // false the UC reference.
                if (isUplink)
                {
                    return rfRespData.QueryDCReference((int)freqOffset);
                }
                else
                {
                    return rfRespData.QueryUCReference((int)freqOffset);
                }
            }
            else
            {
                throw new ArgumentException("The calibration response " + rfRespData.GetType().Name + " is not supported.");
            }
        }

        public double GetInternalLoopbackPathGain(int headIndex, double frequency)
        {
            // Get Rf Reference, VSA in the case of HW
            IRhRfResponseCalData rfRespData = m_InstrumentServices.RhCompensator.RhRfResponseCalData[headIndex];
            // RhRfResponseCalDataDouble returns the DC reference at the truncated offset, while
            // RhRfResponseCalData_M1740A_1 yields NaN, which callers receive as a value.
            double freqOffset = rfRespData.QueryFrequencyIndex_IFCableAlign(frequency);
            if (rfRespData is RhRfResponseCalDataDouble)
            {
                return rfRespData.QueryDCReference((int)freqOffset);
            }
            else if (rfRespData is RhRfResponseCalData_M1740A_1)
            {
                return double.NaN;
            }
            else
            {
                throw new ArgumentException("The calibration response " + rfRespData.GetType().Name + " is not supported.");
            }
        }

        public double[] GetDefaultAttForCableAlign(int headIndex, int channel, double frequency, RhIfTarget ifTarget)
        {
            // Get Rf Reference, VSA in the case of HW
            double[] retVal = new double[6]; // 3 UC ATTs and 3 DC ATTS
            IRhRfResponseCalData rf = m_InstrumentServices.RhCompensator.RhRfResponseCalData[headIndex];
            if (rf is RhRfResponseCalData_M1740A_1 tmpRf)
            {
                retVal[0] = 25;
                retVal[3] = 10;
                // Each band excludes its upper edge: 31e9 gives 4 in slots 1 and 4, 35e9 gives 2,
                // and exactly 40e9 falls through to 0.
                if (frequency < 30E9)
                {
                    retVal[1] = 6;
                    retVal[4] = 6;
                }
                else if (frequency < 32E9)
                {
                    retVal[1] = 4;
                    retVal[4] = 4;
                }
                else if (frequency < 40E9)
                {
                    retVal[1] = 2;
                    retVal[4] = 2;
                }
                else // > 40 GHz
                {
                    retVal[1] = 0;
                    retVal[4] = 0;
                }
                retVal[2] = tmpRf.QueryUCDacSetting_AttMod(retVal[1], channel);
                retVal[5] = tmpRf.QueryDCDacSetting_AttDemod(retVal[4], channel);
                return retVal;
            }
            else
            {
                // Only RhRfResponseCalData_M1740A_1 data supports defaults; every other type
                // throws.
                throw new ArgumentException("Default attenuator values are not supported for " + rf.GetType().Name + ".");
            }
        }

        public Complex QueryFlatness(int headIndex, IRhCompensatorResult compResult, int freqOffset)
        {
            // Check for UC, else DC
            if (compResult is RhUcCompensatorResult)
            {
                return m_InstrumentServices.RhCompensator.QueryFlatness(headIndex, compResult as RhUcCompensatorResult, freqOffset);
            }
            else
            {
                return m_InstrumentServices.RhCompensator.QueryFlatness(headIndex, compResult as RhDcCompensatorResult, freqOffset);
            }
        }

        public void UpdateRhTriggerDacThreshold(int headIndex, uint triggerValue)
        {
            IRhRfResponseCalData rfRespData = m_InstrumentServices.RhCompensator.RhRfResponseCalData[headIndex];
            // Only the ASK threshold changes: the two FSK thresholds are read back and passed
            // unchanged, and nothing is written when the ASK value already matches.
            if (rfRespData.QueryTriggerDac(RhTrigDacType.TrigDacAsk) != triggerValue)
            {
                //Update trigger dac ask
                rfRespData.UpdateTriggerDac(true, false, triggerValue, rfRespData.QueryTriggerDac(RhTrigDacType.TrigDacFsk1), rfRespData.QueryTriggerDac(RhTrigDacType.TrigDacFsk2));
            }

        }

        public uint QueryRhTriggerDacThreshold(int headIndex)
        {
            IRhRfResponseCalData rfRespData = m_InstrumentServices.RhCompensator.RhRfResponseCalData[headIndex];
            // Reads back the ASK threshold that UpdateRhTriggerDacThreshold maintains for the same
            // head.
            return rfRespData.QueryTriggerDac(RhTrigDacType.TrigDacAsk);
        }

        public void GetFrequencyRange(int headIndex, out double minFreq, out double maxFreq)
        {
            IRhRfResponseCalData rfRespData = m_InstrumentServices.RhCompensator.RhRfResponseCalData[headIndex];

            // Find the maximum range for all channels
            minFreq = double.MaxValue;
            // Starting from opposite extremes lets the first channel set both bounds; two channels
            // spanning 10–20 GHz and 15–30 GHz give 10 to 30 GHz, and zero channels leave
            // double.MaxValue and double.MinValue.
            maxFreq = double.MinValue;

            for (int chan = 0; chan < rfRespData.SourceChannels; chan++)
            {
                AlignConstants.HeadChannelFreqDef cfg = null;
                // Only the UC channel definitions are consulted for the range.
                rfRespData.QueryChannelDefinition((AlignConstants.HeadChannels)chan, AlignConstants.HeadConverterType.UC, out cfg);
                if (cfg.RfMinFrequency < minFreq)
                {
                    minFreq = cfg.RfMinFrequency;
                }
                if (cfg.RfMaxFrequency > maxFreq)
                {
                    maxFreq = cfg.RfMaxFrequency;
                }
            }
        }
    }
    #endregion

    /// <summary>
    /// Holds one test point's name, lower and upper limits and description; the constructor sets
    /// both strings to empty so they start non-null, while the limits start at 0.
    /// </summary>
    public class TestpointLimitCheck
    {
        public TestpointLimitCheck()
        {
            this.TestPointName = "";
            this.Description = ""; 
        }

        public String TestPointName { get; set; }
        public double MinValue { get; set; }
        public double MaxValue { get; set; }
        public String Description { get; set; }
    }
    
}
