using System;
using System.Collections.Generic;
using System.IO;

using Keysight.ObtPhysics.NG.E7760x.Alignments;
using Keysight.ObtPhysics.NG.Core;
using Keysight.ObtPhysics.NG.Core.CalFiles;
using Keysight.ObtPhysics.NG.Core.DspLib;
using Keysight.ObtPhysics.NG.Core.IO;
using Keysight.ObtPhysics.NG.E7760x.Temperature;
using Keysight.ObtPhysics.NG.E7760x.Compensation;

#pragma warning disable 618 // IAnalogCorrectableBB

namespace Keysight.ObtPhysics.NG.E7760x
{
    /// <summary>
    /// Same shape as IRhController.SetPath with the lock-held operation, plus logicalRhId to select
    /// the head; it also returns bool.
    /// </summary>
    public delegate bool RhSetControlPathDelegate(int logicalRhId, bool forceFlag, RhLockedOperationDelegate lockedOperationDelegate);
    /// <summary>
    /// oldPath is typed Enum so any path enum can be passed; a handler must cast it back to its
    /// concrete enum type.
    /// </summary>
    public delegate void RhControlPathChangedDelegate(Enum oldPath, int param);
    /// <summary>
    /// Logical and physical head ids are passed separately, so handlers must not treat one as the
    /// other.
    /// </summary>
    public delegate void RhSetPathChangedDelegate(int logicalRhId, int physicalRhId, RhControlPathChangedDelegate pathChangedDelegate, int param);

    /// <summary>
    /// Remote Head path configuration for given head/channel
    /// </summary>
    public enum RhPathConfig {
        /// <summary>
        /// Values follow declaration order: LowIfSingle 0, LowIfDouble 1, HighIfSingle 2, FullRbw
        /// 3, Local 4.
        /// </summary>
        LowIfSingle,
        LowIfDouble,
        HighIfSingle,
        FullRbw,
        Local,
        /// <summary>
        /// These aliases share values with LowIfSingle and LowIfDouble. ToString on 0 may print
        /// either name, and a switch cannot list both an alias and its original as case labels.
        /// </summary>
        LowIf0 = LowIfSingle,
        LowIf1 = LowIfDouble,
    }

    /// <summary>
    /// Remote Head Tx mode configuration
    /// </summary>
    public enum RhTxMode {
        /// <summary>
        /// Tx is 0 and therefore the default value of an unset RhTxMode field.
        /// </summary>
        Tx,
        Rx,
        TxRx,
        TrigSig,
        TrigConn
    }

    /// <summary>
    /// Remote Head Tx port configuration
    /// </summary>
    public enum RhTxPortConfig {
        Tx,
        TxRx,
    }

    /// <summary>
    /// Remote Head Ifport configuration
    /// Supported by L202x/8x module
    /// Supported by MXA Option Header P-102-VIO, P-103-VIO, P-104-VIO, P-112-VIO, P-113-VIO, P-114-VIO
    /// Supported by N5141B Option Header P-105-VIO, P-115-VIO
    /// RFIO header uses default config.
    /// </summary>
    public enum RhIfPortConfig {
        Low,
        High,
        Loop,
        IfOnly,
        IfLoCombined,
        TxRxCombined,
    }

    /// <summary>
    /// Remote Head IF target configuration
    /// This setting is used to select between the direct PXT IF and the CIU based PXT IF on some of the headers.
    /// If the header only has on IF then this setting is not used.
    /// When programming the DACs we may need to use different frequncy indexes for some bands depending on which IF is used.
    /// Header with VIO do not have a target IF.
    /// 
    /// Default will use the appropriate IF path for the header.
    /// Ex: Andromda default = PXT, Propsim = CIU, Argonaut = PXT
    /// The IF path for each header is deaulted to the most common IF path.
    /// Default IF path is the default setting when we call RhHwConfigureIfTarget(ENUM)
    /// This function is called on initialization and to return to a default IF path.
    /// 
    /// An application my set a specific IF path when setting the IF , because
    /// the Hw config API overrides the default IF path.
    /// </summary>
    public enum RhIfTarget {
        /// <summary>
        /// Default, PropsimDirect and AndromedaCiu are all 0, so they are indistinguishable at run
        /// time. Comparisons treat them as equal, and only one of them may appear as a switch case
        /// label.
        /// </summary>
        Default     = 0, // Default IF path.
        PropsimDirect = 0, // PXT Direct.
        AndromedaCiu  = 0, // PXT Direct.
        AndromedaDirect = 1, // PXT Direct.
        PropsimCiu      = 2, // PXT CIU.
        Bugatti         = 3, // Bugatti.
        VXTII           = 4,
        LowBand         = 5,
    }

