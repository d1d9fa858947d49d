/*
 * Drives one M1740A head by writing named latches to set RF, IF and LO switch paths, attenuators,
 * DACs, trigger routing and LEDs, and to bring up the ADMV1013 and ADMV1014 converters and the
 * ADF5355 calibration PLL. BindLatches fills every latch field and registers back-door test
 * latches, and the other methods depend on those fields. SetInitialState configures SP4T remapping
 * and the TX port indices, writes default paths and powers up the converters. Path changes run
 * inside SetPath callbacks, and groups of latches sit between DeferStart and DeferEnd so they are
 * applied together. Most switches exist as an X and a Y copy: GetFastIndex and setFastLatch pick
 * which copy gets which value from an FsState and the indices set by ConfigureTxPort, while
 * m_currentTxBlock and m_currentRxBlock record which IO block (A or B) each side uses and drive
 * the LEDs.
 */
using LatchAddress = Keysight.ObtPhysics.NG.Core.IO.LatchAddress;
using System.Collections.Generic;
using System.Threading;
using System.Diagnostics;
using System;

using Agilent.Physics.Logging;
using Keysight.ObtPhysics.NG.Core.CalFiles;
using Keysight.ObtPhysics.NG.Core.Chip;
using Keysight.ObtPhysics.NG.Core.IO;
using Keysight.ObtPhysics.NG.Core.Util;

namespace Keysight.ObtPhysics.NG.E7760x
{
	/// <summary>
	/// Interface to a M1740A receiver head
	/// </summary>
	public class RhController_M1740A_1 : RhController_M1740A_Base
	{
		// Current TX/RX mode
		private RhTxMode m_rhTxMode;

		// Local RX index (used to switch input path for external frequency devices)
		private int m_rxIndex = 1;

        // Head latches
        private Latch m_LatchPwr4VEn;
		/// <summary>
		/// SetInitialState and SetRfPower read CONTROL_ALL and write it back with its current
		/// value. It is part of the deferred groups opened by SetInitialState and SetAtten, so its
		/// bits change in the same update as the path switches.
		/// </summary>
		private Latch m_LatchCtrlAll;
		/// <summary>
		/// configureSp4tSwitches writes the remap mask here only when the FPGA version byte is 7 or
		/// more. On older FPGAs the mask stays in software and mapSwitch applies it.
		/// </summary>
		private Latch m_LatchSp4tConfig;
		/// <summary>
		/// These three loop-back switches are set to their non-loop positions in SetInitialState
		/// and are changed together by SetLoopbackModeForced.
		/// </summary>
		private Latch m_LatchTxRxLoopLoDetCtrl;
		private Latch m_LatchTxRxLoop2Ctrl;
        private Latch m_LatchTxRxLoopCtrl;
        /// <summary>
        /// TRIG_MODE, SELECT_TX and TRIG_POLARITY are written lazily by the SetPath callback in
        /// SetTxModeForced, using a TRIG_MODE_* value, TRIG_SEL_X or TRIG_SEL_Y, and a polarity
        /// constant.
        /// </summary>
        private Latch m_LatchTrigMode;
        private Latch m_LatchTrigSel;
        /// <summary>
        /// Clock-enable latch of the calibration PLL. EnableCalibrationSource writes 1 or 0 to it.
        /// </summary>
        private Latch m_LatchCalPllCe;
		/// <summary>
		/// One latch per colour for each of the two front LEDs. SetInitialState writes 1 to all
		/// six.
		/// </summary>
		private Latch m_LatchLedDs13B;
		private Latch m_LatchLedDs13G;
		private Latch m_LatchLedDs13R;
		private Latch m_LatchLedDs14B;
		private Latch m_LatchLedDs14G;
		private Latch m_LatchLedDs14R;
		/// <summary>
		/// Serial trigger direction, output mode and output value. SetInitialState sets input
		/// direction, software output mode and value 0.
		/// </summary>
		private Latch m_LatchSTrigDir;
		private Latch m_LatchSTrigOutMode;
		private Latch m_LatchSTrigOutVal;
        private Latch m_LatchTrigPolarity;
        /// <summary>
        /// IsStableTrigStatus writes an FSK switch mask here, waits, then reads the word back and
        /// tests the mask bits and one result bit.
        /// </summary>
        private Latch m_LatchStatusAll;
        /// <summary>
        /// Bound to VCO_MUXOUT. WaitForSynthLock treats any non-zero value as PLL lock.
        /// </summary>
        private Latch m_LatchCalPllStatus;

		/// <summary>
		/// TX0, TX1 and RX0 are whole-register latches per fast copy (X at index 0, Y at index 1).
		/// They are zeroed in SetInitialState and deferred as a unit around path changes.
		/// </summary>
		private Latch[] m_LatchTx0All;
		private Latch[] m_LatchTxModRst;
		/// <summary>
		/// Two-dimensional tables are indexed [fast index, IO block]. For example, [FAST_Y_INDEX,
		/// IO_A_INDEX] holds the Y copy of the block-A switch.
		/// </summary>
		private Latch[,] m_LatchTxPaIsoCtrl;
		/// <summary>
		/// Single arrays hold the X and Y copies of one switch, at FAST_X_INDEX and FAST_Y_INDEX.
		/// </summary>
		private Latch[] m_LatchIfTxSw4;
		private Latch[] m_LatchIfTxSw2;
		private Latch[] m_LatchTxRouteToACtrl;
		/// <summary>
		/// Feedback switch tables are jagged. The first index is FB_TX_INDEX or FB_RX_INDEX and the
		/// second is the X/Y fast copy.
		/// </summary>
		private Latch[][] m_LatchFbOutBotSp4tCtrl;
		private Latch[][] m_LatchFbOutSpdtF1F2Ctrl;
		private Latch[][] m_LatchFbInBotSp4tCtrl;
		private Latch[][] m_LatchFbInTopSpdtSelCtrl;
		private Latch[][] m_LatchFbOutTopSpdtSelCtrl;
		private Latch[][] m_LatchFbInSpdtF1F2Ctrl;
		/// <summary>
		/// AT1 latches exist per fast copy and per IO block. AT2 and IF ATT1 latches exist per fast
		/// copy only.
		/// </summary>
		private Latch[,] m_LatchTxAt1;
		private Latch[] m_LatchTxAt2;
		private Latch[] m_LatchIfTxAtt1;

		private Latch[] m_LatchTx1All;
		/// <summary>
		/// TX PA switches, also indexed [fast index, IO block]. SetRfIoBlock uses the entry for the
		/// primary fast index of the requested state.
		/// </summary>
		private Latch[,] m_LatchTxSpdtToPaCtrl;
		private Latch[,] m_LatchSpdtTxIsoCtrl;
		private Latch[,] m_LatchSp4tTxOutCtrl;

		/// <summary>
		/// The RX-side latches follow the same layout as the TX ones: whole registers per copy,
		/// then [fast, IO] switch and attenuator tables, then per-copy AT2 and IF attenuators.
		/// </summary>
		private Latch[] m_LatchRx0All;
		private Latch[] m_LatchRxDemodRst;
		private Latch[,] m_LatchRXSpdtToLnaCtrl;
		private Latch[,] m_LatchRxSpdtHiGainLnaCtrl;
		private Latch[] m_LatchIfRxSw3;
		private Latch[] m_LatchRxRouteToACtrl;
		private Latch[,] m_LatchRxAt1;
		private Latch[] m_LatchRxAt2;
		private Latch[] m_LatchIfRxAtt1;

		/// <summary>
		/// Channels B to D of the trigger DAC. Channel A is m_LatchTrigDac, assigned in BindLatches
		/// but declared outside this class. SetTriggerDac sends FSK1 to C and FSK2 to D.
		/// </summary>
		private Latch m_LatchTrigDacValB;
		private Latch m_LatchTrigDacValC;
		private Latch m_LatchTrigDacValD;
		private Latch m_LatchTrigDacPwrDwn;
		private Latch m_LatchTrigDacReset;
		private Latch m_LatchTrigDacRefEnable;

		/// <summary>
		/// VVA DAC channels. SetAtten and SetVvaAtten write the modulator setting to channel A and
		/// the demodulator setting to channel B.
		/// </summary>
		private Latch m_LatchVvaDacValA;
		private Latch m_LatchVvaDacValB;
		private Latch m_LatchVvaDacValC;
		private Latch m_LatchVvaDacValD;
		private Latch m_LatchVvaDacPwrDwn;
		private Latch m_LatchVvaDacReset;
		private Latch m_LatchVvaDacRefEnable;

		/// <summary>
		/// ADMV1013 latches. SetInitialState reads and rewrites the shorter-named ones
		/// (SPI_CONTROL, ALARM_MASK, ENABLE, LO_AMP_I/Q, OFF_ADJ_I/Q, QUAD) inside deferred groups.
		/// It sets the longer-named ones, which extend those names, afterwards.
		/// </summary>
		private Latch m_LatchUcSpi;
		private Latch m_LatchUcSpiParityEn;
		private Latch m_LatchUcSpiReset;
		private Latch m_LatchUcSpiChipId;
		private Latch m_LatchUcSpiRev;
		private Latch m_LatchUcAlarm;
		private Latch m_LatchUcAlarmMask;
		private Latch m_LatchUcEnable;
		private Latch m_LatchUcChip2Pdn;
		private Latch m_LatchUcChip1Pdn;
		private Latch m_LatchUcQuadPdn;
		private Latch m_LatchUcQuadBgPdn;
		private Latch m_LatchUcQuadIbiasPdn;
		private Latch m_LatchUcBgPdn;
		private Latch m_LatchUcMixerIfEn;
		private Latch m_LatchUcDetEn;
		private Latch m_LatchUcLoAmpI;
		private Latch m_LatchUcLoAmpPhAdjFineI;
		private Latch m_LatchUcLoAmpMixerVgateI;
		private Latch m_LatchUcLoAmpQ;
		private Latch m_LatchUcLoAmpPhAdjFineQ;
		private Latch m_LatchUcOffAdjI;
		private Latch m_LatchUcOffAdjIp;
		private Latch m_LatchUcOffAdjIn;
		private Latch m_LatchUcOffAdjQ;
		private Latch m_LatchUcOffAdjQp;
		private Latch m_LatchUcOffAdjQn;
		private Latch m_LatchUcQuad;
		private Latch m_LatchUcQuadSeMode;
		private Latch m_LatchUcQuadAmpAtt;
		private Latch m_LatchUcQuadFilters;
		private Latch m_LatchUcVvaTempComp;

		/// <summary>
		/// ADMV1014 latches, handled like the ADMV1013 ones. The nine shorter-named registers are
		/// read and rewritten during initialisation, and the longer-named ones are set after the
		/// retry loop.
		/// </summary>
		private Latch m_LatchDcSpi;
		private Latch m_LatchDcSpiParityEn;
		private Latch m_LatchDcSpiReset;
		private Latch m_LatchDcSpiChipId;
		private Latch m_LatchDcSpiRev;
		private Latch m_LatchDcAlarm;
		private Latch m_LatchDcAlarmMask;
		private Latch m_LatchDcEnable;
		private Latch m_LatchDcIbiasPdn;
		private Latch m_LatchDcAgcModeP1dbComp;
		private Latch m_LatchDcIfAmpPdn;
		private Latch m_LatchDcQuadPdn;
		private Latch m_LatchDcQuadBgPdn;
		private Latch m_LatchDcBbAmpPdn;
		private Latch m_LatchDcQuadIbiasPdn;
		private Latch m_LatchDcDetEn;
		private Latch m_LatchDcBgPdn;
		private Latch m_LatchDcQuad;
		private Latch m_LatchDcQuadSeMode;
		private Latch m_LatchDcQuadAmpAtt;
		private Latch m_LatchDcQuadFilters;
		private Latch m_LatchDcLoAmpPhAdj;
		private Latch m_LatchDcLoAmpPhAdjFineI;
		private Latch m_LatchDcLoAmpPhAdjFineQ;
		private Latch m_LatchDcMixer;
		private Latch m_LatchDcMixerVgate;
		private Latch m_LatchDcMixerDetProg;
		private Latch m_LatchDcIfAmp;
		private Latch m_LatchDcIfAmpCoarseGainI;
		private Latch m_LatchDcIfAmpFineGainQ;
		private Latch m_LatchDcIfAmpFineGainI;
		private Latch m_LatchDcIfBbAmp;
		private Latch m_LatchDcIfBbAmpCoarseGainQ;
		private Latch m_LatchDcIfBbAmpOffQ;
		private Latch m_LatchDcIfBbAmpOffI;
		private Latch m_LatchDcBbAmpAgc;
		private Latch m_LatchDcBbAmpAgcRef;
		private Latch m_LatchDcBbAmpAgcRefGen;
		private Latch m_LatchDcBbAmpAgcGainCtrl;
		private Latch m_LatchDcBbAmpAgcLowCommModeEn;
		private Latch m_LatchDcVvaTempComp;

		/// <summary>
		/// RDAC and IO1 register latches. SetInitialState zeroes GPIO, IOCON and IODIR for both IO1
		/// and IO2.
		/// </summary>
		private Latch m_LatchRdac0;
		private Latch m_LatchRdac1;
		private Latch m_LatchIodir1;
		private Latch m_LatchIocon1;
		private Latch m_LatchGpio1;

		/// <summary>
		/// LO and IF switch, prescaler and attenuator latches that have no X/Y copies.
		/// ConfigureIfPort, ConfigureLoPort, SetIfPath, SetLoPath and SetCalibrationFrequency write
		/// them lazily.
		/// </summary>
		private Latch m_LatchLoRxVcoSw;
		private Latch m_LatchLoRxSw3;
		private Latch m_LatchIfTxSw5;
		private Latch m_LatchIfTxSw3;
		private Latch m_LatchIfTxSw1;
		private Latch m_LatchLoTxPsr;
		private Latch m_LatchLoRxSw2;
		private Latch m_LatchLoRxSw1;
		private Latch m_LatchIfRxSw4;
		private Latch m_LatchIfRxSw2;
		private Latch m_LatchIfRxSw1;
		private Latch m_LatchLoRxPsr;
		private Latch m_LatchIodir2;
		private Latch m_LatchIocon2;
		private Latch m_LatchGpio2;
		private Latch m_LatchMuxA10;
		private Latch m_LatchLoTxAtt;
		private Latch m_LatchMuxA32;
		private Latch m_LatchLoRxAtt;
		
		/// <summary>
		/// PLL_REG_0 to PLL_REG_12. WritePllRegister shifts values up by 4 bits on the way in, and
		/// ReadPllRegister shifts them back down on the way out.
		/// </summary>
		private Latch[] m_LatchPllReg = new Latch[13];

		// ADF5355 driver
		private ADF5355Driver m_pllDrv;

		// Current path blocks (-1 = undefined)
		private int m_currentTxBlock = -1;
		/// <summary>
		/// SetBlockStatus keeps these two paired. In TxRx port mode both name the same block;
		/// otherwise they name opposite blocks.
		/// </summary>
		private int m_currentRxBlock = -1;

		// Number of fast latches
		private const int NUM_FAST = 2;

		// Fast latches indices
		private const int FAST_X_INDEX = 0;
		/// <summary>
		/// Fast index 0 (X) and 1 (Y) choose which copy of a switch pair is written.
		/// ConfigureTxPort decides which copy the TX side and the RX side use.
		/// </summary>
		private const int FAST_Y_INDEX = 1;

		// Selected TX Index
		private int m_txIndex;

		// Number of IO blocks
		private const int NUM_IO = 2;

		// IO indices
		private const int IO_A_INDEX = 0;
		/// <summary>
		/// IO blocks A and B index the second dimension of the [fast, IO] tables. IO_NO_INDEX tells
		/// SetBlockStatus that there is no unused block to shut down.
		/// </summary>
		private const int IO_B_INDEX = 1;
		private const int IO_NO_INDEX = -1;

		// Number of feedback load blocks
		private const int NUM_FB = 2;

		// Feedback block indices
		private const int FB_TX_INDEX = 0;
		/// <summary>
		/// Selects the TX or RX half of each feedback switch table in SetRfPath.
		/// </summary>
		private const int FB_RX_INDEX = 1;

		// Latch control states used for deferred writes
		private const int LATCH_CTRL_OPEN_DEFER = 0;
		/// <summary>
		/// Codes passed to Latch.Ctrl. DeferStart opens with 0; DeferEnd closes with 2 when
		/// forceUpdate is set and with 1 otherwise.
		/// </summary>
		private const int LATCH_CTRL_CLOSE_LAZY = 1;
		private const int LATCH_CTRL_CLOSE_WRITE = 2;

		/// <summary>
		/// Set of Sp4tSwitch flags whose positions are remapped. configureSp4tSwitches builds it,
		/// and the BD_SP4T_SW_CONFIG back door can overwrite it.
		/// </summary>
		private Sp4tSwitch m_remappedSp4tSwitches;
		/// <summary>
		/// True when the FPGA version byte is 7 or higher. In that case the FPGA maps the switches
		/// and mapSwitch returns every value unchanged.
		/// </summary>
		private bool m_fpgaSupportsMapping;
		/// <summary>
		/// Set only when the ADMV1013 revision reads ADMV1013_REV_PROD during SetInitialState. It
		/// gates the TX VVA temperature-compensation write in SetAtten.
		/// </summary>
		private bool m_useUcVvaTempComp;
		/// <summary>
		/// The requested V6 sideband state from the back door. The cal data receives true only
		/// while HwRev is below 3.
		/// </summary>
		private bool m_enableV6SidebandData = false;

		// Head chip revisions (production)
		private const int ADMV1013_REV_PROD = 0x4;
		/// <summary>
		/// SetInitialState compares each converter's revision field with these values to decide
		/// whether to write its VVA temperature-compensation word.
		/// </summary>
		private const int ADMV1014_REV_PROD = 0x3;

		/// <summary>
		/// Head revisions
		/// </summary>
		private enum RfBoardHwRev
		{
			/// <summary>
			/// Chosen from the HW-revision test-point voltage in SetInitialState. RF_005 stays when
			/// HwRev is below 3 or when the voltage falls in neither window.
			/// </summary>
			RF_005 = 0,
			RF_015_1 = 1,
			RF_015_2 = 2
		}

		private RfBoardHwRev m_rfBoardHwRev = RfBoardHwRev.RF_005;

        /// <summary>
        /// Exposes the RF board revision as its enum number: 0, 1 or 2.
        /// </summary>
        public int RfHwRev
        {
            get
            {
                return (int)m_rfBoardHwRev;
            }
        }

        /// <summary>
        /// Internal head state (as opposed to public interface state which uses logical switch states)
        /// </summary>
        private enum FsState
		{
			/// <summary>
			/// TxPhys and RxPhys address the X and Y copies directly. TxLog and RxLog go through
			/// m_txIndex and m_rxIndex, so with a Tx port config both logical states resolve to X.
			/// </summary>
			TxPhys,
			TxLog,
			RxPhys,
			RxLog
		};

		/// <summary>
		/// IO Block RF Path
		/// </summary>
		private enum IoBlockPath
		{
			/// <summary>
			/// Requested state of one IO block. TxOff writes only TX-side switches and RxOff only
			/// RX-side ones, so the other side keeps its settings.
			/// </summary>
			TxOff,
			TxHigh,
			TxLow,
			RxOff,
			RxHigh,
			RxLow,
		};

		/// <summary>
		/// Active rear panel trigger source
		/// </summary>
		public int TriggerSource { get; set; }

		/// <summary>
		/// Values for the SELECT_TX latch: X for the TX-side modes, Y when SetTxModeForced handles
		/// Rx mode.
		/// </summary>
		private const int TRIG_SEL_X = 0;
		private const int TRIG_SEL_Y = 1;

		/// <summary>
		/// TRIG_MODE values. SetTxModeForced writes TRIG_MODE_SW or TRIG_MODE_HW1 itself and only
		/// checks for TRIG_MODE_S_TRIG to invert polarity; the other values can only arrive through
		/// TriggerSource.
		/// </summary>
		private const int TRIG_MODE_SW = 0;
		private const int TRIG_MODE_TRIG_1 = 1;
		private const int TRIG_MODE_TRIG_3 = 2;
		private const int TRIG_MODE_HOP_1 = 3;
		private const int TRIG_MODE_HOP_2 = 4;
		private const int TRIG_MODE_S_TRIG = 5;
		private const int TRIG_MODE_HW2 = 6;
		private const int TRIG_MODE_HW1 = 7;

		private const int S_TRIG_DIR_IN = 0;
		private const int S_TRIG_DIR_OUT = 1;

