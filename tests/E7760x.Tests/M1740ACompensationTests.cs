/*
 * Checks the M1740A compensators reached through the simulated platform against the head's cal
 * tables. T fetches a table by number through HeadTables. AssertChannel, DcResponse, DcWanted and
 * UcResponse rebuild from those tables the channel, LO, IF and gain that a Gain (receiver) or
 * Output (source) result ought to carry, and each test compares them with the compensator's own
 * figures. Some tests write into tables or back-door latches of the shared fixture and undo the
 * change in a finally block, so a failing assertion does not leak into later tests.
 */
using System;
using System.Linq;
using Keysight.ObtPhysics;
using Keysight.ObtPhysics.NG.Core.CalFiles;
using Keysight.ObtPhysics.NG.E7760x;
using Xunit;

namespace E7760x.Tests
{
    /// <summary>
    /// Head compensation of the M1740A (233.1) through the platform, checked against its cal tables (port A, IF only).
    /// </summary>
    [Collection("M1740A platform")]
    public class M1740ACompensationTests
    {
        private readonly SimulatedPlatform m_sim;

        public M1740ACompensationTests(M1740APlatform fixture)
        {
            m_sim = fixture.Sim;
        }

        /// <summary>
        /// Short form of HeadTables.File for this fixture's platform. The returned CalFile is
        /// written to directly in some tests, and those writes change later compensator results.
        /// </summary>
        private CalFile T(int number)
        {
            return HeadTables.File(m_sim, number);
        }

        /// <summary>
        /// The channel whose RF range holds hz, its LO by sideband and the IF at four times the LO.
        /// </summary>
        private int AssertChannel(int definition, int sidebands, double hz, IRhCompensatorResult result)
        {
            CalFile def = T(definition);
            // Table RF edges are scaled by 1e3 to hertz and each range is half-open, so at a
            // shared edge the first match is the upper channel. A frequency in no range makes
            // First throw.
            int ch = Enumerable.Range(0, def.RowSize).First(c => hz >= def[c, 0] * 1e3 && hz < def[c, 1] * 1e3);
            // A positive sideband entry means upper sideband, with the LO from column 2. Otherwise
            // the LO comes from column 3 and spectrum reversal is expected.
            bool usb = T(sidebands)[ch] > 0;
            double lo = def[ch, usb ? 2 : 3] * 1e3;
            Assert.Equal((ch, lo, !usb), (result.Channel, result.LOFreq, result.SpectrumReversal));
            // The IF lies four times the LO away from the RF: a 5.15 GHz LO at 24.6 GHz gives
            // |24.6 - 20.6| = 4.0 GHz. The comparison is rounded to whole hertz.
            Assert.Equal(Math.Abs(hz - 4 * lo), result.IFFreq, 0);
            return ch;
        }

        /// <summary>
        /// Receiver response: the absolute response of the RF attenuator column, the demodulator attenuation and the port offset.
        /// </summary>
        private double DcResponse(int ch, double row, bool attenPath, int absColumn, int demodDb)
        {
            bool usb = T(8042)[ch] > 0;
            // Path and sideband together pick one of four absolute-response tables. The
            // demodulator column and the port offset in column 0 are added at each row before
            // HeadTables.Db takes the possibly fractional row.
            CalFile abs = T(attenPath ? (usb ? 8043 : 8044) : (usb ? 8047 : 8048));
            return HeadTables.Db(row, r => abs[ch, r, absColumn] + T(8051)[ch, r, demodDb] + T(8053)[ch, 0]);
        }

        private double DcResponse(int ch, double row, RhDcCompensatorResult result)
        {
            RhHwSettings_M1740A hw = (RhHwSettings_M1740A)result.HwSettings;
            // Atten_Index from 1000 upward marks the attenuator path; below it, the column comes
            // from ATT_RX_dB alone.
            bool attenPath = result.Atten_Index >= 1000;
            // On the attenuator path, 20 dB high and 10 dB attenuation with a table offset of 5000
            // give 20 + 10 - 5 + 5 = 30, which is column 6. On the other path, 10 dB is column 2.
            // The int cast truncates, so 12.5 dB also lands in column 2.
            double rfAtten = attenPath ? hw.ATT_RX_High_dB.val + hw.ATT_RX_dB.val - T(8054)[ch, 0] / 1e3 + 5 : hw.ATT_RX_dB.val;
            return DcResponse(ch, row, attenPath, (int)(rfAtten / 5), (int)hw.ATT_DEMOD_dB.val);
        }