    /// <summary>
    /// Remote Head LO port configuration
    /// Supported by L202x/8x module
    /// Supported by MXA Option Header P-101-VIO, P-102-VIO, P-103-VIO, 
    /// P-111-VIO, P-112-VIO, P-113-VIO
    /// Supported by N5141B Option Header P-105-VIO, P-115-VIO
    /// RFIO and MXA Option Header P-104-VIO-VIO, P-114-VIO use Internal LO.
    /// </summary>
    public enum RhLoPortConfig {
        IfLoCombined,
        TxRxCombined,
        Internal
    }

    /// <summary>
    /// This moves the SP4T to the correct state for the given configuration
    /// </summary>
    [Flags]
    public enum Sp4tSwitch {
        /// <summary>
        /// Bit flags combined with |. None is 0, so HasFlag(None) is always true; test for no
        /// switches by comparing with None instead.
        /// </summary>
        None = 0x00,
        TxFbIn = 0x01,
        TxFbOut = 0x02,
        TxOut_A = 0x04,
        TxOut_B = 0x08,
        RxFbIn = 0x10,
        RxFbOut = 0x20,
        /// <summary>
        /// All is 0x3F, the union of the six distinct bits. Example: TxOut_A | RxFbOut gives 0x24.
        /// </summary>
        All = TxFbIn | TxFbOut | TxOut_A | TxOut_B | RxFbIn | RxFbOut,
        /// <summary>
        /// The aliases reuse existing bits, so TxX and TxOut_A, or FilterTx and TxFbOut, are the
        /// same value. The enum still has only six distinct bits.
        /// </summary>
        TxX = TxOut_A,
        TxY = TxOut_B,
        FilterTx = TxFbOut,
        FilterRx = RxFbOut,
        FilterTx_RxOut = TxFbIn,
        FilterRx_TxOut = RxFbIn
    };

    /// <summary>
    /// Trigger DAC type definitions
    /// </summary>
    public enum RhTrigDacType {
        /// <summary>
        /// Only three distinct values exist, 0 to 2; the rest are aliases, so AM_CAL_DAC_EN, ASK
        /// and TRIGGER all equal TrigDacAsk.
        /// </summary>
        TrigDacAsk,
        TrigDacFsk1,
        TrigDacFsk2,
        TRIGGER = TrigDacAsk,
        ASK = TrigDacAsk,
        AM_CAL_DAC_EN = TrigDacAsk,
        FSK_CAL_DAC_EN_FSK_1 = TrigDacFsk1,
        FSK_CAL_DAC_EN_FSK_2 = TrigDacFsk2
    };

    /// <summary>
    /// COntrols where to route trigger input for DataRam access.
    /// </summary>
    public enum RhTrigInput {
        /// <summary>
        /// Values run 0 to 7 in declaration order, ending with SwTrigOnly at 7; reordering changes
        /// the value of every later member.
        /// </summary>
        PilotTrig1,
        PilotTrig3,
        PilotHopTrig1,
        PilotHopTrig2,
        TrSTrig,
        HwTrTrig1,
        HwTrTrig2,
        SwTrigOnly
    };

    /// <summary>
    /// COntrols trigger edge for subsequent trigger events
    /// </summary>
    public enum RhTrigType
    {
        /// <summary>
        /// RisingEdge is 0 and so is the default of an unset RhTrigType.
        /// </summary>
        RisingEdge,
        FallingEdge,
        High,
        Low
    };

    /// <summary>
    /// This dleegate is passed to SetPath so the atten lock can be held during the entire operation.
    /// ex. SetPath(RhLockedOperationDelegate lockedOp)
    /// { // acquire atten lock mutex
    ///   Action()  // Move path, restore atten
    ///   lockedOperation();  // whatever we want to do while path and atten are locked.
    ///   // release atten lock
    /// }
    /// 
    /// The lockedOp will move atten for efficient handling of ramp, ramp down, step pairs.
    /// </summary>
    public delegate void RhLockedOperationDelegate();

