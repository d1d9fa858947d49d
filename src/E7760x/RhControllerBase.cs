/*
 * Controls one remote RF head over its session: the constructor stores the session, cal data and
 * control-path delegates, picks the model string and default cal subdirectory from the hardware
 * id, and tunes the temperature cache. Build must run before almost everything else. It registers
 * the path-change callback, opens the three head flash regions, finds or relocates the board
 * header, binds the named latches, checks versions, powers the rails and forces the initial state.
 * Most public operations first call SetPath(true), which takes control of the head through the
 * delegate and throws if the head is unavailable. Path, attenuator and mode control are left to
 * subclasses, and the sequence members throw NotImplementedException unless overridden.
 */
using System;
using System.IO;
using System.Collections.Generic;
using System.Collections;
using System.Linq;
using System.Globalization;
using Agilent.PhysicsServices;
using Agilent.Physics.PhysicsPals;
using Keysight.ObtPhysics.NG.Core.IO;
using Keysight.ObtPhysics.NG.Core.CalFiles;
using Keysight.ObtPhysics.NG.Core.IO.Flash;
using Keysight.ObtPhysics.NG.Core.IO.Modem;
using Keysight.ObtPhysics.NG.Core.Util;

namespace Keysight.ObtPhysics.NG.E7760x
{
	/// <summary>
	/// Shared base for the head variants; subclasses supply the hardware-specific path, mode and
	/// attenuator logic, while this class handles power, flash, versions, LEDs, temperature and
	/// trigger DAC search.
	/// </summary>
	public abstract class RhControllerBase : HwController, IRhController, IHwController, IAnalogDebug, ISmartFlash
	{
		/// <summary>
		/// Used by QueryTriggerDac to look up per-head trigger DAC cal values.
		/// </summary>
		protected CalDataManager m_calDataManager;

		/// <summary>
		/// Flash region rewritten by UpdateFpgaInternal for index 1, starting at offset 0x4000.
		/// </summary>
		protected Keysight.ObtPhysics.NG.Core.IO.Flash.RFHeadFlash headFlashApp;
		/// <summary>
		/// Flash region rewritten from address 0 by UpdateFpgaInternal for index 0.
		/// </summary>
		protected Keysight.ObtPhysics.NG.Core.IO.Flash.RFHeadFlash headFlashFpga;
		/// <summary>
		/// Holds the board header and backs WriteEraseVerify and Read; its size and erase block
		/// size fix the header addresses in Build.
		/// </summary>
		protected Keysight.ObtPhysics.NG.Core.IO.Flash.RFHeadFlash headFlashCal;
		/// <summary>
		/// Board header read from the cal flash in Build; it is null until Build runs, so
		/// GetHwCapabilies and the assembly header methods depend on Build.
		/// </summary>
		protected WbuBoardInfo boardInfo;

		protected RhConfig m_headConfig;

		public CalFileDefaultStream CalFileDefaultStream { get; protected set; }

		public RHSession RemoteHeadSession {get; protected set;}
		public string Model{get; protected set;}
		public string SerialNumber{get; protected set;}

		public uint FwVersion{get;protected set;}
		public uint GoldenFwVersion{get;protected set;}

		public int HwId{get;protected set;}
		public int HwRev{get;protected set;}

		/// <summary>
		/// Maps upper-case test point names to analog bus indices; nothing here fills it, so
		/// MeasureTestPoint throws for every name unless a subclass adds entries, and keys must be
		/// upper-case to match its lookup.
		/// </summary>
		protected Dictionary<string, int> m_DiagNodes = new Dictionary<string, int>();

		/// <summary>
		/// When true, Build powers the rails up before SetInitialState.
		/// </summary>
		protected bool m_enableRfPower = true;

		protected Latch m_LatchFpgaVer;

		//
		// FW/ Golden versions
		//
		protected Latch m_GoldenFW;

		// Power controls
		protected Latch m_LatchPwr7VAEn;
		protected Latch m_LatchPwr7VBEn;
		protected Latch m_LatchPwr12VEn;

		// PM controls
		protected Latch m_LatchPmbCntrl;

		// Modem TX
		protected Latch m_LatchPwrModemTx;

		// LED controls
		protected Latch m_LatchLedTop_R;
		protected Latch m_LatchLedTop_G;
		protected Latch m_LatchLedTop_B;
		protected Latch m_LatchLedBot_R;
		protected Latch m_LatchLedBot_G;
		protected Latch m_LatchLedBot_B;
		/// <summary>
		/// When set, SetLed writes 1 minus each value, so only 0 and 1 are meaningful colour
		/// levels.
		/// </summary>
		protected bool  m_ledsInverted = false;

		// Temperatures
		protected Latch m_LatchTempMcu;
		protected Latch m_LatchTempTx;
		protected Latch m_LatchTempRx;

		// Sigdelay tune
		protected Latch m_LatchSigDelay_0;
		protected Latch m_LatchSigDelay_1;
		protected Latch m_LatchSigDelay_2;

		// Trigger DAC
		protected Latch m_LatchTrigDac;

		// Trigger status
		protected Latch m_LatchTrigStatus;

		// Modem RSSI
		protected Latch m_LatchRssi;

