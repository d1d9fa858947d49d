/*
 * Controls one RH head through named hardware latches, and keeps TRANS and RCV copies of many
 * front-end controls as two-entry arrays. BindLatches finds the latches for this head's logical id
 * and binds the optional ones according to HwId and HwRev, leaving the rest null. Build then
 * creates the PLL driver, SetInitialState writes power-on defaults, and LateInit applies the path
 * and trigger DAC. At run time, transmit mode, attenuator settings and calibration frequency are
 * applied inside SetPath callbacks, mostly by LazyWrite, while GetAtten and the back-door latches
 * convert latch values back into dB and DAC codes. BindLatches must run before any other method,
 * and Build must run before SetInitialState or SetCalibrationFrequency.
 */
using LatchAddress = Keysight.ObtPhysics.NG.Core.IO.LatchAddress;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using Keysight.ObtPhysics.NG.Core.IO;
using Keysight.ObtPhysics.NG.Core.CalFiles;
using Keysight.ObtPhysics.NG.Core.Util;
using Agilent.Physics.Logging;
using Keysight.ObtPhysics.NG.Core.Chip;

namespace Keysight.ObtPhysics.NG.E7760x
{
    /// <summary>
    /// Each pair array uses index 0 for the TRANS latch and index 1 for the RCV latch. Only the
    /// FullRbw path, TxRx port, LowBand IF target and High IF port are accepted, and accepting them
    /// writes no hardware.
    /// </summary>
    public class RhControllerSingle : RhControllerBase         
    { 
        #region Private vars

        /// <summary>
        /// BindLatches fills entry TX_INDEX with names starting "RH TRANS_" and entry RX_INDEX with
        /// names starting "RH RCV_".
        /// </summary>
        const int TX_INDEX = 0;
        const int RX_INDEX = 1;

        //Indexed by path TX and RX
        Latch[] m_LatchDhcsTrCtrl = new Latch[2];
        /// <summary>
        /// These arrays are allocated here and never reassigned, so the array itself is not null.
        /// Entries that BindLatches does not bind for this hardware stay null, which is why
        /// SetInitialState tests m_LatchDhcsRxMixEn[0] before using that pair.
        /// </summary>
        Latch[] m_LatchDhcsTxPwrEn = new Latch[2];
        Latch[] m_LatchDhcsTxLoEn = new Latch[2];
        Latch[] m_LatchDhcsTxIfEn = new Latch[2];
        Latch[] m_LatchDhcsRxPwrEn = new Latch[2];
        Latch[] m_LatchDhcsRxLoEn = new Latch[2];
        Latch[] m_LatchDhcsAtt10En = new Latch[2];
        Latch[] m_LatchDhcsRxIfEn = new Latch[2];
        Latch[] m_LatchDhcsRxMixEn = new Latch[2];
        Latch[] m_LatchDhcsSwTx1 = new Latch[2];
        Latch[] m_LatchDhcsSwTx2 = new Latch[2];
        Latch[] m_LatchDhcsAttenTx1 = new Latch[2];
        Latch[] m_LatchDhcsAttenTx2 = new Latch[2];
        Latch[] m_LatchDhcsSwRx1 = new Latch[2];
        Latch[] m_LatchDhcsSwGaasRx1 = new Latch[2];
        Latch[] m_LatchDhcsAttenRx1 = new Latch[2];
        Latch[] m_LatchDhcsLoAtten = new Latch[2];
        Latch[] m_LatchDhcsExtLoEn = new Latch[2];
        Latch[] m_LatchDhcsLoMultEn = new Latch[2];

        //fe515 upgrade added on chip tx filtering
        Latch m_LatchDhcsTxFilterSel;

        //fe515 upgrade added on control rx drive out atten
        Latch m_LatchDhcsRxDriveOutAtten;

        //RH Control Board latches
        Latch m_LatchControlAll;
        /// <summary>
        /// EnableCalibrationSource writes these as a group, and in both of its branches SwGaasCal1
        /// and SwGaasCal2 receive opposite values.
        /// </summary>
        Latch m_LatchSwGaasCal1;
        Latch m_LatchSwGaasCal2;
        Latch m_LatchCalMultEn;
        Latch m_LatchCalLimEn;
        Latch m_LatchCalPllRst;
        Latch m_LatchSelectMode;
        Latch m_LatchSelectTx;

        /// <summary>
        /// The shared LO enables and CAL_PLL_CE are bound on the 28 GHz head at any revision and on
        /// other heads from HwRev 1. HwRev 0 of other heads uses the per-path m_LatchDhcsExtLoEn
        /// and m_LatchDhcsLoMultEn pairs instead.
        /// </summary>
        Latch m_LatchExtLoEn;
        Latch m_LatchLoMultEn;

        Latch m_LatchCalPllCe;
        /// <summary>
        /// WaitForSynthLock polls this status latch and treats any value above zero as locked.
        /// </summary>
        Latch m_LatchCalPllStatus;
        Latch m_LatchRxDacNorm;

        //MMW-related latches
        Latch m_LatchMmwDacValA;
        /// <summary>
        /// The MMW DAC value latches hold the DAC code shifted left by two, as produced by
        /// GetMmwDac. A and B form the receive pair written by SetMmwRxDac, and C and D form the
        /// transmit pair written by SetMmwTxDac. GetAtten reports C for transmit and B for receive.
        /// </summary>
        Latch m_LatchMmwDacValB;
        Latch m_LatchMmwDacValC;
        Latch m_LatchMmwDacValD;
        Latch m_LatchMmwDacRangeA;
        Latch m_LatchMmwDacRangeB;
        Latch m_LatchMmwDacRangeC;
        Latch m_LatchMmwDacRangeD;
        Latch m_LatchMmwDacRangeAll;
        Latch m_LatchMmwDacPowerCtrl;
        Latch m_LatchMmwDacCtrl;
        Latch m_LatchMmwDacCtrlClear;
        Latch m_LatchMmwDacCtrlLoad;

        //Synth
        ADF5355Driver m_pllDrv;
        /// <summary>
        /// Holds one latch per PLL register, PLL_REG_0 to PLL_REG_12. WritePllRegister indexes this
        /// array directly by register number, so register 13 or above throws
        /// IndexOutOfRangeException.
        /// </summary>
        Latch[] m_LatchPllReg = new Latch[13];
        #endregion

        #region Constructor etc
        /// <summary>
        /// Passes every argument to the base constructor. Latch fields are assigned only in
        /// BindLatches, so it must run before anything that touches them.
        /// </summary>
        public RhControllerSingle(IOManager im, CalDataManager cm, int logicalRhId, RHSession rhs, RhSetPathChangedDelegate setPathChanged, RhSetControlPathDelegate setPath, Shadow shadowTemperature, RhConfig headConfig)
            : base(im, cm, logicalRhId, rhs, setPathChanged, setPath, shadowTemperature, headConfig)
        {
        }

