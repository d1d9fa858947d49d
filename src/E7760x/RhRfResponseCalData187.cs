/*
 * Fetches the remote head's calibration files by numeric id and derives channel counts, receiver
 * and source flatness tables, power mode settings and SEM tables from them. Build runs its steps
 * in a fixed order. File lookups come first, then channel counts from the channel definition
 * files. Next comes the receiver flatness map, which gets a base entry per channel plus extra
 * per-LO entries when SEM LO frequencies are calibrated. The source tables, power modes,
 * attenuator compensation and SEM tables follow. QueryDcFlatnessResponse and QueryDCAttenState
 * then answer per-attenuator flatness and attenuator state queries for the receiver path.
 */
using Keysight.ObtPhysics.NG.E7760x.Compensation;
using Agilent.PhysicsServices.ErrorManagement;

using Keysight.ObtPhysics.NG.Core.CalFiles;
using Keysight.ObtPhysics.NG.E7760x.Alignments;

using System;
using System.Collections.Generic;
using System.Linq;

namespace Keysight.ObtPhysics.NG.E7760x
{
    //===============================================================
    // Class   : RhRfResponseCalData187
    //
    // Purpose : Loads the calibration files of the remote head and builds
    //   the source and receiver flatness tables, the SEM tables and the
    //   power mode configuration from them.
    // 
    //   Inherits from RhRfResponseCalDataSingle.
    //=============================================================== 
    internal class RhRfResponseCalData187 : RhRfResponseCalDataSingle
    {
        #region Public interface

        /// <summary>
        /// Registers this instance on headConfig after the base constructor has run; a null
        /// headConfig throws NullReferenceException at that point.
        /// </summary>
        public RhRfResponseCalData187(CalDataManager cm, int headIndex, int rhHwId, int rfHwRev, RhConfig headConfig)
            : base (cm, headIndex, rhHwId, rfHwRev)
        {
            headConfig.calData = this;
        }

