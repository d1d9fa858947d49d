using Keysight.ObtPhysics.NG.Core.CalFiles;
using Keysight.ObtPhysics.NG.Core.IO;

namespace Keysight.ObtPhysics.NG.E7760x.Compensation
{
    /// <summary>
    /// Class to hold the different Desktop receiver compensation compensation flags
    /// </summary>
    public class ReceiverCompensationFlags : CompensationFlagsBase
    {
        /// <summary>
        /// The default/only constructor
        /// </summary>
        internal ReceiverCompensationFlags(Core.IBackDoorLatchCreator backdoorCreator = null)
            : base(backdoorCreator)
        {
        }

        /// <summary>
        /// Set the default values
        /// </summary>
        public override void SetDefault()
        {
            // Every accessor below is assigned here, so a call resets all flags no matter what
            // they held before.
            this.TempCompOn = true;
            this.CalFilterUseIQAlignOnly = false;
            this.CalFilterPreComputeAllTerms = true;
            this.UseIFCorrection = true;
            this.UseResidualIFCorrection = false;
            this.UseRFInputCorrection = true;
            this.UseSWCalFilter = true;
            this.CalFilterInclRFCorrInIFPreCorr = false;
            this.CalFilterAddWidebandRFResp = true;
            this.CalFilterUseWidebandRFPhase = false;
            this.CalFilterReverseRFConj = false;
            this.CalFilterInclHeadRFResp = true;
            // The head coupler response is inverted by default. This matters only while
            // CalFilterInclHeadRFResp is true.
            this.CalFilterInvertHeadResp = true;
            this.UseIQMapCalOffsetCorrection = true;
            this.InvertRFCorrection = false;
            this.EnableCCTrim = false;
            this.UseVCOTuningCorrection = false;
            this.EnableCalFilter = true;
            this.CalFilterUseIQMap = true;

            // Only the file's existence is checked; its content is never read. This must stay
            // after the assignments above, because they set CalFilterInclHeadRFResp to true.
            string headCalFlagPath = CalFileDirectoryInfo.GetBasePath() + @"\HeadCalFlag.txt";
            if (System.IO.File.Exists(headCalFlagPath))
            {
                // A HeadCalFlag.txt in the cal file base directory turns off the RH head response
                // correction.
                this.CalFilterInclHeadRFResp = false;
            }
        }

        #region Accessors

        /// <summary>
        /// Use the temperature compensation corrections
        /// </summary>
        public virtual bool TempCompOn { get; set; }

        /// <summary>
        /// Use IQ align LO offset and phase corrections rather than existing mapping code
        /// </summary>
        public virtual bool CalFilterUseIQAlignOnly { get; set; }

        /// <summary>
        /// Pre-compute all corrections when a cal filter is created rather than calculate each
        /// sample time
        /// </summary>
        public virtual bool CalFilterPreComputeAllTerms { get; set; }

        /// <summary>
        /// Apply the inherent IF gain response correction
        /// </summary>
        public virtual bool UseIFCorrection { get; set; }

        /// <summary>
        /// Apply the residual IF gain response correction
        /// </summary>
        public virtual bool UseResidualIFCorrection { get; set; }

        /// <summary>
        /// Apply the RF input response correction vs. frequency
        /// </summary>
        public virtual bool UseRFInputCorrection { get; set; }

        /// <summary>
        /// Use the software based calfilter rather than the FPGA based Inverse Filter
        /// </summary>
        public virtual bool UseSWCalFilter { get; set; }

        /// <summary>
        /// Include correction for RF part of IF chain in Inverse IF filter
        /// </summary>
        public virtual bool CalFilterInclRFCorrInIFPreCorr { get; set; }

        /// <summary>
        /// Add wideband RF response to narrowband response
        /// </summary>
        public virtual bool CalFilterAddWidebandRFResp { get; set; }

        /// <summary>
        /// Include wide band phase in response
        /// </summary>
        public virtual bool CalFilterUseWidebandRFPhase { get; set; }

        /// <summary>
        /// Reverse the conjugate assumption made in calfilter
        /// </summary>
        public virtual bool CalFilterReverseRFConj { get; set; }

        /// <summary>
        /// Apply the RH head compensation correction
        /// </summary>
        public virtual bool CalFilterInclHeadRFResp { get; set; }

        /// <summary>
        /// Invert the head coupler response before it is used
        /// </summary>
        public virtual bool CalFilterInvertHeadResp { get; set; }

        /// <summary>
        /// Use IQ offset correction files in addition to standard source offset correction
        /// </summary>
        public virtual bool UseIQMapCalOffsetCorrection { get; set; }

        /// <summary>
        /// Use inverse of RF correction rather then correction directly
        /// </summary>
        public virtual bool InvertRFCorrection { get; set; }

        /// <summary>
        /// Use cable characterization (if available) to trim cable characteristics
        /// </summary>
        public virtual bool EnableCCTrim { get; set; }

        /// <summary>
        /// Use temperature dependent VCO tuning corrections for source
        /// </summary>
        public virtual bool UseVCOTuningCorrection { get; set; }

        /// <summary>
        /// Use the calfilter rather than just the LO phase amplitude
        /// </summary>
        public virtual bool EnableCalFilter { get; set; }

        /// <summary>
        /// Use the IQ response map to determine LO phase (along with gain and phase offset)
        /// </summary>
        public virtual bool CalFilterUseIQMap { get; set; }

        #endregion
        
    }


}