        /// <summary>
        /// Finds each latch by name through GetLatch, adding "_" and the logical id: for LogicalId
        /// 2 the first lookup is "RH TRANS_ALL_TR_2". It also registers eight diagnostic nodes and
        /// five back-door latches.
        /// </summary>
        public override void BindLatches()
        {
            //Common latches
            base.BindLatches();

            string suffix = "_" + LogicalId.ToString();
            m_LatchDhcsTrCtrl[0] = GetLatch("RH TRANS_ALL_TR" + suffix);
            m_LatchDhcsTxPwrEn[0] = GetLatch("RH TRANS_TX_PWR_EN" + suffix);
            m_LatchDhcsTxLoEn[0] = GetLatch("RH TRANS_TX_LO_EN" + suffix);
            m_LatchDhcsTxIfEn[0] = GetLatch("RH TRANS_TX_IF_EN" + suffix);
            m_LatchDhcsRxPwrEn[0] = GetLatch("RH TRANS_RX_PWR_EN" + suffix);
            m_LatchDhcsRxLoEn[0] = GetLatch("RH TRANS_RX_LO_EN" + suffix);
            m_LatchDhcsSwTx1[0] = GetLatch("RH TRANS_SW_TX1" + suffix);
            m_LatchDhcsSwTx2[0] = GetLatch("RH TRANS_SW_TX2" + suffix);
            m_LatchDhcsAttenTx1[0] = GetLatch("RH TRANS_ATTEN_TX1" + suffix);
            m_LatchDhcsAttenTx2[0] = GetLatch("RH TRANS_ATTEN_TX2" + suffix);
            m_LatchDhcsSwRx1[0] = GetLatch("RH TRANS_SW_RX1" + suffix);
            m_LatchDhcsSwGaasRx1[0] = GetLatch("RH TRANS_SW_GAAS_RX1" + suffix);
            m_LatchDhcsAttenRx1[0] = GetLatch("RH TRANS_ATTEN_RX1" + suffix);
            m_LatchDhcsLoAtten[0] = GetLatch("RH TRANS_LO_ATTEN" + suffix);
            m_LatchDhcsTrCtrl[1] = GetLatch("RH RCV_ALL_TR" + suffix);
            m_LatchDhcsTxPwrEn[1] = GetLatch("RH RCV_TX_PWR_EN" + suffix);
            m_LatchDhcsTxLoEn[1] = GetLatch("RH RCV_TX_LO_EN" + suffix);
            m_LatchDhcsTxIfEn[1] = GetLatch("RH RCV_TX_IF_EN" + suffix);
            m_LatchDhcsRxPwrEn[1] = GetLatch("RH RCV_RX_PWR_EN" + suffix);
            m_LatchDhcsRxLoEn[1] = GetLatch("RH RCV_RX_LO_EN" + suffix);
            m_LatchDhcsSwTx1[1] = GetLatch("RH RCV_SW_TX1" + suffix);
            m_LatchDhcsSwTx2[1] = GetLatch("RH RCV_SW_TX2" + suffix);
            m_LatchDhcsAttenTx1[1] = GetLatch("RH RCV_ATTEN_TX1" + suffix);
            m_LatchDhcsAttenTx2[1] = GetLatch("RH RCV_ATTEN_TX2" + suffix);
            m_LatchDhcsSwRx1[1] = GetLatch("RH RCV_SW_RX1" + suffix);
            m_LatchDhcsSwGaasRx1[1] = GetLatch("RH RCV_SW_GAAS_RX1" + suffix);
            m_LatchDhcsAttenRx1[1] = GetLatch("RH RCV_ATTEN_RX1" + suffix);
            m_LatchDhcsLoAtten[1] = GetLatch("RH RCV_LO_ATTEN" + suffix);
            
            //more latches with different names
            if(HwId == HwSystemConfig.HWID_RH_28GHZ)
            {
                // The 28 GHz head binds the 10 dB attenuator enables and the shared LO and
                // calibration-PLL enables at every revision.
                m_LatchDhcsAtt10En[0] = GetLatch("RH TRANS_ATT_10_EN" + suffix);
                m_LatchDhcsAtt10En[1] = GetLatch("RH RCV_ATT_10_EN" + suffix);
                m_LatchExtLoEn = GetLatch("RH EXT_LO_EN" + suffix);
                m_LatchLoMultEn = GetLatch("RH LO_MULT_EN" + suffix);
                m_LatchCalPllCe = GetLatch("RH CAL_PLL_CE" + suffix);

                // At HwRev 1 the 28 GHz head gets the TX filter select and RX drive-out attenuator
                // latches and no RX mixer enables. At other revisions those two stay null, so
                // SetTxFilter and SetRxDriveAtten do nothing, and GetTxFilter and GetRxDriveAtten
                // return false and 0.
                if (HwRev == 1)
                {
                    m_LatchDhcsTxFilterSel = GetLatch("RH TRANS_TX_24G_28G_SEL" + suffix);
                    m_LatchDhcsRxDriveOutAtten = GetLatch("RH RCV_DRIVE_OUT_ATT_EN" + suffix);
                }

                else
                {
                    m_LatchDhcsRxMixEn[0] = GetLatch("RH TRANS_RX_MIX_EN" + suffix);
                    m_LatchDhcsRxMixEn[1] = GetLatch("RH RCV_RX_MIX_EN" + suffix);
                }

            }
            else
            {
                m_LatchDhcsRxMixEn[0] = GetLatch("RH TRANS_RX_MIX_EN" + suffix);
                m_LatchDhcsRxMixEn[1] = GetLatch("RH RCV_RX_MIX_EN" + suffix);

                // SetInitialState writes these per-path LO pairs exactly when the shared LO
                // latches are absent, which is the HwRev 0 case of a non-28 GHz head.
                if (HwRev == 0)
                {
                    m_LatchDhcsExtLoEn[0] = GetLatch("RH TRANS_EXT_LO_EN" + suffix);
                    m_LatchDhcsLoMultEn[0] = GetLatch("RH TRANS_LO_MULT_EN" + suffix);
                    m_LatchDhcsExtLoEn[1] = GetLatch("RH RCV_EXT_LO_EN" + suffix);
                    m_LatchDhcsLoMultEn[1] = GetLatch("RH RCV_LO_MULT_EN" + suffix);
                }

                // From HwRev 2 the RX IF enable pair is replaced by the 10 dB attenuator enable
                // pair. SetInitialState uses the same test to choose which pair to initialize.
                if (HwRev >= 2)
                {
                    m_LatchDhcsAtt10En[0] = GetLatch("RH TRANS_ATT_10_EN" + suffix);
                    m_LatchDhcsAtt10En[1] = GetLatch("RH RCV_ATT_10_EN" + suffix);
                }
                else
                {
                    m_LatchDhcsRxIfEn[0] = GetLatch("RH TRANS_RX_IF_EN" + suffix);
                    m_LatchDhcsRxIfEn[1] = GetLatch("RH RCV_RX_IF_EN" + suffix);
                }

                if(HwRev >= 1)
                {
                    m_LatchExtLoEn = GetLatch("RH EXT_LO_EN" + suffix);
                    m_LatchLoMultEn = GetLatch("RH LO_MULT_EN" + suffix);
                    m_LatchCalPllCe = GetLatch("RH CAL_PLL_CE" + suffix);
                }
            }
            
            m_LatchControlAll = GetLatch("RH CONTROL_ALL" + suffix);
            m_LatchSwGaasCal1 = GetLatch("RH SW_GAAS_CAL1" + suffix);
            m_LatchSwGaasCal2 = GetLatch("RH SW_GAAS_CAL2" + suffix);
            m_LatchCalMultEn = GetLatch("RH CAL_MULT_EN" + suffix);
            m_LatchCalLimEn = GetLatch("RH CAL_LIM_EN" + suffix);
            m_LatchCalPllRst = GetLatch("RH CAL_PLL_RST" + suffix);
            m_LatchSelectMode = GetLatch("RH SELECT_MODE" + suffix);
            m_LatchSelectTx = GetLatch("RH SELECT_TX" + suffix);
            m_LatchCalPllStatus = GetLatch("RH CAL_PLL_STATUS" + suffix);
            
            m_LatchRxDacNorm = GetLatch("RH RX_DAC_NORM" + suffix);
            // m_LatchTrigDac is declared outside this class and is bound here with the same suffix
            // as the others.
            m_LatchTrigDac = GetLatch("RH TRIG_DAC_NORM" + suffix);


            //MMW-related latches
            m_LatchMmwDacValA = GetLatch("RH MMW_DAC_VAL_A" + suffix);
            m_LatchMmwDacValB = GetLatch("RH MMW_DAC_VAL_B" + suffix);
            m_LatchMmwDacValC = GetLatch("RH MMW_DAC_VAL_C" + suffix);
            m_LatchMmwDacValD = GetLatch("RH MMW_DAC_VAL_D" + suffix);
            m_LatchMmwDacRangeA = GetLatch("RH MMW_DAC_RANGE_A" + suffix);
            m_LatchMmwDacRangeB = GetLatch("RH MMW_DAC_RANGE_B" + suffix);
            m_LatchMmwDacRangeC = GetLatch("RH MMW_DAC_RANGE_C" + suffix);
            m_LatchMmwDacRangeD = GetLatch("RH MMW_DAC_RANGE_D" + suffix);
            m_LatchMmwDacRangeAll = GetLatch("RH MMW_DAC_RANGE_ALL" + suffix);
            m_LatchMmwDacPowerCtrl = GetLatch("RH MMW_DAC_POWER_CTRL" + suffix);
            m_LatchMmwDacCtrl = GetLatch("RH MMW_DAC_CTRL" + suffix);
            m_LatchMmwDacCtrlClear = GetLatch("RH MMW_DAC_CTRL_CLEAR" + suffix);
            m_LatchMmwDacCtrlLoad = GetLatch("RH MMW_DAC_CTRL_LOAD" + suffix);

            //Synth
            for (int i = 0; i < m_LatchPllReg.Length; i++)
            {
                // The register index comes before the suffix, so register 4 on head 1 is "RH
                // PLL_REG_4_1".
                m_LatchPllReg[i] = GetLatch(string.Format("RH PLL_REG_{0}", i) + suffix);
            }

            //Diag sigs
            m_DiagNodes.Add("RH_ALOG_TEMP_TX" + suffix, 0);
            m_DiagNodes.Add("RH_ALOG_DET_TX" + suffix, 1);
            m_DiagNodes.Add("RH_ALOG_TEMP_RX" + suffix, 2);
            m_DiagNodes.Add("RH_ALOG_DET_RX" + suffix, 3);
            m_DiagNodes.Add("RH_ALOG_PILOT" + suffix, 4);
            m_DiagNodes.Add("RH_ALOG_DET_LO_1" + suffix, 5);
            m_DiagNodes.Add("RH_ALOG_DET_LO_2" + suffix, 6);
            m_DiagNodes.Add("RH_ALOG_TEMP_MMW" + suffix, 7);


            // Back Door Latches
            m_IOManager.CreateBackDoorLatch("RH BD_SYNTH_FREQ" + suffix,
                null,
                TestSynthFreq,
                0,
                LatchAddress.AccessType.WriteOnly);

            // These back doors express MMW attenuation in dB through cal data. Reads convert the
            // current DAC code to dB, and the cast to ulong drops any fraction; writes turn the
            // ulong dB value into a DAC code. The synth back door above is write-only and takes
            // MHz.
            m_IOManager.CreateBackDoorLatch("RH BD_TX_ATT7_1" + suffix,
                p => (ulong)GetRfAtten_7_1(true),
                (val, p) => SetRfAtten_7_1(true, val),
                0,
                LatchAddress.AccessType.ReadWrite);
            m_IOManager.CreateBackDoorLatch("RH BD_RX_ATT7_1" + suffix,
                p => (ulong)GetRfAtten_7_1(false),
                (val, p) => SetRfAtten_7_1(false, val),
                0,
                LatchAddress.AccessType.ReadWrite);
            // ATT7_2 targets DAC A for transmit and DAC B for receive, while ATT7_1 uses C and D.
            m_IOManager.CreateBackDoorLatch("RH BD_TX_ATT7_2" + suffix,
                p => (ulong)GetRfAtten_7_2(true),
                (val, p) => SetRfAtten_7_2(true, val),
                0,
                LatchAddress.AccessType.ReadWrite);
            m_IOManager.CreateBackDoorLatch("RH BD_RX_ATT7_2" + suffix,
                p => (ulong)GetRfAtten_7_2(false),
                (val, p) => SetRfAtten_7_2(false, val),
                0,
                LatchAddress.AccessType.ReadWrite);
            // BD latches ATT7_1_DAC_SETTING, ATT7_2_DAC_SETTING and 
            // PLL_FREQ_HZ are created by RFServicesRh
        }
        #endregion

