/*
 * Computes per-head compensation for RF heads. It picks a cal-data object for each detected head,
 * chooses a head channel and LO frequency for an RF frequency, and fills DC (receive) and UC
 * (source) results with IF frequencies, cable loss, LO and attenuator settings, power mode and
 * gain. Build must run before any other instance method, because it allocates HeadHwId, fills
 * RhRfResponseCalData and creates the latches behind the override properties. Both update methods
 * start with GetFrequencies, which goes through GetRhChannelDef. Optional per-head CSV files can
 * replace DC offsets and final attenuator values, and the QueryFlatness overloads turn a filled
 * result back into a complex response.
 */
using LatchAddress = Keysight.ObtPhysics.NG.Core.IO.LatchAddress;
using Agilent.Physics;
using Agilent.Physics.Logging;
using Keysight.ObtPhysics.NG.Core;
using Keysight.ObtPhysics.NG.Core.CalFiles;
using Keysight.ObtPhysics.NG.Core.DspLib;
using Keysight.ObtPhysics.NG.Core.IO;
using Keysight.ObtPhysics.NG.E7760x.Alignments;
using Keysight.ObtPhysics.NG.E7760x.Compensation;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using static Keysight.ObtPhysics.NG.E7760x.Alignments.AlignConstants;


namespace Keysight.ObtPhysics.NG.E7760x
{
    /// <summary>
    /// Keeps one cal-data object and one hardware ID per head slot, both indexed by head index from
    /// 0 to HwSystemConfig.MAX_RH - 1. Most per-head methods index RhRfResponseCalData directly, so
    /// a caller must pass the index of a head that Build populated.
    /// </summary>
    public class RhCompensator
    {
        /// <summary>
        /// Set in Build to true only when hwAvailable reports hardware ID 212 for LO index 2.
        /// </summary>
        private bool IsWyvernLo = false;
        /// <summary>
        /// Shared cal-data manager, handed unchanged to every cal-data object that Build
        /// constructs.
        /// </summary>
        public CalDataManager CalDataManager { get; private set; }
        /// <summary>
        /// One entry per head slot. An entry stays null for an absent head, and also for a head
        /// with ID 233 whose revision is 0 or less.
        /// </summary>
        public IRhRfResponseCalData[] RhRfResponseCalData { get; private set; }
        /// <summary>
        /// Allocated in Build. It holds the detected hardware ID for each present head and -1 for
        /// an absent one. GetRhCalData and GetHeadIndex read the -1 to detect absence, and
        /// GetRhChannelDef compares against 187 to pick its channel search.
        /// </summary>
        public int[] HeadHwId { get; private set; }

        /// <summary>
        /// Factory for the named latches that Build and AddDiagIRMQueryLatches register. It is kept
        /// from the constructor until Build uses it.
        /// </summary>
        private IBackDoorLatchCreator m_bdLatchCreator;
       
        /// <summary>
        /// Diagnostic inputs. Property latches registered in AddDiagIRMQueryLatches write them by
        /// property name, and the read-only query latches read them each time they are evaluated.
        /// Set all four before reading a query latch.
        /// </summary>
        [Obfuscation(Exclude = true)]
        public int DiagIRMQueryChannel { get; set; }
        [Obfuscation(Exclude = true)]
        public bool DiagIRMQueryUSB { get; set; }
        [Obfuscation(Exclude = true)]
        public int DiagIRMQueryHeadIndex { get; set; }
        [Obfuscation(Exclude = true)]
        public bool DiagIRMQueryCal { get; set; }

        /// <summary>
        /// Each bool or int property below forwards to a DataLatch created in Build. Reading or
        /// writing one before Build dereferences a null latch. The latch defaults given in Build
        /// apply until something writes the latch.
        /// </summary>
        DataLatchBool m_AddCableLossFlatness;
        /// <summary>
        /// When true, the DC branch of QueryFlatness multiplies the response by the linear IF
        /// cable-loss factor. It defaults to false.
        /// </summary>
        public bool AddCableLossFlatness { get { return m_AddCableLossFlatness.Value; } set { m_AddCableLossFlatness.Value = value; } }

        DataLatchBool m_NormalizeATT6Flatness;
        /// <summary>
        /// When true and the cal data reports valid attenuator rows, the DC response is scaled by
        /// the ratio of two reference attenuator rows. It defaults to true.
        /// </summary>
        public bool NormalizeATT6Flatness { get { return m_NormalizeATT6Flatness.Value; } set { m_NormalizeATT6Flatness.Value = value; } }
        
        DataLatchBool m_AddExtraAttenFlatness;
        /// <summary>
        /// Takes effect only together with a true extraFEAtten argument to QueryFlatness. The DC
        /// response then gets the variable power-mode offset as a linear factor. It defaults to
        /// true.
        /// </summary>
        public bool AddExtraAttenFlatness { get { return m_AddExtraAttenFlatness.Value; } set { m_AddExtraAttenFlatness.Value = value; } }

        DataLatchBool m_RhOverrideDcOffsetLatch;
        /// <summary>
        /// DC offset override switch and value. They default to false and -40.
        /// </summary>
        public bool RhOverrideDcOffsetLatch { get { return m_RhOverrideDcOffsetLatch.Value; } set { m_RhOverrideDcOffsetLatch.Value = value; } }

        DataLatchInt32 m_RhDcOffsetOverrideLatch;
        public int RhDcOffsetOverrideLatch { get { return m_RhDcOffsetOverrideLatch.Value; } set { m_RhDcOffsetOverrideLatch.Value = value; } }

        DataLatchBool m_RhOverrideDcHighPowerThresholdLatch;
        /// <summary>
        /// When true, UpdateRhGain chooses high power mode by comparing the input power with
        /// RhDcHighPowerThresholdOverrideLatch, which defaults to 20. The cal-data threshold is
        /// bypassed. It has no effect when the receiver power-mode config is Low.
        /// </summary>
        public bool RhOverrideDcHighPowerThresholdLatch { get { return m_RhOverrideDcHighPowerThresholdLatch.Value; } set { m_RhOverrideDcHighPowerThresholdLatch.Value = value; } }

        DataLatchInt32 m_RhDcHighPowerThresholdOverrideLatch;
        public int RhDcHighPowerThresholdOverrideLatch { get { return m_RhDcHighPowerThresholdOverrideLatch.Value; } set { m_RhDcHighPowerThresholdOverrideLatch.Value = value; } }

        DataLatchBool m_RhOverrideDcTargetPowerLatch;
        /// <summary>
        /// When true, UpdateRhGain replaces the cal-file target IF drive with
        /// RhDcTargetPowerOverrideLatch, which defaults to 0.
        /// </summary>
        public bool RhOverrideDcTargetPowerLatch { get { return m_RhOverrideDcTargetPowerLatch.Value; } set { m_RhOverrideDcTargetPowerLatch.Value = value; } }

        DataLatchInt32 m_RhDcTargetPowerOverrideLatch;
        public int RhDcTargetPowerOverrideLatch { get { return m_RhDcTargetPowerOverrideLatch.Value; } set { m_RhDcTargetPowerOverrideLatch.Value = value; } }

        DataLatchInt32 m_RhDcRangingModeLatch;
        /// <summary>
        /// Stored in the latch as the enum's integer value, so an integer written straight to the
        /// latch maps back through the cast. It defaults to TargetPower.
        /// </summary>
        public RhDcRangingModes RhDcCurrRangingMode { get { return (RhDcRangingModes)m_RhDcRangingModeLatch.Value; } set { m_RhDcRangingModeLatch.Value = (int)value; } }

        /// <summary>
        /// Per-head flag set by CheckDCOffsetOverride. It is true only when that head's override
        /// file supplied every row.
        /// </summary>
        bool[] m_OverrideDCOffset = new bool[HwSystemConfig.MAX_RH];
        /// <summary>
        /// Eight override values per head, read one per line from the head's override file by
        /// CheckDCOffsetOverride.
        /// </summary>
        double[,] m_DCOffsetOverrides = new double[HwSystemConfig.MAX_RH, 8];

        // ------------------------------------------------------------
        // dev only - for diagnostics

        DataLatchBool m_userDcFlatnessCorrection;
        /// <summary>
        /// Both default to true. When set, UpdateRhGain and UpdateRhOutputPower subtract the cal
        /// data's user flatness for DC and UC respectively from RhGain.
        /// </summary>
        DataLatchBool m_userUcFlatnessCorrection;

        // ------------------------------------------------------------

        DataLatchInt32 m_forceHeadChannel;

        // ------------------------------------------------------------

        public ShadowTemperatures ShadowTemperatures { get; private set; }

        /// <summary>
        /// Integer values are what the DC ranging mode latch stores.
        /// </summary>
        public enum RhDcRangingModes
        {
            SlopeAndOffset = 0,
            TargetPower = 1
        }


