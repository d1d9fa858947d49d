using System;

namespace Keysight.ObtPhysics.NG.E7760x
{
  /// <summary>
  /// Numbers are grouped by range: receiver tables use 6000–6300, source tables use 7031–7165, and
  /// remote-head tables use 8010–8193. The four remote-head regions below reuse that same 8010–8193
  /// range, so one value can name different tables. Each region is only meaningful within its own
  /// hardware variant. A switch statement cannot have case labels from two regions that share a
  /// value, because C# rejects duplicate case values.
  /// </summary>
  static class CalFileNumbers
    {
        #region Backdoor Calibration File
        /// <summary>
        /// 100000 lies above every receiver, source and head number, and below the 200000 dynamic
        /// base, so it cannot collide with either group.
        /// </summary>
        public const Int32 CAL_FN_BACKDOOR_CALFILE_INFO = 100000;
        #endregion

        #region Receiver - IF Port Calibration and Raw Data Storage
        /// <summary>
        /// Receiver block. The mirrored source tables sit exactly 1000 higher, for example 6031 and
        /// 7031, or 6073 and 7073.
        /// </summary>
        public const Int32 RCV_ADC_ADJ = 6000;
        public const Int32 CAL_FN_RCV_OCXO_DAC = 6001;                            // Heaert OCXO DAC Value
        public const Int32 CAL_FN_RCV_BASEBAND_VAR_GAIN_STATES = 6002;            // Vector containing the VAR gain state used during calibration
        /// <summary>
        /// The source counterpart of this table is 7031, which is this value plus 1000.
        /// </summary>
        public const Int32 CAL_FN_RCV_LO_POWER_ATT_TABLE = 6031;                  // Heaert LO power Attenuation table.

        public const Int32 CAL_FN_RCV_IF_GAIN_TABLE = 6051;                                   // Power Calibration Power Ref Table
        public const Int32 CAL_FN_RCV_IF_FILTER_PATH_GAIN_TABLE_IF = 6052;                    // Combined filter path / gain state table
        public const Int32 CAL_FN_RCV_IF_FILTER_PATH_GAIN_TABLE_HEAD = 6053;                  // Combined filter path / gain state table
        /// <summary>
        /// The receiver IQ-align tables run from 6061 to 6069. Only 7061–7063 have a source
        /// counterpart, so the split I/Q and imbalance tables at 6064–6069 exist only for the
        /// receiver.
        /// </summary>
        public const Int32 CAL_FN_RCV_IQALIGN_BAND_SELECTION_TABLE = 6061;        //  Compensation  table containing band numbers for USB/LSB compensations
        public const Int32 CAL_FN_RCV_IQALIGN_DC_OFFSET = 6062;                   // IQ Calibration Data DC Offset
        public const Int32 CAL_FN_RCV_IQALIGN_MODULATOR_COMPENSATION = 6063;      // IQ Calibration Modulator Compensation
        public const Int32 CAL_FN_RCV_IQALIGN_DC_OFFSET_I = 6064;                   // IQ Calibration Data DC Offset I
        public const Int32 CAL_FN_RCV_IQALIGN_DC_OFFSET_Q = 6065;      // IQ Calibration Data DC Offset Q
        public const Int32 CAL_FN_RCV_IQALIGN_MC_PHASE_IMBALANCE = 6066;                   // IQ Calibration Modulator Compensation Phase Imbalance
        public const Int32 CAL_FN_RCV_IQALIGN_MC_GAIN_IMBALANCE = 6067;      // IQ Calibration Modulator Compensation Gain Imbalance
        public const Int32 CAL_FN_RCV_IQALIGN_MC_I_OFFSET = 6068;                   // IQ Calibration Modulator Compensation I Offset
        public const Int32 CAL_FN_RCV_IQALIGN_MC_Q_OFFSET = 6069;      // IQ Calibration Modulator Compensation Q Offset

        /// <summary>
        /// The IF response tables run from 6071 to 6083. 6071–6081 have source counterparts at
        /// 7071–7081.
        /// </summary>
        public const Int32 CAL_FN_RCV_IFRESP_ALIGN_BAND_SELECTION_TABLE = 6071;   // band align table containing band numbers IF Response calibrations
        public const Int32 CAL_FN_RCV_IFRESP_BAND_SELECTION_TABLE = 6072;         // band table containing band numbers IF Response calibrations
        /// <summary>
        /// Each real part is followed directly by its imaginary part, so IMAG = REAL + 1. For
        /// example, COMPLEXA is 6073 and 6074.
        /// </summary>
        public const Int32 CAL_FN_RCV_IFRESP_COMPLEXA_REAL = 6073;                // IF Response Calibration Complex A
        public const Int32 CAL_FN_RCV_IFRESP_COMPLEXA_IMAG = 6074;                // IF Response Calibration Complex A
        public const Int32 CAL_FN_RCV_IFRESP_COMPLEXB_REAL = 6075;                // IF Response Calibration Complex B
        public const Int32 CAL_FN_RCV_IFRESP_COMPLEXB_IMAG = 6076;                // IF Response Calibration Complex B
        public const Int32 CAL_FN_RCV_IFRESP_SLOPEA_REAL = 6077;                  // IF Response Calibration Phase Slope A
        public const Int32 CAL_FN_RCV_IFRESP_SLOPEA_IMAG = 6078;                  // IF Response Calibration Phase Slope A
        public const Int32 CAL_FN_RCV_IFRESP_SLOPEB_REAL = 6079;                  // IF Response Calibration Phase Slope B
        public const Int32 CAL_FN_RCV_IFRESP_SLOPEB_IMAG = 6080;                  // IF Response Calibration Phase Slope B
        public const Int32 CAL_FN_RCV_IFRESP_LATENCY_OFFSET = 6081;               // IF Response Calibration Latency Offset
        public const Int32 CAL_FN_RCV_IFRESP_EXTREF_GAINSTATE = 6082;             // IF Response Calibration ExtRef Gain State
        public const Int32 CAL_FN_RCV_IFRESP_EXTREF_DATA = 6083;                  // IF Response Calibration ExtRef Data
        /// <summary>
        /// The cable-specific complex tables come after latency and ExtRef, not next to COMPLEXA
        /// and COMPLEXB. The real/imag pairing still holds: 6084 and 6085, then 6086 and 6087.
        /// </summary>
        public const Int32 CAL_FN_RCV_IFRESP_COMPLEXA1_REAL = 6084;                // IF Response Calibration Complex A Cable 1
        public const Int32 CAL_FN_RCV_IFRESP_COMPLEXA1_IMAG = 6085;                // IF Response Calibration Complex A Cable 1
        public const Int32 CAL_FN_RCV_IFRESP_COMPLEXB1_REAL = 6086;                // IF Response Calibration Complex B Cable 2
        public const Int32 CAL_FN_RCV_IFRESP_COMPLEXB1_IMAG = 6087;                // IF Response Calibration Complex B Cable 2

        /// <summary>
        /// IF and HEAD variants come in pairs, with the IF table on the even number and the HEAD
        /// table on the next odd one. The pairs are 6100/6101, 6102/6103, 6112/6113, 6114/6115,
        /// 6116/6117, 6118/6119 and 6128/6129.
        /// </summary>
        public const Int32 CAL_FN_RCV_RX_RF_FREQUENCY_INDEX_IF = 6100;                    // vectors containing the native LO frequencies used for RF calibrations
        public const Int32 CAL_FN_RCV_RX_RF_FREQUENCY_INDEX_HEAD = 6101;                  // vectors containing the native LO frequencies used for RF calibrations
        public const Int32 CAL_FN_RCV_RX_RF_GAIN_STATE_DEF_IF = 6102;                     // Gain state info for IF Port cal
        public const Int32 CAL_FN_RCV_RX_RF_GAIN_STATE_DEF_HEAD = 6103;                   // Gain state info for RF Port cal
        /// <summary>
        /// IF port n is 6103 + n, giving 6104 for port 1 and 6105 for port 2.
        /// </summary>
        public const Int32 CAL_FN_RCV_RX_RF_IF_PORT1_RESPONSE = 6104;                     // IF Port 1 absolute slopes and complex factors
        public const Int32 CAL_FN_RCV_RX_RF_IF_PORT2_RESPONSE = 6105;                     // IF Port 2 absolute slopes and complex factors
        /// <summary>
        /// Head port n is 6105 + n for ports 1 to 6. For example, HEAD_4 is 6109 and HEAD_6 is
        /// 6111.
        /// </summary>
        public const Int32 CAL_FN_RCV_RX_RF_HEAD_PORT1_RESPONSE = 6106;                   // RF Port HEAD_1 absolute flatness by port slope and complex factors
        public const Int32 CAL_FN_RCV_RX_RF_HEAD_PORT2_RESPONSE = 6107;                   // RF Port HEAD_2 absolute flatness by port slope and complex factors
        public const Int32 CAL_FN_RCV_RX_RF_HEAD_PORT3_RESPONSE = 6108;                   // RF Port HEAD_3 absolute flatness by port slope and complex factors
        public const Int32 CAL_FN_RCV_RX_RF_HEAD_PORT4_RESPONSE = 6109;                   // RF Port HEAD_4 absolute flatness by port slope and complex factors
        public const Int32 CAL_FN_RCV_RX_RF_HEAD_PORT5_RESPONSE = 6110;                   // RF Port HEAD_5 absolute flatness by port slope and complex factors
        public const Int32 CAL_FN_RCV_RX_RF_HEAD_PORT6_RESPONSE = 6111;                   // RF Port HEAD_6 absolute flatness by port slope and complex factors
        public const Int32 CAL_FN_RCV_RX_RF_FACTORY_ALIGN_IF_RAW = 6112;                  // IF/RF Raw Cal data
        public const Int32 CAL_FN_RCV_RX_RF_FACTORY_ALIGN_HEAD_RAW = 6113;                // IF/RF Raw Cal data
        public const Int32 CAL_FN_RCV_RX_RF_FACTORY_ALIGN_IF_NORM = 6114;                 // IF/RF Normalized alignment data; freq/anc gain
        public const Int32 CAL_FN_RCV_RX_RF_FACTORY_ALIGN_HEAD_NORM = 6115;               // IF/RF Normalized alignment data; freq/anc gain
        public const Int32 CAL_FN_RCV_RX_RF_USER_ALIGN_IF = 6116;                         // IF User Alignment
        public const Int32 CAL_FN_RCV_RX_RF_USER_ALIGN_HEAD = 6117;                       // RF User Alignment
        public const Int32 CAL_FN_RCV_RX_RF_TC_ALIGN_IF = 6118;                                 // IF Port temperature slope alignment data
        public const Int32 CAL_FN_RCV_RX_RF_TC_ALIGN_HEAD = 6119;                               // RF Port temperature slope alignment data
        /// <summary>
        /// IF port n temperature slope is 6119 + n, giving 6120 and 6121.
        /// </summary>
        public const Int32 CAL_FN_RCV_RX_RF_TC_IF_PORT1 = 6120;                                   // IF Port temperature slope table
        public const Int32 CAL_FN_RCV_RX_RF_TC_IF_PORT2 = 6121;                                   // IF Port temperature slope table
        /// <summary>
        /// Head port n temperature slope is 6121 + n for ports 1 to 6. For example, HEAD_6 is 6127.
        /// </summary>
        public const Int32 CAL_FN_RCV_RX_RF_TC_HEAD_PORT1 = 6122;                                 // RF Port temperature slope table
        public const Int32 CAL_FN_RCV_RX_RF_TC_HEAD_PORT2 = 6123;                                 // RF Port temperature slope table
        public const Int32 CAL_FN_RCV_RX_RF_TC_HEAD_PORT3 = 6124;                                 // RF Port temperature slope table
        public const Int32 CAL_FN_RCV_RX_RF_TC_HEAD_PORT4 = 6125;                                 // RF Port temperature slope table
        public const Int32 CAL_FN_RCV_RX_RF_TC_HEAD_PORT5 = 6126;                                 // RF Port temperature slope table
        public const Int32 CAL_FN_RCV_RX_RF_TC_HEAD_PORT6 = 6127;                                 // RF Port temperature slope table
        public const Int32 CAL_FN_RCV_RX_RF_TC_FREQUENCY_INDEX_IF = 6128;                           // IF TC Cal frequency index
        public const Int32 CAL_FN_RCV_RX_RF_TC_FREQUENCY_INDEX_HEAD = 6129;                         // RF TC Cal frequency index

        /// <summary>
        /// 6161 and 6162 are mirrored by source tables at 7161 and 7162. The high-power table 6163
        /// has no source counterpart in this class.
        /// </summary>
        public const Int32 CAL_FN_RCV_USER_FLATNESS_INDEX = 6161;                                 // User flatness table containing frequency indexes
        public const Int32 CAL_FN_RCV_USER_FLATNESS_CORRECTION = 6162;                            // User flatness correction
        public const Int32 CAL_FN_RCV_HI_PWR_USER_FLATNESS_CORRECTION = 6163;                            // High power user flatness correction

