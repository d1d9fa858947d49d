using System;
using System.Linq;
using System.IO;
using Keysight.ObtPhysics.NG.Core;
using Keysight.ObtPhysics.NG.E7760x.Alignments;

namespace Keysight.ObtPhysics.NG.E7760x.Compensation
{
    /// <summary>
    /// Static class to house common querying functions for receiver and source compensation
    /// </summary>
    public static class CommonCompensator
    {
        /// <summary>
        /// Get generic attenuation overrides from a Calibration CSV file.
        /// </summary>
        /// <param name="fileName">Cal file name</param>
        /// <param name="Frequency">Frequency in Hz</param>
        /// <param name="Amplitude">Amplitude in dB</param>
        /// <param name="freqTol">frequency tolerance</param>
        /// <param name="amplTol">amplitude tolerance</param>
        /// <returns>Array of generic attenuation options based on attenuation amount</returns>
        public static string[] GetGenericAttenOverrides(string fileName, double Frequency, double Amplitude, double freqTol = 1.0, double amplTol = 0.1)
        {
            // The StreamReader is opened outside the try, so a missing or unreadable file throws
            // instead of returning null.
            using (StreamReader read = new StreamReader(fileName))
            {
                try
                {
                    while (!read.EndOfStream)
                    {
                        string line = read.ReadLine();
                        string[] values = line.Split(',');
                        // A line with fewer than two fields or a value that does not parse in the
                        // current culture ends the whole search with null.
                        double freq = double.Parse(values[0]);
                        double ampl = double.Parse(values[1]);
                        // Bounds are inclusive. With Frequency 1e9 and freqTol 1.0, lines from
                        // 999999999 to 1000000001 Hz match.
                        bool foundFreq = freq >= (Frequency - freqTol) && freq <= (Frequency + freqTol);
                        bool foundAmp = ampl >= (Amplitude - amplTol) && ampl <= (Amplitude + amplTol);

                        // The first line matching both tolerances wins. Later lines are not read.
                        if (foundFreq && foundAmp)
                        {
                            // copy array contents.
                            int outCnt = values.Length - 2;
                            string[] vals = new string[outCnt];
                            Array.Copy(values, 2, vals, 0, outCnt);
                            return vals;
                        }
                    }
                }
                catch
                {
                    return null;
                }

                return null;
            }
        }
    }
}
