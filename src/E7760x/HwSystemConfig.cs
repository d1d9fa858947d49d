/*
 * Holds system-wide constants, the FPGA version table, the startup configuration and the
 * discovered hardware versions, and supplies the abstract base for per-assembly controllers.
 * HwSystemConfig maps hardware IDs to assembly names and lists the controller keys in creation
 * order. It also picks a calibration configuration and support warnings from the detected board
 * IDs and revisions. HwController gives derived controllers latch lookup through an IOManager,
 * FPGA version checks that append to an error list and clear AllFpgaVersionsOk, and assembly
 * header reading with a placeholder for empty headers.
 */
using LatchAddress = Keysight.ObtPhysics.NG.Core.IO.LatchAddress;
using System;
using System.Collections.Generic;
using Keysight.ObtPhysics.NG.Core.Fpga;
using Keysight.ObtPhysics.NG.Core.IO;
using Agilent.Physics.Logging;
using Agilent.SAPhysics.VersionInformation;
using System.Text;

namespace Keysight.ObtPhysics.NG.E7760x
{
    /// <summary>
    /// Its only instance state is the three properties at the end, created with the object.
    /// </summary>
    public class HwSystemConfig
    {
        public HwSystemConfig() {}

        // Note The order of the slots in this data structure is arbitrary as read from the front panel.
        // Note: Any changes to this must be reflected in the Action caller AssemblyController::DebugReportExtended

        public const int SLOT_MAIN = 0;
        public const int SLOT_MODEM = 1;
        public const int SLOT_HEAD_IF = 2;
        public const int SLOT_LO = 3;
        public const int SLOT_RH = 4;
        public const int SLOT_REF_AO = 5;

        //
        // Support options before an actual controller is up
        //
        static public int MAX_RH = 8;
        /// <summary>
        /// Must stay a constant because HwStartupConfig uses it as the size of an array with an
        /// initializer list. MAX_RH above is a static field read whenever an array is built, so
        /// arrays created before it changes keep the old length.
        /// </summary>
        public const int MAX_LO = 4;

        /// <summary>
        /// Loads the embedded version table into FpgaVersions, then lets the table replace the
        /// static head assembly names. A null or empty lookup result keeps the current name.
        /// Because the names are static, GetAssemblyName and every instance see the replacement
        /// afterwards.
        /// </summary>
        public void LoadFPGAVersionInfo()
        {
            using (System.IO.Stream stream = typeof(HwSystemConfig).Assembly.GetManifestResourceStream("Keysight.ObtPhysics.NG.DeviceVersions.xml"))
            {
                FpgaVersions.LoadFpgaIndexData(stream);
            }

            string overrideString = FpgaVersions.GetAssemblyName(HWID_RH, 0, ASM_NAME_RH);
            if (!string.IsNullOrEmpty(overrideString))
            {
                ASM_NAME_RH = overrideString;
            }

            overrideString = FpgaVersions.GetAssemblyName(HWID_RH, 0, ASM_NAME_RH_FW);
            if (!string.IsNullOrEmpty(overrideString))
            {
                ASM_NAME_RH_FW = overrideString;
            }
        }

        //
        // Support function for Create
        //
        public List<HwAssemblyKey> GetSupportControllerIterationList()
        {
            // Keys are added in a fixed order: main, modem, head IF, LOs 0 to 3, heads 0 to MAX_RH
            // - 1, then the reference. With MAX_RH at 8 the list has 16 entries.
            List<HwAssemblyKey> list = new List<HwAssemblyKey>();
            list.Add(new HwAssemblyKey(HwSystemConfig.SLOT_MAIN, 0));
            list.Add(new HwAssemblyKey(HwSystemConfig.SLOT_MODEM, 0));
            list.Add(new HwAssemblyKey(HwSystemConfig.SLOT_HEAD_IF, 0));
            for (int i = 0; i < HwSystemConfig.MAX_LO; ++i)
            {
                list.Add(new HwAssemblyKey(HwSystemConfig.SLOT_LO, i));
            }
            for (int i = 0; i < HwSystemConfig.MAX_RH; ++i)
            {
                list.Add(new HwAssemblyKey(HwSystemConfig.SLOT_RH, i));
            }
            list.Add(new HwAssemblyKey(HwSystemConfig.SLOT_REF_AO, 0));

            return list;
        }

