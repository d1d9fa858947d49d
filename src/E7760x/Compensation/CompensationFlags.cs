using System.IO;
using System.Linq;

namespace Keysight.ObtPhysics.NG.E7760x.Compensation
{
    /// <summary>
    /// CompensationFlags exposes methods to toggle various mode flags for source and receiver.
    /// The flags may cause posirule interface to change.
    /// It has internal instance s_SourceNormalFlags, s_ReceiverNormalFlags
    /// </summary>
    public class CompensationFlags
    {
        /// <summary>
        /// All six stay null until CreateFlags runs, and the getters below return null before that.
        /// </summary>
        private static SourceCompensationFlags m_sourceNormalFlags;
        private static SourceCompensationFlags m_sourceAlignmentFlags;
        private static SourceCompensationFlags m_sourceDebugFlags;
        private static ReceiverCompensationFlags m_receiverNormalFlags;
        private static ReceiverCompensationFlags m_receiverAlignmentFlags;
        private static ReceiverCompensationFlags m_receiverDebugFlags;

        private static HwSystemConfig m_hwAssemblyCfg;

        /// <summary>
        /// Composite from backdoor interface, source flags implementation
        /// </summary>
        /// <param name="backdoorCreator"></param>
        internal static void CreateFlags(Core.IBackDoorLatchCreator backdoorCreator, HwSystemConfig hwAssemblyCfg)
        {
            // Each call replaces every instance. References taken earlier keep pointing at the old
            // objects.
            m_hwAssemblyCfg = hwAssemblyCfg;
            // Only the normal sets receive the backdoor creator. The alignment and debug sets are
            // built without it.
            m_sourceNormalFlags = new SourceBackdoorCompensationFlags(backdoorCreator);
            m_sourceAlignmentFlags = new SourceAlignmentCompensationFlags();
            m_sourceDebugFlags = new SourceCompensationFlags();

            m_receiverNormalFlags = new ReceiverBackdoorCompensationFlags(backdoorCreator);
            m_receiverAlignmentFlags = new ReceiverAlignmentCompensationFlags();
            m_receiverDebugFlags = new ReceiverCompensationFlags();
        }

        /// <summary>
        /// hardware system info such as numBayInstrument; hardware revision
        /// </summary>
        public static HwSystemConfig HwAsseblyCfg
        {
            get 
            { 
                return m_hwAssemblyCfg; 
            }
        }
        

        /// <summary>
        /// flag instance depending on align or else
        /// </summary>
        public static SourceCompensationFlags SourceFlags
        {
            get
            {
                // Priority is alignment, then debug, then normal. AlignRunning always returns
                // false, so the first branch is never taken.
                if (E7760x.AlignDiagMgr.GetInstance.AlignRunning)
                {
                    return m_sourceAlignmentFlags;
                }
                else if (E7760x.AlignDiagMgr.GetInstance.EnDebugSwLatch)
                {
                    return m_sourceDebugFlags;
                }
                else
                {
                    return m_sourceNormalFlags;
                }
            }
        }

        /// <summary>
        /// SourceCompensationFlags as is
        /// </summary>
        public static SourceCompensationFlags SourceNormalFlags
        {
            get
            {
                // Returns the normal set regardless of alignment or debug state, unlike
                // SourceFlags.
                return m_sourceNormalFlags;
            }
        }

        /// <summary>
        /// SourceAlignmentCompensationFlags as is
        /// </summary>
        public static SourceCompensationFlags SourceAlignmentFlags
        {
            get
            {
                return m_sourceAlignmentFlags;
            }
        }

        /// <summary>
        /// no create instace at the bottom
        /// </summary>
        public static SourceCompensationFlags SourceDebugFlags
        {
            get
            {
                return m_sourceDebugFlags;
            }
        }