        #region Essential Methods
        /// <summary>
        /// Creates the PLL driver before base.Build, with WritePllRegister as the callback through
        /// which it reaches the PLL_REG latches. SetInitialState and SetCalibrationFrequency
        /// dereference m_pllDrv, so they depend on this having run.
        /// </summary>
        public override void Build(List<string> errorList, HwSystemConfig config)
        {
            m_pllDrv = new ADF5355Driver(WritePllRegister, 40e6);
            base.Build(errorList, config);
        }

        public override void SetInitialState()
        {
            uint ctrl;
            // Reads CONTROL_ALL and writes the same value straight back, so the register gets an
            // explicit write of its current contents before the individual fields are set.
            m_LatchControlAll.Read(out ctrl);
            m_LatchControlAll.Write(ctrl);

            // Uses the same test as BindLatches: where the shared LO enables exist they are used,
            // otherwise the per-path pairs bound for HwRev 0.
            if (HwId == HwSystemConfig.HWID_RH_28GHZ || HwRev >= 1)
            {
                //These are common to all external LO operation
                m_LatchExtLoEn.Write(1);
                // Only the 28 GHz head at HwRev 1 or above writes 0 to LO_MULT_EN; the other heads
                // on this branch write 1.
                if(HwId == HwSystemConfig.HWID_RH_28GHZ && HwRev >= 1)
                {
                    //fe525 multiplies up external LO, we don't
                    m_LatchLoMultEn.Write(0);
                }
                else
                    m_LatchLoMultEn.Write(1);
            }
            else
            {
                m_LatchDhcsExtLoEn[TX_INDEX].Write(1);
                m_LatchDhcsExtLoEn[RX_INDEX].Write(1);
                m_LatchDhcsLoMultEn[TX_INDEX].Write(1);
                m_LatchDhcsLoMultEn[RX_INDEX].Write(1);
            }

            //Atten latches
            //atten thermometer codes, device defaults to max atten
            m_LatchDhcsLoAtten[TX_INDEX].Write(7);
            m_LatchDhcsLoAtten[RX_INDEX].Write(7);

            //Valon branch switches
            if(m_LatchDhcsRxMixEn[0] != null) InitLatchPair(m_LatchDhcsRxMixEn, 1);
            // The HwId/HwRev test matches BindLatches, so the chosen pair has bound entries.
            // InitLatchPair checks only the array for null, and a null entry would throw.
            if (HwId == HwSystemConfig.HWID_RH_28GHZ || HwRev >= 2) InitLatchPair(m_LatchDhcsAtt10En, 1);
            else InitLatchPair(m_LatchDhcsRxIfEn, 1);
            InitLatchPair(m_LatchDhcsRxLoEn, 1);
            InitLatchPair(m_LatchDhcsRxPwrEn, 1);
            InitLatchPair(m_LatchDhcsTxIfEn, 1);
            InitLatchPair(m_LatchDhcsTxLoEn, 1);
            InitLatchPair(m_LatchDhcsTxPwrEn, 1);

            //Diable T/R sw
            m_LatchDhcsTrCtrl[RX_INDEX].Write(0x7); //fast lathes updated by shadow latch
            // TX T/R control starts at 0 and RX at 0x7. These are the values SetExtraTxAtten and
            // SetExtraRxAtten write when extra attenuation is off.
            m_LatchDhcsTrCtrl[TX_INDEX].Write(0x00);

            //RF attenuators
            InitLatchPair(m_LatchDhcsAttenRx1, 0, 7, false);
            // InitLatchPair writes one value, chosen by isTx, to both entries. So AttenRx1 gets 7
            // (the rx argument) and AttenTx1 and AttenTx2 get 7 (the tx argument).
            InitLatchPair(m_LatchDhcsAttenTx2, 7, 0, true);
            InitLatchPair(m_LatchDhcsAttenTx1, 7, 0, true);

            // By the same rule, SwTx1 and SwTx2 get 2 in both entries, SwGaasRx1 gets 1 and SwRx1
            // gets 2.
            InitLatchPair(m_LatchDhcsSwTx1, 2, 1, true);
            InitLatchPair(m_LatchDhcsSwTx2, 2, 1, true);
            InitLatchPair(m_LatchDhcsSwGaasRx1, 0, 1, false);
            InitLatchPair(m_LatchDhcsSwRx1, 0, 2, false);

            //MMW atten
            m_LatchMmwDacPowerCtrl.Write(0xF);
            m_LatchMmwDacPowerCtrl.Write(0xF);
            m_LatchMmwDacCtrlClear.Write(0xF);
            m_LatchMmwDacRangeAll.Write(3);
            // The DAC codes are pre-shifted the way GetMmwDac shifts them: 13824 << 2 = 55296 for
            // A and D, and 16383 << 2 = 65532 for B and C. 16383 is GetMmwDacMax, and 13824 is
            // GetMmwDacMin on non-28 GHz heads.
            m_LatchMmwDacValA.Write(13824 << 2);
            m_LatchMmwDacValB.Write(16383 << 2);
            m_LatchMmwDacValC.Write(16383 << 2);
            m_LatchMmwDacValD.Write(13824 << 2);

            // Sets the calibration switches to their disabled state; the PLL driver is then
            // initialized and parked at 0 Hz.
            EnableCalibrationSource(false, false);

            m_pllDrv.Initialize();
            m_pllDrv.SetFrequency(0);

            // Initialize trigger delay to match FE515,  since we are sharing the same ERL driver
            m_LatchSigDelay_0.Write(10); // ERL
            m_LatchSigDelay_1.Write(12); // Not used
            m_LatchSigDelay_2.Write(16); // Tx trigger

        }

