/*
 * Extension helpers on the simulated platform reach the M1740A head's latches by name and its
 * registers by offset, and the tests drive an M1740A controller through them. L and Set address a
 * latch as "RH <name>_0", while Reg and Poke move 4-byte registers through the head's session.
 * AssertLatches compares a space-separated name list against values in order. StableAcrossTheBand
 * sweeps a trigger DAC through three levels and reports what the detector saw. The tests share one
 * platform fixture, so most of them return the head to a known state, often with SetInitialState,
 * before leaving.
 */
using System;
using System.Linq;
using Keysight.ObtPhysics.NG.E7760x;
using Xunit;

namespace E7760x.Tests
{
    /// <summary>
    /// The head's latches and registers as the head holds them.
    /// </summary>
    internal static class HeadAccess
    {
        /// <summary>
        /// The "RH " prefix and "_0" suffix tie every lookup to head 0's latches.
        /// </summary>
        public static ulong L(this SimulatedPlatform sim, string name)
        {
            return sim.Platform.GetLatch("RH " + name + "_0").Value;
        }

        public static void Set(this SimulatedPlatform sim, string name, ulong value)
        {
            sim.Platform.GetLatch("RH " + name + "_0").Set(value);
        }

        public static uint Reg(this SimulatedPlatform sim, uint offset)
        {
            // The session call returns 0 on success; any other status fails the test instead of
            // returning the value.
            Assert.Equal(0, sim.Head.RemoteHeadSession.ReadLatch(offset, 4, out uint value));
            return value;
        }

        public static void Poke(this SimulatedPlatform sim, uint offset, uint value)
        {
            Assert.Equal(0, sim.Head.RemoteHeadSession.WriteLatch(offset, 4, value));
        }

        public static void AssertLatches(this SimulatedPlatform sim, string names, params ulong[] values)
        {
            // Names are split on single spaces, so a double space would yield an empty name. The
            // values must match the names one for one, in count and order.
            string[] n = names.Split(' ');
            Assert.Equal(values, n.Select(sim.L).ToArray());
        }

        /// <summary>
        /// IsStableTrigStatus with the trigger DAC below, inside and above the simulated input's noise band.
        /// </summary>
        public static string StableAcrossTheBand(IRhController head, RhTrigDacType dac)
        {
            // Each DAC value is set before the status is read, so the DAC is left at 0xF000. A
            // stable reading prints its status and an unstable one "-", giving "1 - 0" when only
            // 0x8000 lies inside the noise band.
            return string.Join(" ", new uint[] { 0x1000, 0x8000, 0xF000 }.Select(v =>
            {
                head.SetTriggerDac(dac, v);
                bool stable = head.IsStableTrigStatus(dac, 0, out byte status);
                return stable ? status.ToString() : "-";
            }));
        }
    }

    [Collection("M1740A platform")]
    public class M1740AControllerTests
    {
        private readonly SimulatedPlatform m_sim;
        private readonly IRhController m_head;

        public M1740AControllerTests(M1740APlatform platform)
        {
            m_sim = platform.Sim;
            m_head = m_sim.Head;
        }

        /// <summary>
        /// Port A source settings on the high AT1 path, with only AT1 varied. The other fixed
        /// values are what the attenuator test expects to find in the latches.
        /// </summary>
        private static RhHwSettings_M1740A TxHighOnPortA(double at1)
        {
            RhHwSettings_M1740A s = new RhHwSettings_M1740A();
            s.IsPortA.val = true;
            s.ATT_TX_High_dB.val = at1;
            s.ATT_TX_dB.val = 15;
            s.TX_Filter.val = RhHwSettings_M1740A.Filter.Filt31;
            s.ATT_MOD_DAC.val = 1234;
            s.MOD_CW_DAC.val = 0x40;
            s.IF_TX_ATTEN_dB.val = 10.5;
            s.MOD_MIX_SENSE_INVERT.val = true;
            s.LO_TX_ATTEN.val = 5;
            s.LO_TX_DIV2.val = true;
            return s;
        }

