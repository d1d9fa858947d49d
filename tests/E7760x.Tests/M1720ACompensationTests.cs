/*
 * Checks the M1720A (hardware id 213) head compensation results against values recomputed from the
 * head's Low IF cal tables. All tests share one simulated platform through the collection fixture,
 * so any test that switches the IF port to High restores Low in a finally block. T reads a cal
 * file by number. HeadTables helpers locate fractional table rows, interpolate dB responses and
 * run the platform's gain (receive) and output (source) compensation. The tests cover channel and
 * LO choice, attenuator state selection, DAC values, detector levels, flatness and frequency
 * limits.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Keysight.ObtPhysics;
using Keysight.ObtPhysics.NG.Core.CalFiles;
using Keysight.ObtPhysics.NG.E7760x;
using Xunit;

namespace E7760x.Tests
{
    /// <summary>
    /// Head compensation of the M1720A (213) through the platform, checked against its Low IF cal tables.
    /// </summary>
    [Collection("M1720A platform")]
    public class M1720ACompensationTests
    {
        // Receiver IF target while the LF DC front-end reference (8103) holds no data: the ranging target power.
        private const double DcRangingTarget = -8;
        /// <summary>
        /// The shared simulated platform, owned by the fixture.
        /// </summary>
        private readonly SimulatedPlatform m_sim;

        public M1720ACompensationTests(M1720APlatform fixture)
        {
            m_sim = fixture.Sim;
        }

        private CalFile T(int number)
        {
            return HeadTables.File(m_sim, number);
        }

        [Fact]
        public void GainAndOutputPowerSettingsComeFromTheLowIfTables()
        {
            List<int> states = new List<int>();
            foreach (double hz in new[] { 24.6e9, 25.9e9 })
            {
                // Channel 0's LO is stored in the table scaled by 1/1e3. In Low IF the IF is the
                // RF minus twice the LO.
                double lo = T(8130)[0, 0] * 1e3;
                RhDcCompensatorResult dc = HeadTables.Gain(m_sim, hz, -10);
                Assert.Equal((0, lo, hz - 2 * lo), (dc.Channel, dc.LOFreq, dc.IFFreq));
                // Row is the fractional position of the frequency in the table's first column; Db
                // interpolates between the neighbouring rows.
                double row = HeadTables.Row(T(8055), 0, hz);
                Func<int, double> dcResponse = s => HeadTables.Db(row, r => T(8010)[r, s]);
                // The receiver picks the first of 31 states whose response reaches −10 − (−8) = −2
                // dB.
                int dcState = Enumerable.Range(0, 31).First(s => dcResponse(s) >= -10 - DcRangingTarget);
                RhHwSettingsDouble rx = (RhHwSettingsDouble)dc.HwSettings;
                Assert.Equal(dcState, dc.Atten_Index);
                Assert.Equal(T(8110)[dcState, 0] / 1e3, (double)rx.ATT7_5_dB.val);
                Assert.Equal(T(8110)[dcState, 1] / 1e3, (double)rx.ATT7_6_dB.val);
                // The DAC code is derived from the attenuator's dB setting through the 8122 table.
                Assert.Equal(HeadTables.Dac(T(8122), 1, rx.ATT7_5_dB.val), (int)rx.ATT7_5_DAC.val);
                Assert.Equal(T(8151)[0] / 1e3, rx.ATT7_8_dB.val);
                // RhGain is the negated response of the chosen state.
                Assert.Equal(-dcResponse(dcState), dc.RhGain, 9);
                Assert.Equal(T(8182)[0, 1] / 1e3, dc.LoSettings.Power.Val);

                RhUcCompensatorResult uc = HeadTables.Output(m_sim, hz, -10);
                // The source uses the nearest table point, not an interpolated value.
                int point = (int)Math.Round(HeadTables.Row(T(8056), 0, hz));
                int amps = T(8125).RowSize;
                // States below amps come from 8040; higher states index 8025, shifted down by
                // amps.
                Func<int, double> ucResponse = s => (s < amps ? T(8040)[point, s] : T(8025)[point, s - amps]) / 1e3;
                // The wanted response is the reference level plus 10 dB, to make up for the −10
                // dBm request.
                double wanted = T(8155)[0] / 1e3 + 10;
                // The source picks the state whose response is closest to the wanted value. Both
                // results here are at or above amps, so they index 8126.
                int ucState = Enumerable.Range(0, amps + T(8126).RowSize).OrderBy(s => Math.Abs(ucResponse(s) - wanted)).First();
                RhHwSettingsDouble tx = (RhHwSettingsDouble)uc.HwSettings;
                Assert.Equal(ucState, uc.Atten_Index);
                Assert.Equal(T(8126)[ucState - amps, 0] / 1e3, (double)tx.ATT7_3_dB.val);
                Assert.Equal(T(8126)[ucState - amps, 1] / 1e3, (double)tx.ATT7_4_dB.val);
                Assert.Equal(HeadTables.Dac(T(8121), 1, tx.ATT7_4_dB.val), (int)tx.ATT7_4_DAC.val);
                Assert.Equal(T(8148)[0], (double)tx.ATT7_2_DAC.val);
                Assert.Equal(-ucResponse(ucState), uc.RhGain, 9);
                // The IF power is the requested power less the head gain.
                Assert.Equal(-10 - uc.RhGain, uc.IfPower, 9);
                Assert.False(uc.LowPowerMode);
                states.AddRange(new[] { dcState, ucState });
            }
            // At 24.6 GHz the states are 5 (receive) and 18 (source); at 25.9 GHz they are 4 and
            // 17.
            Assert.Equal(new[] { 5, 18, 4, 17 }, states);
        }

        [Fact]
        public void DetectorLevelsFlatnessAndRangeComeFromTheLowIfTables()
        {
            PlatformE7760X p = m_sim.Platform;
            double rmsHalf = 20 * Math.Log10(0.5);
            // A source amplitude of 0.5 lowers the reference by 20·log10(0.5), about −6.02 dB.
            Assert.Equal(T(8155)[0] / 1e3 + rmsHalf, p.GetDetectorPowerRef(new RhUcCompensatorConfig(0, 0, 25e9, -10, 0, 0.5), new RhUcCompensatorResult()), 9);
            // With no data in 8103, the receiver reference falls back to the ranging target of −8.
            Assert.Equal(DcRangingTarget, p.GetDetectorPowerRef(new RhDcCompensatorConfig(0, 0, 25e9, -10, 0, false, 0, 0), new RhDcCompensatorResult()));

            // 3 GHz is row 4 of the LF IF cable alignment frequencies
            Assert.Equal(3e6, T(8059)[4]);
            // The target level is the same whichever way the bool argument is set.
            Assert.Equal(T(8100)[4] / 1e3, p.GetDetectorTargetLevel(0, 3e9, true));
            Assert.Equal(T(8100)[4] / 1e3, p.GetDetectorTargetLevel(0, 3e9, false));
            Assert.Equal(T(8101)[4] / 1e3, p.GetInternalLoopbackPathGain(0, 3e9));
            // Head 213 has no default cable-alignment attenuation for this call, so it throws.
            Assert.Throws<ArgumentException>(() => p.GetDefaultAttForCableAlign(0, 0, 25e9, RhIfTarget.Default));

            p.GetFrequencyRange(0, out double min, out double max);
            Assert.Equal((24.5e9, 30e9), (min, max));
            // The limits of 24.5 and 30 GHz come from the first and last rows of 8131.
            Assert.Equal((T(8131)[0, 1] * 1e3, T(8131)[3, 2] * 1e3), (min, max));

            // flatness of the 24.6 GHz output state, at the RF of an IF offset, between the table's frequency points
            RhUcCompensatorResult uc = HeadTables.Output(m_sim, 24.6e9, -10);
            // The column is the chosen state less the amplifier states, i.e. its index within
            // 8025.
            int column = uc.Atten_Index - T(8125).RowSize;
            foreach (double offset in new[] { 0, -25e6, 40e6 })
            {
                double row = HeadTables.Row(T(8056), 0, 24.6e9 + offset);
                // Flatness is the state's interpolated response at the RF shifted by the offset.
                Assert.Equal(HeadTables.Db(row, r => T(8025)[r, column]), HeadTables.FlatnessDb(m_sim, uc, offset), 9);
            }

            // The High IF port has no DC reference data, so loopback gain is rejected. The finally
            // block restores Low for the other tests.
            m_sim.Head.ConfigureIfPort(RhIfPortConfig.High);
            try
            {
                Assert.Contains("DC reference", Assert.Throws<Exception>(() => p.GetInternalLoopbackPathGain(0, 3e9)).Message);
            }
            finally
            {
                m_sim.Head.ConfigureIfPort(RhIfPortConfig.Low);
            }
        }

        [Fact]
        public void ChannelsComeFromTheIfPortsChannelTables()
        {
            RhDcCompensatorResult edge = HeadTables.Gain(m_sim, 26e9, -10);
            double lo = T(8130)[1, 0] * 1e3;
            // At 26 GHz the head uses channel 1, with IF = 3 × LO − RF and the spectrum reversed.
            Assert.Equal((1, lo, 3 * lo - 26e9, true), (edge.Channel, edge.LOFreq, edge.IFFreq, edge.SpectrumReversal));
            Assert.Equal(3, HeadTables.Output(m_sim, 30e9, -10).Channel);
            // Frequencies outside 24.5–30 GHz are rejected for both the receiver and the source.
            Assert.Contains("invalid frequency", Assert.Throws<Exception>(() => HeadTables.Gain(m_sim, 24.4e9, -10)).Message);
            Assert.Contains("invalid frequency", Assert.Throws<Exception>(() => HeadTables.Output(m_sim, 30.1e9, -10)).Message);

            m_sim.Head.ConfigureIfPort(RhIfPortConfig.High);
            try
            {
                RhUcCompensatorResult high = HeadTables.Output(m_sim, 24.6e9, -10);
                lo = T(8133)[0, 0] * 1e3;
                // On the High port the IF is the RF minus one LO, with no reversal.
                Assert.Equal((0, lo, 24.6e9 - lo, false), (high.Channel, high.LOFreq, high.IFFreq, high.SpectrumReversal));
                Assert.Equal(2, HeadTables.Gain(m_sim, 29e9, -10).Channel);
            }
            finally
            {
                m_sim.Head.ConfigureIfPort(RhIfPortConfig.Low);
            }
        }

        [Fact]
        public void AttenuatorStatesFollowThePowerAndOnlyTheSourceHasALowPowerMode()
        {
            // A very weak input needs no attenuation, so state 0 is chosen.
            Assert.Equal(0, HeadTables.Gain(m_sim, 24.6e9, -80).Atten_Index);
            RhDcCompensatorResult strong = HeadTables.Gain(m_sim, 24.6e9, 30);
            Assert.False(strong.HighPowerMode);
            // Stronger input chooses a higher state; high power mode stays off even at 30 dBm.
            Assert.True(strong.Atten_Index > HeadTables.Gain(m_sim, 24.6e9, 20).Atten_Index);
            // beyond the last state's response the receiver keeps the last state
            RhDcCompensatorResult beyond = HeadTables.Gain(m_sim, 24.6e9, 100);
            // When no state's response is large enough, the receiver keeps the last row of 8110.
            Assert.Equal(T(8110).RowSize - 1, beyond.Atten_Index);
            Assert.Equal(T(8110)[beyond.Atten_Index, 0] / 1e3, (double)((RhHwSettingsDouble)beyond.HwSettings).ATT7_5_dB.val);

            // -60 dBm lies beyond the attenuators: the -40 dBm state in low power mode, less the low power offset
            RhUcCompensatorResult mid = HeadTables.Output(m_sim, 24.6e9, -40);
            RhUcCompensatorResult low = HeadTables.Output(m_sim, 24.6e9, -60);
            // The low power offset is read from the table row at or below the frequency's
            // fractional row.
            double offset = T(8070)[(int)Math.Floor(HeadTables.Row(T(8056), 0, 24.6e9)), 1] / 1e3;
            Assert.False(mid.LowPowerMode);
            Assert.True(low.LowPowerMode);
            Assert.Equal(mid.Atten_Index, low.Atten_Index);
            // Low power mode reuses the −40 dBm state, and its gain drops by that offset.
            Assert.Equal(mid.RhGain - offset, low.RhGain, 9);
        }
    }
}
