using LatchAddress = Keysight.ObtPhysics.NG.Core.IO.LatchAddress;
using Keysight.ObtPhysics.NG.Core.IO;
using Keysight.ObtPhysics.NG.Core.CalFiles;
using System;
using System.Collections.Generic;
using Keysight.ObtPhysics.NG.Core.Util;
using System.Threading;

namespace Keysight.ObtPhysics.NG.E7760x
{
    /// <summary>
    /// Head controller whose fast-switch latches exist as a TX copy (index 0) and an RX copy (index
    /// 1), with the active copy chosen by the TX/RX mode.
    /// </summary>
    public class RhControllerDouble : RhControllerBase
    {
        private RhTxMode m_rhTxMode;
        private RhPathConfig m_txPathConfig = RhPathConfig.HighIfSingle;
        private RhPathConfig m_rxPathConfig = RhPathConfig.HighIfSingle;

        private const int TX_INDEX = 0; // The index that should be used for any TX specific latches
        private const int RX_INDEX = 1; // The index that should be used for any RX specific latches

        /// <summary>
        /// SetTxModeForced reassigns both indices. Every runtime setter and GetAtten index through
        /// them, so SetTxMode must run before any path, port or atten call.
        /// </summary>
        private int m_txIndex = TX_INDEX; // The index to use for latches when RH is set to TX mode
        private int m_rxIndex = RX_INDEX; // The index to use for latches when RH is set to RX mode

        // Fast control latches don't have specific indexes.
        // To differentiate them from the indexed latches the names start with Fs instead of M  

        private Latch[] m_LatchFsDipCtrl;
        private Latch[] m_LatchFsTrigTrRxAtt;
        private Latch[] m_LatchFsTc285On;
        private Latch[] m_LatchFsLoX1X2;
        private Latch[] m_LatchFsCtrlAtt6_4; // to mixer LO
        private Latch[] m_LatchFsCtrlAtt6_3; // to RX bugatti att
        private Latch[] m_LatchFsCtrlAtt6_2; // to TX IF Att
        private Latch[] m_LatchFsCtrlAtt6_1; // to Bugatti (RX)
        private Latch[] m_LatchFsRxAttEn; // in TX/RX mode
        private Latch[] m_LatchFsCtrlSw6_7; // RX Bugatti Configuration - out TX mode
        private Latch[] m_LatchFsCtrlSw6_6; // RX Bugatti Configuration - out RX mode
        private Latch[] m_LatchFsCtrlSw6_5; // RX Bugatti Configuration - in RX mode
        private Latch[] m_LatchFsCtrlSw6_4; // TX Bugatti Configuration - out in TX+RX mode
        private Latch[] m_LatchFsCtrlSw6_3; // TX Bugatti Configuration - in in TX mode from LF
        private Latch[] m_LatchFsCtrlSw6_2; // TX Bugatti Configuration - in in TX mode from 28 GHz path
        private Latch[] m_LatchFsPaSel;
        private Latch[] m_LatchFsTxBugInEn;
        private Latch[] m_LatchFsTxRxIsoEn;
        private Latch[] m_LatchFsTrigTr;
        private Latch[] m_LatchFsTxIfWbEn;
        private Latch[] m_LatchFsIf24gEn;
        private Latch[] m_LatchFsTx28gChanSel;
        private Latch[] m_LatchFsTxAtt7_4;
        private Latch[] m_LatchFsTxAtt7_2;
        private Latch[] m_LatchFsRxAtt7_7;
        private Latch[] m_LatchFsRxAtt7_6;
        private Latch[] m_LatchFsRxSwEn;
        private Latch[] m_LatchFsRxBugInEn;
        private Latch[] m_LatchFsRx28gEn;
        
        private Latch m_LatchControlAll;
        private Latch m_LatchFskDiv2PwrDwn;
        private Latch m_LatchDs13Red, m_LatchDs13Green, m_LatchDs13Blue;
        private Latch m_LatchDs14Red, m_LatchDs14Green, m_LatchDs14Blue;
        private Latch m_LatchRxIfLpbkEn;
        private Latch m_LatchAbusMuxSel;
        private Latch m_LatchAbusRxEn;
        private Latch m_LatchAbusTxEn;
        private Latch m_LatchTxP3v3En;
        private Latch m_LatchTxP5vEn;
        private Latch m_LatchP8vEn;
        private Latch m_LatchRxP3v3En;
        private Latch m_LatchTxIfLpbkEn;
        private Latch m_LatchTxLoEn;
        private Latch m_LatchRxP5vEn;
        private Latch m_LatchRxLoEn;
        private Latch m_LatchSelectTx;
        private Latch m_LatchSelectMode;
        private Latch m_LatchSelectHwTrig;
        private Latch m_LatchTrig_3;
        private Latch m_LatchTrig_1;
        private Latch m_LatchHopTrig_2;
        private Latch m_LatchHopTrig_1;
        private Latch m_LatchTrigDacValB;
        private Latch m_LatchTrigDacValC;
        private Latch m_LatchTrigDacValD;
        private Latch m_LatchTrigDacPwrDwn;
        private Latch m_LatchTrigDacReset;
        private Latch m_LatchTrigDacRefEnable;
        private Latch m_LatchDacValC_Att7_3;
        private Latch m_LatchDacValD_Att7_3;
        private Latch m_LatchDacRangeAll_Att7_3;
        private Latch m_LatchDacPowerCtrl_Att7_3;
        private Latch m_LatchDacCtrlClear_Att7_3;
        private Latch m_LatchAtt7_8;
        private Latch m_LatchAtt7_1;
        private Latch m_LatchRdac;
        private Latch m_LatchDacValA_Att7_6;
        private Latch m_LatchDacValB_Att7_6;
        private Latch m_LatchDacValC_Att7_7;
        private Latch m_LatchDacValD_Att7_7;
        private Latch m_LatchDacRangeAll_Att7_67;
        private Latch m_LatchDacPowerCtrl_Att7_67;
        private Latch m_LatchDacCtrlClear_Att7_67;
        private Latch m_LatchDacValA_Att7_4;
        private Latch m_LatchDacValB_Att7_4;
        private Latch m_LatchDacValC_Att7_2;
        private Latch m_LatchDacValD_Att7_2;
        private Latch m_LatchDacRangeAll_Att7_24;
        private Latch m_LatchDacPowerCtrl_Att7_24;
        private Latch m_LatchDacCtrlClear_Att7_24;
        private Latch m_LatchDacValA_Att7_5;
        private Latch m_LatchDacValTx_Att7_5;
        private Latch m_LatchDacValRx_Att7_5;
        private Latch m_LatchDacRangeAll_Att7_5;
        private Latch m_LatchDacPowerCtrl_Att7_5;
        private Latch m_LatchDacCtrlClear_Att7_5;

        private const int TXRX_BRIDGE_ON = 0;
        private const int TXRX_BRIDGE_GND = 1;

        private const int TX_RF_PORT_TXRX = 0;
        private const int TX_RF_PORT_TX = 1;

        // MTR031900057; Move DAC for old head design from 7-3 to 7-1
        // Values put in to use in new and old heads w/o an FPGA image change
        private int TX_ATTEN = 0; // BUGATTI so that TX_AMP remains = 0
        private int TX_AMP = 1;

        private const int TX_FILT_LOW = 0;
        private const int TX_FILT_HIGH = 1;
        private const int TX_MIX_OFF = 0;
        private const int TX_MIX_ON = 1;

        private const int TX_HF_IF_ON = 0;
        private const int TX_HF_IF_OFF = 1;

        private const int TX_LF_FILT_LOW = 0;
        private const int TX_LF_FILT_HIGH = 1;

        private const int TX_IF_PORT_LOOP = 0;
        private const int TX_IF_PORT_IN = 1;

        private const int RX_RF_PORT_RX = 0;
        private const int RX_RF_PORT_TX = 1;

        private const int RX_MIX_ON = 0;
        private const int RX_MIX_OFF = 1;

        private const int RX_HF_IF_ON = 0;
        private const int RX_HF_IF_OFF = 1;
                
        private const int RX_IF_PORT_LOOP = 0;
        private const int RX_IF_PORT_OUT = 1;

        private const int TX_026_IF_1_ON = 0;
        private const int TX_026_IF_1_OFF = 1;

        private const int TX_026_IF_2_OFF = 0;
        private const int TX_026_IF_2_ON = 1;

        private const int LO_026_X2_6_6_ON = 0;
        private const int LO_026_X2_6_6_OFF = 1;

        private const int LO_026_X2_6_7_OFF = 0;
        private const int LO_026_X2_6_7_ON = 1;