        /// <summary>
        /// The burst frequency index comes directly before its coefficient table, 6201 then 6202.
        /// </summary>
        public const Int32 CAL_FN_RCV_RX_BURST_FREQUENCY_INDEX = 6201;                      // Burst cal frequency index cal file
        public const Int32 CAL_FN_RCV_RX_BURST_POLY_COEF = 6202;                            // Burst cal Polynomial coefficients cal file
        
        /// <summary>
        /// This table does not follow the plus-1000 rule; its source counterpart is 7131, not 7231.
        /// </summary>
        public const Int32 CAL_FN_RCV_RH_DC_CABLE_LOSS_OFFSET = 6231;

        public const Int32 CAL_FN_RCV_SEM_SEGMENTS = 6300;                                 // SEM segments for "RX.FrequencySegmentTable" settings. Cal factors not used.
        #endregion

        #region Source - IF Port Calibration and Raw Data Storage

        /// <summary>
        /// Source block. Entries that mirror a receiver table keep the receiver number plus 1000.
        /// </summary>
        public const Int32 CAL_FN_SRC_LO_POWER_ATT_TABLE = 7031;                  // Source LO power Attenuation table.
        public const Int32 CAL_FN_SRC_IQALIGN_BAND_SELECTION_TABLE = 7061;
        public const Int32 CAL_FN_SRC_IQALIGN_DC_OFFSET = 7062;
        public const Int32 CAL_FN_SRC_IQALIGN_MODULATOR_COMPENSATION = 7063;
        public const Int32 CAL_FN_SRC_IFRESP_ALIGN_BAND_SELECTION_TABLE = 7071;
        public const Int32 CAL_FN_SRC_IFRESP_BAND_SELECTION_TABLE = 7072;

        /// <summary>
        /// Real and imaginary parts are adjacent here as well, with IMAG = REAL + 1. For example,
        /// COMPLEXA is 7073 and 7074.
        /// </summary>
        public const Int32 CAL_FN_SRC_IFRESP_COMPLEXA_REAL = 7073;             // IF Response Calibration Complex A
        public const Int32 CAL_FN_SRC_IFRESP_COMPLEXA_IMAG = 7074;             // IF Response Calibration Complex A
        public const Int32 CAL_FN_SRC_IFRESP_COMPLEXB_REAL = 7075;             // IF Response Calibration Complex B
        public const Int32 CAL_FN_SRC_IFRESP_COMPLEXB_IMAG = 7076;             // IF Response Calibration Complex B
        public const Int32 CAL_FN_SRC_IFRESP_SLOPEA_REAL = 7077;               // IF Response Calibration Phase Slope A
        public const Int32 CAL_FN_SRC_IFRESP_SLOPEA_IMAG = 7078;               // IF Response Calibration Phase Slope A
        public const Int32 CAL_FN_SRC_IFRESP_SLOPEB_REAL = 7079;               // IF Response Calibration Phase Slope B
        public const Int32 CAL_FN_SRC_IFRESP_SLOPEB_IMAG = 7080;               // IF Response Calibration Phase Slope B
        public const Int32 CAL_FN_SRC_IFRESP_LATENCY_OFFSET = 7081;            // IF Response Calibration Latency Offset

        /// <summary>
        /// Nothing in this class is assigned 7101.
        /// </summary>
        public const Int32 CAL_FN_SRC_FREQUENCY_INDEX = 7100;
        public const Int32 CAL_FN_SRC_ATT3_1_DEFAULT = 7102;
        public const Int32 CAL_FN_SRC_ATT3_3_4_DEFAULT = 7103;
        public const Int32 CAL_FN_SRC_TEMP_COMP_SLOPE = 7104;
        public const Int32 CAL_FN_SRC_FINE_GRAIN_ATTEN_RESPONSE = 7105;
        /// <summary>
        /// The IF outputs take 7106 and 7107. Head n attenuator response is 7107 + n for heads 1 to
        /// 6, so HEAD1 is 7108 and HEAD6 is 7113.
        /// </summary>
        public const Int32 CAL_FN_SRC_IFOUT1_ATTEN_RESPONSE = 7106;
        public const Int32 CAL_FN_SRC_IFOUT2_ATTEN_RESPONSE = 7107;
        public const Int32 CAL_FN_SRC_MMWAVE_HEAD1_ATTEN_RESPONSE = 7108;
        public const Int32 CAL_FN_SRC_MMWAVE_HEAD2_ATTEN_RESPONSE = 7109;
        public const Int32 CAL_FN_SRC_MMWAVE_HEAD3_ATTEN_RESPONSE = 7110;
        public const Int32 CAL_FN_SRC_MMWAVE_HEAD4_ATTEN_RESPONSE = 7111;
        public const Int32 CAL_FN_SRC_MMWAVE_HEAD5_ATTEN_RESPONSE = 7112;
        public const Int32 CAL_FN_SRC_MMWAVE_HEAD6_ATTEN_RESPONSE = 7113;
        public const Int32 CAL_FN_SRC_LOOPBACK_MEASUREMENTS = 7114;
        public const Int32 CAL_FN_SRC_SOURCE_OFFSET_MEASUREMENT = 7115;
        public const Int32 CAL_FN_SRC_IQ_MOD_GAIN_SETTING = 7116;
        public const Int32 CAL_FN_SRC_IQ_DRIVE_TARGET = 7117;
        public const Int32 CAL_FN_SRC_FREQUENCY_BAND_INFO = 7118;
        /// <summary>
        /// The progression tables for IF outputs and for heads are adjacent, 7120 and 7121.
        /// </summary>
        public const Int32 CAL_FN_SRC_IFOUT_ATTEN_PROGRESSION_TABLE = 7120;
        public const Int32 CAL_FN_SRC_MMWAVE_HEAD_ATTEN_PROGRESSION_TABLE = 7121;
        
        /// <summary>
        /// The receiver counterpart of this table is 6231, which is not 1000 lower.
        /// </summary>
        public const Int32 CAL_FN_SRC_RH_UC_CABLE_LOSS_OFFSET = 7131;
        /// <summary>
        /// The RF tempco frequency index comes directly before its slope data, 7151 then 7152.
        /// </summary>
        public const Int32 CAL_FN_SRC_RF_TC_FREQUENCY_INDEX = 7151;                 // contains the LO frequency index for RF TC calibrations
        public const Int32 CAL_FN_SRC_RF_TC_SLOPE_DATA = 7152;                      // contains the temperature slope data for RF output tempco cals
        /// <summary>
        /// These mirror the receiver user flatness tables at 6161 and 6162.
        /// </summary>
        public const Int32 CAL_FN_SRC_USER_FLATNESS_INDEX = 7161;                   // User flatness table containing frequency indexes
        public const Int32 CAL_FN_SRC_USER_FLATNESS_CORRECTION = 7162;              // User flatness correction
        public const Int32 CAL_FN_SRC_TRIGGER_DAC = 7165;

        #endregion

        #region RH DC Upconveter Cal files and raw data

        /// <summary>
        /// First remote-head region. Later regions reuse many of these values. For example, 8011
        /// here equals CAL_FN_HEAD_CH2_LF_IF_DC_ATTEN_RESPONSE,
        /// CAL_FN_HEAD_DB_CH2_ATT_MOD_ABS_RESPONSE and CAL_FN_HEAD_DB1_DC_ATT_DEMOD_RESP_REL.
        /// </summary>
        public const Int32 CAL_FN_HEAD_DEFAULT_LO_ATTENUATOR = 8011;      // UC and DC LO attenuator default setting
        public const Int32 CAL_FN_HEAD_UC_CH_DEFINITION = 8012;          // UC Channel Definitions
        public const Int32 CAL_FN_HEAD_UC_FLATNESS_FREQ_INDEX = 8013;                // UC Flatness LO frequencies
        public const Int32 CAL_FN_HEAD_IF_CABLE_ALIGNMENT_INDEX = 8014;                // If port cable alignment
        public const Int32 CAL_FN_HEAD_DC_CH_DEFINITION = 8015;          // DC Channel Definitions
        public const Int32 CAL_FN_HEAD_DC_FLATNESS_FREQ_INDEX = 8016;                // DC Flatness LO frequencies
        public const Int32 CAL_FN_HEAD_UC_ATT7_ATTEN_MIN = 8018;                // UC minimum attenuation setting for ATT7
        /// <summary>
        /// The LF-path versions of this value and the next one are 8139–8142, one pair per IF path.
        /// </summary>
        public const Int32 CAL_FN_HEAD_LO_POWER = 8020;                // LO power that corresponds to 200.0 DAC valua
        public const Int32 CAL_FN_HEAD_LO_DRIVE = 8021;                // LO drive for maximum leveling

        /// <summary>
        /// ATT6X defaults are stored per ATT7 position, so this table depends on the ATT7 settings
        /// at 8018.
        /// </summary>
        public const Int32 CAL_FN_HEAD_UC_ATT6X_MIN_STATE = 8022;                  // Min Att6X state
        public const Int32 CAL_FN_HEAD_UC_ATT6X_ATTEN_DEFAULT = 8023;                  // Default Att6X setting for each ATT7 attenuator position
        
        /// <summary>
        /// Reference corrections for UC and UC temperature compensation are adjacent, 8026 and
        /// 8027.
        /// </summary>
        public const Int32 CAL_FN_HEAD_UC_REFERENCE = 8026;                // UC Reference corrections with compensation
        public const Int32 CAL_FN_HEAD_UC_REFERENCE_TEMP_COMP = 8027;  // UC Reference corrections with compensation

        /// <summary>
        /// Channel n ATT7.1 absolute response is 8030 + n, but only for channels 1 to 7. Channel 8
        /// is stored separately at 8054.
        /// </summary>
        public const Int32 CAL_FN_HEAD_CH1_UC_ATT7_1_ABS_RESPONSE = 8031;            // Channel 1 UC ATT7.1 response
        public const Int32 CAL_FN_HEAD_CH2_UC_ATT7_1_ABS_RESPONSE = 8032;            // Channel 2 UC ATT7.1 response
        public const Int32 CAL_FN_HEAD_CH3_UC_ATT7_1_ABS_RESPONSE = 8033;            // Channel 3 UC ATT7.1 response
        public const Int32 CAL_FN_HEAD_CH4_UC_ATT7_1_ABS_RESPONSE = 8034;            // Channel 4 UC ATT7.1 response
        public const Int32 CAL_FN_HEAD_CH5_UC_ATT7_1_ABS_RESPONSE = 8035;            // Channel 5 UC ATT7.1 response
        public const Int32 CAL_FN_HEAD_CH6_UC_ATT7_1_ABS_RESPONSE = 8036;            // Channel 6 UC ATT7.1 response
        
        public const Int32 CAL_FN_HEAD_CH7_UC_ATT7_1_ABS_RESPONSE = 8037;            // Channel 7 UC ATT7.1 response
        /// <summary>
        /// Channel n ATT6X relative response is 8037 + n for channels 1 to 8. For example, CH8 is
        /// 8045.
        /// </summary>
        public const Int32 CAL_FN_HEAD_CH1_UC_ATT6X_REL_RESPONSE = 8038;             // Channel 1 UC ATT6X response
        public const Int32 CAL_FN_HEAD_CH2_UC_ATT6X_REL_RESPONSE = 8039;             // Channel 2 UC ATT6X response
        public const Int32 CAL_FN_HEAD_CH3_UC_ATT6X_REL_RESPONSE = 8040;             // Channel 3 UC ATT6X response
        public const Int32 CAL_FN_HEAD_CH4_UC_ATT6X_REL_RESPONSE = 8041;             // Channel 4 UC ATT6X response
        public const Int32 CAL_FN_HEAD_CH5_UC_ATT6X_REL_RESPONSE = 8042;             // Channel 5 UC ATT6X response
        public const Int32 CAL_FN_HEAD_CH6_UC_ATT6X_REL_RESPONSE = 8043;             // Channel 6 UC ATT6X response
        public const Int32 CAL_FN_HEAD_CH7_UC_ATT6X_REL_RESPONSE = 8044;             // Channel 7 UC ATT6X response
        
        public const Int32 CAL_FN_HEAD_CH8_UC_ATT6X_REL_RESPONSE = 8045;             // Channel 8 UC ATT6X response
        /// <summary>
        /// Channel n UC temperature compensation is 8045 + n. For example, CH1 is 8046 and CH8 is
        /// 8053.
        /// </summary>
        public const Int32 CAL_FN_HEAD_CH1_UC_TEMP_COMP = 8046;             // Channel 1 UC Temperature Compensation
        public const Int32 CAL_FN_HEAD_CH2_UC_TEMP_COMP = 8047;             // Channel 2 UC Temperature Compensation
        public const Int32 CAL_FN_HEAD_CH3_UC_TEMP_COMP = 8048;             // Channel 3 UC Temperature Compensation
        public const Int32 CAL_FN_HEAD_CH4_UC_TEMP_COMP = 8049;             // Channel 4 UC Temperature Compensation
        public const Int32 CAL_FN_HEAD_CH5_UC_TEMP_COMP = 8050;             // Channel 5 UC Temperature Compensation
        public const Int32 CAL_FN_HEAD_CH6_UC_TEMP_COMP = 8051;             // Channel 6 UC Temperature Compensation
        public const Int32 CAL_FN_HEAD_CH7_UC_TEMP_COMP = 8052;             // Channel 7 UC Temperature Compensation
        public const Int32 CAL_FN_HEAD_CH8_UC_TEMP_COMP = 8053;             // Channel 8 UC Temperature Compensation
        