        [Fact]
        public void TxRxModeSetsTheTriggerLatchesAndATxOnlyPortForcesTxRx()
        {
            // Rx leaves TRIG_MODE at 0 and sets SELECT_TX.
            m_head.SetTxMode(RhTxMode.Rx);
            Assert.Equal(RhTxMode.Rx, m_head.GetTxMode());
            m_sim.AssertLatches("TRIG_MODE SELECT_TX TRIG_POLARITY", 0, 1, 0);

            // The forced TrigConn writes trigger mode 7, and SetTxMode(TrigSig, true) below leaves
            // it at 7.
            m_head.SetTxModeForced(RhTxMode.TrigConn, true);
            Assert.Equal(RhTxMode.TrigConn, m_head.GetTxMode());
            m_sim.AssertLatches("TRIG_MODE SELECT_TX TRIG_POLARITY", 7, 0, 0);
            m_head.SetTxMode(RhTxMode.TrigSig, true);
            m_sim.AssertLatches("TRIG_MODE SELECT_TX TRIG_POLARITY", 7, 0, 0);
            ((RhController_M1740A_1)m_head).TriggerSource = 5;
            m_head.SetTxMode(RhTxMode.TrigSig);
            m_sim.AssertLatches("TRIG_MODE SELECT_TX TRIG_POLARITY", 5, 0, 1);
            m_head.SetTxMode(RhTxMode.Tx);
            m_sim.AssertLatches("TRIG_MODE SELECT_TX TRIG_POLARITY", 0, 0, 0);

            // A Tx-only port writes 0 to BD_TX_PORT, and from then on a request for Rx is taken as
            // TxRx, with all three trigger latches at 0.
            m_head.ConfigureTxPort(RhTxPortConfig.Tx);
            Assert.Equal(0ul, m_sim.L("BD_TX_PORT"));
            m_head.SetTxMode(RhTxMode.Rx);
            Assert.Equal(RhTxMode.TxRx, m_head.GetTxMode());
            m_sim.AssertLatches("TRIG_MODE SELECT_TX TRIG_POLARITY", 0, 0, 0);
            Assert.Throws<Exception>(() => m_head.ConfigureTxPort((RhTxPortConfig)2));

            // The TxRx port writes 1, and after it Tx is kept as asked.
            m_head.ConfigureTxPort(RhTxPortConfig.TxRx);
            Assert.Equal(1ul, m_sim.L("BD_TX_PORT"));
            m_head.SetTxMode(RhTxMode.Tx);
            Assert.Equal(RhTxMode.Tx, m_head.GetTxMode());
        }

