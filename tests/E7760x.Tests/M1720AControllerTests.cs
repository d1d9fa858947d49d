/*
 * Drives the M1720A head controller of a simulated platform and checks the head latches and
 * registers each call leaves behind. Each test calls IRhController methods on m_head and reads the
 * results back through the HeadAccess extensions (AssertLatches, L, Poke) on m_sim. Settings and
 * Attenuators build and flatten a full attenuator set, so a readback can be compared as one
 * string. The platform fixture is shared across the collection, so tests end by leaving values
 * such as the trigger DAC, the poked register and the attenuators in a known state.
 */
using System;
using Keysight.ObtPhysics.NG.E7760x;
using Xunit;

namespace E7760x.Tests
{
    [Collection("M1720A platform")]
    public class M1720AControllerTests
    {
        /// <summary>
        /// Latch names in the order AssertLatches compares them, so each six-value list in the mode
        /// test gives these latches in this order.
        /// </summary>
        private const string MODE = "SELECT_MODE SELECT_SIG_NOT_D SELECT_TX_NOT_RX LED_TOP_R LED_TOP_G LED_TOP_B";
        private readonly SimulatedPlatform m_sim;
        private readonly IRhController m_head;

        public M1720AControllerTests(M1720APlatform platform)
        {
            m_sim = platform.Sim;
            m_head = m_sim.Head;
        }

        /// <summary>
        /// Fills every TX and RX attenuator field and varies only ATT6_1_dB and ATT7_2_DAC.
        /// ATT7_3_DAC (100) and ATT7_5_DAC (20000) do not come back as written, so the round trip
        /// shows where values are pulled into range.
        /// </summary>
        private static RhHwSettingsDouble Settings(double att6, ushort dac)
        {
            RhHwSettingsDouble s = new RhHwSettingsDouble();
            s.TxPathConfig.val = RhPathConfig.LowIfDouble;
            s.TX_ATT6_4_dB.val = 3.5;
            s.ATT6_1_dB.val = att6;
            s.ATT6_2_dB.val = 15.5;
            s.ATT7_1_dB.val = 10.25;
            s.ATT7_2_DAC.val = dac;
            s.ATT7_3_DAC.val = 100;
            s.ATT7_4_DAC.val = 12000;
            s.UseTxAmpPath.val = false;
            s.TxLowPowerMode.val = true;
            s.TxIfFiltHi.val = false;
            s.TxRfFiltHi.val = true;
            s.RxPathConfig.val = RhPathConfig.LowIfSingle;
            s.RX_ATT6_4_dB.val = 1;
            s.ATT6_3_dB.val = 4;
            s.ATT7_8_dB.val = 2.5;
            s.ATT7_5_DAC.val = 20000;
            s.ATT7_6_DAC.val = 10000;
            s.ATT7_7_DAC.val = 11000;
            return s;
        }

        /// <summary>
        /// Flattens the fields in a fixed order, TX then RX, into one space-separated string. The
        /// expected string in the round-trip test must follow the same order, and enums and bools
        /// print by their names.
        /// </summary>
        private static string Attenuators(RhHwSettingsDouble a)
        {
            return string.Join(" ", a.TxPathConfig.val, a.TX_ATT6_4_dB.val, a.ATT6_1_dB.val, a.ATT6_2_dB.val, a.ATT7_1_dB.val,
                a.ATT7_2_DAC.val, a.ATT7_3_DAC.val, a.ATT7_4_DAC.val, a.UseTxAmpPath.val, a.TxLowPowerMode.val, a.TxIfFiltHi.val,
                a.TxRfFiltHi.val, a.RxPathConfig.val, a.RX_ATT6_4_dB.val, a.ATT6_3_dB.val, a.ATT7_8_dB.val, a.ATT7_5_DAC.val,
                a.ATT7_6_DAC.val, a.ATT7_7_DAC.val);
        }

        [Fact]
        public void TxRxModeSelectsTheHeadsModeAndTriggerSwitchesAndTxRxSharesOneLatchSet()
        {
            // Rx sets SELECT_TX_NOT_RX and LED_TOP_G (0 0 1 0 1 0). The forced TrigSig sets
            // SELECT_MODE, SELECT_SIG_NOT_D and LED_TOP_R. TrigConn then drops only
            // SELECT_SIG_NOT_D.
            m_head.SetTxMode(RhTxMode.Rx);
            Assert.Equal(RhTxMode.Rx, m_head.GetTxMode());
            m_sim.AssertLatches(MODE, 0, 0, 1, 0, 1, 0);
            m_head.SetTxModeForced(RhTxMode.TrigSig, true);
            m_sim.AssertLatches(MODE, 1, 1, 0, 1, 0, 0);
            m_head.SetTxMode(RhTxMode.TrigConn);
            m_sim.AssertLatches(MODE, 1, 0, 0, 1, 0, 0);

            m_head.SetTxMode(RhTxMode.TxRx);
            Assert.Equal(RhTxMode.TxRx, m_head.GetTxMode());
            // TxRx sets only LED_TOP_B, and Tx below leaves the very same six latches, which is
            // why the two modes share one latch set.
            m_sim.AssertLatches(MODE, 0, 0, 0, 0, 0, 1);
            // In TxRx a LowIfSingle RX path turns on only the TX-side 28G switch. In Tx with
            // LowIfDouble, both switches are off.
            m_head.ConfigureRxPath(RhPathConfig.LowIfSingle);
            m_sim.AssertLatches("TX_SW_MMW_DUAL_STG_RX_28G_EN RX_SW_MMW_DUAL_STG_RX_28G_EN", 1, 0);

            m_head.SetTxMode(RhTxMode.Tx);
            m_sim.AssertLatches(MODE, 0, 0, 0, 0, 0, 1);
            m_head.ConfigureRxPath(RhPathConfig.LowIfDouble);
            m_sim.AssertLatches("TX_SW_MMW_DUAL_STG_RX_28G_EN RX_SW_MMW_DUAL_STG_RX_28G_EN", 0, 0);
        }