        #region Alloc
        /// <summary>
        /// Only stores its arguments and allocates the cal-data array. Build must still run to fill
        /// the array, allocate HeadHwId and create the latches.
        /// </summary>
        public RhCompensator(IBackDoorLatchCreator backdoorCreator, CalDataManager cm, ShadowTemperatures shadowTemp)
        {
            CalDataManager = cm;
            RhRfResponseCalData = new IRhRfResponseCalData[HwSystemConfig.MAX_RH];
            ShadowTemperatures = shadowTemp;
            m_bdLatchCreator = backdoorCreator;
            
        }

        /// <summary>
        /// For each head slot, records the hardware ID and then either uses the cal data supplied
        /// in the config or constructs and builds a type chosen by ID. It then loads DC offset
        /// overrides and creates every named latch, including the diagnostic ones. Build errors
        /// from cal-data objects go to errList. Any exception is traced and rethrown as a new
        /// Exception whose message carries the original text.
        /// </summary>
        public void Build(List<string> errList, HwAvailableVersion hwAvailable, RhConfig[] headConfigArray)
        {
            PhysicsTrace.Trace(TraceEventType.Information, "RhCompensator.Build");

            // Reallocated on every Build, so slots from an earlier Build do not carry over.
            HeadHwId = new int[HwSystemConfig.MAX_RH];

            IsWyvernLo = (hwAvailable.Lo(2).HwID == 212);

            try
            {
                for (int i = 0; i < HwSystemConfig.MAX_RH; i++)
                {
                    if (hwAvailable.HeadAvailable(i))
                    {
                        int id = hwAvailable.RfHead(i).HwID;
                        int rev = hwAvailable.RfHead(i).HwRev;
                        HeadHwId[i] = id;

                        // headConfigArray must have an entry for every present head index.
                        RhConfig config = headConfigArray[i];

                        // when creating unit test, they bring own cal data
                        if (config.calData != null)
                        {
                            // Supplied cal data is stored as is, and its Build is not called here.
                            RhRfResponseCalData[i] = config.calData;
                        }
                        else
                        {
                            // Chooses the cal-data type by hardware ID. 233, 213 and 205 each have
                            // their own type, and any other ID, 187 included, gets
                            // RhRfResponseCalData187.
                            if (id == 233)
                            {
                                // continue skips construction and Build, so this slot keeps
                                // HeadHwId set to 233 while its cal data stays whatever the array
                                // held.
                                if (rev <= 0) continue;
                                RhRfResponseCalData[i] = new RhRfResponseCalData_M1740A_1(CalDataManager, i, id, rev, config);
                            }
                            else if (id == 213)
                            {
                                RhRfResponseCalData[i] = new RhRfResponseCalDataDouble(CalDataManager, i, id, rev, config);
                            }
                            else if (id == 205)
                            {
                                RhRfResponseCalData[i] = new RhRfResponseCalData205(CalDataManager, i, id, rev, config);
                            }
                            else
                            {
                                RhRfResponseCalData[i] = new RhRfResponseCalData187(CalDataManager, i, id, rev, config);
                            }
                            // Runs only for cal data constructed here, after the type has been
                            // chosen.
                            RhRfResponseCalData[i].Build(errList);
                        }
                    }
                    else
                    {
                        // -1 marks the slot absent for GetRhCalData and GetHeadIndex.
                        HeadHwId[i] = -1;
                        RhRfResponseCalData[i] = null;
                    }
                }

                // Runs before the latches are created and reads only the per-head override files,
                // so its order relative to the latch calls does not matter.
                CheckDCOffsetOverride();
                
                // Each call creates a named latch with the default shown. The property wrappers
                // above read and write these instances.
                m_AddExtraAttenFlatness = m_bdLatchCreator.CreateBackDoorDataLatchBool("BD RhAddExtraAttenFlatness", true);
                m_AddCableLossFlatness = m_bdLatchCreator.CreateBackDoorDataLatchBool("BD RhAddCableLossFlatness", false);
                m_NormalizeATT6Flatness = m_bdLatchCreator.CreateBackDoorDataLatchBool("BD RhNormalizeATT6Flatness", true);

                m_RhOverrideDcOffsetLatch = m_bdLatchCreator.CreateBackDoorDataLatchBool("BD RhOverrideDcOffset", false);
                m_RhDcOffsetOverrideLatch = m_bdLatchCreator.CreateBackDoorDataLatchInt32("BD RhDcOffset", -40);

                m_RhOverrideDcHighPowerThresholdLatch = m_bdLatchCreator.CreateBackDoorDataLatchBool("BD RhOverrideDcHighPowerThreshold", false);
                m_RhDcHighPowerThresholdOverrideLatch = m_bdLatchCreator.CreateBackDoorDataLatchInt32("BD RhDcHighPowerThreshold", 20);

                m_RhOverrideDcTargetPowerLatch = m_bdLatchCreator.CreateBackDoorDataLatchBool("BD RhOverrideDcTargetPower", false);
                m_RhDcTargetPowerOverrideLatch = m_bdLatchCreator.CreateBackDoorDataLatchInt32("BD RhDcTargetPower", 0);
                // The default ranging mode is TargetPower, stored as its integer value.
                m_RhDcRangingModeLatch = m_bdLatchCreator.CreateBackDoorDataLatchInt32("BD RhDcRangingMode", (int) RhDcRangingModes.TargetPower);

                m_userDcFlatnessCorrection = m_bdLatchCreator.CreateBackDoorDataLatchBool("BD RhDcUserFlatnessCorrection", true);
                m_userUcFlatnessCorrection = m_bdLatchCreator.CreateBackDoorDataLatchBool("BD RhUcUserFlatnessCorrection", true);

                // -1 means no forced channel. GetChannelDef205 applies the value only when it lies
                // between 0 and the channel count minus 1.
                m_forceHeadChannel = m_bdLatchCreator.CreateBackDoorDataLatchInt32("BD RhForceHeadChannel", -1);

                // Runs last, so the diagnostic properties are reset to their defaults on every
                // Build.
                AddDiagIRMQueryLatches();
            }
            catch (Exception e)
            {
                PhysicsTrace.TraceException("RhCompensator.Build", e);
                throw (new Exception("Error in RhCompensator.Build: " + e.Message));
            }
        }

        /// <summary>
        /// Registers four read-write property latches that set the diagnostic query inputs. It then
        /// registers ten read-only latches whose lambdas call the Query methods below with the
        /// current property values. Each read of a query latch therefore re-queries the cal data
        /// for the head, channel and mode selected at that moment.
        /// </summary>
        private void AddDiagIRMQueryLatches()
        {
            DiagIRMQueryChannel = 0;
            DiagIRMQueryUSB = false;
            DiagIRMQueryHeadIndex = 0;
            DiagIRMQueryCal = false;

            m_bdLatchCreator.CreateBackDoorPropertyLatch("BD RhIRMQueryChannel", "DiagIRMQueryChannel", this, LatchAddress.AccessType.ReadWrite);
            m_bdLatchCreator.CreateBackDoorPropertyLatch("BD RhIRMQueryUSB", "DiagIRMQueryUSB", this, LatchAddress.AccessType.ReadWrite);
            m_bdLatchCreator.CreateBackDoorPropertyLatch("BD RhIRMQueryHeadIndex", "DiagIRMQueryHeadIndex", this, LatchAddress.AccessType.ReadWrite);
            m_bdLatchCreator.CreateBackDoorPropertyLatch("BD RhIRMQueryCal", "DiagIRMQueryCal", this, LatchAddress.AccessType.ReadWrite);

            // Four LO offset latches, one for each of Ip, In, Qp and Qn.
            m_bdLatchCreator.CreateBackDoorLatch("BD RhIRMQueryTxLoOffsetIp", p => QueryLoOffsetAdj(DiagIRMQueryHeadIndex, DiagIRMQueryChannel, QuadratureOffsetSignalType.Ip, DiagIRMQueryCal), null, 0, LatchAddress.AccessType.Read);
            m_bdLatchCreator.CreateBackDoorLatch("BD RhIRMQueryTxLoOffsetIn", p => QueryLoOffsetAdj(DiagIRMQueryHeadIndex, DiagIRMQueryChannel, QuadratureOffsetSignalType.In, DiagIRMQueryCal), null, 0, LatchAddress.AccessType.Read);
            m_bdLatchCreator.CreateBackDoorLatch("BD RhIRMQueryTxLoOffsetQp", p => QueryLoOffsetAdj(DiagIRMQueryHeadIndex, DiagIRMQueryChannel, QuadratureOffsetSignalType.Qp, DiagIRMQueryCal), null, 0, LatchAddress.AccessType.Read);
            m_bdLatchCreator.CreateBackDoorLatch("BD RhIRMQueryTxLoOffsetQn", p => QueryLoOffsetAdj(DiagIRMQueryHeadIndex, DiagIRMQueryChannel, QuadratureOffsetSignalType.Qn, DiagIRMQueryCal), null, 0, LatchAddress.AccessType.Read);

            m_bdLatchCreator.CreateBackDoorLatch("BD RhIRMQueryTxPhaseAdjI", p => QueryIRMPhaseAdj(DiagIRMQueryHeadIndex, DiagIRMQueryChannel, true, QuadratureSignalType.I, DiagIRMQueryCal), null, 0, LatchAddress.AccessType.Read);
            m_bdLatchCreator.CreateBackDoorLatch("BD RhIRMQueryTxPhaseAdjQ", p => QueryIRMPhaseAdj(DiagIRMQueryHeadIndex, DiagIRMQueryChannel, true, QuadratureSignalType.Q, DiagIRMQueryCal), null, 0, LatchAddress.AccessType.Read);

            m_bdLatchCreator.CreateBackDoorLatch("BD RhIRMQueryRxPhaseAdjI", p => QueryIRMPhaseAdj(DiagIRMQueryHeadIndex, DiagIRMQueryChannel, false, QuadratureSignalType.I, DiagIRMQueryCal), null, 0, LatchAddress.AccessType.Read);
            m_bdLatchCreator.CreateBackDoorLatch("BD RhIRMQueryRxPhaseAdjQ", p => QueryIRMPhaseAdj(DiagIRMQueryHeadIndex, DiagIRMQueryChannel, false, QuadratureSignalType.Q, DiagIRMQueryCal), null, 0, LatchAddress.AccessType.Read);

            m_bdLatchCreator.CreateBackDoorLatch("BD RhIRMQueryRxFineGainI", p => QueryIRMGainAdj(DiagIRMQueryHeadIndex, DiagIRMQueryChannel, QuadratureSignalType.I, DiagIRMQueryCal), null, 0, LatchAddress.AccessType.Read);
            m_bdLatchCreator.CreateBackDoorLatch("BD RhIRMQueryRxFineGainQ", p => QueryIRMGainAdj(DiagIRMQueryHeadIndex, DiagIRMQueryChannel, QuadratureSignalType.Q, DiagIRMQueryCal), null, 0, LatchAddress.AccessType.Read);
        }