        //
        // Test commands for start up configurations
        //
        [System.Reflection.Obfuscation(Exclude = true)]
        public enum InstrumentModel { E7760A=0, E7760B = 1, TESTHARNESS_LO, TESTHARNESS_REF, TESTHARNESS_MODDEMOD2, TESTHARNESS_HEADIF2 };

        //
        // Assembly Names string publicly accessed during start up by all assemblies including ones that do not have a controller
        //
        public const int HWID_CPU_CONTROLLER = 174;
        public const int HWID_MAIN = 183;
        public const int HWID_MODEM = 184;
        public const int HWID_MODEM2 = 216;
        public const int HWID_HEAD_IF = 185;
        public const int HWID_HEAD_IF2 = 226;
        public const int HWID_LO = 186;
        public const int HWID_EXTERNAL_LO = 211;
        public const int HWID_LOX = 212;
        public const int HWID_RH = 187;
        public const int HWID_RH_28GHZ = 205;
        public const int HWID_RH_DS = 213;
        public const int HWID_REF_AO = 214;
        public const int HWID_MAIN2 = 225;
        public const int HWID_RH_DB = 233;

        public const string ASM_NAME_MAIN = "Digital Motherboard";
        public const string ASM_NAME_MODEM = "Modulator Demodulator";
        public const string ASM_NAME_HEAD_IF = "Head IF";
        public const string ASM_NAME_LO = "Local Oscillator";
        /// <summary>
        /// Static rather than const, so LoadFPGAVersionInfo can replace it at run time.
        /// </summary>
        public static string ASM_NAME_RH = "Head";
        public static string ASM_NAME_RH_FW = "Head FW";
        public const string ASM_NAME_LOX = ASM_NAME_LO;
        /// <summary>
        /// Evaluates at compile time to "Local Oscillator S1".
        /// </summary>
        public const string ASM_NAME_LOX_S1 = ASM_NAME_LO + " S1";
        public const string ASM_NAME_LOX_GOLDEN = "LO Golden";
        public const string ASM_NAME_LOX_SLUG_MEMORY = "LO Slug Memory";
        public const string ASM_NAME_EXTLO = "External LO";
        public const string ASM_NAME_REF_AO = "Reference";

        public enum CalConfigModelB { KDP, KDP_PLUS, KDP_PLUS_2, Pilot };

        //
        // Helper function for hardware validation
        //
        public static string GetAssemblyName(int hwid)
        {
            // Several hardware IDs share one name; for example, HWID_MAIN and HWID_MAIN2 both give
            // "Digital Motherboard". Any ID not listed, such as HWID_CPU_CONTROLLER, gives
            // "Assembly". The head cases return the current ASM_NAME_RH, which LoadFPGAVersionInfo
            // may have changed.
            switch (hwid)
            {
                case HWID_MAIN:
                case HWID_MAIN2: return ASM_NAME_MAIN;
                case HWID_LO: return ASM_NAME_LO;
                case HWID_LOX: return ASM_NAME_LOX;
                case HWID_EXTERNAL_LO: return ASM_NAME_EXTLO;

                case HWID_MODEM: return ASM_NAME_MODEM;
                case HWID_MODEM2: return ASM_NAME_MODEM;

                case HWID_HEAD_IF:
                case HWID_HEAD_IF2: return ASM_NAME_HEAD_IF;

                case HWID_RH:
                case HWID_RH_28GHZ:
                case HWID_RH_DS:
                case HWID_RH_DB: return ASM_NAME_RH;

                case HWID_REF_AO: return ASM_NAME_REF_AO;

            }
            return "Assembly";
        }

