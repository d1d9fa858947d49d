/*
 * Turns a model string and option codes into enabled and expected flags for each board, and lets
 * an XML hardware-assignment document set RF head enables, resource strings and LO simulation
 * flags. SetModelAndOptions writes Model, Options and the derived flags, which OptionPresent, Lo
 * and IsExteralLo then read. LoadInitialHwAssignments reads an override file if one exists, else
 * an embedded resource, and SetInitialAssignments copies it over the RF head flags and LO
 * resources. The external-LO branch in SetModelAndOptions reads those LO resources, so its result
 * depends on whether the assignments were loaded first.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Agilent.Physics.Logging;
using System.Xml.Serialization;
using Keysight.ObtPhysics;


namespace Keysight.ObtPhysics.NG.E7760x
{
    /// <summary>
    /// Every flag here has a private setter or lives in a private array. Flags change only through
    /// SetModelAndOptions, ClearAllEnabled or SetInitialAssignments, or when SetConfig is called on
    /// an object returned by Lo, RfHead or the device properties.
    /// </summary>
    public class HwStartupConfig
    {
        // Configuration for external devices in simulation mode.
        //
        // Handle most simulation by telling the devices to use BackDoor properties.
        // For the external parts write a backdoor simulation.
        // At startup the first assembly controller in the system does not have access to look at the startup configurations.
        // As a result the ModDemodController, which is the first page interface to be run, and not "Main", makes the call mathod the configure the other devices.


        public string[] Options { get; private set; } = new string[0];

        /// <summary>
        /// Until SetModelAndOptions runs this holds the enum's zero value, InstrumentModel.E7760A.
        /// </summary>
        public HwSystemConfig.InstrumentModel Model { get; private set; }

        /// <summary>
        /// Set from the SIM option; when true, HwController.SimpleRealHwFpgaVersionCheck skips the
        /// FPGA version comparison.
        /// </summary>
        public bool IsIOSimulation { get; private set; }

        public bool RFBlankingEnabled { get; private set; }
        public int ReceiverIfLoIndex { get; private set; } = 1;

        public int SourceIfLoIndex { get; private set; }

        // Accessed externally
        public bool IFPortsEnabled { get; private set; } = false;        // proposed BB option


        /// <summary>
        /// Before SetModelAndOptions runs, ModDemod and HeadIF are enabled and expected, and
        /// AddOnReference is neither.
        /// </summary>
        public DeviceStartupConfig ModDemod { get; private set; } = new DeviceStartupConfig(true, true);
        public DeviceStartupConfig HeadIF { get; private set; } = new DeviceStartupConfig(true, true);
        public DeviceStartupConfig AddOnReference { get; private set; } = new DeviceStartupConfig();

        /// <summary>
        /// One entry per LO, reached as indices 0 to 3 through Lo(). Entries 0 to 2 start enabled
        /// and expected, and entry 3 starts with both false. MAX_LO is a constant used with an
        /// initializer list, so the list must hold exactly MAX_LO items or the code does not
        /// compile.
        /// </summary>
        private DeviceStartupConfig[] LoDsc = new DeviceStartupConfig[HwSystemConfig.MAX_LO]
            {new DeviceStartupConfig(true, true), new DeviceStartupConfig(true, true), new DeviceStartupConfig(true, true),
             new DeviceStartupConfig() };
        /// <summary>
        /// Sized from MAX_RH when the object is built; the slots stay null until the constructor
        /// fills them.
        /// </summary>
        private DeviceStartupConfig[] RfHeadDsc = new DeviceStartupConfig[HwSystemConfig.MAX_RH];

        // Common Startup configurations
        // Model Test LO - Testing with just an external LO that is shared in place of the LO Board

        public  HwStartupConfig()
        {
            // Every RF head starts enabled but not expected.
            for ( int index = 0; index < HwSystemConfig.MAX_RH; ++index)
            {
                RfHeadDsc[index] = new DeviceStartupConfig(true, false);
            }
        }

        /// <summary>
        /// Maps the model string to Model, stores the options and derives the flags from them; an
        /// unknown model throws NotImplementedException before Options or any flag is touched.
        /// Names starting with TEST are matched case-insensitively by suffix, while other names
        /// must equal the enum name exactly, case included, so "test_ref" selects TESTHARNESS_REF
        /// but "e7760b" throws.
        /// </summary>
        internal void SetModelAndOptions(string model, string[] options)
        {
            // Set the Startup Configuration
            if ( model.StartsWith("TEST", StringComparison.OrdinalIgnoreCase) )
            {
                // Suffixes are tried in this order and the first match wins; a TEST name matching
                // none of the four throws below.
                if (model.EndsWith("LO", StringComparison.OrdinalIgnoreCase) )
                {
                    Model = HwSystemConfig.InstrumentModel.TESTHARNESS_LO;
                }
                else if (model.EndsWith("REF", StringComparison.OrdinalIgnoreCase))
                {
                    Model = HwSystemConfig.InstrumentModel.TESTHARNESS_REF;
                }
                else if (model.EndsWith("MODDEMOD2", StringComparison.OrdinalIgnoreCase))
                {
                    Model = HwSystemConfig.InstrumentModel.TESTHARNESS_MODDEMOD2;
                }
                else if (model.EndsWith("HEADIF2", StringComparison.OrdinalIgnoreCase))
                {
                    Model = HwSystemConfig.InstrumentModel.TESTHARNESS_HEADIF2;
                }
                else
                {
                    throw new NotImplementedException("SetModelAndOptions unknown model: " + model);
                }
            }
            else if (model == HwSystemConfig.InstrumentModel.E7760A.ToString())
            {
                Model = HwSystemConfig.InstrumentModel.E7760A;
            }
            else if (model == HwSystemConfig.InstrumentModel.E7760B.ToString())
            {
                Model = HwSystemConfig.InstrumentModel.E7760B;
            }
            else
            {
                throw new NotImplementedException("SetModelAndOptions unknown model: " + model);
            }

            // Save the options, and set the global configuration options.
            Options = options;
            // Every option test goes through OptionPresent, so option codes match regardless of
            // case.
            IsIOSimulation = OptionPresent("SIM");
            bool calEnabled = OptionPresent("CAL");
            // True when CAL or any of the six listed option codes is present; CAL also turns on
            // RFBlankingEnabled on the next line.
            Allow1740 = calEnabled || OptionPresent("F29") || OptionPresent("F40") || OptionPresent("F43") || OptionPresent("FB1") || OptionPresent("FB5") || OptionPresent("FB6");
            RFBlankingEnabled = calEnabled || OptionPresent("RFB");

            // Exceptions
            if (Model == HwSystemConfig.InstrumentModel.TESTHARNESS_LO)
            {
                // Each test-harness model clears every device, enables only the boards named in
                // its block and returns. The option-driven LO, head and IFPortsEnabled logic below
                // never runs for these models, so IFPortsEnabled keeps its previous value.
                ClearAllEnabled();
                Lo(0).SetConfig(true, true);
                Lo(1).SetConfig(true, true);
                return;
            }

            if ( Model == HwSystemConfig.InstrumentModel.TESTHARNESS_REF )
            {
                ClearAllEnabled();
                AddOnReference.SetConfig(true, true);
                return;
            }

            if ( Model == HwSystemConfig.InstrumentModel.TESTHARNESS_MODDEMOD2 )
            {
                ClearAllEnabled();
                HeadIF.SetConfig(true, true);
                return;
            }

            if (Model == HwSystemConfig.InstrumentModel.TESTHARNESS_HEADIF2)
            {
                ClearAllEnabled();
                ModDemod.SetConfig(true, true);
                return;
            }

            // Get the Modulator Demodulator Configuration
            bool modDemodEnabled = !OptionPresent("NMD");
            // The NMD option turns ModDemod off; without it ModDemod is enabled and expected.
            ModDemod.SetConfig(modDemodEnabled, modDemodEnabled);
            if (!modDemodEnabled)
            {
                // With ModDemod off, every other board is disabled and not expected, including all
                // four LOs and all RF heads. The method then returns before any later option is
                // examined.
                PhysicsTrace.Trace(System.Diagnostics.TraceEventType.Warning, "ModDemod not enabled, disabling it and all child boards");
                HeadIF.SetConfig(false, false);
                foreach (DeviceStartupConfig sc in LoDsc)
                {
                    sc.SetConfig(false, false);
                }
                foreach (DeviceStartupConfig sc in RfHeadDsc)
                {
                    sc.SetConfig(false, false);
                }

                IFPortsEnabled = false;
                AddOnReference.SetConfig(false, false);

                return;
            }

            // The add-on reference is enabled and expected only for InstrumentModel.E7760B.
            bool addOnRefEnabled = (Model == HwSystemConfig.InstrumentModel.E7760B);        // Currently PIO only
            AddOnReference.SetConfig(addOnRefEnabled, addOnRefEnabled);

            // Past the ModDemod check, LO 0 and LO 1 are enabled and expected even when NIF then
            // disables the head IF.
            Lo(0).SetConfig(true, true);
            Lo(1).SetConfig(true, true);

            bool headIFEnabled = !OptionPresent("NIF");
            HeadIF.SetConfig(headIFEnabled, headIFEnabled);
            if (!headIFEnabled)
            {
                PhysicsTrace.Trace(System.Diagnostics.TraceEventType.Warning, "HeadIF not enabled, disabling it and all its child boards");
                foreach (DeviceStartupConfig sc in RfHeadDsc)
                {
                    sc.SetConfig(false, false);
                }

                // LO 2 and LO 3 are turned off together with the heads, and AddOnReference keeps
                // the value set above.
                Lo(2).SetConfig(false, false);
                Lo(3).SetConfig(false, false);
                IFPortsEnabled = false;
                return;
            }
            else if (addOnRefEnabled)
            {
                // For InstrumentModel.E7760B the heads and upper LOs follow CAL or RF4, and NRH
                // forces the heads off even when CAL is present.
                bool external4 = OptionPresent("RF4");
                bool enabled = calEnabled || external4;
                if (OptionPresent("NRH") )
                {
                    PhysicsTrace.Trace(System.Diagnostics.TraceEventType.Warning, "NRH Option disabling all RF heads");
                    enabled = false;
                }
                if (!enabled)
                {
                    // Heads are only ever switched off here. When enabled stays true, they keep
                    // the Enabled and Expected values they already had, from the constructor or
                    // from the assignment file.
                    foreach (DeviceStartupConfig sc in RfHeadDsc)
                    {
                        sc.SetConfig(enabled, false);
                    }
                }

                // With LO 2 external, LO 3 follows the options only if it is external too;
                // otherwise it is turned off. Example: CAL present, RF4 absent, LO 2 resource set
                // and LO 3 resource empty give LO 2 enabled but not expected, and LO 3 disabled.
                if (IsExteralLo(2))
                {
                    Lo(2).SetConfig(calEnabled || external4, external4);
                    if (IsExteralLo(3))
                    {
                        Lo(3).SetConfig(calEnabled || external4, external4);
                    }
                    else
                    {
                        Lo(3).SetConfig(false, false);
                    }
                }
                else
                {
                    Lo(2).SetConfig(calEnabled || external4, external4);
                    Lo(3).SetConfig(calEnabled || external4, external4);
                }
            }
            else
            {
                // For other models, RF3 gates the heads and LO 2, and LO 3 needs both RF3 and RF4
                // to be expected. Example: RF3 alone gives LO 2 enabled and expected and LO 3
                // disabled; CAL alone gives both enabled but not expected.
                bool external3 = OptionPresent("RF3");
                bool external4 = OptionPresent("RF4");

                bool enabled = calEnabled || external3;
                if (OptionPresent("NRH"))
                {
                    PhysicsTrace.Trace(System.Diagnostics.TraceEventType.Warning, "NRH Option disabling all RF heads");
                    enabled = false;
                }
                if (!enabled)
                {
                    foreach (DeviceStartupConfig sc in RfHeadDsc)
                    {
                        sc.SetConfig(enabled, false);
                    }
                }

                Lo(2).SetConfig(calEnabled || external3, external3);
                Lo(3).SetConfig(calEnabled || (external3 && external4), external3 && external4);
            }

            // Reached only on a non-test model with ModDemod and HeadIF both enabled; each earlier
            // return leaves IFPortsEnabled false or unchanged.
            IFPortsEnabled = calEnabled || OptionPresent("RF2");

        }

        /// <summary>
        /// Written only by SetModelAndOptions; false until then.
        /// </summary>
        public bool Allow1740 { get; private set; }

        /// <summary>
        /// A linear, case-insensitive search of Options. Before SetModelAndOptions runs, Options is
        /// an empty array, so every query returns false.
        /// </summary>
        public bool OptionPresent(string option)
        {
            foreach (string s in Options)
            {
                if (string.Compare(s, option, true) == 0)
                {
                    return true;
                }
            };
            return false;
        }

        /// <summary>
        /// Sets Enabled and Expected to false on every device, LOs and RF heads included; the
        /// test-harness models call it before enabling only their own boards.
        /// </summary>
        public void ClearAllEnabled()
        {
            ModDemod.SetConfig(false,false);
            HeadIF.SetConfig(false, false);
            AddOnReference.SetConfig(false, false);
            foreach(DeviceStartupConfig sc in LoDsc)
            {
                sc.SetConfig(false, false);
            }
            foreach(DeviceStartupConfig sc in RfHeadDsc)
            {
                sc.SetConfig(false, false);
            }
        }

        /// <summary>
        /// There is no bounds check: an index outside 0 to MAX_LO - 1, or 0 to MAX_RH - 1 for
        /// RfHead, throws IndexOutOfRangeException. The stored object itself is returned, so
        /// SetConfig on the result changes this configuration.
        /// </summary>
        public DeviceStartupConfig Lo(int index) { return LoDsc[index]; }
        public DeviceStartupConfig RfHead(int index) { return RfHeadDsc[index]; }

        /// <summary>
        /// Resource for LOs comes from ExtLoAddress in SetInitialAssignments; a null, empty or
        /// whitespace string means the LO is not external.
        /// </summary>
        public bool IsExteralLo(int id) { return !string.IsNullOrWhiteSpace(Lo(id).Resource); }

        //
        // Properties - HardWare Assignments
        //
        internal void LoadInitialHwAssignments(List<string> errorList)
        {
            // Any failure is traced as Critical and appended to errorList instead of being thrown.
            try
            {
                // A file under the override directory takes precedence over the embedded defaults.
                string overridePath = Keysight.ObtPhysics.ConfigDir.GetOverrideFileName("HwAssignments.xml");
                if (System.IO.File.Exists(overridePath))
                {
                    PhysicsTrace.Trace(System.Diagnostics.TraceEventType.Information, "Hardware Assignment from: " + overridePath);
                    // Opened read-only with FileShare.Read, so other readers can open the same
                    // file at the same time.
                    using (System.IO.Stream stream = new FileStream(overridePath, FileMode.Open, FileAccess.Read, FileShare.Read))
                    {
                        SetInitialAssignments(stream, errorList);
                    }
                    // Returning here keeps the embedded defaults from overwriting what the
                    // override file set.
                    return;
                }

                // if we failed, we load the advigured defaults
                string defaultResource = "Keysight.ObtPhysics.NG.xml.HwAssignments.xml";
                // GetManifestResourceStream returns null when no embedded resource has this name.
                using (Stream stream = typeof(HwStartupConfig).Assembly.GetManifestResourceStream(defaultResource))
                {
                    SetInitialAssignments(stream, errorList);
                }
            }
            catch (Exception e)
            {
                string errorMessage = string.Format("LoadHwAssignments failed to open HwAssignments.xml: {0}", e.Message);
                PhysicsTrace.Trace(System.Diagnostics.TraceEventType.Critical, errorMessage);
                errorList.Add(errorMessage);
            }
        }

        /// <summary>
        /// Deserializes a HardwareAssignments and copies it index by index onto the RF heads and
        /// LOs. Arrays in the document that are shorter than the local arrays are padded with
        /// defaults: heads enabled, empty resources and HackSim false. Extra entries are ignored.
        /// An exception is traced and added to errorList, but loops that already finished stay
        /// applied.
        /// </summary>
        private void SetInitialAssignments(Stream s, List<string> errorList)
        {
            try
            {
                XmlSerializer xs = new XmlSerializer(typeof(HardwareAssignments));
                HardwareAssignments ha = (HardwareAssignments)xs.Deserialize(s);

                // Every head ends up not expected. Example with MAX_RH at 8 and RhEnabled holding
                // false, true: head 0 is disabled, head 1 is enabled, and heads 2 to 7 are enabled
                // by default.
                for (int i = 0; i  < RfHeadDsc.Length; ++i)
                {
                    if (i < ha.RhEnabled.Length)
                    {
                        RfHeadDsc[i].SetConfig(ha.RhEnabled[i], false);
                    }
                    else
                    {
                        RfHeadDsc[i].SetConfig(true, false);
                    }
                }

                for (int i = 0; i < RfHeadDsc.Length; ++i)
                {
                    if (i < ha.RhDiag.Length)
                    {
                        RfHeadDsc[i].Resource = ha.RhDiag[i];
                    }
                    else
                    {
                        RfHeadDsc[i].Resource = "";
                    }
                }

                for (int i = 0; i < LoDsc.Length; ++i)
                {
                    if (i < ha.ExtLoAddress.Length)
                    {
                        LoDsc[i].Resource = ha.ExtLoAddress[i];
                    }
                    else
                    {
                        LoDsc[i].Resource = "";
                    }
                }

                for (int i = 0; i < LoDsc.Length; ++i)
                {
                    if (i < ha.ExtLoSim.Length)
                    {
                        LoDsc[i].HackSim = ha.ExtLoSim[i];
                    }
                    else
                    {
                        LoDsc[i].HackSim = false;
                    }
                }
            }
            catch (Exception ex)
            {
                string errorMessage = string.Format("SetInitialAssignments exception: {0}", ex.Message);
                PhysicsTrace.Trace(System.Diagnostics.TraceEventType.Critical, errorMessage);
                errorList.Add(errorMessage);
            }
        }

        /// <summary>
        /// Serializes a default HardwareAssignments to test.xml in the current working directory,
        /// overwriting any existing file, which gives a document in the shape SetInitialAssignments
        /// reads.
        /// </summary>
        public static void CreateTestFiles()
        {
            XmlSerializer xs = new XmlSerializer(typeof(HardwareAssignments));

            using (TextWriter tw = new StreamWriter("test.xml"))
            {
                xs.Serialize(tw, new HardwareAssignments());
            }
        }
    }

    /// <summary>
    /// XmlSerializer needs the public fields and the public parameterless constructor to read and
    /// write this type, and the field names become the XML element names.
    /// </summary>
    public class HardwareAssignments
    {
        public bool[]  RhEnabled = new bool[HwSystemConfig.MAX_RH];
        public string[] RhDiag = new string[HwSystemConfig.MAX_RH];
        public bool[] ExtLoSim = new bool[HwSystemConfig.MAX_LO];
        /// <summary>
        /// Sized by its four-item list rather than by MAX_LO; four empty addresses mean no LO is
        /// external.
        /// </summary>
        public string[] ExtLoAddress = new string[] { "", "", "", "" };

        public HardwareAssignments()
        {
            // Each of the MAX_RH diagnostic strings starts empty rather than null.
            for (int i = 0; i < HwSystemConfig.MAX_RH; ++i)
            {
                RhDiag[i] = "";
            }
        }
    }

    /// <summary>
    /// Mutable flags for one board; instances are shared by reference, so every holder sees changes
    /// made through SetConfig.
    /// </summary>
    public class DeviceStartupConfig
    {
        /// <summary>
        /// Holds the LO external address or the head diagnostic string from the assignment
        /// document; IsExteralLo treats a non-blank value as external.
        /// </summary>
        public string Resource { get; set; } = "";

        /// <summary>
        /// Leaves Enabled and Expected false.
        /// </summary>
        public DeviceStartupConfig()
        {
        }

        public DeviceStartupConfig(bool enabled, bool expected)
        {
            Enabled = enabled;
            Expected = expected;
        }

        public bool Enabled { get; private set; }          // Simulation Mode, Actual address in resource
        public bool Expected { get; private set;  }           // Hardware info of this is expected when the system scans

        // Simulate Mode
        public bool HackSim { get;  set; } = false;        // Externally can force to a simulate mode which does backplane writes but no external function

        // Support Functions
        public void SetConfig(bool enabled, bool expected)
        {
            // The only way to change Enabled and Expected after construction, since both setters
            // are private; each call sets both together.
            Enabled = enabled;
            Expected = expected;
        }
    }
}