    /// <summary>
    /// Power mode configurations for Remote Head
    /// </summary>
    public enum RhPowerModeConfig
    {
        /// <summary>
        /// Off is 0, so a default RhPowerModeConfig reads as Off. Low is an alias of Off, not a
        /// separate mode.
        /// </summary>
        Off,
        Fixed,
        Variable,
        Low = Off
    };

    /// <summary>
    /// Remote Head Compensation Result
    /// </summary>
    public interface IRhCompensatorResult
    {
        /// <summary>
        /// A channel is the conjunction of a port and a channel number.
        /// Combining the two are required in order to describe DPX routing in Obt HW Abstraction.
        /// 
        /// In Mesquite/Soprano a channel is a hardware resource
        /// In Mesquite it can be a PXB session or an RxRx operation
        /// In Soprano it is a physical port for I/O.
        /// </summary>
        int Channel { get; set; }

        /// <summary>
        /// Gets/Sets the LO frequency (Hz)
        /// </summary>
        double LOFreq { get; set; }

        /// <summary>
        /// Gets/Sets the IF frequency (Hz) (equal to RF Frequency)
        /// </summary>
        double IFFreq { get; set; }

        /// <summary>
        /// Gets/Sets the IF frequency index
        /// </summary>
        double IFFreqIndex { get; set; }

        /// <summary>
        /// Gets/Sets the actual IF frequency (Hz)
        /// </summary>
        double IFActualFreq { get; set; }

        /// <summary>
        /// Gets/Sets the actual IF frequency index
        /// </summary>
        double IFActualFreqIndex { get; set; }

        /// <summary>
        /// Gets/Sets the spectrum inversion flag.
        /// </summary>
        bool SpectrumReversal { get; set; }          

        RhHwSettings HwSettings { get; set; }

        int Atten_Index { get; set; }

        double RhGain { get; set; }

        double RhTableGain { get; set; }

        double RhTempCompGain { get; set; }

        double IfCableLoss { get; set; }
    }

    /// <summary>
    /// This interface describes the operations associated with RH Cal File access required externally.
    /// </summary>
    public interface IRhRfResponseCalData
    {
        /// <summary>
        /// Load the Remote head head RfResponse cal file
        /// This should be called after the attenuators are initialized
        /// </summary>
        void Build(List<string> errList);
    
        /// <summary>
        /// Traverse compensator result to ensure that configuration values are set to
        /// correct operating values.
        /// Returns modified hwSettings.
        /// </summary>
        RhHwSettings VerifyHwConfig(RhUcCompensatorResult result);

        /// <summary>
        /// Traverse compensator result to ensure that configuration values are set to
        /// correct operating values.
        /// Returns modified hwSettings.
        /// </summary>
        RhHwSettings VerifyHwConfig(RhDcCompensatorResult result);

        /// <summary>
        /// Most Remote Head controllers use UC attenuation only.  Others use split UC/DC attenuators.
        /// This function sets the LO attenuator value in the hwSettings.
        /// UC atten is 0-255.
        /// DC atten is 0-31.
        /// 
        /// Normally, hwSetting is controlled by ContextFactory or currentsetting passed by RefAdjust.
        /// However, specific callers, e.g., LoHardwareController.cs::SetLoTxPower() may want to 
        /// override the setting based on a user requestion.
        /// </summary>
        void SetLoAtten( RhCompensatorConfig config, IRhCompensatorResult result, int loAtten );

        /// <summary>
        /// Explicit-argument form of SetLoAtten, for callers without a compensator config and
        /// result; isTxAtten picks the direction. The ranges above apply: UC 0-255, DC 0-31.
        /// </summary>
        void SetLoAtten(int loAtten, bool isTxAtten, int rhChannel, double loFreq, RhHwSettings hwSettings);
        void RecalculateUCAttenCompensation();

        // Header Static Fields
        /// <summary>
        /// Reports the revision of the remote head.
        /// Alignment data is written during manufacture and is revision dependent.
        /// </summary>
        int RhRevision { get; }
        
        /// <summary>
        /// Remote Head HW ID
        /// </summary>
        int RhHwId { get; }

        /// <summary>
        /// API to return the available chanels
        /// </summary>
        int SourceChannels { get; }

        /// <summary>
        /// API to return the available chanels
        /// </summary>
        int ReceiverChannels { get; }