        /// <summary>
        /// Channel 8 sits at 8054 because 8038 is already taken by CH1 ATT6X. Computing CH1 + 7 =
        /// 8038 would select the wrong table.
        /// </summary>
        public const Int32 CAL_FN_HEAD_CH8_UC_ATT7_1_ABS_RESPONSE = 8054;  // Channel 8 UC ATT7.1 response
        /// <summary>
        /// The DC reference is 8056, 30 above the UC reference at 8026.
        /// </summary>
        public const Int32 CAL_FN_HEAD_DC_REFERENCE = 8056;                // DC Reference corrections

        /// <summary>
        /// Channel n DC attenuator flatness is 8060 + n for channels 1 to 8.
        /// </summary>
        public const Int32 CAL_FN_HEAD_CH1_DC_ATTEN_FLATNESS = 8061;            // Channel 1 DC Atten flatness
        public const Int32 CAL_FN_HEAD_CH2_DC_ATTEN_FLATNESS = 8062;            // Channel 2 DC Atten flatness
        public const Int32 CAL_FN_HEAD_CH3_DC_ATTEN_FLATNESS = 8063;            // Channel 3 DC Atten flatness
        public const Int32 CAL_FN_HEAD_CH4_DC_ATTEN_FLATNESS = 8064;            // Channel 4 DC Atten flatness
        public const Int32 CAL_FN_HEAD_CH5_DC_ATTEN_FLATNESS = 8065;            // Channel 5 DC Atten flatness
        public const Int32 CAL_FN_HEAD_CH6_DC_ATTEN_FLATNESS = 8066;            // Channel 6 DC Atten flatness
        public const Int32 CAL_FN_HEAD_CH7_DC_ATTEN_FLATNESS = 8067;            // Channel 7 DC Atten flatness
        public const Int32 CAL_FN_HEAD_CH8_DC_ATTEN_FLATNESS = 8068;             // Channel 8 DC Atten flatness
        /// <summary>
        /// Channel n DC temperature compensation is 8070 + n for channels 1 to 8.
        /// </summary>
        public const Int32 CAL_FN_HEAD_CH1_DC_TEMP_COMP = 8071;             // Channel 1 DC Temperature Compensation
        public const Int32 CAL_FN_HEAD_CH2_DC_TEMP_COMP = 8072;             // Channel 2 DC Temperature Compensation
        public const Int32 CAL_FN_HEAD_CH3_DC_TEMP_COMP = 8073;             // Channel 3 DC Temperature Compensation
        public const Int32 CAL_FN_HEAD_CH4_DC_TEMP_COMP = 8074;             // Channel 4 DC Temperature Compensation
        public const Int32 CAL_FN_HEAD_CH5_DC_TEMP_COMP = 8075;             // Channel 5 DC Temperature Compensation
        public const Int32 CAL_FN_HEAD_CH6_DC_TEMP_COMP = 8076;             // Channel 6 DC Temperature Compensation
        public const Int32 CAL_FN_HEAD_CH7_DC_TEMP_COMP = 8077;             // Channel 7 DC Temperature Compensation
        public const Int32 CAL_FN_HEAD_CH8_DC_TEMP_COMP = 8078;             // Channel 8 DC Temperature Compensation

        public const Int32 CAL_FN_HEAD_BURST_DETECTOR_RESPONSE = 8081;            // Burst detector response
        
        /// <summary>
        /// Channel n DC attenuation setting is 8090 + n. These names put CHn before HEAD, unlike
        /// the CAL_FN_HEAD_CHn groups, so a search for the CAL_FN_HEAD_ prefix will miss them.
        /// </summary>
        public const Int32 CAL_FN_CH1_HEAD_DC_ATTEN_SETTING = 8091;       // DC RF Port Attenuation max attenuation values and progression
        public const Int32 CAL_FN_CH2_HEAD_DC_ATTEN_SETTING = 8092;       // DC RF Port Attenuation max attenuation values and progression
        public const Int32 CAL_FN_CH3_HEAD_DC_ATTEN_SETTING = 8093;       // DC RF Port Attenuation max attenuation values and progression
        public const Int32 CAL_FN_CH4_HEAD_DC_ATTEN_SETTING = 8094;       // DC RF Port Attenuation max attenuation values and progression
        public const Int32 CAL_FN_CH5_HEAD_DC_ATTEN_SETTING = 8095;       // DC RF Port Attenuation max attenuation values and progression
        public const Int32 CAL_FN_CH6_HEAD_DC_ATTEN_SETTING = 8096;       // DC RF Port Attenuation max attenuation values and progression
        public const Int32 CAL_FN_CH7_HEAD_DC_ATTEN_SETTING = 8097;       // DC RF Port Attenuation max attenuation values and progression
        public const Int32 CAL_FN_CH8_HEAD_DC_ATTEN_SETTING = 8098;       // DC RF Port Attenuation max attenuation values and progression
        
        /// <summary>
        /// ATT7.1 and ATT7.2 sensitivities are adjacent, 8100 and 8101.
        /// </summary>
        public const Int32 CAL_FN_HEAD_ATT7_1_DAC_SENSITIVITY = 8100;            // ATT7.1 DAC sensitivity LSB/dB, value passed to ICUI in place of normal DAC
        public const Int32 CAL_FN_HEAD_ATT7_2_DAC_SENSITIVITY = 8101;            // ATT7.2 DAC sensitivity LSB/dB, value passed to ICUI in place of normal DAC
        /// <summary>
        /// This is a single value. The per-channel UC low power offsets are at 8141–8148.
        /// </summary>
        public const Int32 CAL_FN_HEAD_UC_LOW_POWER_MODE_OFFSET = 8105;            // Low power mode offset to Q factor between -1.0 and 0.0
        /// <summary>
        /// This is a single value. The per-channel DC high power offsets are at 8131–8138.
        /// </summary>
        public const Int32 CAL_FN_HEAD_DC_HIGH_POWER_MODE_OFFSET = 8106;            // High Power Mode Offset
        public const Int32 CAL_FN_HEAD_DC_HIGH_POWER_THRESHOLD = 8107;            // High Power Mode Threshold in dBm
        /// <summary>
        /// Channel n UC attenuator flatness is 8110 + n for channels 1 to 8.
        /// </summary>
        public const Int32 CAL_FN_HEAD_CH1_UC_ATTEN_FLATNESS = 8111;            // Channel 1 UC Attenuator Flatness value
        public const Int32 CAL_FN_HEAD_CH2_UC_ATTEN_FLATNESS = 8112;            // Channel 2 UC Attenuator Flatness value
        public const Int32 CAL_FN_HEAD_CH3_UC_ATTEN_FLATNESS = 8113;            // Channel 3 UC Attenuator Flatness value
        public const Int32 CAL_FN_HEAD_CH4_UC_ATTEN_FLATNESS = 8114;            // Channel 4 UC Attenuator Flatness value
        public const Int32 CAL_FN_HEAD_CH5_UC_ATTEN_FLATNESS = 8115;            // Channel 5 UC Attenuator Flatness value
        public const Int32 CAL_FN_HEAD_CH6_UC_ATTEN_FLATNESS = 8116;            // Channel 6 UC Attenuator Flatness value
        public const Int32 CAL_FN_HEAD_CH7_UC_ATTEN_FLATNESS = 8117;            // Channel 7 UC Attenuator Flatness value
        public const Int32 CAL_FN_HEAD_CH8_UC_ATTEN_FLATNESS = 8118;            // Channel 8 UC Attenuator Flatness value

        /// <summary>
        /// Channel n UC attenuation setting is 8120 + n for channels 1 to 8.
        /// </summary>
        public const Int32 CAL_FN_HEAD_CH1_UC_ATTEN_SETTING = 8121;            // UC RF Port Attenuation max attenuation values and progression
        public const Int32 CAL_FN_HEAD_CH2_UC_ATTEN_SETTING = 8122;            // UC RF Port Attenuation max attenuation values and progression
        public const Int32 CAL_FN_HEAD_CH3_UC_ATTEN_SETTING = 8123;            // UC RF Port Attenuation max attenuation values and progression
        public const Int32 CAL_FN_HEAD_CH4_UC_ATTEN_SETTING = 8124;            // UC RF Port Attenuation max attenuation values and progression
        public const Int32 CAL_FN_HEAD_CH5_UC_ATTEN_SETTING = 8125;            // UC RF Port Attenuation max attenuation values and progression
        public const Int32 CAL_FN_HEAD_CH6_UC_ATTEN_SETTING = 8126;            // UC RF Port Attenuation max attenuation values and progression
        public const Int32 CAL_FN_HEAD_CH7_UC_ATTEN_SETTING = 8127;            // UC RF Port Attenuation max attenuation values and progression
        public const Int32 CAL_FN_HEAD_CH8_UC_ATTEN_SETTING = 8128;            // UC RF Port Attenuation max attenuation values and progression

        /// <summary>
        /// Channel n DC high power mode offset is 8130 + n for channels 1 to 8.
        /// </summary>
        public const Int32 CAL_FN_HEAD_CH1_DC_HIGH_POWER_MODE_OFFSET = 8131;            // DC High Power Mode Offset
        public const Int32 CAL_FN_HEAD_CH2_DC_HIGH_POWER_MODE_OFFSET = 8132;            // DC High Power Mode Offset
        public const Int32 CAL_FN_HEAD_CH3_DC_HIGH_POWER_MODE_OFFSET = 8133;            // DC High Power Mode Offset
        public const Int32 CAL_FN_HEAD_CH4_DC_HIGH_POWER_MODE_OFFSET = 8134;            // DC High Power Mode Offset
        public const Int32 CAL_FN_HEAD_CH5_DC_HIGH_POWER_MODE_OFFSET = 8135;            // DC High Power Mode Offset
        public const Int32 CAL_FN_HEAD_CH6_DC_HIGH_POWER_MODE_OFFSET = 8136;            // DC High Power Mode Offset
        public const Int32 CAL_FN_HEAD_CH7_DC_HIGH_POWER_MODE_OFFSET = 8137;            // DC High Power Mode Offset
        public const Int32 CAL_FN_HEAD_CH8_DC_HIGH_POWER_MODE_OFFSET = 8138;            // DC High Power Mode Offset

        /// <summary>
        /// Channel n UC low power mode offset is 8140 + n for channels 1 to 8.
        /// </summary>
        public const Int32 CAL_FN_HEAD_CH1_UC_LOW_POWER_MODE_OFFSET = 8141;   // UC Low Power Mode Offset Ch 1
        public const Int32 CAL_FN_HEAD_CH2_UC_LOW_POWER_MODE_OFFSET = 8142;   // UC Low Power Mode Offset Ch 2
        public const Int32 CAL_FN_HEAD_CH3_UC_LOW_POWER_MODE_OFFSET = 8143;   // UC Low Power Mode Offset Ch 3
        public const Int32 CAL_FN_HEAD_CH4_UC_LOW_POWER_MODE_OFFSET = 8144;   // UC Low Power Mode Offset Ch 4
        public const Int32 CAL_FN_HEAD_CH5_UC_LOW_POWER_MODE_OFFSET = 8145;   // UC Low Power Mode Offset Ch 5
        public const Int32 CAL_FN_HEAD_CH6_UC_LOW_POWER_MODE_OFFSET = 8146;   // UC Low Power Mode Offset Ch 6
        public const Int32 CAL_FN_HEAD_CH7_UC_LOW_POWER_MODE_OFFSET = 8147;   // UC Low Power Mode Offset Ch 7
        public const Int32 CAL_FN_HEAD_CH8_UC_LOW_POWER_MODE_OFFSET = 8148;   // UC Low Power Mode Offset Ch 8

