/*
 * Keeps one shared instance, created lazily through a private constructor and a static getter,
 * holding a settable debug latch flag and a read-only alignment-running flag.
 */
using Keysight.ObtPhysics.NG.E7760x.Alignments;

namespace Keysight.ObtPhysics.NG.E7760x
{
    /// <summary>
    /// debug interface for E7760M
    /// </summary>
    public class AlignDiagMgr
    {
        static AlignDiagMgr mInstance = null;
        private AlignDiagMgr() { }

        static public AlignDiagMgr GetInstance
        {
            get
            {
                if (mInstance == null)
                    mInstance = new AlignDiagMgr();

                return mInstance;
            }
        }
        public bool EnDebugSwLatch { get; set; }
        
        public bool AlignRunning
        {
            // Always false, so CompensationFlags never selects its alignment flag sets.
            get { return false; }
        }
    }

}