        [Fact]
        public void OnlyTheLocalPathAndTheHeadsIfAndLoPortsAreTakenAndSetTheirSwitches()
        {
            const string tx = "X_C_IF_TX_SW2 Y_C_IF_TX_SW2 C_IF_TX_SW3 X_C_IF_TX_SW4 Y_C_IF_TX_SW4 C_IF_TX_SW5";
            const string rx = "C_IF_RX_SW2 X_C_IF_RX_SW3 Y_C_IF_RX_SW3 C_IF_RX_SW4";
            const string lo = "C_LO_RX_SW1 C_LO_RX_SW2 C_LO_RX_SW3 C_LO_RX_VCO_SW";
            // Only the Local path is accepted for TX and RX; other paths throw.
            m_head.ConfigureTxPath(RhPathConfig.Local);
            m_head.ConfigureRxPath(RhPathConfig.Local);
            Assert.Throws<Exception>(() => m_head.ConfigureTxPath(RhPathConfig.HighIfSingle));
            Assert.Throws<Exception>(() => m_head.ConfigureRxPath(RhPathConfig.LowIfSingle));

            // IfLoCombined sets both TX SW2 switches and TX SW5, and of the RX switches only SW4.
            m_head.ConfigureIfPort(RhIfPortConfig.IfLoCombined);
            m_sim.AssertLatches(tx, 1, 1, 0, 0, 0, 1);
            m_sim.AssertLatches(rx, 0, 0, 0, 1);
            // A Loop pair sets only TX SW3 and leaves RX as before. Mixing Loop with IfOnly, or
            // asking for High, throws.
            m_head.ConfigureIfPort(RhIfPortConfig.Loop, RhIfPortConfig.Loop);
            m_sim.AssertLatches(tx, 0, 0, 1, 0, 0, 0);
            m_sim.AssertLatches(rx, 0, 0, 0, 1);
            Assert.Throws<Exception>(() => m_head.ConfigureIfPort(RhIfPortConfig.Loop, RhIfPortConfig.IfOnly));
            Assert.Throws<Exception>(() => m_head.ConfigureIfPort(RhIfPortConfig.High));
            // TxRxCombined on TX with IfOnly on RX sets TX SW2 and SW3 and all four RX switches.
            m_head.ConfigureIfPort(RhIfPortConfig.TxRxCombined, RhIfPortConfig.IfOnly);
            m_sim.AssertLatches(tx, 1, 1, 1, 0, 0, 0);
            m_sim.AssertLatches(rx, 1, 1, 1, 1);

            // The RX IF switch splits TX from RX when the head's TX IF port is configured combined (service back door)
            m_sim.Set("BD_TX_IF_PORT", (ulong)RhIfPortConfig.TxRxCombined);
            m_sim.Set("BD_RX_IF_PORT", (ulong)RhIfPortConfig.TxRxCombined);
            m_sim.Set("BD_PORT_CONFIG", 1);
            m_sim.AssertLatches(rx, 1, 0, 1, 1);
            m_sim.Set("BD_TX_IF_PORT", (ulong)RhIfPortConfig.IfOnly);
            m_sim.Set("BD_RX_IF_PORT", (ulong)RhIfPortConfig.IfOnly);
            // IfOnly sets every listed TX and RX IF switch.
            m_head.ConfigureIfPort(RhIfPortConfig.IfOnly);
            m_sim.AssertLatches(tx, 1, 1, 1, 1, 1, 1);
            m_sim.AssertLatches(rx, 1, 1, 1, 1);

            // The IF target is stored as its enum value in BD_IF_TARGET, with Default as 0.
            m_head.ConfigureIfTarget(RhIfTarget.Bugatti);
            Assert.Equal((ulong)RhIfTarget.Bugatti, m_sim.L("BD_IF_TARGET"));
            m_head.ConfigureIfTarget(RhIfTarget.Default);
            Assert.Equal(0ul, m_sim.L("BD_IF_TARGET"));

            // The TxRxCombined/IfLoCombined pair and the Internal pair leave the same LO latches 1
            // 1 2 0. Only a TxRxCombined pair clears SW1 and SW2, and IfLoCombined with
            // TxRxCombined throws.
            m_head.ConfigureLoPort(RhLoPortConfig.TxRxCombined, RhLoPortConfig.IfLoCombined);
            m_sim.AssertLatches(lo, 1, 1, 2, 0);
            m_head.ConfigureLoPort(RhLoPortConfig.Internal, RhLoPortConfig.Internal);
            m_sim.AssertLatches(lo, 1, 1, 2, 0);
            Assert.Throws<Exception>(() => m_head.ConfigureLoPort(RhLoPortConfig.IfLoCombined, RhLoPortConfig.TxRxCombined));
            m_head.ConfigureLoPort(RhLoPortConfig.TxRxCombined, RhLoPortConfig.TxRxCombined);
            m_sim.AssertLatches(lo, 0, 0, 2, 0);
        }