        // External Mixer
        public const Int32 CAL_FN_HEAD_DC_SEM_FLATNESS_FREQ_INDEX = 8150;                // DC SEM Flatness LO frequencies
        /// <summary>
        /// SEM LO frequencies are split between the static table 8150, this extra table 8151, and
        /// the dynamic tables at 208000–208002.
        /// </summary>
        public const Int32 CAL_FN_HEAD_DC_SEM_EXTRA_LO_FREQUENCIES = 8151;          // Table of extra LO frequencies.
        /// <summary>
        /// Channels 1 to 6 use 8151 + n, so CH1 is 8152 and CH6 is 8157. Channels 7 to 12 continue
        /// at 8161–8166, because 8158–8160 hold other tables.
        /// </summary>
        public const Int32 CAL_FN_HEAD_CH1_DC_SEM_ATTEN_RESPONSE = 8152;            // DC SEM flatness values for each attenuator
        public const Int32 CAL_FN_HEAD_CH2_DC_SEM_ATTEN_RESPONSE = 8153;            // DC SEM flatness values for each attenuator
        public const Int32 CAL_FN_HEAD_CH3_DC_SEM_ATTEN_RESPONSE = 8154;            // DC SEM flatness values for each attenuator
        public const Int32 CAL_FN_HEAD_CH4_DC_SEM_ATTEN_RESPONSE = 8155;            // DC SEM flatness values for each attenuator
        public const Int32 CAL_FN_HEAD_CH5_DC_SEM_ATTEN_RESPONSE = 8156;            // DC SEM flatness values for each attenuator
        public const Int32 CAL_FN_HEAD_CH6_DC_SEM_ATTEN_RESPONSE = 8157;            // DC SEM flatness values for each attenuator
        public const Int32 CAL_FN_HEAD_DC_IF_RELATIVE_RESPONSE = 8158;            // Relative IF response
        public const Int32 CAL_FN_HEAD_DC_TARGET_IF_DRIVE = 8159;
        public const Int32 CAL_FN_HEAD_UC_IM3_INFO_TABLE = 8160;
        /// <summary>
        /// Channel n for channels 7 to 12 is 8154 + n. For example, CH7 is 8161 and CH12 is 8166.
        /// </summary>
        public const Int32 CAL_FN_HEAD_CH7_DC_SEM_ATTEN_RESPONSE = 8161;            // DC SEM flatness values for each attenuator
        public const Int32 CAL_FN_HEAD_CH8_DC_SEM_ATTEN_RESPONSE = 8162;            // DC SEM flatness values for each attenuator
        public const Int32 CAL_FN_HEAD_CH9_DC_SEM_ATTEN_RESPONSE = 8163;            // DC SEM flatness values for each attenuator
        public const Int32 CAL_FN_HEAD_CH10_DC_SEM_ATTEN_RESPONSE = 8164;            // DC SEM flatness values for each attenuator
        public const Int32 CAL_FN_HEAD_CH11_DC_SEM_ATTEN_RESPONSE = 8165;            // DC SEM flatness values for each attenuator
        public const Int32 CAL_FN_HEAD_CH12_DC_SEM_ATTEN_RESPONSE = 8166;            // DC SEM flatness values for each attenuator
        public const Int32 CAL_FN_HEAD_UC_TARGET_IF_DRIVE = 8167;
        public const Int32 CAL_FN_HEAD_DC_TARGET_RFIN_FULL_GAIN = 8168;
        /// <summary>
        /// 8180–8183 also name the Direct Sample cable loss and LO attenuator tables in the LF IF
        /// region.
        /// </summary>
        public const Int32 CAL_FN_HEAD_DC_CABLE_LOSS = 8180;
        public const Int32 CAL_FN_HEAD_UC_CABLE_LOSS = 8181;
        public const Int32 CAL_FN_HEAD_DC_LO_ATT_SETTING = 8182;
        public const Int32 CAL_FN_HEAD_UC_LO_ATT_SETTING = 8183;
        #endregion

        #region RH LF IF Path DC Upconveter Cal files and raw data

        // IF5 and IF6 LF Path DC Upconverter Calibrations
        public const Int32 CAL_FN_HEAD_CH1_LF_IF_DC_ATTEN_RESPONSE = 8010;        // LF Path IF5 DC Attenuator Response
        /// <summary>
        /// The LF IF region restarts at 8010 and overlaps the first head region. For example, this
        /// value 8011 equals CAL_FN_HEAD_DEFAULT_LO_ATTENUATOR. Blocks here are five numbers wide.
        /// IF5 channels 1 to 4 take the first four slots, and IF6 channels 1 to 3 start five above,
        /// at the block base + 5.
        /// </summary>
        public const Int32 CAL_FN_HEAD_CH2_LF_IF_DC_ATTEN_RESPONSE = 8011;        // LF Path IF5 DC Attenuator Response
        public const Int32 CAL_FN_HEAD_CH3_LF_IF_DC_ATTEN_RESPONSE = 8012;        // LF Path IF5 DC Attenuator Response
        public const Int32 CAL_FN_HEAD_CH4_LF_IF_DC_ATTEN_RESPONSE = 8013;        // LF Path IF5 DC Attenuator Response
        /// <summary>
        /// IF6 channel n is 8014 + n, placed right after the IF5 block that starts at 8010.
        /// </summary>
        public const Int32 CAL_FN_HEAD_CH1_HF_IF_DC_ATTEN_RESPONSE = 8015;        // LF Path IF6 DC Attenuator Response
        public const Int32 CAL_FN_HEAD_CH2_HF_IF_DC_ATTEN_RESPONSE = 8016;        // LF Path IF6 DC Attenuator Response
        public const Int32 CAL_FN_HEAD_CH3_HF_IF_DC_ATTEN_RESPONSE = 8017;        // LF Path IF6 DC Attenuator Response
            
        /// <summary>
        /// TX, TXRX and IF6 TXRX attenuator-path responses start at 8020, 8025 and 8030. In each
        /// block, channel n is the block start + n − 1.
        /// </summary>
        public const Int32 CAL_FN_HEAD_CH1_LF_IF_UC_ATTEN_PATH_RESPONSE_TX = 8020;	 // LF Path IF5 TX Absolute Attenuator Path Response
        public const Int32 CAL_FN_HEAD_CH2_LF_IF_UC_ATTEN_PATH_RESPONSE_TX = 8021;	 // LF Path IF5 TX Absolute Attenuator Path Response
        public const Int32 CAL_FN_HEAD_CH3_LF_IF_UC_ATTEN_PATH_RESPONSE_TX = 8022;	 // LF Path IF5 TX Absolute Attenuator Path Response
        public const Int32 CAL_FN_HEAD_CH4_LF_IF_UC_ATTEN_PATH_RESPONSE_TX = 8023;	 // LF Path IF5 TX Absolute Attenuator Path Response

        public const Int32 CAL_FN_HEAD_CH1_LF_IF_UC_ATTEN_PATH_RESPONSE_TXRX = 8025;	 // LF Path IF5 TXRX Absolute Attenuator Path Response
        public const Int32 CAL_FN_HEAD_CH2_LF_IF_UC_ATTEN_PATH_RESPONSE_TXRX = 8026;	 // LF Path IF5 TXRX Absolute Attenuator Path Response
        public const Int32 CAL_FN_HEAD_CH3_LF_IF_UC_ATTEN_PATH_RESPONSE_TXRX = 8027;	 // LF Path IF5 TXRX Absolute Attenuator Path Response
        public const Int32 CAL_FN_HEAD_CH4_LF_IF_UC_ATTEN_PATH_RESPONSE_TXRX = 8028;	 // LF Path IF5 TXRX Absolute Attenuator Path Response
            
        public const Int32 CAL_FN_HEAD_CH1_HF_IF_UC_ATTEN_PATH_RESPONSE_TXRX = 8030;	 // LF Path IF6 TXRX Absolute Attenuator Path Response
        public const Int32 CAL_FN_HEAD_CH2_HF_IF_UC_ATTEN_PATH_RESPONSE_TXRX = 8031;	 // LF Path IF6 TXRX Absolute Attenuator Path Response
        public const Int32 CAL_FN_HEAD_CH3_HF_IF_UC_ATTEN_PATH_RESPONSE_TXRX = 8032;	 // LF Path IF6 TXRX Absolute Attenuator Path Response
            
        /// <summary>
        /// Amplifier-path blocks follow the same layout at 8035, 8040 and 8045.
        /// </summary>
        public const Int32 CAL_FN_HEAD_CH1_LF_IF_UC_AMP_PATH_RESPONSE_TX = 8035;	 // LF Path IF5 TX Absolute Amplifier Path Response
        public const Int32 CAL_FN_HEAD_CH2_LF_IF_UC_AMP_PATH_RESPONSE_TX = 8036;	 // LF Path IF5 TX Absolute Amplifier Path Response
        public const Int32 CAL_FN_HEAD_CH3_LF_IF_UC_AMP_PATH_RESPONSE_TX = 8037;	 // LF Path IF5 TX Absolute Amplifier Path Response
        public const Int32 CAL_FN_HEAD_CH4_LF_IF_UC_AMP_PATH_RESPONSE_TX = 8038;	 // LF Path IF5 TX Absolute Amplifier Path Response

        public const Int32 CAL_FN_HEAD_CH1_LF_IF_UC_AMP_PATH_RESPONSE_TXRX = 8040;		 // LF Path IF5 TXRX Absolute Amplifier Path Response
        public const Int32 CAL_FN_HEAD_CH2_LF_IF_UC_AMP_PATH_RESPONSE_TXRX = 8041;		 // LF Path IF5 TXRX Absolute Amplifier Path Response
        public const Int32 CAL_FN_HEAD_CH3_LF_IF_UC_AMP_PATH_RESPONSE_TXRX = 8042;		 // LF Path IF5 TXRX Absolute Amplifier Path Response
        public const Int32 CAL_FN_HEAD_CH4_LF_IF_UC_AMP_PATH_RESPONSE_TXRX = 8043;		 // LF Path IF5 TXRX Absolute Amplifier Path Response
            
        public const Int32 CAL_FN_HEAD_CH1_HF_IF_UC_AMP_PATH_RESPONSE_TXRX = 8045;		 // LF Path IF6 TXRX Absolute Amplifier Path Response
        public const Int32 CAL_FN_HEAD_CH2_HF_IF_UC_AMP_PATH_RESPONSE_TXRX = 8046;		 // LF Path IF6 TXRX Absolute Amplifier Path Response
        public const Int32 CAL_FN_HEAD_CH3_HF_IF_UC_AMP_PATH_RESPONSE_TXRX = 8047;		 // LF Path IF6 TXRX Absolute Amplifier Path Response
        
        /// <summary>
        /// Only IF5 channels 1 to 4 have an ATT7.1 relative response here.
        /// </summary>
        public const Int32 CAL_FN_HEAD_CH1_LF_IF_UC_ATT7_1_REL_RESPONSE = 8050;	 // LF Path IF5 UC ATT7.1 Relative response
        public const Int32 CAL_FN_HEAD_CH2_LF_IF_UC_ATT7_1_REL_RESPONSE = 8051;	 // LF Path IF5 UC ATT7.1 Relative response
        public const Int32 CAL_FN_HEAD_CH3_LF_IF_UC_ATT7_1_REL_RESPONSE = 8052;	 // LF Path IF5 UC ATT7.1 Relative response
        public const Int32 CAL_FN_HEAD_CH4_LF_IF_UC_ATT7_1_REL_RESPONSE = 8053;	 // LF Path IF5 UC ATT7.1 Relative response
            
        /// <summary>
        /// Frequency indexes are 8055–8058, ordered IF5 DC, IF5 UC, IF6 DC, IF6 UC. The same path
        /// order is used for the channel definitions at 8130–8133.
        /// </summary>
        public const Int32 CAL_FN_HEAD_LF_IF_DC_FLATNESS_FREQ_INDEX = 8055;		 // LF Path IF5 DC Path frequency index
        public const Int32 CAL_FN_HEAD_LF_IF_UC_FLATNESS_FREQ_INDEX = 8056;		 // LF Path IF5 UC Path frequency index
        public const Int32 CAL_FN_HEAD_HF_IF_DC_FLATNESS_FREQ_INDEX = 8057;		 // LF Path IF6 DC Path frequency index
        public const Int32 CAL_FN_HEAD_HF_IF_UC_FLATNESS_FREQ_INDEX = 8058;		 // LF Path IF6 UC Path frequency index
        public const Int32 CAL_FN_HEAD_LF_IF_CABLE_ALIGNMENT_INDEX = 8059;			// LF Path IF5 If port cable alignment
        public const Int32 CAL_FN_HEAD_HF_IF_CABLE_ALIGNMENT_INDEX = 8060;			// LF Path IF6 If port cable alignment
            
        /// <summary>
        /// Low power offsets use the five-wide layout, with blocks at 8065, 8070 and 8075.
        /// </summary>
        public const Int32 CAL_FN_HEAD_CH1_LF_IF_UC_LOW_POWER_OFFSET_TX = 8065;		 // LF Path IF5 TX  UC Low Power Mode Offset Ch 1
        public const Int32 CAL_FN_HEAD_CH2_LF_IF_UC_LOW_POWER_OFFSET_TX = 8066;		 // LF Path IF5 TX  UC Low Power Mode Offset Ch 2
        public const Int32 CAL_FN_HEAD_CH3_LF_IF_UC_LOW_POWER_OFFSET_TX = 8067;		 // LF Path IF5 TX  UC Low Power Mode Offset Ch 3
        public const Int32 CAL_FN_HEAD_CH4_LF_IF_UC_LOW_POWER_OFFSET_TX = 8068;		 // LF Path IF5 TX  UC Low Power Mode Offset Ch 4
            
