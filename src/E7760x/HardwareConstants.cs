/*
 * Holds the fixed E7760x source and receiver hardware limits, filter sizes, scale factors,
 * latencies and attenuator tables, plus a few settable static tables. The band selection tables
 * are the only mutable state. They are shared static fields behind properties, so every reader
 * sees whatever was last assigned. The receiver getters fall back to built-in defaults while
 * nothing is assigned.
 */
using Keysight.ObtPhysics.NG.E7760x.Compensation;
namespace Keysight.ObtPhysics.NG.E7760x
{
    /// <summary>
    /// Container object for Vector Signal Generator super/part hardware constants
    /// </summary>
    internal static partial class HardwareConstants
    {
        #region Source Constants
        /// <summary>
        /// 4 * 128 = 512 time-domain taps; the frequency-domain count below is twice that at 1024.
        /// </summary>
        internal const int SOURCE_NUM_OF_TD_FILTER_TAPS = 4 * 128;
        internal const int SOURCE_NUM_OF_FD_FILTER_TAPS = 8 * 128;

        /// <summary>
        /// 66/25 is forced to double by the d suffix, giving 2.64 × Units.GIGA; integer division
        /// would give 2.
        /// </summary>
        internal const double DAC_SAMPLE_RATE = Units.GIGA * (66 / 25d);

        internal const double SOURCE_MIN_FREQUENCY = 2 * Units.GIGA;
        internal const double SOURCE_MAX_FREQUENCY = 18 * Units.GIGA;

        internal const double SOURCE_LO_STARTFREQ = 2 * Units.GIGA;
        internal const double SOURCE_LO_STOPFREQ =  18 * Units.GIGA;

        internal const double SOURCE_LO_ATT_RESOLUTION = 0.25;
        /// <summary>
        /// 30 - 0.25 = 29.75, so the top setting stays one resolution step below 30.
        /// </summary>
        internal const double SOURCE_LO_ATT_MAX = 30 - SOURCE_LO_ATT_RESOLUTION;  // everyone puts on .25 dB of attenuation
        internal const double SOURCE_LO_ATT_MIN = 0;
        internal const double SOURCE_LO_ATT_DEFAULT = 16;

        /// <summary>
        /// These alternate limits use a 0.5 step and a 31.5 maximum, in place of the 0.25 step and
        /// 29.75 maximum above.
        /// </summary>
        internal const double WYVERN_SOURCE_LO_ATT_RESOLUTION = 0.5;
        internal const double WYVERN_SOURCE_LO_ATT_MAX = 31.5;
        internal const double WYVERN_SOURCE_LO_ATT_MIN = 0;
        internal const double WYVERN_SOURCE_LO_ATT_DEFAULT = 8;

        internal const double WYVERN_POWER_MAX = 0;
        internal const double WYVERN_POWER_MIN = -20;

        internal const double SOURCE_LO_AT11_DEFAULT = 6;
        internal const double SOURCE_LO_AT12_DEFAULT = 6;

        /// <summary>
        /// Number of ATT3:3 and ATT3:4 states
        /// </summary>
        internal const int SOURCE_NUM_OF_ATT3_3_4_STATES = 15;
        /// <summary>
        /// Index for ATT3:3
        /// </summary>
        internal const int SOURCE_MOD_ATT3_3 = 0;
        /// <summary>
        /// Index for ATT3:4
        /// </summary>
        internal const int SOURCE_MOD_ATT3_4 = 1;


        internal static int[] SourceRfPhaseCorrectionBand = new int[] { 1 };

        /// <summary>
        /// Each row is one state, indexed by SOURCE_MOD_ATT3_3 (column 0) and SOURCE_MOD_ATT3_4
        /// (column 1). The row count must equal SOURCE_NUM_OF_ATT3_3_4_STATES (15). The two
        /// attenuators step in turn, so each row adds 2 dB in total. For example, row 5 is {4, 6} =
        /// 10 dB and row 14 is {14, 14} = 28 dB.
        /// </summary>
        internal static int[,] ModAtt3_3_4_Table =
            {
                // 3:3,  3:4 attenuation in dB
                    { 0,  0},
                    { 0,  2},
                    { 2,  2},
                    { 2,  4},
                    { 4,  4},
                    { 4,  6},
                    { 6,  6},
                    { 6,  8},
                    { 8,  8},
                    { 8,  10},
                    { 10,  10},
                    { 10,  12},
                    { 12,  12},
                    { 12,  14},
                    { 14,  14},
            };