		private const int S_TRIG_OUT_MODE_SW = 0;

		private const int TRIG_POLARITY_INVERT = 1;
		private const int TRIG_POLARITY_DEFAULT = 0;

		/// <summary>
		/// SP4T TX-out positions. mapSwitch permutes them when a switch is flagged for remapping
		/// and the FPGA does not do the mapping.
		/// </summary>
		private const int SW_SP4T_TX_OUT_TX_HIGH = 0;
		private const int SW_SP4T_TX_OUT_OFF = 1;
		private const int SW_SP4T_TX_OUT_TX_LOW_RX_HIGH = 2;
		private const int SW_SP4T_TX_OUT_RX_LOW = 3;

		private const int SW_TX_PA_ISO_THROUGH = 1;
		private const int SW_TX_PA_ISO_GND = 0;

		private const int SW_TX_SPDT_TO_PA_LOW = 0;
		private const int SW_TX_SPDT_TO_PA_HIGH = 1;

		private const int SW_SPST_TX_ISO_THROUGH = 1;
		private const int SW_SPST_TX_ISO_GND = 0;

		/// <summary>
		/// Positions of the RX SPDT to the LNA. The TxLow path selects TX; the other paths that
		/// write it select RX.
		/// </summary>
		private const int SW_RX_SPDT_TO_LNA_TX = 0;
		private const int SW_RX_SPDT_TO_LNA_RX = 1;

		private const int SW_RX_SPDT_HI_GAIN_OFF = 0;
		private const int SW_RX_SPDT_HI_GAIN_ON = 1;

		private const int SW_TX_ROUTE_TO_B = 0;
		private const int SW_TX_ROUTE_TO_A = 1;

		/// <summary>
		/// The F1/F2 SPDT constants use the same values, 0 and 1, as SW_TX_RX_LOOP_BACK_OFF/ON.
		/// SetRfFilter writes the loop-back constants to these switches, so OFF selects BOT and ON
		/// selects TOP.
		/// </summary>
		private const int SW_FB_IN_SPDT_F1_F2_BOT = 0;
		private const int SW_FB_IN_SPDT_F1_F2_TOP = 1;

		private const int SW_FB_IN_TOP_SPDT_SEL_44 = 0;
		private const int SW_FB_IN_TOP_SPDT_SEL_41 = 1;

		/// <summary>
		/// The IN bottom SP4T numbers its positions 34, 31, 28, through. The OUT bottom SP4T uses
		/// the reverse order, through, 28, 31, 34.
		/// </summary>
		private const int SW_FB_IN_BOT_SP4T_34 = 0;
		private const int SW_FB_IN_BOT_SP4T_31 = 1;
		private const int SW_FB_IN_BOT_SP4T_28 = 2;
		private const int SW_FB_IN_BOT_SP4T_THROUGH = 3;

		private const int SW_FB_OUT_SPDT_F1_F2_BOT = 0;
		private const int SW_FB_OUT_SPDT_F1_F2_TOP = 1;

		private const int SW_FB_OUT_TOP_SPDT_SEL_41 = 0;
		private const int SW_FB_OUT_TOP_SPDT_SEL_44 = 1;

		private const int SW_FB_OUT_BOT_SP4T_THROUGH = 0;
		private const int SW_FB_OUT_BOT_SP4T_28 = 1;
		private const int SW_FB_OUT_BOT_SP4T_31 = 2;
		private const int SW_FB_OUT_BOT_SP4T_34 = 3;

		private const int SW_RX_ROUTE_TO_B = 0;
		private const int SW_RX_ROUTE_TO_A = 1;

		private const int SW_TX_RX_LOOP_BACK_OFF = 0;
		private const int SW_TX_RX_LOOP_BACK_ON = 1;

		/// <summary>
		/// For the LO switch, detector is 1 and loop is 0, the reverse of the ON/OFF values of the
		/// other two loop-back switches.
		/// </summary>
		private const int SW_TX_RX_LOOP_BACK_LO_DET = 1;
		private const int SW_TX_RX_LOOP_BACK_LO_LOOP = 0;

		private const int SW_TX_RX_LOOP_BACK_2_OFF = 0;
		private const int SW_TX_RX_LOOP_BACK_2_ON = 1;

		private const int SW_IF_TX_SW1_NORMAL = 0;
		private const int SW_IF_TX_SW1_INVERT = 1;

		private const int SW_IF_TX_SW2_OFF = 0;
		private const int SW_IF_TX_SW2_ON = 1;

		private const int SW_IF_TX_SW3_IF_LO = 0;
		private const int SW_IF_TX_SW3_IF = 1;

		private const int SW_IF_TX_SW4_TXRX = 0;
		private const int SW_IF_TX_SW4_TX = 1;

		private const int SW_IF_TX_SW5_LOOP = 0;
		private const int SW_IF_TX_SW5_TX = 1;

		private const int SW_IF_RX_SW1_NORMAL = 0;
		private const int SW_IF_RX_SW1_INVERT = 1;

		private const int SW_IF_RX_SW2_IF_LO = 0;
		private const int SW_IF_RX_SW2_IF = 1;

		private const int SW_IF_RX_SW3_TX = 0;
		private const int SW_IF_RX_SW3_RX = 1;

		private const int SW_IF_RX_SW4_LOOP = 0;
		private const int SW_IF_RX_SW4_RX = 1;

		/// <summary>
		/// Prescaler codes. SetLoPath writes 0 when no division is requested and 2 when div2 is
		/// set; it never writes code 1.
		/// </summary>
		private const int SW_LO_TX_PSR_1 = 0;
		private const int SW_LO_TX_PSR_2 = 2;

		private const int SW_LO_RX_PSR_1 = 0;
		private const int SW_LO_RX_PSR_2 = 2;

		private const int SW_LO_RX_SW1_COM = 0;
		private const int SW_LO_RX_SW1_SEP = 1;

		private const int SW_LO_RX_SW2_COM = 0;
		private const int SW_LO_RX_SW2_SEP = 1;

		/// <summary>
		/// LO RX SW3 positions. SetCalibrationFrequency picks H, M or L by band and LO when the
		/// source is off; ConfigureLoPort always sets LO.
		/// </summary>
		private const int SW_LO_RX_SW3_H = 0;
		private const int SW_LO_RX_SW3_M = 1;
		private const int SW_LO_RX_SW3_LO = 2;
		private const int SW_LO_RX_SW3_L = 3;

		private const int SW_LO_RX_VCO_SW_M = 0;
		private const int SW_LO_RX_VCO_SW_H = 1;

		/// <summary>
		/// Maximum setting for 30 dB attenuators
		/// </summary>
		private const int MAX_ATTEN_30 = 7;

		/// <summary>
		/// Only shadowTemperatures[logicalRhId] is passed to the base, so the array must have an
		/// entry at this head's logical id. Latches and the PLL driver are created later, in
		/// BindLatches and Build.
		/// </summary>
		public RhController_M1740A_1(IOManager im, CalDataManager cm, int logicalRhId, RHSession rhs,
									 RhSetPathChangedDelegate setPathChanged, RhSetControlPathDelegate setPath, Shadow[] shadowTemperatures, RhConfig headConfig)
			: base(im, cm, logicalRhId, rhs, setPathChanged, setPath, shadowTemperatures[logicalRhId], headConfig)
		{
		}