        private const int LO_026_X2_TC285_ON = 0;
        private const int LO_026_X2_TC285_OFF = 1;

        private const int LO_026_X2_OFF = 0;
        private const int LO_026_X2_ON = 1;

        private const int RX_026_IF_OFF = 0;
        private const int RX_026_IF_ON = 1;

        private const int DIP_026_RX = 0;
        private const int DIP_026_TX = 1;

        private const int LO_025_EXT = 0;
        private const int LO_025_INT = 1;

        private const int DAC_SW_A_C = 0;
        private const int DAC_SW_B_D = 1;

        private const int SW_TX_MODE = 0;
        private const int SW_RX_MODE = 1;
        private const int TRIG_SW = 0;
        private const int TRIG_HW = 1;

        private const int TRIG_D_CONN = 0;
        private const int TRIG_SIGNAL = 1;


        public RhControllerDouble(IOManager im, CalDataManager cm, int logicalRhId, RHSession rhs,
            RhSetPathChangedDelegate setPathChanged, RhSetControlPathDelegate setPath, Shadow shadowTemperature,
            RhConfig headConfig) : base(im, cm, logicalRhId, rhs, setPathChanged, setPath, shadowTemperature, headConfig)
        {
            // From HwRev 3 on, the two values written to the PA-select latch swap meaning. For
            // that reason TX_ATTEN and TX_AMP are instance fields rather than constants, and
            // everything that compares against them must use the fields.
            if (HwRev >= 3)
            {
                TX_ATTEN = 1;
                TX_AMP = 0;
            }
        }

        /// <summary>
        /// The order of prefixes sets the array index, and it must stay TX then RX to match
        /// TX_INDEX and RX_INDEX. For example, with LogicalId 2, "TX_" with "SW_TC285_ON" names "RH
        /// TX_SW_TC285_ON_2".
        /// </summary>
        private Latch[] GetRhLatchArray(string[] prefixes, string latchName)
        {
            int count = prefixes.Length;
            Latch[] latches = new Latch[count];

            string rhOffsetString = "_" + LogicalId.ToString();

            for (int i = 0; i < count; i++)
            {
                latches[i] = GetLatch("RH " + prefixes[i] + latchName + rhOffsetString);
            }

            return latches;
        }

        private Latch GetRhLatch(string latchName)
        {
            string rhOffsetString = "_" + LogicalId.ToString();

            return GetLatch("RH " + latchName + rhOffsetString);
        }