        //
        // Support for Flash and Assembly Header
        //
        public CalConfigModelB GetCalConfigModelB()
        {
            // Pilot is checked first and needs a HWID_MAIN2 main board above revision 0. KDP_PLUS
            // needs a HWID_HEAD_IF2 head IF above revision 1 and a HWID_LOX LO 0 above revision 0;
            // KDP_PLUS_2 also needs a HWID_MODEM2 modulator above revision 0. Example: a HWID_MAIN
            // main board, HWID_HEAD_IF2 rev 2, HWID_LOX rev 1 and HWID_MODEM give KDP_PLUS.
            // Anything else falls through to KDP.
            if (HwAvailableVersion.MainBoard.HwID == HWID_MAIN2 && HwAvailableVersion.MainBoard.HwRev > 0)
            {
                return CalConfigModelB.Pilot;
            }

            if (HwAvailableVersion.HeadIF.HwID == HWID_HEAD_IF2 && HwAvailableVersion.HeadIF.HwRev > 1 && 
                    HwAvailableVersion.Lo(0).HwID == HWID_LOX && HwAvailableVersion.Lo(0).HwRev > 0)
            {
                if (HwAvailableVersion.ModDemod.HwID == HWID_MODEM2 && HwAvailableVersion.ModDemod.HwRev > 0)
                {
                    return CalConfigModelB.KDP_PLUS_2;
                }
                return CalConfigModelB.KDP_PLUS;
            }

            return CalConfigModelB.KDP;
        }

        //
        // Report limited HW support
        //
        public void ReportLimitedHardwareSupport(List<string> supportList)
        {
            // Appends to supportList without clearing it. HwStartupConfig here is the property of
            // the same name, so Model is read from this instance's startup configuration.
            if (HwStartupConfig.Model == InstrumentModel.E7760A)
            {
                supportList.Add("E7760A not supported by this firmware revision.");
            }
            else if (HwStartupConfig.Model == InstrumentModel.E7760B && GetCalConfigModelB() != CalConfigModelB.Pilot)
            {
                supportList.Add("E7760B KDP prelease hardware.");
            }

            for (int i = 0; i < MAX_RH; ++i)
            {
                // Heads that are not reported available are skipped entirely.
                if (HwAvailableVersion.HeadAvailable(i))
                {
                    int hwID = HwAvailableVersion.RfHead(i).HwID;
                    int hwRev = HwAvailableVersion.RfHead(i).HwRev;
                    switch (hwID)
                    {
                        case HWID_RH:
                            // Every available HWID_RH head adds a message: revisions 0 and 1 read
                            // as prelease, and later ones as not supported. The text carries a
                            // double space, for example "Head HwId 187  prelease hardware.".
                            if (hwRev < 2)
                            {
                                supportList.Add(string.Format("Head HwId {0} ", hwID) + " prelease hardware.");
                            }
                            else
                            {
                                supportList.Add(string.Format("Head HwId {0} ", hwID) + " not supported by this firmware revision.");
                            }
                            break;
                        case HWID_RH_28GHZ:
                            supportList.Add(string.Format("Head HwId {0} ", hwID) + " prelease hardware.");
                            break;
                        case HWID_RH_DS:
                            supportList.Add(string.Format("Head HwId {0} ", hwID) + " prelease hardware.");
                            break;
                        case HWID_RH_DB:
                            // HWID_RH_DB heads are reported only at indices 0 to 2 with revision
                            // below 2; head IDs not listed add nothing.
                            if (i <= 2 && hwRev < 2)
                            {
                                supportList.Add(string.Format("Head HwId {0} ", hwID) + " prelease hardware.");
                            }
                            break;
                    }
                }
            }
        }


        // The following are publicly exposed, startup configuration and helper functions.

        // Version information, and Fpga File support
        public FpgaVersions FpgaVersions { get; private set; } = new FpgaVersions();

        // Discovered hardware and all boards built for the instrument
        public HwStartupConfig HwStartupConfig { get; private set; } = new HwStartupConfig();
        /// <summary>
        /// Created once with HwSystemConfig and exposed with private setters, so the same instances
        /// are shared by everything holding this config.
        /// </summary>
        public HwAvailableVersion HwAvailableVersion { get; private set; } = new HwAvailableVersion();
    }


    /// <summary>
    /// Abstract Base Class for all controllers and base where all utilities reside
    /// </summary>
    public abstract class HwController : IHwController
    {
        /// <summary>
        /// Stays -1 unless a derived controller sets it.
        /// </summary>
        public int LogicalId { get; protected set; } = -1;

