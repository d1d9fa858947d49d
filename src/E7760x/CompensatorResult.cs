/*
 * Holds the outputs of a compensation step so that each one can be pinned by an override. Each
 * CompensatorResult cell keeps a computed value and an optional override, and a read returns the
 * override once one has been set. CompensatorResultArray holds a fixed number of such cells,
 * addressed by index. RhDcCompensatorResult and RhUcCompensatorResult keep one cell per quantity
 * and expose it as a read/write property plus a write-only _Override property. The plain setters
 * write only the computed slot, so the order of writes does not matter: an override stays in
 * effect whatever is computed before or after it.
 */
using Keysight.ObtPhysics.NG.E7760x.Compensation;

namespace Keysight.ObtPhysics.NG.E7760x
{
    /// <summary>
    /// A cell with two slots, where m_hasOverride picks which slot reads see. Nothing resets the
    /// flag, so once Over has been written the cell reports the override for the rest of its life.
    /// </summary>
    public class CompensatorResult<T>
    {
        /// <summary>
        /// Last value written through Val. It is kept while an override is active, but the getter
        /// does not return it then.
        /// </summary>
        private T m_value;
        private T m_override;
        private bool m_hasOverride;

        //! Default CTOR 
        public CompensatorResult()
        {
            // default(T) gives 0 for int and double, false for bool, and null for reference types
            // such as RhHwSettings.
            m_value = default(T);
            m_override = default(T);
            m_hasOverride = false;
        }

        //! The PROPERTY that is used to GET a value
        /*! The PROPERTY that is used to GET a value. The PROPERTY that is used to SET a value.
         * 
         * \return value or m_override
          */
        public T Val
        {
            get
            {
                // Example: Val = 3 reads 3. Over = 5 then reads 5, and a later Val = 7 still reads
                // 5, because the flag is checked before m_value is returned.
                if (m_hasOverride == false)
                {
                    return m_value;
                }
                else
                {
                    return m_override;
                }
            }

            set
            {
                // Writes only the computed slot and leaves m_hasOverride unchanged, so an
                // assignment here never cancels an override.
                m_value = value;
            }
        }

        //! The PROPERTY that is used to SET an override
        /*! The PROPERTY that is used to SET an override.
         * 
         * \param value an override to be set.
          */
        public T Over
        {
            // Write-only; there is no getter, so callers cannot tell whether a cell is overridden
            // except by comparing reads.
            set
            {
                m_override = value;
                // The flag records that an override exists, so an override equal to 0, false or
                // null still takes effect instead of falling back to m_value.
                m_hasOverride = true;
            }
        }
    }

    /// <summary>
    /// Fixed-length group of cells created together. The length is chosen at construction and
    /// cannot change afterwards.
    /// </summary>
    public class CompensatorResultArray<T>
    {
        private CompensatorResult<T>[] m_array;

        //! CTOR that allocates an array with a given size.
        /*! The CTOR that allocates an array with a given size.
         * 
         * \param size array size.
          */
        public CompensatorResultArray(int size)
        {
            // A negative size throws OverflowException from the array allocation. A size of 0
            // gives an empty array, on which any index throws IndexOutOfRangeException.
            m_array = new CompensatorResult<T>[size];
            // Each slot gets its own cell, so the indexers never meet a null element and an
            // override on one index does not affect another.
            for (int i = 0; i < size; ++i)
            {
                m_array[i] = new CompensatorResult<T>();
            }
        }

        /// <summary>
        /// Reads the effective value of cell i (its override if one was set) and writes its
        /// computed slot. Indexes outside 0..size-1 throw IndexOutOfRangeException.
        /// </summary>
        public T this[int i]
        {
            get { return m_array[i].Val; }
            set { m_array[i].Val = value; }
        }
        /// <summary>
        /// Write-only form that pins cell i to an override. For example, arr[2, 0] = 1.5 makes
        /// arr[2] read 1.5 from then on; the cell is chosen by i.
        /// </summary>
        public T this[int i, int j]
        {
            set { m_array[i].Over = value; }
        }
    }