        [Fact]
        public void SetAttenSwitchesTheRequestedPortAndReachesItsAttenuators()
        {
            // AT1 of 10 dB on port A gives X_A_TX_AT1 2, at 5 dB per step. IF_TX_ATTEN 10.5 dB
            // gives 42 on both IF attenuators, four per dB, and LO_TX_ATTEN 5 gives C_LO_TX_ATT
            // 10.
            m_head.SetAtten(TxHighOnPortA(10));
            m_sim.AssertLatches("X_A_TX_AT1 X_TX_AT2 Y_TX_AT2 X_C_IF_TX_ATT1 Y_C_IF_TX_ATT1 C_IF_TX_SW1", 2, 4, 7, 42, 42, 1);
            // ATT_MOD_DAC and MOD_CW_DAC reach their latches unchanged, and LO_TX_DIV2 true gives
            // C_LO_TX_PSR 2.
            m_sim.AssertLatches("VVA_DAC_VAL_A ADMV1013_LO_AMP_I_TX_MIXER_VGATE C_LO_TX_ATT C_LO_TX_PSR", 1234, 0x40, 10, 2);
            // Port A on the high path sets both port A PA switches and X_TX_ROUTE_TO_A_CTRL,
            // leaving the Y route at 0.
            m_sim.AssertLatches("X_A_TX_PA_ISO_CTRL X_A_TX_SPDT_TO_PA_CTRL X_TX_ROUTE_TO_A_CTRL Y_TX_ROUTE_TO_A_CTRL", 1, 1, 1, 0);
            m_sim.AssertLatches("X_TX_FB_IN_TOP_SPDT_SEL_CTRL X_TX_FB_OUT_TOP_SPDT_SEL_CTRL", 0, 1);

            RhHwSettings_M1740A rx = new RhHwSettings_M1740A();
            rx.IsPortA.val = false;
            rx.ATT_RX_Low_dB.val = 20;
            rx.ATT_RX_dB.val = 10;
            rx.RX_Filter.val = RhHwSettings_M1740A.Filter.Filt44;
            rx.IF_RX_ATTEN_dB.val = 5.25;
            rx.DEMOD_MIX_SENSE_INVERT.val = false;
            rx.ATT_DEMOD_DAC.val = 777;
            rx.LO_RX_ATTEN.val = 3;
            rx.LO_RX_DIV2.val = false;
            // On port B, IF_RX_ATTEN 5.25 dB gives 21, LO_RX_ATTEN 3 gives 6 and LO_RX_DIV2 false
            // gives PSR 0. The receiver write leaves VVA_DAC_VAL_A at 1234.
            m_head.SetAtten(rx);
            m_sim.AssertLatches("Y_B_RX_AT1 Y_RX_AT2 X_RX_AT2 Y_RX_ROUTE_TO_A_CTRL X_RX_ROUTE_TO_A_CTRL Y_B_RX_SPDT_HI_GAIN_LNA_CTRL", 7, 2, 7, 0, 1, 1);
            m_sim.AssertLatches("Y_RX_FB_IN_TOP_SPDT_SEL_CTRL Y_RX_FB_OUT_TOP_SPDT_SEL_CTRL Y_RX_FB_IN_SPDT_F1_F2_CTRL", 0, 1, 1);
            m_sim.AssertLatches("X_C_IF_RX_ATT1 Y_C_IF_RX_ATT1 C_IF_RX_SW1 VVA_DAC_VAL_B C_LO_RX_ATT C_LO_RX_PSR", 21, 21, 0, 777, 6, 0);
            Assert.Equal(1234ul, m_sim.L("VVA_DAC_VAL_A"));

            // The M1740A neither reads its attenuators back nor locks them
            RhHwSettingsDouble back = Assert.IsType<RhHwSettingsDouble>(m_head.GetAtten());
            Assert.False(back.TxPathConfig.isSet);
            // LockAttenuators has no effect here: the lock reads false, and the next SetAtten
            // moves AT1 to 1 for 5 dB.
            m_head.LockAttenuators(true);
            Assert.False(m_head.AttenuatorsLocked());
            m_head.SetAtten(TxHighOnPortA(5));
            Assert.Equal(1ul, m_sim.L("X_A_TX_AT1"));
            // An RhHwSettingsDouble, rather than the M1740A settings type, changes no latch here.
            m_head.SetAtten(new RhHwSettingsDouble());
            Assert.Equal(1ul, m_sim.L("X_A_TX_AT1"));
            Assert.Equal(31.5, m_head.GetLoAttenMax());
            m_head.SetInitialState();
        }

        [Fact]
        public void SetAttenClosesEveryGroupItDefersAndWritesOnlyTheChangedRegisters()
        {
            // Register offsets of the X TX1 group and GPIO1, read raw through the session.
            const uint X_TX1 = 0x114, GPIO1 = 0x1B8;
            m_head.SetAtten(TxHighOnPortA(10));
            uint tx1 = m_sim.Reg(X_TX1), gpio1 = m_sim.Reg(GPIO1);
            // Both registers are overwritten behind the controller. Repeating the same settings
            // writes neither, so only settings that differ from what the controller last wrote
            // reach the head.
            m_sim.Poke(X_TX1, 0xFF);
            m_sim.Poke(GPIO1, 0xFF);
            m_head.SetAtten(TxHighOnPortA(10));
            Assert.Equal(0xFFu, m_sim.Reg(X_TX1));
            Assert.Equal(0xFFu, m_sim.Reg(GPIO1));

            // Moving AT1 from the high to the low setting rewrites X_TX1 to a new value but still
            // leaves GPIO1 alone. GPIO1 is then given its earlier value by hand.
            RhHwSettings_M1740A low = TxHighOnPortA(10);
            low.ATT_TX_High_dB.clear();
            low.ATT_TX_Low_dB.val = 10;
            m_head.SetAtten(low);
            Assert.NotEqual(0xFFu, m_sim.Reg(X_TX1));
            Assert.NotEqual(tx1, m_sim.Reg(X_TX1));
            Assert.Equal(0xFFu, m_sim.Reg(GPIO1));
            m_sim.Poke(GPIO1, gpio1);

            // Every group it deferred is closed again: a write reaches the head at once
            foreach (string group in new[] { "X_TX0", "Y_TX0", "X_TX1", "Y_TX1", "X_RX0", "Y_RX0", "CONTROL_ALL", "IO1_GPIO",
                "IO2_GPIO", "ADMV1013_LO_AMP_I", "ADMV1013_QUAD", "ADMV1014_MIXER", "ADMV1014_BB_AMP_AGC" })
            {
                // Flipping bit 0 of each group latch must read back at once, so no group is left
                // deferred; each latch is set back afterwards.
                ulong value = m_sim.L(group);
                m_sim.Set(group, value ^ 1);
                Assert.Equal(value ^ 1, m_sim.L(group));
                m_sim.Set(group, value);
            }
            m_head.SetInitialState();
        }