		/// <summary>
		/// Resolves every latch field through GetRhLatch, registers the head's analog diagnostic
		/// nodes, and creates the back-door latches used for self-test and calibration. Latch
		/// fields stay null until this has run.
		/// </summary>
		public override void BindLatches()
		{
			// The base class binds its own latches before this class binds its own.
			base.BindLatches();

			// RH control
			m_LatchPwr4VEn = GetRhLatch("EN_N12");
			// Control latches shared by the X and Y halves. Each resolves to one named latch for
			// this head.
			m_LatchCtrlAll = GetRhLatch("CONTROL_ALL");
			m_LatchSp4tConfig = GetRhLatch("SP4T_CONFIG");
			m_LatchTxRxLoopLoDetCtrl = GetRhLatch("TX_RX_LOOP_BACK_LO_DET_CTRL");
			m_LatchTxRxLoop2Ctrl = GetRhLatch("TX_RX_LOOP_BACK_2_CTRL");
			m_LatchTxRxLoopCtrl = GetRhLatch("TX_RX_LOOP_BACK_CTRL");
            m_LatchTrigMode = GetRhLatch("TRIG_MODE");
            // The trigger select latch is named SELECT_TX.
            m_LatchTrigSel = GetRhLatch("SELECT_TX");
            m_LatchTrigPolarity = GetRhLatch("TRIG_POLARITY");
            m_LatchLedDs13B = GetRhLatch("LED_DS13_B");
			m_LatchLedDs13G = GetRhLatch("LED_DS13_G");
			m_LatchLedDs13R = GetRhLatch("LED_DS13_R");
			m_LatchLedDs14B = GetRhLatch("LED_DS14_B");
			m_LatchLedDs14G = GetRhLatch("LED_DS14_G");
			m_LatchLedDs14R = GetRhLatch("LED_DS14_R");
			m_LatchSTrigDir = GetRhLatch("S_TRIG_DIR");
			m_LatchSTrigOutMode = GetRhLatch("S_TRIG_OUT_MODE");
			m_LatchSTrigOutVal = GetRhLatch("S_TRIG_OUT_VAL");
            m_LatchStatusAll = GetRhLatch("STATUS_ALL");

            m_LatchCalPllStatus = GetRhLatch("VCO_MUXOUT");

            // TX Control
            m_LatchTx0All = new Latch[] { GetRhLatch("X_TX0"), GetRhLatch("Y_TX0") };
			// Each pair lists the X latch first, then the Y latch, matching FAST_X_INDEX and
			// FAST_Y_INDEX.
			m_LatchTxModRst = new Latch[] { GetRhLatch("X_C_TX_MOD_RST"), GetRhLatch("Y_C_TX_MOD_RST") };

            // Filled by name, so each [fast, IO] slot holds the latch with the matching X_/Y_ and
            // A_/B_ prefix.
            m_LatchTxPaIsoCtrl = new Latch[2, 2];
            m_LatchTxPaIsoCtrl[FAST_X_INDEX, IO_A_INDEX] = GetRhLatch("X_A_TX_PA_ISO_CTRL");
            m_LatchTxPaIsoCtrl[FAST_X_INDEX, IO_B_INDEX] = GetRhLatch("X_B_TX_PA_ISO_CTRL");
            m_LatchTxPaIsoCtrl[FAST_Y_INDEX, IO_A_INDEX] = GetRhLatch("Y_A_TX_PA_ISO_CTRL");
            m_LatchTxPaIsoCtrl[FAST_Y_INDEX, IO_B_INDEX] = GetRhLatch("Y_B_TX_PA_ISO_CTRL");

			m_LatchIfTxSw4 = new Latch[] { GetRhLatch("X_C_IF_TX_SW4"), GetRhLatch("Y_C_IF_TX_SW4") };
			m_LatchIfTxSw2 = new Latch[] { GetRhLatch("X_C_IF_TX_SW2"), GetRhLatch("Y_C_IF_TX_SW2") };
			m_LatchTxRouteToACtrl = new Latch[] { GetRhLatch("X_TX_ROUTE_TO_A_CTRL"), GetRhLatch("Y_TX_ROUTE_TO_A_CTRL") };

			// Outer index FB_TX_INDEX holds the X_TX_/Y_TX_ latches and FB_RX_INDEX holds the
			// X_RX_/Y_RX_ ones.
			m_LatchFbOutBotSp4tCtrl = new Latch[NUM_FB][];
			m_LatchFbOutBotSp4tCtrl[FB_TX_INDEX] = new Latch[] { GetRhLatch("X_TX_FB_OUT_BOT_SP4T_V21_CTRL"), GetRhLatch("Y_TX_FB_OUT_BOT_SP4T_V21_CTRL") };
			m_LatchFbOutBotSp4tCtrl[FB_RX_INDEX] = new Latch[] { GetRhLatch("X_RX_FB_OUT_BOT_SP4T_V21_CTRL"), GetRhLatch("Y_RX_FB_OUT_BOT_SP4T_V21_CTRL") };
			m_LatchFbOutSpdtF1F2Ctrl = new Latch[NUM_FB][];
			m_LatchFbOutSpdtF1F2Ctrl[FB_TX_INDEX] = new Latch[] { GetRhLatch("X_TX_FB_OUT_SPDT_F1_F2_CTRL"), GetRhLatch("Y_TX_FB_OUT_SPDT_F1_F2_CTRL") };
			m_LatchFbOutSpdtF1F2Ctrl[FB_RX_INDEX] = new Latch[] { GetRhLatch("X_RX_FB_OUT_SPDT_F1_F2_CTRL"), GetRhLatch("Y_RX_FB_OUT_SPDT_F1_F2_CTRL") };

			m_LatchFbInBotSp4tCtrl = new Latch[NUM_FB][];
			m_LatchFbInBotSp4tCtrl[FB_TX_INDEX] = new Latch[] { GetRhLatch("X_TX_FB_IN_BOT_SP4T_V21_CTRL"), GetRhLatch("Y_TX_FB_IN_BOT_SP4T_V21_CTRL") };
			m_LatchFbInBotSp4tCtrl[FB_RX_INDEX] = new Latch[] { GetRhLatch("X_RX_FB_IN_BOT_SP4T_V21_CTRL"), GetRhLatch("Y_RX_FB_IN_BOT_SP4T_V21_CTRL") };
			m_LatchFbInTopSpdtSelCtrl = new Latch[NUM_FB][];
			m_LatchFbInTopSpdtSelCtrl[FB_TX_INDEX] = new Latch[] { GetRhLatch("X_TX_FB_IN_TOP_SPDT_SEL_CTRL"), GetRhLatch("Y_TX_FB_IN_TOP_SPDT_SEL_CTRL") };
			m_LatchFbInTopSpdtSelCtrl[FB_RX_INDEX] = new Latch[] { GetRhLatch("X_RX_FB_IN_TOP_SPDT_SEL_CTRL"), GetRhLatch("Y_RX_FB_IN_TOP_SPDT_SEL_CTRL") };
			m_LatchFbOutTopSpdtSelCtrl = new Latch[NUM_FB][];
			m_LatchFbOutTopSpdtSelCtrl[FB_TX_INDEX] = new Latch[] { GetRhLatch("X_TX_FB_OUT_TOP_SPDT_SEL_CTRL"), GetRhLatch("Y_TX_FB_OUT_TOP_SPDT_SEL_CTRL") };
			m_LatchFbOutTopSpdtSelCtrl[FB_RX_INDEX] = new Latch[] { GetRhLatch("X_RX_FB_OUT_TOP_SPDT_SEL_CTRL"), GetRhLatch("Y_RX_FB_OUT_TOP_SPDT_SEL_CTRL") };
			m_LatchFbInSpdtF1F2Ctrl = new Latch[NUM_FB][];
			m_LatchFbInSpdtF1F2Ctrl[FB_TX_INDEX] = new Latch[] { GetRhLatch("X_TX_FB_IN_SPDT_F1_F2_CTRL"), GetRhLatch("Y_TX_FB_IN_SPDT_F1_F2_CTRL") };
			m_LatchFbInSpdtF1F2Ctrl[FB_RX_INDEX] = new Latch[] { GetRhLatch("X_RX_FB_IN_SPDT_F1_F2_CTRL"), GetRhLatch("Y_RX_FB_IN_SPDT_F1_F2_CTRL") };

			m_LatchTxAt1 = new Latch[2, 2];
            m_LatchTxAt1[FAST_X_INDEX, IO_A_INDEX] = GetRhLatch("X_A_TX_AT1");
            m_LatchTxAt1[FAST_X_INDEX, IO_B_INDEX] = GetRhLatch("X_B_TX_AT1");
            m_LatchTxAt1[FAST_Y_INDEX, IO_A_INDEX] = GetRhLatch("Y_A_TX_AT1");
            m_LatchTxAt1[FAST_Y_INDEX, IO_B_INDEX] = GetRhLatch("Y_B_TX_AT1");

            m_LatchTxAt2 = new Latch[] { GetRhLatch("X_TX_AT2"), GetRhLatch("Y_TX_AT2") };
			m_LatchIfTxAtt1 = new Latch[] { GetRhLatch("X_C_IF_TX_ATT1"), GetRhLatch("Y_C_IF_TX_ATT1") };

			// TX PA Control
			m_LatchTx1All = new Latch[] { GetRhLatch("X_TX1"), GetRhLatch("Y_TX1") };

            m_LatchTxSpdtToPaCtrl = new Latch[2, 2];
            m_LatchTxSpdtToPaCtrl[FAST_X_INDEX, IO_A_INDEX] = GetRhLatch("X_A_TX_SPDT_TO_PA_CTRL");
            m_LatchTxSpdtToPaCtrl[FAST_X_INDEX, IO_B_INDEX] = GetRhLatch("X_B_TX_SPDT_TO_PA_CTRL");
            m_LatchTxSpdtToPaCtrl[FAST_Y_INDEX, IO_A_INDEX] = GetRhLatch("Y_A_TX_SPDT_TO_PA_CTRL");
            m_LatchTxSpdtToPaCtrl[FAST_Y_INDEX, IO_B_INDEX] = GetRhLatch("Y_B_TX_SPDT_TO_PA_CTRL");

            m_LatchSpdtTxIsoCtrl = new Latch[2, 2];
            m_LatchSpdtTxIsoCtrl[FAST_X_INDEX, IO_A_INDEX] = GetRhLatch("X_A_SPST_TX_ISO_CTRL");
            m_LatchSpdtTxIsoCtrl[FAST_X_INDEX, IO_B_INDEX] = GetRhLatch("X_B_SPST_TX_ISO_CTRL");
            m_LatchSpdtTxIsoCtrl[FAST_Y_INDEX, IO_A_INDEX] = GetRhLatch("Y_A_SPST_TX_ISO_CTRL");
            m_LatchSpdtTxIsoCtrl[FAST_Y_INDEX, IO_B_INDEX] = GetRhLatch("Y_B_SPST_TX_ISO_CTRL");

            m_LatchSp4tTxOutCtrl = new Latch[2, 2];
            m_LatchSp4tTxOutCtrl[FAST_X_INDEX, IO_A_INDEX] = GetRhLatch("X_A_SP4T_TX_OUT_V21_CTRL");
            m_LatchSp4tTxOutCtrl[FAST_X_INDEX, IO_B_INDEX] = GetRhLatch("X_B_SP4T_TX_OUT_V21_CTRL");
            m_LatchSp4tTxOutCtrl[FAST_Y_INDEX, IO_A_INDEX] = GetRhLatch("Y_A_SP4T_TX_OUT_V21_CTRL");
            m_LatchSp4tTxOutCtrl[FAST_Y_INDEX, IO_B_INDEX] = GetRhLatch("Y_B_SP4T_TX_OUT_V21_CTRL");

            // RX Control
            m_LatchRx0All = new Latch[] { GetRhLatch("X_RX0"), GetRhLatch("Y_RX0") };

            m_LatchRxDemodRst = new Latch[] { GetRhLatch("X_C_RX_DEMOD_RST"), GetRhLatch("Y_C_RX_DEMOD_RST") };

            // Sized with NUM_FAST and NUM_IO, which gives the same 2x2 shape as the literal-sized
            // tables above.
            m_LatchRXSpdtToLnaCtrl = new Latch[NUM_FAST, NUM_IO];
            m_LatchRXSpdtToLnaCtrl[FAST_X_INDEX, IO_A_INDEX] = GetRhLatch("X_A_RX_SPDT_TO_LNA_CTRL");
            m_LatchRXSpdtToLnaCtrl[FAST_X_INDEX, IO_B_INDEX] = GetRhLatch("X_B_RX_SPDT_TO_LNA_CTRL");
            m_LatchRXSpdtToLnaCtrl[FAST_Y_INDEX, IO_A_INDEX] = GetRhLatch("Y_A_RX_SPDT_TO_LNA_CTRL");
            m_LatchRXSpdtToLnaCtrl[FAST_Y_INDEX, IO_B_INDEX] = GetRhLatch("Y_B_RX_SPDT_TO_LNA_CTRL");

            m_LatchRxSpdtHiGainLnaCtrl = new Latch[NUM_FAST, NUM_IO];
            m_LatchRxSpdtHiGainLnaCtrl[FAST_X_INDEX, IO_A_INDEX] = GetRhLatch("X_A_RX_SPDT_HI_GAIN_LNA_CTRL");
            m_LatchRxSpdtHiGainLnaCtrl[FAST_X_INDEX, IO_B_INDEX] = GetRhLatch("X_B_RX_SPDT_HI_GAIN_LNA_CTRL");
            m_LatchRxSpdtHiGainLnaCtrl[FAST_Y_INDEX, IO_A_INDEX] = GetRhLatch("Y_A_RX_SPDT_HI_GAIN_LNA_CTRL");
            m_LatchRxSpdtHiGainLnaCtrl[FAST_Y_INDEX, IO_B_INDEX] = GetRhLatch("Y_B_RX_SPDT_HI_GAIN_LNA_CTRL");

            m_LatchIfRxSw3 = new Latch[] { GetRhLatch("X_C_IF_RX_SW3"), GetRhLatch("Y_C_IF_RX_SW3") };

            m_LatchRxRouteToACtrl = new Latch[] { GetRhLatch("X_RX_ROUTE_TO_A_CTRL"), GetRhLatch("Y_RX_ROUTE_TO_A_CTRL") };

            m_LatchRxAt1 = new Latch[2, 2];
            m_LatchRxAt1[FAST_X_INDEX, IO_A_INDEX] = GetRhLatch("X_A_RX_AT1");
            m_LatchRxAt1[FAST_X_INDEX, IO_B_INDEX] = GetRhLatch("X_B_RX_AT1");
            m_LatchRxAt1[FAST_Y_INDEX, IO_A_INDEX] = GetRhLatch("Y_A_RX_AT1");
            m_LatchRxAt1[FAST_Y_INDEX, IO_B_INDEX] = GetRhLatch("Y_B_RX_AT1");

            m_LatchRxAt2 = new Latch[] { GetRhLatch("X_RX_AT2"), GetRhLatch("Y_RX_AT2") };
			m_LatchIfRxAtt1 = new Latch[] { GetRhLatch("X_C_IF_RX_ATT1"), GetRhLatch("Y_C_IF_RX_ATT1") };

			// Trigger DAC
			m_LatchTrigDac = GetRhLatch("TRIG_DAC_VAL_A");
			// m_LatchTrigDac holds channel A and is declared outside this class; channels B to D
			// are fields of this class.
			m_LatchTrigDacValB = GetRhLatch("TRIG_DAC_VAL_B");
			m_LatchTrigDacValC = GetRhLatch("TRIG_DAC_VAL_C");
			m_LatchTrigDacValD = GetRhLatch("TRIG_DAC_VAL_D");
			m_LatchTrigDacPwrDwn = GetRhLatch("TRIG_DAC_PWR_DWN");
			m_LatchTrigDacReset = GetRhLatch("TRIG_DAC_RESET");
			m_LatchTrigDacRefEnable = GetRhLatch("TRIG_DAC_REF_ENABLE");

			// VVA DAC
			m_LatchVvaDacValA = GetRhLatch("VVA_DAC_VAL_A");
			m_LatchVvaDacValB = GetRhLatch("VVA_DAC_VAL_B");
			m_LatchVvaDacValC = GetRhLatch("VVA_DAC_VAL_C");
			m_LatchVvaDacValD = GetRhLatch("VVA_DAC_VAL_D");
			m_LatchVvaDacPwrDwn = GetRhLatch("VVA_DAC_PWR_DWN");
			m_LatchVvaDacReset = GetRhLatch("VVA_DAC_RESET");
			m_LatchVvaDacRefEnable = GetRhLatch("VVA_DAC_REF_ENABLE");

			// ADMV1013
			m_LatchUcSpi = GetRhLatch("ADMV1013_SPI_CONTROL");
			m_LatchUcSpiParityEn = GetRhLatch("ADMV1013_SPI_CONTROL_PARITY_EN");
			m_LatchUcSpiReset = GetRhLatch("ADMV1013_SPI_CONTROL_RESET");
			m_LatchUcSpiChipId = GetRhLatch("ADMV1013_SPI_CONTROL_CHIP_ID");
			m_LatchUcSpiRev = GetRhLatch("ADMV1013_SPI_CONTROL_REV");
			m_LatchUcAlarm = GetRhLatch("ADMV1013_ALARM");
			m_LatchUcAlarmMask = GetRhLatch("ADMV1013_ALARM_MASK");
			m_LatchUcEnable = GetRhLatch("ADMV1013_ENABLE");
			m_LatchUcChip2Pdn = GetRhLatch("ADMV1013_ENABLE_DIG_TX_CHIP2_PDN");
			m_LatchUcChip1Pdn = GetRhLatch("ADMV1013_ENABLE_DIG_TX_CHIP1_PDN");
			m_LatchUcQuadPdn = GetRhLatch("ADMV1013_ENABLE_DIG_QUAD_PDN");
			m_LatchUcQuadBgPdn = GetRhLatch("ADMV1013_ENABLE_DIG_QUAD_BG_PDN");
			m_LatchUcQuadIbiasPdn = GetRhLatch("ADMV1013_ENABLE_DIG_QUAD_IBIAS_PDN");
			m_LatchUcBgPdn = GetRhLatch("ADMV1013_ENABLE_DIG_TX_BG_PDN");
			m_LatchUcMixerIfEn = GetRhLatch("ADMV1013_ENABLE_DIG_TX_MIXER_IF_EN");
			m_LatchUcDetEn = GetRhLatch("ADMV1013_ENABLE_DIG_TX_DET_EN");
			m_LatchUcLoAmpI = GetRhLatch("ADMV1013_LO_AMP_I");
			m_LatchUcLoAmpPhAdjFineI = GetRhLatch("ADMV1013_LO_AMP_I_PH_ADJ_FINE");
			m_LatchUcLoAmpMixerVgateI = GetRhLatch("ADMV1013_LO_AMP_I_TX_MIXER_VGATE");
			m_LatchUcLoAmpQ = GetRhLatch("ADMV1013_LO_AMP_Q");
			m_LatchUcLoAmpPhAdjFineQ = GetRhLatch("ADMV1013_LO_AMP_Q_PH_ADJ_FINE");
			m_LatchUcOffAdjI = GetRhLatch("ADMV1013_OFF_ADJ_I");
			m_LatchUcOffAdjIp = GetRhLatch("ADMV1013_OFF_ADJ_I_IP");
			m_LatchUcOffAdjIn = GetRhLatch("ADMV1013_OFF_ADJ_I_IN");
			m_LatchUcOffAdjQ = GetRhLatch("ADMV1013_OFF_ADJ_Q");
			m_LatchUcOffAdjQp = GetRhLatch("ADMV1013_OFF_ADJ_Q_QP");
			m_LatchUcOffAdjQn = GetRhLatch("ADMV1013_OFF_ADJ_Q_QN");
			m_LatchUcQuad = GetRhLatch("ADMV1013_QUAD");
			m_LatchUcQuadSeMode = GetRhLatch("ADMV1013_QUAD_DIG_QUAD_SE_MODE");
			m_LatchUcQuadAmpAtt = GetRhLatch("ADMV1013_QUAD_DIG_QUAD_AMP_ATT");
			m_LatchUcQuadFilters = GetRhLatch("ADMV1013_QUAD_DIG_QUAD_FILTERS");
			m_LatchUcVvaTempComp = GetRhLatch("ADMV1013_VVA_TEMP_COMP");

			// ADMV1014
			m_LatchDcSpi = GetRhLatch("ADMV1014_SPI_CONTROL");
			m_LatchDcSpiParityEn = GetRhLatch("ADMV1014_SPI_CONTROL_PARITY_EN");
			m_LatchDcSpiReset = GetRhLatch("ADMV1014_SPI_CONTROL_RESET");
			m_LatchDcSpiChipId = GetRhLatch("ADMV1014_SPI_CONTROL_CHIP_ID");
			m_LatchDcSpiRev = GetRhLatch("ADMV1014_SPI_CONTROL_REV");
			m_LatchDcAlarm = GetRhLatch("ADMV1014_ALARM");
			m_LatchDcAlarmMask = GetRhLatch("ADMV1014_ALARM_MASK");
			m_LatchDcEnable = GetRhLatch("ADMV1014_ENABLE");
			m_LatchDcIbiasPdn = GetRhLatch("ADMV1014_ENABLE_DIG_RX_IBIAS_PDN");
			m_LatchDcAgcModeP1dbComp = GetRhLatch("ADMV1014_ENABLE_DIG_RX_AGC_MODE_P1DB_COMP");
			m_LatchDcIfAmpPdn = GetRhLatch("ADMV1014_ENABLE_DIG_RX_IF_AMP_PDN");
			m_LatchDcQuadPdn = GetRhLatch("ADMV1014_ENABLE_DIG_QUAD_PDN");
			m_LatchDcQuadBgPdn = GetRhLatch("ADMV1014_ENABLE_DIG_QUAD_BG_PDN");
			m_LatchDcBbAmpPdn = GetRhLatch("ADMV1014_ENABLE_DIG_RX_BB_AMP_PDN");
			m_LatchDcQuadIbiasPdn = GetRhLatch("ADMV1014_ENABLE_DIG_QUAD_IBIAS_PDN");
			m_LatchDcDetEn = GetRhLatch("ADMV1014_ENABLE_DIG_RX_DET_EN");
			m_LatchDcBgPdn = GetRhLatch("ADMV1014_ENABLE_DIG_RX_BG_PDN");
			m_LatchDcQuad = GetRhLatch("ADMV1014_QUAD");
			m_LatchDcQuadSeMode = GetRhLatch("ADMV1014_QUAD_DIG_QUAD_SE_MODE");
			m_LatchDcQuadAmpAtt = GetRhLatch("ADMV1014_QUAD_DIG_QUAD_AMP_ATT");
			m_LatchDcQuadFilters = GetRhLatch("ADMV1014_QUAD_DIG_QUAD_FILTERS");
			m_LatchDcLoAmpPhAdj = GetRhLatch("ADMV1014_LO_AMP_PH_ADJ");
			m_LatchDcLoAmpPhAdjFineI = GetRhLatch("ADMV1014_LO_AMP_PH_ADJ_I_FINE");
			m_LatchDcLoAmpPhAdjFineQ = GetRhLatch("ADMV1014_LO_AMP_PH_ADJ_Q_FINE");
			m_LatchDcMixer = GetRhLatch("ADMV1014_MIXER");
			m_LatchDcMixerVgate = GetRhLatch("ADMV1014_MIXER_RX_VGATE");
			m_LatchDcMixerDetProg = GetRhLatch("ADMV1014_MIXER_RX_DET_PROG");
			m_LatchDcIfAmp = GetRhLatch("ADMV1014_IF_AMP");
			m_LatchDcIfAmpCoarseGainI = GetRhLatch("ADMV1014_IF_AMP_COARSE_GAIN_I");
			m_LatchDcIfAmpFineGainQ = GetRhLatch("ADMV1014_IF_AMP_FINE_GAIN_Q");
			m_LatchDcIfAmpFineGainI = GetRhLatch("ADMV1014_IF_AMP_FINE_GAIN_I");
			m_LatchDcIfBbAmpCoarseGainQ = GetRhLatch("ADMV1014_IF_BB_AMP_COARSE_GAIN_Q");
			m_LatchDcIfBbAmp = GetRhLatch("ADMV1014_IF_BB_AMP");
			m_LatchDcIfBbAmpOffQ = GetRhLatch("ADMV1014_IF_BB_AMP_DIG_RX_OFF_Q");
			m_LatchDcIfBbAmpOffI = GetRhLatch("ADMV1014_IF_BB_AMP_DIG_RX_OFF_I");
			m_LatchDcBbAmpAgc = GetRhLatch("ADMV1014_BB_AMP_AGC");
			m_LatchDcBbAmpAgcRef = GetRhLatch("ADMV1014_BB_AMP_AGC_DIG_RX_REF");
			m_LatchDcBbAmpAgcRefGen = GetRhLatch("ADMV1014_BB_AMP_AGC_DIG_RX_REF_GEN");
			m_LatchDcBbAmpAgcGainCtrl = GetRhLatch("ADMV1014_BB_AMP_AGC_DIG_RX_GAIN_CTRL");
			m_LatchDcBbAmpAgcLowCommModeEn = GetRhLatch("ADMV1014_BB_AMP_AGC_DIG_RX_LOW_COMM_MODE_EN");
			m_LatchDcVvaTempComp = GetRhLatch("ADMV1014_VVA_TEMP_COMP");

			// Amplitude switch
			m_LatchRdac0 = GetRhLatch("RDAC_0");
			m_LatchRdac1 = GetRhLatch("RDAC_1");

			m_LatchIodir1 = GetRhLatch("IO1_IODIR");
			m_LatchIocon1 = GetRhLatch("IO1_IOCON");
			m_LatchGpio1 = GetRhLatch("IO1_GPIO");

			// LO/IF switches
			m_LatchLoRxVcoSw = GetRhLatch("C_LO_RX_VCO_SW");

			m_LatchLoRxSw3 = GetRhLatch("C_LO_RX_SW3");

			m_LatchIfTxSw5 = GetRhLatch("C_IF_TX_SW5");
			m_LatchIfTxSw3 = GetRhLatch("C_IF_TX_SW3");
			m_LatchIfTxSw1 = GetRhLatch("C_IF_TX_SW1");

			m_LatchLoTxPsr = GetRhLatch("C_LO_TX_PSR");

			m_LatchLoRxSw2 = GetRhLatch("C_LO_RX_SW2");
			m_LatchLoRxSw1 = GetRhLatch("C_LO_RX_SW1");

			m_LatchIfRxSw4 = GetRhLatch("C_IF_RX_SW4");
			m_LatchIfRxSw2 = GetRhLatch("C_IF_RX_SW2");
			m_LatchIfRxSw1 = GetRhLatch("C_IF_RX_SW1");

			m_LatchLoRxPsr = GetRhLatch("C_LO_RX_PSR");

			m_LatchIodir2 = GetRhLatch("IO2_IODIR");
			m_LatchIocon2 = GetRhLatch("IO2_IOCON");
			m_LatchGpio2 = GetRhLatch("IO2_GPIO");

			m_LatchMuxA10 = GetRhLatch("C_MUX_A10");
			m_LatchLoTxAtt = GetRhLatch("C_LO_TX_ATT");

			m_LatchMuxA32 = GetRhLatch("C_MUX_A32");
			m_LatchLoRxAtt = GetRhLatch("C_LO_RX_ATT");

			// M1741A CW calibrator hardware
			// PLL registers
			for (int reg = 0; reg < m_LatchPllReg.Length; reg++)
			{
				// Binds PLL_REG_0 to PLL_REG_12 into the 13-entry array. Register numbers from the
				// PLL driver index this array directly.
				m_LatchPllReg[reg] = GetRhLatch(string.Format("PLL_REG_{0}", reg));
			}

			// Clock enables
			m_LatchCalPllCe = GetRhLatch("C_LO_RX_VCO_CE");

			// Table 4-430: List of Head Analog Test Points
			string LogicalIdPostfix = "_" + LogicalId.ToString();
			// Node names carry the logical-id suffix and map to test-point numbers 0 to 14, 100 to
			// 113, and 115. SetInitialState later measures RH_ALOG_V_HW_REV by name.
			m_DiagNodes.Add("RH_ALOG_SMPSU_TEMP" + LogicalIdPostfix, 0);
			m_DiagNodes.Add("RH_ALOG_VMON_P10V" + LogicalIdPostfix, 1);
			m_DiagNodes.Add("RH_ALOG_IMON_P10VSM" + LogicalIdPostfix, 2);
			m_DiagNodes.Add("RH_ALOG_VMON_P6VA" + LogicalIdPostfix, 3);
			m_DiagNodes.Add("RH_ALOG_IMON_P6ASM" + LogicalIdPostfix, 4);
			m_DiagNodes.Add("RH_ALOG_VMON_P6VB" + LogicalIdPostfix, 5);
			m_DiagNodes.Add("RH_ALOG_IMON_P6BSM" + LogicalIdPostfix, 6);
			m_DiagNodes.Add("RH_ALOG_PILOT_TRIG_2" + LogicalIdPostfix, 7);
			m_DiagNodes.Add("RH_ALOG_ABUS_005" + LogicalIdPostfix, 8);
			m_DiagNodes.Add("RH_ALOG_VMON_P5V4A" + LogicalIdPostfix, 9);
			m_DiagNodes.Add("RH_ALOG_VMON_N4V_SM" + LogicalIdPostfix, 10);
			m_DiagNodes.Add("RH_ALOG_VMON_P3V3_MODEM" + LogicalIdPostfix, 11);
			m_DiagNodes.Add("RH_ALOG_DET_ALOG" + LogicalIdPostfix, 12);
			m_DiagNodes.Add("RH_ALOG_FSK_LVL1" + LogicalIdPostfix, 13);
			m_DiagNodes.Add("RH_ALOG_FSK_LVL2" + LogicalIdPostfix, 14);
			m_DiagNodes.Add("RH_ALOG_A_V_TEMP" + LogicalIdPostfix, 100);
			m_DiagNodes.Add("RH_ALOG_TEMP_IF" + LogicalIdPostfix, 101);
			m_DiagNodes.Add("RH_ALOG_IF_TX_VDET1_P" + LogicalIdPostfix, 102);
			m_DiagNodes.Add("RH_ALOG_IF_TX_VDET1_F" + LogicalIdPostfix, 103);
			m_DiagNodes.Add("RH_ALOG_IF_TX_VDET2" + LogicalIdPostfix, 104);
			m_DiagNodes.Add("RH_ALOG_LO1_VDET1" + LogicalIdPostfix, 105);
			m_DiagNodes.Add("RH_ALOG_TX_MOD_ENV" + LogicalIdPostfix, 106);
			m_DiagNodes.Add("RH_ALOG_V_TX_LO_DET" + LogicalIdPostfix, 107);
			m_DiagNodes.Add("RH_ALOG_B_V_TEMP" + LogicalIdPostfix, 108);
			m_DiagNodes.Add("RH_ALOG_IF_RX_VDET1" + LogicalIdPostfix, 109);
			m_DiagNodes.Add("RH_ALOG_LO2_VDET1" + LogicalIdPostfix, 110);
			m_DiagNodes.Add("RH_ALOG_RX_DEMOD_VDET" + LogicalIdPostfix, 111);
			m_DiagNodes.Add("RH_ALOG_IF_TX_VDET2_P" + LogicalIdPostfix, 112);
			m_DiagNodes.Add("RH_ALOG_IF_TX_VDET2_F" + LogicalIdPostfix, 113);
			m_DiagNodes.Add("RH_ALOG_V_HW_REV" + LogicalIdPostfix, 115);

			// Back door latches
			// Register backdoor latches used in configuring the calibration source
			m_IOManager.CreateBackDoorLatch("RH BD_SYNTH_FREQ" + LogicalIdPostfix, null, TestSynthFreq, 0, LatchAddress.AccessType.Write);

			// Register backdoor latches used in FW selftest
			m_IOManager.CreateBackDoorLatch("RH BD_X_A_TX_AT1" + LogicalIdPostfix, delegate (int i) { return DecodeAtten5((uint)m_LatchTxAt1[FAST_X_INDEX, IO_A_INDEX].Value); },
												  delegate (ulong val, int i) { m_LatchTxAt1[FAST_X_INDEX, IO_A_INDEX].LazyWrite(EncodeAtten5((uint)val)); },
												  0, LatchAddress.AccessType.ReadWrite);
			// Each AT1/AT2 back door reads the latch as a step count through DecodeAtten5 and
			// writes lazily through EncodeAtten5. A written 6 becomes code 7 and reads back as 6;
			// a written 9 also becomes code 7 and reads back as 6.
			m_IOManager.CreateBackDoorLatch("RH BD_X_B_TX_AT1" + LogicalIdPostfix, delegate (int i) { return DecodeAtten5((uint)m_LatchTxAt1[FAST_X_INDEX, IO_B_INDEX].Value); },
												  delegate (ulong val, int i) { m_LatchTxAt1[FAST_X_INDEX, IO_B_INDEX].LazyWrite(EncodeAtten5((uint)val)); },
												  0, LatchAddress.AccessType.ReadWrite);
			m_IOManager.CreateBackDoorLatch("RH BD_Y_A_TX_AT1" + LogicalIdPostfix, delegate (int i) { return DecodeAtten5((uint)m_LatchTxAt1[FAST_Y_INDEX, IO_A_INDEX].Value); },
												  delegate (ulong val, int i) { m_LatchTxAt1[FAST_Y_INDEX, IO_A_INDEX].LazyWrite(EncodeAtten5((uint)val)); },
												  0, LatchAddress.AccessType.ReadWrite);
			m_IOManager.CreateBackDoorLatch("RH BD_Y_B_TX_AT1" + LogicalIdPostfix, delegate (int i) { return DecodeAtten5((uint)m_LatchTxAt1[FAST_Y_INDEX, IO_B_INDEX].Value); },
												  delegate (ulong val, int i) { m_LatchTxAt1[FAST_Y_INDEX, IO_B_INDEX].LazyWrite(EncodeAtten5((uint)val)); },
												  0, LatchAddress.AccessType.ReadWrite);
			m_IOManager.CreateBackDoorLatch("RH BD_X_TX_AT2" + LogicalIdPostfix, delegate (int i) { return DecodeAtten5((uint)m_LatchTxAt2[FAST_X_INDEX].Value); },
												  delegate (ulong val, int i) { m_LatchTxAt2[FAST_X_INDEX].LazyWrite(EncodeAtten5((uint)val)); },
												  0, LatchAddress.AccessType.ReadWrite);
			m_IOManager.CreateBackDoorLatch("RH BD_Y_TX_AT2" + LogicalIdPostfix, delegate (int i) { return DecodeAtten5((uint)m_LatchTxAt2[FAST_Y_INDEX].Value); },
												  delegate (ulong val, int i) { m_LatchTxAt2[FAST_Y_INDEX].LazyWrite(EncodeAtten5((uint)val)); },
												  0, LatchAddress.AccessType.ReadWrite);

			// The RX attenuator back doors use the same step-count encoding as the TX ones above.
			m_IOManager.CreateBackDoorLatch("RH BD_X_A_RX_AT1" + LogicalIdPostfix, delegate (int i) { return DecodeAtten5((uint)m_LatchRxAt1[FAST_X_INDEX, IO_A_INDEX].Value); },
												  delegate (ulong val, int i) { m_LatchRxAt1[FAST_X_INDEX, IO_A_INDEX].LazyWrite(EncodeAtten5((uint)val)); },
												  0, LatchAddress.AccessType.ReadWrite);
			m_IOManager.CreateBackDoorLatch("RH BD_X_B_RX_AT1" + LogicalIdPostfix, delegate (int i) { return DecodeAtten5((uint)m_LatchRxAt1[FAST_X_INDEX, IO_B_INDEX].Value); },
												  delegate (ulong val, int i) { m_LatchRxAt1[FAST_X_INDEX, IO_B_INDEX].LazyWrite(EncodeAtten5((uint)val)); },
												  0, LatchAddress.AccessType.ReadWrite);
			m_IOManager.CreateBackDoorLatch("RH BD_Y_A_RX_AT1" + LogicalIdPostfix, delegate (int i) { return DecodeAtten5((uint)m_LatchRxAt1[FAST_Y_INDEX, IO_A_INDEX].Value); },
												  delegate (ulong val, int i) { m_LatchRxAt1[FAST_Y_INDEX, IO_A_INDEX].LazyWrite(EncodeAtten5((uint)val)); },
												  0, LatchAddress.AccessType.ReadWrite);
			m_IOManager.CreateBackDoorLatch("RH BD_Y_B_RX_AT1" + LogicalIdPostfix, delegate (int i) { return DecodeAtten5((uint)m_LatchRxAt1[FAST_Y_INDEX, IO_B_INDEX].Value); },
												  delegate (ulong val, int i) { m_LatchRxAt1[FAST_Y_INDEX, IO_B_INDEX].LazyWrite(EncodeAtten5((uint)val)); },
												  0, LatchAddress.AccessType.ReadWrite);
			m_IOManager.CreateBackDoorLatch("RH BD_X_RX_AT2" + LogicalIdPostfix, delegate (int i) { return DecodeAtten5((uint)m_LatchRxAt2[FAST_X_INDEX].Value); },
												  delegate (ulong val, int i) { m_LatchRxAt2[FAST_X_INDEX].LazyWrite(EncodeAtten5((uint)val)); },
												  0, LatchAddress.AccessType.ReadWrite);
			m_IOManager.CreateBackDoorLatch("RH BD_Y_RX_AT2" + LogicalIdPostfix, delegate (int i) { return DecodeAtten5((uint)m_LatchRxAt2[FAST_Y_INDEX].Value); },
												  delegate (ulong val, int i) { m_LatchRxAt2[FAST_Y_INDEX].LazyWrite(EncodeAtten5((uint)val)); },
												  0, LatchAddress.AccessType.ReadWrite);

			// VVA back doors convert between whole dB and DAC settings through the cal data. A
			// read truncates the dB value to an integer, and GetCalData throws when no M1740A_1
			// cal data is loaded.
			m_IOManager.CreateBackDoorLatch("RH UC_VVA_ATT" + LogicalIdPostfix, delegate (int i) { return (ulong)GetVvaAtten(false); },
												delegate (ulong val, int i) { SetVvaAtten(false, (double)val); },
												0, LatchAddress.AccessType.ReadWrite);

			m_IOManager.CreateBackDoorLatch("RH DC_VVA_ATT" + LogicalIdPostfix, delegate (int i) { return (ulong)GetVvaAtten(true); },
												 delegate (ulong val, int i) { SetVvaAtten(true, (double)val); },
												 0, LatchAddress.AccessType.ReadWrite);

			// These port back doors only store values in m_headConfig. Hardware changes only when
			// BD_PORT_CONFIG is written or SetInitialState applies the stored configuration.
			m_IOManager.CreateBackDoorLatch("RH BD_TX_IF_PORT" + LogicalIdPostfix, delegate (int i) { return (ulong)m_headConfig.txIfPortConfig; },
												  delegate (ulong val, int i) { m_headConfig.txIfPortConfig = (RhIfPortConfig)val; },
												  0, LatchAddress.AccessType.ReadWrite);
			m_IOManager.CreateBackDoorLatch("RH BD_RX_IF_PORT" + LogicalIdPostfix, delegate (int i) { return (ulong)m_headConfig.rxIfPortConfig; },
												  delegate (ulong val, int i) { m_headConfig.rxIfPortConfig = (RhIfPortConfig)val; },
												  0, LatchAddress.AccessType.ReadWrite);
			m_IOManager.CreateBackDoorLatch("RH BD_IF_TARGET" + LogicalIdPostfix, delegate (int i) { return (ulong)m_headConfig.ifTarget; },
												  delegate (ulong val, int i) { m_headConfig.ifTarget = (RhIfTarget)val; },
												  0, LatchAddress.AccessType.ReadWrite);
			m_IOManager.CreateBackDoorLatch("RH BD_TX_LO_PORT" + LogicalIdPostfix, delegate (int i) { return (ulong)m_headConfig.txLoPortConfig; },
												  delegate (ulong val, int i) { m_headConfig.txLoPortConfig = (RhLoPortConfig)val; },
												  0, LatchAddress.AccessType.ReadWrite);
			m_IOManager.CreateBackDoorLatch("RH BD_RX_LO_PORT" + LogicalIdPostfix, delegate (int i) { return (ulong)m_headConfig.rxLoPortConfig; },
												  delegate (ulong val, int i) { m_headConfig.rxLoPortConfig = (RhLoPortConfig)val; },
												  0, LatchAddress.AccessType.ReadWrite);
			m_IOManager.CreateBackDoorLatch("RH BD_TX_PORT" + LogicalIdPostfix, delegate (int i) { return (ulong)m_headConfig.txPortConfig; },
												   delegate (ulong val, int i) { m_headConfig.txPortConfig = (RhTxPortConfig)val; },
												   0, LatchAddress.AccessType.ReadWrite);
			// Writing any value applies the stored configuration in order: TX port first, because
			// it sets the fast indices that the IF port code reads; then IF target without
			// rebuild; then LO port; then IF port with a compensation rebuild. Reads return 0.
			m_IOManager.CreateBackDoorLatch("RH BD_PORT_CONFIG" + LogicalIdPostfix, delegate (int i) { return 0; },
												  delegate (ulong val, int i) { ConfigureTxPort(m_headConfig.txPortConfig); ConfigureIfTarget(m_headConfig.ifTarget, false); ConfigureLoPort(m_headConfig.txLoPortConfig, m_headConfig.rxLoPortConfig); ConfigureIfPort(m_headConfig.txIfPortConfig, m_headConfig.rxIfPortConfig, true); },
												  0, LatchAddress.AccessType.ReadWrite);

			// A read returns the SP4T config latch only when the FPGA maps switches, otherwise 0.
			// A write ignores its value and reruns configureSp4tSwitches, which recomputes the
			// mask from HwRev and the option flags.
			m_IOManager.CreateBackDoorLatch("RH BD_SP4T_HW_CONFIG" + LogicalIdPostfix, delegate (int i) { if (!m_fpgaSupportsMapping) { return 0; }; byte val; m_LatchSp4tConfig.Read(out val); return (ulong)val; },
												  delegate (ulong val, int i) { configureSp4tSwitches(); },
												  0, LatchAddress.AccessType.ReadWrite);
			// Exposes the software remap mask only when the FPGA does not map. In that case a
			// write replaces the mask directly, and it holds until configureSp4tSwitches runs
			// again.
			m_IOManager.CreateBackDoorLatch("RH BD_SP4T_SW_CONFIG" + LogicalIdPostfix, delegate (int i) { return (ulong)(int)(m_fpgaSupportsMapping ? 0 : m_remappedSp4tSwitches); },
												  delegate (ulong val, int i) { if (!m_fpgaSupportsMapping) { m_remappedSp4tSwitches = (Sp4tSwitch)val; } },
												  0, LatchAddress.AccessType.ReadWrite);

			// Writing any value powers the RF section down through SetRfPower(false). Reads return
			// 0.
			m_IOManager.CreateBackDoorLatch("RH BD_RF_POWER_OFF" + LogicalIdPostfix, delegate (int i) { return 0; },
												  delegate (ulong val, int i) { SetRfPower(false); },
												  0, LatchAddress.AccessType.ReadWrite);

			// Read-only because the write delegate is null. The value read is the RfBoardHwRev
			// number.
			m_IOManager.CreateBackDoorLatch("RH BD_BOARD_VERSION_RF" + LogicalIdPostfix, delegate (int i) { return (ulong)m_rfBoardHwRev; },
                                                      null,
                                                      0, LatchAddress.AccessType.ReadWrite);

			// A non-zero write sets AdjustRxIfAttDefault to true and zero sets it to false. Either
			// way, the upconverter attenuation compensation is rebuilt right after.
			m_IOManager.CreateBackDoorLatch("RH BD_ADJ_RX_IF_ATTEN" + LogicalIdPostfix,
											delegate (int i) { return Convert.ToUInt64((m_headConfig.calData as RhRfResponseCalData_M1740A_1).AdjustRxIfAttDefault); },
											delegate (ulong val, int i)
											{
												(m_headConfig.calData as RhRfResponseCalData_M1740A_1).AdjustRxIfAttDefault = val != 0;
												RebuildCompensation();
											},
											0, LatchAddress.AccessType.ReadWrite);

			m_IOManager.CreateBackDoorLatch("RH BD_ENABLE_V6_SIDEBANDS" + LogicalIdPostfix,
											delegate (int i) { return Convert.ToUInt64(m_enableV6SidebandData); },
											delegate (ulong val, int i)
											{
												// The requested flag is stored as written, so a read
												// returns the request rather than what the cal data
												// actually uses.
												m_enableV6SidebandData = (val != 0);
												// For example, HwRev 2 with a non-zero write gives
												// true; HwRev 3 gives false whatever value is
												// written.
												bool useV6SidebandData = m_enableV6SidebandData && (HwRev < 3);
												(m_headConfig.calData as RhRfResponseCalData_M1740A_1).UseV6SidebandData = useV6SidebandData;
											},
											0, LatchAddress.AccessType.ReadWrite);

			// This back door handles missing or other-typed cal data: reads then return 0 and
			// writes are dropped.
			m_IOManager.CreateBackDoorLatch("RH BD_ATT_MOD_OFFSET" + LogicalIdPostfix,
											delegate (int i)
											{
												RhRfResponseCalData_M1740A_1 calData = m_headConfig.calData as RhRfResponseCalData_M1740A_1;
												if (calData == null)
												{
													return 0;
												}
												return (ulong)calData.AttModOffset;
											},
											delegate (ulong val, int i)
											{
												RhRfResponseCalData_M1740A_1 calData = m_headConfig.calData as RhRfResponseCalData_M1740A_1;
												if (calData == null)
												{
													return;
												}
												// The written ulong is narrowed to int before it is
												// stored.
												calData.AttModOffset = (int)val;
											},
											0, LatchAddress.AccessType.ReadWrite);
		}