		// LO Monitors
		protected Latch m_LatchLoTxDetM1740;
		protected Latch m_LatchLoRxDetM1740;
		protected Latch m_LatchLoDetectorM1720;

		// settle time after changing DAC
		const int STABLE_DELAY = 50;

		/// <summary>
		/// Cleared the first time the head-side AlignDac call fails, so every later
		/// FindTriggerNoise call goes straight to the software search.
		/// </summary>
		private bool m_useDacAlign = true;

		/// <summary>
		/// Arbitrates control of the head; when null, SetPath runs the locked operation directly
		/// and always succeeds.
		/// </summary>
		protected RhSetControlPathDelegate SetPathDelegate { get; set; }
		/// <summary>
		/// Used once in Build to register PathChanged for this head's logical id.
		/// </summary>
		protected RhSetPathChangedDelegate SetPathChanged { get; set; }

		/// <summary>
		/// Cached temperature; GetTemperatureValue reads the latch only when forced or when the
		/// cache reports an update is due.
		/// </summary>
		private Shadow ShadowTemperature;

		/// <summary>
		/// A fresh id per controller instance, reported as "ID" by GetHwCapabilies.
		/// </summary>
		private System.Guid m_DeviceGUID = Guid.Empty;

		public System.Guid UsbDeviceInfoGUID { get { return m_DeviceGUID; } }

		/// <summary>
		/// Hardware-specific operations each variant must implement; SetInitialState is called at
		/// the end of Build after power-up.
		/// </summary>
		public abstract void SetInitialState();
		public abstract RhTxMode GetTxMode();
		public abstract void SetTxModeForced(RhTxMode mode, bool forceMove, bool isUsingBlankingTrigger);
		public abstract void SetTxMode(RhTxMode mode, bool isUsingBlankingTrigger);
		public abstract void ConfigureTxPath(RhPathConfig path);
		public abstract void ConfigureRxPath(RhPathConfig path);
		public abstract void ConfigureTxPort(RhTxPortConfig config);
		public abstract void ConfigureIfPort(RhIfPortConfig config);
		public abstract void ConfigureIfPort(RhIfPortConfig txConfig, RhIfPortConfig rxConfig);
		public abstract void ConfigureIfTarget(RhIfTarget config);
		public abstract void ConfigureLoPort(RhLoPortConfig txConfig, RhLoPortConfig rxConfig);
		public abstract void SetAtten(RhHwSettings hwSettings);
		public abstract RhHwSettings GetAtten();
		public abstract double GetLoAttenMax();
		public abstract void LockAttenuators(bool isLocked);
		public abstract bool AttenuatorsLocked();
		public abstract void SetCalibrationFrequency(double freqHz);
		/// <summary>
		/// Sequencing support is optional; these defaults throw, so callers must only use them on
		/// variants that override them.
		/// </summary>
		public virtual void ProgramTxSequence(RhUcCompensatorResult[] Steps, RhTrigInput TrigIn, RhTrigType TrigType) { throw new NotImplementedException(); }
		public virtual void ProgramRxSequence(RhDcCompensatorResult[] Steps, RhTrigInput TrigIn, RhTrigType TrigType) { throw new NotImplementedException(); }
		public virtual void StartTxSequence() { throw new NotImplementedException(); }
		public virtual void StartRxSequence() { throw new NotImplementedException(); }
		public virtual void AbortTxSequence() { throw new NotImplementedException(); }
		public virtual void AbortRxSequence() { throw new NotImplementedException(); }
		public virtual void AdvanceTxSequence() { throw new NotImplementedException(); }
		public virtual void AdvanceRxSequence() { throw new NotImplementedException(); }
		public virtual int GetCurrentRxSequenceStep() { throw new NotImplementedException(); }
		public virtual int GetCurrentTxSequenceStep() { throw new NotImplementedException(); }
		public virtual bool TxSequenceRunning() { throw new NotImplementedException(); }
		public virtual bool RxSequenceRunning() { throw new NotImplementedException(); }