        [Fact]
        public void CalibrationFrequencyTunesThePllAndSelectsItsBand()
        {
            // The sweep covers both ends of the 6 to 12 GHz range and both sides of 6.8 and 10
            // GHz, where the output and the switches change.
            foreach (double f in new[] { 6.0e9, 6.5e9, 6.8e9, 9.0e9, 11.5e9, 12.0e9 })
            {
                m_head.SetCalibrationFrequency(f);
                // ORing each index into its word supplies the register number that
                // Adf5355.OutputFrequency expects. The decoded frequency is checked to 3 decimals.
                uint[] r = Enumerable.Range(0, 13).Select(i => (uint)m_sim.L("PLL_REG_" + i) | (uint)i).ToArray();
                bool outB = f > 6.8e9;
                Assert.Equal(Adf5355.OutputFrequency(r), f, 3);
                // Above 6.8 GHz both 0x440 bits of register 6 are clear, otherwise both are set.
                // Bit 0x40 of register 4 stays clear at every tuned frequency.
                Assert.Equal(outB ? 0x000u : 0x440u, r[6] & 0x440);
                Assert.Equal(0u, r[4] & 0x40);
                // SW3 is 3 up to 6.8 GHz, 1 up to 10 GHz and 0 above, where VCO_SW turns to 1.
                // VCO_CE is 1 throughout, so 9 GHz gives 1, 0, 1.
                m_sim.AssertLatches("C_LO_RX_SW3 C_LO_RX_VCO_SW C_LO_RX_VCO_CE", f > 10e9 ? 0ul : outB ? 1ul : 3ul, f > 10e9 ? 1ul : 0ul, 1);
            }

            ulong[] before = Enumerable.Range(0, 13).Select(i => m_sim.L("PLL_REG_" + i)).ToArray();
            // Frequencies just outside 6 to 12 GHz throw and leave all 13 PLL words as they were.
            Assert.Throws<Exception>(() => m_head.SetCalibrationFrequency(5.99e9));
            Assert.Throws<Exception>(() => m_head.SetCalibrationFrequency(12.01e9));
            Assert.Equal(before, Enumerable.Range(0, 13).Select(i => m_sim.L("PLL_REG_" + i)));

            // A frequency of 0 leaves only 0x400 of register 6 and sets bit 0x40 of register 4. It
            // puts SW3 at 2 and clears the VCO switch and enable.
            m_head.SetCalibrationFrequency(0);
            Assert.Equal(0x400ul, m_sim.L("PLL_REG_6") & 0x440);
            Assert.Equal(0x40ul, m_sim.L("PLL_REG_4") & 0x40);
            m_sim.AssertLatches("C_LO_RX_SW3 C_LO_RX_VCO_SW C_LO_RX_VCO_CE", 2, 0, 0);
        }