        /// <summary>
        /// Returns 0 when the head's cal data is not RhRfResponseCalData_M1740A_1, including when
        /// it is null, and also when any exception is thrown. queryCal picks the cal-file variant,
        /// which also takes DiagIRMQueryUSB, over the current adjustment.
        /// </summary>
        private ulong QueryIRMGainAdj(int index, int chan, QuadratureSignalType type, bool queryCal)
        {
            try
            {
                // An index outside the array throws here and is caught below.
                RhRfResponseCalData_M1740A_1 iRMICalData = RhRfResponseCalData[index] as RhRfResponseCalData_M1740A_1;

                if (iRMICalData == null)
                {
                    return 0;
                }

                if (queryCal)
                {
                    return (ulong)iRMICalData.QueryIRMGainAdjCal((HeadChannels)chan, type, DiagIRMQueryUSB);
                }

                return (ulong)iRMICalData.QueryIRMGainAdj((HeadChannels)chan, type);
            }
            catch
            {
                return 0;
            }
        }

        /// <summary>
        /// Same pattern as QueryIRMGainAdj. A head without M1740A_1 cal data gives 0, but an
        /// exception gives the fixed value 0x20 rather than 0.
        /// </summary>
        private ulong QueryIRMPhaseAdj(int index, int chan, bool isSource, QuadratureSignalType signal, bool queryCal)
        {
            try
            {
                RhRfResponseCalData_M1740A_1 iRMICalData = RhRfResponseCalData[index] as RhRfResponseCalData_M1740A_1;

                if (iRMICalData == null)
                {
                    return 0;
                }

                // Maps the source flag to the converter: source is UC, receive is DC.
                HeadConverterType type = isSource ? HeadConverterType.UC : HeadConverterType.DC;

                if (queryCal)
                {
                    return (ulong)iRMICalData.QueryIRMPhaseAdjCal(type, (HeadChannels)chan, signal, DiagIRMQueryUSB);
                }

                return (ulong)iRMICalData.QueryIRMPhaseAdj(type, (HeadChannels)chan, signal);
            }
            catch
            {
                return 0x20;
            }
        }

        /// <summary>
        /// Same pattern for LO offsets. A head without M1740A_1 cal data gives 0, and an exception
        /// gives the fixed value 0x7f.
        /// </summary>
        private ulong QueryLoOffsetAdj(int index, int chan, QuadratureOffsetSignalType signal, bool queryCal)
        {
            try
            {
                RhRfResponseCalData_M1740A_1 iRMICalData = RhRfResponseCalData[index] as RhRfResponseCalData_M1740A_1;

                if (iRMICalData == null)
                {
                    return 0;
                }

                if (queryCal)
                {
                    return (ulong)iRMICalData.QueryLoOffsetAdjCal((HeadChannels)chan, signal, DiagIRMQueryUSB);
                }
                
                return (ulong)iRMICalData.QueryLoOffsetAdjust((HeadChannels)chan, signal);
            }
            catch
            {
                return 0x7f;
            }
        }

        public void BuildUcFlatnessData(CalFile cableLossOffset, int UcCableLossCol)
        {
        }

        /// <summary>
        /// Returns null when index is MAX_RH or more, or when the slot is marked absent with -1.
        /// Otherwise it returns the stored entry, which can itself be null, as for a skipped ID-233
        /// head.
        /// </summary>
        public IRhRfResponseCalData GetRhCalData(int index)
        {
            if (index < HwSystemConfig.MAX_RH && HeadHwId[index] >= 0)
            {
                return RhRfResponseCalData[index];
            }

            return null;
        }
        #endregion

        #region Updates

        /// <summary>
        /// Fills the channel, LO frequency, IF frequency, IF cable-align indexes and
        /// spectrum-reversal flag of the result. Both update methods depend on these fields. Any
        /// config that is not a UC config is cast to RhDcCompensatorConfig, so another config type
        /// would throw here.
        /// </summary>
        private void GetFrequencies(RhCompensatorConfig config, IRhCompensatorResult result, IRhRfResponseCalData calData)
        {
            // determine Tx or Rx
            HeadConverterType sourceType;
            bool isSEM = false;

            if (config is RhUcCompensatorConfig)
            {
                sourceType = HeadConverterType.UC;
            }
            else
            {
                sourceType = HeadConverterType.DC;
                // For DC, the SEM segment flag becomes the frequency-override flag of channel
                // selection. An out-of-range frequency then falls back to the lowest or highest
                // channel instead of throwing.
                isSEM = ((RhDcCompensatorConfig)config).SEM_isSegment;
            }

            double rfFreq = config.Frequency;
            // select channel
            int channel;
            double loFreq;

            // Throws when the head has no cal data or when no channel covers the frequency and the
            // override flag is false.
            GetRhChannelDef(config.headIndex, isSEM, rfFreq, sourceType, out channel, out loFreq);
            result.Channel = channel;
            result.LOFreq = loFreq;

            // get IF freqs
            bool isSpectrumReversal;
            // Uses the LO frequency just stored in the result, so the channel selection must come
            // first.
            double ifFreq = calData.GetIFFreq((HeadChannels)channel, sourceType, rfFreq, result.LOFreq, out isSpectrumReversal);
            double ifActualFreq = ifFreq;
            double ifFreqIndex = calData.QueryFrequencyIndex_IFCableAlign(ifFreq);
            double ifActualFreqIndex = ifFreqIndex;

            // With a zero IfOffset the actual IF equals the nominal IF and no second index lookup
            // is made. For example, an IF of 1.0e9 with an offset of 2e6 gives an actual IF of
            // 1.002e9 and a fresh index for that frequency.
            if (config.IfOffset != 0)
            {
                ifActualFreq = ifFreq + config.IfOffset;
                ifActualFreqIndex = calData.QueryFrequencyIndex_IFCableAlign(ifActualFreq);
            }
            
            result.IFFreq = ifFreq;
            result.IFFreqIndex = ifFreqIndex;
            result.IFActualFreq = ifActualFreq;
            result.IFActualFreqIndex = ifActualFreqIndex;
            result.SpectrumReversal = isSpectrumReversal;
        }