        /// <summary>
        /// flag instance depending on align or else
        /// </summary>
        public static ReceiverCompensationFlags ReceiverFlags
        {
            get
            {
                // Same selection order as SourceFlags, so both sides always come from the same
                // mode.
                if (E7760x.AlignDiagMgr.GetInstance.AlignRunning)
                {
                    return m_receiverAlignmentFlags;
                }
                else if (E7760x.AlignDiagMgr.GetInstance.EnDebugSwLatch)
                {
                    return m_receiverDebugFlags;
                }
                else
                {
                    return m_receiverNormalFlags;
                }
            }
        }

        /// <summary>
        /// ReceiverCompensationFlags
        /// </summary>
        public static ReceiverCompensationFlags ReceiverNormalFlags
        {
            get
            {
                return m_receiverNormalFlags;
            }
        }

        /// <summary>
        /// ReceiverCompensationFlags from m_receiverAlignmentFlags
        /// </summary>
        public static ReceiverCompensationFlags ReceiverAlignmentFlags
        {
            get
            {
                return m_receiverAlignmentFlags;
            }
        }

        /// <summary>
        /// no create instace at the bottom
        /// </summary>
        public static ReceiverCompensationFlags ReceiverDebugFlags
        {
            get
            {
                return m_receiverDebugFlags;
            }
        }
    }

    /// <summary>
    /// Base class for source or receive correction flags
    /// Derived classes can do other stuff like add telnet session, look at the order
    /// in which these routines are called
    /// 
    /// with debugger, CompensationFlagsBase goes deep to IBackDoorLatchCreator
    /// </summary>
    public abstract class CompensationFlagsBase
    {
        internal Core.IBackDoorLatchCreator m_bdLatchCreator;
        /// <summary>
        /// Resets all flags to default positions
        /// </summary>
        public abstract void SetDefault();
        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="backdoorCreator">Backdoor latch handler which controls our variable export.</param>
        internal CompensationFlagsBase(Core.IBackDoorLatchCreator backdoorCreator)
        {
            // Assigned before Initialize, because that virtual call reaches SetDefault overrides.
            // Those run before any derived constructor body, so they can see this field but not
            // state set by that body.
            m_bdLatchCreator = backdoorCreator;
            Initialize();
        }
        /// <summary>
        /// Initializer
        /// </summary>
        public virtual void Initialize()
        {
            // Initialize and SetDefault therefore both run once during construction.
            SetDefault();
        }
    }

    /// <summary>
    /// flags to enable or disable compensation function interactivly
    /// </summary>
    public class SourceCompensationFlags : CompensationFlagsBase
    {
        /// <summary>
        /// Constructor
        /// </summary>
        internal SourceCompensationFlags(Core.IBackDoorLatchCreator backdoorCreator = null)
            : base(backdoorCreator)
        {
        }