        /// <summary>
        /// Attenuator state counts are per channel, so query each channel rather than assuming
        /// every channel has the same count.
        /// </summary>
        int SourceAttenStates(int chan);

        /// <summary>
        /// Receiver counterpart of SourceAttenStates, also per channel.
        /// </summary>
        int ReceiverAttenStates(int chan);
        

        /// <summary>
        /// For Source (Transmit) indicates the low end of the power threshold range
        /// </summary>
        RhPowerModeConfig SourceLowPowerModeConfig { get; }
        
        /// <summary>
        /// For Receiver indicates the high end of the power threshold range
        /// </summary>
        RhPowerModeConfig ReceiverHighPowerModeConfig { get; }

        /// <summary>
        /// Remote Head Power Mode Validity flags
        /// </summary>
        bool ReceiverHighPowerThresholdValid { get; }

        bool IsDataNotRequiringAlignment( );
        // Queries
        
        // Remote Heads support extended LO. I.e. They can offset the
        // LO from the band begin frequency.  The number of LOs is equal
        // to the number of freqency bands supported by Obt PHys.
        // This list is provided to the driver so that it can modify
        // table sizes appropriately.
        /// <summary>
        /// Query the supported LO frequency values for SEM resource support.
        /// </summary>
        double[] SemLoFrequencies { get; }

        /// <summary>
        /// Flatness for each of the supported head types.
        /// The flatness cal files only store the table values.  The flatness functions 
        /// are used to interpolate values at intermediate frequencies, and prime the 
        /// various conversion arrays for all supported attenuators and channels.
        /// For each valid combination of channel and atten, the function return the
        /// desired non-normlized G+jB value and the attenuator step size.  Both of 
        /// these are needed to compensator for RF response.
        /// The function returns the normalized complex value for gain flatness.
        /// </summary>
        Complex QueryFlatness(AlignConstants.HeadConverterType convertType,
                AlignConstants.HeadChannels channel,
                double loFreq,
                double frequencyIndex,
                int attenIndex = 0);

        /// <summary>
        /// User (radix) flatness for each of the supported head types.
        /// </summary>
        double QueryUserFlatness( AlignConstants.HeadConverterType convertType, double frequencyInHz, bool isHiPwr=false );

        /// <summary>
        /// Query and return the trigger DAC value for a given Trigger DAU
        /// </summary>
        /// <param name="dacType">INPUT, TYPE the trigger input type to query for TriggerDAC</param>
        uint QueryTriggerDac(RhTrigDacType dacType);

        /// <summary>
        /// Updates the trigger channels DAC values for a given channel
        /// </summary>
        /// <param name="doSave">INPUT, Whether or not to do the ASK channel</param>
        /// <param name="doReset">INPUT, Whether or not to do the FSK channel</param>
        /// <param name="askDacValue">INPUT, The updated ASK DAC value</param>
        /// <param name="fsk1DacValue">INPUT, The updated FSK1 DAC value</param>
        /// <param name="fsk2DacValue">INPUT, The updated FSK2 DAC value</param>
        /// <remarks>
        /// DacType, DacValue is for HW revisions <4. This will go away to support muliple touchdown
        /// </remarks>
        void UpdateTriggerDac(bool doSave, bool doReset, uint askDacValue, uint fsk1DacValue, uint fsk2DacValue);


        /// <summary>
        /// Trigger alignment prevents the file from failing on a hardware
        /// failure for trigger DACs.  Note that the ASK DAC sits outside the 
        /// regular analog calibration system.
        /// </summary>
        bool IsValidTriggerDacAlignment();

        /// <summary>
        /// Cable loss table (IFDRIVE_TABLE) supports two l;ookup paths which
        /// are mutually exclusive in the RH hardware.  The cable loss values
        /// do not vary within a head/port, so a single value is returned for each
        /// front panel port, DPX, and attenuator setting.
        /// RhAlignmentConstants::RefAdjustIF_CableAlign() uses this interface to 
        /// select/compute cable loss values.
        /// </summary>
        double QueryCableLoss(RhCompensatorConfig config, IRhCompensatorResult result);
        /// <summary>
        /// Frequency-index form of QueryCableLoss, for callers that have no config/result pair. Per
        /// the remarks above, the loss does not vary within a head port.
        /// </summary>
        double QueryCableLoss(AlignConstants.HeadConverterType convertType, double freqIndex);