        /// <summary>
        /// Picks txValue when isTx is true and rxValue otherwise, then writes that single value
        /// with Write to both entries. For example, (pair, 7, 0, true) writes 7 twice. A null array
        /// is ignored.
        /// </summary>
        private void InitLatchPair(Latch[] latchPair, int txValue, int rxValue, bool isTx)
        {
            if(latchPair == null)
            {
                return;
            }

            int val = isTx ? txValue : rxValue;
            txValue = rxValue = val;
            latchPair[TX_INDEX].Write(txValue);
            latchPair[RX_INDEX].Write(rxValue);
        }

        //Initialize to same txrx value
        private void InitLatchPair(Latch[] latchPair, int txrxValue)
        {
            InitLatchPair(latchPair, txrxValue, txrxValue, false);
        }

        /// <summary>
        /// Applies the path through SetPath with no callback before base.LateInit. If
        /// QueryTriggerDac then returns exactly 0, the ASK trigger DAC is replaced with 14578; the
        /// value is written back in either case as a UInt32.
        /// </summary>
        public override void LateInit(List<string> errorList)
        {
            SetPath(LogicalId, null, true);
            base.LateInit(errorList);

            //If TDAC wasn't loaded from Cal Cal Data, set it to some default value
            double dac = QueryTriggerDac(RhTrigDacType.TrigDacAsk);
            if (dac == 0) dac = 14578; //~second dac setting in Table 12 in 4.8.3 Logic Analyzer Trigger Delay Checks
            SetTriggerDac(RhTrigDacType.TrigDacAsk, (UInt32)dac);
            
        }
        #endregion