        /// <summary>
        /// Reset all flags to default
        /// </summary>
        public override void SetDefault()
        {
            // Also called directly to reset. Every call restores these values and re-checks
            // HeadCalFlag.txt.
            TempCompOn = true;
            CalFilterUseIQAlignOnly = false;
            CalFilterPreComputeAllTerms = true;
            CalFilterInclRFCorrInIFPreCorr = true;
            CalFilterAddWidebandRFResp = true;
            CalFilterUseWidebandRFPhase = false;
            CalFilterReverseRFConj = true;

            // no head, no resp
            CalFilterInclHeadRFResp = true;
            // Set on by default independently of CalFilterInclHeadRFResp. The file check below
            // does not change it.
            CalFilterInvertHeadResp = true;
            
            UseIFCorrection = true;
            UseResidualIFCorrection = true;
            UseRFOutputCorrection = true;
            UseSWCalFilter = true;
            UseIQMapCalOffsetCorrection = true;
            // EnableCCTrim, CalFilterUseIQAlignOnly and CalFilterUseWidebandRFPhase default to
            // off. Every other flag defaults to on.
            EnableCCTrim = false;
            UseVCOTuningCorrection = true;
            EnableCalFilter = true;

            // Only the file's presence in the cal base directory matters; its content is not read.
            // Adding or removing it takes effect at the next SetDefault.
            if (System.IO.File.Exists(Core.CalFiles.CalFileDirectoryInfo.GetBasePath() + "\\HeadCalFlag.txt"))
            {
                // Must stay after the unconditional true assignment above, or the file check would
                // be overwritten.
                CalFilterInclHeadRFResp = false;
            }
        }
        /// <summary>
        /// Get or set a flag  that enables temperature compensation
        /// </summary>
        public virtual bool TempCompOn { get; set; }
        /// <summary>
        /// Get or set a flag that instructs the 
        /// HALS cal filter to filter out the effects of the LFR/Broadband response on the detected singal
        /// </summary>
        public virtual bool CalFilterUseIQAlignOnly { get; set; }
        /// <summary>
        /// Controls how the HALS cal filter will behave when asked to pre-process a cal point.
        /// If true, it will apply all compensation terms to the cal data - if false, it computes during the during the actual calibration routine.
        /// </summary>
        public virtual bool CalFilterPreComputeAllTerms { get; set; }
        /// <summary>
        /// Flag to have the HALS cal filter account for the RF correction within the IF correction term.
        /// </summary>
        public virtual bool CalFilterInclRFCorrInIFPreCorr { get; set; }
        /// <summary>
        /// Get or set a flag to instruct to instruct the HALS cal filter to apply the wideband RF response to 
        /// the RF detection to be part of the compensation
        /// </summary>
        public virtual bool CalFilterAddWidebandRFResp { get; set; }
        /// <summary>
        /// Controls whether or not the HALS cal filter will compensate with the phase of the wideband RF response.
        /// </summary>
        public virtual bool CalFilterUseWidebandRFPhase { get; set; }
        /// <summary>
        /// Get or set a flag to instruct the HALS cal filter to take the complex conjugate instead of the
        /// reciprocal of the calculated RF correction factor.
        /// </summary>
        public virtual bool CalFilterReverseRFConj { get; set; }
        /// <summary>
        /// Control to have the cal filter include the effect of the mmWave heads' response on the detected signal in its compensation
        /// </summary>
        public virtual bool CalFilterInclHeadRFResp { get; set; }
        /// <summary>
        /// Control to have the cal filter include the effect of the mmWave heads' response on the detected signal in its compensation
        /// </summary>
        public virtual bool CalFilterInvertHeadResp { get; set; }
        /// <summary>
        /// Get or set a flag to instruct to instruct the HALS IF correction to be applied to the measured
        /// signal levels
        /// </summary>
        public virtual bool UseIFCorrection { get; set; }
        /// <summary>
        /// Get or set a flag to instruct to instruct the HALS RF attenuator response to be applied
        /// to the measured RF signal levels
        /// </summary>
        public virtual bool UseResidualIFCorrection { get; set; }
        /// <summary>
        /// Get or set a flag to instruct to instruct the HALS RF attenuator response to be applied
        /// to the measured RF signal levels
        /// </summary>
        public virtual bool UseRFOutputCorrection { get; set; }
        /// <summary>
        /// Get or set a flag to instruct to instruct the HALS generic
        /// RF level correction cal filter to be applied to the measured RF signal levels
        /// </summary>
        public virtual bool UseSWCalFilter { get; set; }

        /// <summary>
        /// Get or set a flag to instruct to instruct the HALS IQMAP DC Offset cal filter to be applied to the measured RF level and MDP
        /// </summary>
        public virtual bool UseIQMapCalOffsetCorrection { get; set; }
        /// <summary>
        /// Get or set a flag to instruct to instruct the HALS ConstantComp trim cal filter to be applied to the synthesizer
        /// </summary>
        public virtual bool EnableCCTrim { get; set; }
        /// <summary>
        /// Get or set a flag to instruct to instruct the HALS VCO tuning gain correction to be applied to the frequency of the synthesizer
        /// </summary>
        public virtual bool UseVCOTuningCorrection { get; set; }

        /// <summary>
        /// Get or set a flag to instruct to instruct the HALS vector calibration (signal path split, etc.)
        /// </summary>
        public virtual bool EnableCalFilter { get; set; }
    }
}