        public const Int32 CAL_FN_HEAD_CH1_LF_IF_UC_LOW_POWER_OFFSET_TXRX = 8070;		 // LF Path IF5 TXRX  UC Low Power Mode Offset Ch 1
        public const Int32 CAL_FN_HEAD_CH2_LF_IF_UC_LOW_POWER_OFFSET_TXRX = 8071;		 // LF Path IF5 TXRX  UC Low Power Mode Offset Ch 2
        public const Int32 CAL_FN_HEAD_CH3_LF_IF_UC_LOW_POWER_OFFSET_TXRX = 8072;		 // LF Path IF5 TXRX  UC Low Power Mode Offset Ch 3
        public const Int32 CAL_FN_HEAD_CH4_LF_IF_UC_LOW_POWER_OFFSET_TXRX = 8073;		 // LF Path IF5 TXRX  UC Low Power Mode Offset Ch 4
            
        public const Int32 CAL_FN_HEAD_CH1_HF_IF_UC_LOW_POWER_OFFSET_TXRX = 8075;		 // LF Path IF6 TXRX  UC Low Power Mode Offset Ch 1
        public const Int32 CAL_FN_HEAD_CH2_HF_IF_UC_LOW_POWER_OFFSET_TXRX = 8076;		 // LF Path IF6 TXRX  UC Low Power Mode Offset Ch 2
        public const Int32 CAL_FN_HEAD_CH3_HF_IF_UC_LOW_POWER_OFFSET_TXRX = 8077;		 // LF Path IF6 TXRX  UC Low Power Mode Offset Ch 3
            
        /// <summary>
        /// UC temperature compensation uses 8080 for IF5 and 8085 for IF6. DC temperature
        /// compensation follows at 8090 and 8095.
        /// </summary>
        public const Int32 CAL_FN_HEAD_CH1_LF_IF_UC_TEMP_COMP = 8080;		 // LF Path IF5 UC Temperature Compensation
        public const Int32 CAL_FN_HEAD_CH2_LF_IF_UC_TEMP_COMP = 8081;		 // LF Path IF5 UC Temperature Compensation
        public const Int32 CAL_FN_HEAD_CH3_LF_IF_UC_TEMP_COMP = 8082;		 // LF Path IF5 UC Temperature Compensation
        public const Int32 CAL_FN_HEAD_CH4_LF_IF_UC_TEMP_COMP = 8083;		 // LF Path IF5 UC Temperature Compensation
            
        public const Int32 CAL_FN_HEAD_CH1_HF_IF_UC_TEMP_COMP = 8085;		 // LF Path IF6 UC Temperature Compensation
        public const Int32 CAL_FN_HEAD_CH2_HF_IF_UC_TEMP_COMP = 8086;		 // LF Path IF6 UC Temperature Compensation
        public const Int32 CAL_FN_HEAD_CH3_HF_IF_UC_TEMP_COMP = 8087;		 // LF Path IF6 UC Temperature Compensation
            
        public const Int32 CAL_FN_HEAD_CH1_LF_IF_DC_TEMP_COMP = 8090;		 // LF Path IF5 DC Temperature Compensation
        public const Int32 CAL_FN_HEAD_CH2_LF_IF_DC_TEMP_COMP = 8091;		 // LF Path IF5 DC Temperature Compensation
        public const Int32 CAL_FN_HEAD_CH3_LF_IF_DC_TEMP_COMP = 8092;		 // LF Path IF5 DC Temperature Compensation
        public const Int32 CAL_FN_HEAD_CH4_LF_IF_DC_TEMP_COMP = 8093;		 // LF Path IF5 DC Temperature Compensation
            
        public const Int32 CAL_FN_HEAD_CH1_HF_IF_DC_TEMP_COMP = 8095;		 // LF Path IF6 DC Temperature Compensation
        public const Int32 CAL_FN_HEAD_CH2_HF_IF_DC_TEMP_COMP = 8096;		 // LF Path IF6 DC Temperature Compensation
        public const Int32 CAL_FN_HEAD_CH3_HF_IF_DC_TEMP_COMP = 8097;		 // LF Path IF6 DC Temperature Compensation
            
        /// <summary>
        /// 8100 and 8101 here also name the ATT7.1 and ATT7.2 DAC sensitivities in the first head
        /// region.
        /// </summary>
        public const Int32 CAL_FN_HEAD_LF_IF_UC_REFERENCE = 8100;		 // LF Path IF5 UC Reference corrections with compensation
        public const Int32 CAL_FN_HEAD_LF_IF_DC_REFERENCE = 8101;		 // LF Path IF5 DC Reference corrections
        public const Int32 CAL_FN_HEAD_HF_IF_UC_REFERENCE = 8102;		 // LF Path IF6 UC Reference corrections with compensation
            
        public const Int32 CAL_FN_HEAD_LF_IF_DC_FE_REFERENCE_PWR_PK = 8103;		 // LF Path IF5 DC Front End Dual Detector PK Reference Power
        public const Int32 CAL_FN_HEAD_HF_IF_DC_FE_REFERENCE_PWR_PK = 8104;		 // LF Path IF6 DC Front End Dual Detector PK Reference Power

        /// <summary>
        /// 8105 also names CAL_FN_HEAD_UC_LOW_POWER_MODE_OFFSET in the first head region.
        /// </summary>
        public const Int32 CAL_FN_HEAD_DS_UC_REFERENCE_POWER = 8105;		 // Direct Sample UC Reference power corrections
            
        /// <summary>
        /// DC attenuation settings use 8110 for IF5 and 8115 for IF6, with channel n at the block
        /// start + n − 1.
        /// </summary>
        public const Int32 CAL_FN_HEAD_CH1_LF_IF_DC_ATTEN_SETTING = 8110;	 // LF Path IF5 DC RF Port Attenuation max attenuation values and passoff
        public const Int32 CAL_FN_HEAD_CH2_LF_IF_DC_ATTEN_SETTING = 8111;	 // LF Path IF5 DC RF Port Attenuation max attenuation values and progression
        public const Int32 CAL_FN_HEAD_CH3_LF_IF_DC_ATTEN_SETTING = 8112;	 // LF Path IF5 DC RF Port Attenuation max attenuation values and progression
        public const Int32 CAL_FN_HEAD_CH4_LF_IF_DC_ATTEN_SETTING = 8113;	 // LF Path IF5 DC RF Port Attenuation max attenuation values and progression
            
        public const Int32 CAL_FN_HEAD_CH1_HF_IF_DC_ATTEN_SETTING = 8115;	 // LF Path IF6 DC RF Port Attenuation max attenuation values and passoff
        public const Int32 CAL_FN_HEAD_CH2_HF_IF_DC_ATTEN_SETTING = 8116;	 // LF Path IF6 DC RF Port Attenuation max attenuation values and progression
        public const Int32 CAL_FN_HEAD_CH3_HF_IF_DC_ATTEN_SETTING = 8117;	 // LF Path IF6 DC RF Port Attenuation max attenuation values and progression
            
        /// <summary>
        /// Direct Sample DAC sensitivities are 8120–8124 and run in attenuator order from ATT7.3 to
        /// ATT7.7.
        /// </summary>
        public const Int32 CAL_FN_HEAD_DS_UC_ATT7_3_DAC_SENSITIVITY = 8120;	 // Direct Sample ATT7.3 DAC sensitivity LSB/dB, value passed to ICUI in place of normal DAC
        public const Int32 CAL_FN_HEAD_DS_UC_ATT7_4_DAC_SENSITIVITY = 8121;	 // Direct Sample ATT7.4 DAC sensitivity LSB/dB, value passed to ICUI in place of normal DAC
        public const Int32 CAL_FN_HEAD_DS_DC_ATT7_5_DAC_SENSITIVITY = 8122;	 // Direct Sample ATT7.5 DAC sensitivity LSB/dB, value passed to ICUI in place of normal DAC
        public const Int32 CAL_FN_HEAD_DS_DC_ATT7_6_DAC_SENSITIVITY = 8123;	 // Direct Sample ATT7.6 DAC sensitivity LSB/dB, value passed to ICUI in place of normal DAC
        public const Int32 CAL_FN_HEAD_DS_DC_ATT7_7_DAC_SENSITIVITY = 8124;	 // Direct Sample ATT7.7 DAC sensitivity LSB/dB, value passed to ICUI in place of normal DAC
            
        public const Int32 CAL_FN_HEAD_DS_UC_AMP_PATH_SETTING = 8125;	 // Direct Sample UC Amplifier configuration
        public const Int32 CAL_FN_HEAD_DS_UC_ATTEN_PATH_SETTING = 8126;	 // Direct Sample UC Attenuator configuration
            
        public const Int32 CAL_FN_HEAD_LF_IF_DC_CHANNEL_DEFINITION = 8130;	 // LF Path IF5 DC Channel Definition
        public const Int32 CAL_FN_HEAD_LF_IF_UC_CHANNEL_DEFINITION = 8131;	 // LF Path IF5 UC Channel Definition
        public const Int32 CAL_FN_HEAD_HF_IF_DC_CHANNEL_DEFINITION = 8132;	 // LF Path IF6 DC Channel Definition
        public const Int32 CAL_FN_HEAD_HF_IF_UC_CHANNEL_DEFINITION = 8133;	 // LF Path IF6 UC Channel Definition
            
        /// <summary>
        /// These four are paired per path: IF5 power and drive at 8139/8140, then IF6 at 8141/8142.
        /// </summary>
        public const Int32 CAL_FN_HEAD_LF_IF_LO_POWER = 8139;		 // LO power that corresponds to 200.0 DAC for IF5
        public const Int32 CAL_FN_HEAD_LF_IF_LO_DRIVE = 8140;		 // LO drive for maximum leveling for IF5
        public const Int32 CAL_FN_HEAD_HF_IF_LO_POWER = 8141;		 // LO power that corresponds to 200.0 DAC for IF6
        public const Int32 CAL_FN_HEAD_HF_IF_LO_DRIVE = 8142;		 // LO drive for maximum leveling for IF6
            
        public const Int32 CAL_FN_HEAD_LF_IF_DEFAULT_LO_ATTENUATOR = 8143;	 // LF Path IF5 UC and DC LO attenuator default setting
        public const Int32 CAL_FN_HEAD_HF_IF_DEFAULT_LO_ATTENUATOR = 8144;	 // LF Path IF6 UC and DC LO attenuator default setting
            
        /// <summary>
        /// Direct Sample attenuator defaults occupy 8145–8152. 8148 holds a maximum setting rather
        /// than a default.
        /// </summary>
        public const Int32 CAL_FN_HEAD_DS_UC_ATT6_1_DEFAULT = 8145;	 // Default state for ATT6.1
        public const Int32 CAL_FN_HEAD_DS_UC_ATT6_2_DEFAULT = 8146;	 // Default state for ATT6.2
        public const Int32 CAL_FN_HEAD_DS_UC_ATT7_1_DEFAULT = 8147;	 // Default state for ATT7.1
        public const Int32 CAL_FN_HEAD_DS_UC_ATT7_2_SETTING = 8148;	 // Max setting for ATT7.2
        public const Int32 CAL_FN_HEAD_DS_DC_ATT7_6_DEFAULT = 8149;	 // Default state for ATT7.6
        public const Int32 CAL_FN_HEAD_DS_DC_ATT7_7_DEFAULT = 8150;	 // Default state for ATT7.7
        public const Int32 CAL_FN_HEAD_DS_DC_ATT7_8_DEFAULT = 8151;	 // Default state for ATT7.8
        public const Int32 CAL_FN_HEAD_DS_DC_ATT6_3_DEFAULT = 8152;	 // Default state for ATT6.3
            
        public const Int32 CAL_FN_HEAD_DS_UC_IF_TARGET_PK_POWER = 8155;	 // Target IF power
        public const Int32 CAL_FN_HEAD_DS_ATTEN_P1DB_BACKOFF = 8156;
            
        /// <summary>
        /// 8180–8183 are the same values as CAL_FN_HEAD_DC_CABLE_LOSS through
        /// CAL_FN_HEAD_UC_LO_ATT_SETTING in the first head region.
        /// </summary>
        public const Int32 CAL_FN_HEAD_DS_DC_CABLE_LOSS = 8180;		 // Direct Sample DC cable loss
        public const Int32 CAL_FN_HEAD_DS_UC_CABLE_LOSS = 8181;		 // Direct Sample UC cable loss
        public const Int32 CAL_FN_HEAD_DS_DC_LO_ATT_SETTING = 8182;		 // Direct Sample DC LO attenuator setting
        public const Int32 CAL_FN_HEAD_DS_UC_LO_ATT_SETTING = 8183;		 // Direct Sample UC LO attenuator setting
            
        #endregion
            
        #region RH DB Path DC Upconveter Cal files and raw data
        // DB Path IF5 and IF6 DC Upconverter Calibrations (FS, Cpl and FC options)