        #region ConfigureTx

        /// <summary>
        /// Derives the mode from SELECT_TX alone. TrigSig and TrigConn also leave SELECT_TX at 0,
        /// so after SetTxMode(TrigSig) this returns Rx.
        /// </summary>
        public override RhTxMode GetTxMode()
        {
            if (m_LatchSelectTx.Value == 0)
                return RhTxMode.Rx;
            else
                return RhTxMode.Tx;
        }

        /// <summary>
        /// TxRx throws before any write. Otherwise SELECT_MODE and SELECT_TX are queued inside a
        /// SetPath callback, with forceMove passed through: trigger modes give 1/0, Tx gives 0/1
        /// and Rx gives 0/0. A mode not listed in the switch changes neither latch.
        /// </summary>
        public override void SetTxModeForced(RhTxMode mode, bool forceMove, bool isUsingBlankingTrigger)
        {
            if(mode == RhTxMode.TxRx)
                throw new NotImplementedException();

            SetPath(LogicalId, delegate()
            {
                switch (mode)
                {
                    case RhTxMode.TrigSig:
                    case RhTxMode.TrigConn:
                        m_LatchSelectMode.LazyWrite(1);
                        m_LatchSelectTx.LazyWrite(0);
                        SetLed(true, 1, 0, 0);
                        break;
                    case RhTxMode.Tx:
                        m_LatchSelectMode.LazyWrite(0);
                        m_LatchSelectTx.LazyWrite(1);
                        SetLed(true, 0, 0, 1);
                        break;
                    case RhTxMode.Rx:
                        m_LatchSelectMode.LazyWrite(0);
                        m_LatchSelectTx.LazyWrite(0);
                        SetLed(true, 0, 1, 0);
                        break;
                }
            }, forceMove);
        }

        public override void SetTxMode(RhTxMode mode, bool isUsingBlankingTrigger)
        {
            SetTxModeForced(mode, false, isUsingBlankingTrigger);
        }

        /// <summary>
        /// Accepts only FullRbw and writes nothing; any other value throws. The other
        /// single-argument Configure methods below follow the same pattern, each with its one
        /// accepted value.
        /// </summary>
        public override void ConfigureTxPath(RhPathConfig path)
        {
            switch (path)
            {
                case RhPathConfig.FullRbw:
                    break;
                default:
                    throw new Exception("Unsupported TX path configuration");
            }
        }
        public override void ConfigureRxPath(RhPathConfig path)
        {
            switch (path)
            {
                case RhPathConfig.FullRbw:
                    break;
                default:
                    throw new Exception("Unsupported RX path configuration");
            }
        }
        public override void ConfigureTxPort(RhTxPortConfig config)
        {
            switch (config)
            {
                case RhTxPortConfig.TxRx:
                    break;
                default:
                    throw new Exception("Unsupported TX port configuration");
            }
        }

        public override void ConfigureIfTarget(RhIfTarget config)
        {
            switch (config)
            {
                case RhIfTarget.LowBand:
                    break;
                default:
                    throw new Exception("Unsupported IF target configuration");
            }
        }

        public override void ConfigureIfPort(RhIfPortConfig config)
        {
            switch (config)
            {
                //Single-path configurables
                case RhIfPortConfig.High:
                    break;
                default:
                    throw new Exception("Unsupported IF port configuration");
            }
        }

        /// <summary>
        /// Throws for every input; ConfigureLoPort below does the same.
        /// </summary>
        public override void ConfigureIfPort(RhIfPortConfig txConfig, RhIfPortConfig rxConfig)
        {
            throw new Exception("Unsupported IF port configuration");
        }

        public override void ConfigureLoPort(RhLoPortConfig txConfig, RhLoPortConfig rxConfig)
        {
            throw new Exception("Unsupported LO port configuration");
        }
        #endregion

        #region ConfigureAtten
        /// <summary>
        /// Decodes each 3-bit attenuator field as (~value &amp; 7) &lt;&lt; 1, the inverse of
        /// SetLoAtten. A byte of 248 written for 14 dB has low bits 000, so it reads back as 7
        /// &lt;&lt; 1 = 14 dB.
        /// </summary>
        public override RhHwSettings GetAtten()
        {
            //Interpreting the thermometer codes is annoyingly complicated

            //LO atten is a thermometer code
            byte txLoAtten = (byte)((~m_LatchDhcsLoAtten[TX_INDEX].Value & 0x7) << 1);

            //IF atten
            byte txIfAtten1 = (byte)((~m_LatchDhcsAttenTx1[TX_INDEX].Value & 0x7) << 1);
            byte txIfAtten2 = (byte)((~m_LatchDhcsAttenTx2[TX_INDEX].Value & 0x7) << 1);

            //MMW attens
            ushort txMmwDac = (ushort)(m_LatchMmwDacValC.Value >> 2);

            //FE515 added filter select
            bool txFilter = GetTxFilter();

            //Extra atten
            if (HwId == HwSystemConfig.HWID_RH_28GHZ || HwRev >= 2)
            {
                ulong txTrCtrl = m_LatchDhcsTrCtrl[TX_INDEX].Value;
            }
            //Rx
            //LO atten is a thermometer code
            byte rxLoAtten = (byte)((~m_LatchDhcsLoAtten[RX_INDEX].Value & 0x7) << 1);

            byte rxIfAtten = (byte)((~m_LatchDhcsAttenRx1[RX_INDEX].Value & 0x7) << 1);
            ushort rxMmwDac = (ushort)(m_LatchMmwDacValB.Value >> 2);
            byte RxDriveAtten = GetRxDriveAtten();

            //Extra atten
            if (HwId == HwSystemConfig.HWID_RH_28GHZ || HwRev >= 1)
            {
                ulong rxTrCtrl = m_LatchDhcsTrCtrl[RX_INDEX].Value;
            }

            RhHwSettingsSingle ret = new RhHwSettingsSingle();
            ret.TX_ATT6_3_dB.val = txLoAtten;
            ret.ATT6_1_dB.val = txIfAtten1;
            ret.ATT6_2_dB.val = txIfAtten2;
            ret.ATT7_1_DAC.val = txMmwDac;

            ret.TX_24G_28G_SEL.val = txFilter;

            ret.RX_ATT6_3_dB.val = rxLoAtten;
            ret.ATT6_4_dB.val = rxIfAtten;
            ret.ATT7_2_DAC.val = rxMmwDac;
            ret.ATT7_3_dB.val = RxDriveAtten;

            // Both MMW DACs report the same limits from GetMmwDacMin and GetMmwDacMax.
            ret.ATT7_1_DAC_Min.val = GetMmwDacMin();
            ret.ATT7_1_DAC_Max.val = GetMmwDacMax();
            ret.ATT7_2_DAC_Min.val = GetMmwDacMin();
            ret.ATT7_2_DAC_Max.val = GetMmwDacMax();

            return ret;
        }