    /// <summary>
    /// Result record for the Dc compensator. Each quantity has a private cell and a property pair,
    /// so every reader of a property gets the override when one was written.
    /// </summary>
    public class RhDcCompensatorResult : IRhCompensatorResult
    {
        /// <summary>
        /// Plain auto-property that is not backed by a cell. Assigning a new object here discards
        /// the defaults the constructor wrote into the initial one.
        /// </summary>
        public Compensation.LOAmplitudeSettings LoSettings { get; set; } = new Compensation.LOAmplitudeSettings();
        /// <summary>
        /// Every cell is created inline, so all of them exist before the constructor body runs and
        /// no property access meets a null cell.
        /// </summary>
        private CompensatorResult<RhHwSettings> m_HwSettings = new CompensatorResult<RhHwSettings>();
        private CompensatorResult<int> m_Atten_Index = new CompensatorResult<int>();
        private CompensatorResult<double> m_LOFreq = new CompensatorResult<double>();
        private CompensatorResult<double> m_IFFreq = new CompensatorResult<double>();
        private CompensatorResult<double> m_IFFreqIndex = new CompensatorResult<double>();
        private CompensatorResult<double> m_IFActualFreq = new CompensatorResult<double>();
        private CompensatorResult<double> m_IFActualFreqIndex = new CompensatorResult<double>();
        private CompensatorResult<double> m_RhGain = new CompensatorResult<double>();
        private CompensatorResult<double> m_RhTableGain = new CompensatorResult<double>();
        private CompensatorResult<double> m_RhTempCompGain = new CompensatorResult<double>();
        private CompensatorResult<double> m_IfCableLoss = new CompensatorResult<double>();
        private CompensatorResult<int> m_Channel = new CompensatorResult<int>();
        private CompensatorResult<bool> m_HighPowerMode = new CompensatorResult<bool>();
        private CompensatorResult<bool> m_SpectrumReversal = new CompensatorResult<bool>();
        private CompensatorResult<double> m_RhSEMGainDelta = new CompensatorResult<double>();
        private CompensatorResult<double> m_SEMIFFreq = new CompensatorResult<double>();

        //! Default CTOR 
        public RhDcCompensatorResult()
        {
            // These assignments go through the properties, so they fill only the computed slots;
            // an override written later still takes precedence. Atten_Index, Channel, RhTableGain,
            // RhSEMGainDelta and SEMIFFreq are not set here and keep default(T), which is 0.
            LOFreq = 0;
            // This writes into the object created by the LoSettings initializer, which has already
            // run when the constructor body starts.
            LoSettings.MainAttendB.Val = 6;
            LoSettings.Out1AttendB.Val = 6;
            LoSettings.Out2AttendB.Val = 6;
            LoSettings.Power.Val = -10;
            IFFreq = 0;
            IFFreqIndex = 0;
            IFActualFreq = 0;
            IFActualFreqIndex = 0;
            RhGain = 0;
            RhTempCompGain = 0;
            IfCableLoss = 0;
            HighPowerMode = false;
            SpectrumReversal = false;
            // Same as the cell's default, so HwSettings reads null until a value or an override is
            // assigned.
            HwSettings = null;
        }

        //! The PROPERTY that is used to GET/SET a value for HwSettings
        /*! The PROPERTY that is used to GET a value for RhHWSettings . The PROPERTY that is used to SET a value for RhHWSettings.
         *  
          */
        public RhHwSettings HwSettings
        {
            get
            {
                return m_HwSettings.Val;
            }
            set
            {
                m_HwSettings.Val = value;
            }
        }
        //! The PROPERTY that is used to SET an override for HwSettings
        /*! The PROPERTY that is used to SET an override for RhHWSettings.
         * 
         * \param value an override to be set.
          */
        public RhHwSettings HwSettings_Override
        {
            // Once set, HwSettings returns this object even if a computed value is assigned later,
            // and nothing can remove the override.
            set
            {
                m_HwSettings.Over = value;
            }
        }
        /// <summary>
        /// Not set in the constructor, so it reads 0 until a value or an override is written.
        /// </summary>
        public int Atten_Index
        {
            get
            {
                return m_Atten_Index.Val;
            }
            set
            {
                m_Atten_Index.Val = value;
            }
        }

        public int Atten_Index_Override
        {
            set
            {
                m_Atten_Index.Over = value;
            }
        }

        public double LOFreq
        {
            get
            {
                return m_LOFreq.Val;
            }
            set
            {
                m_LOFreq.Val = value;
            }
        }

