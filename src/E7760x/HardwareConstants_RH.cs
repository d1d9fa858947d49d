/*
 * Adds the head constants to the shared partial HardwareConstants class. These are IF band
 * centres, head LO limits, and dB ceilings paired with DAC count ranges for the ATT7 and
 * modulation/demodulation attenuators. Every value is a compile-time constant, so nothing here
 * holds state.
 */
namespace Keysight.ObtPhysics.NG.E7760x
{
    /// <summary>
    /// Container object for Vector Signal Generator super/part hardware constants
    /// </summary>
    internal static partial class HardwareConstants
    {
        // the frequency in the middle of the IF band.
        internal const double RH_IF_FREQ_MIDDLE = 16 * Units.GIGA;
        internal const double RH_M1740_IF_FREQ_MIDDLE = 3.5 * Units.GIGA;
        #region Head Constants

        internal const double HD_LO_STARTFREQ = 2 * Units.GIGA;
        internal const double HD_LO_STOPFREQ = 18 * Units.GIGA;
        internal const double HD_LO_ATT_RESOLUTION = 0.25;
        /// <summary>
        /// Uses the same 30 - 0.25 = 29.75 rule as the source and receiver LO attenuators.
        /// </summary>
        internal const double HD_LO_ATT_MAX = 30 - HD_LO_ATT_RESOLUTION;
        internal const double HD_LO_ATT_MIN = 0;

        /// <summary>
        /// The 60G variant allows 20 dB over DAC counts 13824 to 16383, a span of 2559. The 28G
        /// variant allows 40 dB over 8250 to 16383, a span of 8133.
        /// </summary>
        internal const double HD_MAX_ATT7_1_DB_60G = 20;
        internal const double HD_MAX_ATT7_1_DB_28G = 40;
        internal const int HD_MIN_ATT7_1_DAC_60G = 13824;
        internal const int HD_MIN_ATT7_1_DAC_28G = 8250;
        internal const int HD_MAX_ATT7_1_DAC = 16383;

        internal const double HD_MAX_ATT7_2_DB_60G = 20;
        internal const double HD_MAX_ATT7_2_DB_28G = 40;
        /// <summary>
        /// The _213 variants of ATT7_2 through ATT7_7 all share a 30 dB ceiling and a minimum count
        /// of 8250.
        /// </summary>
        internal const double HD_MAX_ATT7_2_DB_213 = 30;
        internal const int HD_MIN_ATT7_2_DAC_60G = 13824;
        internal const int HD_MIN_ATT7_2_DAC_28G = 8250;
        internal const int HD_MIN_ATT7_2_DAC_213 = 8250;
        internal const int HD_MAX_ATT7_2_DAC = 16383;
                
        internal const double HD_MAX_ATT7_3_DB_213 = 30;
        internal const int HD_MIN_ATT7_3_DAC_213 = 8250;
        internal const int HD_MAX_ATT7_3_DAC = 16383;
                
        internal const double HD_MAX_ATT7_4_DB_213 = 30;
        internal const int HD_MIN_ATT7_4_DAC_213 = 8250;
        internal const int HD_MAX_ATT7_4_DAC = 16383;
                
        internal const double HD_MAX_ATT7_5_DB_213 = 30;
        internal const int HD_MIN_ATT7_5_DAC_213 = 8250;
        internal const int HD_MAX_ATT7_5_DAC = 16383;
                
        internal const double HD_MAX_ATT7_6_DB_213 = 30;
        internal const int HD_MIN_ATT7_6_DAC_213 = 8250;
        internal const int HD_MAX_ATT7_6_DAC = 16383;
                
        internal const double HD_MAX_ATT7_7_DB_213 = 30;
        internal const int HD_MIN_ATT7_7_DAC_213 = 8250;
        internal const int HD_MAX_ATT7_7_DAC = 16383;

        /// <summary>
        /// Modulation allows 40 dB and demodulation 17 dB. Both use counts 0 to 2234 and the same
        /// second maximum of 47185.
        /// </summary>
        internal const double HD_MAX_ATT_MOD_DB_233 = 40;
        internal const int HD_MIN_ATT_MOD_DAC_233 = 0;
        internal const int HD_MAX_ATT_MOD_DAC_233 = 2234;
        internal const int HD_MAX_ATT_MOD_DAC_233_1 = 47185;



        internal const double HD_MAX_ATT_DEMOD_DB_233 = 17;
        internal const int HD_MIN_ATT_DEMOD_DAC_233 = 0;
        internal const int HD_MAX_ATT_DEMOD_DAC_233 = 2234;
        internal const int HD_MAX_ATT_DEMOD_DAC_233_1 = 47185;
        #endregion
    }
}