        /// <summary>
        /// 14 dB is the largest value the halved 3-bit code can hold: 7 steps of 2 dB.
        /// </summary>
        public override double GetLoAttenMax()
        {
            return 14;
        }

        /// <summary>
        /// Only RhHwSettingsSingle is accepted; anything else throws NotImplementedException.
        /// Inside one SetPath callback each field is applied only when its isSet is true, so unset
        /// fields keep their hardware state. The two TX IF attenuators are applied only when both
        /// are set. LowPowerMode drives extra TX attenuation and HighPowerMode drives extra RX
        /// attenuation.
        /// </summary>
        public override void SetAtten(RhHwSettings hwSettings)
        {
            if (!(hwSettings is RhHwSettingsSingle))
                throw new NotImplementedException();

            RhHwSettingsSingle config = (RhHwSettingsSingle)hwSettings;

            SetPath(LogicalId, delegate()
            {
                if (config.TX_ATT6_3_dB.isSet)
                    SetLoAtten(config.TX_ATT6_3_dB.val, true, false);

                if (config.ATT6_1_dB.isSet && config.ATT6_2_dB.isSet)
                    SetTxIfAtten(config.ATT6_1_dB.val, config.ATT6_2_dB.val);
                
                if (config.ATT7_1_DAC.isSet)
                    SetMmwTxDac(config.ATT7_1_DAC.val);

                if (config.LowPowerMode.isSet)
                    SetExtraTxAtten(config.LowPowerMode.val);

                if (config.TX_24G_28G_SEL.isSet)
                    SetTxFilter(config.TX_24G_28G_SEL.val);

                if (config.RX_ATT6_3_dB.isSet)
                    SetLoAtten(config.RX_ATT6_3_dB.val, false, true);

                if (config.ATT6_4_dB.isSet)
                    SetRxIfAtten(config.ATT6_4_dB.val);

                if (config.ATT7_2_DAC.isSet)
                    SetMmwRxDac(config.ATT7_2_DAC.val);

                if (config.ATT7_3_dB.isSet)
                    SetRxDriveAtten(config.ATT7_3_dB.val);

                if (config.HighPowerMode.isSet)
                    SetExtraRxAtten(config.HighPowerMode.val);

            }, false);

        }

        void SetTxFilter(bool filter)
        {
            if(m_LatchDhcsTxFilterSel != null)
            {
                int val = (filter ? 1 : 0);
                m_LatchDhcsTxFilterSel.Write(val);
            }
        }

        /// <summary>
        /// Returns true only when the latch value is exactly 1, and false when the latch is absent.
        /// </summary>
        bool GetTxFilter()
        {
            ulong ret = 0;
            if(m_LatchDhcsTxFilterSel != null)
            {
                ret = m_LatchDhcsTxFilterSel.Value;
            }

            return ret == 1;
        }

        /// <summary>
        /// Halves the dB value and complements it into a byte: 6 dB gives 6 &gt;&gt; 1 = 3, and ~3
        /// = 252, whose low bits are 100. Odd values round down, so 5 dB is encoded like 4 dB. Both
        /// writes are lazy so that TX and RX can go out together.
        /// </summary>
        void SetLoAtten(byte atten, bool setTxLo, bool setRxLo)
        {
            //Attenuator positions are encoded as a truncated thermometer code of length 7
            //Left is all one's so there is no attenuation, as more ones are cycled from 
            //left to right it produces more attenuation.
            atten = (byte)~(atten >> 1);

            //Lazy write to potentially bulk-write two attenuators
            if (setTxLo)
                m_LatchDhcsLoAtten[TX_INDEX].LazyWrite(atten);
            if (setRxLo)
                m_LatchDhcsLoAtten[RX_INDEX].LazyWrite(atten);
        }

        /// <summary>
        /// Uses the same encoding as SetLoAtten for each TX IF attenuator. setFastLatch writes each
        /// result to both entries, so the TRANS and RCV copies of ATTEN_TX1 and ATTEN_TX2 stay
        /// equal.
        /// </summary>
        void SetTxIfAtten(byte atten1, byte atten2)
        {
            //Attenuator positions are encoded as a truncated thermometer code of length 7
            //Left is all one's so there is no attenuation, as more ones are cycled from 
            //left to right it produces more attenuation.
            atten1 = (byte)~(atten1 >> 1);
            atten2 = (byte)~(atten2 >> 1);

            setFastLatch(m_LatchDhcsAttenTx1, atten1, TX_INDEX);
            setFastLatch(m_LatchDhcsAttenTx2, atten2, TX_INDEX);
        }

        /// <summary>
        /// Writes the same clamped and shifted code to DACs C and D.
        /// </summary>
        void SetMmwTxDac(ushort mmwDac)
        {
            //Lazy wrte both so they can update simultaneously
            m_LatchMmwDacValC.LazyWrite(GetMmwDac(mmwDac));
            m_LatchMmwDacValD.LazyWrite(GetMmwDac(mmwDac));
        }

        /// <summary>
        /// Clamps to the range GetMmwDacMin to GetMmwDacMax, then shifts left by two. On a non-28
        /// GHz head, 20000 clamps to 16383 and becomes 65532, and 1000 clamps to 13824 and becomes
        /// 55296. The upper bound keeps the shift within a ushort.
        /// </summary>
        ushort GetMmwDac(ushort val)
        {
            val = Math.Max((ushort)Math.Min(val, GetMmwDacMax()), GetMmwDacMin());

            //latch takes a 16-bit number, with 12-bit val in upper region
            return (ushort)(val << 2);
        }

        /// <summary>
        /// The lower limit depends only on HwId: 8250 for the 28 GHz head and 13824 otherwise.
        /// </summary>
        ushort GetMmwDacMin()
        {
            if (HwId == HwSystemConfig.HWID_RH_28GHZ)
                return (ushort)(8250);
            else
                return (ushort)(13824); 
        }

        ushort GetMmwDacMax()
        {
            return (ushort)(16383);
        }

        /// <summary>
        /// Uses the same halve-and-complement encoding and writes the result to both entries of the
        /// ATTEN_RX1 pair.
        /// </summary>
        void SetRxIfAtten(byte atten)
        {
            //Attenuator positions are encoded as a truncated thermometer code of length 7
            //Left is all one's so there is no attenuation, as more ones are cycled from 
            //left to right it produces more attenuation.
            atten = (byte)~(atten >> 1);

            //Write to both latches
            setFastLatch(m_LatchDhcsAttenRx1, atten, RX_INDEX);
        }

