/*
 * Checks the latch maps built for simulated remote heads, and the read, write, lock, lazy-write,
 * deferred-write and back-door rules that every latch follows. Build hands IOManagerE776X one
 * parser entry per simulated head. Head index h becomes instance h, so each latch name gets the
 * suffix "_h". Register reads the head's 4-byte register directly, so tests can check which bits a
 * latch write actually reached. Every test makes its own manager and heads, so no state is shared
 * between tests.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using System.Xml.Linq;
using Keysight.ObtPhysics.NG.Core.IO;
using Keysight.ObtPhysics.NG.Core.IO.LatchAddress;
using Keysight.ObtPhysics.NG.E7760x;
using Xunit;

namespace E7760x.Tests
{
    /// <summary>
    /// The remote heads' latch maps built over simulated heads, as IOManagerE776X.BuildRemoteHeadLatches builds them,
    /// and the latch rules the head controllers rely on.
    /// </summary>
    public class LatchTests
    {
        /// <summary>
        /// Register offsets on the simulated head that the write tests inspect directly, bypassing
        /// the latches.
        /// </summary>
        private const uint REG_POWER = 0x020, REG_LEDS = 0x024, REG_X_TX0 = 0x110;

        // Latch names the controllers bind (without "RH " and "_<head>"), besides PLL_REG_0..12
        private const string RhControllerBase =
            "ABUS_7 DIAG_MODEM_RSSI DIAG_TEMP_MCU DIAG_TEMP_RX DIAG_TEMP_TX EN_P12 EN_P5_P7A EN_P7B FPGA_VER FW_VER_PRI " +
            "LED_BOT_B LED_BOT_G LED_BOT_R LED_TOP_B LED_TOP_G LED_TOP_R MODEM_TX_POWER PMB_CNTRL SIG_DELAY_0 SIG_DELAY_1 " +
            "SIG_DELAY_2 TRIG_DET UW_ABUS_10 UW_ABUS_5";
        /// <summary>
        /// Latches bound only for hardware ids 187 and 205, which also get PLL_REG_0..12.
        /// </summary>
        private const string RhControllerSingle =
            "CAL_LIM_EN CAL_MULT_EN CAL_PLL_CE CAL_PLL_RST CAL_PLL_STATUS CONTROL_ALL EXT_LO_EN LO_MULT_EN MMW_DAC_CTRL " +
            "MMW_DAC_CTRL_CLEAR MMW_DAC_CTRL_LOAD MMW_DAC_POWER_CTRL MMW_DAC_RANGE_ALL MMW_DAC_RANGE_A MMW_DAC_RANGE_B " +
            "MMW_DAC_RANGE_C MMW_DAC_RANGE_D MMW_DAC_VAL_A MMW_DAC_VAL_B MMW_DAC_VAL_C MMW_DAC_VAL_D RCV_ALL_TR RCV_ATTEN_RX1 " +
            "RCV_ATTEN_TX1 RCV_ATTEN_TX2 RCV_ATT_10_EN RCV_DRIVE_OUT_ATT_EN RCV_EXT_LO_EN RCV_LO_ATTEN RCV_LO_MULT_EN " +
            "RCV_RX_IF_EN RCV_RX_LO_EN RCV_RX_MIX_EN RCV_RX_PWR_EN RCV_SW_GAAS_RX1 RCV_SW_RX1 RCV_SW_TX1 RCV_SW_TX2 " +
            "RCV_TX_IF_EN RCV_TX_LO_EN RCV_TX_PWR_EN RX_DAC_NORM SELECT_MODE SELECT_TX SW_GAAS_CAL1 SW_GAAS_CAL2 TRANS_ALL_TR " +
            "TRANS_ATTEN_RX1 TRANS_ATTEN_TX1 TRANS_ATTEN_TX2 TRANS_ATT_10_EN TRANS_EXT_LO_EN TRANS_LO_ATTEN TRANS_LO_MULT_EN " +
            "TRANS_RX_IF_EN TRANS_RX_LO_EN TRANS_RX_MIX_EN TRANS_RX_PWR_EN TRANS_SW_GAAS_RX1 TRANS_SW_RX1 TRANS_SW_TX1 " +
            "TRANS_SW_TX2 TRANS_TX_24G_28G_SEL TRANS_TX_IF_EN TRANS_TX_LO_EN TRANS_TX_PWR_EN TRIG_DAC_NORM";
        /// <summary>
        /// Latches bound for hardware id 213, the only map tested without PLL_REG_0..12.
        /// </summary>
        private const string RhControllerDouble =
            "CONTROL_ALL DS13_BLUE DS13_GREEN DS13_RED DS14_BLUE DS14_GREEN DS14_RED FSK_DIV2_PWR_DWN MMW_DUAL_STG_ABUS_MUX " +
            "MMW_DUAL_STG_ABUS_RX_EN MMW_DUAL_STG_ABUS_TX_EN MMW_DUAL_STG_RX_IF_LPBK_EN MMW_DUAL_STG_TX_IF_LPBK_EN MMW_P8V_EN " +
            "MMW_RX_5V_EN MMW_RX_P3V3_EN MMW_TX_5V_EN PILOT_HOP_TRIG_1 PILOT_HOP_TRIG_2 PILOT_TRIG_1 PILOT_TRIG_3 " +
            "RX_DIPLEXER_CONTROL RX_LO_EN RX_SW_ATT6_1 RX_SW_ATT6_2 RX_SW_ATT6_3 RX_SW_ATT6_4 RX_SW_EN_MMW_RX_ATTN " +
            "RX_SW_LO_X1X2 RX_SW_MMW_DUAL_STG_IF_24G_EN RX_SW_MMW_DUAL_STG_IF_PA_SEL_FPGA RX_SW_MMW_DUAL_STG_RX_28G_EN " +
            "RX_SW_MMW_DUAL_STG_RX_ATTN7_6_EN RX_SW_MMW_DUAL_STG_RX_ATTN7_7_EN RX_SW_MMW_DUAL_STG_RX_BUGATTI_IN_EN " +
            "RX_SW_MMW_DUAL_STG_RX_SW_EN RX_SW_MMW_DUAL_STG_TXRX_ISO_EN RX_SW_MMW_DUAL_STG_TX_ATTN7_2_EN " +
            "RX_SW_MMW_DUAL_STG_TX_ATTN7_4_EN RX_SW_MMW_DUAL_STG_TX_BUGATTI_IN_EN RX_SW_MMW_DUAL_STG_TX_IF_WB_EN " +
            "RX_SW_SW6_2_CTL RX_SW_SW6_3_CTL RX_SW_SW6_4_CTL RX_SW_SW6_5_CTL RX_SW_SW6_6_CTL RX_SW_SW6_7_CTL RX_SW_TC285_ON " +
            "RX_SW_TRIG_TR RX_SW_TRIG_TXRX_ATTN RX_SW_TX_28G_CHANNEL_SEL SELECT_MODE SELECT_SIG_NOT_D SELECT_TX_NOT_RX " +
            "TRIG_DAC_PWR_DWN TRIG_DAC_REF_ENABLE TRIG_DAC_RESET TRIG_DAC_VAL_A TRIG_DAC_VAL_B TRIG_DAC_VAL_C TRIG_DAC_VAL_D " +
            "TX_DIPLEXER_CONTROL TX_LO_EN TX_P3V3_EN TX_SW_ATT6_1 TX_SW_ATT6_2 TX_SW_ATT6_3 TX_SW_ATT6_4 TX_SW_EN_MMW_RX_ATTN " +
            "TX_SW_LO_X1X2 TX_SW_MMW_DUAL_STG_IF_24G_EN TX_SW_MMW_DUAL_STG_IF_PA_SEL_FPGA TX_SW_MMW_DUAL_STG_RX_28G_EN " +
            "TX_SW_MMW_DUAL_STG_RX_ATTN7_6_EN TX_SW_MMW_DUAL_STG_RX_ATTN7_7_EN TX_SW_MMW_DUAL_STG_RX_BUGATTI_IN_EN " +
            "TX_SW_MMW_DUAL_STG_RX_SW_EN TX_SW_MMW_DUAL_STG_TXRX_ISO_EN TX_SW_MMW_DUAL_STG_TX_ATTN7_2_EN " +
            "TX_SW_MMW_DUAL_STG_TX_ATTN7_4_EN TX_SW_MMW_DUAL_STG_TX_BUGATTI_IN_EN TX_SW_MMW_DUAL_STG_TX_IF_WB_EN " +
            "TX_SW_SW6_2_CTL TX_SW_SW6_3_CTL TX_SW_SW6_4_CTL TX_SW_SW6_5_CTL TX_SW_SW6_6_CTL TX_SW_SW6_7_CTL TX_SW_TC285_ON " +
            "TX_SW_TRIG_TR TX_SW_TRIG_TXRX_ATTN TX_SW_TX_28G_CHANNEL_SEL UW_LOW_IF_RX_ATT_DAC UW_LOW_IF_TX_ATT_DAC UW_RDAC " +
            "UW_RX_IN_ATT_DAC_CTRL_CLEAR UW_RX_IN_ATT_DAC_POWER_CTRL UW_RX_IN_ATT_DAC_RANGE_ALL UW_RX_IN_ATT_DAC_VAL_A " +
            "UW_RX_IN_ATT_DAC_VAL_C UW_RX_IN_ATT_DAC_VAL_D UW_RX_MIX_ATT_DAC_CTRL_CLEAR UW_RX_MIX_ATT_DAC_POWER_CTRL " +
            "UW_RX_MIX_ATT_DAC_RANGE_ALL UW_RX_MIX_ATT_DAC_VAL_A UW_RX_MIX_ATT_DAC_VAL_B UW_RX_MIX_ATT_DAC_VAL_C " +
            "UW_RX_MIX_ATT_DAC_VAL_D UW_TX_MIX_ATT_DAC_CTRL_CLEAR UW_TX_MIX_ATT_DAC_POWER_CTRL UW_TX_MIX_ATT_DAC_RANGE_ALL " +
            "UW_TX_MIX_ATT_DAC_VAL_A UW_TX_MIX_ATT_DAC_VAL_B UW_TX_MIX_ATT_DAC_VAL_C UW_TX_MIX_ATT_DAC_VAL_D " +
            "UW_TX_OUT_ATT_DAC_CTRL_CLEAR UW_TX_OUT_ATT_DAC_POWER_CTRL UW_TX_OUT_ATT_DAC_RANGE_ALL UW_TX_OUT_ATT_DAC_VAL_C " +
            "UW_TX_OUT_ATT_DAC_VAL_D";
        /// <summary>
        /// Latches bound for hardware id 233, revisions 0 and 1.
        /// </summary>
        private const string RhController_M1740A_1 =
            "ADMV1013_ALARM ADMV1013_ALARM_MASK ADMV1013_ENABLE ADMV1013_ENABLE_DIG_QUAD_BG_PDN " +
            "ADMV1013_ENABLE_DIG_QUAD_IBIAS_PDN ADMV1013_ENABLE_DIG_QUAD_PDN ADMV1013_ENABLE_DIG_TX_BG_PDN " +
            "ADMV1013_ENABLE_DIG_TX_CHIP1_PDN ADMV1013_ENABLE_DIG_TX_CHIP2_PDN ADMV1013_ENABLE_DIG_TX_DET_EN " +
            "ADMV1013_ENABLE_DIG_TX_MIXER_IF_EN ADMV1013_LO_AMP_I ADMV1013_LO_AMP_I_PH_ADJ_FINE " +
            "ADMV1013_LO_AMP_I_TX_MIXER_VGATE ADMV1013_LO_AMP_Q ADMV1013_LO_AMP_Q_PH_ADJ_FINE ADMV1013_OFF_ADJ_I " +
            "ADMV1013_OFF_ADJ_I_IN ADMV1013_OFF_ADJ_I_IP ADMV1013_OFF_ADJ_Q ADMV1013_OFF_ADJ_Q_QN ADMV1013_OFF_ADJ_Q_QP " +
            "ADMV1013_QUAD ADMV1013_QUAD_DIG_QUAD_AMP_ATT ADMV1013_QUAD_DIG_QUAD_FILTERS ADMV1013_QUAD_DIG_QUAD_SE_MODE " +
            "ADMV1013_SPI_CONTROL ADMV1013_SPI_CONTROL_CHIP_ID ADMV1013_SPI_CONTROL_PARITY_EN ADMV1013_SPI_CONTROL_RESET " +
            "ADMV1013_SPI_CONTROL_REV ADMV1013_VVA_TEMP_COMP ADMV1014_ALARM ADMV1014_ALARM_MASK ADMV1014_BB_AMP_AGC " +
            "ADMV1014_BB_AMP_AGC_DIG_RX_GAIN_CTRL ADMV1014_BB_AMP_AGC_DIG_RX_LOW_COMM_MODE_EN ADMV1014_BB_AMP_AGC_DIG_RX_REF " +
            "ADMV1014_BB_AMP_AGC_DIG_RX_REF_GEN ADMV1014_ENABLE ADMV1014_ENABLE_DIG_QUAD_BG_PDN " +
            "ADMV1014_ENABLE_DIG_QUAD_IBIAS_PDN ADMV1014_ENABLE_DIG_QUAD_PDN ADMV1014_ENABLE_DIG_RX_AGC_MODE_P1DB_COMP " +
            "ADMV1014_ENABLE_DIG_RX_BB_AMP_PDN ADMV1014_ENABLE_DIG_RX_BG_PDN ADMV1014_ENABLE_DIG_RX_DET_EN " +
            "ADMV1014_ENABLE_DIG_RX_IBIAS_PDN ADMV1014_ENABLE_DIG_RX_IF_AMP_PDN ADMV1014_IF_AMP ADMV1014_IF_AMP_COARSE_GAIN_I " +
            "ADMV1014_IF_AMP_FINE_GAIN_I ADMV1014_IF_AMP_FINE_GAIN_Q ADMV1014_IF_BB_AMP ADMV1014_IF_BB_AMP_COARSE_GAIN_Q " +
            "ADMV1014_IF_BB_AMP_DIG_RX_OFF_I ADMV1014_IF_BB_AMP_DIG_RX_OFF_Q ADMV1014_LO_AMP_PH_ADJ " +
            "ADMV1014_LO_AMP_PH_ADJ_I_FINE ADMV1014_LO_AMP_PH_ADJ_Q_FINE ADMV1014_MIXER ADMV1014_MIXER_RX_DET_PROG " +
            "ADMV1014_MIXER_RX_VGATE ADMV1014_QUAD ADMV1014_QUAD_DIG_QUAD_AMP_ATT ADMV1014_QUAD_DIG_QUAD_FILTERS " +
            "ADMV1014_QUAD_DIG_QUAD_SE_MODE ADMV1014_SPI_CONTROL ADMV1014_SPI_CONTROL_CHIP_ID ADMV1014_SPI_CONTROL_PARITY_EN " +
            "ADMV1014_SPI_CONTROL_RESET ADMV1014_SPI_CONTROL_REV ADMV1014_VVA_TEMP_COMP CONTROL_ALL C_IF_RX_SW1 C_IF_RX_SW2 " +
            "C_IF_RX_SW4 C_IF_TX_SW1 C_IF_TX_SW3 C_IF_TX_SW5 C_LO_RX_ATT C_LO_RX_PSR C_LO_RX_SW1 C_LO_RX_SW2 C_LO_RX_SW3 " +
            "C_LO_RX_VCO_CE C_LO_RX_VCO_SW C_LO_TX_ATT C_LO_TX_PSR C_MUX_A10 C_MUX_A32 EN_N12 IO1_GPIO IO1_IOCON IO1_IODIR " +
            "IO2_GPIO IO2_IOCON IO2_IODIR LED_DS13_B LED_DS13_G LED_DS13_R LED_DS14_B LED_DS14_G LED_DS14_R RDAC_0 RDAC_1 " +
            "SELECT_TX SP4T_CONFIG STATUS_ALL S_TRIG_DIR S_TRIG_OUT_MODE S_TRIG_OUT_VAL TRIG_DAC_PWR_DWN TRIG_DAC_REF_ENABLE " +
            "TRIG_DAC_RESET TRIG_DAC_VAL_A TRIG_DAC_VAL_B TRIG_DAC_VAL_C TRIG_DAC_VAL_D TRIG_MODE TRIG_POLARITY " +
            "TX_RX_LOOP_BACK_2_CTRL TX_RX_LOOP_BACK_CTRL TX_RX_LOOP_BACK_LO_DET_CTRL VCO_MUXOUT VVA_DAC_PWR_DWN " +
            "VVA_DAC_REF_ENABLE VVA_DAC_RESET VVA_DAC_VAL_A VVA_DAC_VAL_B VVA_DAC_VAL_C VVA_DAC_VAL_D X_A_RX_AT1 " +
            "X_A_RX_SPDT_HI_GAIN_LNA_CTRL X_A_RX_SPDT_TO_LNA_CTRL X_A_SP4T_TX_OUT_V21_CTRL X_A_SPST_TX_ISO_CTRL X_A_TX_AT1 " +
            "X_A_TX_PA_ISO_CTRL X_A_TX_SPDT_TO_PA_CTRL X_B_RX_AT1 X_B_RX_SPDT_HI_GAIN_LNA_CTRL X_B_RX_SPDT_TO_LNA_CTRL " +
            "X_B_SP4T_TX_OUT_V21_CTRL X_B_SPST_TX_ISO_CTRL X_B_TX_AT1 X_B_TX_PA_ISO_CTRL X_B_TX_SPDT_TO_PA_CTRL " +
            "X_C_IF_RX_ATT1 X_C_IF_RX_SW3 X_C_IF_TX_ATT1 X_C_IF_TX_SW2 X_C_IF_TX_SW4 X_C_RX_DEMOD_RST X_C_TX_MOD_RST X_RX0 " +
            "X_RX_AT2 X_RX_FB_IN_BOT_SP4T_V21_CTRL X_RX_FB_IN_SPDT_F1_F2_CTRL X_RX_FB_IN_TOP_SPDT_SEL_CTRL " +
            "X_RX_FB_OUT_BOT_SP4T_V21_CTRL X_RX_FB_OUT_SPDT_F1_F2_CTRL X_RX_FB_OUT_TOP_SPDT_SEL_CTRL X_RX_ROUTE_TO_A_CTRL " +
            "X_TX0 X_TX1 X_TX_AT2 X_TX_FB_IN_BOT_SP4T_V21_CTRL X_TX_FB_IN_SPDT_F1_F2_CTRL X_TX_FB_IN_TOP_SPDT_SEL_CTRL " +
            "X_TX_FB_OUT_BOT_SP4T_V21_CTRL X_TX_FB_OUT_SPDT_F1_F2_CTRL X_TX_FB_OUT_TOP_SPDT_SEL_CTRL X_TX_ROUTE_TO_A_CTRL " +
            "Y_A_RX_AT1 Y_A_RX_SPDT_HI_GAIN_LNA_CTRL Y_A_RX_SPDT_TO_LNA_CTRL Y_A_SP4T_TX_OUT_V21_CTRL Y_A_SPST_TX_ISO_CTRL " +
            "Y_A_TX_AT1 Y_A_TX_PA_ISO_CTRL Y_A_TX_SPDT_TO_PA_CTRL Y_B_RX_AT1 Y_B_RX_SPDT_HI_GAIN_LNA_CTRL " +
            "Y_B_RX_SPDT_TO_LNA_CTRL Y_B_SP4T_TX_OUT_V21_CTRL Y_B_SPST_TX_ISO_CTRL Y_B_TX_AT1 Y_B_TX_PA_ISO_CTRL " +
            "Y_B_TX_SPDT_TO_PA_CTRL Y_C_IF_RX_ATT1 Y_C_IF_RX_SW3 Y_C_IF_TX_ATT1 Y_C_IF_TX_SW2 Y_C_IF_TX_SW4 Y_C_RX_DEMOD_RST " +
            "Y_C_TX_MOD_RST Y_RX0 Y_RX_AT2 Y_RX_FB_IN_BOT_SP4T_V21_CTRL Y_RX_FB_IN_SPDT_F1_F2_CTRL " +
            "Y_RX_FB_IN_TOP_SPDT_SEL_CTRL Y_RX_FB_OUT_BOT_SP4T_V21_CTRL Y_RX_FB_OUT_SPDT_F1_F2_CTRL " +
            "Y_RX_FB_OUT_TOP_SPDT_SEL_CTRL Y_RX_ROUTE_TO_A_CTRL Y_TX0 Y_TX1 Y_TX_AT2 Y_TX_FB_IN_BOT_SP4T_V21_CTRL " +
            "Y_TX_FB_IN_SPDT_F1_F2_CTRL Y_TX_FB_IN_TOP_SPDT_SEL_CTRL Y_TX_FB_OUT_BOT_SP4T_V21_CTRL " +
            "Y_TX_FB_OUT_SPDT_F1_F2_CTRL Y_TX_FB_OUT_TOP_SPDT_SEL_CTRL Y_TX_ROUTE_TO_A_CTRL";

        /// <summary>
        /// The heads' latches as PlatformE7760X builds them (its MultiDeviceParserInfo fields), head h as instance h.
        /// </summary>
        private static IOManagerE776X Build(List<string> errors, params RHSession[] heads)
        {
            // Each call makes a fresh manager, so latches from another build never collide with
            // this one.
            IOManagerE776X io = new IOManagerE776X();
            List<MultiDeviceParserInfo> rhAccess = new List<MultiDeviceParserInfo>();
            for (int h = 0; h < heads.Length; ++h)
            {
                // The local struct starts unassigned, so each of its fields is set before it is
                // added.
                MultiDeviceParserInfo adapter;
                adapter.id = h;
                // Every head shares the same offset, with no per-head increment; heads are told
                // apart only by id and session.
                adapter.offset = 0x8090000;
                adapter.offsetIncrement = false;
                adapter.ioSession = heads[h];
                // The lock group comes from the same manager that will own the latches.
                adapter.latchLockGroup = io.GetLockGroupForRemoteHead();
                rhAccess.Add(adapter);
            }
            // Map faults and unknown heads go into errors instead of throwing, so callers must
            // check the list.
            io.BuildRemoteHeadLatches(errors, rhAccess);
            return io;
        }

        /// <summary>
        /// Convenience build for one head (instance 0) that fails the test on any reported error.
        /// </summary>
        private static IOManagerE776X Build(RHSession head)
        {
            List<string> errors = new List<string>();
            IOManagerE776X io = Build(errors, head);
            Assert.Empty(errors);
            return io;
        }

        private static uint Register(RHSession head, uint offset)
        {
            // A status of 0 means the raw 4-byte read succeeded; the value is the whole register,
            // not just one field.
            Assert.Equal(0, head.ReadLatch(offset, 4, out uint value));
            return value;
        }

        [Fact]
        public void EachMapGivesEveryLatchItsControllerBinds()
        {
            // Builds the names PLL_REG_0 through PLL_REG_12.
            string[] pll = Enumerable.Range(0, 13).Select(i => "PLL_REG_" + i).ToArray();
            // Each entry pairs a latch resource name with the hardware id and revision that select
            // it. The resource name is used only in failure messages.
            var maps = new (string Resource, uint HwId, uint HwRev, string Names)[]
            {
                ("RemoteHeadLatches", 187, 0, RhControllerSingle), ("RemoteHeadLatches_P1_5", 187, 1, RhControllerSingle),
                ("RemoteHeadLatches_Pilot", 187, 2, RhControllerSingle), ("RemoteHeadLatches_205_0", 205, 1, RhControllerSingle),
                ("RemoteHeadLatches_M1720", 213, 0, RhControllerDouble), ("RemoteHeadLatches_M1740_0", 233, 0, RhController_M1740A_1),
                ("RemoteHeadLatches_M1740_1", 233, 1, RhController_M1740A_1),
            };
            foreach (var map in maps)
            {
                List<string> errors = new List<string>();
                // Two heads of the same kind check that both instance suffixes, _0 and _1, are
                // built from one map.
                IOManagerE776X io = Build(errors, new RHSession(map.HwId, map.HwRev), new RHSession(map.HwId, map.HwRev));
                Assert.Empty(errors);
                IEnumerable<string> names = (RhControllerBase + " " + map.Names).Split(' ');
                // String inequality compares values here; only the 213 map omits the PLL
                // registers.
                if (map.Names != RhControllerDouble)
                {
                    names = names.Concat(pll);
                }
                foreach (string name in names)
                {
                    // The message names the map resource, so a missing name points straight at the
                    // map that lacks it.
                    Assert.True(io.GetLatch("RH " + name + "_0") != null, map.Resource + " lacks " + name);
                    Assert.NotNull(io.GetLatch("RH " + name + "_1"));
                }
                // The exact count means no map defines extra latches. For 213: 2 × (24 + 128) =
                // 304 names. For the others: 2 × (24 + map names + 13).
                Assert.Equal(2 * (24 + map.Names.Split(' ').Length + (map.Names == RhControllerDouble ? 0 : 13)), io.GetSupportedLatchNames().Count);
            }
        }

        [Fact]
        public void UnknownHeadsAndMapFaultsAreReportedAndTheirLatchesSkipped()
        {
            List<string> errors = new List<string>();
            // Revision 4 of 233, id 999 and revision 5 of 187 are all unknown. Errors come back in
            // head order.
            IOManagerE776X io = Build(errors, new RHSession(233, 4), new RHSession(999, 0), new RHSession(187, 5));
            Assert.Equal(new[] { "Unknown M1740A Hardware Revision.", "Unknown mmWHead Hardware Id: 999", "Unknown mmWHead Hardware Revision." }, errors);
            // The first two heads get no latches at all.
            Assert.Null(io.GetLatch("RH FPGA_VER_0"));
            Assert.Null(io.GetLatch("RH FPGA_VER_1"));
            // The third head still gets PLL registers despite its unknown revision.
            Assert.NotNull(io.GetLatch("RH PLL_REG_0_2"));

            RHSession head = new RHSession(233, 1);
            MultiDeviceParserInfo device = new MultiDeviceParserInfo { id = 0, ioSession = head };
            // Passing the same id-0 entry twice makes the second copy collide with the first.
            // Every collision is reported, the first one on FPGA_VER_0.
            io.BuildRemoteHeadLatches(errors, new List<MultiDeviceParserInfo> { device, device });
            Assert.EndsWith("Latch RH FPGA_VER_0 defined twice", errors[3]);
            Assert.All(errors.Skip(3), e => Assert.EndsWith("_0 defined twice", e));

            XDocument map;
            using (Stream stream = typeof(LatchTests).Assembly.GetManifestResourceStream("FaultyLatches.xml"))
            {
                // SetLineInfo is required so that each fault can report the map line it came from.
                map = XDocument.Load(stream, LoadOptions.SetLineInfo);
            }
            List<string> faults = new List<string>();
            List<Latch> latches = XmlLatchCreator.CreateLatches(map.Root, device, faults);
            Assert.Equal(new[] { 6, 7, 8, 9, 10, 11, 12 }, faults.Select(e => int.Parse(e.Split("line ")[1].Split(':')[0])));
            // CreateLatches returns both valid entries even though their names clash. Duplicate
            // names are caught only when a manager registers them.
            Assert.Equal(new[] { "RH GOOD_0", "RH GOOD_0" }, latches.Select(l => l.Name));
            head.WriteLatch(0x100, 4, 0xA5A5);
            // The latch reads back only its own field of the register, giving 0xA5 out of 0xA5A5.
            Assert.Equal(0xA5ul, latches[0].Value);
        }

        [Fact]
        public void WritesChangeTheirFieldOfTheHeadRegisterAndReadsReturnIt()
        {
            RHSession head = new RHSession(233, 1);
            // Head 233 rev 1 still carries the base LED latches.
            IOManagerE776X io = Build(head);
            Latch red = io.GetLatch("RH LED_TOP_R_0"), blue = io.GetLatch("RH LED_TOP_B_0");

            red.Write(1);
            blue.Write(1u);
            // Red and blue occupy separate fields: red = 1 sets 0x1, blue = 1 sets 0x4, together
            // 0x5.
            Assert.Equal(0x5u, Register(head, REG_LEDS));
            red.Write(0);
            // Writing red = 0 clears only red's field and leaves blue's 0x4 in place.
            Assert.Equal(0x4u, Register(head, REG_LEDS));
            blue.Read(out int value);
            Assert.Equal(1, value);
            // Writing 3 is masked to the one-bit field, so the register returns to 0x5 and the
            // other fields stay untouched.
            red.Write(3);
            Assert.Equal(0x5u, Register(head, REG_LEDS));

            io.GetLatch("RH FPGA_VER_0").Read(out uint fpga);
            // Reading a latch returns its register field as the hardware holds it.
            Assert.Equal(0x02330300u, fpga);
            io.GetLatch("RH DIAG_TEMP_MCU_0").Read(out int temperature);
            // The raw temperature reading is in tenths, so 250 × 0.1 gives 25.0.
            Assert.Equal(25.0, temperature * 0.1, 6);
            // FPGA_VER is read-only, so writing to it throws.
            Assert.Throws<InvalidOperationException>(() => io.GetLatch("RH FPGA_VER_0").Write(0));
        }

        [Fact]
        public void LazyWriteWritesOnlyAChangedValueAndLockKeepsTheCodesWritesOut()
        {
            RHSession head = new RHSession(213, 0);
            IOManagerE776X io = Build(head);
            Latch en12 = io.GetLatch("RH EN_P12_0");
            // The first lazy write always reaches the head.
            en12.LazyWrite(1);
            Assert.Equal(1u, Register(head, REG_POWER));

            // Clearing the register behind the latch leaves the latch's cached value at 1.
            head.WriteLatch(REG_POWER, 4, 0);
            en12.LazyWrite(1);
            // LazyWrite compares against the cached 1, not the hardware, so nothing is written and
            // the register stays 0.
            Assert.Equal(0u, Register(head, REG_POWER));
            en12.LazyWrite(0);
            // Changing the value 1 → 0 → 1 makes both writes go through, so the hardware is back
            // at 1.
            en12.LazyWrite(1u);
            Assert.Equal(1u, Register(head, REG_POWER));

            // While locked, Write, LazyWrite and the Value setter are all ignored.
            en12.Lock = true;
            en12.Write(0);
            en12.LazyWrite(0);
            en12.Value = 0;
            Assert.Equal(1u, Register(head, REG_POWER));
            // Set bypasses the lock, so it still reaches the register.
            en12.Set(0);
            Assert.Equal(0u, Register(head, REG_POWER));
        }

        [Fact]
        public void DeferredWritesReachTheHeadAtTheEndOnlyWhenChangedOrForced()
        {
            RHSession head = new RHSession(233, 1);
            IOManagerE776X io = Build(head);
            Latch paIso = io.GetLatch("RH X_A_TX_PA_ISO_CTRL_0"), sw2 = io.GetLatch("RH X_C_IF_TX_SW2_0");

            // Deferral started through one latch also holds back writes to the other latch on the
            // same head.
            paIso.Ctrl(RFHeadAddress.CTRL_DEFER_START);
            paIso.Write(1);
            sw2.Write(1);
            Assert.Equal(0u, Register(head, REG_X_TX0));
            paIso.Ctrl(RFHeadAddress.CTRL_DEFER_END);
            // Both deferred writes reach the head together at the end; the two fields together
            // give 0x12.
            Assert.Equal(0x12u, Register(head, REG_X_TX0));

            // Clearing the register externally does not change the cached values.
            head.WriteLatch(REG_X_TX0, 4, 0);
            paIso.Ctrl(RFHeadAddress.CTRL_DEFER_START);
            paIso.Write(1);
            paIso.Ctrl(RFHeadAddress.CTRL_DEFER_END);
            // Writing the already-cached value counts as no change, so DEFER_END writes nothing.
            Assert.Equal(0u, Register(head, REG_X_TX0));

            paIso.Ctrl(RFHeadAddress.CTRL_DEFER_START);
            // A forced end writes the cached values even with no writes inside, restoring 0x12.
            paIso.Ctrl(RFHeadAddress.CTRL_DEFER_END_FORCE);
            Assert.Equal(0x12u, Register(head, REG_X_TX0));
        }

        /// <summary>
        /// A plain object whose public bool property is driven by a back-door property latch.
        /// </summary>
        public class Target
        {
            public bool Flag { get; set; }
        }

        [Fact]
        public void BackDoorLatchesReachTheCode()
        {
            // Back-door latches are made through the base IOManager API, with no heads involved.
            IOManager io = new IOManagerE776X();
            ulong stored = 0;
            int seenParam = 0;
            // The reader receives the parameter 7. After Set(5), stored is 5 and the reader gives
            // 5 + 7 = 12.
            io.CreateBackDoorLatch("BD RW", p => stored + (ulong)p, (v, p) => { stored = v; seenParam = p; }, 7, AccessType.ReadWrite);
            io.GetLatch("BD RW").Set(5);
            Assert.Equal(5ul, stored);
            Assert.Equal(7, seenParam);
            Assert.Equal(12ul, io.GetLatch("BD RW").Value);

            // With no reader, Value returns the last written value, 9.
            io.CreateBackDoorLatch("BD W", null, (v, p) => stored = v, 0, AccessType.WriteOnly);
            io.GetLatch("BD W").Write(9);
            Assert.Equal(9ul, io.GetLatch("BD W").Value);
            io.CreateBackDoorLatch("BD R", p => 3, null, 0, AccessType.R);
            // A read-only back-door latch rejects Set.
            Assert.Throws<InvalidOperationException>(() => io.GetLatch("BD R").Set(1));

            ReadOnlyBdLatchHelper helper = new ReadOnlyBdLatchHelper(4);
            // The latch reads and writes the named property on the given object through
            // reflection-style lookup by name.
            Latch optional = io.CreateBackDoorPropertyLatch("BD OPT", "Value32", helper, AccessType.ReadWrite);
            optional.Read(out uint four);
            Assert.Equal(4u, four);
            optional.Write(6);
            Assert.Equal(6u, helper.Value32);
            Target target = new Target();
            // Writing 1 to a bool property sets it to true.
            io.CreateBackDoorPropertyLatch("BD FLAG", "Flag", target, AccessType.ReadWrite).Set(1);
            Assert.True(target.Flag);
            // A property name the object lacks fails when the latch is created, not when it is
            // later used.
            Assert.Throws<ArgumentException>(() => io.CreateBackDoorPropertyLatch("BD NONE", "None", target, AccessType.R));

            DataLatchBool flag = io.CreateBackDoorDataLatchBool("BD BOOL", true);
            DataLatchInt32 number = io.CreateBackDoorDataLatchInt32("BD INT", -40);
            // A bool data latch reads as 1 for true.
            Assert.Equal(1ul, io.GetLatch("BD BOOL").Value);
            io.GetLatch("BD BOOL").Set(0);
            Assert.False(flag.Value);
            // The int is stored as its 32-bit pattern, so the value has to be cast back through
            // uint to recover −40.
            Assert.Equal(-40, (int)(uint)io.GetLatch("BD INT").Value);
            io.GetLatch("BD INT").Lock = true;
            // The lock also blocks assignments made through the data latch object itself.
            number.Value = 3;
            Assert.Equal(-40, number.Value);
            // Set still bypasses the lock, writing −7 as its uint bit pattern.
            io.GetLatch("BD INT").Set(unchecked((uint)-7));
            Assert.Equal(-7, number.Value);

            // Creating an existing name returns the latch already registered, and its initial
            // value is ignored.
            DataLatchBool again = io.CreateBackDoorDataLatchBool("BD BOOL", false);
            Assert.Same(again, io.GetLatch("BD BOOL"));
            // Names are listed once each, in creation order; the failed "BD NONE" was not added.
            Assert.Equal(new[] { "BD RW", "BD W", "BD R", "BD OPT", "BD FLAG", "BD BOOL", "BD INT" }, io.GetSupportedLatchNames());
        }
    }
}