        /// <summary>
        /// The base latches must be bound first; m_LatchTrigDac, which the base SetTriggerDac
        /// writes, is bound only here. m_DiagNodes.Add throws on a duplicate key, so this may run
        /// only once per instance.
        /// </summary>
        public override void BindLatches()
        {
            base.BindLatches();

            string[] txrxPrefix = { "TX_", "RX_" };

            m_LatchFsDipCtrl = GetRhLatchArray(txrxPrefix, "DIPLEXER_CONTROL");
            m_LatchFsTrigTrRxAtt = GetRhLatchArray(txrxPrefix, "SW_TRIG_TXRX_ATTN"); // Also handles Line/BNC switch state
            m_LatchFsTc285On = GetRhLatchArray(txrxPrefix, "SW_TC285_ON");
            m_LatchFsLoX1X2 = GetRhLatchArray(txrxPrefix, "SW_LO_X1X2");
            m_LatchFsCtrlAtt6_4 = GetRhLatchArray(txrxPrefix, "SW_ATT6_4"); // To LO buffer
            m_LatchFsCtrlAtt6_3 = GetRhLatchArray(txrxPrefix, "SW_ATT6_3"); // RX bugatti output
            m_LatchFsCtrlAtt6_2 = GetRhLatchArray(txrxPrefix, "SW_ATT6_2"); // TX IF amplifier buffer
            m_LatchFsCtrlAtt6_1 = GetRhLatchArray(txrxPrefix, "SW_ATT6_1"); // TX bugatti
            m_LatchFsRxAttEn = GetRhLatchArray(txrxPrefix, "SW_EN_MMW_RX_ATTN");
            m_LatchFsCtrlSw6_7 = GetRhLatchArray(txrxPrefix, "SW_SW6_7_CTL"); // RX bugatti input in TX mode
            m_LatchFsCtrlSw6_6 = GetRhLatchArray(txrxPrefix, "SW_SW6_6_CTL"); // RX bugatti input in RX mode
            m_LatchFsCtrlSw6_5 = GetRhLatchArray(txrxPrefix, "SW_SW6_5_CTL"); // RX bugatti input in RX mode
            m_LatchFsCtrlSw6_4 = GetRhLatchArray(txrxPrefix, "SW_SW6_4_CTL"); // TX bugatti input in TX+RX mode
            m_LatchFsCtrlSw6_3 = GetRhLatchArray(txrxPrefix, "SW_SW6_3_CTL"); // TX bugatti input in TX mode
            m_LatchFsCtrlSw6_2 = GetRhLatchArray(txrxPrefix, "SW_SW6_2_CTL"); // TX bugatti input in TX mode
            m_LatchFsPaSel = GetRhLatchArray(txrxPrefix, "SW_MMW_DUAL_STG_IF_PA_SEL_FPGA");
            m_LatchFsTxBugInEn = GetRhLatchArray(txrxPrefix, "SW_MMW_DUAL_STG_TX_BUGATTI_IN_EN");
            m_LatchFsTxRxIsoEn = GetRhLatchArray(txrxPrefix, "SW_MMW_DUAL_STG_TXRX_ISO_EN");
            m_LatchFsTrigTr = GetRhLatchArray(txrxPrefix, "SW_TRIG_TR"); // Also handles Line/BNC switch state
            m_LatchFsTxIfWbEn = GetRhLatchArray(txrxPrefix, "SW_MMW_DUAL_STG_TX_IF_WB_EN");
            m_LatchFsIf24gEn = GetRhLatchArray(txrxPrefix, "SW_MMW_DUAL_STG_IF_24G_EN");
            m_LatchFsTx28gChanSel = GetRhLatchArray(txrxPrefix, "SW_TX_28G_CHANNEL_SEL");
            m_LatchFsTxAtt7_4 = GetRhLatchArray(txrxPrefix, "SW_MMW_DUAL_STG_TX_ATTN7_4_EN");
            m_LatchFsTxAtt7_2 = GetRhLatchArray(txrxPrefix, "SW_MMW_DUAL_STG_TX_ATTN7_2_EN");
            m_LatchFsRxAtt7_7 = GetRhLatchArray(txrxPrefix, "SW_MMW_DUAL_STG_RX_ATTN7_7_EN");
            m_LatchFsRxAtt7_6 = GetRhLatchArray(txrxPrefix, "SW_MMW_DUAL_STG_RX_ATTN7_6_EN");
            m_LatchFsRxSwEn = GetRhLatchArray(txrxPrefix, "SW_MMW_DUAL_STG_RX_SW_EN");
            m_LatchFsRxBugInEn = GetRhLatchArray(txrxPrefix, "SW_MMW_DUAL_STG_RX_BUGATTI_IN_EN");
            m_LatchFsRx28gEn = GetRhLatchArray(txrxPrefix, "SW_MMW_DUAL_STG_RX_28G_EN");


            m_LatchControlAll = GetRhLatch("CONTROL_ALL");
            m_LatchFskDiv2PwrDwn = GetRhLatch("FSK_DIV2_PWR_DWN");
            m_LatchDs13Red = GetRhLatch("DS13_RED");
            m_LatchDs13Green = GetRhLatch("DS13_GREEN");
            m_LatchDs13Blue = GetRhLatch("DS13_BLUE");
            m_LatchDs14Red = GetRhLatch("DS14_RED");
            m_LatchDs14Green = GetRhLatch("DS14_GREEN");
            m_LatchDs14Blue = GetRhLatch("DS14_BLUE");
            m_LatchRxIfLpbkEn = GetRhLatch("MMW_DUAL_STG_RX_IF_LPBK_EN");
            m_LatchAbusMuxSel = GetRhLatch("MMW_DUAL_STG_ABUS_MUX");
            m_LatchAbusRxEn = GetRhLatch("MMW_DUAL_STG_ABUS_RX_EN");
            m_LatchAbusTxEn = GetRhLatch("MMW_DUAL_STG_ABUS_TX_EN");
            m_LatchTxP3v3En = GetRhLatch("TX_P3V3_EN");
            m_LatchTxP5vEn = GetRhLatch("MMW_TX_5V_EN");
            m_LatchP8vEn = GetRhLatch("MMW_P8V_EN");
            m_LatchRxP3v3En = GetRhLatch("MMW_RX_P3V3_EN");
            m_LatchTxIfLpbkEn = GetRhLatch("MMW_DUAL_STG_TX_IF_LPBK_EN");
            m_LatchTxLoEn = GetRhLatch("TX_LO_EN");
            m_LatchRxP5vEn = GetRhLatch("MMW_RX_5V_EN");
            m_LatchRxLoEn = GetRhLatch("RX_LO_EN");
            m_LatchSelectTx = GetRhLatch("SELECT_TX_NOT_RX");
            m_LatchSelectMode = GetRhLatch("SELECT_MODE");
            m_LatchSelectHwTrig = GetRhLatch("SELECT_SIG_NOT_D");
            m_LatchTrig_3 = GetRhLatch("PILOT_TRIG_3");
            m_LatchTrig_1 = GetRhLatch("PILOT_TRIG_1");
            m_LatchHopTrig_2 = GetRhLatch("PILOT_HOP_TRIG_2");
            m_LatchHopTrig_1 = GetRhLatch("PILOT_HOP_TRIG_1");
            m_LatchTrigDac = GetRhLatch("TRIG_DAC_VAL_A");
            m_LatchTrigDacValB = GetRhLatch("TRIG_DAC_VAL_B");
            m_LatchTrigDacValC = GetRhLatch("TRIG_DAC_VAL_C");
            m_LatchTrigDacValD = GetRhLatch("TRIG_DAC_VAL_D");
            m_LatchTrigDacPwrDwn = GetRhLatch("TRIG_DAC_PWR_DWN");
            m_LatchTrigDacReset = GetRhLatch("TRIG_DAC_RESET");
            m_LatchTrigDacRefEnable = GetRhLatch("TRIG_DAC_REF_ENABLE");
            m_LatchDacValC_Att7_3 = GetRhLatch("UW_TX_OUT_ATT_DAC_VAL_C");
            m_LatchDacValD_Att7_3 = GetRhLatch("UW_TX_OUT_ATT_DAC_VAL_D");
            m_LatchDacRangeAll_Att7_3 = GetRhLatch("UW_TX_OUT_ATT_DAC_RANGE_ALL");
            m_LatchDacPowerCtrl_Att7_3 = GetRhLatch("UW_TX_OUT_ATT_DAC_POWER_CTRL");
            m_LatchDacCtrlClear_Att7_3 = GetRhLatch("UW_TX_OUT_ATT_DAC_CTRL_CLEAR");
            m_LatchAtt7_8 = GetRhLatch("UW_LOW_IF_RX_ATT_DAC");
            m_LatchAtt7_1 = GetRhLatch("UW_LOW_IF_TX_ATT_DAC");
            m_LatchRdac = GetRhLatch("UW_RDAC");
            m_LatchDacValA_Att7_6 = GetRhLatch("UW_RX_MIX_ATT_DAC_VAL_A");
            m_LatchDacValB_Att7_6 = GetRhLatch("UW_RX_MIX_ATT_DAC_VAL_B");
            m_LatchDacValC_Att7_7 = GetRhLatch("UW_RX_MIX_ATT_DAC_VAL_C");
            m_LatchDacValD_Att7_7 = GetRhLatch("UW_RX_MIX_ATT_DAC_VAL_D");
            m_LatchDacRangeAll_Att7_67 = GetRhLatch("UW_RX_MIX_ATT_DAC_RANGE_ALL");
            m_LatchDacPowerCtrl_Att7_67 = GetRhLatch("UW_RX_MIX_ATT_DAC_POWER_CTRL");
            m_LatchDacCtrlClear_Att7_67 = GetRhLatch("UW_RX_MIX_ATT_DAC_CTRL_CLEAR");
            m_LatchDacValA_Att7_4 = GetRhLatch("UW_TX_MIX_ATT_DAC_VAL_A");
            m_LatchDacValB_Att7_4 = GetRhLatch("UW_TX_MIX_ATT_DAC_VAL_B");
            m_LatchDacValC_Att7_2 = GetRhLatch("UW_TX_MIX_ATT_DAC_VAL_C");
            m_LatchDacValD_Att7_2 = GetRhLatch("UW_TX_MIX_ATT_DAC_VAL_D");
            m_LatchDacRangeAll_Att7_24 = GetRhLatch("UW_TX_MIX_ATT_DAC_RANGE_ALL");
            m_LatchDacPowerCtrl_Att7_24 = GetRhLatch("UW_TX_MIX_ATT_DAC_POWER_CTRL");
            m_LatchDacCtrlClear_Att7_24 = GetRhLatch("UW_TX_MIX_ATT_DAC_CTRL_CLEAR");
            m_LatchDacValA_Att7_5 = GetRhLatch("UW_RX_IN_ATT_DAC_VAL_A"); // Sets TX or RX selection
            m_LatchDacValTx_Att7_5 = GetRhLatch("UW_RX_IN_ATT_DAC_VAL_D"); // TX power
            m_LatchDacValRx_Att7_5 = GetRhLatch("UW_RX_IN_ATT_DAC_VAL_C"); // RX power
            m_LatchDacRangeAll_Att7_5 = GetRhLatch("UW_RX_IN_ATT_DAC_RANGE_ALL");
            m_LatchDacPowerCtrl_Att7_5 = GetRhLatch("UW_RX_IN_ATT_DAC_POWER_CTRL");
            m_LatchDacCtrlClear_Att7_5 = GetRhLatch("UW_RX_IN_ATT_DAC_CTRL_CLEAR");

            var rhOffsetString = "_" + LogicalId.ToString();
            // Temperature sensors
            m_DiagNodes.Add("RH_ALOG_TEMP_TX" + rhOffsetString, 2);
            m_DiagNodes.Add("RH_ALOG_DET_TX" + rhOffsetString, 1);
            m_DiagNodes.Add("RH_ALOG_TEMP_RX" + rhOffsetString, 3);
            // Pilot selection
            m_DiagNodes.Add("RH_ALOG_PILOT" + rhOffsetString, 6);
            m_DiagNodes.Add("RH_ALOG_DET_LO_1" + rhOffsetString, 7);
            // PSU reference node
            m_DiagNodes.Add("RH_ALOG_TEMP_PSU" + rhOffsetString, 0);

            // Writes go through the Configure methods, so m_headConfig stays in step with the
            // hardware.
            m_IOManager.CreateBackDoorLatch("RH BD_TX_PORT_CONFIG" + rhOffsetString, (p) => { return (uint)m_headConfig.txPortConfig; }, (val, p) => { ConfigureTxPort((RhTxPortConfig)val); }, 0, LatchAddress.AccessType.WriteOnly);
            m_IOManager.CreateBackDoorLatch("RH BD_IF_PORT_CONFIG" + rhOffsetString, (p) => { return (uint)m_headConfig.ifPortConfig; }, (val, p) => { ConfigureIfPort((RhIfPortConfig)val); }, 0, LatchAddress.AccessType.WriteOnly);
            m_IOManager.CreateBackDoorLatch("RH BD_IF_TARGET" + rhOffsetString, (p) => { return (uint)m_headConfig.ifTarget; }, (val, p) => { m_headConfig.ifTarget = (RhIfTarget)val; }, 0, LatchAddress.AccessType.WriteOnly);

            // The written value is taken as dB and turned into a DAC setting through the head's
            // cal data. If that cal data is not RhRfResponseCalDataDouble, GetCalData throws.
            m_IOManager.CreateBackDoorLatch("RH BD_TX_ATT7_2" + rhOffsetString, (p) => { return (ulong)GetRfAtten_7_2(true); }, (val, p) => { SetRfAtten_7_2(true, val); }, 0, LatchAddress.AccessType.WriteOnly);
            m_IOManager.CreateBackDoorLatch("RH BD_RX_ATT7_2" + rhOffsetString, (p) => { return (ulong)GetRfAtten_7_2(false); }, (val, p) => { SetRfAtten_7_2(false, val); }, 0, LatchAddress.AccessType.WriteOnly);
            m_IOManager.CreateBackDoorLatch("RH BD_TX_ATT7_3" + rhOffsetString, (p) => { return (ulong)GetRfAtten_7_3(true); }, (val, p) => { SetRfAtten_7_3(true, val); }, 0, LatchAddress.AccessType.WriteOnly);
            m_IOManager.CreateBackDoorLatch("RH BD_RX_ATT7_3" + rhOffsetString, (p) => { return (ulong)GetRfAtten_7_3(false); }, (val, p) => { SetRfAtten_7_3(false, val); }, 0, LatchAddress.AccessType.WriteOnly);
            m_IOManager.CreateBackDoorLatch("RH BD_TX_ATT7_4" + rhOffsetString, (p) => { return (ulong)GetRfAtten_7_4(true); }, (val, p) => { SetRfAtten_7_4(true, val); }, 0, LatchAddress.AccessType.WriteOnly);
            m_IOManager.CreateBackDoorLatch("RH BD_RX_ATT7_4" + rhOffsetString, (p) => { return (ulong)GetRfAtten_7_4(false); }, (val, p) => { SetRfAtten_7_4(false, val); }, 0, LatchAddress.AccessType.WriteOnly);
            m_IOManager.CreateBackDoorLatch("RH BD_TX_ATT7_5" + rhOffsetString, (p) => { return (ulong)GetRfAtten_7_5(true); }, (val, p) => { SetRfAtten_7_5(true, val); }, 0, LatchAddress.AccessType.WriteOnly);
            m_IOManager.CreateBackDoorLatch("RH BD_RX_ATT7_5" + rhOffsetString, (p) => { return (ulong)GetRfAtten_7_5(false); }, (val, p) => { SetRfAtten_7_5(false, val); }, 0, LatchAddress.AccessType.WriteOnly);
            m_IOManager.CreateBackDoorLatch("RH BD_TX_ATT7_6" + rhOffsetString, (p) => { return (ulong)GetRfAtten_7_6(true); }, (val, p) => { SetRfAtten_7_6(true, val); }, 0, LatchAddress.AccessType.WriteOnly);
            m_IOManager.CreateBackDoorLatch("RH BD_RX_ATT7_6" + rhOffsetString, (p) => { return (ulong)GetRfAtten_7_6(false); }, (val, p) => { SetRfAtten_7_6(false, val); }, 0, LatchAddress.AccessType.WriteOnly);
            m_IOManager.CreateBackDoorLatch("RH BD_TX_ATT7_7" + rhOffsetString, (p) => { return (ulong)GetRfAtten_7_7(true); }, (val, p) => { SetRfAtten_7_7(true, val); }, 0, LatchAddress.AccessType.WriteOnly);
            m_IOManager.CreateBackDoorLatch("RH BD_RX_ATT7_7" + rhOffsetString, (p) => { return (ulong)GetRfAtten_7_7(false); }, (val, p) => { SetRfAtten_7_7(false, val); }, 0, LatchAddress.AccessType.WriteOnly);
        }