        /// <summary>
        /// Build fills the fields in dependency order: later steps read sizes and LoadedFromDefault
        /// flags from files fetched earlier, so a new lookup must be placed before its first use.
        /// </summary>
        public override void Build(List<string> errList)
        {
            // Most files are fetched through HeadCalFiles by id, while the 6xxx and 7xxx user
            // flatness and trigger files further down use the CalFiles indexer directly.
            CalFileUCChannelDefinition = HeadCalFiles(8012);
            CalFileUCFlatnessFreqIndex = HeadCalFiles(8013);
            CalFileIFCableAlignIndex = HeadCalFiles(8014);
            CalFileDCChannelDefinition = HeadCalFiles(8015);
            CalFileDCFlatnessFreqIndex = HeadCalFiles(8016);
            CalFileChannel1DCAttenuatorSetting = HeadCalFiles(8091);
            CalFileChannel2DCAttenuatorSetting = HeadCalFiles(8092);
            CalFileChannel3DCAttenuatorSetting = HeadCalFiles(8093);
            CalFileChannel4DCAttenuatorSetting = HeadCalFiles(8094);
            CalFileChannel5DCAttenuatorSetting = HeadCalFiles(8095);
            CalFileChannel6DCAttenuatorSetting = HeadCalFiles(8096);
            CalFileChannel7DCAttenuatorSetting = HeadCalFiles(8097);
            CalFileChannel8DCAttenuatorSetting = HeadCalFiles(8098);
            CalFileLODrive = HeadCalFiles(8021);
            CalFileUCAtt6xMin = HeadCalFiles(8022);
            CalFileUCAtt6xDefault = HeadCalFiles(8023);
            CalFileUCAtt7Min = HeadCalFiles(8018);
            CalFileUCReference = HeadCalFiles(8026);
            CalFileUCReferenceTempComp = HeadCalFiles(8027);
            CalFileChannel1UCAtt7_1AbsResponse = HeadCalFiles(8031);
            CalFileChannel2UCAtt7_1AbsResponse = HeadCalFiles(8032);
            CalFileChannel3UCAtt7_1AbsResponse = HeadCalFiles(8033);
            CalFileChannel4UCAtt7_1AbsResponse = HeadCalFiles(8034);
            CalFileChannel5UCAtt7_1AbsResponse = HeadCalFiles(8035);
            CalFileChannel6UCAtt7_1AbsResponse = HeadCalFiles(8036);
            CalFileChannel7UCAtt7_1AbsResponse = HeadCalFiles(8037);
            CalFileChannel8UCAtt7_1AbsResponse = HeadCalFiles(8054);
            CalFileChannel1UCAtt6xRelResponse = HeadCalFiles(8038);
            CalFileChannel2UCAtt6xRelResponse = HeadCalFiles(8039);
            CalFileChannel3UCAtt6xRelResponse = HeadCalFiles(8040);
            CalFileChannel4UCAtt6xRelResponse = HeadCalFiles(8041);
            CalFileChannel5UCAtt6xRelResponse = HeadCalFiles(8042);
            CalFileChannel6UCAtt6xRelResponse = HeadCalFiles(8043);
            CalFileChannel7UCAtt6xRelResponse = HeadCalFiles(8044);
            CalFileChannel8UCAtt6xRelResponse = HeadCalFiles(8045);
            CalFileChannel1UCTempComp = HeadCalFiles(8046);
            CalFileChannel2UCTempComp = HeadCalFiles(8047);
            CalFileChannel3UCTempComp = HeadCalFiles(8048);
            CalFileChannel4UCTempComp = HeadCalFiles(8049);
            CalFileChannel5UCTempComp = HeadCalFiles(8050);
            CalFileChannel6UCTempComp = HeadCalFiles(8051);
            CalFileChannel7UCTempComp = HeadCalFiles(8052);
            CalFileChannel8UCTempComp = HeadCalFiles(8053);
            CalFileDCReference = HeadCalFiles(8056);
            CalFileChannel1DCTempComp = HeadCalFiles(8071);
            CalFileChannel2DCTempComp = HeadCalFiles(8072);
            CalFileChannel3DCTempComp = HeadCalFiles(8073);
            CalFileChannel4DCTempComp = HeadCalFiles(8074);
            CalFileChannel5DCTempComp = HeadCalFiles(8075);
            CalFileChannel6DCTempComp = HeadCalFiles(8076);
            CalFileChannel7DCTempComp = HeadCalFiles(8077);
            CalFileChannel8DCTempComp = HeadCalFiles(8078);
            CalFileBurstDetectorResponse = HeadCalFiles(8081);
            CalFileAtt7_1DacSensitivity = HeadCalFiles(8100);
            CalFileAtt7_2DacSensitivity = HeadCalFiles(8101);
            CalFileChannel1UCAttenFlatness = HeadCalFiles(8111);
            CalFileChannel2UCAttenFlatness = HeadCalFiles(8112);
            CalFileChannel3UCAttenFlatness = HeadCalFiles(8113);
            CalFileChannel4UCAttenFlatness = HeadCalFiles(8114);
            CalFileChannel5UCAttenFlatness = HeadCalFiles(8115);
            CalFileChannel6UCAttenFlatness = HeadCalFiles(8116);
            CalFileChannel7UCAttenFlatness = HeadCalFiles(8117);
            CalFileChannel8UCAttenFlatness = HeadCalFiles(8118);
            CalFileChannel1UCAttenSetting = HeadCalFiles(8121);
            CalFileChannel2UCAttenSetting = HeadCalFiles(8122);
            CalFileChannel3UCAttenSetting = HeadCalFiles(8123);
            CalFileChannel4UCAttenSetting = HeadCalFiles(8124);
            CalFileChannel5UCAttenSetting = HeadCalFiles(8125);
            CalFileChannel6UCAttenSetting = HeadCalFiles(8126);
            CalFileChannel7UCAttenSetting = HeadCalFiles(8127);
            CalFileChannel8UCAttenSetting = HeadCalFiles(8128);
            CalFileUCLowPowerOffset = HeadCalFiles(8105);
            CalFileDCHighPowerOffset = HeadCalFiles(8106);
            CalFileDCHighPowerThreshold = HeadCalFiles(8107);
            CalFileChannel1UCLowPowerOffset = HeadCalFiles(8141);
            CalFileChannel2UCLowPowerOffset = HeadCalFiles(8142);
            CalFileChannel3UCLowPowerOffset = HeadCalFiles(8143);
            CalFileChannel4UCLowPowerOffset = HeadCalFiles(8144);
            CalFileChannel5UCLowPowerOffset = HeadCalFiles(8145);
            CalFileChannel6UCLowPowerOffset = HeadCalFiles(8146);
            CalFileChannel7UCLowPowerOffset = HeadCalFiles(8147);
            CalFileChannel8UCLowPowerOffset = HeadCalFiles(8148);
            CalFileChannel1DCHighPowerOffset = HeadCalFiles(8131);
            CalFileChannel2DCHighPowerOffset = HeadCalFiles(8132);
            CalFileChannel3DCHighPowerOffset = HeadCalFiles(8133);
            CalFileChannel4DCHighPowerOffset = HeadCalFiles(8134);
            CalFileChannel5DCHighPowerOffset = HeadCalFiles(8135);
            CalFileChannel6DCHighPowerOffset = HeadCalFiles(8136);
            CalFileChannel7DCHighPowerOffset = HeadCalFiles(8137);
            CalFileChannel8DCHighPowerOffset = HeadCalFiles(8138);
            CalFileDcTargetIfDrive = HeadCalFiles(8159);
            CalFileUCIM3Info = HeadCalFiles(8160);
            CalFileUcTargetIfDrive = HeadCalFiles(8167);
            CalFileDcTargetRfinFullGain = HeadCalFiles(8168);
            CalFileDcUserFlatnessIndex = CalFiles[6161];
            CalFileDcUserFlatnessCorrection = CalFiles[6162];
            CalFileDcHiPwrUserFlatnessCorrection = CalFiles[6163];
            CalFileUcUserFlatnessIndex = CalFiles[7161];
            CalFileUcUserFlatnessCorrection = CalFiles[7162];
            CalFileTriggerDac = CalFiles[7165];
            CalFileRhUcCableLossOffset = HeadCalFiles(8181);
            CalFileRhDcCableLossOffset = HeadCalFiles(8180);
            CalFileUcLoAtten = HeadCalFiles(8183);
            CalFileDcLoAtten = HeadCalFiles(8182);
            // Built only after both LO attenuation files above have been fetched, since it
            // receives them as arguments.
            LoPowerCalData = new RhLoPowerCalData(this, CalFileUcLoAtten, CalFileDcLoAtten);
            // These two counts size every per-channel table and loop below; ValidRowSize of the
            // channel definition files is what sets them.
            SourceChannels = CalFileUCChannelDefinition.ValidRowSize;
            ReceiverChannels = CalFileDCChannelDefinition.ValidRowSize;
            CalFileDCAttenFlatness = new CalFile[8];
            CalFileDCAttenFlatness[0] = HeadCalFiles(8061);
            CalFileDCAttenFlatness[1] = HeadCalFiles(8062);
            CalFileDCAttenFlatness[2] = HeadCalFiles(8063);
            CalFileDCAttenFlatness[3] = HeadCalFiles(8064);
            CalFileDCAttenFlatness[4] = HeadCalFiles(8065);
            CalFileDCAttenFlatness[5] = HeadCalFiles(8066);
            CalFileDCAttenFlatness[6] = HeadCalFiles(8067);
            CalFileDCAttenFlatness[7] = HeadCalFiles(8068);
            // The attenuator state counts come from the column counts of the channel 1 temperature
            // compensation files, so channel 1 stands for all channels here.
            InitAttenStates(CalFileChannel1UCTempComp.ValidColSize, CalFileChannel1DCTempComp.ValidColSize);
            CalFileDCSemFlatnessFreqIndex   = HeadCalFiles(8150);
            CalFileDCSemExtraLoFrequencies  = HeadCalFiles(8151);
            // The count stays 0 when the extra LO file came from defaults, which skips every
            // SEM-specific flatness entry below.
            ReceiverSemChannels = 0;
            if (!CalFileDCSemExtraLoFrequencies.LoadedFromDefault)
            {
                for (int i = 0; i < CalFileDCSemExtraLoFrequencies.RowSize; i++)
                {
                    // Each nonzero row is counted as one SEM channel; for rows {10.25e9, 0,
                    // 10.75e9} the count is 2.
                    if (CalFileDCSemExtraLoFrequencies[i] != 0)
                        ReceiverSemChannels++;
                }
            }
            // The twelve SEM files use ids 8152 to 8157 and 8161 to 8166; 8159 and 8160 are
            // already taken above by the IF drive and IM3 files.
            CalFileDCSemAttenFlatness      = new CalFile[12];
            CalFileDCSemAttenFlatness[0]   = HeadCalFiles(8152);
            CalFileDCSemAttenFlatness[1]   = HeadCalFiles(8153);
            CalFileDCSemAttenFlatness[2]   = HeadCalFiles(8154);
            CalFileDCSemAttenFlatness[3]   = HeadCalFiles(8155);
            CalFileDCSemAttenFlatness[4]   = HeadCalFiles(8156);
            CalFileDCSemAttenFlatness[5]   = HeadCalFiles(8157);
            CalFileDCSemAttenFlatness[6]   = HeadCalFiles(8161);
            CalFileDCSemAttenFlatness[7]   = HeadCalFiles(8162);
            CalFileDCSemAttenFlatness[8]   = HeadCalFiles(8163);
            CalFileDCSemAttenFlatness[9]   = HeadCalFiles(8164);
            CalFileDCSemAttenFlatness[10]  = HeadCalFiles(8165);
            CalFileDCSemAttenFlatness[11]  = HeadCalFiles(8166);
            // The map is sized by ReceiverChannels and then passed to the table, so all mapping
            // below goes through this one map.
            m_dcFlatnessMap = new DcFlatnessMap(ReceiverChannels);
#pragma warning disable 612, 618
            m_DCAttenFlatness_Cal = new DcComplexFlatnessTable(m_dcFlatnessMap);
#pragma warning restore 612, 618
            for (int chan = 0; chan < ReceiverChannels; ++chan)
            {
                // Every receiver channel first gets a base entry with LO frequency 0.0 that is not
                // marked SEM, before any per-LO entries are added.
                MapDcFlatnessData(chan, 0.0, false);
            }
            // Per-LO entries are mapped only when at least one SEM LO frequency was counted above.
            if (ReceiverSemChannels > 0)
            {
                // when adding special SEM cal handling here, add loFreq to AlignAllUcIfDc::GetParentCalHeadKeys()
                DcFlatnessInitEntry[] initEntries = 
                {
                    // DC LO reserved for SEM
                    new DcFlatnessInitEntry ( 0, 10250000000.0, true), 
                    // DC LO selectively reserved for SEM
                    new DcFlatnessInitEntry ( 1, 10250000000.0, true),  // fm_receiver.c: 17.0,    1.0250000000e10
                    new DcFlatnessInitEntry ( 1, 10750000000.0, true),  // fm_receiver.c: 18.1,    1.0750000000e10
                    new DcFlatnessInitEntry ( 2, 10750000000.0, true),  // fm_receiver.c: 19.0,    1.0750000000e10
                    new DcFlatnessInitEntry ( 2, 11250000000.0, true),  // fm_receiver.c: 20.0,    1.1250000000e10
                    new DcFlatnessInitEntry ( 3, 10750000000.0, true),  // fm_receiver.c: 18.2,    1.0750000000e10
                    new DcFlatnessInitEntry ( 3, 10900000000.0, true),  // hff_receiver.cpp: 1.09e10
                    new DcFlatnessInitEntry ( 3, 11000000000.0, false), // fm_receiver.c: 29.1;     5e7:  1.1000000000e10 range: 1.0950E10 to 1.1050E10
                    new DcFlatnessInitEntry ( 3, 11250000000.0, true),  // fm_receiver.c: 20.1,    1.1250000000e10
                    new DcFlatnessInitEntry ( 3, 11750000000.0, true),  // fm_receiver.c: 22.0,    1.1750000000e10
                    new DcFlatnessInitEntry ( 4, 11480000000.0, true),  // hff_receiver.cpp: 1.148e10
                    new DcFlatnessInitEntry ( 4, 11500000000.0, false), // fm_receiver.c: 30.0;    1e8:  1.1500000000e10 range: 1.1450E10 to 1.1550E10
                    new DcFlatnessInitEntry ( 4, 11750000000.0, true),  // fm_receiver.c: 22.1,    1.1750000000e10
                    new DcFlatnessInitEntry ( 4, 12250000000.0, true),  // fm_receiver.c: 24.0,    1.2250000000e10
                    new DcFlatnessInitEntry ( 5, 11740000000.0, true),  // hff_receiver.cpp: 1.1740E10
                    new DcFlatnessInitEntry ( 5, 11750000000.0, true),  // fm_receiver.c: 23.1,    1.1750000000e10
                    new DcFlatnessInitEntry ( 5, 12250000000.0, true),  // fm_receiver.c: 24.1,    1.2250000000e10
                    new DcFlatnessInitEntry ( 6, 12000000000.0, false), // 1.2000000000e10
                    new DcFlatnessInitEntry ( 6, 12010000000.0, true),  // hff_receiver.cpp: 1.2010e10
                    new DcFlatnessInitEntry ( 6, 12250000000.0, true),  // fm_receiver.c: 24.2,    1.2250000000e10
                    new DcFlatnessInitEntry ( 6, 12400000000.0, true),  // hff_receiver.cpp: 1.24e10
                    new DcFlatnessInitEntry ( 6, 12750000000.0, true),  // fm_receiver.c: 25.0,    1.2750000000e10
                    new DcFlatnessInitEntry ( 7, 12750000000.0, true)   // fm_receiver.c: 25.1,    1.2750000000e10
                };

                for (int i = 0; i < initEntries.Count(); i++)
                {
                    DcFlatnessInitEntry entry = initEntries[i];

                    // Entries for channels beyond ReceiverChannels are skipped; with 4 receiver
                    // channels, the 10 entries for channels 0 to 3 are mapped and the rest are
                    // ignored.
                    if (entry.dcChannel < ReceiverChannels)
                    {
                        // The third value decides whether the entry is mapped as a SEM channel;
                        // the false entries add an LO frequency mapped as non-SEM.
                        MapDcFlatnessData(entry.dcChannel, entry.loFreq, entry.isSemChannel);
                    }
                }
            }
#pragma warning disable 612, 618
            // Both tables take their column and row counts from the channel 1 response files, so
            // those sizes apply to every source channel.
            m_UCAtten7_1AbsFlatness_Cal = new ComplexFlatnessTable(SourceChannels, CalFileChannel1UCAtt7_1AbsResponse.ColSize, CalFileChannel1UCAtt7_1AbsResponse.RowSize);
            m_UCAtten6xRelFlatness_Cal = new ComplexFlatnessTable(SourceChannels, CalFileChannel1UCAtt6xRelResponse.ColSize, CalFileChannel1UCAtt6xRelResponse.RowSize);
#pragma warning restore 612, 618
            // Allocated before GenerateFlatnessTable runs, with one slot per source channel, one
            // per row of the flatness frequency index and 2 values per point.
            m_UcAttenFlatness = new double[SourceChannels, CalFileUCFlatnessFreqIndex.RowSize, 2];
            GenerateFlatnessTable();
            // Revision 0 heads assign none of the power mode fields below, so those fields keep
            // whatever values they already hold.
            if (RhRevision >= 1)
            {
                // Revision 1 heads always end with the source low power mode Off; only revision 2
                // and later look at the offset files.
                SourceLowPowerModeConfig = RhPowerModeConfig.Off;
                if (RhRevision >= 2)
                {
                    // A per-channel offset file, checked through channel 1, takes precedence over
                    // the single offset file. For example, if only CalFileUCLowPowerOffset was
                    // loaded from the head, the mode becomes Fixed, and if neither was, it stays
                    // Off.
                    if (!CalFileChannel1UCLowPowerOffset.LoadedFromDefault)
                    {
                        SourceLowPowerModeConfig = RhPowerModeConfig.Variable;
                    }
                    else if (!CalFileUCLowPowerOffset.LoadedFromDefault)
                    {
                        SourceLowPowerModeConfig = RhPowerModeConfig.Fixed;
                    }
                }
                // The receiver high power mode needs only revision 1 and follows the same order:
                // per-channel file gives Variable, then the single file gives Fixed, otherwise
                // Off.
                if (!CalFileChannel1DCHighPowerOffset.LoadedFromDefault)
                {
                    ReceiverHighPowerModeConfig = RhPowerModeConfig.Variable;
                }
                else if (!CalFileDCHighPowerOffset.LoadedFromDefault)
                {
                    ReceiverHighPowerModeConfig = RhPowerModeConfig.Fixed;
                }
                else
                {
                    ReceiverHighPowerModeConfig = RhPowerModeConfig.Off;
                }
                // Marked valid for every revision 1 or later head, whichever power mode was
                // chosen.
                ReceiverHighPowerThresholdValid = true;
            }
            // These two run last, after the flatness tables and power mode fields above are in
            // place.
            RecalculateUCAttenCompensation ();
            GenerateSemTables ();
        }
        #endregion