		/// <summary>
		/// Stores the collaborators and derives identity from the session; no hardware is touched
		/// here, which is left to Build.
		/// </summary>
		public RhControllerBase(
			IOManager						im, 
			CalDataManager					cm,
			int								logicalRhId, 
			RHSession						rhs, 
			RhSetPathChangedDelegate		setPathChanged, 
			RhSetControlPathDelegate		setPath,
			Shadow							shadowTemperature,
			RhConfig						headConfig
			)
		{
			m_headConfig		= headConfig;
			m_IOManager				= im;
			m_calDataManager		= cm;
			RemoteHeadSession		= rhs;
			LogicalId				= logicalRhId;
			SetPathChanged			= setPathChanged;
			SetPathDelegate			= setPath;

			// Hardware id and revision come from the session and drive the model choice, cal
			// subdirectory, blanking check and header validation.
			HwId					= (int) RemoteHeadSession.hwId;
			HwRev					= (int) RemoteHeadSession.hwRev;
			CalFileDefaultStream    = new CalFileDefaultStream(typeof(PimDataRh).Assembly, "Keysight.ObtPhysics.NG.DefaultData.");

			// Default cal subdirectory is "RH" plus the id, e.g. id 5 gives "RH5"; only the
			// HWID_RH_DB case below replaces it.
			string subDirectory = "RH" + HwId;

			SerialNumber = "";

			switch (HwId)
			{
				case HwSystemConfig.HWID_RH:
					Model = "M1650A";
					break;
				case HwSystemConfig.HWID_RH_28GHZ:
					Model = "M1620A";
					break;
				case HwSystemConfig.HWID_RH_DS:
					Model = "M1720A";
					break;
				case HwSystemConfig.HWID_RH_DB:
					Model = "M1740A";
					// Assemblies from rev 2 on reuse the rev 1 head cal
					int rev = HwRev >= 2 ? 1 : HwRev;
					subDirectory = "RH" + HwId + "_" + rev;
					break;
				default:
					Model = "M16XX";
					break;
			}

			CalFileDefaultStream.SetPrimarySubDirectory(subDirectory);

			m_DeviceGUID = System.Guid.NewGuid();

			ShadowTemperature = shadowTemperature;
			ShadowTemperature.UpdateIntervalLow = 60;  // in seconds
			ShadowTemperature.UpdateIntervalHigh = 600;  // in seconds
			ShadowTemperature.TempThreshold = 45;		// degrees Centigrade
		}

		//
		// Latch access
		//

		public override void BindLatches()
		{
			// Suffix that makes latch names per head, e.g. LogicalId 2 turns "RH EN_P12" into "RH
			// EN_P12_2".
			string slot_id = "_" + (LogicalId).ToString();

			m_LatchFpgaVer			= GetLatch("RH FPGA_VER" + slot_id);
			// FW/ Golden versions
			m_GoldenFW				= GetLatch("RH FW_VER_PRI" + slot_id);

			// Power controls
			m_LatchPwr7VAEn			= GetLatch("RH EN_P5_P7A" + slot_id);
			m_LatchPwr7VBEn			= GetLatch("RH EN_P7B" + slot_id);
			m_LatchPwr12VEn			= GetLatch("RH EN_P12" + slot_id);

			// PM controls
			m_LatchPmbCntrl			= GetLatch("RH PMB_CNTRL" + slot_id);

			// Modem TX
			m_LatchPwrModemTx		= GetLatch("RH MODEM_TX_POWER" + slot_id);

			// LED controls
			m_LatchLedTop_R			= GetLatch("RH LED_TOP_R" + slot_id);
			m_LatchLedTop_G			= GetLatch("RH LED_TOP_G" + slot_id);
			m_LatchLedTop_B			= GetLatch("RH LED_TOP_B" + slot_id);
			m_LatchLedBot_R			= GetLatch("RH LED_BOT_R" + slot_id);
			m_LatchLedBot_G			= GetLatch("RH LED_BOT_G" + slot_id);
			m_LatchLedBot_B			= GetLatch("RH LED_BOT_B" + slot_id);

			// Temperatures
			m_LatchTempMcu			= GetLatch("RH DIAG_TEMP_MCU" + slot_id);
			m_LatchTempTx			= GetLatch("RH DIAG_TEMP_TX" + slot_id);
			m_LatchTempRx			= GetLatch("RH DIAG_TEMP_RX" + slot_id);

			// Sigdelay tune
			m_LatchSigDelay_0		= GetLatch("RH SIG_DELAY_0" + slot_id);
			m_LatchSigDelay_1		= GetLatch("RH SIG_DELAY_1" + slot_id);
			m_LatchSigDelay_2		= GetLatch("RH SIG_DELAY_2" + slot_id);

			// Trigger status
			m_LatchTrigStatus		= GetLatch("RH TRIG_DET" + slot_id); 

			// LO Monitors
			m_LatchLoTxDetM1740		= GetLatch ("RH UW_ABUS_5" + slot_id);
			m_LatchLoRxDetM1740		= GetLatch ("RH UW_ABUS_10" + slot_id);
			m_LatchLoDetectorM1720	= GetLatch ("RH ABUS_7" + slot_id);

			m_LatchRssi				= GetLatch("RH DIAG_MODEM_RSSI" + slot_id);

			// Read-only back-door latch that reports HwRev without touching hardware; no write
			// handler is given.
			m_IOManager.CreateBackDoorLatch(
				"RH BD_BOARD_VERSION" + slot_id, 
				delegate(int p) { return (ulong)HwRev;},
				null, 0, Keysight.ObtPhysics.NG.Core.IO.LatchAddress.AccessType.R);
		}