        public const Int32 CAL_FN_HEAD_DB_CH1_ATT_MOD_ABS_RESPONSE = 8010;	 // DB DC Path IF5/6 Module Absolute Response Ch1
        /// <summary>
        /// The DB region restarts at 8010 again. Each per-channel block covers ten channels with
        /// CH1 on the block start, so CHn = start + n − 1, and CH10 here is 8019. The first head
        /// region differs: there CH1 is on start + 1.
        /// </summary>
        public const Int32 CAL_FN_HEAD_DB_CH2_ATT_MOD_ABS_RESPONSE = 8011;	 // DB DC Path IF5/6 Module Absolute Response Ch2
        public const Int32 CAL_FN_HEAD_DB_CH3_ATT_MOD_ABS_RESPONSE = 8012;	 // DB DC Path IF5/6 Module Absolute Response Ch3
        public const Int32 CAL_FN_HEAD_DB_CH4_ATT_MOD_ABS_RESPONSE = 8013;	 // DB DC Path IF5/6 Module Absolute Response Ch4
        public const Int32 CAL_FN_HEAD_DB_CH5_ATT_MOD_ABS_RESPONSE = 8014;	 // DB DC Path IF5/6 Module Absolute Response Ch5
        public const Int32 CAL_FN_HEAD_DB_CH6_ATT_MOD_ABS_RESPONSE = 8015;	 // DB DC Path IF5/6 Module Absolute Response Ch6
        public const Int32 CAL_FN_HEAD_DB_CH7_ATT_MOD_ABS_RESPONSE = 8016;	 // DB DC Path IF5/6 Module Absolute Response Ch7
        public const Int32 CAL_FN_HEAD_DB_CH8_ATT_MOD_ABS_RESPONSE = 8017;	 // DB DC Path IF5/6 Module Absolute Response Ch8
        public const Int32 CAL_FN_HEAD_DB_CH9_ATT_MOD_ABS_RESPONSE = 8018;	 // DB DC Path IF5/6 Module Absolute Response Ch9
        public const Int32 CAL_FN_HEAD_DB_CH10_ATT_MOD_ABS_RESPONSE = 8019;	 // DB DC Path IF5/6 Module Absolute Response Ch10
        /// <summary>
        /// Demodulator absolute responses for channels 1 to 10 start at 8030.
        /// </summary>
        public const Int32 CAL_FN_HEAD_DB_CH1_ATT_DEMOD_ABS_RESPONSE = 8030;	 // DB DC Path IF5/6 Module Absolute Response Ch1
        public const Int32 CAL_FN_HEAD_DB_CH2_ATT_DEMOD_ABS_RESPONSE = 8031;	 // DB DC Path IF5/6 Module Absolute Response Ch2
        public const Int32 CAL_FN_HEAD_DB_CH3_ATT_DEMOD_ABS_RESPONSE = 8032;	 // DB DC Path IF5/6 Module Absolute Response Ch3
        public const Int32 CAL_FN_HEAD_DB_CH4_ATT_DEMOD_ABS_RESPONSE = 8033;	 // DB DC Path IF5/6 Module Absolute Response Ch4
        public const Int32 CAL_FN_HEAD_DB_CH5_ATT_DEMOD_ABS_RESPONSE = 8034;	 // DB DC Path IF5/6 Module Absolute Response Ch5
        public const Int32 CAL_FN_HEAD_DB_CH6_ATT_DEMOD_ABS_RESPONSE = 8035;	 // DB DC Path IF5/6 Module Absolute Response Ch6
        public const Int32 CAL_FN_HEAD_DB_CH7_ATT_DEMOD_ABS_RESPONSE = 8036;	 // DB DC Path IF5/6 Module Absolute Response Ch7
        public const Int32 CAL_FN_HEAD_DB_CH8_ATT_DEMOD_ABS_RESPONSE = 8037;	 // DB DC Path IF5/6 Module Absolute Response Ch8
        public const Int32 CAL_FN_HEAD_DB_CH9_ATT_DEMOD_ABS_RESPONSE = 8038;	 // DB DC Path IF5/6 Module Absolute Response Ch9
        public const Int32 CAL_FN_HEAD_DB_CH10_ATT_DEMOD_ABS_RESPONSE = 8039;	 // DB DC Path IF5/6 Module Absolute Response Ch10
        /// <summary>
        /// TX relative responses for channels 1 to 10 start at 8050. RX relative responses follow
        /// at 8070.
        /// </summary>
        public const Int32 CAL_FN_HEAD_DB_CH1_ATT_TX_REL_RESPONSE = 8050;	 // DB DC Path IF5/6 TX Relative Attenuation Solid State Channel 1 Response
        public const Int32 CAL_FN_HEAD_DB_CH2_ATT_TX_REL_RESPONSE = 8051;	 // DB DC Path IF5/6 TX Relative Attenuation Solid State Channel 2 Response
        public const Int32 CAL_FN_HEAD_DB_CH3_ATT_TX_REL_RESPONSE = 8052;	 // DB DC Path IF5/6 TX Relative Attenuation Solid State Channel 3 Response
        public const Int32 CAL_FN_HEAD_DB_CH4_ATT_TX_REL_RESPONSE = 8053;	 // DB DC Path IF5/6 TX Relative Attenuation Solid State Channel 4 Response
        public const Int32 CAL_FN_HEAD_DB_CH5_ATT_TX_REL_RESPONSE = 8054;	 // DB DC Path IF5/6 TX Relative Attenuation Solid State Channel 5 Response
        public const Int32 CAL_FN_HEAD_DB_CH6_ATT_TX_REL_RESPONSE = 8055;	 // DB DC Path IF5/6 TX Relative Attenuation Solid State Channel 6 Response
        public const Int32 CAL_FN_HEAD_DB_CH7_ATT_TX_REL_RESPONSE = 8056;	 // DB DC Path IF5/6 TX Relative Attenuation Solid State Channel 7 Response
        public const Int32 CAL_FN_HEAD_DB_CH8_ATT_TX_REL_RESPONSE = 8057;	 // DB DC Path IF5/6 TX Relative Attenuation Solid State Channel 8 Response
        public const Int32 CAL_FN_HEAD_DB_CH9_ATT_TX_REL_RESPONSE = 8058;	 // DB DC Path IF5/6 TX Relative Attenuation Solid State Channel 9 Response
        public const Int32 CAL_FN_HEAD_DB_CH10_ATT_TX_REL_RESPONSE = 8059;	 // DB DC Path IF5/6 TX Relative Attenuation Solid State Channel 10 Response
        public const Int32 CAL_FN_HEAD_DB_CH1_ATT_RX_REL_RESPONSE = 8070;	 // DB DC Path IF5/6 RX Relative Attenuation Solid State Channel 1 Response
        public const Int32 CAL_FN_HEAD_DB_CH2_ATT_RX_REL_RESPONSE = 8071;	 // DB DC Path IF5/6 RX Relative Attenuation Solid State Channel 2 Response
        public const Int32 CAL_FN_HEAD_DB_CH3_ATT_RX_REL_RESPONSE = 8072;	 // DB DC Path IF5/6 RX Relative Attenuation Solid State Channel 3 Response
        public const Int32 CAL_FN_HEAD_DB_CH4_ATT_RX_REL_RESPONSE = 8073;	 // DB DC Path IF5/6 RX Relative Attenuation Solid State Channel 4 Response
        public const Int32 CAL_FN_HEAD_DB_CH5_ATT_RX_REL_RESPONSE = 8074;	 // DB DC Path IF5/6 RX Relative Attenuation Solid State Channel 5 Response
        public const Int32 CAL_FN_HEAD_DB_CH6_ATT_RX_REL_RESPONSE = 8075;	 // DB DC Path IF5/6 RX Relative Attenuation Solid State Channel 6 Response
        public const Int32 CAL_FN_HEAD_DB_CH7_ATT_RX_REL_RESPONSE = 8076;	 // DB DC Path IF5/6 RX Relative Attenuation Solid State Channel 7 Response
        public const Int32 CAL_FN_HEAD_DB_CH8_ATT_RX_REL_RESPONSE = 8077;	 // DB DC Path IF5/6 RX Relative Attenuation Solid State Channel 8 Response
        public const Int32 CAL_FN_HEAD_DB_CH9_ATT_RX_REL_RESPONSE = 8078;	 // DB DC Path IF5/6 RX Relative Attenuation Solid State Channel 9 Response
        public const Int32 CAL_FN_HEAD_DB_CH10_ATT_RX_REL_RESPONSE = 8079;	 // DB DC Path IF5/6 RX Relative Attenuation Solid State Channel 10 Response
        /// <summary>
        /// 8090–8102 hold single-value DB tables between the per-channel blocks.
        /// </summary>
        public const Int32 CAL_FN_HEAD_DB_UC_FLATNESS_FREQ_INDEX = 8090;		 // DB DC Path IF5/6 TX Path Filter frequency index
        public const Int32 CAL_FN_HEAD_DB_DC_FLATNESS_FREQ_INDEX = 8091;		 // DB DC Path IF5/6  RX Path Filter frequency index
        public const Int32 CAL_FN_HEAD_DB_ATT_MOD_DAC_SENSITIVITY = 8092;	 // DB DC Path IF5/6 Module Attenuator DAC sensitivity LSB/dB
        public const Int32 CAL_FN_HEAD_DB_ATT_DEMOD_DAC_SENSITIVITY = 8093;	 // DB DC Path IF5/6 Demodulator Attenuator DAC sensitivity LSB/dB
        public const Int32 CAL_FN_HEAD_DB_UC_CHANNEL_DEFINITION = 8094;	 // DB DC Path IF5/6 TX Channel Definition
        public const Int32 CAL_FN_HEAD_DB_DC_CHANNEL_DEFINITION = 8095;	 // DB DC Path IF5/6 RX Channel Definition
        public const Int32 CAL_FN_HEAD_DB_LO_POWER = 8096;		 // DB DC Path IF5/6 LO power that corresponds to max DAC value
        public const Int32 CAL_FN_HEAD_DB_ATT_MOD_MIN = 8097;		 // DB DC Path IF5/6 Module Attenuation minimum setting
        public const Int32 CAL_FN_HEAD_DB_ATT_DEMOD_MIN = 8098;		 // DB DC Path IF5/6 Demodulator Attenuation minimum setting
        public const Int32 CAL_FN_HEAD_DB_UC_TARGET_IF_DRIVE_PK = 8099;		 // DB DC Path IF5/6 UC Target IF Drive in Peak Power Mode
        public const Int32 CAL_FN_HEAD_DB_DC_FE_REFERENCE_PWR_PK = 8100;		 // DB DC Path IF5/6 DC Front End Dual Detector PK Reference Power
        public const Int32 CAL_FN_HEAD_DB_IF_CABLE_ALIGNMENT_INDEX = 8101;		 // DB DC Path IF5/6 If port cable alignment
        public const Int32 CAL_FN_HEAD_DB_DEFAULT_LO_ATTEN = 8102;		 // DB DC Path IF5/6 default LO power setting
        /// <summary>
        /// UC flatness starts at 8110 and UC attenuation setting at 8130. DC flatness follows at
        /// 8150 and DC setting at 8170. Each block covers channels 1 to 10.
        /// </summary>
        public const Int32 CAL_FN_HEAD_DB_CH1_UC_ATTEN_FLATNESS = 8110;	 // DB DC Path IF5/6 UC Attenuator path Flatness value
        public const Int32 CAL_FN_HEAD_DB_CH2_UC_ATTEN_FLATNESS = 8111;	 // DB DC Path IF5/6 UC Attenuator path Flatness value
        public const Int32 CAL_FN_HEAD_DB_CH3_UC_ATTEN_FLATNESS = 8112;	 // DB DC Path IF5/6 UC Attenuator path Flatness value
        public const Int32 CAL_FN_HEAD_DB_CH4_UC_ATTEN_FLATNESS = 8113;	 // DB DC Path IF5/6 UC Attenuator path Flatness value
        public const Int32 CAL_FN_HEAD_DB_CH5_UC_ATTEN_FLATNESS = 8114;	 // DB DC Path IF5/6 UC Attenuator path Flatness value
        public const Int32 CAL_FN_HEAD_DB_CH6_UC_ATTEN_FLATNESS = 8115;	 // DB DC Path IF5/6 UC Attenuator path Flatness value
        public const Int32 CAL_FN_HEAD_DB_CH7_UC_ATTEN_FLATNESS = 8116;	 // DB DC Path IF5/6 UC Attenuator path Flatness value
        public const Int32 CAL_FN_HEAD_DB_CH8_UC_ATTEN_FLATNESS = 8117;	 // DB DC Path IF5/6 UC Attenuator path Flatness value
        public const Int32 CAL_FN_HEAD_DB_CH9_UC_ATTEN_FLATNESS = 8118;	 // DB DC Path IF5/6 UC Attenuator path Flatness value
        public const Int32 CAL_FN_HEAD_DB_CH10_UC_ATTEN_FLATNESS = 8119;	 // DB DC Path IF5/6 UC Attenuator path Flatness value
        public const Int32 CAL_FN_HEAD_DB_CH1_UC_ATTEN_SETTING = 8130;	 // DB DC Path IF5/6 UC attenuator path absolute atten setting for progression	Opt Cpl
        public const Int32 CAL_FN_HEAD_DB_CH2_UC_ATTEN_SETTING = 8131;	 // DB DC Path IF5/6 UC attenuator path absolute atten setting for progression	Opt Cpl
        public const Int32 CAL_FN_HEAD_DB_CH3_UC_ATTEN_SETTING = 8132;	 // DB DC Path IF5/6 UC attenuator path absolute atten setting for progression	Opt Cpl
        public const Int32 CAL_FN_HEAD_DB_CH4_UC_ATTEN_SETTING = 8133;	 // DB DC Path IF5/6 UC attenuator path absolute atten setting for progression	Opt Cpl
        public const Int32 CAL_FN_HEAD_DB_CH5_UC_ATTEN_SETTING = 8134;	 // DB DC Path IF5/6 UC attenuator path absolute atten setting for progression	Opt Cpl
        public const Int32 CAL_FN_HEAD_DB_CH6_UC_ATTEN_SETTING = 8135;	 // DB DC Path IF5/6 UC attenuator path absolute atten setting for progression	Opt Cpl
        public const Int32 CAL_FN_HEAD_DB_CH7_UC_ATTEN_SETTING = 8136;	 // DB DC Path IF5/6 UC attenuator path absolute atten setting for progression	Opt Cpl
        public const Int32 CAL_FN_HEAD_DB_CH8_UC_ATTEN_SETTING = 8137;	 // DB DC Path IF5/6 UC attenuator path absolute atten setting for progression	Opt Cpl
        public const Int32 CAL_FN_HEAD_DB_CH9_UC_ATTEN_SETTING = 8138;	 // DB DC Path IF5/6 UC attenuator path absolute atten setting for progression	Opt Cpl
        public const Int32 CAL_FN_HEAD_DB_CH10_UC_ATTEN_SETTING = 8139;	 // DB DC Path IF5/6 UC attenuator path absolute atten setting for progression	Opt Cpl
        public const Int32 CAL_FN_HEAD_DB_CH1_DC_ATTEN_FLATNESS = 8150;	 // DB DC Path IF5/6 DC Attenuator path Flatness value
        public const Int32 CAL_FN_HEAD_DB_CH2_DC_ATTEN_FLATNESS = 8151;	 // DB DC Path IF5/6 DC Attenuator path Flatness value
        public const Int32 CAL_FN_HEAD_DB_CH3_DC_ATTEN_FLATNESS = 8152;	 // DB DC Path IF5/6 DC Attenuator path Flatness value
        public const Int32 CAL_FN_HEAD_DB_CH4_DC_ATTEN_FLATNESS = 8153;	 // DB DC Path IF5/6 DC Attenuator path Flatness value
        public const Int32 CAL_FN_HEAD_DB_CH5_DC_ATTEN_FLATNESS = 8154;	 // DB DC Path IF5/6 DC Attenuator path Flatness value
        public const Int32 CAL_FN_HEAD_DB_CH6_DC_ATTEN_FLATNESS = 8155;	 // DB DC Path IF5/6 DC Attenuator path Flatness value
        public const Int32 CAL_FN_HEAD_DB_CH7_DC_ATTEN_FLATNESS = 8156;	 // DB DC Path IF5/6 DC Attenuator path Flatness value
        public const Int32 CAL_FN_HEAD_DB_CH8_DC_ATTEN_FLATNESS = 8157;	 // DB DC Path IF5/6 DC Attenuator path Flatness value
        public const Int32 CAL_FN_HEAD_DB_CH9_DC_ATTEN_FLATNESS = 8158;	 // DB DC Path IF5/6 DC Attenuator path Flatness value
        public const Int32 CAL_FN_HEAD_DB_CH10_DC_ATTEN_FLATNESS = 8159;	 // DB DC Path IF5/6 DC Attenuator path Flatness value
        public const Int32 CAL_FN_HEAD_DB_CH1_DC_ATTEN_SETTING = 8170;	 // DB DC Path IF5/6 DC attenuator path absolute atten setting for progression	Opt Cpl
        public const Int32 CAL_FN_HEAD_DB_CH2_DC_ATTEN_SETTING = 8171;	 // DB DC Path IF5/6 DC attenuator path absolute atten setting for progression	Opt Cpl
        public const Int32 CAL_FN_HEAD_DB_CH3_DC_ATTEN_SETTING = 8172;	 // DB DC Path IF5/6 DC attenuator path absolute atten setting for progression	Opt Cpl
        public const Int32 CAL_FN_HEAD_DB_CH4_DC_ATTEN_SETTING = 8173;	 // DB DC Path IF5/6 DC attenuator path absolute atten setting for progression	Opt Cpl
        public const Int32 CAL_FN_HEAD_DB_CH5_DC_ATTEN_SETTING = 8174;	 // DB DC Path IF5/6 DC attenuator path absolute atten setting for progression	Opt Cpl
        public const Int32 CAL_FN_HEAD_DB_CH6_DC_ATTEN_SETTING = 8175;	 // DB DC Path IF5/6 DC attenuator path absolute atten setting for progression	Opt Cpl
        public const Int32 CAL_FN_HEAD_DB_CH7_DC_ATTEN_SETTING = 8176;	 // DB DC Path IF5/6 DC attenuator path absolute atten setting for progression	Opt Cpl
        public const Int32 CAL_FN_HEAD_DB_CH8_DC_ATTEN_SETTING = 8177;	 // DB DC Path IF5/6 DC attenuator path absolute atten setting for progression	Opt Cpl
        public const Int32 CAL_FN_HEAD_DB_CH9_DC_ATTEN_SETTING = 8178;	 // DB DC Path IF5/6 DC attenuator path absolute atten setting for progression	Opt Cpl
        public const Int32 CAL_FN_HEAD_DB_CH10_DC_ATTEN_SETTING = 8179;		 // DB DC Path IF5/6 DC attenuator path absolute atten setting for progression	Opt Cpl
        /// <summary>
        /// The modulator alignments take 8180–8182 and the demodulator alignments take 8183–8185.
        /// </summary>
        public const Int32 CAL_FN_HEAD_DB_ALIGN_MOD_IQ_OFFSET = 8180;		 // DB DC Path IF5/6 Module IQ DC Offset
        public const Int32 CAL_FN_HEAD_DB_ALIGN_MOD_IQ_PHASE = 8181;		 // DB DC Path IF5/6 Module IQ phase offset
        public const Int32 CAL_FN_HEAD_DB_ALIGN_MOD_GAIN_OFFSET = 8182;		 // DB DC Path IF5/6 Module IQ Gain offset
        public const Int32 CAL_FN_HEAD_DB_ALIGN_DEMOD_IQ_PHASE = 8183;		 // DB DC Path IF5/6 Demodulator IQ phase offset
        public const Int32 CAL_FN_HEAD_DB_ALIGN_DEMOD_IQ_GAIN = 8184;		 // DB DC Path IF5/6 Demodulator IQ Gain offset
        public const Int32 CAL_FN_HEAD_DB_ALIGN_DEMOD_GAIN_OFFSET = 8185;		 // DB DC Path IF5/6 Demodulator IQ Gain offset
        /// <summary>
        /// The DB1 region uses the same four numbers, 8190–8193, for its cable loss and LO
        /// attenuator tables.
        /// </summary>
        public const Int32 CAL_FN_HEAD_DB_DC_CABLE_LOSS = 8190;
        public const Int32 CAL_FN_HEAD_DB_UC_CABLE_LOSS = 8191;
        public const Int32 CAL_FN_HEAD_DB_DC_LO_ATT_SETTING = 8192;
        public const Int32 CAL_FN_HEAD_DB_UC_LO_ATT_SETTING = 8193;
            