        /// <summary>
        /// After this is written, later LOFreq assignments update only the hidden computed slot and
        /// the getter keeps returning this value.
        /// </summary>
        public double LOFreq_Override
        {
            set
            {
                m_LOFreq.Over = value;
            }
        }

        public double IFFreq
        {
            get
            {
                return m_IFFreq.Val;
            }
            set
            {
                m_IFFreq.Val = value;
            }
        }

        public double IFFreq_Override
        {
            set
            {
                m_IFFreq.Over = value;
            }
        }

        /// <summary>
        /// Stored as a double like the frequencies, even though the name describes an index; the
        /// constructor starts it at 0.
        /// </summary>
        public double IFFreqIndex
        {
            get
            {
                return m_IFFreqIndex.Val;
            }
            set
            {
                m_IFFreqIndex.Val = value;
            }
        }

        public double IFFreqIndex_Override
        {
            set
            {
                m_IFFreqIndex.Over = value;
            }
        }

        public double IFActualFreq
        {
            get
            {
                return m_IFActualFreq.Val;
            }
            set
            {
                m_IFActualFreq.Val = value;
            }
        }
        public double IFActualFreq_Override
        {
            set
            {
                m_IFActualFreq.Over = value;
            }
        }

        public double IFActualFreqIndex
        {
            get
            {
                return m_IFActualFreqIndex.Val;
            }
            set
            {
                m_IFActualFreqIndex.Val = value;
            }
        }

        public double IFActualFreqIndex_Override
        {
            set
            {
                m_IFActualFreqIndex.Over = value;
            }
        }

        /// <summary>
        /// RhGain, RhTableGain and RhTempCompGain are independent cells, and writing one leaves the
        /// others unchanged.
        /// </summary>
        public double RhGain
        {
            get
            {
                return m_RhGain.Val;
            }
            set
            {
                m_RhGain.Val = value;
            }
        }

        public double RhGain_Override
        {
            set
            {
                m_RhGain.Over = value;
            }
        }
        /// <summary>
        /// Not set in the constructor; the cell default of 0 applies until something writes it.
        /// </summary>
        public double RhTableGain
        {
            get
            {
                return m_RhTableGain.Val;
            }
            set
            {
                m_RhTableGain.Val = value;
            }
        }
        public double RhTableGain_Override
        {
            set
            {
                m_RhTableGain.Over = value;
            }
        }

        public double RhTempCompGain
        {
            get
            {
                return m_RhTempCompGain.Val;
            }
            set
            {
                m_RhTempCompGain.Val = value;
            }
        }

        public double RhTempCompGain_Override
        {
            set
            {
                m_RhTempCompGain.Over = value;
            }
        }

        public double IfCableLoss
        {
            get
            {
                return m_IfCableLoss.Val;
            }
            set
            {
                m_IfCableLoss.Val = value;
            }
        }

        public double IfCableLoss_Override
        {
            set
            {
                m_IfCableLoss.Over = value;
            }
        }

        /// <summary>
        /// Starts at 0 from the cell default, because the constructor does not assign it.
        /// </summary>
        public int Channel
        {
            get
            {
                return m_Channel.Val;
            }
            set
            {
                m_Channel.Val = value;
            }
        }

        public int Channel_Override
        {
            set
            {
                m_Channel.Over = value;
            }
        }

        /// <summary>
        /// Starts false from the constructor, and HighPowerMode_Override = false still counts as an
        /// override.
        /// </summary>
        public bool HighPowerMode
        {
            get
            {
                return m_HighPowerMode.Val;
            }
            set
            {
                m_HighPowerMode.Val = value;
            }
        }
        public bool HighPowerMode_Override
        {
            set
            {
                m_HighPowerMode.Over = value;
            }
        }

        /// <summary>
        /// Neither this nor SEMIFFreq is set in the constructor, so both read 0 until assigned.
        /// </summary>
        public double RhSEMGainDelta
        {
            get
            {
                return m_RhSEMGainDelta.Val;
            }
            set
            {
                m_RhSEMGainDelta.Val = value;
            }
        }
        public double RhSEMGainDelta_Override
        {
            set
            {
                m_RhSEMGainDelta.Over = value;
            }
        }