        /// <summary>
        /// Any nonzero state writes 1 and zero writes 0; the call is ignored when the latch is
        /// absent.
        /// </summary>
        void SetRxDriveAtten(byte state)
        {
            if(m_LatchDhcsRxDriveOutAtten != null)
                m_LatchDhcsRxDriveOutAtten.LazyWrite((state > 0) ? 1 : 0);
        }

        byte GetRxDriveAtten()
        {
            byte val = 0;
            if(m_LatchDhcsRxDriveOutAtten != null)
                val = (byte)m_LatchDhcsRxDriveOutAtten.Value;
            return val;
        }

        /// <summary>
        /// Writes the same clamped and shifted code to DACs A and B.
        /// </summary>
        void SetMmwRxDac(ushort mmwDac)
        {
            //Lazy wrte both so they can update simultaneously
            m_LatchMmwDacValA.LazyWrite(GetMmwDac(mmwDac));
            m_LatchMmwDacValB.LazyWrite(GetMmwDac(mmwDac));
        }

        /// <summary>
        /// Returns early for HWID_RH below HwRev 2. Otherwise, extra attenuation writes T/R control
        /// 0x2 and 10 dB enable 0, and no extra attenuation writes 0x0 and 1. The enable goes to
        /// both entries of the pair.
        /// </summary>
        void SetExtraTxAtten(bool extraAtten)
        {
            //fe515/8 rev 2 controls T-R att with signals to control board
            //fe515 rev 1 controls it with RH2
            //fe560 always uses control board
            if (HwId == HwSystemConfig.HWID_RH && HwRev < 2)
                return;

            uint TR_CTRL = extraAtten ? 0x2U : 0x0; //If better isolation is desired, select the 20dB att on RH (enables t/r switch)
            int att10En = extraAtten ? 0 : 1; //1= connects 10dB atten on RH control board, which improves noise floor but uses up 10dB of our TX budget on short line lengths
            m_LatchDhcsTrCtrl[TX_INDEX].LazyWrite(TR_CTRL);
            setFastLatch(m_LatchDhcsAtt10En, att10En, TX_INDEX);
        }

        /// <summary>
        /// Writes 0x5 for extra attenuation and 0x7 without it, to the RCV T/R control only.
        /// </summary>
        void SetExtraRxAtten(bool extraAtten)
        {
            uint TR_CTRL = extraAtten ? 0x5U : 0x7; // If smallest filters are desired, select 15dB atten on control board (filters are only 10dB in RH)
            m_LatchDhcsTrCtrl[RX_INDEX].LazyWrite(TR_CTRL);
        }

        /// <summary>
        /// Sets Lock on the LO, TX IF and RX IF attenuator pairs and on DACs C and B, which are the
        /// two DACs GetAtten reports.
        /// </summary>
        public override void LockAttenuators(bool isLocked)
        {
            m_LatchDhcsLoAtten[TX_INDEX].Lock = isLocked;
            m_LatchDhcsLoAtten[RX_INDEX].Lock = isLocked;
            
            m_LatchDhcsAttenTx1[TX_INDEX].Lock = isLocked;
            m_LatchDhcsAttenTx2[TX_INDEX].Lock = isLocked;

            m_LatchDhcsAttenTx1[RX_INDEX].Lock = isLocked;
            m_LatchDhcsAttenTx2[RX_INDEX].Lock = isLocked;

            m_LatchDhcsAttenRx1[TX_INDEX].Lock = isLocked;
            m_LatchDhcsAttenRx1[RX_INDEX].Lock = isLocked;

            m_LatchMmwDacValC.Lock = isLocked;
            m_LatchMmwDacValB.Lock = isLocked;
        }

        /// <summary>
        /// Reads the flag from DAC B alone, relying on LockAttenuators setting all of these flags
        /// together.
        /// </summary>
        public override bool AttenuatorsLocked()
        {
            //All four control latches are locked/unlocked as a group (except highband head)
            return m_LatchMmwDacValB.Lock;
        }
        #endregion
        
        #region Calibration source
        /// <summary>
        /// 0 Hz turns the source off. Any other value outside 6.8 to 27.2 GHz throws before
        /// anything is queued. The PLL gets half the request, and the doubler flag is set from 13.6
        /// GHz up: 20 GHz sets the PLL to 10 GHz with CAL_MULT_EN 1, and 10 GHz sets it to 5 GHz
        /// with CAL_MULT_EN 0.
        /// </summary>
        public override void SetCalibrationFrequency(double freqHz)
        {
            if(freqHz != 0)
            {
                if (freqHz < 6.8e9 || freqHz > 27.2e9)
                    throw new Exception(String.Format("Invalid PLL frequency: {0:f2}", freqHz));
            }

            SetPath(LogicalId, delegate()
            {
                bool useDoubler = (freqHz >= 13.6e9);
                EnableCalibrationSource(freqHz != 0, useDoubler);
                m_pllDrv.SetFrequency(freqHz/2);
            }, false);

        }

        /// <summary>
        /// Writes CAL_PLL_CE 1 where that latch exists. When enabling, it sets SW_GAAS_CAL1 1,
        /// SW_GAAS_CAL2 0, CAL_PLL_RST 0, CAL_LIM_EN 1, CAL_MULT_EN from useDoubler, and RCV
        /// SW_GAAS_RX1 0; disabling writes the opposite values with CAL_MULT_EN 0. Every write is
        /// lazy.
        /// </summary>
        void EnableCalibrationSource(bool isEnabled, bool useDoubler)
        {
            //Enable synth control by chip
            if (HwId == HwSystemConfig.HWID_RH_28GHZ || HwRev >= 1)
            {
                m_LatchCalPllCe.LazyWrite(1);
            }

            if(isEnabled)
            {
                m_LatchSwGaasCal1.LazyWrite(1);
                m_LatchSwGaasCal2.LazyWrite(0);
                m_LatchCalPllRst.LazyWrite(0);
                m_LatchCalLimEn.LazyWrite(1);
                m_LatchCalMultEn.LazyWrite(useDoubler ? 1 : 0);
                m_LatchDhcsSwGaasRx1[1].LazyWrite(0);
            }
            else
            {
                m_LatchSwGaasCal1.LazyWrite(0);
                m_LatchSwGaasCal2.LazyWrite(1);
                m_LatchCalPllRst.LazyWrite(1);
                m_LatchCalLimEn.LazyWrite(0);
                m_LatchCalMultEn.LazyWrite(0);
                m_LatchDhcsSwGaasRx1[1].LazyWrite(1);
            }
        }

        /// <summary>
        /// The back-door value is in MHz, so 15000 becomes 15e9 Hz and then goes through the same
        /// range check as any other request.
        /// </summary>
        void TestSynthFreq(ulong freqMHz, int param)
        {
            double freqHz = freqMHz * 1e6;
            SetCalibrationFrequency(freqHz);
        }
        
