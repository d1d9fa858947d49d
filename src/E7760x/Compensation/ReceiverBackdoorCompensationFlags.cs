using Keysight.ObtPhysics.NG.Core.IO;

namespace Keysight.ObtPhysics.NG.E7760x.Compensation
{
    /// <summary>
    /// Class to hold the different Desktop receiver compensation compensation flags
    /// </summary>
    public class ReceiverBackdoorCompensationFlags : ReceiverCompensationFlags
    {
        /// <summary>
        /// Each latch is null until Initialize runs, so any flag property read or written before
        /// then throws NullReferenceException. Only this class backs UseRFInputCorrection,
        /// InvertRFCorrection and CalFilterUseIQMap with latches; SourceBackdoorCompensationFlags
        /// overrides none of them.
        /// </summary>
        private DataLatchBool m_tempCompOn;
        private DataLatchBool m_calFilterUseIQAlignOnly;
        private DataLatchBool m_calFilterPreComputeAllTerms;
        private DataLatchBool m_useIFCorrection;
        private DataLatchBool m_useResidualIFCorrection;
        private DataLatchBool m_useRFInputCorrection;
        private DataLatchBool m_useSWCalFilter;
        private DataLatchBool m_calFilterIncludeRFCorrInIFPreCorr;
        private DataLatchBool m_calFilterAddRFWideBandResponse;
        private DataLatchBool m_calFilterUseRFWidebandPhase;
        private DataLatchBool m_calFilterReverseRFConj;
        private DataLatchBool m_calFilterInclHeadRfResp;
        private DataLatchBool m_calFilterInvertHeadResp;
        private DataLatchBool m_useIQMapCalOffsetCorrection;
        private DataLatchBool m_invertRFCorrection;
        private DataLatchBool m_enableCCTrim;
        private DataLatchBool m_useVCOTuningCorrection;
        private DataLatchBool m_enableCalFilter;
        private DataLatchBool m_calFilterUseIQMap;


        /// <summary>
        /// The default/only constructor
        /// </summary>

        internal ReceiverBackdoorCompensationFlags(Core.IBackDoorLatchCreator backdoorCreator)
            : base(backdoorCreator)
        {
        }