        private bool m_AllFpgaVersionsOk = true;
        /// <summary>
        /// Starts true, and within this class only the SimpleFpgaVersionCheck overloads change it,
        /// always to false.
        /// </summary>
        public bool AllFpgaVersionsOk { get { return m_AllFpgaVersionsOk; } protected set { m_AllFpgaVersionsOk = value; } }

        /*
         * Constructor
         */
        protected HwController()
        {
            // No action
        }

        /*
         * Build
         */

        // Only called by the CreateXXXXController function and is the first function called on the controller
        public abstract void Build(List<string> errorList, HwSystemConfig config);

        // Called on all controllers when the first assembly finishes building.
        // The first assembly control will bind all latches to the IOManager for the entire system.
        public abstract void BindLatches();

        // The final function called. Allows the hardware controllers to do hardware initialization
        // after the entire system is built. This will usually be on configuration settings .
        public virtual void LateInit(List<string> errorList)
        {
            // no action here
        }

        // Once hardware is shutdown the controller are no longer valid
        public virtual void ShutDown()
        {
            // After ShutDown, GetLatch and GetOptionalLatch dereference a null manager and throw
            // NullReferenceException.
            m_IOManager = null;
        }

        /// <summary>
        /// Nothing in this class assigns it except ShutDown clearing it, so a derived controller
        /// must set it before any latch lookup.
        /// </summary>
        protected IOManager m_IOManager;

        // Latch Utilities
        public Latch GetLatch(string latchName)
        {
            // A missing required latch is traced as Critical and raised as an exception rather
            // than returned as null.
            Latch l = m_IOManager.GetLatch(latchName);
            if (l == null)
            {
                string message = string.Format("Unable to Bind Latch {0}", latchName);
                PhysicsTrace.Trace(System.Diagnostics.TraceEventType.Critical, message);
                throw new Exception(message);
            }
            return l;
        }

        public Latch GetOptionalLatch(string latchName)
        {
            Latch l = m_IOManager.GetLatch(latchName);
            if ( l == null)
            {
                string message = string.Format("Unable to Bind optional Latch {0}. Creating backdoor latch.", latchName);
                PhysicsTrace.Trace(System.Diagnostics.TraceEventType.Information, message);
                // A missing optional latch is replaced by a read-write backdoor property latch of
                // the same name, backed by a ReadOnlyBdLatchHelper built with 0.
                l = m_IOManager.CreateBackDoorPropertyLatch(latchName, "Value32", new ReadOnlyBdLatchHelper(0), LatchAddress.AccessType.ReadWrite);
            }
            return l;
        }

        // Assembly Header information and read write functions
        public HwAssemblySupportInfo[] HwAssemblySupportInfo { get; protected set; }

        // Fpga Version String
        public virtual string GetFpgaVersion(int index = 0) 
        { 
            // The default for controllers without an FPGA; callers must expect
            // NotSupportedException.
            throw new NotSupportedException("GetFpgaVersion not supported by this controller"); 
        }

        /// <summary>
        /// Splits the word into four bytes and prints them most significant first, each as two
        /// uppercase hex digits; for example, 0x01020A0F gives "01.02.0A.0F".
        /// </summary>
        public static string MakeFPGAVersionString(uint ver)
        {
            // The version number is defined in the VHD file.  Since it is not a simple bit field, there is no way to
            // do this in verilog, so it is done here.
            byte b1 = (byte)((ver >> 0) & 0xFF);
            byte b2 = (byte)((ver >> 8) & 0xFF);
            byte b3 = (byte)((ver >> 16) & 0xFF);
            byte b4 = (byte)((ver >> 24) & 0xFF);
            return b4.ToString("X2") + "." + b3.ToString("X2") + "." + b2.ToString("X2") + "." + b1.ToString("X2");
        }

        // Update of the FPGA
        public virtual void UpdateFpga(string fileName, int index = 0) { throw new NotSupportedException("UpdateFpga not supported by this controller"); }