		/// <summary>
		/// Creates the ADF5355 driver around WritePllRegister and ReadPllRegister, passing 40E6 as
		/// its third argument, and registers PathChanged with LogicalId + 3 as the first argument
		/// when the delegate is set. It then runs base.Build and finally calls SetLed(false, 1, 1,
		/// 1). SetInitialState uses m_pllDrv, so the driver must exist before that runs.
		/// </summary>
		public override void Build(List<string> errorList, HwSystemConfig config)
		{
			// Initialize ADF5355 PLL driver
			m_pllDrv = new ADF5355Driver((reg, val, isLazyWrite) => WritePllRegister(reg, val, isLazyWrite),
										 (reg) => ReadPllRegister(reg), 40E6);

            // set path call back for head monitor ROIC
			SetPathChanged?.Invoke(LogicalId + 3, LogicalId, PathChanged, 1);

			// base initialization
			base.Build(errorList, config);

			// ensure LEDs are off
			SetLed(false, 1, 1, 1);
		}

		/// <summary>
		/// Builds the SP4T remap mask. HwRev below 2 starts from all six SP4T flags and newer
		/// hardware from none; the board option flags are then XORed in, so each option bit toggles
		/// its switch. Example: HwRev 1 with only FilterRx among the options leaves every flag
		/// except FilterRx. The mask is sent to the FPGA only when its version byte is 7 or more.
		/// </summary>
		private void configureSp4tSwitches()
		{
			// Hardware revisions below 2 have all SP4T switches remapped
			Sp4tSwitch engineeringSampleSp4t = (HwRev >= 2) ? 0 : Sp4tSwitch.TxX | Sp4tSwitch.TxY | Sp4tSwitch.FilterTx | Sp4tSwitch.FilterRx | Sp4tSwitch.FilterTx_RxOut | Sp4tSwitch.FilterRx_TxOut;

			Sp4tSwitch optionsSp4t = (Sp4tSwitch)boardInfo.OptionFlags;

			//  XOR the configuration option flags with the engineering sample SP4T config.
			m_remappedSp4tSwitches = engineeringSampleSp4t;
			m_remappedSp4tSwitches ^= optionsSp4t;

			// Enable Mapping?
			byte FpgaVersion;
			// Only the low byte of the version is compared, so version 6 leaves
			// m_fpgaSupportsMapping false and mapping is done in software.
			m_LatchFpgaVer.Read(out FpgaVersion);
			m_fpgaSupportsMapping = (FpgaVersion & 0xff) >= 7;

			// lets configure and send it!
			if (m_fpgaSupportsMapping)
			{
				m_LatchSp4tConfig.Write((byte)m_remappedSp4tSwitches);
			}
		}

		/// <summary>
		/// Builds the full latch name as "RH " + name + "_" + LogicalId. For head 2, "EN_N12"
		/// becomes "RH EN_N12_2".
		/// </summary>
		private Latch GetRhLatch(string latchName)
		{
			string LogicalIdPostfix = "_" + LogicalId.ToString();
			return GetLatch("RH " + latchName + LogicalIdPostfix);
		}

