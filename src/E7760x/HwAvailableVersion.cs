/*
 * Tracks which hardware boards were detected and at what ID and revision: five single boards, four
 * LO slots, and one entry per RF head up to the system maximum. A cleared entry holds -1 for both
 * ID and revision and counts as available once its revision is zero or more. ClearAll resets every
 * entry. The constructor must create the RF head objects before calling ClearAll, because that
 * array starts out holding nulls.
 */
using Keysight.ObtPhysics.PimDataRh; // For BOARD_ID and hardware rf head board definitions.


namespace Keysight.ObtPhysics.NG.E7760x
{
    public class HwAvailableVersion
    {
        public HwAvailableVersion()
        {
            for (int i = 0; i < RfHeadHv.Length; i++)
            {
                RfHeadHv[i] = new RhHwAvailable();
            }
            ClearAll();
        }

        public HwAvailable MainBoard
        {
            get;
            set;
        } = new HwAvailable();
        
        public HwAvailable RefAo
        {
            get;
            set;
        } = new HwAvailable();
        
        public HwAvailable ModDemod
        {
            get;
            set;
        } = new HwAvailable();
        
        public HwAvailable HeadIF
        {
            get;
            set;
        } = new HwAvailable();
        
        public HwAvailable FilterAo
        {
            get;
            set;
        } = new HwAvailable();
        
        private LoHwAvailable[] LoHv = new LoHwAvailable[]
        {
            new LoHwAvailable(), 
            new LoHwAvailable(), 
            new LoHwAvailable(), 
            new LoHwAvailable()
        };
        
        private RhHwAvailable[] RfHeadHv = new RhHwAvailable[HwSystemConfig.MAX_RH];

        // RF LO B can be in slot 2 or 3 depending on version.
        private int m_LOIndexBankB = 3;

        /// <summary>
        /// There is no bounds check here; an index outside 0..3 throws IndexOutOfRangeException.
        /// </summary>
        public LoHwAvailable Lo(int index)
        {
            return LoHv[index];
        }

        public RhHwAvailable RfHead(int index)
        {
            return RfHeadHv[index];
        }

        public void SetLoIndexBankB(int index)
        {
            m_LOIndexBankB = index;
        }

        /// <summary>
        /// Bank A's LO is fixed at slot 2, while bank B defaults to slot 3 and can be moved with
        /// SetLoIndexBankB. The multiport checks read whichever slot these methods return.
        /// </summary>
        public int GetRfLoBankAIndex()
        {
            return 2;
        }

        public int GetRfLoBankBIndex()
        {
            return m_LOIndexBankB;
        }

        public bool IsBankAMulitPort()
        {
            return Lo(GetRfLoBankAIndex()).LoHwMultiPort;
        }

        public bool IsBankBMulitPort()
        {
            return Lo(GetRfLoBankBIndex()).LoHwMultiPort;
        }

        public void ClearAll()
        {
            MainBoard.Clear();
            RefAo.Clear();
            ModDemod.Clear();
            HeadIF.Clear();
            FilterAo.Clear();

            for (int i = 0; i < HwSystemConfig.MAX_LO; i++)
            {
                LoHv[i].Clear();
            }
            for (int i = 0; i < HwSystemConfig.MAX_RH; i++)
            {
                RfHeadHv[i].Clear();
            }
        }

        /// <summary>
        /// Ids past the end of the array report unavailable instead of throwing.
        /// </summary>
        public bool LoAvailable(int id)
        {
            return (id < LoHv.Length) && LoHv[id].Available;
        }

        public bool HeadAvailable(int headId)
        {
            if (headId >= RfHeadHv.Length)
            {
                return false;
            }
            return RfHeadHv[headId].Available;
        }
    }

    public class HwAvailable
    {
        public HwAvailable()
        {
            Clear();
        }

        public int HwID
        {
            get;
            set;
        }
        
        public int HwRev
        {
            get;
            set;
        }
        
        public virtual void Clear()
        {
            HwID = -1;
            HwRev = -1;
        }

        public void Set(int hwID, int hwRev)
        {
            HwID = hwID;
            HwRev = hwRev;
        }
        
        /// <summary>
        /// Cleared entries have HwRev -1, so any recorded revision of 0 or higher counts as
        /// present.
        /// </summary>
        public bool Available
        {
            get
            {
                return HwRev > -1;
            }
        }

        /// <summary>
        /// Revisions are compared only when the ID matches. With HwID 5 and HwRev 2, (5,3) gives
        /// false and (5,2) gives true. (7,9) also gives true, because a different ID passes without
        /// any revision check.
        /// </summary>
        public bool CheckMinVersion(int oldHwId, int oldHwRev)
        {
            // Check from ID passed
            if (oldHwId != HwID)
            {
                return true;
            }

            // Return true if version is greater or equal to passed in version.
            return HwRev >= oldHwRev;
        }
    }

    public class LoHwAvailable : HwAvailable
    {
        public override void Clear()
        {
            LoHwMultiPort = false;
            base.Clear();
        }

        public bool LoHwMultiPort
        {
            get;
            set;
        }
    }

    public class RhHwAvailable : HwAvailable
    {
        /// <summary>
        /// Cleared heads report blanking support as true, matching the property's initial value.
        /// </summary>
        public override void Clear()
        {
            SupportsBlanking = true;
            base.Clear();
        }

        public bool SupportsBlanking
        {
            get;
            set;
        } = true;
    }
}