        protected static byte[] GetBitfileData(string fileName, IBlockFlash flash)
        {
            // Reads the whole file and zero-pads it to a whole number of erase blocks. Example:
            // with a block size of 65536, a 100000-byte file leaves 34464 bytes in its last block,
            // so 31072 zeros are added for 131072 bytes. A file that is already a multiple, or
            // empty, is returned unchanged, and an erase block size of 0 throws
            // DivideByZeroException.
            int blocksize = (int)flash.EraseBlockSize;

            // Get bit file as a byte array.
            byte[] fileData = System.IO.File.ReadAllBytes(fileName);

            // Make sure the file is in integral blocks
            int fileSize = fileData.Length;

            // If needed, pad with zeros to fill a block
            if (fileSize % blocksize != 0)
            {
                fileSize += (blocksize - (fileSize % blocksize));
                Array.Resize<byte>(ref fileData, fileSize);
            }

            // Return the byte array
            return fileData;
        }

        // Assembly Header read/write functions
        public virtual string GetAssemblyHeader()
        {
            throw new NotSupportedException("GetAssemblyHeader not supported by this controller");
        }

        public virtual void WriteAssemblyHeader(string header)
        {
            throw new NotSupportedException("WriteAssemblyHeader not supported by this controller");
        }

        public HardwareAssembly ReadAssemblyHeader(int slot, int subAddr)
        {
            // The location always uses bus 0. GetAssemblyHeader throws NotSupportedException in
            // this base class, so only controllers that override it can use this method.
            AssemblyLocation assemblyLocation = BuildLocation(0, slot, subAddr);
            string header = "";

            header = GetAssemblyHeader();

            // We need to build this if it does not exist
            AssemblyEepromHeader fromMemory = new AssemblyEepromHeader();     

            // A null or empty header becomes a placeholder holding the bus, slot and sub-address
            // digits joined together; for example, slot 4 with sub-address 3 gives
            // "-,-,-,-,-,-,043,-,-".
            if (string.IsNullOrEmpty(header))
            {
                StringBuilder sb = new StringBuilder();
                sb.Append("-,-,-,-,-,-,");
                sb.Append("0");         // Bus
                sb.Append(slot.ToString());
                sb.Append(subAddr.ToString());
                sb.Append(",-,-");

                header = sb.ToString();
            }

            fromMemory.HeaderString = header;

            return new HardwareAssembly()
            {
                LocationInformation = assemblyLocation,
                IdentificationInformation = fromMemory
            };
        }

        private AssemblyLocation BuildLocation(int bus, int slot, int subAddress)
        {
            return new SerialBusLocation()
            {
                Bus = bus,
                Slot = slot,
                SubAddress = subAddress
            };
        }

        // Simple Unit tests
        public virtual int SimpleUnitTest(int testIndex) { return 0; }

        // Utilities for reading FPGA
        protected void SimpleRealHwFpgaVersionCheck(List<string> errorList, HwSystemConfig config, Latch versionLatch, int hwId, int rev, int logicalId = -1, string assemblyName = "")
        {
            // In IO simulation no version is compared, so no mismatch is reported and
            // AllFpgaVersionsOk stays unchanged.
            if (config.HwStartupConfig.IsIOSimulation)
            {
                return;     // Skip the FPGA check, just add for now and keep going
            }

            SimpleFpgaVersionCheck(errorList, config, versionLatch, hwId, rev, logicalId, assemblyName);
        }