		/// <summary>
		/// Initialize all latches which control path state
		/// </summary>
		public override void SetInitialState()
		{
			// configure custom SP4T after reset/power cycle before any communication to the switches
            configureSp4tSwitches();

            // Sets m_txIndex and m_rxIndex before any path code runs, because GetFastIndex and
            // SetRfIoBlock read them.
            ConfigureTxPort(m_headConfig.txPortConfig);

            // get RF HW revision
			if (HwRev >= 3)
			{
				string LogicalIdPostfix = "_" + LogicalId.ToString();

				// configure interface revision from voltage
				string HwRevDiag = "RH_ALOG_V_HW_REV" + LogicalIdPostfix;
				// The test point is measured twice. The first result is not kept; only the second
				// reading decides the revision.
				MeasureTestPoint(HwRevDiag);

				double voltage = MeasureTestPoint(HwRevDiag);

				// A reading below 0.05 V gives RF_015_1 and a reading between 0.45 and 0.55 V
				// gives RF_015_2. For example, 0.30 V matches neither window and leaves the field
				// unchanged.
				if (voltage < 0.05)
				{
					m_rfBoardHwRev = RfBoardHwRev.RF_015_1;
				}
				else if (voltage > 0.45 && voltage < 0.55)
				{
					m_rfBoardHwRev = RfBoardHwRev.RF_015_2;
				}
			}

			// Start deferred command list
			DeferStart(m_LatchTx0All);
			// Deferral is opened on every path-related latch, so the switch-off writes and default
			// paths below are applied as one update by the matching DeferEnd calls.
			DeferStart(m_LatchTx1All);
			DeferStart(m_LatchRx0All);
			// The ADMV1013 and ADMV1014 registers opened here stay deferred through both converter
			// init loops and are closed only after them.
			DeferStart(m_LatchCtrlAll,
					   m_LatchUcLoAmpI, m_LatchUcLoAmpQ, m_LatchUcOffAdjI, m_LatchUcOffAdjQ, m_LatchUcQuad,
					   m_LatchDcQuad, m_LatchDcLoAmpPhAdj, m_LatchDcMixer, m_LatchDcIfAmp, m_LatchDcIfBbAmp, m_LatchDcBbAmpAgc,
					   m_LatchGpio1, m_LatchGpio2);

			// Turn all switches off
			m_LatchTx0All[FAST_X_INDEX].Write(0);
			m_LatchTx0All[FAST_Y_INDEX].Write(0);
			m_LatchTx1All[FAST_X_INDEX].Write(0);
			m_LatchTx1All[FAST_Y_INDEX].Write(0);
			m_LatchRx0All[FAST_X_INDEX].Write(0);
			m_LatchRx0All[FAST_Y_INDEX].Write(0);
			// CONTROL_ALL is written back with its current value rather than zeroed.
			m_LatchCtrlAll.Read(out uint ctrlAllVal);
			m_LatchCtrlAll.Write(ctrlAllVal);
			m_LatchGpio1.Write(0);
			m_LatchGpio2.Write(0);
			m_LatchIocon1.Write(0);
			m_LatchIodir1.Write(0);
			m_LatchIocon2.Write(0);
			m_LatchIodir2.Write(0);

			// Trigger configuration
			m_LatchTxRxLoopLoDetCtrl.Write(SW_TX_RX_LOOP_BACK_LO_DET);
			// Loop-back 2 and the main loop-back start off with the LO detector selected.
			// Triggering starts in software mode, selecting X, with default polarity and the
			// serial trigger as an input.
			m_LatchTxRxLoop2Ctrl.Write(SW_TX_RX_LOOP_BACK_2_OFF);
			m_LatchTxRxLoopCtrl.Write(SW_TX_RX_LOOP_BACK_OFF);
			m_LatchTrigMode.Write(TRIG_MODE_SW);
            m_LatchTrigPolarity.Write(TRIG_POLARITY_DEFAULT);
			m_LatchTrigSel.Write(TRIG_SEL_X);
			m_LatchSTrigDir.Write(S_TRIG_DIR_IN);
			m_LatchSTrigOutMode.Write(S_TRIG_OUT_MODE_SW);
			m_LatchSTrigOutVal.Write(0);

			// Set the front panel LEDs (DS13, DS14) to white
			m_LatchLedDs13B.Write(1);
			m_LatchLedDs13G.Write(1);
			m_LatchLedDs13R.Write(1);
			m_LatchLedDs14B.Write(1);
			m_LatchLedDs14G.Write(1);
			m_LatchLedDs14R.Write(1);

			// Zero switches default RF paths (TX: Source->A, RX: Source->B)
			SetRfPath(FsState.TxPhys, IO_A_INDEX, IoBlockPath.TxOff, 30.0, 30.0, RhHwSettings_M1740A.Filter.None);
			// SetRfPath updates the block markers through SetBlockStatus. The marker for the side
			// just configured (TX for the TxOff calls, RX for the RxOff calls) is reset to -1, so
			// that side has no selected block after initialisation.
			m_currentTxBlock = -1;

			// The same TxOff state is written to the Y copy of block A, because RxPhys makes Y the
			// primary copy.
			SetRfPath(FsState.RxPhys, IO_A_INDEX, IoBlockPath.TxOff, 30.0, 30.0, RhHwSettings_M1740A.Filter.None);
			m_currentTxBlock = -1;

			// Block B gets RxOff on both copies. RxOff counts as an RX path, so SetRfPath also
			// sets RX routing, RX AT2 and no RX feedback filter.
			SetRfPath(FsState.TxPhys, IO_B_INDEX, IoBlockPath.RxOff, 30.0, 30.0, RhHwSettings_M1740A.Filter.None);
			m_currentRxBlock = -1;

			SetRfPath(FsState.RxPhys, IO_B_INDEX, IoBlockPath.RxOff, 30.0, 30.0, RhHwSettings_M1740A.Filter.None);
			m_currentRxBlock = -1;

			// Zero switches default IF paths (TX: IF1, RX: IF2.  TX/RX: C Port)
			SetIfPath(FsState.TxPhys, true, false, 31.75, false);
			// The four calls cover both copies of the TX and RX IF paths with normal I/Q and 31.75
			// dB (code 127). Passing enableTxIf false turns TX SW2 off.
			SetIfPath(FsState.RxPhys, true, false, 31.75, false);
			SetIfPath(FsState.TxPhys, false, false, 31.75, false);
			SetIfPath(FsState.RxPhys, false, false, 31.75, false);

			// Zero switches default LO paths (Source->CW Calibrator)
			SetLoPath(true, false, 31.5);
			// Both LO paths start undivided at 31.5 dB, which SetLoPath writes as code 63.
			SetLoPath(false, false, 31.5);

			// Zero all DACs
			m_LatchTrigDacReset.Write(1);
			m_LatchTrigDacReset.Write(1);
			m_LatchTrigDacRefEnable.Write(1);
			// 0xf goes to each DAC's power-down field, then all four channel values are zeroed.
			m_LatchTrigDacPwrDwn.Write(0xf);
			m_LatchTrigDac.Write(0);
			m_LatchTrigDacValB.Write(0);
			m_LatchTrigDacValC.Write(0);
			m_LatchTrigDacValD.Write(0);

			m_LatchVvaDacReset.Write(1);
			m_LatchVvaDacReset.Write(1);
			m_LatchVvaDacRefEnable.Write(1);
			m_LatchVvaDacPwrDwn.Write(0xf);
			m_LatchVvaDacValA.Write(0);
			m_LatchVvaDacValB.Write(0);
			m_LatchVvaDacValC.Write(0);
			m_LatchVvaDacValD.Write(0);

			// Initialize trigger out delay to 100ns
			m_LatchSigDelay_0.Write(10);

			// The trigger out to trigger sync signal should be set to 120ns when static/Level sensitive NOT at calibration time
			// Otherwise if in static mode (Level or Edge sensitive) then at calibration time, this value should be set to 0
			m_LatchSigDelay_1.Write(12);

            // The sync signal to pilot trigger out delay should be set to 160ns when static/Level sensitive NOT at calibration time
            // Otherwise if in static mode (Level or Edge sensitive) then at calibration time, this value should be set to 0
            m_LatchSigDelay_2.Write(16);

			// Applies the stored head configuration after the switch defaults. ConfigureIfPort is
			// told not to rebuild compensation here.
			ConfigureIfTarget(m_headConfig.ifTarget, false);
			ConfigureIfPort(m_headConfig.txIfPortConfig, m_headConfig.rxIfPortConfig, false);
			ConfigureLoPort(m_headConfig.txLoPortConfig, m_headConfig.rxLoPortConfig);
			// ConfigureTxPort runs again after the IF and LO setup, with the same stored value as
			// at the start of the method.
			ConfigureTxPort(m_headConfig.txPortConfig);

            // Set the head to TX-only mode
			SetTxMode(RhTxMode.Tx, false);

			// End deferred command list
			DeferEnd(true, m_LatchTx0All);
			DeferEnd(true, m_LatchTx1All);
			DeferEnd(true, m_LatchRx0All);
			// Only these CONTROL_ALL and GPIO latches close here. The converter registers opened
			// together with them stay deferred until the end of the method.
			DeferEnd(true, m_LatchCtrlAll, m_LatchGpio1, m_LatchGpio2);

			// Initialize channels after setting RF path (ADMV1013C will be at least (not all-)off in loss-less state, ensures protection from power)
			int tryCountMax = 3, tryCount = 0;
			// Up to three attempts. Each attempt pulses the reset pair low then high with 1 ms
			// sleeps, rewrites the registers, powers the chip up, and checks that two bits read
			// back as written.
			bool initialized = false;
			do
			{
				// tryCount counts attempts starting from 1, and the loop exits early through break
				// once the readback matches.
				tryCount++;

				// Reset upconverter
				InitLatchPair(m_LatchTxModRst, 0);
				Thread.Sleep(1);
				InitLatchPair(m_LatchTxModRst, 1);
				Thread.Sleep(1);

				// Apply parity for correctness
				DeferStart(m_LatchUcSpi, m_LatchUcAlarmMask, m_LatchUcEnable);
				// Each register is read and written back unchanged while its group is deferred.
				m_LatchUcSpi.Read(out byte latchUcSpiVal);
				m_LatchUcSpi.Write(latchUcSpiVal);

				m_LatchUcAlarmMask.Read(out byte latchUcAlarmMaskVal);
				m_LatchUcAlarmMask.Write(latchUcAlarmMaskVal);

				m_LatchUcEnable.Read(out byte latchUcEnableVal);
				m_LatchUcEnable.Write(latchUcEnableVal);

				m_LatchUcLoAmpI.Read(out byte latchUcLoAmpIVal);
				m_LatchUcLoAmpI.Write(latchUcLoAmpIVal);

				m_LatchUcLoAmpQ.Read(out byte latchUcLoAmpQVal);
				m_LatchUcLoAmpQ.Write(latchUcLoAmpQVal);

				m_LatchUcOffAdjI.Read(out byte latchUcOffAdjIVal);
				m_LatchUcOffAdjI.Write(latchUcOffAdjIVal);

				m_LatchUcOffAdjQ.Read(out byte latchUcOffAdjQVal);
				m_LatchUcOffAdjQ.Write(latchUcOffAdjQVal);

				m_LatchUcQuad.Read(out byte latchUcQuadVal);
				m_LatchUcQuad.Write(latchUcQuadVal);

				// Power up TX chips
				m_LatchUcSpiParityEn.Write(0);
				// Zero clears the alarm mask and each power-down bit. The mixer IF enable and
				// detector enable are set to 1.
				m_LatchUcAlarmMask.Write(0);
				m_LatchUcChip2Pdn.Write(0);
				m_LatchUcChip1Pdn.Write(0);
				m_LatchUcQuadPdn.Write(0);
				m_LatchUcQuadBgPdn.Write(0);
				m_LatchUcQuadIbiasPdn.Write(0);
				m_LatchUcBgPdn.Write(0);
				m_LatchUcMixerIfEn.Write(0x1);
				m_LatchUcDetEn.Write(0x1);

				// Note - The following Vva temp comp is only needed for ADMV1013 3V VVA control
				if (m_LatchUcSpiRev.Value == ADMV1013_REV_PROD)
				{
					// Temperature compensation is enabled only for the production revision; for
					// other revisions the flag keeps its default of false.
					m_useUcVvaTempComp = true;
					m_LatchUcVvaTempComp.Write(0x00FA00);
				}

				// The forced close pushes the group to hardware before the readback check below.
				DeferEnd(true, m_LatchUcSpi, m_LatchUcAlarmMask, m_LatchUcEnable);

				// Done once the power-down and enable bits read back as written
				if (m_LatchUcBgPdn.Value == 0 && m_LatchUcMixerIfEn.Value == 1)
				{
					initialized = true;
					break;
				}
			} while (tryCount < tryCountMax);

			// A failed upconverter start is only logged, and initialisation continues with the
			// downconverter.
			if (!initialized)
			{
				PhysicsTrace.Trace(TraceEventType.Error, "Unable to initialize M1740A Upconverter after 3 tries");
			}

			// Set default calibrator "dither" values (required if calibrator is used as source - it is enabled on each retune)
			m_LatchUcLoAmpPhAdjFineI.Value = 0x20;
			// By name these fields belong to LO_AMP_I/Q and OFF_ADJ_I/Q, which are still deferred
			// from the start of the method. Each group sets several fields and ends with one
			// Write; the parent registers are applied at the final DeferEnd.
			m_LatchUcLoAmpMixerVgateI.Value = 0x51;
			m_LatchUcLoAmpPhAdjFineQ.Write(0x20);
			m_LatchUcOffAdjIp.Value = 0;
			m_LatchUcOffAdjIn.Value = 0;
			m_LatchUcOffAdjQp.Value = 0;
			m_LatchUcOffAdjQn.Write(0);

			// Out of reset, zero DC offset writes
			m_LatchUcQuadSeMode.Value = 0xc;
			m_LatchUcQuadAmpAtt.Value = 0;
			m_LatchUcQuadFilters.Write(0x0);

			// Initialize RX channel
			tryCount = 0;
			// The counter and flag are reset so the downconverter gets its own three attempts.
			initialized = false;
			do
			{
				tryCount++;

				// Reset downconverter
				InitLatchPair(m_LatchRxDemodRst, 0);
				Thread.Sleep(1);
				InitLatchPair(m_LatchRxDemodRst, 1);
				Thread.Sleep(1);

				// Apply parity for correctness
				DeferStart(m_LatchDcSpi, m_LatchDcAlarmMask, m_LatchDcEnable);
				// Same read-and-rewrite pattern as the upconverter, applied to nine ADMV1014
				// registers.
				m_LatchDcSpi.Read(out byte latchDcSpiVal);
				m_LatchDcSpi.Write(latchDcSpiVal);

				m_LatchDcAlarmMask.Read(out byte latchDcAlarmMaskVal);
				m_LatchDcAlarmMask.Write(latchDcAlarmMaskVal);

				m_LatchDcEnable.Read(out byte latchDcEnableVal);
				m_LatchDcEnable.Write(latchDcEnableVal);

				m_LatchDcQuad.Read(out byte latchDcQuadVal);
				m_LatchDcQuad.Write(latchDcQuadVal);

				m_LatchDcLoAmpPhAdj.Read(out byte latchDcLoAmpPhAdjVal);
				m_LatchDcLoAmpPhAdj.Write(latchDcLoAmpPhAdjVal);

				m_LatchDcMixer.Read(out byte latchDcMixerVal);
				m_LatchDcMixer.Write(latchDcMixerVal);

				m_LatchDcIfAmp.Read(out byte latchDcIfAmpVal);
				m_LatchDcIfAmp.Write(latchDcIfAmpVal);

				m_LatchDcIfBbAmp.Read(out byte latchDcIfBbAmpVal);
				m_LatchDcIfBbAmp.Write(latchDcIfBbAmpVal);

				m_LatchDcBbAmpAgc.Read(out byte latchDcBbAmpAgcVal);
				m_LatchDcBbAmpAgc.Write(latchDcBbAmpAgcVal);

				// Power up RX chips
				m_LatchDcSpiParityEn.Write(0);
				m_LatchDcAlarmMask.Write(0);
				m_LatchDcIbiasPdn.Write(0);
				m_LatchDcIfAmpPdn.Write(0);
				m_LatchDcQuadPdn.Write(0);
				m_LatchDcQuadBgPdn.Write(0);
				m_LatchDcBbAmpPdn.Write(0);
				m_LatchDcQuadIbiasPdn.Write(0);
				m_LatchDcBgPdn.Write(0);
				// AGC mode 3 is the value that the retry check below expects to read back.
				m_LatchDcAgcModeP1dbComp.Write(3);
				m_LatchDcDetEn.Write(0x1);

				if (m_LatchDcSpiRev.Value == ADMV1014_REV_PROD)
				{
					// Written only for the production revision. No flag is kept, because SetAtten
					// has no RX temperature-compensation write.
					m_LatchDcVvaTempComp.Write(0x0727C);
				}

				DeferEnd(true, m_LatchDcSpi, m_LatchDcAlarmMask, m_LatchDcEnable);

				// Done once the power-down and AGC mode bits read back as written
				if (m_LatchDcBgPdn.Value == 0 && m_LatchDcAgcModeP1dbComp.Value == 3)
				{
					initialized = true;
					break;
				}
			} while (tryCount < tryCountMax);

			// A failed downconverter start is only logged, like the upconverter case.
			if (!initialized)
			{
				PhysicsTrace.Trace(TraceEventType.Error, "Unable to initialize M1740A Downconverter after 3 tries");
			}

			// Out of reset, zero DC offset writes
			m_LatchDcQuadSeMode.Value = 0xc;
			m_LatchDcQuadAmpAtt.Value = 0;
			m_LatchDcQuadFilters.Write(0x0);

			// Set default calibrator "dither" values (required if calibrator is used as source - it is enabled on each retune)
			m_LatchDcLoAmpPhAdjFineI.Value = 0x20;
			m_LatchDcLoAmpPhAdjFineQ.Write(0x20);
			// These fields sit under the MIXER, IF_AMP, IF_BB_AMP and BB_AMP_AGC registers by
			// name, which are still deferred and are applied with the closing DeferEnd below.
			m_LatchDcMixerVgate.Value = 0x6c;
			m_LatchDcMixerDetProg.Write(0x08);
			m_LatchDcIfAmpCoarseGainI.Value = 0;
			m_LatchDcIfAmpFineGainQ.Value = 0;
			m_LatchDcIfAmpFineGainI.Write(0);
			m_LatchDcIfBbAmpCoarseGainQ.Value = 0;
			m_LatchDcIfBbAmpOffQ.Value = 0;
			m_LatchDcIfBbAmpOffI.Write(0);
			m_LatchDcBbAmpAgcRef.Value = 0x7;
			m_LatchDcBbAmpAgcRefGen.Value = 0x2;
			m_LatchDcBbAmpAgcGainCtrl.Value = 0;
			m_LatchDcBbAmpAgcLowCommModeEn.Write(0);

			// End deferred command list
			DeferEnd(true, m_LatchUcLoAmpI, m_LatchUcLoAmpQ, m_LatchUcOffAdjI, m_LatchUcOffAdjQ, m_LatchUcQuad,
					 m_LatchDcQuad, m_LatchDcLoAmpPhAdj, m_LatchDcMixer, m_LatchDcIfAmp, m_LatchDcIfBbAmp, m_LatchDcBbAmpAgc);

			// Turn off the cal source for head selftest
			EnableCalibrationSource(false);

			// Initialize PLL configuration
			m_pllDrv.Initialize();
			// The PLL is initialised and then set to 0 Hz, the value SetCalibrationFrequency
			// treats as off.
			m_pllDrv.SetFrequency(0);
		}


		/// <summary>
		/// Start "deferred" write mode - All changes to "deferred" latches will be stored in shadow latches,
		/// however the changes will not be applied to the physical latches until DeferedEnd is called
		/// </summary>
		/// <param name="latches">Latches which should be deferred</param>
		private void DeferStart(params Latch[] latches)
		{
			// Opens each latch with control code 0. Writes made after this are held until DeferEnd
			// closes the same latch.
			for (int idx = 0; idx < latches.Length; idx++)
			{
				latches[idx].Ctrl(LATCH_CTRL_OPEN_DEFER);
			}
		}

		/// <summary>
		/// End "deferred" write more - This will apply any changes which have been written to
		/// the shadow latches to the physical latches.  This is done in an atomic fasion.
		/// </summary>
		/// <param name="forceUpdate">Force the IOManager to apply the changes immediately</param>
		/// <param name="latches">Latches which should be deferred</param>
		private void DeferEnd(bool forceUpdate, params Latch[] latches)
		{
			// forceUpdate selects code 2, which applies the changes now, over code 1, which
			// applies them lazily.
			int closeMode = forceUpdate ? LATCH_CTRL_CLOSE_WRITE : LATCH_CTRL_CLOSE_LAZY;
			for (int idx = 0; idx < latches.Length; idx++)
			{
				latches[idx].Ctrl(closeMode);
			}
		}

		/// <summary>
		/// Initialize a latch pair
		/// </summary>
		/// <param name="latchPair">Pair of latches (low index = tx, high index = rx)</param>
		/// <param name="txValue">Initial value of tx latch</param>
		/// <param name="rxValue">Initial value of rx latch</param>
		/// <param name="isTx">True if this is a tx latch (ignored if useFastSwitching == true)</param>
		/// <param name="useFastSwitching">If true then both entries in the latch pair will be initialized</param>
		private void InitLatchPair(Latch[] latchPair, int txValue, int rxValue, bool isTx, bool useFastSwitching = false)
		{
			// Without fast switching both copies get one value, chosen by isTx. For example, isTx
			// false with txValue 0 and rxValue 1 writes 1 to both X and Y.
			if (!useFastSwitching)
			{
				int val = isTx ? txValue : rxValue;
				txValue = val;
				rxValue = val;
			}

			// Both writes are immediate Write calls, not lazy writes.
			latchPair[FAST_X_INDEX].Write(txValue);
			latchPair[FAST_Y_INDEX].Write(rxValue);
		}

		/// <summary>
		/// Initialize a latch pair (no fast switching)
		/// </summary>
		/// <param name="latchPair">Pair of latches (low index = tx, high index = rx)</param>
		/// <param name="txrxValue">Initial latch pair value</param>
		private void InitLatchPair(Latch[] latchPair, int txrxValue)
		{
			// Passes the same value for TX and RX with isTx false, so both copies receive
			// txrxValue.
			InitLatchPair(latchPair, txrxValue, txrxValue, false, false);
		}

		/// <summary>
		/// On power-up the supply is enabled before the base power-up. On power-down the base runs
		/// first and the supply is cut afterwards. Both directions wait 500 ms for the supplies.
		/// </summary>
		public override void SetRfPower(bool powerUp)
		{
			if (powerUp)
			{
				// enable power
				m_LatchPwr4VEn.Write(1);

				// delay a half second for power supplies to settle
				Thread.Sleep(500);
				// The base power-up runs only after the 500 ms wait, once the supply has settled.
				base.SetRfPower(true);
			}
			else
			{
				base.SetRfPower(false);

				// disable power
				m_LatchPwr4VEn.Write(0);

				// delay a half second for power supplies to settle
				Thread.Sleep(500);

				// Rewrite "control all" latch to ensure FPGA drivers are properly reset after voltage is applied
				// We don't clear latches in this function so that the value is returned to its desired state
				m_LatchCtrlAll.Read(out uint ctrlAll);
				m_LatchCtrlAll.Write(ctrlAll);
			}
		}

		/// <summary>
		/// Selects this head's path with no callback, runs base late initialisation, then loads the
		/// trigger DAC levels: 6144 for ASK and 32768 for both FSK channels.
		/// </summary>
		public override void LateInit(List<string> errorList)
		{
			// select the RF path
			SetPath(LogicalId, null, true);

			// do standard stuff
			base.LateInit(errorList);


            // Setup trigger DACs

            // set the TX trigger level
            double txTrigDacValue = 6144;

            // set FSK1 and FSK2 DAC, 3.3V is half of 65535 = 2^16
            double fsk1DacValue = 32768;
		    // Levels are held as doubles and cast to uint; 32768 is exactly half of the 16-bit
		    // range.
		    double fsk2DacValue = 32768;

		    // ASK goes to the base SetTriggerDac; FSK1 and FSK2 go to DAC channels C and D.
		    SetTriggerDac(RhTrigDacType.TrigDacAsk, (uint) txTrigDacValue);
		    SetTriggerDac(RhTrigDacType.TrigDacFsk1, (uint) fsk1DacValue);
		    SetTriggerDac(RhTrigDacType.TrigDacFsk2, (uint) fsk2DacValue);
		}

		/// <summary>
		/// Returns the mode stored when the SetPath callback in SetTxModeForced last ran, not the
		/// mode most recently requested.
		/// </summary>
		public override RhTxMode GetTxMode()
		{
			return m_rhTxMode;
		}