        /// <summary>
        /// Has no default, so reads return null until something assigns a table.
        /// </summary>
        private static BandSelection[] m_SourceBandSelectionTable = null;
		internal static BandSelection[] SourceBandSelectionTable
		{
            get { return HardwareConstants.m_SourceBandSelectionTable; }
            set { HardwareConstants.m_SourceBandSelectionTable = value; }
		}
        #endregion Source


        #region Receiver Constants
        /// <summary>
        /// Same 2.64 × Units.GIGA rate as the DAC, again using the d suffix to avoid integer
        /// division.
        /// </summary>
        internal const double ADC_SAMPLE_RATE = Units.GIGA * (66 / 25d);
        internal const double RECEIVER_FREQ_ROTATOR_PHASE_INC_BITS = 32; 

        /// <summary>
        /// Demodulation type parts have the ADC centered on zero with range of -16383 to 16383.
        /// So the DC offset DAC can only bring the left side of the ADC data up to zero, it
        /// cannot bring the right side down to zero. Therefore, half of the range (16383) must
        /// be added to the DC offset DAC output to make full use of the DAC range (0 - 32767)
        /// </summary>
        internal const int IQ_DC_OFFSET_ADC_NEGATIVE_MAX = 16383;
        internal const int IQ_DC_OFFSET_DEMOD_DAC_BASE = 32768; 

        /// <summary>
        /// The IF front-end range runs from -44 to 34 in 2 dB steps, which is (34 + 44) / 2 + 1 =
        /// 40 states.
        /// </summary>
        internal const double RECEIVER_MIN_FEGAIN_STATE_IF = -44;
        internal const double RECEIVER_MAX_FEGAIN_STATE_IF = 34;
        internal const double RECEIVER_FEGAIN_STATE_STEP_IF = 2;

        /// <summary>
        /// The head range runs from -20 to 6 in 2 dB steps, which gives 14 states.
        /// </summary>
        internal const double RECEIVER_MIN_FEGAIN_STATE_HEAD = -20;
        internal const double RECEIVER_MAX_FEGAIN_STATE_HEAD = 6;
        internal const double RECEIVER_FEGAIN_STATE_STEP_HEAD = 2;

        internal const int RECEIVER_MAX_IF_GAIN_OFFSET = 32; // 32 * 2 dB = 64 dB    
        internal const int RECEIVER_DEFAULT_IF_GAIN_OFFSET = 10;
        internal const int RECEIVER_DEFAULT_IF_GAIN_OFFSET_B = 14;
        internal const int RECEIVER_NOMINAL_IF_GAIN_AT_MAX_OFFSET = 6;

        internal const int RECEIVER_NOMINAL_ADC_FULL_SCALE_POWER = 0;
        internal const double RECEIVER_MIXER_INPUT_LEVEL = -16;

        internal const double RECEIVER_ADC_HEADROOM = 0.25;
        /// <summary>
        /// Returns RECEIVER_ADC_HEADROOM minus a local value that is 0 here, so the result is 0.25.
        /// </summary>
        public static double GetAdcHeadRoom()
        {
            double headroom = 0;
            return RECEIVER_ADC_HEADROOM - (headroom);
        }

        internal const double RECEIVER_MIN_ADC_FULL_SCALE_VPP = 0.5;
        internal const double RECEIVER_MAX_ADC_FULL_SCALE_VPP = 0.95;

        internal const int RECEIVER_NUM_OF_TD_FILTER_TAPS = 4 * 128;
        internal const int RECEIVER_NUM_OF_FD_FILTER_TAPS = 8 * 128;

        internal const double RECEIVER_MIN_FREQUENCY = 2 * Units.GIGA;
        internal const double RECEIVER_MAX_FREQUENCY = 18 * Units.GIGA;

        internal const double RECEIVER_LO_STARTFREQ = 2 * Units.GIGA;
        internal const double RECEIVER_LO_STOPFREQ = 18 * Units.GIGA;

        internal const double RECEIVER_LO_ATT_RESOLUTION = 0.25;
        internal const double RECEIVER_LO_ATT_MAX = 30 - RECEIVER_LO_ATT_RESOLUTION;  // everyone puts on .25 dB of attenuation
        internal const double RECEIVER_LO_ATT_MIN = 0;
        internal const double RECEIVER_LO_ATT_DEFAULT = 16;

