using System;
using System.Collections.Generic;
using Keysight.ObtPhysics.NG.Core.IO;

namespace Keysight.ObtPhysics.NG.E7760x
{
    /// <summary>
    /// Common lifecycle for every hardware controller. One client calls BindLatches before Build
    /// and another calls it after Build, so an implementation should not depend on either order.
    /// Both place it before LateInit.
    /// </summary>
    public interface IHwController
    {
        // Common API
        /// <summary>
        /// Logical ID from Manager_Configuration.xml
        /// </summary>
        int LogicalId { get; }
        /// <summary>
        /// Takes a caller-owned errorList that collects build problems as text; the caller inspects
        /// that list after the call.
        /// </summary>
        void Build(List<string> errorList, HwSystemConfig config);
        /// <summary>
        /// Second initialization phase, after Build and after BindLatches. It reports problems
        /// through errorList the same way Build does.
        /// </summary>
        void LateInit(List<string> errorList);

        /// <summary>
        /// Method used to bind latches after all latches are defined.
        /// SoprInterface uses this method immediately after construction, and before Build().
        /// This allows the app client and latch server to coordinate before Build() is called.
        /// Also used for test injector.
        /// 
        /// Mesquite will call this after all typles in the Build() method are called.
        /// This should be called before LateInit() to keep binding order correct??
        /// </summary>
        void BindLatches();

        /// <summary>
        /// The MB and RH client drivers store an FPGA version string in the EE_FLASH_CONTROL hidden pager.
        /// The string captures all of the FPGAs contained on the hybrid module, and is used to indiciate operating
        /// compatibility of the firmware (i.e. is this build compatible with the  Client driver version).
        /// The client driver must check AllFpgaVersionsGood
        /// RH3 will always return a string with a single empty space, so is good to indicate
        /// that it is a valid FPGA.
        /// </summary>
        bool AllFpgaVersionsOk { get; }

        /// <summary>
        /// Used by MXR and MXG
        /// </summary>
        void ShutDown();
        /// <summary>
        /// Looks a latch up by its string name, so a misspelled name is only caught at run time,
        /// not by the compiler.
        /// </summary>
        Latch GetLatch(string latchName);

        /// <summary>
        /// The MB driver stores an FPGA version string in the EE_FLASH_CONTROL pager.
        /// This indiciate the FPGA's firmware version.  It is a 36 character string.
        /// </summary>
        string GetFpgaVersion(int index = 0);

        /// <summary>
        /// Update the both MB and RH FPGAs with a given FPGA file name
        /// </summary>
        /// <param name="fileName"></param>
        void UpdateFpga(string fileName, int index = 0);

        /// <summary>
        /// Reads the 64-byte assembly header from dono SMART FLASH HI.SF_HEADER region
        /// </summary>
        string GetAssemblyHeader();
        /// <summary>
        /// Writes the header that GetAssemblyHeader reads. That region is described as 64 bytes, so
        /// a header longer than that cannot be stored at one byte per character.
        /// </summary>
        void WriteAssemblyHeader(string header);
    }

    /// <summary>
    /// A remote head controller must also implement analog debug and smart flash access, so any
    /// implementing class supplies all three contracts.
    /// </summary>
    public interface IRhController : IHwController, IAnalogDebug, ISmartFlash
    {
        // This data does not change for this hardware
        /// <summary>
        /// Gets a unique identifier for a remote head that matches the RH eeprom EEHader.UsbDevInfoGUID
        /// This identifier is compound of hardware ID, revison, and model.
        /// </summary>
        Guid UsbDeviceInfoGUID { get; }

        /// <summary>
        /// Gets the tranlsator used to access rh cal files.
        /// </summary>
        Keysight.ObtPhysics.NG.Core.CalFiles.CalFileDefaultStream CalFileDefaultStream { get; }

        /// <summary>
        /// Gets the session used to acces a remote head
        /// </summary>
        RHSession RemoteHeadSession { get; }

        #region HW Constants
        /// <summary>
        /// RH Physical HW Model
        /// </summary>
        string Model { get; }

        /// <summary>
        /// RH serial number
        /// </summary>
        string SerialNumber { get; }

        /// <summary>
        /// RH ID
        /// Note that this is the id unit value in a specific connection
        /// So we will not be putting it in our cal files, because it depends on the specific chain
        /// </summary>
        int HwId { get; }