		/// <summary>
		/// Set the head to a given TX/RX mode
		/// </summary>
		/// <param name="mode">mode</param>
		/// <param name="isUsingBlankingTrigger">Whether the X trigger is configured for hardware blanking</param>
		public override void SetTxModeForced(RhTxMode mode, bool forceMove, bool isUsingBlankingTrigger)
		{
			// Defaults are TX select and default polarity. Only Rx mode clears isTx, and only the
			// S_TRIG source inverts polarity.
			bool isTx = true;
			int trigPolarity = TRIG_POLARITY_DEFAULT;

			// A Tx-only port configuration forces TxRx mode whatever mode was requested.
			if (m_headConfig.txPortConfig == RhTxPortConfig.Tx)
			{
				mode = RhTxMode.TxRx;
			}

			// TxRx and any other unlisted mode leave TriggerSource as it is.
			switch (mode)
			{
				case RhTxMode.Tx:
					TriggerSource = TRIG_MODE_SW;
					break;

				case RhTxMode.Rx:
					TriggerSource = TRIG_MODE_SW;
					isTx = false;
					break;

				case RhTxMode.TrigSig:
					// TrigSig keeps the TriggerSource set from outside and inverts polarity only
					// when that source is TRIG_MODE_S_TRIG.
					if (TriggerSource == TRIG_MODE_S_TRIG)
					{
						trigPolarity = TRIG_POLARITY_INVERT;
					}
					break;

				case RhTxMode.TrigConn:
					TriggerSource = TRIG_MODE_HW1;
					break;
			}

			// The latch writes run inside SetPath for this head, with forceMove passed through.
			// isUsingBlankingTrigger is not read.
			SetPath(LogicalId, () =>
			{
				// LEDs are updated from the mode captured by the lambda, before m_rhTxMode
				// changes.
				SetPortStatus(mode);

				// The Tx-port check is repeated inside the callback, where it also forces isTx
				// back to true.
				if (m_headConfig.txPortConfig == RhTxPortConfig.Tx)
				{
					isTx = true;
					mode = RhTxMode.TxRx;
				}

                m_LatchTrigMode.LazyWrite(TriggerSource);
                m_LatchTrigSel.LazyWrite(isTx ? TRIG_SEL_X : TRIG_SEL_Y);
                m_LatchTrigPolarity.LazyWrite(trigPolarity);

                m_rhTxMode = mode;
			}, forceMove);
		}

        /// <summary>
        /// Controls the SMA trigger outputs
        /// </summary>
        /// <param name="mode">Operation mode</param>
        /// <param name="isUsingBlankingTrigger">Currently ignored</param>
        public override void SetTxMode(RhTxMode mode, bool isUsingBlankingTrigger)
        {
            // Same as SetTxModeForced with forceMove false.
            SetTxModeForced(mode, false, isUsingBlankingTrigger);
        }

        /// <summary>
        /// Turns off the front panel LEDS and sets them according to the RF configuration for the indicated mode
        /// </summary>
        /// <param name="mode">Operation mode</param>
        private void SetPortStatus(RhTxMode mode)
		{
			// ledState picks the LED: true when the active block is A, false for B. The colour
			// bits give blue for Tx, green for Rx and red plus blue for the trigger modes.
			bool ledState;
			byte ledG = 0, ledR = 0, ledB = 0;

			switch (mode)
			{
				// Modes not listed here leave the LEDs untouched.
				default:
					return;

				case RhTxMode.Tx:
					if (m_currentTxBlock == -1)
					{
						return; // shouldn't be possible
					}
					ledState = (m_currentTxBlock == IO_A_INDEX);
					ledB = 1;
					break;

				case RhTxMode.Rx:
					if (m_currentRxBlock == -1)
					{
						return; // shouldn't be possible
					}

					ledState = (m_currentRxBlock == IO_A_INDEX);
					ledG = 1;
					break;

				// The trigger modes need TX and RX on the same, defined block; otherwise the LEDs
				// are left alone.
				case RhTxMode.TrigSig:
				case RhTxMode.TrigConn:
					if (m_currentTxBlock != m_currentRxBlock || m_currentTxBlock == -1)
					{
						return; // shouldn't happen, TX/RX are paired in these modes
					}

					ledState = (m_currentTxBlock == IO_A_INDEX);
					ledR = ledB = 1;
					break;

				// TxRx writes blue to the TX block's LED, then green to the RX block's LED. When
				// both are the same block, the second write is the one that remains.
				case RhTxMode.TxRx:
					// turn off the "other" leds (this path will be taken when switching between the above modes)
					if (m_currentTxBlock != -1)
					{
						SetLed(m_currentTxBlock == IO_A_INDEX, 0, 0, 1);
					}

					if (m_currentRxBlock == -1)
					{
						return; // shouldn't happen, TX/RX are paired in these modes
					}

					ledState = (m_currentRxBlock == IO_A_INDEX);
					ledG = 1;
					break;
			}

			SetLed(ledState, ledR, ledG, ledB);
		}

		/// <summary>
		/// Configure the RF path
		/// </summary>
		/// <param name="path">Tx/Rx path configuration</param>
		public override void ConfigureTxPath(RhPathConfig path)
		{
			// Only the Local path configuration is accepted; any other value throws.
			if (path != RhPathConfig.Local)
			{
				throw new Exception("Unsupported TX path configuration");
			}
		}

		public override void ConfigureRxPath(RhPathConfig path)
		{
			if (path != RhPathConfig.Local)
			{
				throw new Exception("Unsupported RX path configuration");
			}
		}

		/// <summary>
		/// Configure the RF port
		/// </summary>
		/// <param name="config">Tx/Rx port configuration</param>
		public override void ConfigureTxPort(RhTxPortConfig config)
		{
			// Tx puts both logical sides on the X copy; TxRx puts TX on X and RX on Y. Other
			// values throw before m_headConfig is changed.
			switch (config)
			{
				case RhTxPortConfig.Tx:
					m_txIndex = FAST_X_INDEX;
					m_rxIndex = FAST_X_INDEX;
					break;

				case RhTxPortConfig.TxRx:
					m_txIndex = FAST_X_INDEX;
					m_rxIndex = FAST_Y_INDEX;
					break;

				default:
					throw new Exception("Unsupported TX port configuration");
			}

			m_headConfig.txPortConfig = config;
		}

		/// <summary>
		/// The public overload always rebuilds compensation.
		/// </summary>
		public override void ConfigureIfTarget(RhIfTarget config)
		{
			ConfigureIfTarget(config, true);
		}

		/// <summary>
		/// Writes no latch. It stores the target and, if asked, rebuilds the upconverter
		/// attenuation compensation.
		/// </summary>
		public void ConfigureIfTarget(RhIfTarget config, bool updateCompensation)
		{
			m_headConfig.ifTarget = config;
			if (updateCompensation)
			{
				RebuildCompensation();
			}
		}

		public override void ConfigureIfPort(RhIfPortConfig txConfig, RhIfPortConfig rxConfig)
		{
			ConfigureIfPort(txConfig, rxConfig, true);
		}

		/// <summary>
		/// The TX side sets SW2 and SW4 on both fast copies and the shared SW3 and SW5; Loop is
		/// accepted only when rxConfig is also Loop. The RX side sets SW2, SW4 and the per-copy
		/// SW3. An unsupported RX value throws after the TX switches have already been written
		/// lazily.
		/// </summary>
		public void ConfigureIfPort(RhIfPortConfig txConfig, RhIfPortConfig rxConfig, bool updateCompensation)
		{
			// configure TX IF path
			switch (txConfig)
			{
				// IF only: SW2 on, SW3 to IF, SW4 to TX, SW5 to TX.
				case RhIfPortConfig.IfOnly:
					InitLatchPair(m_LatchIfTxSw2, SW_IF_TX_SW2_ON);
					m_LatchIfTxSw3.LazyWrite(SW_IF_TX_SW3_IF);
					InitLatchPair(m_LatchIfTxSw4, SW_IF_TX_SW4_TX);
					m_LatchIfTxSw5.LazyWrite(SW_IF_TX_SW5_TX);
					break;

				// Combined IF/LO output: SW3 at IF_LO and SW4 at TXRX.
				case RhIfPortConfig.IfLoCombined:
					InitLatchPair(m_LatchIfTxSw2, SW_IF_TX_SW2_ON);
					m_LatchIfTxSw3.LazyWrite(SW_IF_TX_SW3_IF_LO);
					InitLatchPair(m_LatchIfTxSw4, SW_IF_TX_SW4_TXRX);
					m_LatchIfTxSw5.LazyWrite(SW_IF_TX_SW5_TX);
					break;

				// TX and RX combined: SW3 at IF, SW4 at TXRX and SW5 to LOOP.
				case RhIfPortConfig.TxRxCombined:
					InitLatchPair(m_LatchIfTxSw2, SW_IF_TX_SW2_ON);
					m_LatchIfTxSw3.LazyWrite(SW_IF_TX_SW3_IF);
					InitLatchPair(m_LatchIfTxSw4, SW_IF_TX_SW4_TXRX);
					m_LatchIfTxSw5.LazyWrite(SW_IF_TX_SW5_LOOP);
					break;

				case RhIfPortConfig.Loop:
					if (rxConfig != RhIfPortConfig.Loop)
					{
						throw new Exception("Unsupported IF port configuration");
					}

					// Loop turns SW2 off on both copies; SW4 and SW5 take their loop positions.
					InitLatchPair(m_LatchIfTxSw2, SW_IF_TX_SW2_OFF);
					m_LatchIfTxSw3.LazyWrite(SW_IF_TX_SW3_IF);
					InitLatchPair(m_LatchIfTxSw4, SW_IF_TX_SW4_TXRX);
					m_LatchIfTxSw5.LazyWrite(SW_IF_TX_SW5_LOOP);
					break;

				default:
					throw new Exception("Unsupported IF port configuration");
			}

			// configure RX IF path
			switch (rxConfig)
			{
				case RhIfPortConfig.IfOnly:
				case RhIfPortConfig.TxRxCombined:
					m_LatchIfRxSw2.LazyWrite(SW_IF_RX_SW2_IF);
					// The split uses the TX IF setting stored in m_headConfig, not txConfig. With
					// separate TX and RX indices and TxRxCombined stored, the TX copy of SW3 goes
					// to TX and the RX copy to RX.
					if (m_txIndex != m_rxIndex && m_headConfig.txIfPortConfig == RhIfPortConfig.TxRxCombined)
					{
						m_LatchIfRxSw3[m_txIndex].LazyWrite(SW_IF_RX_SW3_TX);
						m_LatchIfRxSw3[m_rxIndex].LazyWrite(SW_IF_RX_SW3_RX);
					}
					else
					{
						// Otherwise both SW3 copies go to RX.
						InitLatchPair(m_LatchIfRxSw3, SW_IF_RX_SW3_RX);
					}
					m_LatchIfRxSw4.LazyWrite(SW_IF_RX_SW4_RX);
					break;

				case RhIfPortConfig.IfLoCombined:
					m_LatchIfRxSw2.LazyWrite(SW_IF_RX_SW2_IF_LO);
					InitLatchPair(m_LatchIfRxSw3, SW_IF_RX_SW3_TX);
					m_LatchIfRxSw4.LazyWrite(SW_IF_RX_SW4_RX);
					break;

				// Loop writes no RX switches.
				case RhIfPortConfig.Loop:
					break;

				default:
					throw new Exception("Unsupported IF port configuration");
			}

			if (updateCompensation)
			{
				RebuildCompensation();
			}
		}

		/// <summary>
		/// Does nothing unless the cal data is of the M1740A_1 type.
		/// </summary>
		private void RebuildCompensation()
		{
			RhRfResponseCalData_M1740A_1 calData = m_headConfig.calData as RhRfResponseCalData_M1740A_1;
			if (calData != null)
			{
				calData.RecalculateUCAttenCompensation();
			}
		}

		/// <summary>
		/// Uses one configuration for both sides and rebuilds compensation.
		/// </summary>
		public override void ConfigureIfPort(RhIfPortConfig config)
		{
			ConfigureIfPort(config, config);
		}

		/// <summary>
		/// The TX LO configuration is only validated; no TX LO latch is written. An unsupported TX
		/// value throws before any RX switch changes.
		/// </summary>
		public override void ConfigureLoPort(RhLoPortConfig txConfig, RhLoPortConfig rxConfig)
		{
			// configure tx LO path
			if (txConfig != RhLoPortConfig.Internal &&
				txConfig != RhLoPortConfig.TxRxCombined)
			{
				throw new Exception("Unsupported LO port configuration");
			}

			// configure rx LO path
			switch (rxConfig)
			{
                // IF/LO combined puts SW1 and SW2 in their separate positions and sets SW3 to LO
                // with the VCO switch at M.
                case RhLoPortConfig.IfLoCombined:
					m_LatchLoRxSw1.LazyWrite(SW_LO_RX_SW1_SEP);
					m_LatchLoRxSw2.LazyWrite(SW_LO_RX_SW2_SEP);
					m_LatchLoRxSw3.LazyWrite(SW_LO_RX_SW3_LO);
					m_LatchLoRxVcoSw.LazyWrite(SW_LO_RX_VCO_SW_M);
                    break;

                // TX/RX combined uses the common positions of SW1 and SW2.
                case RhLoPortConfig.TxRxCombined:
					m_LatchLoRxSw1.LazyWrite(SW_LO_RX_SW1_COM);
					m_LatchLoRxSw2.LazyWrite(SW_LO_RX_SW2_COM);
					m_LatchLoRxSw3.LazyWrite(SW_LO_RX_SW3_LO);
					m_LatchLoRxVcoSw.LazyWrite(SW_LO_RX_VCO_SW_M);
                    break;

                // Internal leaves the RX LO switches as they are.
                case RhLoPortConfig.Internal:
                    break;

                default:
                    throw new Exception("Unsupported LO port configuration");
            }
		}

		/// <summary>
		/// Returns an empty settings object; current hardware values are not read back.
		/// </summary>
		public override RhHwSettings GetAtten()
		{
			// return an empty settings obj
			return new RhHwSettingsDouble();
		}

		/// <summary>
		/// Matches the 31.5 dB that SetInitialState programs, which SetLoPath stores as code 63.
		/// </summary>
		public override double GetLoAttenMax()
		{
			return 31.5;
		}

		/// <summary>
		/// Configure an IO path with the given attenuation
		/// </summary>
		/// <param name="hwSettings">hw settings</param>
		public override void SetAtten(RhHwSettings hwSettings)
		{
			// Settings of any other type are ignored without error.
			RhHwSettings_M1740A config = hwSettings as RhHwSettings_M1740A;

			if (null == config)
			{
				return;
			}

			SetPath(LogicalId, () =>
			{
				// A set modulator DAC value marks the request as TX, so fast writes go through
				// TxLog; otherwise they go through RxLog.
				FsState fsMode = config.ATT_MOD_DAC.isSet ? FsState.TxLog : FsState.RxLog;

				// Turn off LO, IF outputs during IO update
				DeferStart(m_LatchTx0All);
				// The same deferred group as in SetInitialState, closed lazily at the end of the
				// callback.
				DeferStart(m_LatchTx1All);
				DeferStart(m_LatchRx0All);
				DeferStart(m_LatchCtrlAll,
						   m_LatchUcLoAmpI, m_LatchUcLoAmpQ, m_LatchUcOffAdjI, m_LatchUcOffAdjQ, m_LatchUcQuad,
						   m_LatchDcQuad, m_LatchDcLoAmpPhAdj, m_LatchDcMixer, m_LatchDcIfAmp, m_LatchDcIfBbAmp, m_LatchDcBbAmpAgc,
						   m_LatchGpio1, m_LatchGpio2);

				// IO path changes happen only when IsPortA is set. The first set attenuation,
				// checked in the order TX high, TX low, RX high, RX low, picks the path; if none
				// is set the block goes to TxOff at 30 dB.
				if (config.IsPortA.isSet)
				{
					// Determine which index is IO A, and which is IO B (default setting uses A=>X,B=>Y but will be swapped if IsPortA=false)
					int ioIndex = (config.IsPortA.val ? IO_A_INDEX : IO_B_INDEX);

					if (config.ATT_TX_High_dB.isSet)
					{
						SetRfPath(fsMode, ioIndex, IoBlockPath.TxHigh, config.ATT_TX_High_dB.val, config.ATT_TX_dB.val, config.TX_Filter.val);
					}
					else if (config.ATT_TX_Low_dB.isSet)
					{
						SetRfPath(fsMode, ioIndex, IoBlockPath.TxLow, config.ATT_TX_Low_dB.val, config.ATT_TX_dB.val, config.TX_Filter.val);
					}
					else if (config.ATT_RX_High_dB.isSet)
					{
						SetRfPath(fsMode, ioIndex, IoBlockPath.RxHigh, config.ATT_RX_High_dB.val, config.ATT_RX_dB.val, config.RX_Filter.val);
					}
					else if (config.ATT_RX_Low_dB.isSet)
					{
						SetRfPath(fsMode, ioIndex, IoBlockPath.RxLow, config.ATT_RX_Low_dB.val, config.ATT_RX_dB.val, config.RX_Filter.val);
					}
					else
					{
						SetRfPath(fsMode, ioIndex, IoBlockPath.TxOff, 30, 30, RhHwSettings_M1740A.Filter.None);
					}
				}

				// TX IF uses the invert flag from MOD_MIX_SENSE_INVERT and an attenuation in
				// quarter-dB codes. The three-argument call leaves enableTxIf true, so SW2 is
				// turned on.
				if (config.IF_TX_ATTEN_dB.isSet)
				{
					SetIfPath(fsMode, true,
								config.MOD_MIX_SENSE_INVERT.val,
								config.IF_TX_ATTEN_dB.val);
				}

				if (config.ATT_MOD_DAC.isSet)
				{
					// DAC A receives the raw modulator setting, not a dB value. The CW DAC value
					// goes to the upconverter mixer gate field.
					m_LatchVvaDacValA.LazyWrite((uint)config.ATT_MOD_DAC.val);
					m_LatchUcLoAmpMixerVgateI.LazyWrite((int)config.MOD_CW_DAC.val);			// Added for both ADMV1013/1014 normalization
					// Written only when SetInitialState found the production ADMV1013 revision.
					if (m_useUcVvaTempComp)
					{
						m_LatchUcVvaTempComp.LazyWrite((int)config.TX_VVA_Temp_Comp.val);		// Added to compensate ADMV1013-VvaTemp
					}
				}

				if (config.IF_RX_ATTEN_dB.isSet)
				{
					SetIfPath(fsMode, false,
								config.DEMOD_MIX_SENSE_INVERT.val,
								config.IF_RX_ATTEN_dB.val);
				}

				// DAC B receives the raw demodulator setting.
				if (config.ATT_DEMOD_DAC.isSet)
				{
					m_LatchVvaDacValB.LazyWrite((uint)config.ATT_DEMOD_DAC.val);
				}

				if (config.LO_TX_ATTEN.isSet)
				{
					SetLoPath(true, config.LO_TX_DIV2.val, config.LO_TX_ATTEN.val);
				}

				// Filter values are written directly into the QUAD filter field of the matching
				// converter.
				if (config.LO_TX_FILT.isSet)
				{
					m_LatchUcQuadFilters.LazyWrite((int)config.LO_TX_FILT.val);
				}

				if (config.LO_RX_ATTEN.isSet)
				{
					SetLoPath(false, config.LO_RX_DIV2.val, config.LO_RX_ATTEN.val);
				}

				if (config.LO_RX_FILT.isSet)
				{
					m_LatchDcQuadFilters.LazyWrite((int)config.LO_RX_FILT.val);
				}

				if (config.TX_Phase_I.isSet)
				{
					m_LatchUcLoAmpPhAdjFineI.LazyWrite((int)config.TX_Phase_I.val);
					m_LatchUcLoAmpPhAdjFineQ.LazyWrite((int)config.TX_Phase_Q.val);
				}

				if (config.TX_Pos_Offset_I.isSet)
				{
					m_LatchUcOffAdjIp.LazyWrite((int)config.TX_Pos_Offset_I.val);
					m_LatchUcOffAdjQp.LazyWrite((int)config.TX_Pos_Offset_Q.val);
				}

				if (config.TX_Neq_Offset_I.isSet)
				{
					m_LatchUcOffAdjIn.LazyWrite((int)config.TX_Neq_Offset_I.val);
					m_LatchUcOffAdjQn.LazyWrite((int)config.TX_Neq_Offset_Q.val);
				}

				if (config.RX_Phase_I.isSet)
				{
					m_LatchDcLoAmpPhAdjFineI.LazyWrite((int)config.RX_Phase_I.val);
					m_LatchDcLoAmpPhAdjFineQ.LazyWrite((int)config.RX_Phase_Q.val);
				}

				if (config.RX_Coarse_Gain_I.isSet)
				{
					m_LatchDcIfAmpCoarseGainI.LazyWrite((int)config.RX_Coarse_Gain_I.val);
					m_LatchDcIfBbAmpCoarseGainQ.LazyWrite((int)config.RX_Coarse_Gain_Q.val);
				}

				if (config.RX_Fine_Gain_I.isSet)
				{
					m_LatchDcIfAmpFineGainI.LazyWrite((int)config.RX_Fine_Gain_I.val);
					m_LatchDcIfAmpFineGainQ.LazyWrite((int)config.RX_Fine_Gain_Q.val);
				}

				// Turn on LO, IF ports appropriately
				DeferEnd(false, m_LatchTx0All);
				DeferEnd(false, m_LatchTx1All);
				DeferEnd(false, m_LatchRx0All);
				DeferEnd(false, m_LatchCtrlAll,
						   m_LatchUcLoAmpI, m_LatchUcLoAmpQ, m_LatchUcOffAdjI, m_LatchUcOffAdjQ, m_LatchUcQuad,
						   m_LatchDcQuad, m_LatchDcLoAmpPhAdj, m_LatchDcMixer, m_LatchDcIfAmp, m_LatchDcIfBbAmp, m_LatchDcBbAmpAgc,
						   m_LatchGpio1, m_LatchGpio2);

			}, false);
		}

