using System;
using System.Collections.Generic;
using System.IO;
using Keysight.ObtPhysics.NG.Core.CalFiles;
using Keysight.ObtPhysics.NG.Core.DspLib;
using Keysight.ObtPhysics.NG.E7760x;
using Xunit;
using Channels = Keysight.ObtPhysics.NG.E7760x.Alignments.AlignConstants.HeadChannels;
using Converter = Keysight.ObtPhysics.NG.E7760x.Alignments.AlignConstants.HeadConverterType;

namespace E7760x.Tests
{
    /// <summary>
    /// The 187 head's cal data built from small in-memory cal files of head 0: two source and two receiver
    /// channels, three atten states, three flatness points (powers in mdB, frequencies in kHz).
    /// </summary>
    [Collection("E7760X_CONFIG_DIR")]
    public class RhRfResponseCalDataSingleTests
    {
        private readonly CalDataManager m_cm;

        public RhRfResponseCalDataSingleTests()
        {
            Environment.SetEnvironmentVariable("E7760X_CONFIG_DIR", Path.Combine(Path.GetTempPath(), "e7760x-single-" + Guid.NewGuid().ToString("N")));
            m_cm = new CalDataManager(typeof(RhRfResponseCalDataSingleTests).Assembly);
        }

        private void Put(int number, int rows, int cols, params double[] values)
        {
            CalFile file = new CalFileDynamicArray(rows, cols, "F" + number, number);
            for (int i = 0; i < values.Length; i++)
            {
                file[i] = values[i];
            }
            m_cm.CalFiles[number] = file;
        }

        /// <summary>
        /// Every file the 187 head reads (zeros), then the tables the tests read.
        /// </summary>
        private RhRfResponseCalData187 Build(bool withSemLo = false)
        {
            foreach (int number in new[] { 6161, 6162, 6163, 7161, 7162, 7165 })
            {
                Put(number, 3, 3);
            }
            for (int number = 8000; number < 8200; number++)
            {
                Put(number, 3, 3);
            }
            // channel definitions (LO, RF min, RF max) and flatness frequencies (a column per channel)
            Put(8012, 2, 3, 10.25e6, 55e6, 59e6, 11e6, 58e6, 62e6);
            Put(8015, 2, 3, 10.25e6, 55e6, 59e6, 11e6, 58e6, 62e6);
            Put(8013, 3, 2, 55e6, 58e6, 57e6, 60e6, 59e6, 62e6);
            Put(8016, 3, 2, 55e6, 58e6, 57e6, 60e6, 59e6, 62e6);
            // channel 2 DC flatness (a column per atten state) and atten settings (ATT6:4, ATT7:2, ATT7:3)
            Put(8062, 3, 3, 10000, 20000, 30000, 11000, 21000, 31000, 12000, 22000, 32000);
            Put(8092, 3, 3, 0, 0, 0, 2000, 5000, 0, 4000, 10000, 1000);
            // ATT7:1 and ATT7:2 DAC sensitivities (DAC, attenuation)
            Put(8100, 3, 2, 0, 0, 2000, 10000, 4000, 30000);
            Put(8101, 3, 2, 0, 0, 1000, 10000, 2000, 30000);
            // channel 1 UC: ATT7:1 absolute and ATT6x relative responses (a column per dB), ATT7:1 minimum and
            // ATT6x default, atten flatness of the states and their settings (ATT6:1, ATT6:2, ATT7:1)
            Put(8031, 3, 4, 20000, 21000, 22000, 23000, 20000, 21000, 22000, 23000, 20000, 21000, 22000, 23000);
            Put(8038, 3, 4, 0, 500, 1000, 1500, 0, 500, 1000, 1500, 0, 500, 1000, 1500);
            Put(8018, 2, 1, 2000, 2000);
            Put(8023, 2, 1, 2000, 2000);
            Put(8111, 3, 3, 0, 6000, 12000, 0, 6000, 12000, 0, 6000, 12000);
            Put(8121, 3, 3, 0, 0, 0, 2000, 2000, 5000, 4000, 4000, 10000);
            if (withSemLo)
            {
                // one extra LO with its own DC flatness data
                Put(8151, 3, 1, 10.25e6, 0, 0);
                Put(8150, 3, 1, 55e6, 57e6, 59e6);
                Put(8152, 3, 3, 40000, 50000, 60000, 40000, 50000, 60000, 40000, 50000, 60000);
            }
            RhConfig config = new RhConfig();
            RhRfResponseCalData187 calData = new RhRfResponseCalData187(m_cm, 0, 187, 2, config);
            calData.Build(new List<string>());
            return calData;
        }