		#region Protected interface

        //---------------------------------------------------------------
        // Purpose: Query the flatness response of the next generation receiver channel
        //          at a given frequency index and attenuator setting
        // Note: Anything that affects the attenuation level in the DC path must affect the total
        //       flatness since the flatness curves tend to drift quite a bit as the power level
        //       is ramped down.
        // Inputs: frequencyIndex figure the frequency index to query
        //         attenIndex figure the attenuator table index to query
        // Output: returns the flatness response
        //---------------------------------------------------------------
        public override double QueryDcFlatnessResponse(double frequencyIndex,
                                                       int AttenIndex,
                                                       AlignConstants.HeadChannels headChan,
                                                       double loFreq)
        {
            // Both reference rows use the row named for maximum ATT7; they differ only in ATT6,
            // max versus min.
            int refIndex = HD_RECEIVER_ATTEN_ROW_MAX_ATT7_MAX_ATT6;
            int lowIndex = HD_RECEIVER_ATTEN_ROW_MAX_ATT7_MIN_ATT6;

            // safety check; there is no pm value assigned for the "network analyzer" setting.
            if (AttenIndex >= HD_RECEIVER_NUM_VALID_ROWS)
            {
                // Indices past the valid rows are clamped to the last valid row; a negative index
                // is passed through unchanged.
                AttenIndex = HD_RECEIVER_NUM_VALID_ROWS - 1;
            }

            // All three lookups share the frequency index, channel and LO frequency, with the DC
            // converter type and the NULL UC attenuator type, so only the attenuator row differs.
            double refIndexValue = QueryAttenFlatnessResponse(frequencyIndex, refIndex, AlignConstants.HeadConverterType.DC, AlignConstants.HeadUcAttType.NULL, headChan, loFreq);
            double lowIndexValue = QueryAttenFlatnessResponse(frequencyIndex, lowIndex, AlignConstants.HeadConverterType.DC, AlignConstants.HeadUcAttType.NULL, headChan, loFreq);
            // The result is the current row's flatness plus the ATT6 max-versus-min offset. For
            // example, current −1.2, ref −0.5 and low −0.8 give −1.2 + 0.3 = −0.9.
            double currIndexValue = QueryAttenFlatnessResponse(frequencyIndex, AttenIndex, AlignConstants.HeadConverterType.DC, AlignConstants.HeadUcAttType.NULL, headChan, loFreq);

            // this adjusts the current flatness value to calculate the flatness value as if attenuation were changed in the 7 channel; 
            // i.e. normalize power level.
            return currIndexValue + (refIndexValue - lowIndexValue);
        }