        /// <summary>
        /// Fills a DC result for an input power in the following order: frequencies, filters, IF
        /// cable loss, LO drive, target IF drive, attenuator state, power mode, DC attenuator state
        /// and gain corrections. A per-head file may then overwrite the attenuators. The head at
        /// config.headIndex must have non-null cal data.
        /// </summary>
        public void UpdateRhGain(RhDcCompensatorConfig config, double inputPower, RhDcCompensatorResult result, bool tempCompOn)
        {
            // SEM handling here needs a nonzero segment index, while GetFrequencies looked only at
            // SEM_isSegment. Segment 0 therefore still gets override channel selection but no
            // separate segment IF or flatness.
            bool isSEM = (config.SEM_isSegment && config.SEM_SegmentIndex != 0);
            int headIndex = config.headIndex;
            IRhRfResponseCalData calData = RhRfResponseCalData[headIndex];
            // The settings object obtained here is passed to SetLoAtten, QueryDCAttenState and the
            // second variable power-mode query.
            RhHwSettings hwSettings = calData.VerifyHwConfig(result);

            GetFrequencies(config, result, calData);

            int channel = result.Channel;
            calData.QueryFilters(config, result);

            // IF cable loss at the nominal IF index. It is later compared with the segment-centre
            // loss in RhSEMGainDelta.
            result.IfCableLoss = calData.QueryCableLoss(HeadConverterType.DC, result.IFFreqIndex);

            double totalSegmentIfCableLossdB = 0.0;
            // For a SEM segment, the cable loss is taken again at the IF of the segment centre
            // frequency, using the same channel and LO.
            if (isSEM)
            {
                result.SEMIFFreq = calData.GetIFFreq((HeadChannels)channel, HeadConverterType.DC, config.SEM_centerFreq, result.LOFreq);
                double semIFFreqIndex = calData.QueryFrequencyIndex_IFCableAlign(result.SEMIFFreq);
                totalSegmentIfCableLossdB = calData.QueryCableLoss(HeadConverterType.DC, semIFFreqIndex);                
            }

            // query LO drive values
            double loAttenIndex;
            double loPower;

            double unusedAtten, out1Atten, out2Atten;
            // false selects the receive side. The fourth and fifth outputs fill the main and
            // out1/out2 LO attenuators of the result.
            calData.LoPowerCalData.QueryRhLoAttenuation((uint)channel, false, out loAttenIndex, out loPower, out unusedAtten, out out1Atten, out out2Atten);
            result.LoSettings.MainAttendB.Val = out1Atten; // LO_MAIN uses out1 attens
            result.LoSettings.Out1AttendB.Val = out2Atten;
            result.LoSettings.Out2AttendB.Val = out2Atten;
            result.LoSettings.Power.Val = loPower;

            // set LO drive atten            
            calData.SetLoAtten((int)loAttenIndex, false, channel, result.LOFreq, hwSettings);

            // highPowerMode stays false unless the power-mode block below sets it, and
            // powerModeOffset stays 0.0 when high power mode is not used.
            bool highPowerMode = false;
            double powerModeOffset = 0.0;
            int extraAttenIndex = 0;
            double extraAtten;


            // ------------------------------------------------------------------------------

            // get the IF drive value
            // note: the IF drive for the current channel and freq generally gets adjusted during verify to account for IF/RF best match path selection at exactly
            // the frequency specified
            // we want to compute the DAC value we need for this channel and freq in order to comp, so
            // we're going to use the generic XY flatness response to compute the value needed for this channel and a calculated generic, index-n based
            // IF frequency
            // Note that the UC does the same
            bool isBypassIf5dB = true;
            // Two flatness indexes for the same RF frequency: one with the result's LO frequency
            // for the IF drive, and one with LO 0.0 for slope and power-mode lookups.
            double dacIfDriveFreq = calData.QueryFrequencyIndex_UCDCFlatness(config.Frequency, HeadConverterType.DC, (HeadChannels)channel, result.LOFreq);
            double slopeGenericIfIndex = calData.QueryFrequencyIndex_UCDCFlatness(config.Frequency, HeadConverterType.DC, (HeadChannels)channel, 0.0);
            double semGenericIfIndex = dacIfDriveFreq;
            double semSlopeGenericIfIndex = slopeGenericIfIndex;

            // For SEM, both indexes are recomputed at the segment centre frequency. They are used
            // for the segment's flatness and variable power-mode offset.
            if (isSEM)
            {
                semGenericIfIndex = calData.QueryFrequencyIndex_UCDCFlatness(config.SEM_centerFreq, HeadConverterType.DC, (HeadChannels)channel, result.LOFreq);
                semSlopeGenericIfIndex = calData.QueryFrequencyIndex_UCDCFlatness(config.SEM_centerFreq, HeadConverterType.DC, (HeadChannels)channel, 0.0);
            }

            RhPowerModeConfig receiverPowerModeConfig = calData.ReceiverHighPowerModeConfig;
            double tempOffset = 0.0d;

            // get temperature to use for this head - it is based on the head cal board temperature
            if (tempCompOn)
            {
                // A cal-file temperature of 0.1 or less leaves tempOffset at 0. Otherwise the
                // offset is the current head temperature minus the cal temperature, so 45 measured
                // against 40 at cal gives +5.
                double timeTempValue = calData.QueryTempCompFileTemperature(slopeGenericIfIndex, 0, HeadConverterType.DC, (HeadChannels)channel);
                PhysicsTrace.Trace(TraceEventType.Information, String.Format("Reading temperature used during Head calibration: {0}", timeTempValue));
                if (timeTempValue > 0.1) // default is zero which means off
                {
                    double temp = ShadowTemperatures.GetRfHeadTemperature(headIndex);                    
                    tempOffset = temp - timeTempValue;
                    PhysicsTrace.Trace(TraceEventType.Information, String.Format("Reading current Head Temperature: {0}", temp));
                }
                else
                {
                    PhysicsTrace.Trace(TraceEventType.Information, "RX head Temp Comp disabled, missing cal data temperature");
                }
            }

            // query target power value from cal file
            double targetIFDrive = calData.QueryTargetIfDrive(config, result, dacIfDriveFreq);

            // allow user to override with a commanded target power
            if (RhOverrideDcTargetPowerLatch)
            {
                targetIFDrive = RhDcTargetPowerOverrideLatch;
            }

            // dac atten value is input power - computed IF drive
            double driveAtten = inputPower - targetIFDrive;


            // The first attenuator query uses full-power driveAtten. For example, an input of 10
            // with a target IF drive of -5 gives 15. Its returned mode is used only when neither a
            // threshold override nor a valid cal threshold applies.
            bool tempHighPowerMode = calData.QueryAttenState(config, result, dacIfDriveFreq, tempOffset, driveAtten, out extraAtten);


            // check for force of high power mode
            if (receiverPowerModeConfig != RhPowerModeConfig.Low)
            {
                // check for user override of high power threshold
                if (RhOverrideDcHighPowerThresholdLatch)
                {
                    // The override threshold is an integer latch and the comparison is inclusive.
                    // An input of 20 against the default threshold of 20 selects high power mode.
                    highPowerMode = (inputPower >= RhDcHighPowerThresholdOverrideLatch);
                }
                else if (calData.ReceiverHighPowerThresholdValid)
                {
                    // The cal threshold is per channel and also inclusive. For example, a
                    // threshold of 18 with an input of 18.0 selects high power mode.
                    double threshold = calData.QueryPowerModeThreshold(HeadConverterType.DC, (HeadChannels)channel);
                    highPowerMode = (inputPower >= threshold);
                }
                else  // current behavior!
                {
                    highPowerMode = tempHighPowerMode;
                }
            }

            // save extra atten fom first call, queryAttenState
            // if highPowerMode, the calc of inputPower is different. 
            extraAttenIndex = result.Atten_Index;

            // override queryAttenState value
            result.HighPowerMode = highPowerMode;
            highPowerMode = result.HighPowerMode;


            // ------------------------------------------------------------------------------
            // HIGH POWER MODE PATH
            if (highPowerMode)
            {
                // determined by receiver cal data - ignores user overrides
                if (receiverPowerModeConfig == RhPowerModeConfig.Variable)
                {
                    // Passing null hwSettings queries the variable offset before the DC
                    // attenuators are set. It is queried again with hwSettings after
                    // QueryDCAttenState.
                    powerModeOffset = calData.QueryVariablePowerModeOffset(slopeGenericIfIndex, HeadConverterType.DC, (HeadChannels)channel, null);
                }
                else
                {
                    powerModeOffset = calData.QueryPowerModeOffset(slopeGenericIfIndex, HeadConverterType.DC, (HeadChannels)channel);
                }

                // base the drive atten on the offset power mode atten, rather than the full power
                driveAtten = inputPower - powerModeOffset - targetIFDrive;

                // The second attenuator query uses the drive attenuation reduced by the power-mode
                // offset. With input 10, offset 20 and target -5 it becomes -5. extraAttenIndex
                // still holds the Atten_Index from the first query.
                tempHighPowerMode = calData.QueryAttenState(config, result, dacIfDriveFreq, tempOffset, driveAtten, out extraAtten);
            }

            // Sets the DC attenuator state from the final mode and the attenuator index captured
            // after the first QueryAttenState.
            calData.QueryDCAttenState(highPowerMode, extraAttenIndex, (HeadChannels)channel, hwSettings, dacIfDriveFreq);


            // ------------------------------------------------------------------------------

            double vpmOffset = 0.0;
            // The variable offset is re-read with the settings just written. When the head is in
            // SEM, the displayed offset vpmOffset comes from the segment-centre index instead.
            if (highPowerMode && receiverPowerModeConfig == RhPowerModeConfig.Variable)
            {
                powerModeOffset = calData.QueryVariablePowerModeOffset(slopeGenericIfIndex, HeadConverterType.DC, (HeadChannels)channel, hwSettings);
                vpmOffset = powerModeOffset;  // save displayed comp gain

                if (isSEM)
                {
                    vpmOffset = calData.QueryVariablePowerModeOffset(semSlopeGenericIfIndex, HeadConverterType.DC, (HeadChannels)channel, hwSettings);
                }
            }

            // adjust the internal head gain for VPM
            result.RhGain -= powerModeOffset;

            // add in user DC Flatness
            if (m_userDcFlatnessCorrection.Value)
            {
                // Subtracted after the power-mode offset. The flag passed is the mode stored in
                // the result.
                result.RhGain -= calData.QueryUserFlatness(HeadConverterType.DC, config.Frequency, result.HighPowerMode);
            }
            
            // ------------------------------------------------------------------------------
            // save freq response value
            // this is the magntidue XY response in dB for a specific freq and cal board temperature
            // for DC head
            // save to the result
            double semFlatness = 0.0d;
            if (isSEM)
            {
                // Segment flatness is the negated DC flatness at the segment-centre index minus
                // vpmOffset. It stays 0.0 outside SEM.
                semFlatness = -1 * calData.QueryDcFlatnessResponse(semGenericIfIndex, extraAttenIndex, (HeadChannels)channel, result.LOFreq) - vpmOffset; 
            }

            // The delta is semFlatness - RhGain - (segment loss - nominal loss). For example,
            // semFlatness 2, RhGain -3, segment loss 4 and nominal loss 3 give 2 + 3 - 1 = 4.
            result.RhSEMGainDelta = semFlatness - result.RhGain + -1 * (totalSegmentIfCableLossdB - result.IfCableLoss);

            // Runs last, so a matching override row replaces the attenuator values chosen above.
            // Its return value is not used here.
            CheckAndOverrideDCAttens(ref result, config.Frequency, inputPower, headIndex);
        }