        /// <summary>
        /// RH Board Rev
        /// </summary>
        int HwRev { get; }

        /// <summary>
        /// Version Constants
        /// </summary>
        uint FwVersion { get; }

        /// <summary>
        /// RH golden firmware version
        /// </summary>
        uint GoldenFwVersion { get; }

        /// <summary>
        /// This function retrieves a string that is capable of uniquely identifying Rh
        /// The string returned here is not guaranteed to be the same as the HeaderHardwareID returned by the RH cat file
        /// You will need to trim newlines from the end of the returned string to get the HeaderHarwareID
        /// </summary>
        string GetSerializationHwID();

        /// <summary>
        /// RH Capabilities Constants
        /// </summary>
        System.Collections.Hashtable GetHwCapabilies();
        #endregion

        #region Control
        /// <summary>
        /// Set basic remote head operating parameters.
        /// </summary>
        /// <remarks>
        /// For controllers not requiring TxRx Remote Head currently used for test purposes only
        /// Include startup default values for any supported APIs here.
        /// 1. RF Power is on (Fixed operating mode assumed)
        /// 2. Tx or Rx Modes are on (depending on channel and Dpx)
        /// 3. IF paths configured to use low rate 25M (via configuration in manager configuration file.
        /// 4. Path structure is set from remote head status
        /// 5. If not WD, set Tx freq from LO DAC, else from WD set - attenuation resolved via path set.
        /// </remarks>
        void SetInitialState();

        /// <summary>
        /// Set Remote Head Path
        /// For TxRx chains, this gets the Tx and Rx atten DAC to 31
        /// during the path switch.
        /// </summary>
        /// <returns>
        /// Returns true if path was valid and changed, and returns false 
        /// if requested path was valid and already set.
        /// This allows the caller to skip of atten settings associated
        /// with a no-op path cycle.
        /// </returns>
        bool SetPath(bool forceFlag = false); // Support for legacy interface
        /// <summary>
        /// lockedOperation runs while the attenuator lock is held, so the path move and the
        /// caller's work form one locked step (see RhLockedOperationDelegate). SetPath() or
        /// SetPath(true) binds to the bool-only form above. A delegate or a null argument binds
        /// here, because null does not convert to bool.
        /// </summary>
        bool SetPath(RhLockedOperationDelegate lockedOperation, bool forceFlag = false);

        /// <summary>
        /// On or off the RF power
        /// </summary>
        /// <param name="powerUp"></param>
        void SetRfPower(bool powerUp);

        /// <summary>
        /// Gets the current mode of the remote head - not to be confused with per-head and per-channel state
        /// </summary>
        /// <returns>I.e. Tx, Rx, or TxRx</returns>
        RhTxMode GetTxMode();

        /// <summary>
        /// Unlike SetTxMode, these overloads have no optional parameters, so the caller always
        /// states forceMove.
        /// </summary>
        void SetTxModeForced(RhTxMode mode, bool forceMove);

        /// <summary>
        /// Adds the blanking-trigger flag, which the two-argument form does not take.
        /// </summary>
        void SetTxModeForced(RhTxMode mode, bool forceMove, bool isUsingBlankingTrigger);

        /// <summary>
        /// Sets the rh mode (Tx, Rx or TxRx) immediately
        /// </summary>
        /// <param name="mode"></param>
        void SetTxMode(RhTxMode mode);

        /// <summary>
        /// A one-argument call SetTxMode(mode) resolves to the overload above, not to this one,
        /// because C# prefers a candidate that needs no default arguments. This overload is reached
        /// only when isUsingBlankingTrigger is passed explicitly.
        /// </summary>
        void SetTxMode(RhTxMode mode, bool isUsingBlankingTrigger = false);

        /// <summary>
        /// Configure the Remote Head path
        /// </summary>
        /// <remarks>
        /// This API only controls and/or verifies Andromeda/Argonaut hardware settings required for
        /// the given dpx configuration.
        /// </remarks>
        /// <param name="path">Remote Configuration to support, depending on target RH configuration</param>
        void ConfigureTxPath(RhPathConfig path);