        /// <summary>
        /// This decides which atten to use for this particular setting
        /// Note that this is not used for path and attenuator control
        /// Path control is used via HW config functions
        /// </summary>
        bool QueryAttenState(RhCompensatorConfig config, IRhCompensatorResult result, double freqIndex, double tempChange, double desiredResponse, out double actualResponse);

        /// <summary>
        /// Obtains the default dc attenuator settings for a given channel and power mode
        /// </summary>
        void QueryDCAttenState(bool highPowerMode, int attenIndex, AlignConstants.HeadChannels channel, RhHwSettings hwSettings, double freqIndex);

        /// <summary>
        /// Query and store local filter settings in result structure
        /// Standard Purpose: Query values that vary with channel, atten, and frequency.
        /// </summary>
        void QueryFilters(RhCompensatorConfig config, IRhCompensatorResult result);

        double MinIfFrequency { get; }
        double MaxIfFrequency { get; }

        double GetIFFreq(AlignConstants.HeadChannels channel, AlignConstants.HeadConverterType converterType, double rfFrequency, double loFrequency);
        /// <summary>
        /// Like the overload above, but also reports whether the conversion reverses the spectrum,
        /// the same flag kept in IRhCompensatorResult.SpectrumReversal.
        /// </summary>
        double GetIFFreq(AlignConstants.HeadChannels channel, AlignConstants.HeadConverterType converterType, double rfFrequency, double loFrequency, out bool spectrumReversal);
        
        /// <summary>
        /// Maps an IF frequency back to RF, taking the same channel, converter type and LO
        /// frequency arguments as GetIFFreq.
        /// </summary>
        double GetRFFreq(AlignConstants.HeadChannels channel, AlignConstants.HeadConverterType converterType, double ifFrequency, double loFrequency);

        /// <summary>
        /// Query the band index using the channel and IF frequency
        /// </summary>
        double QueryFrequencyIndex_IFCableAlign(double frequencyInHz);

        /// <summary>
        /// Query the band index using the channel and RF/IF frequency
        /// </summary>
        double QueryFrequencyIndex_UCDCFlatness(RhCompensatorConfig config, IRhCompensatorResult result);
        /// <summary>
        /// Raw-argument form of the overload above, for callers without a compensator config and
        /// result.
        /// </summary>
        double QueryFrequencyIndex_UCDCFlatness(double frequencyInHz, AlignConstants.HeadConverterType converterType,
                AlignConstants.HeadChannels channel, double loFreq);

        /// <summary>
        /// Query the IF frequency definition for a given channel
        /// </summary>
        void QueryChannelDefinition(AlignConstants.HeadChannels channel, AlignConstants.HeadConverterType convertype, out AlignConstants.HeadChannelFreqDef channelFreqDef);

        /// <summary>
        /// Get the input or output detector that is used to align the LO drives.
        /// This drive can be queried by the UC controller, but not the DC controller.
        /// So this API was provided for reference.  As of this writing, no controller
        /// actually uses this value.
        /// </summary>
        string QueryLoAlignDetector(AlignConstants.HeadConverterType convertype);

        /// <summary>
        /// Query the LO drive multipliers
        /// </summary>
        void QueryLoDrive(AlignConstants.HeadChannels channel, out AlignConstants.HeadLOdrive loDrive);

        /// <summary>
        /// During alignment, we will only allow high value for the atten that is fixed during the LO atten sweep.
        /// While this isn't necessary for some heads, it doesn't hurt, and using the max possible value allows
        /// the maximum number of values to be collected in the UCLOATT table.
        /// </summary>
        double QueryDefLoAttenuator(AlignConstants.HeadChannels channel, bool isTx);

        /// <summary>
        /// Atten default stores the average of each column of UCLOATT_TABLE.
        /// This is primarily used by AlignRhRfResponse.cs and BasicHardwareController.cs.
        /// In GroupDelayComp.cs, this function is used to modify the applied atten in order
        /// to keep the path alignment for similar changes in value.  That caller does not
        /// use or modify RhHwAtten structure element references.  Likewise, no RH hardware access occurs.
        /// </summary>
        void QueryUCAtten_AttDefault(AlignConstants.HeadChannels channel, RhHwSettings hwSettings);

        /// <summary>
        /// Query for extended debug via neew template coefficients U, C, and D
        /// This function is added with experiemntal extremely low power testing.
        /// Not used at this time.
        /// </summary>
        RhLoPowerCalData LoPowerCalData { get; }