        /// <summary>
        /// Receiver response wanted at an input power: the mixer response of atten state 5 (AT2 default, demod default)
        /// and the front-end reference give the IF target.
        /// </summary>
        private double DcWanted(int ch, double row, double inputPower)
        {
            // Atten state 5 is column 1 of the attenuator path, with the default demodulator
            // column read from the table scaled by 1e3. The wanted response is the input power
            // plus that mixer response, less the front-end reference minus 39.
            double mixer = DcResponse(ch, row, true, 1, (int)(T(8055)[ch, 0] / 1e3));
            return inputPower + mixer - (T(8057)[ch, 0] / 1e3 - 39);
        }

        /// <summary>
        /// Source response: absolute response of the AT1 column, ATT_MOD, AT2 and the TX IF attenuator at the IF of each row.
        /// </summary>
        private double UcResponse(int ch, double lo, double row, RhUcCompensatorResult result)
        {
            RhHwSettings_M1740A hw = (RhHwSettings_M1740A)result.HwSettings;
            bool usb = T(8002)[ch] > 0;
            // The source reverses the receiver's test: Atten_Index below 1000 means the amplifier
            // path, whose AT1 column uses ATT_TX_High_dB.
            bool ampPath = result.Atten_Index < 1000;
            CalFile abs = T(ampPath ? (usb ? 8007 : 8008) : (usb ? 8003 : 8004));
            double at1 = ampPath ? hw.ATT_TX_High_dB.val : hw.ATT_TX_Low_dB.val;
            // Default TX IF attenuator column, stored in the table scaled by 1e3.
            int ifDefault = (int)(T(8017)[0] / 1e3);
            // For each RF row the IF is |RF - 4·LO| in hertz. Its fractional row in the IF cable
            // frequency table is rounded half away from zero, so 2.5 picks row 3 of the IF
            // attenuator and cable tables.
            Func<int, int> cable = r => (int)Math.Round(HeadTables.Row(T(8070), 0, Math.Abs(T(8001)[r, ch] * 1e3 - 4 * lo)), MidpointRounding.AwayFromZero);
            // The ATT_MOD column is its dB value less the table's ATT_MOD offset. The IF
            // attenuator table is added at the set column and at the default column, and column 0
            // of the cable table is subtracted.
            return HeadTables.Db(row, r => abs[ch, r, (int)(at1 / 5)] + T(8012)[ch, r, (int)(hw.ATT_MOD_dB.val - T(8024)[ch] / 1e3)]
                + T(8011)[ch, r, (int)(hw.ATT_TX_dB.val / 5)] + T(8025)[cable(r), (int)hw.IF_TX_ATTEN_dB.val]
                + T(8025)[cable(r), ifDefault] - T(8014)[cable(r), 0]);
        }