		/// <summary>
		/// Configures one IO block and the stages it shares. SetRfIoBlock writes the block
		/// switches; then the route switch, AT2, block markers and feedback filter are set for the
		/// TX side (TxHigh, TxLow, TxOff) or the RX side (the other paths).
		/// </summary>
		private void SetRfPath(FsState fsState, int ioIndex, IoBlockPath ioPath, double at1, double at2, RhHwSettings_M1740A.Filter filter)
		{
			// open IO block
			SetRfIoBlock(fsState, ioIndex, ioPath, at1);

			bool isTxPath;

			int configFbIndex;
			Latch[] LatchAtt2, LatchF1F2Ctrl, LatchTopSpdtSel, LatchBotSp4t, LatchFbTop, LatchFbBot, LatchFbF1F2;

			// set feedback paths
			if (ioPath == IoBlockPath.TxHigh ||
				ioPath == IoBlockPath.TxLow ||
				ioPath == IoBlockPath.TxOff)
			{
				isTxPath = true;

				// Setup IF path
				LatchAtt2 = m_LatchTxAt2;
				configFbIndex = FB_TX_INDEX;
                LatchF1F2Ctrl = m_LatchFbInSpdtF1F2Ctrl[configFbIndex];

                LatchTopSpdtSel = m_LatchFbInTopSpdtSelCtrl[configFbIndex];
				LatchBotSp4t = m_LatchFbInBotSp4tCtrl[configFbIndex];
				LatchFbTop = m_LatchFbOutTopSpdtSelCtrl[configFbIndex];
				LatchFbBot = m_LatchFbOutBotSp4tCtrl[configFbIndex];
				LatchFbF1F2 = m_LatchFbOutSpdtF1F2Ctrl[configFbIndex];

				// With fast switching, the TX-side copy routes to the chosen block and the other
				// copy to the opposite block. For example, block B in TxPhys writes TO_B to X and
				// TO_A to Y.
				setFastLatch(m_LatchTxRouteToACtrl, ioIndex == IO_A_INDEX ? SW_TX_ROUTE_TO_A : SW_TX_ROUTE_TO_B,
													ioIndex == IO_A_INDEX ? SW_TX_ROUTE_TO_B : SW_TX_ROUTE_TO_A, fsState, true);
				// AT2 is given in truncated 5 dB steps: 17 dB gives 3 steps, which is code 4. The
				// other copy gets EncodeAtten5(6) = 7, the 30 dB maximum.
				setFastLatch(LatchAtt2, (int)EncodeAtten5((uint)(at2 / 5.0)), (int)EncodeAtten5(6), fsState, true);
				SetBlockStatus(fsState, ioIndex, true);
			}
			else
			{
				isTxPath = false;


				// Setup IF path
				LatchAtt2 = m_LatchRxAt2;
				configFbIndex = FB_RX_INDEX;
				LatchF1F2Ctrl = m_LatchFbInSpdtF1F2Ctrl[configFbIndex];
				LatchTopSpdtSel = m_LatchFbInTopSpdtSelCtrl[configFbIndex];
				LatchBotSp4t = m_LatchFbInBotSp4tCtrl[configFbIndex];
				LatchFbTop = m_LatchFbOutTopSpdtSelCtrl[configFbIndex];
				LatchFbBot = m_LatchFbOutBotSp4tCtrl[configFbIndex];
				LatchFbF1F2 = m_LatchFbOutSpdtF1F2Ctrl[configFbIndex];

				// RX mirrors TX. The RX-side copy routes to the chosen block and gets the
				// requested AT2, while the TX-side copy routes to the opposite block and gets the
				// maximum.
				setFastLatch(m_LatchRxRouteToACtrl, ioIndex == IO_A_INDEX ? SW_RX_ROUTE_TO_B : SW_RX_ROUTE_TO_A,
													ioIndex == IO_A_INDEX ? SW_RX_ROUTE_TO_A : SW_RX_ROUTE_TO_B, fsState, true);
				setFastLatch(LatchAtt2, (int)EncodeAtten5(6), (int)EncodeAtten5((uint)(at2 / 5.0)), fsState, true);
				SetBlockStatus(fsState, ioIndex, false);
			}

			SetRfFilter(filter, fsState, isTxPath,
						LatchF1F2Ctrl, LatchTopSpdtSel, LatchBotSp4t, LatchFbTop, LatchFbBot, LatchFbF1F2);
		}

		/// <summary>
		/// Writes the switches of one IO block for the primary fast copy from GetFastIndex only.
		/// The exception is the hi-gain LNA switches, which use m_txIndex (RX mixer) and m_rxIndex
		/// (pilot mixer) whatever fsState is.
		/// </summary>
		private void SetRfIoBlock(FsState fsState, int ioIndex, IoBlockPath ioPath, double at1)
		{
			int configFastIndex = 0;
			GetFastIndex(fsState, out configFastIndex);
			Latch LatchSp4tOutCtrl = m_LatchSp4tTxOutCtrl[configFastIndex, ioIndex];
			Latch LatchTxPaIsoCtrl = m_LatchTxPaIsoCtrl[configFastIndex, ioIndex];
			Latch LatchTxAt1 = m_LatchTxAt1[configFastIndex, ioIndex];
			Latch LatchTxSpdt = m_LatchTxSpdtToPaCtrl[configFastIndex, ioIndex];
			Latch LatchTxSpstIso = m_LatchSpdtTxIsoCtrl[configFastIndex, ioIndex];
			Latch LatchRxAt1 = m_LatchRxAt1[configFastIndex, ioIndex];
			Latch LatchRxSpdt = m_LatchRXSpdtToLnaCtrl[configFastIndex, ioIndex];
			Latch LatchRxMixer = m_LatchRxSpdtHiGainLnaCtrl[m_txIndex, ioIndex];
			Latch LatchPilotMixer = m_LatchRxSpdtHiGainLnaCtrl[m_rxIndex, ioIndex];
			// Block A uses the TxX remap flag and block B uses TxY, so mapSwitch can permute each
			// block's SP4T separately.
			Sp4tSwitch sp4tSw = (ioIndex == IO_A_INDEX ? Sp4tSwitch.TxX : Sp4tSwitch.TxY);

			switch (ioPath)
			{
				// TxOff writes only TX latches: SP4T off, PA isolation grounded, AT1 at code 7 (30
				// dB), SPDT low and SPST grounded.
				case IoBlockPath.TxOff:
					LatchSp4tOutCtrl.LazyWrite(mapSwitch(SW_SP4T_TX_OUT_OFF, sp4tSw));
					LatchTxPaIsoCtrl.LazyWrite(SW_TX_PA_ISO_GND);
					LatchTxAt1.LazyWrite(MAX_ATTEN_30);
					LatchTxSpdt.LazyWrite(SW_TX_SPDT_TO_PA_LOW);
					LatchTxSpstIso.LazyWrite(SW_SPST_TX_ISO_GND);
					break;

				// TxHigh routes through the PA with AT1 taken from at1 in 5 dB steps; for example,
				// 12.5 dB gives 2 steps, code 2. RX AT1 is set to maximum and the RX hi-gain
				// switch is off.
				case IoBlockPath.TxHigh:
					LatchSp4tOutCtrl.LazyWrite(mapSwitch(SW_SP4T_TX_OUT_TX_HIGH, sp4tSw));
					LatchTxPaIsoCtrl.LazyWrite(SW_TX_PA_ISO_THROUGH);
					LatchTxAt1.LazyWrite(EncodeAtten5((uint)(at1 / 5.0)));
					LatchTxSpdt.LazyWrite(SW_TX_SPDT_TO_PA_HIGH);
					LatchTxSpstIso.LazyWrite(SW_SPST_TX_ISO_GND);
					LatchRxAt1.LazyWrite(MAX_ATTEN_30);
					LatchRxSpdt.LazyWrite(SW_RX_SPDT_TO_LNA_RX);
					LatchRxMixer.LazyWrite(SW_RX_SPDT_HI_GAIN_OFF);
					break;

				// TxLow goes through the SPST and the TX position of the RX SPDT, so at1 goes into
				// RX AT1 while TX AT1 is set to maximum and the RX hi-gain switch is on.
				case IoBlockPath.TxLow:
					LatchSp4tOutCtrl.LazyWrite(mapSwitch(SW_SP4T_TX_OUT_TX_LOW_RX_HIGH, sp4tSw));
					LatchTxSpdt.LazyWrite(SW_TX_SPDT_TO_PA_LOW);
					LatchTxSpstIso.LazyWrite(SW_SPST_TX_ISO_THROUGH);
					LatchRxAt1.LazyWrite(EncodeAtten5((uint)(at1 / 5.0)));
					LatchRxSpdt.LazyWrite(SW_RX_SPDT_TO_LNA_TX);
					LatchTxPaIsoCtrl.LazyWrite(SW_TX_PA_ISO_GND);
					LatchTxAt1.LazyWrite(MAX_ATTEN_30);
					LatchRxMixer.LazyWrite(SW_RX_SPDT_HI_GAIN_ON);
					break;


				// RxOff writes only RX-side latches and turns both hi-gain switches off.
				case IoBlockPath.RxOff:
					LatchSp4tOutCtrl.LazyWrite(mapSwitch(SW_SP4T_TX_OUT_OFF, sp4tSw));
					LatchRxAt1.LazyWrite(MAX_ATTEN_30);
					LatchRxSpdt.LazyWrite(SW_RX_SPDT_TO_LNA_RX);
					LatchRxMixer.LazyWrite(SW_RX_SPDT_HI_GAIN_OFF);
					LatchPilotMixer.LazyWrite(SW_RX_SPDT_HI_GAIN_OFF);
					break;

				// RxHigh shares SP4T position 2 with TxLow; the TX side is grounded and its
				// attenuator set to maximum.
				case IoBlockPath.RxHigh:
					LatchSp4tOutCtrl.LazyWrite(mapSwitch(SW_SP4T_TX_OUT_TX_LOW_RX_HIGH, sp4tSw));
					LatchRxAt1.LazyWrite(EncodeAtten5((uint)(at1 / 5.0)));
					LatchRxSpdt.LazyWrite(SW_RX_SPDT_TO_LNA_RX);
					LatchPilotMixer.LazyWrite(SW_RX_SPDT_HI_GAIN_OFF);
					LatchTxPaIsoCtrl.LazyWrite(SW_TX_PA_ISO_GND);
					LatchTxSpstIso.LazyWrite(SW_SPST_TX_ISO_GND);
					LatchTxAt1.LazyWrite(MAX_ATTEN_30);
					LatchTxSpdt.LazyWrite(SW_TX_SPDT_TO_PA_LOW);
					break;

				// RxLow uses SP4T position 3 and the pilot hi-gain switch. at1 is not used and RX
				// AT1 stays at maximum.
				case IoBlockPath.RxLow:
					LatchSp4tOutCtrl.LazyWrite(mapSwitch(SW_SP4T_TX_OUT_RX_LOW, sp4tSw));
					LatchPilotMixer.LazyWrite(SW_RX_SPDT_HI_GAIN_ON);
					LatchTxPaIsoCtrl.LazyWrite(SW_TX_PA_ISO_GND);
					LatchTxSpstIso.LazyWrite(SW_SPST_TX_ISO_GND);
					LatchTxAt1.LazyWrite(MAX_ATTEN_30);
					LatchTxSpdt.LazyWrite(SW_TX_SPDT_TO_PA_LOW);
					LatchRxAt1.LazyWrite(MAX_ATTEN_30);
					LatchRxSpdt.LazyWrite(SW_RX_SPDT_TO_LNA_RX);
					break;
			}
		}

		/// <summary>
		/// Records which block TX or RX now uses and pairs the other side with it: the same block
		/// in TxRx port mode, the opposite block otherwise. Example: with a Tx port config, TX on A
		/// gives RX on B. In TxRx mode it also turns the unused block off inside a SetPath
		/// callback.
		/// </summary>
		private void SetBlockStatus(FsState fsState, int ioIndex, bool isTxPath)
		{
			int fastTriggerIoBlock = IO_NO_INDEX;

			if (isTxPath)
			{
				m_currentTxBlock = ioIndex;
				if (m_headConfig.txPortConfig == RhTxPortConfig.TxRx)
				{
					fastTriggerIoBlock = m_currentTxBlock;
					if (m_currentRxBlock != m_currentTxBlock)
					{
						m_currentRxBlock = m_currentTxBlock;
					}
				}
				else
				{
					int counterPartIndex;

					if (m_currentTxBlock != IO_A_INDEX)
					{
						counterPartIndex = IO_A_INDEX;
					}
					else
					{
						counterPartIndex = IO_B_INDEX;
					}

					if (m_currentRxBlock != counterPartIndex)
					{
						m_currentRxBlock = counterPartIndex;
					}
				}
			}
			else
			{
				m_currentRxBlock = ioIndex;
				if (m_headConfig.txPortConfig == RhTxPortConfig.TxRx)
				{
					fastTriggerIoBlock = m_currentRxBlock;
					if (m_currentTxBlock != m_currentRxBlock)
					{
						m_currentTxBlock = m_currentRxBlock;
					}
				}
				else
				{
					int counterPartIndex;

					if (m_currentRxBlock != IO_A_INDEX)
					{
						counterPartIndex = IO_A_INDEX;
					}
					else
					{
						counterPartIndex = IO_B_INDEX;
					}

					if (m_currentTxBlock != counterPartIndex)
					{
						m_currentTxBlock = counterPartIndex;
					}
				}
			}

			// The LEDs follow the new markers, using the current mode.
			SetPortStatus(m_rhTxMode);

			if (m_headConfig.txPortConfig == RhTxPortConfig.TxRx && fastTriggerIoBlock != IO_NO_INDEX)
			{
				// Switches to the other block: A becomes B and B becomes A.
				fastTriggerIoBlock = (fastTriggerIoBlock != IO_A_INDEX ? IO_A_INDEX : IO_B_INDEX);

				SetPath(() =>
				{
					// That block's LED gets all colour bits set to 0.
					SetLed(fastTriggerIoBlock == IO_A_INDEX, 0, 0, 0);
					// The 7 passed as at1 is not read by the TxOff and RxOff cases, which write
					// MAX_ATTEN_30 themselves.
					SetRfIoBlock(fsState, fastTriggerIoBlock, IoBlockPath.TxOff, 7);
					SetRfIoBlock(fsState, fastTriggerIoBlock, IoBlockPath.RxOff, 7);
				}, false);
			}
		}

		/// <summary>
		/// Sets the six feedback switches for one filter choice. None, Filt28, Filt31 and Filt34
		/// keep both F1/F2 SPDTs at BOT and pick the filter on the bottom SP4Ts. Filt41 and Filt44
		/// move the SPDTs to TOP and fix the bottom SP4Ts at 28 (in) and 31 (out). Unlisted filter
		/// values write nothing.
		/// </summary>
		private void SetRfFilter(RhHwSettings_M1740A.Filter filter, FsState fsState, bool isTxFilter, Latch[] fbIn, Latch[] fbInTop,
								 Latch[] fbInBot, Latch[] fbOutTop, Latch[] fbOutBot, Latch[] fbOut)
		{
			// These flags decide whether mapSwitch permutes the bottom SP4T values: FilterTx or
			// FilterRx for the OUT switch, FilterTx_RxOut or FilterRx_TxOut for the IN switch.
			Sp4tSwitch fbOutFilt = (isTxFilter ? Sp4tSwitch.FilterTx : Sp4tSwitch.FilterRx);
			Sp4tSwitch fbInFilt = (isTxFilter ? Sp4tSwitch.FilterTx_RxOut : Sp4tSwitch.FilterRx_TxOut);

			switch (filter)
			{
				case RhHwSettings_M1740A.Filter.None:
					// Without fast switching, the X and Y copies get the same value, except that
					// only one copy is written when the state's two indices are equal.
					setFastLatch(fbIn, SW_TX_RX_LOOP_BACK_OFF, fsState);
					setFastLatch(fbInTop, SW_FB_IN_TOP_SPDT_SEL_44, fsState);
					setFastLatch(fbInBot, mapSwitch(SW_FB_IN_BOT_SP4T_THROUGH, fbInFilt), fsState);
					setFastLatch(fbOutTop, SW_FB_OUT_TOP_SPDT_SEL_44, fsState);
					setFastLatch(fbOutBot, mapSwitch(SW_FB_OUT_BOT_SP4T_THROUGH, fbOutFilt), fsState);
					setFastLatch(fbOut, SW_TX_RX_LOOP_BACK_OFF, fsState);
					break;

				case RhHwSettings_M1740A.Filter.Filt28:
					setFastLatch(fbIn, SW_TX_RX_LOOP_BACK_OFF, fsState);
					setFastLatch(fbInTop, SW_FB_IN_TOP_SPDT_SEL_44, fsState);
					setFastLatch(fbInBot, mapSwitch(SW_FB_IN_BOT_SP4T_28, fbInFilt), fsState);
					setFastLatch(fbOutTop, SW_FB_OUT_TOP_SPDT_SEL_44, fsState);
					setFastLatch(fbOutBot, mapSwitch(SW_FB_OUT_BOT_SP4T_28, fbOutFilt), fsState);
					setFastLatch(fbOut, SW_TX_RX_LOOP_BACK_OFF, fsState);
					break;

				case RhHwSettings_M1740A.Filter.Filt31:
					setFastLatch(fbIn, SW_TX_RX_LOOP_BACK_OFF, fsState);
					setFastLatch(fbInTop, SW_FB_IN_TOP_SPDT_SEL_44, fsState);
					setFastLatch(fbInBot, mapSwitch(SW_FB_IN_BOT_SP4T_31, fbInFilt), fsState);
					setFastLatch(fbOutTop, SW_FB_OUT_TOP_SPDT_SEL_44, fsState);
					setFastLatch(fbOutBot, mapSwitch(SW_FB_OUT_BOT_SP4T_31, fbOutFilt), fsState);
					setFastLatch(fbOut, SW_TX_RX_LOOP_BACK_OFF, fsState);
					break;

				case RhHwSettings_M1740A.Filter.Filt34:
					setFastLatch(fbIn, SW_TX_RX_LOOP_BACK_OFF, fsState);
					setFastLatch(fbInTop, SW_FB_IN_TOP_SPDT_SEL_44, fsState);
					setFastLatch(fbInBot, mapSwitch(SW_FB_IN_BOT_SP4T_34, fbInFilt), fsState);
					setFastLatch(fbOutTop, SW_FB_OUT_TOP_SPDT_SEL_44, fsState);
					setFastLatch(fbOutBot, mapSwitch(SW_FB_OUT_BOT_SP4T_34, fbOutFilt), fsState);
					setFastLatch(fbOut, SW_TX_RX_LOOP_BACK_OFF, fsState);
					break;

				// Filt41 and Filt44 differ only in the top SPDT selections.
				case RhHwSettings_M1740A.Filter.Filt41:
					setFastLatch(fbIn, SW_TX_RX_LOOP_BACK_ON, fsState);
					setFastLatch(fbInTop, SW_FB_IN_TOP_SPDT_SEL_41, fsState);
					setFastLatch(fbInBot, mapSwitch(SW_FB_IN_BOT_SP4T_28, fbInFilt), fsState);
					setFastLatch(fbOutTop, SW_FB_OUT_TOP_SPDT_SEL_41, fsState);
					setFastLatch(fbOutBot, mapSwitch(SW_FB_OUT_BOT_SP4T_31, fbOutFilt), fsState);
					setFastLatch(fbOut, SW_TX_RX_LOOP_BACK_ON, fsState);
					break;

				case RhHwSettings_M1740A.Filter.Filt44:
					setFastLatch(fbIn, SW_TX_RX_LOOP_BACK_ON, fsState);
					setFastLatch(fbInTop, SW_FB_IN_TOP_SPDT_SEL_44, fsState);
					setFastLatch(fbInBot, mapSwitch(SW_FB_IN_BOT_SP4T_28, fbInFilt), fsState);
					setFastLatch(fbOutTop, SW_FB_OUT_TOP_SPDT_SEL_44, fsState);
					setFastLatch(fbOutBot, mapSwitch(SW_FB_OUT_BOT_SP4T_31, fbOutFilt), fsState);
					setFastLatch(fbOut, SW_TX_RX_LOOP_BACK_ON, fsState);
					break;
			}
		}