        /// <summary>
        /// Polls CAL_PLL_STATUS in a tight loop without sleeping. The do-while checks at least
        /// once, even for a timeout of 0, traces the elapsed time on lock, and throws once more
        /// than timeout_ms have passed without lock.
        /// </summary>
        void WaitForSynthLock(Int32 timeout_ms)
        {
            Stopwatch sw = Stopwatch.StartNew();

            do
            {
                if (m_LatchCalPllStatus.Value > 0)
                {
                    PhysicsTrace.Trace(TraceEventType.Stop, String.Format("CW Cal synth locked after {0} milliseconds.", sw.Elapsed.TotalMilliseconds));
                    sw.Stop();
                    return;
                }
            } while (sw.Elapsed.TotalMilliseconds <= timeout_ms);

            throw new Exception(String.Format("CW Calibrator Synth didn't lock after {0} ms", timeout_ms));
        }

        /// <summary>
        /// The PLL driver calls this to write a register. Shifting left by four turns 0x123 into
        /// 0x1230 and drops any bits above bit 27 of val; the driver's isLazyWrite flag picks
        /// LazyWrite or Write.
        /// </summary>
        void WritePllRegister(uint reg, uint val, bool isLazyWrite)
        {
            //Chip doesn't provide low order 4 bits so append a 0
            val <<= 4;

            if (isLazyWrite)
                m_LatchPllReg[reg].LazyWrite(val);
            else
                m_LatchPllReg[reg].Write(val);
        }
        #endregion

        #region private utility methods
        //write to a "fast" latch pair of same latch value
        void setFastLatch(Latch[] latch, int val, int index )
        {
            // A null array returns quietly, but a null entry would throw NullReferenceException.
            // Entry 0 and entry 1 both receive val, which keeps the TRANS and RCV copies equal.
            if (latch == null)
                return;

            latch[0].LazyWrite(val);
            latch[1].LazyWrite(val);
        }
        #endregion
        #region e7760x specific methods

        /// <summary>
        /// These are the signatures of the cal-data conversions: dB to an integer DAC setting, and
        /// a DAC setting back to dB.
        /// </summary>
        delegate int attenToSettingDelegate(double attenSettingdB);
        delegate double settingToAttenDelegate(int dacSetting);

        //7-1 is up converter going from dB to integer dac value
        void SetRfAtten_7_1(bool isTxDac, double attenDb)
        {
            // Converts through the up-converter cal table and writes DAC C for transmit, or D
            // otherwise.
            RhRfResponseCalDataSingle calData = GetCalData();
            SetRfAtten(isTxDac, attenDb, m_LatchMmwDacValC, m_LatchMmwDacValD, calData.QueryUCDacSetting_Att7_1);
        }

        //7-1 is up converter going from integer dac value to dB
        double GetRfAtten_7_1(bool isTxDac)
        {
            RhRfResponseCalDataSingle calData = GetCalData();
            return GetRfAtten(isTxDac, m_LatchMmwDacValC, m_LatchMmwDacValD, calData.QueryUCDacAtten_Att7_1);
        }

        //7-2 is down converter going from dB to integer dac value
        void SetRfAtten_7_2(bool isTxDac, double attenDb)
        {
            RhRfResponseCalDataSingle calData = GetCalData();
            // Converts through the down-converter cal table and writes DAC A for transmit, or B
            // otherwise.
            SetRfAtten(isTxDac, attenDb, m_LatchMmwDacValA, m_LatchMmwDacValB, calData.QueryDCDacSetting_Att7_2);
        }

        //7-2 is down converter going from integer dac value to dB
        double GetRfAtten_7_2(bool isTxDac)
        {
            RhRfResponseCalDataSingle calData = GetCalData();
            return GetRfAtten(isTxDac, m_LatchMmwDacValA, m_LatchMmwDacValB, calData.QueryDCDacAtten_Att7_2);
        }

        /// <summary>
        /// Throws when the head config's cal data is null or is not RhRfResponseCalDataSingle, so
        /// each back-door access fails with this message.
        /// </summary>
        RhRfResponseCalDataSingle GetCalData()
        {
            RhRfResponseCalDataSingle calData = m_headConfig.calData as RhRfResponseCalDataSingle;
            if (calData == null)
            {
                throw new Exception("Head calibration data not available");
            }
            return calData;
        }

        /// <summary>
        /// Converts dB with the cal delegate, casts the int to ushort, and passes it through
        /// GetMmwDac, which clamps it to the DAC limits. In an unchecked context a setting of -1
        /// wraps to 65535 and is clamped to 16383.
        /// </summary>
        void SetRfAtten(bool isTxDac, double attenDb, Latch txLatch, Latch rxLatch, attenToSettingDelegate attenToSetting)
        {
            Latch latch = isTxDac ? txLatch : rxLatch;
            ushort mmwDac = (ushort)attenToSetting(attenDb);
            latch.LazyWrite(GetMmwDac(mmwDac));
        }

        /// <summary>
        /// Shifts the latch value right by two to recover the DAC code (65532 gives 16383), then
        /// lets the cal delegate convert it to dB.
        /// </summary>
        double GetRfAtten(bool isTxDac, Latch txLatch, Latch rxLatch, settingToAttenDelegate settingToAtten)
        {
            Latch latch = isTxDac ? txLatch : rxLatch;
            ushort mmwDac = (ushort)(latch.Value >> 2);
            return settingToAtten(mmwDac);
        }
        #endregion

        #region Sequencing Methods
        public override void ProgramTxSequence(RhUcCompensatorResult[] Steps, RhTrigInput TrigIn, RhTrigType TrigType)
        {
            throw new NotImplementedException();
        }

        public override void ProgramRxSequence(RhDcCompensatorResult[] Steps, RhTrigInput TrigIn, RhTrigType TrigType)
        {
            throw new NotImplementedException();
        }

        public override void StartTxSequence()
        {
            throw new NotImplementedException();
        }

        public override void StartRxSequence()
        {
            throw new NotImplementedException();
        }

        public override void AbortTxSequence()
        {
            throw new NotImplementedException();
        }

        public override void AbortRxSequence()
        {
            throw new NotImplementedException();
        }

        public override void AdvanceTxSequence()
        {
            throw new NotImplementedException();
        }

        public override void AdvanceRxSequence()
        {
            throw new NotImplementedException();
        }

        public override int GetCurrentRxSequenceStep()
        {
            throw new NotImplementedException();
        }

        public override int GetCurrentTxSequenceStep()
        {
            throw new NotImplementedException();
        }

        public override bool TxSequenceRunning()
        {
            throw new NotImplementedException();
        }

        public override bool RxSequenceRunning()
        {
            throw new NotImplementedException();
        }


        #endregion
    }
}