        #endregion

        #region RH DB1 Path DC Upconveter Cal files and raw data
        //	i1 Control Options - DB1 Hardware

        public const Int32 CAL_FN_HEAD_DB1_UC_ATT_MOD_RESP_REL = 8010;	 // DB1 UC Attenuator Module Relative Attenuation Channel Response vs dB
        /// <summary>
        /// The DB1 region restarts at 8010. It is not per-channel: its tables are split by UC or
        /// DC, path A or B, and USB or LSB.
        /// </summary>
        public const Int32 CAL_FN_HEAD_DB1_DC_ATT_DEMOD_RESP_REL = 8011;	 // DB1 DC Attenuator Module Relative Attenuation Channel Response vs dB

        /// <summary>
        /// Each group of four is ordered A USB, A LSB, B USB, B LSB. The amplifier groups at 8016
        /// and 8024 and the UC attenuator group at 8020 use the same order.
        /// </summary>
        public const Int32 CAL_FN_HEAD_DB1_DC_A_ATTEN_PATH_RESP_ABS_USB = 8012;	 // DB1 DC Attenuator Path A USB Absolute Attenuation Channel Response vs dB
        public const Int32 CAL_FN_HEAD_DB1_DC_A_ATTEN_PATH_RESP_ABS_LSB = 8013;	 // DB1 DC Attenuator Path A LSB Absolute Attenuation Channel Response vs dB
        public const Int32 CAL_FN_HEAD_DB1_DC_B_ATTEN_PATH_RESP_ABS_USB = 8014;	 // DB1 DC Attenuator Path B USB Absolute Attenuation Channel Response vs dB
        public const Int32 CAL_FN_HEAD_DB1_DC_B_ATTEN_PATH_RESP_ABS_LSB = 8015;	 // DB1 DC Attenuator Path B LSB Absolute Attenuation Channel Response vs dB

        public const Int32 CAL_FN_HEAD_DB1_DC_A_AMP_PATH_RESP_ABS_USB = 8016;		 // DB1 DC Attenuator Path A USB Absolute Amplifier Path Channel Response vs dB
        public const Int32 CAL_FN_HEAD_DB1_DC_A_AMP_PATH_RESP_ABS_LSB = 8017;		 // DB1 DC Attenuator Path A LSB Absolute Amplifier Path Channel Response vs dB
        public const Int32 CAL_FN_HEAD_DB1_DC_B_AMP_PATH_RESP_ABS_USB = 8018;		 // DB1 DC Attenuator Path B USB Absolute Amplifier Path Channel Response vs dB
        public const Int32 CAL_FN_HEAD_DB1_DC_B_AMP_PATH_RESP_ABS_LSB = 8019;		 // DB1 DC Attenuator Path B LSB Absolute Amplifier Path Channel Response vs dB

        public const Int32 CAL_FN_HEAD_DB1_UC_A_ATTEN_PATH_RESP_ABS_USB = 8020;	 // DB1 UC Attenuator Path A USB Absolute Attenuation Path Channel Response vs dB
        public const Int32 CAL_FN_HEAD_DB1_UC_A_ATTEN_PATH_RESP_ABS_LSB = 8021;	 // DB1 UC Attenuator Path A LSB Absolute Attenuation Path Channel Response vs dB
        public const Int32 CAL_FN_HEAD_DB1_UC_B_ATTEN_PATH_RESP_ABS_USB = 8022;	 // DB1 UC Attenuator Path B USB Absolute Attenuation Channel Response vs dB
        public const Int32 CAL_FN_HEAD_DB1_UC_B_ATTEN_PATH_RESP_ABS_LSB = 8023;	 // DB1 UC Attenuator Path B LSB Absolute Attenuation Channel Response vs dB

        public const Int32 CAL_FN_HEAD_DB1_UC_A_AMP_PATH_RESP_ABS_USB = 8024;	 // DB1 UC Attenuator Path A USB Absolute Amplifier Channel Response vs dB
        public const Int32 CAL_FN_HEAD_DB1_UC_A_AMP_PATH_RESP_ABS_LSB = 8025;	 // DB1 UC Attenuator Path A LSB Absolute Amplifier Channel Response vs dB
        public const Int32 CAL_FN_HEAD_DB1_UC_B_AMP_PATH_RESP_ABS_USB = 8026;	 // DB1 UC Attenuator Path B USB Absolute Amplifier Channel Response vs dB    
        public const Int32 CAL_FN_HEAD_DB1_UC_B_AMP_PATH_RESP_ABS_LSB = 8027;	 // DB1 UC Attenuator Path B LSB Absolute Amplifier Channel Response vs dB    

        public const Int32 CAL_FN_HEAD_DB1_UC_AT2_RESP_REL = 8028;	 // DB1 UC At2 Attenuator Relative Attenuation Code Response

        /// <summary>
        /// Modulator and demodulator sensitivities are adjacent, UC at 8050 and DC at 8051.
        /// </summary>
        public const Int32 CAL_FN_HEAD_DB1_UC_ATT_MOD_SENS = 8050;	 // DB1 UC Attenuator Module Attenuator Control Sensitivity dB/LSB
        public const Int32 CAL_FN_HEAD_DB1_DC_ATT_DEMOD_SENS = 8051;	 // DB1 DC Attenuator Module Attenuator Control Sensitivity dB/LSB

        public const Int32 CAL_FN_HEAD_DB1_UC_FLATNESS_FREQ_INDEX = 8052;	 // DB1 UC TX Path Filter Frequency Index
        public const Int32 CAL_FN_HEAD_DB1_DC_FLATNESS_FREQ_INDEX = 8053;	 // DB1 DC RX Path Filter Frequency Index