        /// <summary>
        /// Initializes all of the latches to their mode dependent state
        /// </summary>
        public override void SetInitialState()
        {
            //
            // Turn on the regulators
            //

            uint temp;
            m_LatchControlAll.Read(out temp);
            temp = 0;
            m_LatchControlAll.Write(temp);
            m_LatchP8vEn.Write(1);
            Thread.Sleep(1);
            m_LatchTxP5vEn.Write(1);
            m_LatchRxP5vEn.Write(1);
            m_LatchTxP3v3En.Write(1);
            m_LatchRxP3v3En.Write(1);
            m_LatchTxLoEn.Write(1);
            m_LatchRxLoEn.Write(1);

            //
            // Turn on the DS LEDs
            //

            m_LatchDs13Red.Write(1);
            m_LatchDs13Green.Write(1);
            m_LatchDs13Blue.Write(1);
            m_LatchDs14Red.Write(1);
            m_LatchDs14Green.Write(1);
            m_LatchDs14Blue.Write(1);

            // Turn on the frequency doubled clock into mixMode
            m_LatchFskDiv2PwrDwn.Write(0);

            // Set the IF port to IN:OUT for both 
            m_LatchTxIfLpbkEn.Write(1);
            m_LatchRxIfLpbkEn.Write(1);

            // Default setting for these latches
            m_LatchAbusMuxSel.Write(0);
            m_LatchAbusRxEn.Write(0);
            m_LatchAbusTxEn.Write(0);

            // Default TX mode 
            m_LatchSelectTx.Write(0);
            // Mode TX/RX
            m_LatchSelectMode.Write(0);
            // External Trigger Switch position
            m_LatchSelectHwTrig.Write(1);

            // Init TXRX Diplexer to match ObtMtxCal.exe, 
            // it seems best not to have them disconnected
            m_LatchFsDipCtrl[TX_INDEX].Write(RhControllerDouble.TXRX_BRIDGE_GND);
            m_LatchFsDipCtrl[RX_INDEX].Write(RhControllerDouble.TXRX_BRIDGE_ON);
            
            // Init trigger and mode switches so proper 
            // RH TX/RX port is connected to TX/RX CM port
            InitLatchPair(m_LatchFsTrigTrRxAtt, RhControllerDouble.TX_RF_PORT_TX);
            // TC285 is needed by TX and RX for calibration purpose
            InitLatchPair(m_LatchFsTc285On, RhControllerDouble.TX_026_IF_1_OFF);
            // Set the default for the 25 GHz discretes. 25G in and 25G-2nd2 out TX/RX
            InitLatchPair(m_LatchFsLoX1X2, RhControllerDouble.LO_026_X2_TC285_ON);
            
            // 31 sets all five bits; read back inverted, that is 0 dB.
            InitLatchPair(m_LatchFsCtrlAtt6_4, 31); // Min attenuation = 0 dBm TO MIXER
            InitLatchPair(m_LatchFsCtrlAtt6_3, 31); // Min attenuation = 0 dB frm bugatti
            InitLatchPair(m_LatchFsCtrlAtt6_2, 31); // Min attenuation = 0 dBm FROM bugatti
            InitLatchPair(m_LatchFsCtrlAtt6_1, 31); // Min attenuation = 0 dBm TO bugatti
            InitLatchPair(m_LatchFsRxAttEn, 0);

            // RX bugatti Input, conn DIP s to BUGATTI IN  
            // For some reason using switches 6_5 and 6_7 connects the customer port to the receiver path
            InitLatchPair(m_LatchFsCtrlSw6_7, RhControllerDouble.DIP_026_RX); // In TX mode
            InitLatchPair(m_LatchFsCtrlSw6_6, RhControllerDouble.DIP_026_TX); // In RX mode
            InitLatchPair(m_LatchFsCtrlSw6_5, RhControllerDouble.DIP_026_TX);

            // TX bugatti configuration, conn DIP s to Bugatti IN, IF=IN, ATT I/O in that mode
            InitLatchPair(m_LatchFsCtrlSw6_4, RhControllerDouble.DIP_026_RX);
            InitLatchPair(m_LatchFsCtrlSw6_3, RhControllerDouble.DIP_026_RX);
            InitLatchPair(m_LatchFsCtrlSw6_2, RhControllerDouble.DIP_026_TX);

            // Set the default power amp state. TX for TX port, RX for RX port
            InitLatchPair(m_LatchFsPaSel, TX_AMP);

            // TX PA Bugatti Input Switch : DIP or TX Att
            InitLatchPair(m_LatchFsTxBugInEn, RhControllerDouble.DIP_026_TX); // RF IN
            // TX Detector Switch : TX PA Bugatti in - DIPLEXER in with 15dB pwr amp
            InitLatchPair(m_LatchFsTxRxIsoEn, RhControllerDouble.TXRX_BRIDGE_ON); // TX detector IN

            // TX External trigger switch
            InitLatchPair(m_LatchFsTrigTr, 0, 1, true);
            // TX 28GHz IF WideBand Enable : LowIF or Direct 26GDISC
            InitLatchPair(m_LatchFsTxIfWbEn, RhControllerDouble.TX_026_IF_1_OFF);

            // Input 24G Switch to Filter Diplexer : 25GDISC or LF
            InitLatchPair(m_LatchFsIf24gEn, RhControllerDouble.TX_026_IF_2_ON); // default is low IF port
            
            // Pout High power mode : SMA100B filter (25dBm) or External filter (23.5dBm)
            InitLatchPair(m_LatchFsTx28gChanSel, LO_026_X2_6_6_OFF);

            // TX Attenuator (phase shifter, connect TX or ground)
            InitLatchPair(m_LatchFsTxAtt7_4, 0, 1, true);
            InitLatchPair(m_LatchFsTxAtt7_2, 0, 1, true);

            // RX Attenuetor (phase shifter, conn RX or ground)
            InitLatchPair(m_LatchFsRxAtt7_7, 0, 1, false);
            InitLatchPair(m_LatchFsRxAtt7_6, 0, 1, false);

            // RX switch : Diplexer - RX 
            InitLatchPair(m_LatchFsRxSwEn, 1);
            // RX Bugatti Input Switch : DIP or RX switch
            
            InitLatchPair(m_LatchFsRxBugInEn, RhControllerDouble.DIP_026_TX);
            InitLatchPair(m_LatchFsRx28gEn, LO_026_X2_TC285_ON);
            
            // Initilize TRIG DAC to zero volts output (no sweeping bias), in low power mode, deselect (tx = rx*)
            m_LatchTrigDacReset.Write(1);
            m_LatchTrigDacReset.Write(1);
            m_LatchTrigDacRefEnable.Write(1);
            m_LatchTrigDacPwrDwn.Write(0xF);
            m_LatchTrigDac.Write(0);
            m_LatchTrigDacValB.Write(0);
            m_LatchTrigDacValC.Write(0);
            m_LatchTrigDacValD.Write(0);

            // Not tuned power level settings, low power, RF DAC low power range
            m_LatchDacCtrlClear_Att7_3.Write(0xF);
            m_LatchDacCtrlClear_Att7_3.Write(0xF);
            m_LatchDacRangeAll_Att7_3.Write(0x3);

            m_LatchDacPowerCtrl_Att7_3.Write(0xC);

            // Latch DAC Value was 49152
            m_LatchDacValC_Att7_3.Write(49152); //this is min pFac at 12000 Hz for Old Head Design (previously was this location for older and newer designs)
            m_LatchDacValD_Att7_3.Write(65532); //this is min pFac at 300 MHz for Old Head Design 

            m_LatchAtt7_8.Write(0);
            m_LatchAtt7_1.Write(0);
            m_LatchRdac.Write(150);

            // Not tuned power level settings, low power, RF DAC low power range
            m_LatchDacCtrlClear_Att7_67.Write(0xF);
            m_LatchDacCtrlClear_Att7_67.Write(0xF);
            m_LatchDacRangeAll_Att7_67.Write(0x3);
            m_LatchDacPowerCtrl_Att7_67.Write(0xF);

            m_LatchDacValA_Att7_6.Write(65532);   // RX over power settings (dc dac)
            m_LatchDacValB_Att7_6.Write(61440);   // minimum atten  (dc dac)

            m_LatchDacValC_Att7_7.Write(65532);   // RX over power settings (dc dac)
            m_LatchDacValD_Att7_7.Write(61440);   // minimum atten  (dc dac)

            // Not tuned power level settings, low power, RF DAC low power range
            m_LatchDacCtrlClear_Att7_24.Write(0xF);
            m_LatchDacCtrlClear_Att7_24.Write(0xF);
            m_LatchDacRangeAll_Att7_24.Write(0x3);
            m_LatchDacPowerCtrl_Att7_24.Write(0xF);

            m_LatchDacValA_Att7_4.Write(61440);  // TX minimum power (dc dac)
            m_LatchDacValB_Att7_4.Write(65532);  // TX over power settings (dc dac)

            m_LatchDacValC_Att7_2.Write(61440);  // TX Mixer Att, minimum power
            m_LatchDacValD_Att7_2.Write(65532);  // TX over power settings

            // Not tuned power level settings, low power, RF DAC low power range
            m_LatchDacCtrlClear_Att7_5.Write(0xF);
            m_LatchDacCtrlClear_Att7_5.Write(0xF);
            m_LatchDacRangeAll_Att7_5.Write(0x3);
            m_LatchDacPowerCtrl_Att7_5.Write(0xD);

            // RX Power settings appear inverted in comparison with TX power settings
            // TX Power minimum = 21624, TX power max = 65532 
            // Thus, TX Power power increases with an increase in the DAC value
            // RX Power minimum = 65532, RX Power max = 43908
            // Thus, RX Power power determs with an increase in the DAC value

            m_LatchDacValA_Att7_5.Write(21624);    // utility DAC  - initialize off dac
            m_LatchDacValTx_Att7_5.Write(65532);   // TX over power settings (dc dac)
            m_LatchDacValRx_Att7_5.Write(49152);   // RX over power settings (dc dac)

            // MTR031880247 
            m_LatchSigDelay_0.Write(10); // Sig D latches allow shifting relative timing between transitions is about 250 ps per latch step - 0 is latest, can move relative timing earlier
            m_LatchSigDelay_1.Write(12); // Hop D - can use to move hop D earlier with respect to rest of latches
            m_LatchSigDelay_2.Write(16); // HW Trig, Atten B, Atten C - can use to move HW Trig, Atten B, or Atten C latches earlier with respect to rest of latches

            // Set the path
            SetTxMode(RhTxMode.Tx, false);

            ConfigureTxPath(RhPathConfig.HighIfSingle);
            ConfigureRxPath(RhPathConfig.HighIfSingle);

            // Set the default head port configuration
            ConfigureTxPort(m_headConfig.txPortConfig);
            ConfigureIfPort(m_headConfig.ifPortConfig);
        }

