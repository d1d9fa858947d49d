using System.Linq;

namespace Keysight.ObtPhysics.NG.E7760x.Alignments
{
    /// <summary>
    /// Common constants that are shared across various alignment routines for 7760x.
    /// </summary>
    public class AlignConstants
    {
        /// <summary>
        /// Passing this special value to GetCalMCAttenuation or GetCalUCAttenuation instruct PIM to not use any values from the cal files
        /// </summary>
        internal const double CAL_DATA_NOT_USED = -1.0;

        /// <summary>
        /// Dictates how many steps per segment are used during source alignment
        /// </summary>
        internal const double SOURCE_FREQUENCY_STEP = 20e6;
        /// <summary>
        /// for if response align
        /// </summary>
        internal const double SOURCE_FREQUENCY_STEP_IFRESP = 20e6;
        /// <summary>
        /// This is twice as wide as the widest mmWave bands.
        /// </summary>
        internal const double SOURCE_FREQUENCY_STEP_LARGE = 1e9;

        /// <summary>
        /// Conversion frequency for setting up the Source IQMap tables.  For low band mmWave heads, this is not equivalent to the LO frequency because of the up-converter.
        /// </summary>
        internal const double SOURCE_IQMAP_CONVERSION_REAL_LOW_FREQ = 18.0e9;
        /// <summary>
        /// Differs from the real low frequency above (12.8 GHz against 18 GHz), so the two are not
        /// interchangeable.
        /// </summary>
        internal const double SOURCE_IQMAP_CONVERSION_FIXED_LOW_FREQ = 12.8e9;

        /// <summary>
        /// Dictates how many steps per segment are used during source alignment
        /// </summary>
        internal const double RECEIVER_FREQUENCY_STEP = 20e6;
        // for if response align
        internal const double RECEIVER_FREQUENCY_STEP_IFRESP = 100e6;
        /// <summary>
        /// This is twice as wide as the widest mmWave band.
        /// </summary>
        internal const double RECEIVER_FREQUENCY_STEP_LARGE = 200e9;

        /// <summary>
        /// Conversion frequency for setting up the IQMap tables.  For low band mmWave heads, this is not equivalent to the LO frequency because of the up-converter.
        /// </summary>
        internal const double RECEIVER_IQMAP_CONVERSION_REAL_LOW_FREQ = 9.0e9;
        /// <summary>
        /// Same fixed value as the source side, while the receiver real low frequency is 9 GHz
        /// rather than 18 GHz.
        /// </summary>
        internal const double RECEIVER_IQMAP_CONVERSION_FIXED_LOW_FREQ = 12.8e9;

        /// <summary>
        /// Common alternative class for dealing with receiver head channel definitions.
        /// </summary>
        public class HeadChannelFreqDef
        {
            /// <summary>
            /// Plain mutable holder. Every instance starts from the defaults set in the
            /// constructor.
            /// </summary>
            private double loFreq;
            private double rfMinFreq;
            private double rfMaxFreq;
            /// <summary>
            /// Definition initializer.
            /// </summary>
            public HeadChannelFreqDef()
            {
                // Defaults give a 10 GHz LO and a 50 to 60 GHz RF span, 10 GHz wide. The setters
                // apply no range or ordering check.
                loFreq = 10e9;
                rfMinFreq = 50e9;
                rfMaxFreq = 60e9;
            }

            /// <summary>
            /// When retrieving a head's LO
            /// </summary>
            public double LoFrequency
            {
                get { return loFreq; }
                set { loFreq = value; }
            }

            /// <summary>
            /// Retrieving the definition's minimum RF Frequency
            /// </summary>
            public double RfMinFrequency
            {
                get { return rfMinFreq; }
                set { rfMinFreq = value; }
            }

            /// <summary>
            /// Retrieving the definition's maximum RF Frequency
            /// </summary>
            public double RfMaxFrequency
            {
                get { return rfMaxFreq; }
                set { rfMaxFreq = value; }
            }
        }
        public enum HeadChannels
        {
            Channel1,
            Channel2,
            Channel3,
            Channel4,
            Channel5,
            Channel6,
            Channel7,
            Channel8,
            /// <summary>
            /// Count stays last so its value, 8, equals the number of channels; add channels above
            /// it.
            /// </summary>
            Count
        }

        /// <summary>
        /// Common head driver class.
        /// </summary>
        public class HeadLOdrive
        {
            private double dcLevel;
            private double ucLevel;
            public HeadLOdrive()
            {
                // Both drive levels start at zero until a caller sets them.
                dcLevel = 0;
                ucLevel = 0;
            }
            public double UCLevel
            {
                get { return ucLevel; }
                set { ucLevel = value; }
            }
            public double DCLevel
            {
                get { return dcLevel; }
                set { dcLevel = value; }
            }
        }
        /// <summary>
        /// Common burst detector response class.
        /// </summary>
        public class HeadBurstDetectorResponse
        {
            private double coef0;
            private double coef1;
            private double coef2;
            public HeadBurstDetectorResponse()
            {
                // set to 1 instead of 0 to avoid accidentally propogating zero values
                coef0 = 1.0;
                coef1 = 1.0;
                coef2 = 1.0;
            }
            public double Coef0
            {
                get { return coef0; }
                set { coef0 = value; }
            }
            public double Coef1
            {
                get { return coef1; }
                set { coef1 = value; }
            }
            public double Coef2
            {
                get { return coef2; }
                set { coef2 = value; }
            }
        }

        /// <summary>
        /// Common receiver side band type.
        /// </summary>
        public enum SideBandType { USB, LSB }

        public enum HeadConverterType
        {
            UC,
            DC
        }

        public enum HeadLODriveSource
        {   
            BaseBox,
            mmWaveHead
        }

        public enum QuadratureOffsetSignalType
        {
            Ip,
            In,
            Qp,
            Qn
        }
        public enum QuadratureSignalType
        {
            I,
            Q
        }

        

        /// <summary>
        /// NULL is an ordinary enum member with value 2, not a null reference.
        /// </summary>
        public enum HeadUcAttType
        {
            ATT7_1,
            ATT6X,
            NULL
        };
        

    }
}