        //-------------------------------------------------------------------
        // Purpose: This method will return the state of the receiver attenuators:
        //           - ATT7:2
        //           - ATT7:3
        //           - ATT6:4
        // Input(s): highPowerMode (Is the DC path configured for high power?)
        //           attenIndex (The requested attenuation value -->
        //                       Used to retrieve the attenuator settings)
        //           channel (DC Head Channel Type)
        //           hwSettings (RhHwSettings<(double or single)> destination)
        //           freqIndex (unused)
        //-------------------------------------------------------------------
        public override void QueryDCAttenState(bool highPowerMode,
                                               int attenIndex,
                                               AlignConstants.HeadChannels channel,
                                               RhHwSettings hwSettings,
                                               double freqIndex)
        {
            // The cast throws InvalidCastException for any other settings type, so callers must
            // pass a RhHwSettingsSingle; fields not written here keep their earlier state.
            RhHwSettingsSingle dest = (RhHwSettingsSingle)hwSettings;

            // ATT6:4 (fixed)
            dest.ATT6_4_dB.val = (byte)HD_RECEIVER_ATT6_VAL;

            // ATT7:2 (Db, DAC)
            dest.ATT7_2_dB.val = (byte)QueryDCAttenSetting_Att7_2(attenIndex, channel);
            // The DAC code is derived from the dB value just stored, so the dB assignment must
            // come first; reading an unset ATT7_2_dB.val would throw.
            dest.ATT7_2_DAC.val = (ushort)QueryDCDacSetting_Att7_2(dest.ATT7_2_dB.val);

            // ATT7:3
            dest.ATT7_3_dB.val = (byte)QueryDCAttenSetting_Att7_3(attenIndex, channel);

            // High Power Mode
            dest.HighPowerMode.val = highPowerMode;
        }
		#endregion
	}
}