		//
		// Configuration / Initialization
        //
        public override void Build(List<string> errorList, HwSystemConfig config)
		{
			// Order matters: take control, open flash, read the header, bind latches, read
			// versions, then power up and set the initial state.
			Agilent.Physics.Logging.PhysicsTrace.Trace(System.Diagnostics.TraceEventType.Information, "RhController" + LogicalId.ToString() + ".Build");
			// Registering PathChanged makes the top LEDs light again whenever control of the head
			// changes.
			if( SetPathChanged != null )
				SetPathChanged(LogicalId, LogicalId, new RhControlPathChangedDelegate(PathChanged), 0);
			// Forced acquisition so the flash and latch traffic below goes to this head.
			SetPath(true);

			headFlashApp = new RFHeadFlash(RemoteHeadSession, RH_Flash.APP);
			headFlashFpga  = new RFHeadFlash(RemoteHeadSession, RH_Flash.FPGA);
			headFlashCal  = new RFHeadFlash(RemoteHeadSession, RH_Flash.CAL);
			headFlashApp.Init();
			headFlashFpga.Init();
			headFlashCal.Init();

			// Init must have run on the cal flash before its size values are read.
			uint eeLen = headFlashCal.DeviceSize;
			uint bkLen = headFlashCal.EraseBlockSize;

			// Primary header sits in the last erase block, alternate in the last block of the
			// first half; e.g. size 0x100000 and block 0x10000 give 0xF0000 and 0x70000.
			uint addrFlashApp = eeLen - bkLen;
			uint addrFlashFlp = (eeLen / 2) - bkLen;

			boardInfo = new WbuBoardInfo(headFlashCal, addrFlashApp);

			// If the primary header is bad but the alternate one is valid, it is copied into
			// boardInfo and written back, so the primary location is valid on later builds.
			if (!boardInfo.HeaderValid)
			{
				WbuBoardInfo altBoardInfo = new WbuBoardInfo(headFlashCal, addrFlashFlp);
				if (altBoardInfo.HeaderValid)
				{
					// It seems the FLP has been programmed to the "APP" flash block
					Agilent.Physics.Logging.PhysicsTrace.Trace(System.Diagnostics.TraceEventType.Warning, "Relocating board header");
					altBoardInfo.Copy(boardInfo);
					boardInfo.BoardWrite(false);
				}
			}

			// Latches must be bound before the golden firmware latch is read below.
			BindLatches();

			// Version fetching
			uint[] versions = new uint[5];
			// Index 0 is treated as the FPGA version and index 1 as the firmware version; a failed
			// call only records an error, leaving zeros that make UpdateFpga refuse later.
			int stat = RemoteHeadSession.GetStatus(versions, false);
			if (stat != 0)
			{
				errorList.Add("Errors getting head versioning. " + LogicalId.ToString());
			}
			FwVersion = versions[1];

			uint goldenFw;
			m_GoldenFW.Read(out goldenFw);
			GoldenFwVersion = goldenFw;

			headFlashCal.ReadChunkSize = 115;

			SimpleFpgaVersionCheck(errorList, config, versions[0], HwId, HwRev, LogicalId, HwSystemConfig.ASM_NAME_RH);
			// Each check reports to errorList rather than throwing, so Build carries on with
			// mismatched versions.
			SimpleFpgaVersionCheck(errorList, config, versions[1], HwId, HwRev, LogicalId, HwSystemConfig.ASM_NAME_RH_FW);

			// Declares the two programmable assemblies, matching UpdateFpga index 0 and index 1.
			this.HwAssemblySupportInfo = new HwAssemblySupportInfo[]
			{
				new HwAssemblySupportInfo(HwSystemConfig.ASM_NAME_RH, true, HwId, HwRev, "bit"),
				new HwAssemblySupportInfo(HwSystemConfig.ASM_NAME_RH_FW, true, HwId, HwRev, "bit")
			};

			// A missing header and a header whose pending id or revision differ from the session's
			// values are reported as separate errors.
			if (!boardInfo.HeaderValid)
			{
				errorList.Add(ServiceCode.UserErrBoardHeaderMissing(HwSystemConfig.ASM_NAME_RH + "_" + LogicalId.ToString()));
			}
			else
			{
				if (boardInfo.PendingHwId != HwId || boardInfo.PendingHwRev != HwRev)
				{
					errorList.Add(ServiceCode.UserErrBoardHeaderVersion(HwSystemConfig.ASM_NAME_RH + "_" + LogicalId.ToString(), HwId, HwRev));
				}
			}

			// Must follow the header handling, since the blanking decision reads the material
			// revision from boardInfo.
			config.HwAvailableVersion.RfHead(LogicalId).SupportsBlanking = CheckForBlankingSupport();


			//Turn Off Leds, to be turned on later		
			SetLed(true, 0, 0, 0);
			SetLed(false, 0, 0, 0);

			if (m_enableRfPower)
			{
				SetRfPower(true);
			}

			// Force the transceiver into a known state
			SetInitialState();

			// Turn on the top leds to indicate that initialisation is complete. 
			SetLed(true, 1, 1, 1);

			// get an initial reading as many methods assume a valid temperature read at least once
			GetTemperatureValue(true); // forced update
		}

		/// <summary>
		/// Takes control before powering down so the rail latches reach this head, then lets the
		/// base class finish.
		/// </summary>
		public override void ShutDown()
		{
			// Hold down
			SetPath(true);
			SetRfPower(false);

			base.ShutDown();
		}