        /// <summary>
        /// Configure the Remote Head path
        /// </summary>
        /// <remarks>
        /// This API only controls and/or verifies Andromeda/Argonaut hardware settings required for
        /// the given dpx configuration.
        /// </remarks>
        /// <param name="path">Remote Configuration to support, depending on target RH configuration</param>
        void ConfigureRxPath(RhPathConfig path);

        /// <summary>
        /// Remote head Tx port configuration.
        /// The TX port controls whether the Tx input is combined with the RX input.
        /// Note that the RX port is configured by ConfigureIfPort() because the RH type
        /// determines whether the IF or the LO are combined with the RX port.
        /// </summary>
        /// <param name="config">RH port configuration enum</param>
        void ConfigureTxPort( RhTxPortConfig config );

        /// <summary>
        /// Remote head If port configuration.
        /// Not all RH support TxRx, so if port config will not have configuration arg.
        /// Not all RH configure IF ports
        /// </summary>
        void ConfigureIfPort( RhIfPortConfig config );
        /// <summary>
        /// MwPr form: takes separate Tx and Rx IF port settings where the other overload takes one
        /// shared value.
        /// </summary>
        void ConfigureIfPort( RhIfPortConfig txConfig, RhIfPortConfig rxConfig ); // for MwPr

        /// <summary>
        /// Default, PropsimDirect and AndromedaCiu all have the value 0, so an implementation
        /// receiving 0 cannot tell which name the caller used.
        /// </summary>
        void ConfigureIfTarget( RhIfTarget config );

        /// <summary>
        /// Remote Head Ifport configuration
        /// RH only will combine LO with IF or TxRx.
        /// </summary>
        void ConfigureLoPort(RhLoPortConfig txConfig, RhLoPortConfig rxConfig);

        /// <summary>
        /// Sets the remote head UC and DC attenuators to their fast path state,
        /// assuming the attenuator lock mutex is already claimed.  Currently,
        /// only path settings stored for the most recent SetPath request are
        /// settable, i.e. quick reset.
        /// </summary>
        void SetAtten(RhHwSettings hwSettings);

        /// <summary>
        /// Gets the remote head UC and DC attenuators
        /// Returns 255 for the UC attenuator and 0 for the other attenuators whenever
        /// the vendor-unknown UC attenuator is in use
        /// </summary>
        RhHwSettings GetAtten();

        /// <summary>
        /// Obtains the maximum attenuator setting for the LO attenuators
        /// </summary>
        double GetLoAttenMax();

        /// <summary>
        /// Locks the attenuators. This allows for multiple API calls
        /// to take place while the attenuators are atomically controlled
        /// via the lock.
        ///
        /// This function returns until the lock is actually held. 
        /// It can be used for shared access to the attenuator from
        /// another session.
        /// </summary>
        void LockAttenuators(bool isLocked);

        /// <summary>
        /// Determines if the attenuators are locked
        /// </summary>
        bool AttenuatorsLocked();

        /// <summary>
        /// Set the UC-attenuator control to match the calibration frequency
        /// </summary>
        /// <param name="freqHz"></param>
        void SetCalibrationFrequency(double freqHz);

        /// <summary>
        /// Get temperature from remote head.
        /// Caller is responsible for determining if WireLength compenstions need to be re-evaludated.
        /// That, or they could simply always call ReeavlLoCableLoss()
        /// </summary>
        /// <returns></returns>
        double GetTemperatureValue(bool forceUpdate = false);
        #endregion

        #region Triggering
        /// <summary>
        /// Set DAC parameter for various trigger input types.
        /// Note that the ASK will be calibrated per HW revision and stored in RHCOM. But if there are not enough uniqure sequences,
        /// they do not have enough entries in RHCOM
        /// </summary>
        /// <param name="dacType">INPUT, Type of TriggerInput to set the DAC (ASK, FSK1, FSK2)</param>
        /// <param name="dacValue">INPUT, DAC Value to set the Trigger Threshold</param>
        /// <remarks>
        /// DacType, DacValue is for HW revisions <4. This will go away to support muliple touchdown
        /// </remarks>
        void SetTriggerDac(RhTrigDacType dacType, uint dacValue);