        /// <summary>
        /// Create Latches
        /// </summary>
        public override void Initialize()
        {
            #region Create Properties
            // m_bdLatchCreator must be non-null by now, or the first call here throws. Each string
            // is the back-door name the latch is created under. It is written out by hand, not
            // built from the property name, so renaming a property leaves its latch name alone,
            // while editing a string changes the name the latch is created under.
            this.m_tempCompOn = m_bdLatchCreator.CreateBackDoorDataLatchBool("BD ReceiverUseTemperatureCorrection", false);
            this.m_calFilterUseIQAlignOnly = m_bdLatchCreator.CreateBackDoorDataLatchBool("BD ReceiverCalFilterUseIQAlignOnly", false);
            this.m_calFilterPreComputeAllTerms = m_bdLatchCreator.CreateBackDoorDataLatchBool("BD ReceiverCalFilterPreComputeAllTerms", false);
            this.m_useIFCorrection = m_bdLatchCreator.CreateBackDoorDataLatchBool("BD ReceiverUseIfCorrection", false);
            this.m_useResidualIFCorrection = m_bdLatchCreator.CreateBackDoorDataLatchBool("BD ReceiverUseResidualIFCorrection", false);
            // This latch backs UseRFInputCorrection; its back-door name has no "Input" in it.
            this.m_useRFInputCorrection = m_bdLatchCreator.CreateBackDoorDataLatchBool("BD ReceiverUseRfCorrection", false);
            this.m_useSWCalFilter = m_bdLatchCreator.CreateBackDoorDataLatchBool("BD ReceiverUseSwCalFilter", false);
            this.m_calFilterIncludeRFCorrInIFPreCorr = m_bdLatchCreator.CreateBackDoorDataLatchBool("BD ReceiverCalFilterInclRFinIFPreCorr", false);
            // This latch backs CalFilterAddWidebandRFResp; the property and the latch name put the
            // words in a different order.
            this.m_calFilterAddRFWideBandResponse = m_bdLatchCreator.CreateBackDoorDataLatchBool("BD ReceiverCalFilterAddRFWideBandResponse", false);
            this.m_calFilterUseRFWidebandPhase = m_bdLatchCreator.CreateBackDoorDataLatchBool("BD ReceiverCalFilterUseRFWidebandPhase", false);
            this.m_calFilterReverseRFConj = m_bdLatchCreator.CreateBackDoorDataLatchBool("BD ReceiverCalFilterReverseRFConjugate", false);
            this.m_calFilterInclHeadRfResp = m_bdLatchCreator.CreateBackDoorDataLatchBool("BD ReceiverCalFilterIncludeHeadRFResp", false);
            this.m_calFilterInvertHeadResp = m_bdLatchCreator.CreateBackDoorDataLatchBool("BD ReceiverCalFilterInvertHeadResp", false);
            this.m_useIQMapCalOffsetCorrection = m_bdLatchCreator.CreateBackDoorDataLatchBool("BD ReceiverUseIQMapCalOffsetCorrection", false);
            // This latch backs InvertRFCorrection under a name that says RFResponse.
            this.m_invertRFCorrection = m_bdLatchCreator.CreateBackDoorDataLatchBool("BD ReceiverInvertRFResponseCorrection", false);
            this.m_enableCCTrim = m_bdLatchCreator.CreateBackDoorDataLatchBool("BD ReceiverEnableCCTrim", false);
            this.m_useVCOTuningCorrection = m_bdLatchCreator.CreateBackDoorDataLatchBool("BD ReceiverUserVCOTuningCorrection", false);
            this.m_enableCalFilter = m_bdLatchCreator.CreateBackDoorDataLatchBool("BD ReceiverEnableCalFilter", false);
            this.m_calFilterUseIQMap = m_bdLatchCreator.CreateBackDoorDataLatchBool("BD ReceiverCalFilterUseIQMap", false);
            #endregion

            // This must stay last so every latch exists first. If SetDefault assigns any of the
            // overridden flag properties, calling it earlier would dereference a null latch.
            // Calling Initialize again replaces every latch reference and applies the defaults
            // again.
            this.SetDefault();            
        }

        #region Accessors

        /// <summary>
        /// Use the temperature compensation corrections
        /// </summary>
        public override bool TempCompOn
        {
            // Each accessor here goes straight to its latch's Value on every get and set. This
            // class keeps no copy of the flag, so the latch alone holds the state.
            get { return this.m_tempCompOn.Value; }
            set { this.m_tempCompOn.Value = value; }
        }

        /// <summary>
        /// Use IQ align LO offset and phase corrections rather than existing mapping code
        /// </summary>
        public override bool CalFilterUseIQAlignOnly
        {
            get { return m_calFilterUseIQAlignOnly.Value; }
            set { this.m_calFilterUseIQAlignOnly.Value = value; }
        }

        /// <summary>
        /// Pre-compute all corrections when a cal filter is created rather than calculate each
        /// sample time
        /// </summary>
        public override bool CalFilterPreComputeAllTerms
        {
            get { return m_calFilterPreComputeAllTerms.Value; }
            set { this.m_calFilterPreComputeAllTerms.Value = value; }
        }

        /// <summary>
        /// Apply the inherent IF gain response correction
        /// </summary>
        public override bool UseIFCorrection
        {
            get { return m_useIFCorrection.Value; }
            set { this.m_useIFCorrection.Value = value; }
        }

        /// <summary>
        /// Apply the residual IF gain response correction
        /// </summary>
        public override bool UseResidualIFCorrection
        {
            get { return m_useResidualIFCorrection.Value; }
            set { this.m_useResidualIFCorrection.Value = value; }
        }

        /// <summary>
        /// Apply the RF input response correction vs. frequency
        /// </summary>
        public override bool UseRFInputCorrection
        {
            get { return m_useRFInputCorrection.Value; }
            set { this.m_useRFInputCorrection.Value = value; }
        }