        /// <summary>
        /// Writes the same chosen value to both the TX and RX copies with Write rather than
        /// LazyWrite.
        /// </summary>
        private void InitLatchPair(Latch[] latchPair, int txValue, int rxValue, bool isTx)
        {
            int value = isTx ? txValue : rxValue;
            latchPair[TX_INDEX].Write(value);
            latchPair[RX_INDEX].Write(value);
        }

        private void InitLatchPair(Latch[] latchPair, int txrxValue)
        {
            InitLatchPair(latchPair, txrxValue, txrxValue, false);
        }

        public override void LateInit(List<string> errorList)
        {
            SetPath(LogicalId, null, true);
            base.LateInit(errorList);
            SetTriggerDac(RhTrigDacType.TrigDacAsk, 12800);
        }

        /// <summary>
        /// RxPortSel is TX or RX
        /// TxPortSel is TX or RX
        /// 
        /// Both latches are write only allowing bit to be set, but only cleared by power cycling the latch. 
        /// 
        /// Operating states:
        ///  - RX/RX    (TX can operate for PNA Pwr meters) LO and IF must be same on both TX and RX BUT DIPLEXERs are disconnected
        ///  - RX/RX or TX Cal (TX can operate for PNA Pwr meters) LO and IF must be same on both TX and RX BUT DIPLEXERs are disconnected, TX source for RX cal assumed in TX mode
        /// TX only Test, signal path from CM-TX to DUT TXP to TXBD, DUT CM must provide external LO IF to TXBD
        /// 
        /// Two operation states: 
        ///   The TX path can transmit (RF IF response is fulled tuned)
        ///   The RX path can receive (RF response is full tuned, need parts)
        ///    In receive only mode the TX path is the default path for operation
        ///     
        /// </summary>
        /// <returns></returns>
        public override RhTxMode GetTxMode()
        {
            return m_rhTxMode;
        }

        /// <summary>
        /// All latch writes run inside SetPath, so they happen only while this head holds the
        /// control path; a refused path throws. TrigSig and TrigConn leave isTx true, so trigger
        /// modes light the top LED red. Any mode not listed sends both indices to the TX copies.
        /// m_rhTxMode is assigned only after the latches are written.
        /// </summary>
        public override void SetTxModeForced(RhTxMode mode, bool forceMove, bool isUsingBlankingTrigger)
        {
            SetPath(LogicalId, () =>
            {
                bool isTx = true; // TX or RX mode
                bool isTrigger = false; // Handles TX/RX mode or Triggering mode

                // Setting indexes back to default values

                switch (mode)
                {
                    case RhTxMode.Tx: isTx = true; m_txIndex = TX_INDEX; m_rxIndex = RX_INDEX; break;
                    case RhTxMode.Rx: isTx = false; m_txIndex = TX_INDEX; m_rxIndex = RX_INDEX; break;
                    case RhTxMode.TrigSig: case RhTxMode.TrigConn: isTrigger = true; m_txIndex = TX_INDEX; m_rxIndex = RX_INDEX; break;
                    default: isTx = true; m_txIndex = TX_INDEX; m_rxIndex = TX_INDEX; break;
                }

                m_LatchSelectMode.LazyWrite(isTrigger ? TRIG_HW : TRIG_SW);
                m_LatchSelectHwTrig.LazyWrite(mode == RhTxMode.TrigSig ? 1 : 0);
                // A TX mode writes TX_RF_PORT_TXRX (0) and every other mode writes TX_RF_PORT_TX
                // (1).
                m_LatchSelectTx.LazyWrite(isTx ? RhControllerDouble.TX_RF_PORT_TXRX : RhControllerDouble.TX_RF_PORT_TX);
                
                // Update GUI
                if (!isTrigger)
                {
                    // RX or TX mode
                    if (isTx)
                        SetLed(true, 0x0, 0x0, 0x1); // TX
                    else
                        SetLed(true, 0x0, 0x1, 0x0);        // RX                
                }
                else
                {
                    // RX or TX mode
                    if (isTx)
                        SetLed(true, 0x1, 0x0, 0x0); // Trigger TX.
                    else
                        SetLed(true, 0x1, 0x0, 0x1);        // Trigger RX 
                }

                m_rhTxMode = mode;
            }, forceMove);
        }