        public const Int32 CAL_FN_HEAD_DB1_UC_CHANNEL_DEFINITION = 8054;       // DB1 UC Channel Options Configuration
        public const Int32 CAL_FN_HEAD_DB1_DC_CHANNEL_DEFINITION = 8055;       // DB1 DC Channel Options Configuration

        /// <summary>
        /// Sideband selection is adjacent for UC and DC, 8056 then 8057.
        /// </summary>
        public const Int32 CAL_FN_HEAD_DB1_UC_SIDEBAND_SELECTION = 8056;	 // DB1 UC Attenuator USB LSB Response Selection
        public const Int32 CAL_FN_HEAD_DB1_DC_SIDEBAND_SELECTION = 8057;	 // DB1 DC Attenuator USB LSB Response Selection

        public const Int32 CAL_FN_HEAD_DB1_UC_IF_ATTEN_REL_PATH_OFFSET = 8058;	 // DB1 UC Attenuators At1 Relative to AT2 path Offset
        public const Int32 CAL_FN_HEAD_DB1_DC_IF_PORT_OFFSET = 8059;	 // DB1 DC N/A / IF Port Offset

        /// <summary>
        /// Defaults run from 8062 to 8068. 8064 and 8067 hold minimum settings.
        /// </summary>
        public const Int32 CAL_FN_HEAD_DB1_UC_AT2_ATTEN_DEFAULT = 8062;	 // DB1 UC At2 Default Setting
        public const Int32 CAL_FN_HEAD_DB1_DC_AT2_ATTEN_DEFAULT = 8063;	 // DB1 DC At2 Default Setting
        public const Int32 CAL_FN_HEAD_DB1_UC_ATT_MOD_ATTEN_DEFAULT = 8064;	 // DB1 UC Module Attenuator Min Setting
        public const Int32 CAL_FN_HEAD_DB1_UC_IF_ATT1_ATTEN_DEFAULT = 8065;	 // DB1 UC At1 Default Setting
        public const Int32 CAL_FN_HEAD_DB1_DC_IF_ATT1_ATTEN_DEFAULT = 8066;	 // DB1 DC At1 Default Setting
        public const Int32 CAL_FN_HEAD_DB1_DC_ATT_DEMOD_ATTEN_DEFAULT = 8067;	 // DB1 DC Module Attenuator Min Setting
        public const Int32 CAL_FN_HEAD_DB1_DEFAULT_LO_ATTEN = 8068;	 // DB1 UC & DC Default LO Attenuator Setting

        public const Int32 CAL_FN_HEAD_DB1_LO_POWER = 8069;		 // DB1 UC & DC LO Power for Maximum Leveling Level
        public const Int32 CAL_FN_HEAD_DB1_UC_TARGET_IF_DRIVE_PK = 8070;		 // DB DC Path IF1 UC Target IF Drive in Peak Power Mode
        public const Int32 CAL_FN_HEAD_DB1_UC_PATH_CROSSOVER_ROW_OFFSET = 8071;		 // DB DC Path IF1 UC Path Crossover Offset
        public const Int32 CAL_FN_HEAD_DB1_DC_FE_REFERENCE_PWR_PK = 8072;		 // DB DC Path IF1 PK Reference Power at Minimum Step Attenuation Levels
        public const Int32 CAL_FN_HEAD_DB1_IF_CABLE_ALIGNMENT_INDEX = 8073;		 // DB DC Path IF1 IF Port Cable Alignment
        public const Int32 CAL_FN_HEAD_DB1_UC_REFERENCE_POWER = 8074;		 // DB DC Path IF1 UC Reference power corrections with compensation
        public const Int32 CAL_FN_HEAD_DB1_UC_REFERENCE_VOLTAGE = 8075;		 // DB DC Path IF1 UC Reference voltage corrections with compensation
        public const Int32 CAL_FN_HEAD_DB1_DC_REFERENCE_POWER = 8076;		 // DB DC Path IF1 DC Reference power corrections
        public const Int32 CAL_FN_HEAD_DB1_DC_REFERENCE_VOLTAGE = 8077;		 // DB DC Path IF1 DC Reference Voltage corrections
        public const Int32 CAL_FN_HEAD_DB1_MOD_MIXER_CM = 8078;		 // DB DC Path IF1 Measured Modulator RFOut Input to IF Interconnect paths
        public const Int32 CAL_FN_HEAD_DB1_TXIF_ATTEN_RESP = 8079;		 // DB DC Path IF1 TXIF Attenuaor DC contribution to follow At 2 DC
        public const Int32 CAL_FN_HEAD_DB1_UC_ATT_MOD_BASE = 8080;		 // DB DC Path IF1 UC Modulator Attenuator Baseline for dB/LSB
        public const Int32 CAL_FN_HEAD_DB1_UC_TEMP_COMP = 8081;		 // DB DC Path IF1 UC Temperature Compensation
        public const Int32 CAL_FN_HEAD_DB1_DC_TEMP_COMP = 8082;		 // DB DC Path IF1 DC Temperature Compensation
        public const Int32 CAL_FN_HEAD_DB1_UC_VVA_TEMP_COMP = 8083;		 // DB DC Path IF9 UC VVA Temperature Compensation
        /// <summary>
        /// USB comes on the even number with its LSB partner directly after. The pairs are
        /// 8090/8091, 8092/8093, 8094/8095 and 8096/8097.
        /// </summary>
        public const Int32 CAL_FN_HEAD_DB1_MOD_IQ_OFFSET_USB = 8090;		 // DB DC Path IF1 Wide band Modulator I&Q USB element offset correction
        public const Int32 CAL_FN_HEAD_DB1_MOD_IQ_OFFSET_LSB = 8091;		 // DB DC Path IF1 Wide band Modulator I&Q LSB element offset correction
        public const Int32 CAL_FN_HEAD_DB1_MOD_IQ_PHASE_USB = 8092;		 // DB DC Path IF1 Wide band Modulator  USB I&Q phase error correction
        public const Int32 CAL_FN_HEAD_DB1_MOD_IQ_PHASE_LSB = 8093;		 // DB DC Path IF1 Wide band Modulator  LSB I&Q phase error correction
        public const Int32 CAL_FN_HEAD_DB1_DEMOD_IQ_PHASE_USB = 8094;		 // DB DC Path IF1 Wide band Demodulator  USB I&Q phase error correction
        public const Int32 CAL_FN_HEAD_DB1_DEMOD_IQ_PHASE_LSB = 8095;		 // DB DC Path IF1 Wide band Demodulator  LSB I&Q phase error correction
        public const Int32 CAL_FN_HEAD_DB1_DEMOD_IQ_GAIN_USB = 8096;		 // DB DC Path IF1 Wide band Demodulator  USB I&Q gain error correction
        public const Int32 CAL_FN_HEAD_DB1_DEMOD_IQ_GAIN_LSB = 8097;		 // DB DC Path IF1 Wide band Demodulator  LSB I&Q gain error correction
        /// <summary>
        /// Flatness tables run from 8110 to 8117, with the four UC paths first and then the four DC
        /// paths, each in the order A atten, B atten, A amp, B amp.
        /// </summary>
        public const Int32 CAL_FN_HEAD_DB1_UC_A_ATTEN_PATH_FLATNESS = 8110;		 // DB DC Path IF1 UC Attenuator Path A Flatness still at 321.25 MHz
        public const Int32 CAL_FN_HEAD_DB1_UC_B_ATTEN_PATH_FLATNESS = 8111;		 // DB DC Path IF1 UC Attenuator Path B Flatness still at 321.25 MHz
        public const Int32 CAL_FN_HEAD_DB1_UC_A_AMP_PATH_FLATNESS = 8112;		 // DB DC Path IF1 UC Amplifier Path A Flatness still at 321.25 MHz
        public const Int32 CAL_FN_HEAD_DB1_UC_B_AMP_PATH_FLATNESS = 8113;		 // DB DC Path IF1 UC Amplifier Path B Flatness still at 321.25 MHz
        public const Int32 CAL_FN_HEAD_DB1_DC_A_ATTEN_PATH_FLATNESS = 8114;		 // DB DC Path IF1 DC Attenuator Path A Flatness
        public const Int32 CAL_FN_HEAD_DB1_DC_B_ATTEN_PATH_FLATNESS = 8115;		 // DB DC Path IF1 DC Attenuator Path B Flatness
        public const Int32 CAL_FN_HEAD_DB1_DC_A_AMP_PATH_FLATNESS = 8116;		 // DB DC Path IF1 DC Amplifier Path A Flatness
        public const Int32 CAL_FN_HEAD_DB1_DC_B_AMP_PATH_FLATNESS = 8117;		 // DB DC Path IF1 DC Amplifier Path B Flatness
        /// <summary>
        /// Settings are interleaved per path, not grouped by UC and DC. The order is UC A amp, UC A
        /// atten, DC A amp, DC A atten, then the same four for path B at 8134–8137.
        /// </summary>
        public const Int32 CAL_FN_HEAD_DB1_UC_A_AMP_PATH_SETTING = 8130;		 // DB DC Path IF1 UC Attenuator Path A Amplifier Configuration
        public const Int32 CAL_FN_HEAD_DB1_UC_A_ATTEN_PATH_SETTING = 8131;		 // DB DC Path IF1 UC Attenuator Path A Attenuator Configuration
        public const Int32 CAL_FN_HEAD_DB1_DC_A_AMP_PATH_SETTING = 8132;		 // DB DC Path IF1 DC Attenuator Path A Amplifier Configuration
        public const Int32 CAL_FN_HEAD_DB1_DC_A_ATTEN_PATH_SETTING = 8133;		 // DB DC Path IF1 DC Attenuator Path A Attenuator Configuration
        public const Int32 CAL_FN_HEAD_DB1_UC_B_AMP_PATH_SETTING = 8134;		 // DB DC Path IF1 UC Attenuator Path B Amplifier Configuration
        public const Int32 CAL_FN_HEAD_DB1_UC_B_ATTEN_PATH_SETTING = 8135;		 // DB DC Path IF1 UC Attenuator Path B Attenuator Configuration
        public const Int32 CAL_FN_HEAD_DB1_DC_B_AMP_PATH_SETTING = 8136;		 // DB DC Path IF1 DC Attenuator Path B Amplifier Configuration
        public const Int32 CAL_FN_HEAD_DB1_DC_B_ATTEN_PATH_SETTING = 8137;		 // DB DC Path IF1 DC Attenuator Path B Attenuator Configuration
        /// <summary>
        /// The module alignments take 8140–8142 and the demodulator alignments take 8143–8145.
        /// </summary>
        public const Int32 CAL_FN_HEAD_DB1_ALIGN_MOD_IQ_OFFSET = 8140;		 // DB DC Path IF1 Module Wide band Modulator I&Q offset correction
        public const Int32 CAL_FN_HEAD_DB1_ALIGN_MOD_IQ_PHASE = 8141;		 // DB DC Path IF1 Module Wide band Modulator phase error correction
        public const Int32 CAL_FN_HEAD_DB1_ALIGN_MOD_GAIN_OFFSET = 8142;		 // DB DC Path IF1 Module Modulator magnitude error correction
        public const Int32 CAL_FN_HEAD_DB1_ALIGN_DEMOD_IQ_PHASE = 8143;		 // DB DC Path IF1 Demodulator Wide band Demodulator I&Q phase error correction
        public const Int32 CAL_FN_HEAD_DB1_ALIGN_DEMOD_IQ_GAIN = 8144;		 // DB DC Path IF1 Demodulator Wide band Demodulator I&Q gain error correction
        public const Int32 CAL_FN_HEAD_DB1_ALIGN_DEMOD_GAIN_OFFSET = 8145;		 // DB DC Path IF1 Demodulator magnitude error correction
        /// <summary>
        /// These four numbers, 8190–8193, are the same as the DB cable loss and LO attenuator
        /// values.
        /// </summary>
        public const Int32 CAL_FN_HEAD_DB1_DC_CABLE_LOSS = 8190;
        public const Int32 CAL_FN_HEAD_DB1_UC_CABLE_LOSS = 8191;
        public const Int32 CAL_FN_HEAD_DB1_DC_LO_ATT_SETTING = 8192;
        public const Int32 CAL_FN_HEAD_DB1_UC_LO_ATT_SETTING = 8193;
        #endregion


        #region Dynamic calibration files

        /// <summary>
        /// The SEM tables below are written as literals, 208000–208002, rather than computed from
        /// this base, so changing the base does not move them.
        /// </summary>
        private const Int32 DYNAMIC_FILE_BASE = 200000;        // base number for dynamic file numbers; last three digits reserved for ROW.

        /// <summary>
        /// These three are consecutive. 208000 is 8000 above the dynamic base.
        /// </summary>
        public const Int32 CAL_FN_HEAD_SEM_LO_FREQUENCIES = 208000;     // Table of SEM LO frequencies
        public const Int32 CAL_FN_HEAD_SEM_11AD_LO_FREQUENCIES = 208001;     // Table of 802.11ad LO frequencies
        public const Int32 CAL_FN_HEAD_SEM_CAPTURE_LO_FREQUENCIES = 208002;     // Table of SEM capture LO frequencies
        #endregion

    }
}