        /// <summary>
        /// The trigger is disbaled when the head is in RX.
        /// SetTriggerDac can be used to set the DAC, but it will not enable the trigger.
        /// Note that the ASK will be calibrated per HW revision and stored in RHCOM. But if there are not enough uniqure sequences,
        /// they do not have enough entries in RHCOM
        /// </summary>
        /// <param name="dacType">INPUT, Type of TriggerInput to set the DAC (ASK, FSK1, FSK2)</param>
        void FindTriggerNoise(RhTrigDacType dacType, out ushort lowDac, out ushort highDac);

        // Measure stability
        bool IsStableTrigStatus(RhTrigDacType dacType, int delay, out byte status);  // delay in ms.
        #endregion

        #region Tx-Rx Sequencing
        /// <summary>
        /// Initialize UC-Compensator data (64 bit) for offline calibration/data analysis
        /// </summary>
        /// <remarks>
        /// 1. Clear old result values
        /// 2. Redefine the correct ram band values
        /// 3. Prime the ram with the correct result
        /// Standard Purpose: Offline calibration analysis
        /// UserData Purpose: User interface to path state.
        /// </remarks>
        void ProgramTxSequence(RhUcCompensatorResult[] Steps, RhTrigInput TrigIn, RhTrigType TrigType);

        /// <summary>
        /// Initialize DC-Compensator data (64 bit) for offline calibration/data analysis
        /// </summary>
        /// <remarks>
        /// 1. Clear old result values
        /// 2. Redefine the correct ram band values
        /// 3. Prime the ram with the correct result
        /// Standard Purpose: Offline calibration analysis
        /// UserData Purpose: User interface to path state.
        /// </remarks>
        void ProgramRxSequence(RhDcCompensatorResult[] Steps, RhTrigInput TrigIn, RhTrigType TrigType);

        /// <summary>
        /// Enables Sequence pointer to point to new sequence start location.
        /// </summary>
        void StartTxSequence();

        /// <summary>
        /// Enables Sequence pointer to point to new sequence start location.
        /// </summary>
        void StartRxSequence();

        /// <summary>
        /// Stops the Tx sequence started by StartTxSequence; the Rx direction has its own abort.
        /// </summary>
        void AbortTxSequence();

        /// <summary>
        /// Rx counterpart of AbortTxSequence; each direction is aborted separately.
        /// </summary>
        void AbortRxSequence();

        /// <summary>
        /// Waits for the current sequence to finish (if running). 
        /// Then checks for advance. If advance detected, update final seq pointer.
        /// </summary>
        void AdvanceTxSequence();
        /// <summary>
        /// Waits for the current sequence to finish (if running). 
        /// Then checks for advance. If advance detected, update final seq pointer.
        /// </summary>
        void AdvanceRxSequence();

        // Status monitors
        
        /// <summary>
        /// Returns the current RX sequence step.
        /// </summary>
        int GetCurrentRxSequenceStep();

        /// <summary>
        /// Returns the current TX sequence step.
        /// </summary>
        int GetCurrentTxSequenceStep();

        /// <summary>
        /// Queries sequence status 
        /// </summary>
        bool TxSequenceRunning();

        /// <summary>
        /// Queries sequence status 
        /// </summary>
        bool RxSequenceRunning();
        #endregion

        /// <summary>
        /// This sets the modem Tx power. 
        /// IF the range > 20dB, the remote head VGA will add attenuation
        /// BUt once the range gets below 10 dB, we will need to write the modem MOD_CONTROL.REF_POWER(CTRL2) 0-2047. 
        /// Max range is 0-24dB.
        /// </summary>
        /// <param name="pwr"></param>
        void SetModemTxPower(int pwr);
        /// <summary>
        /// Integer counterpart of SetModemTxPower.
        /// </summary>
        int GetModemTxPower();
        /// <summary>
        /// Tx and Rx LO levels are read separately, one call per direction.
        /// </summary>
        int GetLoTxLevel();
        int GetLoRxLevel();

        #region Diagnostics
        /// <summary>
        /// Get the RSSI value, which can be used to determine the average power level
        /// on the IF input from the RH
        /// </summary>
        /// <returns>Value represents the power of the last sample in units of dB relative to 1mW</returns>
        sbyte GetRssi();
        /// <summary>
        /// Returned as sbyte like GetRssi, so the reading is limited to whole values from -128 to
        /// 127.
        /// </summary>
        sbyte GetRssiCiu();
        #endregion
    }
}