        public override void SetTxMode(RhTxMode mode, bool isUsingBlankingTrigger)
        {
            SetTxModeForced(mode, false, isUsingBlankingTrigger);
        }

        public override void ConfigureTxPath(RhPathConfig path)
        {
            switch(path)
            {
                // Only LowIfSingle turns IF_2 off; every other path, including unknown values,
                // turns it on.
                case RhPathConfig.LowIfSingle:
                    setFastLatch(m_LatchFsIf24gEn, TX_026_IF_2_OFF, m_txIndex);
                    break;
                case RhPathConfig.LowIfDouble:
                    setFastLatch(m_LatchFsIf24gEn, TX_026_IF_2_ON, m_txIndex);
                    break;
                case RhPathConfig.HighIfSingle:
                default:
                    setFastLatch(m_LatchFsIf24gEn, TX_026_IF_2_ON, m_txIndex);
                    break;
            }
            m_txPathConfig = path;
        }

        public override void ConfigureRxPath(RhPathConfig path)
        {
            switch(path)
            {
                case RhPathConfig.LowIfSingle:
                    setFastLatch(m_LatchFsRx28gEn, LO_026_X2_TC285_OFF, m_rxIndex);
                    break;
                case RhPathConfig.LowIfDouble:
                    setFastLatch(m_LatchFsRx28gEn, LO_026_X2_TC285_ON, m_rxIndex);
                    break;
                case RhPathConfig.HighIfSingle:
                default:
                    setFastLatch(m_LatchFsRx28gEn, LO_026_X2_TC285_ON, m_rxIndex);
                    break;
            }
            m_rxPathConfig = path;
        }

        /// <summary>
        /// This reads m_rhTxMode, so the result depends on the mode set last. An unsupported value
        /// throws before m_headConfig is updated.
        /// </summary>
        public override void ConfigureTxPort(RhTxPortConfig config)
        {
            switch (config)
            {
                case RhTxPortConfig.Tx:
                    m_LatchFsTrigTrRxAtt[m_txIndex].LazyWrite(RhControllerDouble.TX_RF_PORT_TX);
                    m_LatchFsTxRxIsoEn[m_txIndex].LazyWrite(RhControllerDouble.TXRX_BRIDGE_GND);
                    m_LatchFsRxSwEn[m_rxIndex].LazyWrite(0);
                    // In TxRx mode only the TX-indexed copies are switched and the RX copies keep
                    // their settings.
                    if (m_rhTxMode != RhTxMode.TxRx)
                    {
                        // if not in microwave loopback mode, disable audio loopback
                        m_LatchFsTrigTrRxAtt[m_rxIndex].LazyWrite(RhControllerDouble.TX_RF_PORT_TX);
                        m_LatchFsTxRxIsoEn[m_rxIndex].LazyWrite(RhControllerDouble.TXRX_BRIDGE_GND);
                        m_LatchFsRxSwEn[m_txIndex].LazyWrite(0);
                    }
                    break;

                case RhTxPortConfig.TxRx:
                    m_LatchFsTxRxIsoEn[m_txIndex].LazyWrite(TXRX_BRIDGE_ON);
                    m_LatchFsTrigTrRxAtt[m_txIndex].LazyWrite(RhControllerDouble.TX_RF_PORT_TXRX);
                    m_LatchFsRxSwEn[m_txIndex].LazyWrite(1);

                    // Connect the TX/RX source to the TX port
                    // Connect the TXRX diplexer to the RX port

                    m_LatchFsTrigTrRxAtt[m_rxIndex].LazyWrite(RhControllerDouble.TX_RF_PORT_TX);
                    m_LatchFsTxRxIsoEn[m_rxIndex].LazyWrite(RhControllerDouble.TXRX_BRIDGE_GND);
                    m_LatchFsRxSwEn[m_rxIndex].LazyWrite(0);
                    break;

                default:

                    throw new Exception("Unsupported TX port configuration");
            }

            m_headConfig.txPortConfig = config;

        }

        public override void ConfigureIfTarget(RhIfTarget config)
        {
            m_headConfig.ifTarget = config;
        }

        /// <summary>
        /// Both High and Loop write 0 to the two LPBK_EN latches; any other non-High value writes
        /// 1.
        /// </summary>
        public override void ConfigureIfPort(RhIfPortConfig config)
        {
            if (config == RhIfPortConfig.High)
            {
                InitLatchPair(m_LatchFsCtrlSw6_4, TX_026_IF_1_OFF);
                InitLatchPair(m_LatchFsCtrlSw6_3, TX_026_IF_2_ON);
                InitLatchPair(m_LatchFsCtrlSw6_2, RX_026_IF_OFF);
                InitLatchPair(m_LatchFsTxBugInEn, DIP_026_RX);
                InitLatchPair(m_LatchFsRxBugInEn, DIP_026_RX);
                m_LatchTxIfLpbkEn.Write(0); // Disable IF port LPBK for EVM
                m_LatchRxIfLpbkEn.Write(0); // Disable IF port LPBK for EVM
            }
            else
            {
                InitLatchPair(m_LatchFsTxBugInEn, DIP_026_TX);
                InitLatchPair(m_LatchFsRxBugInEn, DIP_026_TX);
                InitLatchPair(m_LatchFsCtrlSw6_4, DIP_026_RX);
                InitLatchPair(m_LatchFsCtrlSw6_3, DIP_026_RX);
                InitLatchPair(m_LatchFsCtrlSw6_2, RX_026_IF_ON);
                if (config == RhIfPortConfig.Loop)
                {
                    m_LatchTxIfLpbkEn.Write(0); // Enable IF port feed forward to input
                    m_LatchRxIfLpbkEn.Write(0); // Enable IF port feed forward to input
                }
                else
                {
                    m_LatchTxIfLpbkEn.Write(1); // Disable IF port feed forward to input
                    m_LatchRxIfLpbkEn.Write(1); // Disable IF port feed forward to input
                }
            }

            m_headConfig.ifPortConfig = config;
        }

        public override void ConfigureIfPort(RhIfPortConfig txConfig, RhIfPortConfig rxConfig)
        {
            throw new Exception("Unsupported IF port configuration");
        }

        public override void ConfigureLoPort(RhLoPortConfig txConfig, RhLoPortConfig rxConfig)
        {
            throw new Exception("Unsupported LO port configuration");
        }

        public override RhHwSettings GetAtten()
        {
            // Register 6
            double ATT6_4 = (~m_LatchFsCtrlAtt6_4[m_txIndex].Value & 0x1FUL) / 2.0;
            double ATT6_1 = (~m_LatchFsCtrlAtt6_1[m_txIndex].Value & 0x1FUL) / 2.0;
            double ATT6_2 = (~m_LatchFsCtrlAtt6_2[m_txIndex].Value & 0x1FUL) / 2.0;

            // Register 7 
            // Simple atten registers are only readable through 2nd 7-x 
            // DAC settings for byte 7 registers are sometimes readable from 7-x read back
            double ATT7_1 = (m_LatchAtt7_1.Value & 0x7F) / 4.0;

            
            // DAC latches hold the 14-bit setting shifted left by two, so 49152 reads back as
            // 12288.
            ushort ATT7_2_DAC = (ushort)(m_LatchDacValC_Att7_2.Value >> 2);
            
            ushort ATT7_3_DAC = (ushort)(m_LatchDacValC_Att7_3.Value >> 2);
            ushort ATT7_4_DAC = (ushort)(m_LatchDacValA_Att7_4.Value >> 2);

            bool UseTxAmpPath = (long)m_LatchFsPaSel[m_rxIndex].Value == TX_AMP; // Make sure RX indexed latch is being used (sometimes get called in TX mode)
            bool TxLowPowerMode = m_LatchFsRxAttEn[m_txIndex].Value == 0;

            bool TxIfFiltHi = m_LatchFsTxIfWbEn[m_txIndex].Value == RhControllerDouble.TX_026_IF_1_OFF;
            // This compares against TX_026_IF_2_ON, the same value SetTxFilter writes for a high
            // RF filter.
            bool TxRfFiltHi = m_LatchFsTx28gChanSel[m_txIndex].Value == RhControllerDouble.TX_026_IF_2_ON;

            // Register 10
            double ATT6_4_RX = (~m_LatchFsCtrlAtt6_4[m_rxIndex].Value & 0x1FUL) / 2.0;
            double ATT6_3 = (~m_LatchFsCtrlAtt6_3[m_rxIndex].Value & 0x1FUL) / 2.0;

            // Register 11
            // Simple atten registers are only readable through 2nd 7-x 
            // DAC settings for byte 7 registers are sometimes readable from 7-x read back
            double ATT7_8 = (m_LatchAtt7_8.Value & 0x7F) / 4.0;

            ushort ATT7_5_DAC = (ushort)(m_LatchDacValRx_Att7_5.Value >> 2);
            ushort ATT7_6_DAC = (ushort)(m_LatchDacValB_Att7_6.Value >> 2);
            ushort ATT7_7_DAC = (ushort)(m_LatchDacValD_Att7_7.Value >> 2);


            RhHwSettingsDouble config;
            {
                config = new RhHwSettingsDouble();

                config.TxPathConfig.val = m_txPathConfig;
                config.TX_ATT6_4_dB.val = ATT6_4;                
                config.ATT6_1_dB.val = ATT6_1;
                config.ATT6_2_dB.val = ATT6_2;
                config.ATT7_1_dB.val = ATT7_1;
                config.ATT7_2_DAC.val = ATT7_2_DAC;
                config.ATT7_3_DAC.val = ATT7_3_DAC;
                config.ATT7_4_DAC.val = ATT7_4_DAC;
                config.UseTxAmpPath.val = UseTxAmpPath;
                config.TxLowPowerMode.val = TxLowPowerMode;
                config.TxIfFiltHi.val = TxIfFiltHi;
                config.TxRfFiltHi.val = TxRfFiltHi;
                
                config.RxPathConfig.val = m_rxPathConfig;
                config.RX_ATT6_4_dB.val = ATT6_4_RX;
                config.ATT6_3_dB.val = ATT6_3;
                config.ATT7_8_dB.val = ATT7_8;
                config.ATT7_5_DAC.val = ATT7_5_DAC;
                config.ATT7_6_DAC.val = ATT7_6_DAC;
                config.ATT7_7_DAC.val = ATT7_7_DAC;
            }

            return config;
        }