		/// <summary>
		/// Index 0 returns the FPGA version and 1 the firmware version, each byte as two hex
		/// digits; e.g. 0x01020A0B gives "01.02.0A.0B"; other indices throw.
		/// </summary>
		public override string GetFpgaVersion(int index = 0)
		{
			UInt32[] versions = new UInt32[5];

			SetPath(true);
			int retVal = RemoteHeadSession.GetStatus(versions, false);
			if (retVal != 0)
			{
				throw new Exception("Errors getting head versioning: " + retVal.ToString());
			}
			UInt32 ver;
			if (index == 0)
			{
				ver = versions[0];
			}
			else if (index == 1)
			{
				ver = versions[1];
			}
			else
			{
				throw new Exception("GetFpgaVersion unknown head assembly index");
			}
			return string.Format("{0:X2}.{1:X2}.{2:X2}.{3:X2}", (ver >> 24) & 0xFF, (ver >> 16) & 0xFF, (ver >> 8) & 0xFF, (ver) & 0xFF);
		}


		/// <summary>
		/// Rejects old firmware and indices outside 0..1 before opening the file; the file is
		/// closed even if programming throws.
		/// </summary>
		public override void UpdateFpga(string fileName, int index = 0)
		{	
			if (FwVersion < 302056720) // Min supported fw = 12.01.05.10
			{
				throw new NotSupportedException(string.Format("Installed Firmware {0} is lower than minimun requiered version 12.01.05.10 for this operation",FwVersion.ToString()));
			}
			if (index < 0 || index > 1)
			{
				throw new Exception("Invalid programmable assembly index");
			}
			FileStream fs = File.Open(fileName, FileMode.Open, FileAccess.Read);
			try
			{
				UpdateFpgaInternal(fs, index);
			}
			finally
			{
				fs.Close();
			}
		}

		/// <summary>
		/// Erases, then writes the file into the chosen flash; index 0 uses the FPGA region from
		/// address 0, index 1 the app region from 0x4000 after forcing the head into its
		/// bootloader.
		/// </summary>
		private void UpdateFpgaInternal( FileStream fs, int index = 0 )
		{
			UInt32 length = (UInt32)fs.Length;

			SetPath(true);
			
			Keysight.ObtPhysics.NG.Core.IO.Flash.RFHeadFlash flash;

			UInt32 fileStartAddress;
			if (index == 0)
			{
				flash = this.headFlashFpga;
				fileStartAddress = 0;
			}
			else
			{			
				flash = this.headFlashApp;
				fileStartAddress = 0x4000;

				// Strip off 16KB bootloader code
				fs.Seek(fileStartAddress, SeekOrigin.Begin);
				// The file's first 0x4000 bytes are skipped and the rest lands at the same offset,
				// e.g. a 0x24000-byte file programs 0x20000 bytes at 0x4000 to 0x23FFF.
				length -= fileStartAddress;

				Agilent.Physics.Logging.PhysicsTrace.Trace(System.Diagnostics.TraceEventType.Information, "RhController" + LogicalId.ToString() + " - Rebooting RF Head");
				RemoteHeadSession.Reboot(RH_Boot.FORCE_BOOTLOADER);

				// Waits two seconds for the head to restart before querying its status again.
				System.Threading.Thread.Sleep(2000);

				UInt32[] versions = new UInt32[5];
				RemoteHeadSession.GetStatus(versions, true);
			}



			Agilent.Physics.Logging.PhysicsTrace.Trace(System.Diagnostics.TraceEventType.Information, "RhController" + LogicalId.ToString() + " - Erasing FLASH for assembly " + index);

			UInt32 blockSize = flash.EraseBlockSize;
			UInt32 flashAddress = fileStartAddress;
			UInt32 len = length;
			// Erases whole blocks from the start address with a shorter final one, e.g. length
			// 0x25000 and block 0x10000 erase 0x10000, 0x10000, then 0x5000.
			while (len > 0)
			{
				UInt32 eraseSize = Math.Min(len, blockSize);
				flash.BlockErase(flashAddress, eraseSize);
				flashAddress += eraseSize;
				len -= eraseSize;
			}

			Agilent.Physics.Logging.PhysicsTrace.Trace(System.Diagnostics.TraceEventType.Information, "RhController" + LogicalId.ToString() + " - Programming FLASH for assembly " + index);
			flashAddress = fileStartAddress;
			len = length;
			UInt32 writeBlockSize = flash.WriteChunkSize;
			Byte[] buf = new Byte[writeBlockSize];
			while (len > 0)
			{
				UInt32 writeSize = Math.Min(len, writeBlockSize);
				// The address advances by the bytes actually read, so the flash image stays
				// contiguous with the file.
				writeSize = (UInt32)fs.Read(buf, 0, (Int32)writeSize);
				flash.BlockWrite(flashAddress, buf, 0, writeSize);
				flashAddress += writeSize;
				len -= writeSize;
			}

			Agilent.Physics.Logging.PhysicsTrace.Trace(System.Diagnostics.TraceEventType.Information, "RhController" + LogicalId.ToString() + " - FLASH programming complete for assembly " + index);


			//invalidate bootloader header for APP binary update
			if (index == 1)
			{
				buf[0] = 0;
				buf[1] = 0;
				buf[2] = 0;
				buf[3] = 0;
				flash.BlockWrite(0x4000, buf, 0, 4);

				// Load the updated code
				Agilent.Physics.Logging.PhysicsTrace.Trace(System.Diagnostics.TraceEventType.Information, "RhController" + LogicalId.ToString() + " - Rebooting RF Head");
				RemoteHeadSession.Reboot(RH_Boot.DEFAULT);

				System.Threading.Thread.Sleep(2000);

				UInt32[] versions = new UInt32[5];
				RemoteHeadSession.GetStatus(versions, true);
			}

		}