        [Fact]
        public void GainAndOutputPowerSettingsComeFromTheHeadTables()
        {
            // One receiver and one source result per frequency are kept, so the two frequencies
            // can be shown after the loop to yield different filters, LO powers and gains.
            RhDcCompensatorResult[] dcs = new RhDcCompensatorResult[2];
            RhUcCompensatorResult[] ucs = new RhUcCompensatorResult[2];
            double[] hzs = { 24.6e9, 39e9 };
            for (int i = 0; i < 2; i++)
            {
                double hz = hzs[i];
                // Gain is asked for at an input of -10. The head gain must match the rebuilt
                // response to 9 decimals and lie within 0.5 dB of the wanted response.
                RhDcCompensatorResult dc = dcs[i] = HeadTables.Gain(m_sim, hz, -10);
                int ch = AssertChannel(8040, 8042, hz, dc);
                double row = HeadTables.Row(T(8041), ch, hz);
                RhHwSettings_M1740A rx = (RhHwSettings_M1740A)dc.HwSettings;
                Assert.Equal((RhHwSettings_M1740A.Filter)(int)T(8040)[ch, 4], rx.RX_Filter.val);
                Assert.Equal(DcResponse(ch, row, dc), -dc.RhGain, 9);
                Assert.InRange(-dc.RhGain - DcWanted(ch, row, -10), -0.5, 0.5);
                // The demodulator DAC must equal what HeadTables.Dac finds in the DAC table for
                // index ch + 1 at the chosen demodulator dB.
                Assert.Equal(HeadTables.Dac(T(8052), ch + 1, rx.ATT_DEMOD_dB.val), (int)rx.ATT_DEMOD_DAC.val);
                Assert.Equal(T(8056)[ch, 1] / 1e3, rx.IF_RX_ATTEN_dB.val);
                // The LO power comes from column 1 of the receiver LO table, scaled by 1e3.
                Assert.Equal(T(8192)[ch, 1] / 1e3, dc.LoSettings.Power.Val);

                RhUcCompensatorResult uc = ucs[i] = HeadTables.Output(m_sim, hz, -10);
                ch = AssertChannel(8000, 8002, hz, uc);
                row = HeadTables.Row(T(8001), ch, hz);
                RhHwSettings_M1740A tx = (RhHwSettings_M1740A)uc.HwSettings;
                Assert.Equal((RhHwSettings_M1740A.Filter)(int)T(8000)[ch, 4], tx.TX_Filter.val);
                Assert.Equal(UcResponse(ch, uc.LOFreq, row, uc), -uc.RhGain, 9);
                // IF target: the target atten of the IF target, with the RMS term held at -13.5 dB
                Assert.InRange(-uc.RhGain - (T(8018)[0] / 1e3 - 13.5 + 10), -0.5, 0.5);
                Assert.Equal(HeadTables.Dac(T(8013), ch + 1, tx.ATT_MOD_dB.val), (int)tx.ATT_MOD_DAC.val);
                Assert.Equal(T(8026)[ch], (double)tx.MOD_CW_DAC.val);
                // IfPower is the requested -10 less the head gain, so a gain of -14 gives an IF
                // power of 4.
                Assert.Equal(-10 - uc.RhGain, uc.IfPower, 9);
                Assert.Equal((T(8193)[ch, 1] / 1e3, T(8193)[ch, 2] / 1e3), (uc.LoSettings.Power.Val, uc.LoSettings.MainAttendB.Val));
            }
            Assert.NotEqual(((RhHwSettings_M1740A)dcs[0].HwSettings).RX_Filter.val, ((RhHwSettings_M1740A)dcs[1].HwSettings).RX_Filter.val);
            Assert.NotEqual(dcs[0].LoSettings.Power.Val, dcs[1].LoSettings.Power.Val);
            Assert.NotEqual(dcs[0].RhGain, dcs[1].RhGain);
            Assert.NotEqual(ucs[0].RhGain, ucs[1].RhGain);

            // column 0 of the LO tables is the head's own LO attenuation
            T(8192)[0, 0] = 3000;
            // Scaled by 1e3, 3000 and 5000 give LO_RX_ATTEN 3 and LO_TX_ATTEN 5 at 24.6 GHz, which
            // lies in channel 0.
            T(8193)[0, 0] = 5000;
            try
            {
                Assert.Equal(3, ((RhHwSettings_M1740A)HeadTables.Gain(m_sim, 24.6e9, -10).HwSettings).LO_RX_ATTEN.val);
                Assert.Equal(5, ((RhHwSettings_M1740A)HeadTables.Output(m_sim, 24.6e9, -10).HwSettings).LO_TX_ATTEN.val);
            }
            finally
            {
                // Set back to 0 even when an assertion fails, since the tables are shared with the
                // rest of the collection.
                T(8192)[0, 0] = 0;
                T(8193)[0, 0] = 0;
            }
        }