        public override double GetLoAttenMax()
        {
            return 15.5;
        }
        /// <summary>
        /// Settings of any other type are ignored without error. The path is configured before the
        /// attenuators, all inside one locked SetPath operation.
        /// </summary>
        public override void SetAtten(RhHwSettings hwSettings)
        {
            if (!(hwSettings is RhHwSettingsDouble))
                return;

            RhHwSettingsDouble config = (RhHwSettingsDouble)hwSettings;

            SetPath(LogicalId, () =>
            {
                // TX Settings
                if (config.TxPathConfig.isSet)
                {
                    ConfigureTxPath(config.TxPathConfig.val);
                }
                SetLoAtten(config.TX_ATT6_4_dB, true, false);
                SetTxIfAtten(config.ATT6_1_dB, config.ATT6_2_dB, config.ATT7_1_dB);
                SetTxRfDac(config.ATT7_2_DAC, config.ATT7_3_DAC, config.ATT7_4_DAC, config.UseTxAmpPath, config.TxLowPowerMode);
                SetTxFilter(config.TxIfFiltHi, config.TxRfFiltHi);

                // RX Settings
                if (config.RxPathConfig.isSet)
                {
                    ConfigureRxPath(config.RxPathConfig.val);
                }
                SetLoAtten(config.RX_ATT6_4_dB, false, true);
                SetRxIfAtten(config.ATT6_3_dB, config.ATT7_8_dB);
                SetRxRfDac(config.ATT7_5_DAC, config.ATT7_6_DAC, config.ATT7_7_DAC);

            }, false);
        }

        private void SetTxFilter(ConfigValue<bool> TxIfFiltHi, ConfigValue<bool> TxRfFiltHi)
        {
            int value;
            if(TxIfFiltHi.isSet)
            {
                value = TxIfFiltHi.val ? RhControllerDouble.TX_026_IF_1_OFF : RhControllerDouble.TX_026_IF_1_ON;
                setFastLatch(m_LatchFsTxIfWbEn, value, m_txIndex);
            }
            if(TxRfFiltHi.isSet)
            {
                value = TxRfFiltHi.val ? TX_026_IF_2_ON : TX_026_IF_2_OFF;
                setFastLatch(m_LatchFsTx28gChanSel, value, m_txIndex);
            }
        }

        private void SetLoAtten(ConfigValue<double> ATT6_4_dB, bool setTxLo, bool setRxLo)
        {
            if (!ATT6_4_dB.isSet)
                return;

            // Encodes dB in 0.5 dB steps, bit-inverted. For example, 3.5 dB gives 7, then ~7 =
            // 0xF8. GetAtten masks ~0xF8 to 5 bits and gets 7, which reads back as 3.5 dB. The
            // fraction below 0.5 dB is truncated. The usable range is 0 to 15.5 dB; 16 dB gives
            // 32, which reads back as 0 dB.
            byte ATT6_4 = (byte)~(int)(ATT6_4_dB.val * 2);

            if (setTxLo)
                m_LatchFsCtrlAtt6_4[m_txIndex].LazyWrite(ATT6_4);

            if (setRxLo)
                m_LatchFsCtrlAtt6_4[m_rxIndex].LazyWrite(ATT6_4);

        }

        private void SetTxIfAtten(ConfigValue<double> ATT6_1_dB, ConfigValue<double> ATT6_2_dB, ConfigValue<double> ATT7_1_dB)
        {
            if(ATT6_1_dB.isSet)
            {
                byte ATT6_1 = (byte)~(int)(ATT6_1_dB.val * 2);

                setFastLatch(m_LatchFsCtrlAtt6_1, ATT6_1, m_txIndex);
            }

            if(ATT6_2_dB.isSet)
            {
                byte ATT6_2 = (byte)~(int)(ATT6_2_dB.val * 2);
                setFastLatch(m_LatchFsCtrlAtt6_2, ATT6_2, m_txIndex);
            }
            if(ATT7_1_dB.isSet)
            {
                // Quarter-dB steps, for example 10.3 dB becomes 41. The 7-bit read-back covers 0
                // to 31.75 dB.
                byte ATT7_1 = (byte)(ATT7_1_dB.val * 4);
                m_LatchAtt7_1.LazyWrite(ATT7_1);
            }
        }

        private void SetTxRfDac(ConfigValue<ushort> ATT7_2_DAC, ConfigValue<ushort> ATT7_3_DAC, ConfigValue<ushort> ATT7_4_DAC, ConfigValue<bool> UseTxAmpPath, ConfigValue<bool> TxLowPowerMode)
        {

            if (ATT7_2_DAC.isSet)
            {
                m_LatchDacValC_Att7_2.LazyWrite(GetRfDac(ATT7_2_DAC.val));
            }
            if (ATT7_3_DAC.isSet)
            {
                m_LatchDacValC_Att7_3.LazyWrite(GetRfDac(ATT7_3_DAC.val));
            }
            // A set UseTxAmpPath of true forces ATT7_4 to the DAC maximum, even when ATT7_4_DAC
            // itself is unset.
            bool useTxAmp = UseTxAmpPath.isSet && UseTxAmpPath.val;
            if (UseTxAmpPath.isSet)
            {
                var useTxAmpSelectionVal = UseTxAmpPath.val ? TX_AMP : TX_ATTEN;
                setFastLatch(m_LatchFsPaSel, useTxAmpSelectionVal, m_txIndex);
            }
            if (useTxAmp || ATT7_4_DAC.isSet)
            {
                var ATT7_4_Clamped = useTxAmp ? GetRfDacMax() : ATT7_4_DAC.val; // When using TX amp we always want max att for ATT7_4. Clamp so we don't have any issues when going back to ATT7_4 path
                m_LatchDacValA_Att7_4.LazyWrite(GetRfDac(ATT7_4_Clamped));
            }
            if (TxLowPowerMode.isSet)
            {
                // Low power writes 0, which is the value GetAtten reports as TxLowPowerMode.
                var lowPowerModeVal = TxLowPowerMode.val ? 0 : 1;
                setFastLatch(m_LatchFsRxAttEn, lowPowerModeVal, m_txIndex);
            }
        }

        /// <summary>
        /// Clamps to 8250..16383 and then shifts left by two, so the two low bits are always 0. For
        /// example, 20000 becomes 65532 and 100 becomes 33000. The 65532 written during
        /// SetInitialState equals GetRfDac(GetRfDacMax()).
        /// </summary>
        private ushort GetRfDac(ushort val)
        {
            val = Math.Max(Math.Min(val, GetRfDacMax()), GetRfDacMin());
            return (ushort)(val << 2);
        }

        private ushort GetRfDacMin()
        {
            return 8250;
        }

        private ushort GetRfDacMax()
        {
            return 16383;
        }

