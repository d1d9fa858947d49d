using System;

namespace Keysight.ObtPhysics.NG.Core.Util
{
    /// <summary>
    /// Shadow of a temperature reading: the last value and whether a new reading is due.
    /// A reading at or above the threshold is refreshed after the low interval, one below it after the high interval.
    /// </summary>
    public class Shadow
    {
        /// <summary>
        /// MinValue marks "no reading yet" for UpdateRequired; Update replaces it with the current
        /// UTC time.
        /// </summary>
        private DateTime m_LastUpdate = DateTime.MinValue;

        /// <summary>
        /// Creates a shadow that has no reading yet.
        /// </summary>
        /// <param name="updateIntervalLow">Seconds between readings at or above the threshold</param>
        /// <param name="updateIntervalHigh">Seconds between readings below the threshold</param>
        /// <param name="tempThreshold">Temperature in degrees Celsius</param>
        public Shadow(int updateIntervalLow, int updateIntervalHigh, int tempThreshold)
        {
            UpdateIntervalLow = updateIntervalLow;
            UpdateIntervalHigh = updateIntervalHigh;
            TempThreshold = tempThreshold;
        }

        public double Value { get; private set; }

        public int UpdateIntervalLow { get; set; }

        public int UpdateIntervalHigh { get; set; }

        public int TempThreshold { get; set; }

        /// <summary>
        /// True when no reading was taken yet or the interval for the last value has passed.
        /// </summary>
        public bool UpdateRequired()
        {
            if (m_LastUpdate == DateTime.MinValue)
            {
                return true;
            }
            // With threshold 60, low 10 and high 30, a reading of 60 is due again after 10 s and
            // one of 59.9 after 30 s.
            int interval = Value >= TempThreshold ? UpdateIntervalLow : UpdateIntervalHigh;
            return (DateTime.UtcNow - m_LastUpdate).TotalSeconds >= interval;
        }

        /// <summary>
        /// Stores a new reading.
        /// </summary>
        public void Update(double value)
        {
            Value = value;
            // UTC is used so the elapsed-time check is not shifted by local clock changes such as
            // daylight saving.
            m_LastUpdate = DateTime.UtcNow;
        }
    }
}