        /* 
        * CTRL_SEQUENCE_TABLE 
        */
        /// <summary>
        /// This function is the single point of truth for UC Reference frequency gain
        /// This value is suppressed from the response by flatness compensation, so simply use
        /// the cal value.  There is no LO power cal factored into this value, so also remove
        /// LO power cal during this phase of the alignment.
        /// </summary>
        double QueryUCReference(int freqIndex);
        
        /// <summary>
        /// This function is the single point of truth for DC Reference frequency gain
        /// This value is suppressed from the response by flatness compensation, so simply use
        /// the cal value.  There is no LO power cal factored into this value, so also remove
        /// LO power cal during this phase of the alignment.
        /// </summary>
        double QueryDCReference(int freqIndex);

        /// <summary>
        /// Query the validity of the refererence table values.  The style of header (legacy vs non-legacy)
        /// determines the number of available reference alignment entries.
        /// </summary>
        bool DCReferenceValid {get;}

        /// <summary>
        /// UC counterpart of DCReferenceValid; check it before relying on QueryUCReference values.
        /// </summary>
        bool UCReferenceValid {get;}

        /*
        * Flatness functions
        */
        double QueryDcFlatnessResponse( double frequencyIndex, int AttenIndex, AlignConstants.HeadChannels headChan, double loFreq );
        /// <summary>
        /// frequencyIndex is a double, so positions between table points can be passed; the
        /// QueryFlatness remarks describe interpolation at intermediate frequencies.
        /// </summary>
        double QueryAttenFlatnessResponse( double frequencyIndex, int AttenIndex, AlignConstants.HeadConverterType converterType, AlignConstants.HeadUcAttType attType, AlignConstants.HeadChannels channel, double loFreq );
        double QueryPowerModeOffset(double frequencyIndex, AlignConstants.HeadConverterType converterType, AlignConstants.HeadChannels channel);
        /// <summary>
        /// Unlike QueryPowerModeOffset, this variable-mode form also depends on the hwSettings
        /// passed in.
        /// </summary>
        double QueryVariablePowerModeOffset(double frequencyIndex, AlignConstants.HeadConverterType converterType, AlignConstants.HeadChannels channel, RhHwSettings hwSettings);
        double QueryPowerModeThreshold(AlignConstants.HeadConverterType converterType, AlignConstants.HeadChannels channel);

        /// <summary>
        /// Delta Power comp calc (Delta Table Gain Usage).
        /// The Atten value is passed as an entire table, so that Atten state can be locked (for tempo)
        /// or it can be calculated per sweep point.
        /// </summary>
        double QueryTempCompSlope(double frequencyIndex, int attenIndex, AlignConstants.HeadConverterType converterType, AlignConstants.HeadChannels channel);
        /// <summary>
        /// Takes the same arguments as QueryTempCompSlope, so the slope and its file temperature
        /// can be read for the same table cell.
        /// </summary>
        double QueryTempCompFileTemperature(double frequencyIndex, int attenIndex, AlignConstants.HeadConverterType converterType, AlignConstants.HeadChannels channel);

        /*
        * ClientServer cable loss accessors.  This enables the server to update the in-memery
        * cable loss table stored in RefAdjustRemoteHead.
        */
        double[] QueryCableAlignFrequencyListHz();
        string QueryCableAlignDetector();
        void UpdateCableAlignTables(bool doSave, bool doReset, AlignConstants.HeadConverterType conv, double[] data);
        double QueryReferenceTableTemperature(AlignConstants.HeadConverterType convType);

        double QueryUcCableLossTempComp(double freqIdx);

        /// <summary>
        /// Calls QueryUCFlatness and QueryDCFlatness to calculate a geometric 
        /// sum of the target IF drive.
        /// This method will no longer be needed with tempco for split Uc/Dc heads.
        /// RefAdjust must set a temporary flag when this method is being spot-called.
        /// </summary>
        double QueryTargetIfDrive(RhCompensatorConfig config, IRhCompensatorResult result, double freqIndex);
        double QueryUCDetectorTargetIfDrive(AlignConstants.HeadChannels channel);