        private void SetRxIfAtten(ConfigValue<double> ATT6_3_dB, ConfigValue<double> ATT7_8_dB) 
        {
            if(ATT6_3_dB.isSet)
            {
                byte ATT6_3 = (byte)~(int)(ATT6_3_dB.val * 2);
                setFastLatch(m_LatchFsCtrlAtt6_3, ATT6_3, m_rxIndex);
            }
            if(ATT7_8_dB.isSet)
            {
                byte ATT7_8 = (byte)(ATT7_8_dB.val * 4);
                m_LatchAtt7_8.LazyWrite(ATT7_8);
            }
        }
        
        private void SetRxRfDac(ConfigValue<ushort> ATT7_5_DAC, ConfigValue<ushort> ATT7_6_DAC, ConfigValue<ushort> ATT7_7_DAC)
        {
            if (ATT7_5_DAC.isSet)
            {
                m_LatchDacValRx_Att7_5.LazyWrite(GetRfDac(ATT7_5_DAC.val));
            }
            if (ATT7_6_DAC.isSet)
            {
                m_LatchDacValB_Att7_6.LazyWrite(GetRfDac(ATT7_6_DAC.val));
            }
            if (ATT7_7_DAC.isSet)
            {
                m_LatchDacValD_Att7_7.LazyWrite(GetRfDac(ATT7_7_DAC.val));
            }
        }
    
        /// <summary>
        /// All attenuator latches are locked together in both copies, which is why
        /// AttenuatorsLocked reads one latch as representative.
        /// </summary>
        public override void LockAttenuators(bool isLocked)
        {
            m_LatchFsCtrlAtt6_4[TX_INDEX].Lock = isLocked;
            m_LatchFsCtrlAtt6_4[RX_INDEX].Lock = isLocked;

            m_LatchFsCtrlAtt6_1[TX_INDEX].Lock = isLocked;
            m_LatchFsCtrlAtt6_1[RX_INDEX].Lock = isLocked;
            m_LatchFsCtrlAtt6_2[TX_INDEX].Lock = isLocked;
            m_LatchFsCtrlAtt6_2[RX_INDEX].Lock = isLocked;
            m_LatchAtt7_1.Lock = isLocked;
            m_LatchDacValC_Att7_2.Lock = isLocked;
            m_LatchDacValC_Att7_3.Lock = isLocked;
            m_LatchDacValA_Att7_4.Lock = isLocked;
            m_LatchFsPaSel[TX_INDEX].Lock = isLocked;
            m_LatchFsPaSel[RX_INDEX].Lock = isLocked;
            
            // Receive Only
            m_LatchFsCtrlAtt6_3[TX_INDEX].Lock = isLocked;
            m_LatchFsCtrlAtt6_3[RX_INDEX].Lock = isLocked;
            m_LatchAtt7_8.Lock = isLocked;
            m_LatchDacValRx_Att7_5.Lock = isLocked;
            m_LatchDacValB_Att7_6.Lock = isLocked;
            m_LatchDacValD_Att7_7.Lock = isLocked;
            m_LatchFsRxAttEn[TX_INDEX].Lock = isLocked;
            m_LatchFsRxAttEn[RX_INDEX].Lock = isLocked;
        }

        public override bool AttenuatorsLocked()
        {
            return m_LatchAtt7_1.Lock;
        }

        public override void SetCalibrationFrequency(double freqHz)
        {
            throw new Exception("Unsupported method");
        }

        /// <summary>
        /// Writes to the copies picked by m_txIndex and m_rxIndex, so the value lands in both TX
        /// and RX copies. In the default branch of SetTxModeForced both indices are TX_INDEX, so
        /// only the TX copy is written, twice.
        /// </summary>
        private void setFastLatch(Latch[] latch, int val, int index)
        {
            latch[m_txIndex].LazyWrite(val);
            latch[m_rxIndex].LazyWrite(val);
        }
        #region TX / RX Set-Get RFAtten
        private void SetRfAtten_7_2(bool isTxDac, double attenDb)
        {
            var CalData = GetCalData();
            SetRfAtten(isTxDac, attenDb, m_LatchDacValC_Att7_2, m_LatchDacValD_Att7_2, CalData.QueryUCDacSetting_Att7_2);
        }
        private double GetRfAtten_7_2(bool isTxDac)
        {
            var CalData = GetCalData();
            return GetRfAtten(isTxDac, m_LatchDacValC_Att7_2, m_LatchDacValD_Att7_2, CalData.QueryUCDacAtten_Att7_2);
        }
        private void SetRfAtten_7_3(bool isTxDac, double attenDb)
        {
            var CalData = GetCalData();
            SetRfAtten(isTxDac, attenDb, m_LatchDacValC_Att7_3, m_LatchDacValD_Att7_3, CalData.QueryUCDacSetting_Att7_3);
        }
        private double GetRfAtten_7_3(bool isTxDac)
        {
            var CalData = GetCalData();
            return GetRfAtten(isTxDac, m_LatchDacValC_Att7_3, m_LatchDacValD_Att7_3, CalData.QueryUCDacAtten_Att7_3);
        }
        private void SetRfAtten_7_4(bool isTxDac, double attenDb)
        {
            var CalData = GetCalData();
            SetRfAtten(isTxDac, attenDb, m_LatchDacValA_Att7_4, m_LatchDacValB_Att7_4, CalData.QueryUCDacSetting_Att7_4);
        }
        private double GetRfAtten_7_4(bool isTxDac)
        {
            var CalData = GetCalData();
            return GetRfAtten(isTxDac, m_LatchDacValA_Att7_4, m_LatchDacValB_Att7_4, CalData.QueryUCDacAtten_Att7_4);
        }
        private void SetRfAtten_7_5(bool isTxDac, double attenDb)
        {
            var CalData = GetCalData();
            SetRfAtten(isTxDac, attenDb, m_LatchDacValTx_Att7_5, m_LatchDacValRx_Att7_5, CalData.QueryDCDacSetting_Att7_5);
        }
        private double GetRfAtten_7_5(bool isTxDac)
        {
            var CalData = GetCalData();
            return GetRfAtten(isTxDac, m_LatchDacValTx_Att7_5, m_LatchDacValRx_Att7_5, CalData.QueryDCDacAtten_Att7_5);
        }
        private void SetRfAtten_7_6(bool isTxDac, double attenDb)
        {
            var CalData = GetCalData();
            SetRfAtten(isTxDac, attenDb, m_LatchDacValA_Att7_6, m_LatchDacValB_Att7_6, CalData.QueryDCDacSetting_Att7_6);
        }
        private double GetRfAtten_7_6(bool isTxDac)
        {
            var CalData = GetCalData();
            return GetRfAtten(isTxDac, m_LatchDacValA_Att7_6, m_LatchDacValB_Att7_6, CalData.QueryDCDacAtten_Att7_6);
        }
        private void SetRfAtten_7_7(bool isTxDac, double attenDb)
        {
            var CalData = GetCalData();
            SetRfAtten(isTxDac, attenDb, m_LatchDacValC_Att7_7, m_LatchDacValD_Att7_7, CalData.QueryDCDacSetting_Att7_7);
        }
        private double GetRfAtten_7_7(bool isTxDac)
        {
            var CalData = GetCalData();
            return GetRfAtten(isTxDac, m_LatchDacValC_Att7_7, m_LatchDacValD_Att7_7, CalData.QueryDCDacAtten_Att7_7);
        }
        /// <summary>
        /// Throws if no cal data is loaded or it is not the double-head type.
        /// </summary>
        private RhRfResponseCalDataDouble GetCalData()
        {
            var CalData = m_headConfig.calData as RhRfResponseCalDataDouble;
            if (CalData == null)
            {
                throw new System.Exception("Head calibration data not available");
            }
            return CalData;
        }
        /// <summary>
        /// The cal delegate returns an int that is cut to ushort, then clamped by GetRfDac before
        /// writing.
        /// </summary>
        private void SetRfAtten(bool isTxDac, double attenDb, Latch txLatch, Latch rxLatch, attenToSettingDelegate attenToSetting)
        {
            var latchToUse = isTxDac ? txLatch : rxLatch;
            var setting = (ushort)attenToSetting(attenDb);
            latchToUse.LazyWrite(GetRfDac(setting));
        }
        private double GetRfAtten(bool isTxDac, Latch txLatch, Latch rxLatch, settingToAttenDelegate settingToAtten)
        {
            var latchToUse = isTxDac ? txLatch : rxLatch;
            var setting = (ushort)(latchToUse.Value >> 2); // Only the 14 most significant bits should count for this case
            return settingToAtten(setting);
        }
        private delegate int attenToSettingDelegate(double attenSettingdB);
        private delegate double settingToAttenDelegate(int dacSetting);
        #endregion
    }
}