        /// <summary>
        /// Looks up the head's RhDcAttenOverride CSV in a fixed folder. A match writes ATT6_4 from
        /// a decimal field and ATT7_2 from a hexadecimal field. The method returns true only when
        /// both fields parse and the result's settings are RhHwSettingsSingle.
        /// </summary>
        private bool CheckAndOverrideDCAttens(ref RhDcCompensatorResult setup, double freq, double amp, int headIndex)
        {
            string genericFile = string.Format("RhDcAttenOverride_{0}.csv", headIndex);
            string filePath = "E:\\AlignDataStorage\\" + genericFile;
            bool returnValue = false;

            if (File.Exists(filePath))
            {
                // A null result means no row matched this frequency and amplitude with the
                // tolerances 1.0 and 0.1, so nothing changes.
                string[] fields = CommonCompensator.GetGenericAttenOverrides(filePath, freq, amp, 1.0, 0.1);
                if (fields != null)
                {
                    int att6;
                    int att72;
                    bool success = true;

                    try
                    {
                        // Any parse failure, or fewer than two fields, zeroes both values and
                        // leaves the settings untouched.
                        att6 = int.Parse(fields[0]);

                        // deal with hex file format - I know - lame :)
                        att72 = int.Parse(fields[1], System.Globalization.NumberStyles.HexNumber);
                        success = true;
                    }
                    catch
                    {
                        att6 = 0;
                        att72 = 0;
                        success = false;
                    }

                    // Other settings types are left unchanged. The values are truncated to byte
                    // and ushort, so a hex field "1A" gives 26 in ATT7_2.
                    if (success && setup.HwSettings is RhHwSettingsSingle)
                    {
                        RhHwSettingsSingle hw = (RhHwSettingsSingle)setup.HwSettings;
                        hw.ATT6_4_dB.val = (byte)att6;
                        hw.ATT7_2_DAC.val = (ushort)att72;
                        returnValue = true;
                    }
                }
            }
            return returnValue;
        }        

        /// <summary>
        /// Fills a UC result for config.Level using the same steps as the DC path: frequencies,
        /// filters, cable loss and LO drive. It then sets the attenuator state, optionally with the
        /// source power-mode offset, subtracts the gain corrections and computes IfPower. A
        /// matching per-head file may finally overwrite the attenuators.
        /// </summary>
        public void UpdateRhOutputPower(RhUcCompensatorConfig config, RhUcCompensatorResult result, bool tempCompOn)
        {
            int headIndex = config.headIndex;
            IRhRfResponseCalData calData = RhRfResponseCalData[headIndex];
            RhHwSettings hwSettings = calData.VerifyHwConfig(result);

            // set LO freq in result
            GetFrequencies(config, result, calData);

            // select UC channel for freq
            int channel = result.Channel;
            calData.QueryFilters(config, result);
            // The UC side queries cable loss through the config and result overload, not through
            // an IF index.
            result.IfCableLoss = calData.QueryCableLoss(config, result);

            double lo_atten_index, lo_power, unused_atten, out2_atten, out1_atten;
            // The fourth output goes into out2_atten and the fifth into out1_atten, so the main LO
            // attenuator again takes the fourth output and Out1/Out2 take the fifth, as in the DC
            // path.
            calData.LoPowerCalData.QueryRhLoAttenuation((uint)channel, true, out lo_atten_index, out lo_power, out unused_atten, out out2_atten, out out1_atten);
            result.LoSettings.MainAttendB.Val = out2_atten; // LO_MAIN uses out2 attens
            result.LoSettings.Out1AttendB.Val = out1_atten;
            result.LoSettings.Out2AttendB.Val = out1_atten;
            result.LoSettings.Power.Val = lo_power;                        

            // assumes 1dB points, indexes off two dB points
            calData.SetLoAtten(config, result, (int)lo_atten_index);


            // This one generic flatness index serves the target drive, the temperature, the
            // attenuator and the power-mode queries.
            double genericFreq = calData.QueryFrequencyIndex_UCDCFlatness(config, result);
            double dacIfDrive = calData.QueryTargetIfDrive(config, result, genericFreq);

            // Drive attenuation is the target IF drive minus the requested level. A target of 0
            // with a level of -30 gives 30.
            double driveAtten = dacIfDrive - config.Level;

            double ucOffset;
            double extraAtten;
            
            double tempOffset = 0.0;
            // get temperature to use for this head
            if (tempCompOn) // match what's in DC
            {
                double timeTempInCelsius = calData.QueryTempCompFileTemperature(genericFreq, 0, HeadConverterType.UC, (HeadChannels)channel);
                PhysicsTrace.Trace(TraceEventType.Information, String.Format("Reading temperature used during Head calibration: {0}", timeTempInCelsius));
                // Same rule as DC: a cal temperature of 0.1 or less leaves tempOffset at 0.
                if (timeTempInCelsius > 0.1)  // default is zero which means off
                {
                    double temp = ShadowTemperatures.GetRfHeadTemperature(headIndex);
                    tempOffset = temp - timeTempInCelsius;
                    PhysicsTrace.Trace(TraceEventType.Information, String.Format("Reading current Head Temperature: {0}", temp));
                }
                else
                {
                    PhysicsTrace.Trace(TraceEventType.Information, "TX head Temp Comp disabled, missing cal data temperature");
                }
            }

            // prevents high power offsets from altering out_low_power_mode which is saved/restored by the timing
            result.LowPowerMode = false;
            // A true return switches to the offset path below. LowPowerMode was cleared first, so
            // this first query sees it false.
            bool highPowerMode = calData.QueryAttenState(config, result, genericFreq, tempOffset, driveAtten, out extraAtten);
            // Variable mode queries the offset twice: once without settings to size the
            // attenuation and once with hwSettings after the second attenuator query.
            RhPowerModeConfig sourcePowerModeConfig = calData.SourceLowPowerModeConfig;
            if (highPowerMode)
            {
                if (sourcePowerModeConfig == RhPowerModeConfig.Variable)
                {
                    ucOffset = calData.QueryVariablePowerModeOffset(genericFreq, HeadConverterType.UC, (HeadChannels)channel, null);
                }
                else
                {
                    ucOffset = calData.QueryPowerModeOffset(genericFreq, HeadConverterType.UC, (HeadChannels)channel);
                }

                // Set before the second query, so that query works with LowPowerMode true and the
                // reduced attenuation. With 30 and an offset of 20 that is 10.
                result.LowPowerMode = true;
                calData.QueryAttenState(config, result, genericFreq, tempOffset, driveAtten - ucOffset, out extraAtten);

                // variable mode can override cal value
                if (sourcePowerModeConfig == RhPowerModeConfig.Variable)
                {
                    ucOffset = calData.QueryVariablePowerModeOffset(genericFreq, HeadConverterType.UC, (HeadChannels)channel, hwSettings);
                }

                // Only this path subtracts the power-mode offset. Otherwise RhGain keeps whatever
                // the earlier queries left.
                result.RhGain -= ucOffset;
            }

            // add in user UC Flatness
            if (m_userUcFlatnessCorrection.Value)
            {
                result.RhGain -= calData.QueryUserFlatness(HeadConverterType.UC, config.Frequency, false);
            }
            
            // IF power is the level minus the final gain. For example, a level of -30 with RhGain
            // 25 gives -55.
            result.IfPower = config.Level - result.RhGain;

            // Trace only. The override has already been applied when this returns true.
            if (CheckAndOverrideUCAttens(ref result, config.Frequency, config.Level, headIndex))
            {
                PhysicsTrace.Trace(TraceEventType.Information, "Head UC attens overwritten by file.");
            }
        }

