using Keysight.ObtPhysics.NG.Core.IO;

namespace Keysight.ObtPhysics.NG.E7760x.Compensation
{
    /// <summary>
    /// Class to hold the different Desktop receiver compensation compensation flags
    /// </summary>
    public class ReceiverAlignmentCompensationFlags : ReceiverCompensationFlags
    {
        public override void SetDefault()
        {
            base.SetDefault();
        }

        /// <summary>
        /// Passes null as the back-door latch creator; this class creates no latches of its own.
        /// </summary>
        public ReceiverAlignmentCompensationFlags() : base(null) { }
    }
}