		/// <summary>
		/// Formats the header held in boardInfo, so the result reflects what Build read or what was
		/// last written through it.
		/// </summary>
		public override string GetAssemblyHeader()
		{
			// Acquire control
			SetPath(true);
			return AssemblyHeader.GetAssemblyHeader(this.boardInfo);
		}

		public override void WriteAssemblyHeader(string header)
		{
			// Acquire control
			SetPath(true);
			AssemblyHeader.SetAssemblyHeader(this.boardInfo, header);
		}

		/// <summary>
		/// e.g. Model "M16XX" in slot 3 gives "M16XX_SLOT_3".
		/// </summary>
		public string GetSerializationHwID()
		{
			return Model + "_SLOT_" + (LogicalId).ToString();
		}

		/// <summary>
		/// Reads boardInfo, so Build must have run; an empty or "None" part number falls back to
		/// Model, and an empty or "None" serial to a fixed string.
		/// </summary>
		public Hashtable GetHwCapabilies() 
		{
			Hashtable hashTb = new Hashtable { 
					{"Type", Agilent.Physics.USBDeviceType.RH},
					{"ID",m_DeviceGUID},
					{"LogicalId", LogicalId }
					};

			string pn = boardInfo.PendingPartNumber;
			if (pn == "" || pn == "None") { pn = Model; }
			hashTb.Add("Model", pn);

			pn = boardInfo.PendingSerialNumber;
			if (pn == "" || pn == "None") { pn = "US12345678"; }
			hashTb.Add("Serial", pn);

			bool alignmentNeededAtHotplug = false;
			hashTb.Add("AlignmentNeededAtHotPlug",alignmentNeededAtHotplug);

			return hashTb;

		}

		/// <summary>
		/// Only HWID_RH can support blanking: revision below 2 gives false, a missing header gives
		/// true, a numeric material revision gives true only from 6 up, e.g. "5" false, "7" true,
		/// and anything non-numeric or any exception gives true.
		/// </summary>
		private bool CheckForBlankingSupport()
		{
			//
			// Detect support for blanking
			//
			if (HwId == HwSystemConfig.HWID_RH)
			{
				if (HwRev < 2)
				{
					return false;
				}

				if (!boardInfo.HeaderValid) // Safegard to protect already configured instrument when this part of the code was introduced
				{
					return true;
				}

				try
				{
					// We know HWR-1 does not support blanking as the features was missunderstood.
					// Rev-2 (at the time this code was written) had HWB of "A" the support was upgraded with a REV-2 "B"
					// There is currently no REV-3
					// Rev-4 is "C" and is shippment qualified
					// Rev-5 is "D" and is shippment qualified

					string rev = boardInfo.MaterialRevision;
					int value;
					if (!string.IsNullOrWhiteSpace(rev) && int.TryParse(rev, out value))
					{
						return value >= 6;	// 'F' Rev
					}
				}
				catch (System.Exception ) {}; // Not care about reason
				return true; // "B" REV
			}

			return false;
		}

		/// <summary>
		/// Acquires control, then writes to the cal flash with erase and double verification,
		/// retrying up to retryAttempts.
		/// </summary>
		public void WriteEraseVerify(uint address, byte[] data, uint startIndex, uint numberOfBytesToWrite, uint retryAttempts)
		{
			SetPath(true);
			FlashLib.BlockWriteEraseDoubleVerify(this.headFlashCal,address, data, startIndex, numberOfBytesToWrite, retryAttempts, false);
		}

		/// <summary>
		/// Reads from the cal flash only, with the same acquire-first rule as the write.
		/// </summary>
		public void Read(uint address, byte[] data, uint startIndex, uint numberOfBytesToRead, uint retryAttempts)
		{
			SetPath(true);
			FlashLib.Read(this.headFlashCal, address, data, startIndex, numberOfBytesToRead, retryAttempts);

		}

		//
		// Measurements
		//

		public string[] GetAllTestPoints()
		{
			return m_DiagNodes.Keys.ToArray();
		}

		/// <summary>
		/// Lookup is case-insensitive via the invariant upper case; the analog reading is divided
		/// by 1000, e.g. 3300 gives 3.3.
		/// </summary>
		public double MeasureTestPoint(string name)
		{
			string nameUpper = name.ToUpper(CultureInfo.InvariantCulture);

			int adcIndex;
			if (m_DiagNodes.TryGetValue(nameUpper, out adcIndex))
			{
				UInt32 adcVal;
				RemoteHeadSession.ReadAbus((RH_Abus)m_DiagNodes[nameUpper], out adcVal);
				return adcVal / 1000.0;
			}
			else
			{
				throw new Exception("Unknown TestPoint: " + nameUpper);
			}
		}