        /// <summary>
        /// Delegates to the head's cal data. A null entry for an absent head throws here.
        /// </summary>
        public double GetIFFreq(int headIndex, HeadChannels channel, HeadConverterType converterType, double rfFrequency, double loFrequency)
        {
            return RhRfResponseCalData[headIndex].GetIFFreq(channel, converterType, rfFrequency, loFrequency);
        }

        /// <summary>
        /// Picks the DC channel for rfFrequency without frequency override, then converts
        /// ifFrequency back to RF. The conversion uses the caller's loFrequency, and the LO
        /// frequency from channel selection is discarded.
        /// </summary>
        public double UpdateDcRfFreq(int headIndex, double rfFrequency, double ifFrequency, double loFrequency)
        {
            // dc channel
            int channel; 
            double loFreq; 

            GetRhChannelDef(headIndex, false, rfFrequency, HeadConverterType.DC, out channel, out loFreq);

            return RhRfResponseCalData[headIndex].GetRFFreq((HeadChannels)channel, HeadConverterType.DC, ifFrequency, loFrequency);

        }

        /// <summary>
        /// UC counterpart of CheckAndOverrideDCAttens. It reads three fields, ATT6_1 and ATT6_2 in
        /// decimal and ATT7_1 in hexadecimal. It writes them only when all three parse and the
        /// settings are RhHwSettingsSingle.
        /// </summary>
        private bool CheckAndOverrideUCAttens(ref RhUcCompensatorResult setup, double freq, double amp, int headIndex)
        {
            string genericFile = string.Format("RhUcAttenOverride_{0}.csv", headIndex);
            string filePath = "E:\\AlignDataStorage\\" + genericFile;
            bool returnValue = false;

            if (File.Exists(filePath))
            {
                string[] fields = CommonCompensator.GetGenericAttenOverrides(filePath, freq, amp, 1.0, 0.1);
                if (fields != null)
                {
                    int att6_1;
                    int att6_2;
                    int att7;
                    bool success = true;
                    try
                    {
                        // Fewer than three fields or a bad number lands in the catch, and the
                        // settings are left as they were.
                        att6_1 = int.Parse(fields[0]);
                        att6_2 = int.Parse(fields[1]);

                        //deal with hex files format - I know - lame :)
                        att7 = int.Parse(fields[2], System.Globalization.NumberStyles.HexNumber);
                        success = true;
                    }
                    catch
                    {
                        att6_1 = 0;
                        att6_2 = 0;
                        att7 = 0;
                        success = false;
                    }

                    // Only RhHwSettingsSingle settings are overwritten, with each value truncated
                    // to byte or ushort.
                    if (success && setup.HwSettings is RhHwSettingsSingle)
                    {
                        RhHwSettingsSingle hw = (RhHwSettingsSingle)setup.HwSettings;
                        hw.ATT6_1_dB.val = (byte)att6_1;
                        hw.ATT6_2_dB.val = (byte)att6_2;
                        hw.ATT7_1_DAC.val = (ushort)att7;
                        returnValue = true;
                    }
                }
            }
            return returnValue;
        }
        #endregion

        #region helpers      

        /// <summary>
        /// Maps both the A and the T_RR_RK port of head n to index n-1. Any other path leaves 0. If
        /// the chosen slot is marked absent, the result falls back to head 0, so RFIO_RH_3A with no
        /// head 3 returns 0.
        /// </summary>
        public int GetHeadIndex(CRFSourceRFIO rfPath)
        {
            int headIndex = 0;
            switch (rfPath)
            {
                case CRFSourceRFIO.RFIO_RH_1A:
                case CRFSourceRFIO.RFIO_RH_1T_RR_RK:
                    headIndex = 0;
                    break;

                case CRFSourceRFIO.RFIO_RH_2A:
                case CRFSourceRFIO.RFIO_RH_2T_RR_RK:
                    headIndex = 1;
                    break;

                case CRFSourceRFIO.RFIO_RH_3A:
                case CRFSourceRFIO.RFIO_RH_3T_RR_RK:
                    headIndex = 2;
                    break;

                case CRFSourceRFIO.RFIO_RH_4A:
                case CRFSourceRFIO.RFIO_RH_4T_RR_RK:
                    headIndex = 3;
                    break;

                case CRFSourceRFIO.RFIO_RH_5A:
                case CRFSourceRFIO.RFIO_RH_5T_RR_RK:
                    headIndex = 4;
                    break;

                case CRFSourceRFIO.RFIO_RH_6A:
                case CRFSourceRFIO.RFIO_RH_6T_RR_RK:
                    headIndex = 5;
                    break;
            }
            // Needs HeadHwId, so Build must have run.
            if (HeadHwId[headIndex] < 0) headIndex = 0;

            return headIndex;
        }

        /// <summary>
        /// Same mapping and same fallback to 0 as the CRFSourceRFIO overload, but for SignalInput
        /// values.
        /// </summary>
        public int GetHeadIndex(SignalInput input)
        {
            int headIndex = 0;
            switch (input)
            {
                case SignalInput.RFIO_RH_1T_RR_RK:
                case SignalInput.RFIO_RH_1A:
                    headIndex = 0;
                    break;
                case SignalInput.RFIO_RH_2T_RR_RK:
                case SignalInput.RFIO_RH_2A:
                    headIndex = 1;
                    break;
                case SignalInput.RFIO_RH_3T_RR_RK:
                case SignalInput.RFIO_RH_3A:
                    headIndex = 2;
                    break;
                case SignalInput.RFIO_RH_4T_RR_RK:
                case SignalInput.RFIO_RH_4A:
                    headIndex = 3;
                    break;
                case SignalInput.RFIO_RH_5T_RR_RK:
                case SignalInput.RFIO_RH_5A:
                    headIndex = 4;
                    break;
                case SignalInput.RFIO_RH_6T_RR_RK:
                case SignalInput.RFIO_RH_6A:
                    headIndex = 5;
                    break;
            }
            if (HeadHwId[headIndex] < 0) headIndex = 0;

            return headIndex;
        }

        /// <summary>
        /// Throws when the slot has no cal data. Hardware ID 187 uses GetChannelDef187. Every other
        /// ID uses GetChannelDef205, which also applies the forced-channel latch.
        /// </summary>
        public void GetRhChannelDef(int headIndex, bool isFreqOverride, double frequency, HeadConverterType converterType, out int channel, out double loFreq)
        {
            IRhRfResponseCalData responseCalData = RhRfResponseCalData[headIndex];

            if (responseCalData == null)
            {
                throw new Exception("Head not available at index: " + headIndex.ToString());
            }

            if (HeadHwId[headIndex] == 187)
            {
                GetChannelDef187(responseCalData, isFreqOverride, frequency, converterType, out channel, out loFreq);
            }
            else
            {
                GetChannelDef205(responseCalData, isFreqOverride, frequency, converterType, out channel, out loFreq, m_forceHeadChannel.Value);
            }

        }

        /// <summary>
        /// Use this api to get head complex flatness response for an RH head, such as for verify.
        /// Takes into account the NormalizeATT6Flatness flag, AddCableLossFlatness and AddExtraAttenFlatness                
        /// </summary>
        public Complex QueryFlatness(int headIndex, RhDcCompensatorResult rhResult, double offsetFrequency)
        {
            // An ifFreq of 0.0 tells the next overload to use the IF frequency stored in the
            // result.
            return QueryFlatness(headIndex, rhResult, 0.0, offsetFrequency);
        }