        // receiver ranging parameters
        double HD_RECEIVER_RANGING_OFFSET { get; }
        double HD_RECEIVER_RANGING_SLOPE { get; }
        double HD_RECEIVER_RANGING_TARGET_POWER { get; }
        int HD_RECEIVER_NUM_VALID_ROWS { get; }
        int HD_RECEIVER_ATT6_VAL { get; }
        int HD_RECEIVER_ATTEN_ROW_MAX_ATT7_MAX_ATT6 { get; }
        int HD_RECEIVER_ATTEN_ROW_MAX_ATT7_MIN_ATT6 { get; }

        // source ranging parameters
        double HD_SOURCE_RANGING_TARGET_POWER { get; }
    }

    /// <summary>
    /// The RF Response bench files off extended support for various 
    /// M1740 specific attributes.
    /// </summary>
    interface IRhRfResponseCalDataM1740 : IRhRfResponseCalData
    {
        /// <summary>
        /// Queries divide/two fused RefMixers.
        /// Only known to be used by the LoAlgorithmElement to create calibration data.
        /// Styled with an interface because these functions are impementation dependent
        /// and will not be available for all IRhController subtypes.
        /// </summary>
        bool QueryLoDivideByTwo(int chan, bool isSource);
        /// <summary>
        /// With no access modifier this interface is internal, so only code in the same assembly
        /// can cast a calibration object to it. Like QueryLoDivideByTwo, this query is per channel
        /// and direction.
        /// </summary>
        bool QueryUpperSideBand(int chan, bool isSource);

        // BuildQuadCalibration Handlers for Read/Update/Save
        int  QueryIRMPhaseAdjAlign(AlignConstants.HeadConverterType type, AlignConstants.HeadChannels chan, AlignConstants.QuadratureSignalType signal);
        /// <summary>
        /// Phase lookups take a converter type, while gain and LO offset lookups do not. These
        /// Align forms differ from the Cal forms below, which read the file without nominal/user
        /// adjustment.
        /// </summary>
        int  QueryIRMGainAdjAlign(AlignConstants.HeadChannels chan, AlignConstants.QuadratureSignalType signal);
        int  QueryLoOffsetAdjAlign(AlignConstants.HeadChannels chan, AlignConstants.QuadratureOffsetSignalType signal);
        double QueryIRMGainOffset(AlignConstants.HeadConverterType type, AlignConstants.HeadChannels chan);

        // Alter quadrature phase adjustment
        void UpdateIRMPhaseAdjust(AlignConstants.HeadConverterType type, AlignConstants.HeadChannels chan, AlignConstants.QuadratureSignalType signal, int val);

        // Alter quadrature gain adjustment
        void UpdateIRMGainAdjust(AlignConstants.HeadChannels chan, AlignConstants.QuadratureSignalType signal, int val);

        // Alter transmitter quadrator DC bias
        void UpdateLoOffset(AlignConstants.HeadChannels chan, AlignConstants.QuadratureOffsetSignalType signal, int val);

        // Opaque compuational structure to adjust quadrature gain/phase
        void UpdateIRMGainOffset(AlignConstants.HeadConverterType type, AlignConstants.HeadChannels chan, double val);

        // Store updated values in appropriate cal file entries.
        void SaveIRMPhaseAdjust(AlignConstants.HeadConverterType type);
        /// <summary>
        /// Each Save stores what the matching Update call changed; only the phase and gain-offset
        /// saves are split by converter type.
        /// </summary>
        void SaveIRMGainAdjust();
        void SaveLoOffset();
        void SaveIRMGainOffset(AlignConstants.HeadConverterType type);

        // This API will be called only during factory alignment to determine which atten state to use
        // for a particular band.
        bool QueryUCAttenState(int rhChannel, double freqIndex, int attenIndex, RhHwSettings hwSettings);

        /// <summary>
        /// These methods access the cal file without any adjustment for nominal/user values.
        /// </summary>
        int QueryIRMPhaseAdjCal(AlignConstants.HeadConverterType type, AlignConstants.HeadChannels chan, AlignConstants.QuadratureSignalType signal);
        /// <summary>
        /// These raw reads take the same arguments as the Align forms above, so the two can be
        /// compared for one channel and signal.
        /// </summary>
        int QueryIRMGainAdjCal(AlignConstants.HeadChannels chan, AlignConstants.QuadratureSignalType signal);
        int QueryLoOffsetAdjCal(AlignConstants.HeadChannels chan, AlignConstants.QuadratureOffsetSignalType signal);

    }
}