		/// <summary>
		/// Power-up enables 12V, 7VA, 7VB, then PMB; power-down disables PMB, 7VA, 7VB, then 12V;
		/// each step waits 500 ms, so either direction blocks about two seconds.
		/// </summary>
		public virtual void SetRfPower(bool powerUp)
		{
			if( powerUp )
			{
				m_LatchPwr12VEn.Write(1);						
				System.Threading.Thread.Sleep(500);
				m_LatchPwr7VAEn.Write(1);						
				System.Threading.Thread.Sleep(500);
				m_LatchPwr7VBEn.Write(1);						
				System.Threading.Thread.Sleep(500);
				m_LatchPmbCntrl.Write(1);						
				System.Threading.Thread.Sleep(500);
			}
			else
			{
				m_LatchPmbCntrl.Write(0);						
				System.Threading.Thread.Sleep(500);
				m_LatchPwr7VAEn.Write(0);						
				System.Threading.Thread.Sleep(500);
				m_LatchPwr7VBEn.Write(0);						
				System.Threading.Thread.Sleep(500);
				m_LatchPwr12VEn.Write(0);						
				System.Threading.Thread.Sleep(500);
			}
		}

		//
		// Metoods to allow downcast of [IRhController] to use non-Bob specific API
		//
		public void SetTxModeForced(RhTxMode mode, bool forceMove)
		{
			SetTxModeForced(mode, forceMove, false);
		}

		public void SetTxMode(RhTxMode mode)
		{
			SetTxMode(mode, false);
		}

		/// <summary>
		/// Only two head types have LO detectors; HWID_RH_DS reads one detector for both Tx and Rx,
		/// others throw.
		/// </summary>
		public int GetLoTxLevel()
		{
			int out_val = 0;

			switch (HwId)
			{
			case HwSystemConfig.HWID_RH_DS:
				m_LatchLoDetectorM1720.Read(out out_val);
				break;
			case HwSystemConfig.HWID_RH_DB: //m1740
				m_LatchLoTxDetM1740.Read(out out_val);
				break;
			default:
				throw new Exception(string.Format("Operation not supported for RRH with HwId = {0}", HwId));
			}

			return out_val;
		}

		public int GetLoRxLevel()
		{
			int out_val = 0;

			switch (HwId)
			{
			case HwSystemConfig.HWID_RH_DS:
				m_LatchLoDetectorM1720.Read(out out_val);
				break;
			case HwSystemConfig.HWID_RH_DB: //m1740
				m_LatchLoRxDetM1740.Read(out out_val);
				break;
			default:
				throw new Exception(string.Format("Operation not supported for RRH with HwId = {0}", HwId));
			}

			return out_val;
		}

		/// <summary>
		/// The latch value is truncated to a signed byte, e.g. 200 becomes -56.
		/// </summary>
		public sbyte GetRssi()
		{
			int value;
			m_LatchRssi.Read(out value);
			return (sbyte)value;
		}

		/// <summary>
		/// A negative debug value gives 0; otherwise it is doubled and the low byte taken as
		/// signed, e.g. 40 gives 80 and 70 gives -116.
		/// </summary>
		public sbyte GetRssiCiu()
		{
			//////////////////////////////////////////////////////////////////////////////////////
			// Very untidy bit of bodgery to allow the APi RH drivers to be shared
			// between Peppy users and CIU users. Therefore we can't simply ask for the
			// parameter from the head's RF config calculations as in the past (since the
			// heads constant config instance doesn't even exist).
			// On the other hand we can't get it from Latch as that only works as long as
			// we have a user (variety of Get... calls are made in the code 
			// "BindLatches" method).
			// So here we ask the driver for the value - via our new support in our instance
			// of the driver.
			//
			int debugData = RemoteHeadSession.RhControl.ReadModemDebugData(RemoteHeadSession, 0);
			if (debugData < 0)
			{
				return 0;
			}
			return (sbyte)((debugData * 2) & 0xFF);
			////////////////////////////////////////////////////////////////////////////////
		}

		public void SetModemTxPower(int pwr)
		{
			m_LatchPwrModemTx.Write( pwr );
		}

		public int GetModemTxPower()
		{
			int value;
			m_LatchPwrModemTx.Read(out value);
			return value;
		}

		//
		// LED Control
		//
		protected void SetLed(bool isTop, byte red, byte green, byte blue)
		{
			if (m_ledsInverted)
			{
				red   = (byte) (1-red);
				green = (byte) (1-green);
				blue  = (byte) (1-blue);
			}

			if (isTop)
			{
				m_LatchLedTop_R.LazyWrite(red);
				m_LatchLedTop_G.LazyWrite(green);
				m_LatchLedTop_B.LazyWrite(blue);
			}
			else
			{
				m_LatchLedBot_R.LazyWrite(red);
				m_LatchLedBot_G.LazyWrite(green);
				m_LatchLedBot_B.LazyWrite(blue);
			}
		}

		//
		// Portsharing
		// not used in this context yet, will be required for CIU / standalone sharing
		// 
		public bool SetPath(bool forceFlag = false)
		{
			return SetPath(LogicalId, null, forceFlag);
		}

		public bool SetPath(RhLockedOperationDelegate lockedOperation, bool forceFlag = false)
		{
			return SetPath(LogicalId, lockedOperation, forceFlag);
		}