		/// <summary>
		/// Sets the TX or RX IF stage: the shared invert switch, the per-copy IF attenuation in
		/// quarter-dB codes, and, for TX, SW2 of the primary copy.
		/// </summary>
		private void SetIfPath(FsState fsState, bool isTxPath, bool invertIQ, double ifAtt, bool enableTxIf = true)
		{
			Latch ctrlSw1;
			int invIQ;
			Latch[] latchIfAtten;

			if (isTxPath)
			{
				ctrlSw1 = m_LatchIfTxSw1;

				invIQ = invertIQ ? SW_IF_TX_SW1_INVERT : SW_IF_TX_SW1_NORMAL;

				latchIfAtten = m_LatchIfTxAtt1;

				// Changes to SW2 are required for C source since we are only switching at the LO using Invert
				int configFastIndex;
				GetFastIndex(fsState, out configFastIndex);
				// Only the primary copy's SW2 changes. SetInitialState passes enableTxIf false so
				// the TX IF starts off.
				m_LatchIfTxSw2[configFastIndex].LazyWrite(enableTxIf ? SW_IF_TX_SW2_ON : SW_IF_TX_SW2_OFF);
			}
			else
			{
				ctrlSw1 = m_LatchIfRxSw1;

				invIQ = (invertIQ ? SW_IF_RX_SW1_INVERT : SW_IF_RX_SW1_NORMAL);

				latchIfAtten = m_LatchIfRxAtt1;
			}

			ctrlSw1.LazyWrite(invIQ);

			// Example: 10.3 dB times 4 is 41.2, written as 41 (10.25 dB); 31.75 dB gives 127.
			setFastLatch(latchIfAtten, (int)(ifAtt * 4), fsState);
		}

		/// <summary>
		/// Sets the LO prescaler and attenuator; neither latch has X/Y copies.
		/// </summary>
		private void SetLoPath(bool isTxPath, bool isDiv2, double loAtt)
		{
			Latch loPsr, loAttLatch;
			int div2;

			if (isTxPath)
			{
				loPsr = m_LatchLoTxPsr;
				div2 = isDiv2 ? SW_LO_TX_PSR_2 : SW_LO_TX_PSR_1;
				loAttLatch = m_LatchLoTxAtt;
			}
			else
			{
				loPsr = m_LatchLoRxPsr;
				div2 = isDiv2 ? SW_LO_RX_PSR_2 : SW_LO_RX_PSR_1;
				loAttLatch = m_LatchLoRxAtt;
			}

			loPsr.LazyWrite(div2);
			// Half-dB codes: 31.5 dB gives 63, and 10.2 dB gives 20.4, which is cast to 20.
			loAttLatch.LazyWrite((uint)(loAtt * 2));
		}

		/// <summary>
		/// Decode 5 dB attenuator setting to attenuation value
		/// </summary>
		/// <param name="val">setting</param>
		/// <returns>attenuation (dB)</returns>
		private uint DecodeAtten5(uint val)
		{
			// Bit 2 counts 3 steps, bit 1 two steps and bit 0 one step, so codes 0 to 7 decode to
			// 0 to 6 steps. For example, 7 gives 6, 6 gives 5, and 5 gives 4.
			uint att = 0;

			if ((val & 0x04) != 0)
				att += 3;

			if ((val & 0x02) != 0)
				att += 2;

			if ((val & 0x01) != 0)
				att += 1;

			return att;
		}

		/// <summary>
		/// Encode 5 dB attenuator setting from attenuation value
		/// </summary>
		/// <param name="att">attenuation (dB)</param>
		/// <returns>setting</returns>
		private uint EncodeAtten5(uint att)
		{
			// Greedy inverse of DecodeAtten5 over step counts: 5 becomes 4 + 2 = code 6, and 4
			// becomes 4 + 1 = code 5. Counts above 6 saturate at code 7.
			uint val = 0;

			if (att >= 3)
			{
				val += 4;
				att -= 3;
			}

			if (att >= 2)
			{
				val += 2;
				att -= 2;
			}

			if (att >= 1)
			{
				val += 1;
				att -= 1;
			}

			return val;
		}

		/// <summary>
		/// Set TX filter setting
		/// </summary>
		/// <param name="settings">hw settings</param>
		private void SetTxFilter(ConfigValue<bool> TxIfFiltHi, ConfigValue<bool> TxRfFiltHi)
		{
		}


		/// <summary>
		/// Enables/disables lock for attenutors
		/// When set to Locked state, latch values to attenutors will not be written
		/// </summary>
		/// <param name="isLocked">True if lock attenutors, false otherwise</param>
		public override void LockAttenuators(bool isLocked)
		{
			// Do nothing for M1740A
		}


		/// <summary>
		/// Returns attenuators' lock state. When attenutors are locked latch values to them will not be written
		/// </summary>
		/// <returns>True if attenuators are locked, false otherwise</returns>
		public override bool AttenuatorsLocked()
		{
			// No lock state is kept, so this reports unlocked.
			return false;
		}


		/// <summary>
		/// Writes one value to the primary copy and, when the two indices differ, the same value to
		/// the secondary copy.
		/// </summary>
		private void setFastLatch(Latch[] latch, int val, FsState fsState)
		{
			setFastLatch(latch, val, val, fsState, false);
		}

		/// <summary>
		/// GetFastIndex gives the primary and secondary copies and whether fsState is a TX state.
		/// The primary gets txValue in TX states and rxValue in RX states; the secondary gets the
		/// other value only with fast switching. Example: RxPhys, txValue 1, rxValue 0, fast
		/// switching on: Y gets 0 and X gets 1.
		/// </summary>
		private void setFastLatch(Latch[] latch, int txValue, int rxValue, FsState fsState, bool useFastSwitching = false)
		{
			int val;
			int otherVal;
			int priIndex;
			int secIndex;
			bool priFlag;

			// get the indices
			priFlag = GetFastIndex(fsState, out priIndex, out secIndex);

			val = priFlag ? txValue : rxValue;
			otherVal = priFlag ? rxValue : txValue;

			// write the value to the latch
			latch[priIndex].LazyWrite(val);

			// write the alternate value if necessary
			if (!useFastSwitching)
			{
				otherVal = val;
			}

			// With a Tx port config the logical states resolve both indices to X, so only one copy
			// is written.
			if (priIndex != secIndex)
			{
				latch[secIndex].LazyWrite(otherVal);
			}
		}

		/// <summary>
		/// Software SP4T remapping for FPGAs that cannot map. For a flagged switch, position 0
		/// stays 0, 1 becomes 2, 2 becomes 3, 3 becomes 1, and any other value becomes 0. The
		/// feedback SP4T constants also use 0 to 3, so they are permuted the same way; for example,
		/// SW_FB_OUT_BOT_SP4T_28 (1) is sent as 2.
		/// </summary>
		private int mapSwitch(int val, Sp4tSwitch sw)
		{
			// if the FPGA doesn't support mapping, responsibility is pushed to the software to map out the "switched" portions
			if (!m_fpgaSupportsMapping && (m_remappedSp4tSwitches & sw) != 0)
			{
				switch (val)
				{
					case SW_SP4T_TX_OUT_TX_HIGH:
						return SW_SP4T_TX_OUT_TX_HIGH;

					case SW_SP4T_TX_OUT_OFF:
						return SW_SP4T_TX_OUT_TX_LOW_RX_HIGH;

					case SW_SP4T_TX_OUT_TX_LOW_RX_HIGH:
						return SW_SP4T_TX_OUT_RX_LOW;

					case SW_SP4T_TX_OUT_RX_LOW:
						return SW_SP4T_TX_OUT_OFF;

					default:
						return SW_SP4T_TX_OUT_TX_HIGH;
				}
			}
			else
			{
				return val;
			}
		}



		/// <summary>
		/// Primary-only overload; the secondary index is discarded.
		/// </summary>
		private bool GetFastIndex(FsState fsState, out int priIndex)
		{
			int dummy = 0;
			return GetFastIndex(fsState, out priIndex, out dummy);
		}

		/// <summary>
		/// Returns true for TX states. The physical states use fixed copies (X primary for TX, Y
		/// primary for RX); the logical states use the indices set by ConfigureTxPort. Unknown
		/// states fall back to the TxPhys result.
		/// </summary>
		private bool GetFastIndex(FsState fsState, out int priIndex, out int secIndex)
		{
			switch (fsState)
			{
				case FsState.TxPhys:
				default:
					priIndex = FAST_X_INDEX;
					secIndex = FAST_Y_INDEX;
					return true;

				case FsState.TxLog:
					priIndex = m_txIndex;
					secIndex = m_rxIndex;
					return true;

				case FsState.RxPhys:
					priIndex = FAST_Y_INDEX;
					secIndex = FAST_X_INDEX;
					return false;

				case FsState.RxLog:
					priIndex = m_rxIndex;
					secIndex = m_txIndex;
					return false;
			}
		}

		/// <summary>
		/// Delegate shapes matching the cal-data query methods, so SetRfAtten and GetRfAtten can
		/// serve either converter.
		/// </summary>
		private delegate int attenToSettingDelegate(double attenSettingdB, int channel);
		private delegate double settingToAttenDelegate(int dacSetting, int channel);

		/// <summary>
		/// Upconverter attenuation maps through QueryUCDacSetting_AttMod into DAC A; downconverter
		/// attenuation maps through QueryDCDacSetting_AttDemod into DAC B. Channel 0 is passed.
		/// </summary>
		private void SetVvaAtten(bool isDownConverter, double attenDb)
		{
			RhRfResponseCalData_M1740A_1 calData = GetCalData();

			attenToSettingDelegate attenToSetting = isDownConverter ? new attenToSettingDelegate(calData.QueryDCDacSetting_AttDemod) : new attenToSettingDelegate(calData.QueryUCDacSetting_AttMod);

			// isTxDac is the inverse of isDownConverter, so the upconverter selects the TX (A)
			// latch.
			SetRfAtten(!isDownConverter, attenDb, m_LatchVvaDacValA, m_LatchVvaDacValB, attenToSetting, 0);
		}

		/// <summary>
		/// Reads the current DAC A or B value and converts it back to dB through the matching
		/// cal-data query.
		/// </summary>
		private double GetVvaAtten(bool isDownConverter)
		{
			RhRfResponseCalData_M1740A_1 calData = GetCalData();
			settingToAttenDelegate settingToAtten = isDownConverter ? new settingToAttenDelegate(calData.QueryDCDacAtten_AttDemod) : new settingToAttenDelegate(calData.QueryUCDacAtten_AttMod);

			return GetRfAtten(!isDownConverter, m_LatchVvaDacValA, m_LatchVvaDacValB, settingToAtten, 0);
		}

		/// <summary>
		/// Throws when the head has no cal data of the M1740A_1 type.
		/// </summary>
		private RhRfResponseCalData_M1740A_1 GetCalData()
		{
			RhRfResponseCalData_M1740A_1 calData = m_headConfig.calData as RhRfResponseCalData_M1740A_1;

			if (calData == null)
			{
				throw new Exception("Head calibration data not available");
			}

			return calData;
		}

		private void SetRfAtten(bool isTxDac, double attenDb, Latch txLatch, Latch rxLatch,
								attenToSettingDelegate attenToSetting, int channel)
		{
			Latch latch;

			if (isTxDac)
			{
				latch = txLatch;
			}
			else
			{
				latch = rxLatch;
			}

			// The setting is cast to ushort, keeping only its low 16 bits, before the lazy write.
			ushort val = (ushort)attenToSetting(attenDb, channel);

			latch.LazyWrite(val);
		}

		private double GetRfAtten(bool isTxDac, Latch txLatch, Latch rxLatch,
								settingToAttenDelegate settingToAtten, int channel)
		{
			Latch latch;

			if (isTxDac)
			{
				latch = txLatch;
			}
			else
			{
				latch = rxLatch;
			}

			// Only the low 16 bits of the latch value are passed to the conversion.
			ushort latchValue = (ushort)latch.Value;

			return settingToAtten(latchValue, channel);
		}

		/// <summary>
		/// Configure the physical data path loopback mode
		/// </summary>
		/// <param name="isLoopback">true to connect IF1 to IF2 and CW Out to CW In</param>
		public override void SetLoopbackModeForced(bool isLoopback)
		{
			// The three loop-back switches change together inside SetPath, with true as the last
			// argument, the position where SetTxModeForced passes forceMove.
			SetPath(LogicalId, () =>
			{
				m_LatchTxRxLoopCtrl.LazyWrite(isLoopback ? SW_TX_RX_LOOP_BACK_ON : SW_TX_RX_LOOP_BACK_OFF);
				m_LatchTxRxLoopLoDetCtrl.LazyWrite(isLoopback ? SW_TX_RX_LOOP_BACK_LO_LOOP : SW_TX_RX_LOOP_BACK_LO_DET);
				m_LatchTxRxLoop2Ctrl.LazyWrite(isLoopback ? SW_TX_RX_LOOP_BACK_2_ON : SW_TX_RX_LOOP_BACK_2_OFF);
			}, true);
		}

		/// <summary>
		/// Configure the frequency of the calibration source
		/// </summary>
		/// <param name="freqHz">frequency (Hz) in the range 6 GHz - 12 GHz; 0 = off</param>
		public override void SetCalibrationFrequency(double freqHz)
		{
			// 0 turns the source off. Any other value must lie between 6 and 12 GHz inclusive, or
			// an exception is thrown before any latch changes.
			if (freqHz != 0 && (freqHz < 6E9 || freqHz > 12E9))
			{
				throw new Exception(string.Format("Invalid PLL frequency: {0:f2}", freqHz));
			}

			// Bands: above 10 GHz is high, above 6.8 GHz medium, from 6 GHz up low, anything else
			// off. For example, exactly 10 GHz is medium and exactly 6.8 GHz is low. The VCO
			// switch is at H only in the high band.
			SetPath(LogicalId, () =>
			{
				// Configure LoRxSw3 and VCO switch for the frequency band
				if (freqHz > 10E9)
				{
					// High (10-12 GHz)
					m_LatchLoRxSw3.LazyWrite(SW_LO_RX_SW3_H);
					m_LatchLoRxVcoSw.LazyWrite(SW_LO_RX_VCO_SW_H);
				}
				else if (freqHz > 6.8E9)
				{
					// Medium (6.8-10 GHz)
					m_LatchLoRxSw3.LazyWrite(SW_LO_RX_SW3_M);
					m_LatchLoRxVcoSw.LazyWrite(SW_LO_RX_VCO_SW_M);
				}
				else if (freqHz >= 6.0E9)
				{
					// Low (6.0-6.8 GHz)
					m_LatchLoRxSw3.LazyWrite(SW_LO_RX_SW3_L);
					m_LatchLoRxVcoSw.LazyWrite(SW_LO_RX_VCO_SW_M);
				}
				else
				{
					// Off
					m_LatchLoRxSw3.LazyWrite(SW_LO_RX_SW3_LO);
					m_LatchLoRxVcoSw.LazyWrite(SW_LO_RX_VCO_SW_M);
				}

				// enable tuning source
				EnableCalibrationSource(freqHz != 0);

				// Apply ADF5355 PLL configuration
				m_pllDrv.SetFrequency(freqHz);
			}, false);
		}

		/// <summary>
		/// Enable the calibration tuning oscillator source
		/// </summary>
		/// <param name="isEnabled">true if the PLL is enabled, false otherwise</param>
		private void EnableCalibrationSource(bool isEnabled)
		{
			// A lazy write, like the band switch writes made alongside it in
			// SetCalibrationFrequency.
			m_LatchCalPllCe.LazyWrite(isEnabled ? 1 : 0);
		}

		/// <summary>
		/// Back door latch callback
		/// </summary>
		/// <param name="freqMHz">frequency (MHz)</param>
		/// <param name="param">not used</param>
		private void TestSynthFreq(ulong freqMHz, int param)
		{
			// Converts MHz to Hz: 8000 becomes 8E9. Any non-zero value outside 6000 to 12000 makes
			// SetCalibrationFrequency throw.
			double freqHz = freqMHz * 1E6;
			SetCalibrationFrequency(freqHz);
		}

		/// <summary>
		/// Wait for the synth to lock
		/// </summary>
		private void WaitForSynthLock(int timeout_ms)
		{
			// Busy-polls the status latch, with no sleep, until it reads non-zero or timeout_ms
			// has passed. A timeout throws.
			Stopwatch sw = Stopwatch.StartNew();
			bool locked = false;

			do
			{
				if (m_LatchCalPllStatus.Value > 0)
				{
					PhysicsTrace.Trace(TraceEventType.Information, string.Format("CW Cal synth locked after {0} milliseconds.", sw.Elapsed.TotalMilliseconds));
					locked = true;
					break;
				}
			} while (sw.Elapsed.TotalMilliseconds <= timeout_ms);
			if (!locked)
			{
				throw new Exception(string.Format("CW Calibrator Synth didn't lock after {0} ms", timeout_ms));
			}

			sw.Stop();
		}

		/// <summary>
		/// Send a physical write command to the ADF5355
		/// </summary>
		/// <param name="reg">register address</param>
		/// <param name="val">value</param>
		private void WritePllRegister(uint reg, uint val, bool isLazyWrite)
		{
			// Register values are stored four bits up in the latch, and ReadPllRegister shifts
			// them back. The register number indexes m_LatchPllReg directly, so it must be between
			// 0 and 12.
			val = val << 4;
			if (isLazyWrite)
			{
				m_LatchPllReg[reg].LazyWrite(val);
			}
			else
			{
				m_LatchPllReg[reg].Write(val);
			}
		}

		/// <summary>
		/// Read back a register value of the ADF5355
		/// </summary>
		/// <param name="reg">register to read</param>
		private uint ReadPllRegister(uint reg)
		{
			// Undoes the 4-bit shift from WritePllRegister; for example, a latch value of 0x120
			// returns 0x12.
			return (uint)m_LatchPllReg[reg].Value >> 4;
		}

		/// <summary>
		/// FSK1 and FSK2 go to DAC channels C and D with immediate writes. Other types, including
		/// ASK, go to the base.
		/// </summary>
		public override void SetTriggerDac(RhTrigDacType dacType, uint dacVal)
		{
			// Setting triggerDAC
			switch (dacType)
			{
				case RhTrigDacType.TrigDacFsk1:
					m_LatchTrigDacValC.Write(dacVal);
					break;

				case RhTrigDacType.TrigDacFsk2:
					m_LatchTrigDacValD.Write(dacVal);
					break;

				default:
					base.SetTriggerDac(dacType, dacVal);
					break;
			}
		}

		/// <summary>
		/// For FSK types, writes the switch mask to the status latch, waits delay ms and reads it
		/// back. If any mask bit is still set the status is unknown (status 0, return false);
		/// otherwise status is 1 when the result bit is set. Other types use the base.
		/// </summary>
		public override bool IsStableTrigStatus(RhTrigDacType dacType, int delay, out byte status)
		{
			uint currentMask;
			uint switchMask;

			// Mask for Sample0 Result, Sample1, Idle and timeout bit
			switch (dacType)
			{
				case RhTrigDacType.TrigDacAsk:
				default:
					return base.IsStableTrigStatus(dacType, delay, out status);

				case RhTrigDacType.TrigDacFsk1:
					// FSK1 uses bit 27 as its result bit and bits 8 and 9 as its switch mask.
					currentMask = 0x08000000;
					switchMask = 0x300;
					break;

				case RhTrigDacType.TrigDacFsk2:
					// FSK2 uses bit 26 as its result bit and bits 6 and 7 as its switch mask.
					currentMask = 0x04000000;
					switchMask = 0xC0;
					break;
			}

			m_LatchStatusAll.Write(switchMask);
			// The delay is in milliseconds and blocks the caller.
			Thread.Sleep(delay);
			m_LatchStatusAll.Read(out uint statusVal);

			if ((statusVal & switchMask) != 0)
			{
				// status unknown
				status = 0;
				return false;
			}

			status = (statusVal & currentMask) != 0 ? (byte)1 : (byte)0;
			return true;
		}
    }
}
