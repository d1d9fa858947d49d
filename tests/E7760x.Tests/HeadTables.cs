using System;
using Keysight.ObtPhysics.NG.Core.CalFiles;
using Keysight.ObtPhysics.NG.E7760x;

namespace E7760x.Tests
{
    /// <summary>
    /// Reads a platform's head cal tables and the compensator's answers the way the tests check them.
    /// </summary>
    internal static class HeadTables
    {
        public static CalFile File(SimulatedPlatform sim, int number)
        {
            return sim.Platform.InstrumentServices.CalDataManager.CalFiles[number];
        }

        /// <summary>
        /// Fractional row of hz in column col of a frequency table in kHz, held to the table's ends.
        /// </summary>
        public static double Row(CalFile table, int col, double hz)
        {
            // The tables hold frequencies in kHz.
            double khz = hz / 1e3;
            for (int i = 1; i < table.RowSize; i++)
            {
                if (table[i, col] >= khz)
                {
                    // Linear between rows. With rows at 1000 and 2000 kHz, 1.5e6 Hz gives row 0.5.
                    // Max keeps frequencies below the first row at row 0.
                    return Math.Max(0, i - 1 + (khz - table[i - 1, col]) / (table[i, col] - table[i - 1, col]));
                }
            }
            // Frequencies above the last entry give the last row.
            return table.RowSize - 1;
        }

        /// <summary>
        /// dB at a fractional row, interpolated between the mdB values of the rows either side.
        /// </summary>
        public static double Db(double row, Func<int, double> milliDb)
        {
            int lo = (int)Math.Floor(row), hi = (int)Math.Ceiling(row);
            // With 1000 mdB at row 2 and 2000 at row 3, row 2.25 gives 1.25 dB.
            return (milliDb(lo) + (milliDb(hi) - milliDb(lo)) * (row - lo)) / 1e3;
        }

        /// <summary>
        /// DAC for an attenuation from a sensitivity table: DAC in column 0, mdB in column col.
        /// </summary>
        public static int Dac(CalFile table, int col, double db)
        {
            double mdb = db * 1e3;
            if (mdb <= table[0, col])
            {
                // Attenuations at or below the first row give the first DAC value.
                return (int)table[0, 0];
            }
            for (int i = 1; i < table.RowSize; i++)
            {
                if (table[i, col] >= mdb)
                {
                    // The DAC is interpolated linearly between the rows either side and rounded.
                    return (int)Math.Round(table[i - 1, 0] + (mdb - table[i - 1, col]) * (table[i, 0] - table[i - 1, 0]) / (table[i, col] - table[i - 1, col]));
                }
            }
            return (int)table[table.RowSize - 1, 0];
        }

        public static RhDcCompensatorResult Gain(SimulatedPlatform sim, double hz, double inputPower)
        {
            RhDcCompensatorResult result = new RhDcCompensatorResult();
            sim.Platform.UpdateRhGain(new RhDcCompensatorConfig(0, 0, hz, inputPower, 0, false, 0, 0), inputPower, result, false);
            return result;
        }

        public static RhUcCompensatorResult Output(SimulatedPlatform sim, double hz, double level)
        {
            RhUcCompensatorResult result = new RhUcCompensatorResult();
            sim.Platform.UpdateRhOutputPower(new RhUcCompensatorConfig(0, 0, hz, level, 0), result, false);
            return result;
        }

        /// <summary>
        /// 20 log10 of the flatness magnitude; the phase must be zero (the heads' tables hold none).
        /// </summary>
        public static double FlatnessDb(SimulatedPlatform sim, IRhCompensatorResult result, double ifOffset)
        {
            // The IF offset is truncated to an int.
            Keysight.ObtPhysics.NG.Core.DspLib.Complex c = sim.Platform.QueryFlatness(0, result, (int)ifOffset);
            Xunit.Assert.Equal(0, c.im, 12);
            return 20 * Math.Log10(c.re);
        }
    }
}