        [Fact]
        public void Build_FillsTheDcFlatnessTables_AndGainQueriesGiveTheTableValues()
        {
            RhRfResponseCalData187 calData = Build();

            Assert.Equal(2, calData.SourceChannels);
            Assert.Equal(2, calData.ReceiverChannels);
            Assert.Equal(3, calData.ReceiverAttenStates(1));
            // 59 GHz is half-way between channel 2's first two flatness points
            double freqIndex = calData.QueryFrequencyIndex_UCDCFlatness(59e9, Converter.DC, Channels.Channel2, 11e9);
            Assert.Equal(0.5, freqIndex, 9);
            Assert.Equal(20.5, calData.QueryDcFlatnessResponse(freqIndex, 1, Channels.Channel2, 11e9), 9);
            // the generated complex table holds the response of every state and point
            Complex flatness = calData.QueryFlatness(Converter.DC, Channels.Channel2, 11e9, 2.0, 2);
            Assert.Equal(Math.Pow(10.0, 32.0 / 20.0), flatness.re, 9);
            Assert.Equal(0.0, flatness.im, 9);
            // the receiver LO's fourth harmonic brings 57 GHz to the 16 GHz IF
            Assert.Equal(16e9, calData.GetIFFreq(Channels.Channel1, Converter.DC, 57e9, 10.25e9), 3);
            Assert.Equal(57e9, calData.GetRFFreq(Channels.Channel1, Converter.DC, 16e9, 10.25e9), 3);
        }

        [Fact]
        public void DcAttenStateChoice_TakesTheLeastAttenuationThatReachesTheResponse()
        {
            RhRfResponseCalData187 calData = Build();
            RhDcCompensatorResult result = new RhDcCompensatorResult();
            result.Channel = 1;
            result.LOFreq = 11e9;
            calData.VerifyHwConfig(result);
            RhDcCompensatorConfig config = new RhDcCompensatorConfig(0, 0, 60e9, -10.0, 0.0, false, 0, 0.0);

            double actual;
            bool highPower = calData.QueryAttenState(config, result, 1.0, 0.0, 15.0, out actual);

            Assert.Equal(1, result.Atten_Index);
            Assert.Equal(21.0, actual, 9);
            Assert.Equal(-21.0, result.RhGain, 9);
            // the head has a high power mode and state 1 attenuates more than asked
            Assert.True(highPower);

            calData.QueryDCAttenState(false, result.Atten_Index, Channels.Channel2, result.HwSettings, 1.0);
            RhHwSettingsSingle settings = (RhHwSettingsSingle)result.HwSettings;
            Assert.Equal(0, settings.ATT6_4_dB.val);
            Assert.Equal(5, settings.ATT7_2_dB.val);
            Assert.Equal(500, settings.ATT7_2_DAC.val);
            Assert.Equal(0, settings.ATT7_3_dB.val);
            Assert.False(settings.HighPowerMode.val);
        }

        [Fact]
        public void UcAttenStateChoice_TakesTheNearestResponse_OnTheDefaultAttenuatorPath()
        {
            RhRfResponseCalData187 calData = Build();
            RhUcCompensatorResult result = new RhUcCompensatorResult();
            result.Channel = 0;
            result.LOFreq = 10.25e9;
            calData.VerifyHwConfig(result);
            RhUcCompensatorConfig config = new RhUcCompensatorConfig(0, 0, 57e9, -10.0, 0.0);

            // state responses: default path 22 dB (ATT7:1 at 2 dB) + 1 dB (ATT6x at 2 dB), plus 0, 6, 12 dB
            double actual;
            bool lowPower = calData.QueryAttenState(config, result, 1.0, 0.0, 30.0, out actual);

            Assert.Equal(1, result.Atten_Index);
            Assert.Equal(29.0, actual, 9);
            Assert.False(lowPower);
            RhHwSettingsSingle settings = (RhHwSettingsSingle)result.HwSettings;
            Assert.Equal(2, settings.ATT6_1_dB.val);
            Assert.Equal(2, settings.ATT6_2_dB.val);
            Assert.Equal(5, settings.ATT7_1_dB.val);
            Assert.Equal(1000, settings.ATT7_1_DAC.val);

            // the last state needs the source's low power mode
            Assert.True(calData.QueryAttenState(config, result, 1.0, 0.0, 40.0, out actual));
            Assert.Equal(2, result.Atten_Index);
        }

        [Fact]
        public void SemLo_HasItsOwnDcFlatness_OtherLosUseTheChannels()
        {
            RhRfResponseCalData187 calData = Build(true);

            Assert.Equal(new[] { 10.25e9 }, calData.SemLoFrequencies);
            Assert.Equal(50.0, calData.QueryDcFlatnessResponse(1.0, 1, Channels.Channel1, 10.25e9), 9);
            Assert.Equal(50.0, calData.QueryDcFlatnessResponse(1.0, 1, Channels.Channel2, 10.25e9), 9);
            Assert.Equal(21.0, calData.QueryDcFlatnessResponse(1.0, 1, Channels.Channel2, 11e9), 9);
            Complex flatness = calData.QueryFlatness(Converter.DC, Channels.Channel1, 10.25e9, 0.0, 2);
            Assert.Equal(Math.Pow(10.0, 60.0 / 20.0), flatness.re, 9);
        }

        [Fact]
        public void Build_WithoutTheHeadsCalFileSet_Fails()
        {
            RhRfResponseCalData187 calData = new RhRfResponseCalData187(m_cm, 0, 187, 2, new RhConfig());

            Assert.Throws<KeyNotFoundException>(() => calData.Build(new List<string>()));
        }
    }
}