        [Fact]
        public void DetectorLevelsDefaultAttensFlatnessAndRangeComeFromTheHeadTables()
        {
            PlatformE7760X p = m_sim.Platform;
            // Both detector references come from single-value tables scaled by 1e3. The next lines
            // pin them at -3 and -15.
            Assert.Equal(T(8020)[0] / 1e3, p.GetDetectorPowerRef(new RhUcCompensatorConfig(0, 0, 25e9, -10, 0), new RhUcCompensatorResult()));
            Assert.Equal(T(8058)[0] / 1e3, p.GetDetectorPowerRef(new RhDcCompensatorConfig(0, 0, 25e9, -10, 0, false, 0, 0), new RhDcCompensatorResult()));
            Assert.Equal((-3.0, -15.0), (T(8020)[0] / 1e3, T(8058)[0] / 1e3));

            // 3 GHz is row 5 of the IF cable alignment frequencies; the IF-only port is column 0
            Assert.Equal(3e6, T(8070)[5]);
            // With true the target level is read from table 8059, and with false from table 8021,
            // each at row 5, column 0.
            Assert.Equal(T(8059)[5, 0] / 1e3, p.GetDetectorTargetLevel(0, 3e9, true));
            Assert.Equal(T(8021)[5, 0] / 1e3, p.GetDetectorTargetLevel(0, 3e9, false));
            // No internal loopback path gain is given here, and the call returns NaN.
            Assert.True(double.IsNaN(p.GetInternalLoopbackPathGain(0, 3e9)));

            // For each channel the default list is 25 and att with its DAC from table 8013, then
            // 10 and att with its DAC from table 8052. Att falls by 2 per listed channel, from 6
            // at channel 2 to 0 at channel 7.
            foreach ((double hz, int ch, double att) in new[] { (28e9, 2, 6.0), (31e9, 3, 4.0), (39e9, 5, 2.0), (43e9, 7, 0.0) })
            {
                double[] expected = { 25, att, HeadTables.Dac(T(8013), ch + 1, att), 10, att, HeadTables.Dac(T(8052), ch + 1, att) };
                Assert.Equal(expected, p.GetDefaultAttForCableAlign(0, ch, hz, RhIfTarget.Default));
            }

            // The range runs from the start of channel 0 to the end of channel 7 in the source
            // channel table, 24 to 44 GHz, with the gap included.
            p.GetFrequencyRange(0, out double min, out double max);
            Assert.Equal((24e9, 44e9), (min, max));
            Assert.Equal((T(8000)[0, 0] * 1e3, T(8000)[7, 1] * 1e3), (min, max));

            // receiver flatness at a frequency point (24.5 GHz, IF 4.0 GHz) and half way to the next (24.625 GHz)
            RhDcCompensatorResult dc = HeadTables.Gain(m_sim, 24.6e9, -10);
            // Offsets are taken from 24.6 GHz: +0.1 GHz is expected at row 2.0, -0.025 GHz at row
            // 2.5, and 0 at the row of 24.6 GHz itself. All three use the hardware settings of the
            // one Gain result.
            foreach ((double offset, double row) in new[] { (0.1e9, 2.0), (-0.025e9, 2.5), (0, HeadTables.Row(T(8041), 0, 24.6e9)) })
            {
                Assert.Equal(DcResponse(0, row, dc), HeadTables.FlatnessDb(m_sim, dc, offset), 9);
            }
        }

        /// <summary>
        /// The back-door ATT_MOD offset and the V6 sideband flag rebuild the head tables; flatness queries follow them.
        /// </summary>
        [Fact]
        public void FlatnessFollowsTheTablesRebuiltByTheAttModOffsetAndSidebandLatches()
        {
            // With an ATT_MOD offset of 4 in the back door, the source flatness at offset 0 must
            // still equal the new gain.
            m_sim.Set("BD_ATT_MOD_OFFSET", 4);
            try
            {
                RhUcCompensatorResult uc = HeadTables.Output(m_sim, 24.6e9, -10);
                Assert.Equal(-uc.RhGain, HeadTables.FlatnessDb(m_sim, uc, 0), 9);
            }
            finally
            {
                m_sim.Set("BD_ATT_MOD_OFFSET", 0);
            }

            // Adds milliDb to every entry of the two absolute tables DcResponse picks when the
            // sideband entry is not positive, so 1000 moves them by 1 dB.
            void ShiftAbsoluteResponses(int milliDb)
            {
                foreach (CalFile file in new[] { T(8044), T(8048) })
                {
                    for (int i = 0; i < file.Size; i++)
                    {
                        file[i] += milliDb;
                    }
                }
            }
            ShiftAbsoluteResponses(1000);
            // With V6 sidebands on, the receiver flatness must follow the shifted tables and match
            // the gain computed from them.
            m_sim.Set("BD_ENABLE_V6_SIDEBANDS", 1);
            try
            {
                RhDcCompensatorResult dc = HeadTables.Gain(m_sim, 24.6e9, -10);
                Assert.Equal(-dc.RhGain, HeadTables.FlatnessDb(m_sim, dc, 0), 9);
            }
            finally
            {
                ShiftAbsoluteResponses(-1000);
                m_sim.Set("BD_ENABLE_V6_SIDEBANDS", 0);
            }
        }