        [Fact]
        public void PathsPortsAndIfPortSetTheirSwitchesAndTheHeadTakesNoIfPairOrLoPort()
        {
            const string ifPath = "TX_SW_MMW_DUAL_STG_IF_24G_EN RX_SW_MMW_DUAL_STG_IF_24G_EN";
            const string port = "TX_SW_TRIG_TXRX_ATTN TX_SW_MMW_DUAL_STG_TXRX_ISO_EN TX_SW_MMW_DUAL_STG_RX_SW_EN " +
                "RX_SW_TRIG_TXRX_ATTN RX_SW_MMW_DUAL_STG_TXRX_ISO_EN RX_SW_MMW_DUAL_STG_RX_SW_EN";
            const string ifPort = "TX_SW_SW6_4_CTL RX_SW_SW6_4_CTL TX_SW_SW6_3_CTL TX_SW_SW6_2_CTL TX_SW_MMW_DUAL_STG_TX_BUGATTI_IN_EN " +
                "RX_SW_MMW_DUAL_STG_RX_BUGATTI_IN_EN MMW_DUAL_STG_TX_IF_LPBK_EN MMW_DUAL_STG_RX_IF_LPBK_EN";
            // LowIfSingle clears both IF_24G switches and GetAtten reports the path it took; Local
            // sets both.
            m_head.ConfigureTxPath(RhPathConfig.LowIfSingle);
            m_sim.AssertLatches(ifPath, 0, 0);
            Assert.Equal(RhPathConfig.LowIfSingle, ((RhHwSettingsDouble)m_head.GetAtten()).TxPathConfig.val);
            m_head.ConfigureTxPath(RhPathConfig.Local);
            m_sim.AssertLatches(ifPath, 1, 1);

            m_head.ConfigureTxPort(RhTxPortConfig.Tx);
            m_sim.AssertLatches(port, 1, 1, 0, 1, 1, 0);
            m_head.ConfigureTxPort(RhTxPortConfig.TxRx);
            m_sim.AssertLatches(port, 0, 0, 1, 1, 1, 0);
            // Only Tx and TxRx are valid ports, so the raw value 2 is refused with an exception.
            Assert.Throws<Exception>(() => m_head.ConfigureTxPort((RhTxPortConfig)2));

            m_head.ConfigureIfPort(RhIfPortConfig.High);
            m_sim.AssertLatches(ifPort, 1, 1, 1, 0, 0, 0, 0, 0);
            m_head.ConfigureIfPort(RhIfPortConfig.Loop);
            m_sim.AssertLatches(ifPort, 0, 0, 0, 1, 1, 1, 0, 0);
            // Low keeps the switch states of Loop and adds both loopback enables.
            m_head.ConfigureIfPort(RhIfPortConfig.Low);
            m_sim.AssertLatches(ifPort, 0, 0, 0, 1, 1, 1, 1, 1);
            // This head takes a single IF port argument, no LO port setting and no calibration
            // frequency, and all three throw. The default IF target is accepted.
            Assert.Throws<Exception>(() => m_head.ConfigureIfPort(RhIfPortConfig.Low, RhIfPortConfig.Low));
            Assert.Throws<Exception>(() => m_head.ConfigureLoPort(RhLoPortConfig.Internal, RhLoPortConfig.Internal));
            m_head.ConfigureIfTarget(RhIfTarget.Default);
            Assert.Throws<Exception>(() => m_head.SetCalibrationFrequency(8e9));
        }

