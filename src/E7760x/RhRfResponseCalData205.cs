/*
 * Loads a head's calibration files into typed properties and builds the flatness and attenuation
 * tables derived from them. The constructor overrides receiver and source ranging constants for
 * revision 1 and registers the object on the head config. Build must then run to load files by
 * number, size the source and receiver channels, and count attenuation states per receiver
 * channel. It also maps receiver flatness data, including optional extra-LO entries, and allocates
 * and generates source flatness tables. QueryDCAttenState turns an attenuation index into receiver
 * attenuator and DAC hardware settings.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Keysight.ObtPhysics.NG.Core;
using Keysight.ObtPhysics.NG.Core.CalFiles;
using Keysight.ObtPhysics.NG.E7760x.Alignments;
using Keysight.ObtPhysics.NG.E7760x.Compensation;
using Keysight.ObtPhysics.PimDataRh;

namespace Keysight.ObtPhysics.NG.E7760x
{
    internal class RhRfResponseCalData205 : RhRfResponseCalDataSingle
    {
        /// <summary>
        /// Stores this object on headConfig.calData before any table exists, so consumers reaching
        /// it through the config see filled tables only after Build has run; a null headConfig
        /// throws here.
        /// </summary>
        public RhRfResponseCalData205(CalDataManager cm, int headIndex, int rhHwId, int rfHwRev, RhConfig headConfig)
            : base(cm, headIndex, rhHwId, rfHwRev)
        {
            // Only revision 1 gets these ranging constants here; any other revision keeps whatever
            // the base class set.
            if (RhRevision == 1)
            {
                // start of power range check     
                HD_RECEIVER_RANGING_OFFSET = -40.0;
                HD_RECEIVER_RANGING_SLOPE = 0.5;

                HD_RECEIVER_RANGING_TARGET_POWER = -8;
                HD_RECEIVER_NUM_VALID_ROWS = 0;
                HD_RECEIVER_ATT6_VAL = 0;

                // CHANGE THESE VALUES WHENEVER ATTENS CHANGE
                HD_RECEIVER_ATTEN_ROW_MAX_ATT7_MAX_ATT6 = 0;
                HD_RECEIVER_ATTEN_ROW_MAX_ATT7_MIN_ATT6 = 0;
                // end of power range check

                // start of power range check     
                HD_SOURCE_RANGING_TARGET_POWER = -19;
                // end of power range check
            }

            headConfig.calData = this;
        }

        //
        // It is not really necessary to use a separate function (Build) to initialize calfiles.  
        // But given the size and complexity of this class, structuring the initialization into
        // a separate function will improve useability.   
        //
        public override void Build(List<string> errList)
        {

            //
            // UC
            //
            CalFileUCChannelDefinition = HeadCalFiles(8012);
            CalFileUCFlatnessFreqIndex = HeadCalFiles(8013);
            CalFileIFCableAlignIndex = HeadCalFiles(8014);
            CalFileDCChannelDefinition = HeadCalFiles(8015);
            CalFileDCFlatnessFreqIndex = HeadCalFiles(8016);

            CalFileChannel1DCAttenuatorSetting = HeadCalFiles(8091);
            CalFileChannel2DCAttenuatorSetting = HeadCalFiles(8092);
            CalFileLODrive = HeadCalFiles(8021);

            CalFileUCAtt6xMin = HeadCalFiles(8022);
            CalFileUCAtt6xDefault = HeadCalFiles(8023);
            CalFileUCAtt7Min = HeadCalFiles(8018);

            CalFileUCReference = HeadCalFiles(8026);
            CalFileUCReferenceTempComp = HeadCalFiles(8027);
            CalFileChannel1UCAtt7_1AbsResponse = HeadCalFiles(8031);
            CalFileChannel2UCAtt7_1AbsResponse = HeadCalFiles(8032);

            CalFileChannel1UCAtt6xRelResponse = HeadCalFiles(8038);
            CalFileChannel2UCAtt6xRelResponse = HeadCalFiles(8039);

            CalFileChannel1UCTempComp = HeadCalFiles(8046);
            CalFileChannel2UCTempComp = HeadCalFiles(8047);
            CalFileDCReference = HeadCalFiles(8056);
            CalFileChannel1DCTempComp = HeadCalFiles(8071);
            CalFileChannel2DCTempComp = HeadCalFiles(8072);
            CalFileBurstDetectorResponse = HeadCalFiles(8081);

            CalFileAtt7_1DacSensitivity = HeadCalFiles(8100);
            CalFileAtt7_2DacSensitivity = HeadCalFiles(8101);
            CalFileChannel1UCAttenFlatness = HeadCalFiles(8111);
            CalFileChannel2UCAttenFlatness = HeadCalFiles(8112);
            CalFileChannel1UCAttenSetting = HeadCalFiles(8121);
            CalFileChannel2UCAttenSetting = HeadCalFiles(8122);

            CalFileDcTargetIfDrive = HeadCalFiles(8159);
            CalFileUCIM3Info = HeadCalFiles(8160);
            CalFileUcTargetIfDrive = HeadCalFiles(8167);

            CalFileDcTargetRfinFullGain = HeadCalFiles(8168);

            // These six files come directly from CalFiles rather than through HeadCalFiles.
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
            // Built from the two LO attenuation files assigned just above, so those assignments
            // must stay before this line.
            LoPowerCalData = new RhLoPowerCalData(this, CalFileUcLoAtten, CalFileDcLoAtten);

            // Counts from valid rows serve older revisions; the revision 1 and later branch
            // replaces them with the full row counts.
            SourceChannels = CalFileUCChannelDefinition.ValidRowSize;
            ReceiverChannels = CalFileDCChannelDefinition.ValidRowSize;

            // Revision 1 and later adds a third channel's files and derives per-channel receiver
            // attenuation state counts.
            if (RhRevision >= 1)
            {
                CalFileChannel3DCAttenuatorSetting = HeadCalFiles(8093);
                CalFileChannel3UCAtt7_1AbsResponse = HeadCalFiles(8033);
                CalFileChannel3UCAtt6xRelResponse = HeadCalFiles(8040);
                CalFileChannel3UCTempComp = HeadCalFiles(8048);
                CalFileChannel3DCTempComp = HeadCalFiles(8073);
                CalFileChannel3UCAttenFlatness = HeadCalFiles(8113);
                CalFileChannel3UCAttenSetting = HeadCalFiles(8123);
                SourceChannels = CalFileUCChannelDefinition.RowSize;
                ReceiverChannels = CalFileDCChannelDefinition.RowSize;

                // Starts from the column count of the channel 1 source temperature compensation
                // file. The per-receiver loop below trims trailing zero entries to find each
                // channel's usable state count.
                InitAttenStates(CalFileChannel1UCTempComp.ValidColSize, 0);
                for (int i = 0; i < ReceiverChannels; i++)
                {
                    CalFile attenFile = GetAttnSettingFile((AlignConstants.HeadChannels)i);
                    // Example: with a valid column count of 20, if entries [19,0] and [18,0] of
                    // the setting file are 0.0 and [17,0] is not, k ends at 18. The loop never
                    // drops k below 1.
                    int k = CalFileChannel1DCTempComp.ValidColSize;
                    while (k > 1 && attenFile[k - 1, 0] == 0.0) k--;
                    m_receiverAttenStates[i] = k;
                }
            }
            else
            {
                // Older revisions pass 18 as the second argument instead of 0 and skip the
                // per-channel receiver count.
                InitAttenStates(CalFileChannel1UCTempComp.ValidColSize, 18);
            }

            // Indexes 0 and 1 are assigned unconditionally, so ReceiverChannels must be at least 2
            // or this throws IndexOutOfRangeException.
            CalFileDCAttenFlatness = new CalFile[ReceiverChannels];
            CalFileDCAttenFlatness[0] = HeadCalFiles(8061);
            CalFileDCAttenFlatness[1] = HeadCalFiles(8062);
            if (ReceiverChannels > 2) CalFileDCAttenFlatness[2] = HeadCalFiles(8063);

            CalFileDCSemFlatnessFreqIndex = HeadCalFiles(8150);
            CalFileDCSemExtraLoFrequencies = HeadCalFiles(8151);
            ReceiverSemChannels = 0;
            // A file loaded from defaults leaves ReceiverSemChannels at 0, which also skips the
            // extra-LO mapping further down. Otherwise each nonzero entry counts as one channel.
            if (!CalFileDCSemExtraLoFrequencies.LoadedFromDefault)
            {
                for (int i = 0; i < CalFileDCSemExtraLoFrequencies.RowSize; i++)
                {
                    if (CalFileDCSemExtraLoFrequencies[i] != 0.0)
                        ReceiverSemChannels++;
                }
            }

            // The array holds 12 slots, but only the first two are filled here.
            CalFileDCSemAttenFlatness = new CalFile[12];
            CalFileDCSemAttenFlatness[0] = HeadCalFiles(8152);
            CalFileDCSemAttenFlatness[1] = HeadCalFiles(8153);

            // Static data structures that are dependent on num receiver channels
            m_dcFlatnessMap = new DcFlatnessMap(ReceiverChannels);

            // Static interpolated calibration tables
            m_DCAttenFlatness_Cal = new DcComplexFlatnessTable(m_dcFlatnessMap);

            // Maps each receiver channel's base flatness with LO frequency 0 and the SEM flag
            // false, before any extra-LO entries are added.
            for (int i = 0; i < ReceiverChannels; ++i)
                MapDcFlatnessData(i, 0, false);

            if (ReceiverSemChannels > 0)
            {
                // Each entry gives a receiver channel, an LO frequency in Hz and a SEM flag.
                // Entries whose channel is not below ReceiverChannels are skipped. Example: with 3
                // receiver channels, only the five entries for channels 0 to 2 are mapped.
                DcFlatnessInitEntry[] entries = new DcFlatnessInitEntry[] {
                    new DcFlatnessInitEntry(0, 10.25e9,   true),
                    new DcFlatnessInitEntry(1, 10.25e9,   true),
                    new DcFlatnessInitEntry(1, 10.75e9,   true),
                    new DcFlatnessInitEntry(2, 10.75e9,   true),
                    new DcFlatnessInitEntry(2, 11.25e9,   true),
                    new DcFlatnessInitEntry(3, 10.75e9,   true),
                    new DcFlatnessInitEntry(3, 10.9e9,    true),
                    new DcFlatnessInitEntry(3, 11.0e9,    false),
                    new DcFlatnessInitEntry(3, 11.25e9,   true),
                    new DcFlatnessInitEntry(3, 11.75e9,   true),
                    new DcFlatnessInitEntry(4, 11.48e9,   true),
                    new DcFlatnessInitEntry(4, 11.5e9,    false),
                    new DcFlatnessInitEntry(4, 11.75e9,   true),
                    new DcFlatnessInitEntry(4, 12.25e9,   true),
                    new DcFlatnessInitEntry(5, 11.74e9,   true),
                    new DcFlatnessInitEntry(5, 11.75e9,   true),
                    new DcFlatnessInitEntry(5, 12.25e9,   true),
                    new DcFlatnessInitEntry(6, 12.0e9,    false),
                    new DcFlatnessInitEntry(6, 12.01e9,   true),
                    new DcFlatnessInitEntry(6, 12.25e9,   true),
                    new DcFlatnessInitEntry(6, 12.4e9,    true),
                    new DcFlatnessInitEntry(6, 12.75e9,   true),
                    new DcFlatnessInitEntry(7, 12.75e9,   true)
                };

                for (int i = 0; i < entries.Count(); i++)
                {
                    DcFlatnessInitEntry entry = entries[i];
                    if (entry.dcChannel < ReceiverChannels)
                        MapDcFlatnessData(entry.dcChannel, entry.loFreq, entry.isSemChannel);
                }
            }

            // Table sizes come from the channel 1 files' column and row counts, with one slice per
            // source channel.
            m_UCAtten7_1AbsFlatness_Cal = new ComplexFlatnessTable(SourceChannels, CalFileChannel1UCAtt7_1AbsResponse.ColSize,
                                                                                    CalFileChannel1UCAtt7_1AbsResponse.RowSize);
            m_UCAtten6xRelFlatness_Cal = new ComplexFlatnessTable(SourceChannels, CalFileChannel1UCAtt6xRelResponse.ColSize,
                                                                                    CalFileChannel1UCAtt6xRelResponse.RowSize);

            // Shaped as source channel by flatness frequency row by 2.
            m_UcAttenFlatness = new double[SourceChannels, CalFileUCFlatnessFreqIndex.RowSize, 2];

            // Runs after both complex flatness tables and m_UcAttenFlatness are allocated above.
            GenerateFlatnessTable();
            // Each Build resets both power modes to Off and marks the high-power threshold invalid
            // before compensation is recalculated.
            SourceLowPowerModeConfig = RhPowerModeConfig.Off;
            ReceiverHighPowerModeConfig = RhPowerModeConfig.Off;
            ReceiverHighPowerThresholdValid = false;

            RecalculateUCAttenCompensation();

            GenerateSemTables();
        }

        /// <summary>
        /// Receiver flatness goes through the shared attenuation-flatness query with converter type
        /// DC and the NULL source attenuator type.
        /// </summary>
        public override double QueryDcFlatnessResponse(double frequencyIndex, int AttenIndex, AlignConstants.HeadChannels headChan, double loFreq)
        {
            return QueryAttenFlatnessResponse(frequencyIndex, AttenIndex, AlignConstants.HeadConverterType.DC, AlignConstants.HeadUcAttType.NULL,
                                             headChan, loFreq);
        }

        public override void QueryDCAttenState(bool highPowerMode, int attenIndex, AlignConstants.HeadChannels channel, RhHwSettings hwSettings, double freqIndex)
        {
            // hwSettings must be an RhHwSettingsSingle, otherwise the cast throws
            // InvalidCastException.
            var settings5Ghz = (RhHwSettingsSingle)hwSettings;

            settings5Ghz.ATT6_4_dB.val = (byte)QueryDCAttenSetting_Att6_4(attenIndex, channel);
            settings5Ghz.ATT7_2_dB.val = (byte)QueryDCAttenSetting_Att7_2(attenIndex, channel);
            // The DAC value is derived from the ATT7_2 dB byte set on the previous line, so that
            // assignment must come first.
            settings5Ghz.ATT7_2_DAC.val = (ushort)QueryDCDacSetting_Att7_2(settings5Ghz.ATT7_2_dB.val);

            settings5Ghz.ATT7_3_dB.val = (byte)QueryDCAttenSetting_Att7_3(attenIndex, channel);
            // Only records the requested mode; the attenuator values above are chosen from
            // attenIndex and channel alone.
            settings5Ghz.HighPowerMode.val = highPowerMode;
        }
    }
}