        /// <summary>
        /// Converts the result's IF plus offsetFrequency back to RF on the result's channel and LO.
        /// It then queries the general overload with the result's attenuator index. HighPowerMode
        /// becomes the extraFEAtten flag, and the result's settings are passed along.
        /// </summary>
        public Complex QueryFlatness(int headIndex, RhDcCompensatorResult rhResult, double ifFreq, double offsetFrequency)
        {
            RhHwSettings hwSettings = rhResult.HwSettings;

            // 0.0 is the "not given" value, so an explicit IF of exactly 0.0 cannot be requested.
            if (ifFreq == 0.0)
            {
                ifFreq = rhResult.IFFreq;
            }
            IRhRfResponseCalData calData = RhRfResponseCalData[headIndex];

            int channel = rhResult.Channel;
            double loFreq = rhResult.LOFreq;
            // Example: an IF of 1.0e9 with an offsetFrequency of 5e6 is converted at 1.005e9.
            double rfFreq = calData.GetRFFreq((HeadChannels)channel, HeadConverterType.DC, ifFreq + offsetFrequency, loFreq);

            int attenIndex = rhResult.Atten_Index;
            bool highPowerMode = rhResult.HighPowerMode;

            return QueryFlatness(HeadConverterType.DC, headIndex, channel, rfFreq, loFreq, attenIndex, highPowerMode, hwSettings);

        }

        /// <summary>
        /// Use this api to get head complex flatness response for an RH head, such as for verify.
        /// Takes into account the NormalizeATT6Flatness flag, AddCableLossFlatness and AddExtraAttenFlatness                
        /// </summary>
        /// <param name="offsetFrequency">used for TracheSpan</param>
        /// <returns></returns>
        public Complex QueryFlatness(int headIndex, RhUcCompensatorResult rhResult, double offsetFrequency)
        {
            return QueryFlatness(headIndex, rhResult, 0.0, offsetFrequency);
        }

        /// <summary>
        /// UC version: the same IF default and RF conversion as the DC overload. Only the
        /// attenuator index is forwarded, so extraFEAtten stays false and hwSettings null.
        /// </summary>
        public Complex QueryFlatness(int headIndex, RhUcCompensatorResult rhResult, double ifFreq, double offsetFrequency)
        {
            if (ifFreq == 0.0)  
            {
                ifFreq = rhResult.IFFreq;
            }
            IRhRfResponseCalData calData = RhRfResponseCalData[headIndex];

            int channel = rhResult.Channel;
            double loFreq = rhResult.LOFreq;
            double rfFreq = calData.GetRFFreq((HeadChannels)channel, HeadConverterType.UC, ifFreq + offsetFrequency, loFreq);

            return QueryFlatness(HeadConverterType.UC, headIndex, channel, rfFreq, loFreq, rhResult.Atten_Index);
        }

        /// <summary>
        /// use the other overloads if possible
        /// most params only for DC.
        /// </summary>
        public Complex QueryFlatness(HeadConverterType converterType, int headIndex, int headChannel, double rfFreq, double loFreq,
                                      int attenIndex = 0, bool extraFEAtten = false, RhHwSettings hwSettings = null)
        {
            // Looks up the flatness index for rfFreq on the given LO. For DC, it applies optional
            // ATT6 normalisation, cable-loss and extra-atten factors, each a complex multiply. For
            // UC, it returns the cal data's flatness at attenIndex unchanged.
            IRhRfResponseCalData calData = RhRfResponseCalData[headIndex];

            // determine IF frequency to get total go response
            double slopeGenericIfIndex = calData.QueryFrequencyIndex_UCDCFlatness(rfFreq, converterType, (HeadChannels)headChannel, loFreq);
            Complex totalResponse;

            //DCHEAD ONLY
            if (converterType == HeadConverterType.DC)
            {
                // Base DC response at the requested attenuator row.
                Complex ifResponse = calData.QueryFlatness(converterType, (HeadChannels)headChannel, loFreq, slopeGenericIfIndex, attenIndex);

                // Normalisation needs nonzero valid rows. It multiplies by the max/max row over
                // the max/min row at the same frequency index. A ratio of 2 doubles the base
                // response.
                if (NormalizeATT6Flatness && calData.HD_RECEIVER_NUM_VALID_ROWS != 0)
                {
                    //query max ATT7 points for current ATT6 setting with max and min high power thresholds
                    // now normalize with max power response
                    int maxIndex = calData.HD_RECEIVER_ATTEN_ROW_MAX_ATT7_MAX_ATT6; // max , max
                    int minIndex = calData.HD_RECEIVER_ATTEN_ROW_MAX_ATT7_MIN_ATT6; // max, min
                    // Clamps attenIndex into the valid rows. For example, an index of 12 with 10
                    // valid rows becomes 9.
                    if (attenIndex >= calData.HD_RECEIVER_NUM_VALID_ROWS)
                    {
                        attenIndex = calData.HD_RECEIVER_NUM_VALID_ROWS - 1;
                    }
                    Complex matchedFlatness = calData.QueryFlatness(converterType, (HeadChannels)headChannel, loFreq, slopeGenericIfIndex, maxIndex);
                    Complex matchedNormalized = calData.QueryFlatness(converterType, (HeadChannels)headChannel, loFreq, slopeGenericIfIndex, minIndex);

                    totalResponse = ifResponse * (matchedFlatness / matchedNormalized);
                }
                else
                {
                    totalResponse = ifResponse;
                }

                if (AddCableLossFlatness)
                {
                    // Cable loss in dB becomes linear magnitude as 10^(dB/20). For example, 6 dB
                    // gives about 1.995.
                    double ifFreq = calData.GetIFFreq((HeadChannels)headChannel, converterType, rfFreq, loFreq);
                    double ifFreqIndex = calData.QueryFrequencyIndex_IFCableAlign(ifFreq);
                    double ifCableLoss = calData.QueryCableLoss(HeadConverterType.DC, ifFreqIndex);

                    Complex ifCableLossMagnitude = (Complex)(Math.Pow(10.0, ifCableLoss / 20.0));

                    totalResponse *= ifCableLossMagnitude;
                }


                // high power mass attens are added to drive atten
                // we should be able to lookup the total value using the above / either call with extraAtten=false
                // we must undo the correction
                if (extraFEAtten && AddExtraAttenFlatness)
                {
                    // Uses the LO-0.0 slope index and the given hwSettings, which is null from the
                    // UC overload and may be null from direct callers.
                    double slopeFreqIndex = calData.QueryFrequencyIndex_UCDCFlatness(rfFreq, converterType, (HeadChannels)headChannel, 0.0);
                    double powerModeOffset = calData.QueryVariablePowerModeOffset(slopeFreqIndex, converterType, (HeadChannels)headChannel, hwSettings);

                    // The dB offset becomes a real linear factor in the same way, so 20 dB gives
                    // 10.
                    Complex powerModeAttenComplex = (Complex)(Math.Pow(10.0, powerModeOffset / 20.0));
                    totalResponse *= powerModeAttenComplex;
                }
            }
            else // its UC
            {
                totalResponse = calData.QueryFlatness(converterType, (HeadChannels)headChannel, loFreq, slopeGenericIfIndex, attenIndex);
            }


            return totalResponse;
        }

        #endregion

        #region GetRhFrequency applications and char static

        /// <summary>
        /// Returns the frequency range for a head ID and fills licensedBandTuples, which is cleared
        /// first. Only ID 233 without option CAL adds licensed bands. Every other ID gets fixed
        /// limits and an empty list.
        /// </summary>
        public static void GetRFHeadMinMaxFreq(int hwID, string[] options, List<Tuple<double, double>> licensedBandTuples, out double min, out double max)
        {
            licensedBandTuples.Clear();
            if (hwID == 187)
            {
                min = 55.0e9;
                max = 69.0e9;
            }
            else if (hwID == 233)
            {
                // licenseable - interconnect bands flavors
                if (OptionPresent(options, "CAL"))
                {
                    min = 24.0e9;
                    max = 44.0e9;
                }
                else
                {
                    // Each band is added when either of its two option names is present.
                    if (OptionPresent(options, "F29") || OptionPresent(options, "FB1"))
                    {
                        licensedBandTuples.Add(new Tuple<double, double>(24.1e9, 29.7e9));
                    }

                    if (OptionPresent(options, "F40") || OptionPresent(options, "FB5"))
                    {
                        licensedBandTuples.Add(new Tuple<double, double>(36.4e9, 40.0e9));
                    }

                    if (OptionPresent(options, "F43") || OptionPresent(options, "FB6"))
                    {
                        licensedBandTuples.Add(new Tuple<double, double>(40.0e9, 43.6e9));
                    }

                    // default if no bands
                    if (licensedBandTuples.Count == 0)
                    {
                        // With no licensed band, 233 falls back to a fixed 30.0e9 to 30.5e9 range.
                        min = 30.0e9;
                        max = 30.5e9;
                    }
                    else
                    {
                        // The min starts above every band and the max at zero, so the loop takes
                        // the extremes. For example, bands F29 and F43 give min 24.1e9 and max
                        // 43.6e9, even though the gap between them is not licensed.
                        min = 100.0e9;
                        max = 0.0e9;

                        foreach (Tuple<double, double> tuple in licensedBandTuples)
                        {
                            if (tuple.Item1 < min)
                            {
                                min = tuple.Item1;
                            }

                            if (tuple.Item2 > max)
                            {
                                max = tuple.Item2;
                            }
                        }
                    }
                }
            }
            else if (hwID == 213)
            {
                min = 24.5e9;
                max = 30.0e9;
            }
            else if (hwID == 205)
            {
                min = 24.5e9;
                max = 30.0e9;
            }
            else
            {
                min = 24.5e9;
                max = 32.0e9;
            }
        }