        [Fact]
        public void AttenuatorSettingsRoundTripThroughTheHeadsLatchesWithinTheDacRange()
        {
            m_head.SetAtten(Settings(7.5, 9000));
            // The readback shows ATT7_3_DAC raised from 100 to 8250 and ATT7_5_DAC cut from 20000
            // to 16383, while the other 17 values come back as written.
            Assert.Equal("LowIfDouble 3.5 7.5 15.5 10.25 9000 8250 12000 False True False True LowIfSingle 1 4 2.5 16383 10000 11000",
                Attenuators((RhHwSettingsDouble)m_head.GetAtten()));
            // The DAC latches hold four times the setting. ATT7_1 10.25 gives 41, ATT7_2 9000
            // gives 36000 and the raised ATT7_3 8250 gives 33000. On the RX side, 16383, 10000 and
            // 11000 give 65532, 40000 and 44000.
            m_sim.AssertLatches("TX_SW_ATT6_1 RX_SW_ATT6_1 TX_SW_ATT6_4 RX_SW_ATT6_4 UW_LOW_IF_TX_ATT_DAC UW_TX_MIX_ATT_DAC_VAL_C UW_TX_OUT_ATT_DAC_VAL_C",
                0x10, 0x10, 0x18, 0x1D, 41, 36000, 33000);
            m_sim.AssertLatches("UW_RX_IN_ATT_DAC_VAL_C UW_RX_MIX_ATT_DAC_VAL_B UW_RX_MIX_ATT_DAC_VAL_D TX_SW_EN_MMW_RX_ATTN", 65532, 40000, 44000, 0);

            // Only two fields are set, and unset fields keep their earlier values, so ATT6_1 stays
            // 7.5. Choosing the amplifier path brings ATT7_4_DAC back as 16383 rather than the
            // 12000 written.
            RhHwSettingsDouble amp = new RhHwSettingsDouble();
            amp.UseTxAmpPath.val = true;
            amp.ATT7_4_DAC.val = 12000;
            m_head.SetAtten(amp);
            RhHwSettingsDouble back = (RhHwSettingsDouble)m_head.GetAtten();
            Assert.Equal((true, (ushort)16383, 7.5), (back.UseTxAmpPath.val, back.ATT7_4_DAC.val, back.ATT6_1_dB.val));

            // While locked, SetAtten is ignored and the readback still holds 7.5, 9000 and the
            // amplifier path. After unlocking, the same call takes effect.
            m_head.LockAttenuators(true);
            Assert.True(m_head.AttenuatorsLocked());
            m_head.SetAtten(Settings(2, 10000));
            back = (RhHwSettingsDouble)m_head.GetAtten();
            Assert.Equal((7.5, (ushort)9000, true), (back.ATT6_1_dB.val, back.ATT7_2_DAC.val, back.UseTxAmpPath.val));
            m_head.LockAttenuators(false);
            Assert.False(m_head.AttenuatorsLocked());
            m_head.SetAtten(Settings(2, 10000));
            back = (RhHwSettingsDouble)m_head.GetAtten();
            Assert.Equal((2.0, (ushort)10000, false), (back.ATT6_1_dB.val, back.ATT7_2_DAC.val, back.UseTxAmpPath.val));
            Assert.Equal(15.5, m_head.GetLoAttenMax());
            // Returns the head to its initial state before later tests in the collection run.
            m_head.SetInitialState();
        }

        [Fact]
        public void OnlyTheAskTriggerDacIsSetAndDetected()
        {
            // Setting the FSK1 DAC leaves TRIG_DAC_VAL_C at 0; only the ASK DAC, on
            // TRIG_DAC_VAL_A, is swept.
            m_head.SetTriggerDac(RhTrigDacType.TrigDacFsk1, 0x2222);
            Assert.Equal(0ul, m_sim.L("TRIG_DAC_VAL_C"));
            // The ASK DAC reads status 1 below the noise band, gives no stable reading inside it
            // and reads status 0 above it. The sweep leaves the ASK DAC at its last value, 0xF000.
            Assert.Equal("1 - 0", HeadAccess.StableAcrossTheBand(m_head, RhTrigDacType.TrigDacAsk));
            Assert.Equal(0xF000ul, m_sim.L("TRIG_DAC_VAL_A"));
            // FSK1 detection still reports stable with status 0 here.
            Assert.True(m_head.IsStableTrigStatus(RhTrigDacType.TrigDacFsk1, 0, out byte status));
            Assert.Equal(0, status);
            // Leaves the ASK DAC at 12800 rather than the sweep's 0xF000 for later tests.
            m_head.SetTriggerDac(RhTrigDacType.TrigDacAsk, 12800);
        }

        [Fact]
        public void RfPowerSwitchesTheSuppliesAndBothLoLevelsReadTheOneDetector()
        {
            const string supplies = "EN_P12 EN_P5_P7A EN_P7B PMB_CNTRL";
            // SetRfPower switches all four supplies together, off and then on.
            m_head.SetRfPower(false);
            m_sim.AssertLatches(supplies, 0, 0, 0, 0);
            m_head.SetRfPower(true);
            m_sim.AssertLatches(supplies, 1, 1, 1, 1);

            // Both LO level reads take register 0x01C, so one poked value 0x0321 comes back from
            // TX and RX alike; the register is then cleared.
            m_sim.Poke(0x01C, 0x0321);
            Assert.Equal((0x321, 0x321), (m_head.GetLoTxLevel(), m_head.GetLoRxLevel()));
            m_sim.Poke(0x01C, 0);
        }
    }
}