        internal const double WYVERN_RECEIVER_LO_ATT_RESOLUTION = 0.5;
        internal const double WYVERN_RECEIVER_LO_ATT_MAX = 31.5;
        internal const double WYVERN_RECEIVER_LO_ATT_MIN = 0;
        internal const double WYVERN_RECEIVER_LO_ATT_DEFAULT = 8;

        internal const double RECEIVER_LO_AT11_DEFAULT = 6;
        internal const double RECEIVER_LO_AT12_DEFAULT = 6;

        /// <summary>
        /// 1 &lt;&lt; 7 = 128, so this factor is 1/128; the rotator/decimator factor below is
        /// 1/1024.
        /// </summary>
        internal const double RECEIVER_HW_FILTER_SCALE_FACTOR = 1d / (1 << 7);  // derived from c code spec
        internal const double RECEIVER_ROTATOR_DECIMATOR_SCALE_FACTOR = 1d / (1 << 10);
        /// <summary>
        /// 448 * 8 = 3584. The decimator latencies below work out the same way: 18 * 8 + 4 = 148
        /// for x16 and 6 * 8 + 2 = 50 for x4.
        /// </summary>
        internal const int RECEIVER_HW_FILTER_PATH_LATENCY = 448 * 8;
        internal const int RECEIVER_DECIMATOR_LATENCY_x16 = 18 * 8 + 4;
        internal const int RECEIVER_DECIMATOR_LATENCY_x4 = 6 * 8 + 2;
        internal const double RECEIVER_DEC256_FREQ_OFFSET = 10 * Units.MEGA;
        /// <summary>
        /// This is 1 / 16384 / 4 = 1/65536. The x256 trigger and sample latencies below are 32 and
        /// 80.
        /// </summary>
        internal const double RECEIVER_DEC256_PATH_SCALE_FACTOR = 1d / (1 << 14) / 4;
        internal const int RECEIVER_DEC256_PATH_TRIGGER_LATENCY_x256 = 4 * 8;
        internal const int RECEIVER_DEC256_PATH_SAMPLE_LATENCY_x256 = 10 * 8;

        /// <summary>
        /// A single band 0 covers the whole 2 to 18 × Units.GIGA range.
        /// </summary>
        internal static BandSelection[] DefaultReceiverRFBandSelectionTable = new BandSelection[]
        {
            new BandSelection() { BandNumber = 0, StartFrequency_Hz = 2 * Units.GIGA, MaxPassBand_Hz = 18 * Units.GIGA },
        };

        /// <summary>
        /// A one-element array whose only entry is 0, unlike the source array, which holds 1.
        /// </summary>
        internal static int[] ReceiverRfPhaseCorrectionBand = new int[1];

        private static BandSelection[] m_ReceiverRFBandSelectionTable = null;
        internal static BandSelection[] ReceiverRFBandSelectionTable
        {
            get {
                // While nothing is assigned, or after null is assigned, readers get the default
                // table, so this property never returns null.
                if (m_ReceiverRFBandSelectionTable == null)
                    return DefaultReceiverRFBandSelectionTable;
                return m_ReceiverRFBandSelectionTable; }
            set { m_ReceiverRFBandSelectionTable = value; }
        }

        /// <summary>
        /// The bands are contiguous and do not overlap, because each upper edge is one below the
        /// next start. For example, 16 × Units.GIGA falls in band 1 (15 to 17 × Units.GIGA - 1).
        /// </summary>
        internal static BandSelection[] DefaultReceiverBandSelectionTable = new BandSelection[]
        {
            new BandSelection() { BandNumber = 0, StartFrequency_Hz = 2 * Units.GIGA, MaxPassBand_Hz = 15 * Units.GIGA - 1 },
            new BandSelection() { BandNumber = 1, StartFrequency_Hz = 15 * Units.GIGA, MaxPassBand_Hz = 17 * Units.GIGA - 1 },
            new BandSelection() { BandNumber = 2, StartFrequency_Hz = 17 * Units.GIGA, MaxPassBand_Hz = 18 * Units.GIGA },
        };

        private static BandSelection[] m_ReceiverBandSelectionTable = null;
        internal static BandSelection[] ReceiverBandSelectionTable
        {
            get
            {
                // Null falls back to the three-band default, so assigning null restores it.
                if (m_ReceiverBandSelectionTable == null)
                    return DefaultReceiverBandSelectionTable;
                return m_ReceiverBandSelectionTable;
            }
            set { m_ReceiverBandSelectionTable = value; }
        }
        #endregion
    }
}