		/// <summary>
		/// With a delegate, the locked operation is handed to it rather than run here; a false
		/// result throws, so callers only ever see true.
		/// </summary>
		protected bool SetPath(int logicalRhId, RhLockedOperationDelegate lockedOperation = null, bool forceFlag = false)
		{
			bool retVal = true;
			if (SetPathDelegate != null)
			{
				// Make sure events are being processed from time to time
				// This makes sure the maill loop gets some chance to react on PhysicsNet OnRead / OnWrite events.
				retVal = SetPathDelegate(logicalRhId, forceFlag, lockedOperation);
			}
			else if (lockedOperation != null)
			{
				if (lockedOperation != null) lockedOperation();
			}
			if (!retVal)
			{
				throw new Exception("RF Head not available");
			}
			return retVal;
		}

		//
		// Callback for UI alarm feedback
		//
		protected virtual void PathChanged(Enum oldPath, int param)
		{
			SetLed(true, 1, 1, 1);
		}

		//
		// Temperatures
		//

		public double GetTemperatureValue(bool forceUpdate = false)
		{
			if (forceUpdate || ShadowTemperature.UpdateRequired())
			{
				int tempVal;
				m_LatchTempMcu.Read(out tempVal);
				double tempc = tempVal * 0.1;
				ShadowTemperature.Update(tempc);
			}

			return ShadowTemperature.Value;
		}

		//
		// Trigger DAC
		//
		protected double QueryTriggerDac(RhTrigDacType dacType)
		{
			int indexOffset = (LogicalId * 3) + (int)dacType;

			double dacValue = 0.0;
			m_calDataManager.GetCalFileValue(CalFileNumbers.CAL_FN_SRC_TRIGGER_DAC, indexOffset, out dacValue);

			return dacValue;
		}

		/// <summary>
		/// Only the TRIGGER type writes the DAC; other types are ignored.
		/// </summary>
		public virtual void SetTriggerDac(RhTrigDacType dacType, uint dacVal)
		{
			if (RhTrigDacType.TRIGGER == dacType)
			{
				m_LatchTrigDac.Write(dacVal);
			}
		}

		/// <summary>
		/// Tries the head's AlignDac first; if it fails, two bit-by-bit searches find how far the
		/// DAC can move from each end while the trigger status stays the same.
		/// </summary>
		public void FindTriggerNoise(RhTrigDacType dacType, out ushort lowDac, out ushort highDac)
		{
			if (m_useDacAlign)
			{
				if (RemoteHeadSession.AlignDac(dacType, STABLE_DELAY, out lowDac, out highDac) == 0)
				{
					return;
				}
			}
			m_useDacAlign = false;

			// High search: from 0xFFFF, each bit from 0x8000 down is subtracted and kept if the
			// status is stable and unchanged; if it matches only from 0x9000 upward, the result
			// converges to 0x9000.
			ushort currentDacVal = 0xFFFF;
			SetTriggerDac(dacType, currentDacVal);
			byte statusToTest;
			IsStableTrigStatus(dacType, STABLE_DELAY, out statusToTest);
			ushort mask = 0x8000;
			while (mask > 0)
			{
				byte currentStatus;
				ushort testDac = (ushort)(currentDacVal - mask);
				SetTriggerDac(dacType, testDac);
				if ( IsStableTrigStatus(dacType, STABLE_DELAY, out currentStatus) && (currentStatus == statusToTest))
				{
					currentDacVal = testDac;
				}
				mask = (ushort)(mask / 2);
			}
			highDac = currentDacVal;
			
			// Low search mirrors the high one upward from 0; for non-TRIGGER types every test
			// matches, so highDac ends at 0 and lowDac at 0xFFFF.
			currentDacVal = 0;
			SetTriggerDac(dacType, currentDacVal);
			IsStableTrigStatus(dacType, STABLE_DELAY, out statusToTest);
			mask = 0x8000;
			while (mask > 0)
			{
				byte currentStatus;
				ushort testDac = (ushort)(currentDacVal + mask);
				SetTriggerDac(dacType, testDac);
				if (IsStableTrigStatus(dacType, STABLE_DELAY, out currentStatus) && (currentStatus == statusToTest))
				{
					currentDacVal = testDac;
				}
				mask = (ushort)(mask / 2);
			}
			lowDac = currentDacVal;
		}

		/// <summary>
		/// Non-TRIGGER types always report stable with status 0.
		/// </summary>
		public virtual bool IsStableTrigStatus(RhTrigDacType dacType, int delay, out byte status)
		{
			if (RhTrigDacType.TRIGGER != dacType)
			{
				status = 0;
				return true;
			}

			// Writes 0x3, waits delay ms, then reads: 0x01 gives status 1, 0x02 gives 0, and any
			// other value is unstable.
			m_LatchTrigStatus.Write(0x3);
			System.Threading.Thread.Sleep(delay);
			byte val = 0;
			m_LatchTrigStatus.Read(out val);
			switch (val)
			{
			case 0x01:
				status = 1;
				return true;
			case 0x02:
				status = 0;
				return true;
			default:
				status = 0;
				return false;
			}
		}

    }
}