        public double SEMIFFreq
        {
            get
            {
                return m_SEMIFFreq.Val;
            }
            set
            {
                m_SEMIFFreq.Val = value;
            }
        }

        public double SEMIFFreq_Override
        {
            set
            {
                m_SEMIFFreq.Over = value;
            }
        }

        /// <summary>
        /// Starts false, and it reads the override from the moment SpectrumReversal_Override is
        /// first written.
        /// </summary>
        public bool SpectrumReversal
        {
            get
            {
                return m_SpectrumReversal.Val;
            }
            set
            {
                m_SpectrumReversal.Val = value;
            }
        }

        public bool SpectrumReversal_Override
        {
            set
            {
                m_SpectrumReversal.Over = value;
            }
        }

    }

    /// <summary>
    /// Uc counterpart of RhDcCompensatorResult with the same cell-and-override pattern. It adds
    /// IfPower, has LowPowerMode where the Dc result has HighPowerMode, and has no SEM fields.
    /// </summary>
    public class RhUcCompensatorResult : IRhCompensatorResult
    {
        public Compensation.LOAmplitudeSettings LoSettings { get; set; } = new Compensation.LOAmplitudeSettings();
        private CompensatorResult<RhHwSettings> m_hwSettings = new CompensatorResult<RhHwSettings>();
        private CompensatorResult<int> m_Atten_Index = new CompensatorResult<int>();
        private CompensatorResult<double> m_LOFreq = new CompensatorResult<double>();
        private CompensatorResult<double> m_IFFreq = new CompensatorResult<double>();
        private CompensatorResult<double> m_IFFreqIndex = new CompensatorResult<double>();
        private CompensatorResult<double> m_IFActualFreq = new CompensatorResult<double>();
        private CompensatorResult<double> m_IFActualFreqIndex = new CompensatorResult<double>();
        private CompensatorResult<double> m_RhGain = new CompensatorResult<double>();
        private CompensatorResult<double> m_RhTableGain = new CompensatorResult<double>();
        private CompensatorResult<double> m_RhTempCompGain = new CompensatorResult<double>();
        private CompensatorResult<double> m_IfCableLoss = new CompensatorResult<double>();
        private CompensatorResult<double> m_IfPower = new CompensatorResult<double>();
        private CompensatorResult<int> m_Channel = new CompensatorResult<int>();
        private CompensatorResult<bool> m_LowPowerMode = new CompensatorResult<bool>();
        private CompensatorResult<bool> m_SpectrumReversal = new CompensatorResult<bool>();

        //! Default CTOR 
        public RhUcCompensatorResult()
        {
            // As in the Dc class, these writes fill only the computed slots. RhTempCompGain is not
            // assigned here but still reads 0 from its cell default, as do Atten_Index, Channel
            // and RhTableGain.
            LOFreq = 0;
            LoSettings.MainAttendB.Val = 6;
            LoSettings.Out1AttendB.Val = 6;
            LoSettings.Out2AttendB.Val = 6;
            LoSettings.Power.Val = -10;
            IFFreq = 0;
            IFFreqIndex = 0;
            IFActualFreq = 0;
            IFActualFreqIndex = 0;
            RhGain = 0;
            IfCableLoss = 0;
            // IfPower starts at -10, the same number the constructor gives LoSettings.Power.
            IfPower = -10;
            LowPowerMode = false;
            SpectrumReversal = false;
            // Leaves HwSettings at null, matching the cell default, until a caller supplies
            // settings.
            HwSettings = null;
        }

        //! The PROPERTY that is used to GET/SET a value for HwSettings
        /*! The PROPERTY that is used to GET a value for RhHWSettings . The PROPERTY that is used to SET a value for RhHWSettings.
         *  
          */
        public RhHwSettings HwSettings
        {
            get
            {
                return m_hwSettings.Val;
            }
            set
            {
                m_hwSettings.Val = value;
            }
        }
        //! The PROPERTY that is used to SET an override for HwSettings
        /*! The PROPERTY that is used to SET an override for RhHWSettings.
         * 
         * \param value an override to be set.
          */
        public RhHwSettings HwSettings_Override
        {
            set
            {
                m_hwSettings.Over = value;
            }
        }