        [Fact]
        public void ChannelsTakeTheUpperChannelAtAnEdgeAndLeaveTheGapUncovered()
        {
            // 26 GHz lies on the edge between channels 0 and 1. The platform and the half-open
            // ranges of AssertChannel both give channel 1.
            Assert.Equal(1, AssertChannel(8000, 8002, 26e9, HeadTables.Output(m_sim, 26e9, -10)));
            // 44 GHz, the top edge of channel 7, is still accepted by the compensators, though the
            // half-open test of AssertChannel would find no channel there.
            foreach ((double hz, int ch) in new[] { (24e9, 0), (26e9, 1), (30e9, 3), (36e9, 4), (44e9, 7) })
            {
                Assert.Equal(ch, HeadTables.Gain(m_sim, hz, -10).Channel);
                Assert.Equal(ch, HeadTables.Output(m_sim, hz, -10).Channel);
            }
            // 32 and 34 GHz fall between channels 3 and 4, and 44.1 GHz lies above the band. Both
            // compensators throw with "invalid frequency".
            foreach (double hz in new[] { 32e9, 34e9, 44.1e9 })
            {
                Assert.Contains("invalid frequency", Assert.Throws<Exception>(() => HeadTables.Gain(m_sim, hz, -10)).Message);
                Assert.Contains("invalid frequency", Assert.Throws<Exception>(() => HeadTables.Output(m_sim, hz, -10)).Message);
            }
        }

        [Fact]
        public void AttenuatorStatesTrackInputPowerAndNoPowerModeIsUsed()
        {
            // Row of 24.6 GHz in channel 0, used for every input level below.
            double row = HeadTables.Row(T(8041), 0, 24.6e9);
            foreach (double input in new[] { -40.0, -25, -16, -15, -3, 10 })
            {
                RhDcCompensatorResult dc = HeadTables.Gain(m_sim, 24.6e9, input);
                // The attenuator path (Atten_Index 1000 and up) is chosen from an input of -15
                // upward: -16 stays off it and -15 takes it.
                Assert.Equal(input >= -15, dc.Atten_Index >= 1000);
                Assert.Equal(DcResponse(0, row, dc), -dc.RhGain, 9);
                // The message carries the input, the index and the error, so a failing level can
                // be told apart.
                Assert.True(Math.Abs(-dc.RhGain - DcWanted(0, row, input)) <= 0.5, input + " " + dc.Atten_Index + " " + (-dc.RhGain - DcWanted(0, row, input)));
            }

            // With the high-power threshold override latch at 1, even an input of 25 does not
            // select high-power mode. The latch goes back to 0 in finally.
            m_sim.Platform.GetLatch("BD RhOverrideDcHighPowerThreshold").Set(1);
            try
            {
                Assert.False(HeadTables.Gain(m_sim, 24.6e9, 25).HighPowerMode);
            }
            finally
            {
                m_sim.Platform.GetLatch("BD RhOverrideDcHighPowerThreshold").Set(0);
            }
            foreach (double level in new[] { -60.0, -17, -15, 0, 10 })
            {
                // Across output levels from -60 to 10, the IF power stays within 0.5 dB of the IF
                // target less 13.5, and low-power mode is never chosen.
                RhUcCompensatorResult uc = HeadTables.Output(m_sim, 28.4e9, level);
                Assert.InRange(uc.IfPower - (T(8018)[0] / 1e3 - 13.5), -0.5, 0.5);
                Assert.False(uc.LowPowerMode);
            }
        }

        /// <summary>
        /// The base-box cable-loss files 6231 (DC) and 7131 (UC), a column per head, reach head 0's own tables by row.
        /// </summary>
        [Fact]
        public void CableLossFilesReachTheM1740ATables()
        {
            // Each base-box file holds one column per head, so entry row·MAX_RH + head addresses
            // one head's row; 3·heads is row 3 of head 0.
            int heads = HwSystemConfig.MAX_RH;
            Assert.True(m_sim.Platform.SetCalFileValue(6231, 3 * heads, -700));
            Assert.True(m_sim.Platform.SetCalFileValue(7131, 2 * heads, 1500));
            try
            {
                Assert.Equal(-700, T(8190)[3]);
                Assert.Equal(1500, T(8191)[2]);
                // Reading back returns the written 1500, while the next index, row 2 of head 1,
                // still reads 0.
                Assert.True(m_sim.Platform.GetCalFileValue(7131, 2 * heads, out double value));
                Assert.Equal(1500, value);
                Assert.True(m_sim.Platform.GetCalFileValue(7131, 2 * heads + 1, out value));
                Assert.Equal(0, value);
            }
            finally
            {
                // The head's table entries are reset to 0 even when an assertion fails.
                T(8190)[3] = 0;
                T(8191)[2] = 0;
            }
        }
    }
}