        /// <summary>
        /// Returns false for null options. The comparison ignores case, so "cal" matches "CAL".
        /// </summary>
        private static bool OptionPresent(string[] options, string option)
        {
            if (options == null) return false;
            foreach (string opt in options)
            {
                if (String.Compare(opt, option, true) == 0)
                {
                    return true;
                }
            }
            return false;
        }
        

        /// <summary>
        /// For each head slot, reads the head's RhDcOffsetOverride CSV from the fixed folder. The
        /// file holds one number per line for each override row, and the head's flag is set only
        /// when all rows parse.
        /// </summary>
        private void CheckDCOffsetOverride()
        {
            int heads = m_OverrideDCOffset.Length;
            // Length of the 2-D array counts all elements, so MAX_RH * 8 divided by MAX_RH gives 8
            // rows per head.
            int rows = m_DCOffsetOverrides.Length / heads;

            for (int index = 0; index < heads; index++)
            {
                string genericFile = string.Format("RhDcOffsetOverride_{0}.csv", index);
                string filePath = "E:\\AlignDataStorage\\" + genericFile;

                if (File.Exists(filePath))
                {
                    try
                    {
                        using (StreamReader inFile = new StreamReader(filePath))
                        {
                            for (int i = 0; i < rows; i++)
                            {
                                string line = inFile.ReadLine();

                                // A file with fewer lines than rows ends here. The catch clears
                                // the flag, but the rows already read stay in the array.
                                if (line == null) throw new Exception();

                                // Any line that does not parse as a double also reaches the catch
                                // and clears the flag.
                                m_DCOffsetOverrides[index, i] = double.Parse(line);
                            }
                        }

                        m_OverrideDCOffset[index] = true;
                    }
                    catch
                    {
                        m_OverrideDCOffset[index] = false;
                    }
                }
                else
                {
                    m_OverrideDCOffset[index] = false;
                }
            }
        }

        /// <summary>
        /// Scans the channels in order and returns the first whose RF range covers the frequency,
        /// with its LO frequency. While scanning, it tracks the lowest-min and highest-max
        /// channels. With isFreqOverride, a frequency below or above every range goes to those
        /// channels. Anything else throws.
        /// </summary>
        public void GetChannelDef187(IRhRfResponseCalData responseCalData, bool isFreqOverride, double frequency, HeadConverterType converterType, out int channel, out double loFreq)
        {
            // select channel
            channel = 0;
            loFreq = 0.0;
            HeadChannelFreqDef channelDef = null;
            HeadChannelFreqDef lowChannelDef = null;
            HeadChannelFreqDef highChannelDef = null;
            int lowChannel = 0;
            int highChannel = 0;

            // The channel count comes from the source side for UC and from the receiver side for
            // DC.
            int channels = responseCalData.SourceChannels;

            if (converterType == HeadConverterType.DC)
            {
                channels = responseCalData.ReceiverChannels;
            }

            for (int i = 0; i < channels; i++)
            {
                // loFreqIndex in the channel def is not being used.. it generally varies and is then looked up ...
                responseCalData.QueryChannelDefinition((HeadChannels)i, converterType, out channelDef);

                // add one atomic nm slop in upper frequency
                bool freqOk;
                // The upper bound is exclusive, except for a channel whose max lies within 1000 Hz
                // of 68e9, where it is inclusive. With that max, 68e9 itself matches.
                if (Math.Abs(channelDef.RfMaxFrequency - 68e9) <= 1000.0)
                {
                    freqOk = (frequency <= channelDef.RfMaxFrequency);
                }
                else
                {
                    freqOk = (frequency < channelDef.RfMaxFrequency);
                }

                // always go upper - so generic fregs are associated with best match channels
                if (frequency >= channelDef.RfMinFrequency && freqOk)
                {
                    channel = i;
                    loFreq = channelDef.LoFrequency;
                    return;
                }

                // Only channels that did not match are tracked, which is enough because the
                // fallbacks apply only when nothing matched.
                if (lowChannelDef == null || channelDef.RfMinFrequency < lowChannelDef.RfMinFrequency)
                {
                    lowChannelDef = channelDef;
                    lowChannel = i;
                }

                if (highChannelDef == null || channelDef.RfMaxFrequency > highChannelDef.RfMaxFrequency)
                {
                    highChannelDef = channelDef;
                    highChannel = i;
                }
            }

            // Without override, an out-of-range frequency falls through to the exception. A
            // frequency in a gap between channel ranges throws even with override.
            if (isFreqOverride)
            {
                if (frequency < lowChannelDef.RfMinFrequency)
                {
                    channel = lowChannel;
                    loFreq = lowChannelDef.LoFrequency;
                    return;
                }

                if (frequency >= highChannelDef.RfMaxFrequency)
                {
                    channel = highChannel;
                    loFreq = highChannelDef.LoFrequency;
                    return;
                }
            }

            throw new Exception("GetRhChannelDef187: invalid frequency" + frequency.ToString());
        }

        // for new proc4 heads
        public static void GetChannelDef205(IRhRfResponseCalData responseCalData, bool isFreqOverride, double frequency, HeadConverterType converterType, out int channel, out double loFreq, int forceHeadChannel)
        {
            // select channel
            channel = 0;
            // Same search as GetChannelDef187 with two differences: a forced channel in range
            // returns at once, and only the last channel has an inclusive upper bound. For
            // example, with channels 24 to 28 GHz and 28 to 32 GHz, 28e9 selects channel 1 and so
            // does 32e9.
            loFreq = 0.0;
            HeadChannelFreqDef channelDef = null;
            HeadChannelFreqDef lowChannelDef = null;
            HeadChannelFreqDef highChannelDef = null;
            int lowChannel = 0;
            int highChannel = 0;

            int channels = responseCalData.SourceChannels;

            if (converterType == HeadConverterType.DC)
            {
                channels = responseCalData.ReceiverChannels;
            }

            // A forced channel skips the frequency check entirely and returns that channel's LO
            // frequency even when the frequency lies outside its range.
            if (forceHeadChannel >= 0 && forceHeadChannel < channels)
            {
                responseCalData.QueryChannelDefinition((HeadChannels)forceHeadChannel, converterType, out channelDef);

                channel = forceHeadChannel;
                loFreq = channelDef.LoFrequency;

                return;
            }

            for (int i = 0; i < channels; i++)
            {
                // loFreqIndex in the channel def is not being used.. it generally varies and is then looked up ...
                responseCalData.QueryChannelDefinition((HeadChannels)i, converterType, out channelDef);

                // always go upper - so generic fregs are associated with best match channels
                bool freqOk;
                // Inclusive only for the last channel in index order, whatever its frequency
                // range.
                if (i < channels - 1)
                {
                    freqOk = (frequency < channelDef.RfMaxFrequency);
                }
                else
                {
                    freqOk = (frequency <= channelDef.RfMaxFrequency);
                }

                if ((frequency >= channelDef.RfMinFrequency) && freqOk)
                {
                    channel = i;
                    loFreq = channelDef.LoFrequency;
                    return;
                }

                if (lowChannelDef == null || channelDef.RfMinFrequency < lowChannelDef.RfMinFrequency)
                {
                    lowChannelDef = channelDef;
                    lowChannel = i;
                }

                if (highChannelDef == null || channelDef.RfMaxFrequency > highChannelDef.RfMaxFrequency)
                {
                    highChannelDef = channelDef;
                    highChannel = i;
                }
            }

            // With override, a frequency below the lowest minimum gets that channel and one at or
            // above the highest maximum gets that channel. The inclusive last channel means a
            // frequency equal to its maximum has already matched above.
            if (isFreqOverride)
            {
                if (frequency < lowChannelDef.RfMinFrequency)
                {
                    channel = lowChannel;
                    loFreq = lowChannelDef.LoFrequency;
                    return;
                }

                if (frequency >= highChannelDef.RfMaxFrequency)
                {
                    channel = highChannel;
                    loFreq = highChannelDef.LoFrequency;
                    return;
                }
            }

            // Reached for a frequency outside all ranges without override, or one falling in a gap
            // between ranges.
            throw new Exception("GetChannelDef205: invalid frequency" + frequency.ToString());
        }
        #endregion
    }
}