        /// <summary>
        /// Use the software based calfilter rather than the FPGA based Inverse Filter
        /// </summary>
        public override bool UseSWCalFilter
        {
            get { return m_useSWCalFilter.Value; }
            set { this.m_useSWCalFilter.Value = value; }
        }

        /// <summary>
        /// Include correction for RF part of IF chain in Inverse IF filter
        /// </summary>
        public override bool CalFilterInclRFCorrInIFPreCorr
        {
            get { return m_calFilterIncludeRFCorrInIFPreCorr.Value; }
            set { this.m_calFilterIncludeRFCorrInIFPreCorr.Value = value; }
        }

        /// <summary>
        /// Add wideband RF response to narrowband response
        /// </summary>
        public override bool CalFilterAddWidebandRFResp
        {
            get { return m_calFilterAddRFWideBandResponse.Value; }
            set { this.m_calFilterAddRFWideBandResponse.Value = value; }
        }

        /// <summary>
        /// Include wide band phase in response
        /// </summary>
        public override bool CalFilterUseWidebandRFPhase
        {
            get { return m_calFilterUseRFWidebandPhase.Value; }
            set { this.m_calFilterUseRFWidebandPhase.Value = value; }
        }

        /// <summary>
        /// Reverse the conjugate assumption made in calfilter
        /// </summary>
        public override bool CalFilterReverseRFConj
        {
            get { return m_calFilterReverseRFConj.Value; }
            set { this.m_calFilterReverseRFConj.Value = value; }
        }

        /// <summary>
        /// Apply the RH head compensation correction
        /// </summary>
        public override bool CalFilterInclHeadRFResp
        {
            get { return m_calFilterInclHeadRfResp.Value; }
            set { this.m_calFilterInclHeadRfResp.Value = value; }
        }

        /// <summary>
        /// Invert the head coupler response before it is used
        /// </summary>
        public override bool CalFilterInvertHeadResp
        {
            get { return m_calFilterInvertHeadResp.Value; }
            set { this.m_calFilterInvertHeadResp.Value = value; }
        }

        /// <summary>
        /// Use IQ offset correction files in addition to standard source offset correction
        /// </summary>
        public override bool UseIQMapCalOffsetCorrection
        {
            get { return m_useIQMapCalOffsetCorrection.Value; }
            set { this.m_useIQMapCalOffsetCorrection.Value = value; }
        }

        /// <summary>
        /// Use inverse of RF correction rather then correction directly
        /// </summary>
        public override bool InvertRFCorrection
        {
            get { return m_invertRFCorrection.Value; }
            set { this.m_invertRFCorrection.Value = value; }
        }

        /// <summary>
        /// Use cable characterization (if available) to trim cable characteristics
        /// </summary>
        public override bool EnableCCTrim
        {
            get { return m_enableCCTrim.Value; }
            set { this.m_enableCCTrim.Value = value; }
        }

        /// <summary>
        /// Use temperature dependent VCO tuning corrections for source
        /// </summary>
        public override bool UseVCOTuningCorrection
        {
            get { return m_useVCOTuningCorrection.Value; }
            set { this.m_useVCOTuningCorrection.Value = value; }
        }

        /// <summary>
        /// Use the calfilter rather than just the LO phase amplitude
        /// </summary>
        public override bool EnableCalFilter
        {
            get { return m_enableCalFilter.Value; }
            set { this.m_enableCalFilter.Value = value; }
        }

        /// <summary>
        /// Use the IQ response map to determine LO phase (along with gain and phase offset)
        /// </summary>
        public override bool CalFilterUseIQMap
        {
            // CalFilterUseIQMap is the one accessor in this class that both the getter and setter
            // reach through this; the behaviour is the same as the others.
            get { return this.m_calFilterUseIQMap.Value; }
            set { this.m_calFilterUseIQMap.Value = value; }
        }

        #endregion
    }
}