        [Fact]
        public void TriggerDacsReachTheirLatchesAndTheDetectorsTellStableLevels()
        {
            // ASK, FSK1 and FSK2 land on DAC channels A, C and D, while B stays 0.
            m_head.SetTriggerDac(RhTrigDacType.TrigDacAsk, 0x1111);
            m_head.SetTriggerDac(RhTrigDacType.TrigDacFsk1, 0x2222);
            m_head.SetTriggerDac(RhTrigDacType.TrigDacFsk2, 0x3333);
            m_sim.AssertLatches("TRIG_DAC_VAL_A TRIG_DAC_VAL_B TRIG_DAC_VAL_C TRIG_DAC_VAL_D", 0x1111, 0, 0x2222, 0x3333);

            // The simulated noise band for ASK spans 0x7FC0 to 0x8040, so the sweep value 0x8000
            // lies inside it.
            m_head.FindTriggerNoise(RhTrigDacType.TrigDacAsk, out ushort low, out ushort high);
            Assert.Equal((0x7FC0, 0x8040), (low, high));

            foreach (RhTrigDacType dac in new[] { RhTrigDacType.TrigDacAsk, RhTrigDacType.TrigDacFsk1, RhTrigDacType.TrigDacFsk2 })
            {
                // Each DAC reads status 1 below the band, no stable reading inside it and status 0
                // above it.
                Assert.Equal("1 - 0", HeadAccess.StableAcrossTheBand(m_head, dac));
            }
            m_head.SetTriggerDac(RhTrigDacType.TrigDacAsk, 6144);
            m_head.SetTriggerDac(RhTrigDacType.TrigDacFsk1, 32768);
            m_head.SetTriggerDac(RhTrigDacType.TrigDacFsk2, 32768);
        }

        [Fact]
        public void RfPowerSwitchesEveryHeadSupply()
        {
            const string supplies = "EN_N12 EN_P12 EN_P5_P7A EN_P7B PMB_CNTRL";
            // All five supplies start on, and SetRfPower switches them together.
            m_sim.AssertLatches(supplies, 1, 1, 1, 1, 1);
            m_head.SetRfPower(false);
            m_sim.AssertLatches(supplies, 0, 0, 0, 0, 0);
            m_head.SetRfPower(true);
            m_sim.AssertLatches(supplies, 1, 1, 1, 1, 1);
        }

        [Fact]
        public void DiagnosticsReadTheHeadsRegisters()
        {
            // Modem TX power is written to register 0x028 and read back from it.
            m_head.SetModemTxPower(20);
            Assert.Equal(20u, m_sim.Reg(0x028));
            Assert.Equal(20, m_head.GetModemTxPower());
            m_head.SetModemTxPower(0);

            // Register 0x018 holds the TX LO level in its low 16 bits and the RX level in the high
            // 16, so 0x0123<<16 | 0x0456 gives 0x456 and 0x123.
            m_sim.Poke(0x018, 0x0123 << 16 | 0x0456);
            Assert.Equal((0x456, 0x123), (m_head.GetLoTxLevel(), m_head.GetLoRxLevel()));
            m_sim.Poke(0x018, 0);

            // 0xF6 read as a signed byte is -10, which is the reported RSSI, while the CIU value
            // comes out at -20.
            m_sim.Poke(RHSession.REG_MODEM_RSSI, 0xF6);
            Assert.Equal((-10, -20), ((int)m_head.GetRssi(), (int)m_head.GetRssiCiu()));
            m_sim.Poke(RHSession.REG_MODEM_RSSI, 0);

            var shadow = m_sim.Platform.InstrumentServices.ShadowTemperatures.RFHead[0];
            // Without the flag, the shadow value 40 is returned. With true, the call returns 25
            // and the shadow temperature takes that value too.
            shadow.Update(40.0);
            Assert.Equal(40.0, m_head.GetTemperatureValue());
            Assert.Equal(25.0, m_head.GetTemperatureValue(true), 6);
            Assert.Equal(25.0, shadow.Value, 6);

            // The capability map reports the head type, the USB GUID, logical id 0, model, serial
            // and no alignment needed at hot plug.
            var caps = m_head.GetHwCapabilies();
            Assert.Equal(Agilent.Physics.USBDeviceType.RH, caps["Type"]);
            Assert.Equal(m_head.UsbDeviceInfoGUID, caps["ID"]);
            Assert.Equal((0, "M1740A", "US12345678", false), ((int)caps["LogicalId"], (string)caps["Model"], (string)caps["Serial"], (bool)caps["AlignmentNeededAtHotPlug"]));

            // FPGA indices 0 and 1 each return a version string, while index 2 throws.
            Assert.Equal(("02.33.03.00", "12.33.03.01"), (m_head.GetFpgaVersion(), m_head.GetFpgaVersion(1)));
            Assert.Throws<Exception>(() => m_head.GetFpgaVersion(2));
        }

    }
}