        public int Atten_Index
        {
            get
            {
                return m_Atten_Index.Val;
            }
            set
            {
                m_Atten_Index.Val = value;
            }
        }

        public int Atten_Index_Override
        {
            set
            {
                m_Atten_Index.Over = value;
            }
        }

        public double LOFreq
        {
            get
            {
                return m_LOFreq.Val;
            }
            set
            {
                m_LOFreq.Val = value;
            }
        }

        public double LOFreq_Override
        {
            set
            {
                m_LOFreq.Over = value;
            }
        }

        public double IFFreq
        {
            get
            {
                return m_IFFreq.Val;
            }
            set
            {
                m_IFFreq.Val = value;
            }
        }

        public double IFFreq_Override
        {
            set
            {
                m_IFFreq.Over = value;
            }
        }

        public double IFFreqIndex
        {
            get
            {
                return m_IFFreqIndex.Val;
            }
            set
            {
                m_IFFreqIndex.Val = value;
            }
        }

        public double IFFreqIndex_Override
        {
            set
            {
                m_IFFreqIndex.Over = value;
            }
        }

        public double IFActualFreq
        {
            get
            {
                return m_IFActualFreq.Val;
            }
            set
            {
                m_IFActualFreq.Val = value;
            }
        }
        public double IFActualFreq_Override
        {
            set
            {
                m_IFActualFreq.Over = value;
            }
        }

        public double IFActualFreqIndex
        {
            get
            {
                return m_IFActualFreqIndex.Val;
            }
            set
            {
                m_IFActualFreqIndex.Val = value;
            }
        }

        public double IFActualFreqIndex_Override
        {
            set
            {
                m_IFActualFreqIndex.Over = value;
            }
        }

        public double RhGain
        {
            get
            {
                return m_RhGain.Val;
            }
            set
            {
                m_RhGain.Val = value;
            }
        }

        public double RhGain_Override
        {
            set
            {
                m_RhGain.Over = value;
            }
        }

        public double RhTableGain
        {
            get
            {
                return m_RhTableGain.Val;
            }
            set
            {
                m_RhTableGain.Val = value;
            }
        }

        public double RhTableGain_Override
        {
            set
            {
                m_RhTableGain.Over = value;
            }
        }

        public double RhTempCompGain
        {
            get
            {
                return m_RhTempCompGain.Val;
            }
            set
            {
                m_RhTempCompGain.Val = value;
            }
        }

        public double RhTempCompGain_Override
        {
            set
            {
                m_RhTempCompGain.Over = value;
            }
        }

        public double IfCableLoss
        {
            get
            {
                return m_IfCableLoss.Val;
            }
            set
            {
                m_IfCableLoss.Val = value;
            }
        }

        public double IfCableLoss_Override
        {
            set
            {
                m_IfCableLoss.Over = value;
            }
        }

        /// <summary>
        /// Cell kept only by the Uc result; its getter returns the override once IfPower_Override
        /// has been written.
        /// </summary>
        public double IfPower
        {
            get
            {
                return m_IfPower.Val;
            }
            set
            {
                m_IfPower.Val = value;
            }
        }

        public double IfPower_Override
        {
            set
            {
                m_IfPower.Over = value;
            }
        }

        public int Channel
        {
            get
            {
                return m_Channel.Val;
            }
            set
            {
                m_Channel.Val = value;
            }
        }

        public int Channel_Override
        {
            set
            {
                m_Channel.Over = value;
            }
        }

        /// <summary>
        /// Starts false from the constructor; an override of false still replaces any computed
        /// true.
        /// </summary>
        public bool LowPowerMode
        {
            get
            {
                return m_LowPowerMode.Val;
            }
            set
            {
                m_LowPowerMode.Val = value;
            }
        }
        public bool LowPowerMode_Override
        {
            set
            {
                m_LowPowerMode.Over = value;
            }
        }

        public bool SpectrumReversal
        {
            get
            {
                return m_SpectrumReversal.Val;
            }
            set
            {
                m_SpectrumReversal.Val = value;
            }
        }

        /// <summary>
        /// Once written, this override wins over every later SpectrumReversal assignment.
        /// </summary>
        public bool SpectrumReversal_Override
        {
            set
            {
                m_SpectrumReversal.Over = value;
            }
        }

    }
}