        protected void SimpleFpgaVersionCheck(List<string> errorList, HwSystemConfig config, Latch versionLatch, int hwId, int rev, int logicalId = -1, string assemblyName = "") 
        {
            uint requiredVersion, actualVersion;
            // With no table entry, the error is recorded, but the latch is not read and
            // AllFpgaVersionsOk is left as it was.
            if (!config.FpgaVersions.GetRequiredFpgaVersion(hwId, rev, assemblyName, out requiredVersion))
            {
                string missing = string.Format("Unable to find required FPGA version for hwID: {0}, rev: {1}", hwId, rev);
                errorList.Add(missing);
                PhysicsTrace.Trace(System.Diagnostics.TraceEventType.Critical, missing);
                return;
            }

            // Exact equality is required; any other value counts as a mismatch.
            versionLatch.Read(out actualVersion);
            if (actualVersion != requiredVersion)
            {
                string errorMessage;

                // Example without a logical ID: hwId HWID_LO, rev 1, required 0x1A and found 0x1B
                // give "Fpga version mismatch: Local Oscillator [186.1 Requires: 1A - Found: 1B]".
                // With a non-negative logical ID, the ID appears after the name.
                if (logicalId < 0)
                {
                    errorMessage = string.Format("Fpga version mismatch: {0} [{1}.{2} ", HwSystemConfig.GetAssemblyName(hwId), hwId, rev);
                }
                else
                {
                    errorMessage = string.Format("Fpga version mismatch: {0} {1} [{2}.{3} ", new object[] { HwSystemConfig.GetAssemblyName(hwId), logicalId, hwId, rev });
                }
                errorMessage += string.Format("Requires: {0:X} - Found: {1:X}]", requiredVersion, actualVersion);
                PhysicsTrace.Trace(System.Diagnostics.TraceEventType.Critical, errorMessage);
                errorList.Add(errorMessage);

                AllFpgaVersionsOk = false;
            }
        }

        /// <summary>
        /// The same check for a version value the caller already holds instead of a latch; the
        /// messages and the effect on AllFpgaVersionsOk match the latch overload.
        /// </summary>
        protected void SimpleFpgaVersionCheck(List<string> errorList, HwSystemConfig config, uint version, int hwId, int rev, int logicalId = -1, string assemblyName = "") 
        {
            uint requiredVersion;
            if (!config.FpgaVersions.GetRequiredFpgaVersion(hwId, rev, assemblyName, out requiredVersion))
            {
                string missing = string.Format("Unable to find required FPGA version for hwID: {0}, rev: {1}", hwId, rev);
                errorList.Add(missing);
                PhysicsTrace.Trace(System.Diagnostics.TraceEventType.Critical, missing);
                return;
            }

            if (version != requiredVersion)
            {
                string errorMessage;

                if (logicalId < 0)
                {
                    errorMessage = string.Format("Fpga version mismatch: {0} [{1}.{2} ", HwSystemConfig.GetAssemblyName(hwId), hwId, rev);
                }
                else
                {
                    errorMessage = string.Format("Fpga version mismatch: {0} {1} [{2}.{3} ", new object[] { HwSystemConfig.GetAssemblyName(hwId), logicalId, hwId, rev });
                }
                errorMessage += string.Format("Requires: {0:X} - Found: {1:X}]", requiredVersion, version);
                PhysicsTrace.Trace(System.Diagnostics.TraceEventType.Critical, errorMessage);
                errorList.Add(errorMessage);

                AllFpgaVersionsOk = false;
            }
        }
    }

    /// <summary>
    /// Support to replace a null entry
    /// </summary>
    public class NullHwController : HwController
    {
        // Functions
        public override void BindLatches() { }
        /// <summary>
        /// Build and BindLatches do nothing. The other members keep the base behavior, so the FPGA
        /// and header calls still throw NotSupportedException.
        /// </summary>
        public override void Build(List<string> errorList, HwSystemConfig config) { }
    }

    public class RhConfig
    {
        // This class is used to configure the RH state machine
        // It references types defined in the E77xx driver, but must
        // be properly translated in the controller before it is passed to the driver.
        public RhTxPortConfig txPortConfig;
        public RhIfPortConfig ifPortConfig;
        public RhIfTarget ifTarget;
        internal IRhRfResponseCalData calData;
        public RhIfPortConfig txIfPortConfig;
        public RhIfPortConfig rxIfPortConfig;
        public RhLoPortConfig txLoPortConfig;
        public RhLoPortConfig rxLoPortConfig;
        /// <summary>
        /// Only three fields get explicit defaults; calData stays null, and the other port settings
        /// hold their enum's zero value.
        /// </summary>
        public RhConfig()
        {
            txPortConfig = RhTxPortConfig.TxRx;
            ifPortConfig = RhIfPortConfig.High;
            ifTarget = RhIfTarget.Bugatti;
        }
    }
}
