using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using Agilent.Physics.Logging;

namespace Keysight.ObtPhysics.NG.E7760x.Compensation
{
    using DspLib = Keysight.ObtPhysics.NG.Core.DspLib;
    using DspToolbox = Keysight.ObtPhysics.NG.Core.DspToolbox;

    /// <summary>
    /// Static class to house common cal data query functions in 7760x domain.
    /// </summary>
    public static class CommonCalData
    {
        private const int DAC_SENS_CODE_COL = 0;
        private const int DAC_SENS_ATTEN_COL = 1;

        /// <summary>
        /// Delegate definition for frequency index query.
        /// </summary>
        /// <param name="freq">Frequency to query in Hz</param>
        /// <returns>Frequency index so Sa DLLs can interpret.</returns>
        public delegate double freqIndexDelegate(double freq);
        /// <summary>
        /// Delegate definition for frequency response query.
        /// </summary>
        /// <param name="freqIndex">Frequency index.</param>
        /// <returns>Response at input frequency index.</returns>
        public delegate double responseDelegate(double freqIndex);

        /// <summary>
        /// Delegate definition for cal data lookup.
        /// </summary>
        private delegate double getDataDelegate(int index, int col = 0);

        /// <summary>
        /// Query the frequency index class.
        /// </summary>
        /// <param name="frequencyInHz">Frequency to lookup in Hz.</param>
        /// <param name="file">Cal file to lookup.</param>
        /// <param name="minIndex">Minimum index to query.  If negative, send zero.</param>
        /// <param name="maxIndex">Maximum index to query.  If negative, sets to max index.</param>
        /// <param name="column">Column to use for interpolation.</param>
        /// <returns>A frequency index value for the given frequency.</returns>
        public static double QueryFrequencyIndex(double frequencyInHz, Core.CalFiles.CalFile file, int minIndex = -1, int maxIndex = -1, int column = 0)
        {
            // The lambda captures isReversed, so the assignment below changes later lookups. Until
            // that assignment runs, rows are read unmirrored.
            bool isReversed = false;
            
            // Lambda function to ask for the index value - if is reversed, it flips the index...
            getDataDelegate getCalData = (row, col) => isReversed ? (file.ColSize <= 1) ? file[maxIndex - row] : file[maxIndex - row, column]
                : (file.ColSize <= 1) ? file[row] : file[row, column];

            // declare outside so they aren't created each time.
            double index = 0.0;
            // The frequency column is in kHz; e.g. 2.5 GHz becomes 2,500,000 kHz.
            double freqInkHz = frequencyInHz / 1000.0;

            if (minIndex < 0)
            {
                minIndex = 0;
            }

            if (maxIndex < 0)
            {
                maxIndex = file.RowSize - 1;
            }

            // A range of one row or fewer returns maxIndex without reading the file.
            if (minIndex >= maxIndex)
            {
                return maxIndex;
            }

            // From here on, a descending table is read mirrored about maxIndex, so the search
            // below always sees rising values.
            isReversed = getCalData(minIndex, 0) > getCalData(maxIndex, 0);
            
            if (freqInkHz <= getCalData(minIndex, 0))
            {
                index = minIndex;
            }
            else if (freqInkHz >= getCalData(maxIndex, 0))
            {
                index = maxIndex;
            }
            else
            {
                int i;
                // The search stops at the first row at or above the target. Because the target is
                // above the minIndex value, i ends past minIndex and i - 1 is a valid row.
                for (i = minIndex; i < maxIndex; i++)
                {
                    if (getCalData(i, 0) >= freqInkHz)
                        break;
                }
                // For rows 3 and 4 holding 100 and 200 kHz, a target of 150 kHz gives 3.5.
                index = i - 1 + (freqInkHz - getCalData(i - 1, 0)) / (getCalData(i, 0) - getCalData(i - 1, 0));

                if (index < 0)
                {
                    index = 0;
                }
                else if (index >= file.RowSize)
                {
                    index = file.RowSize - 1;
                }
                else if (double.IsNaN(index))
                {
                    // A NaN result is mapped to the last row.
                    index = file.RowSize - 1;
                }
            }

            if (isReversed)
            {
                // This maps the mirrored index back to the file's own row order.
                index = maxIndex - index;
            }

            return index;
        }

        /// <summary>
        /// Calculates tne calibrated IF offset and phase step.  The calculation is described in detail in an attached document in
        /// US17485307.  The document is titled IF_Lo_offset_size_calc_verification_FINAL_13Feb14.pdf.  
        /// </summary>
        /// <param name="sampleRate">Prototype bandwidth in Hz</param>
        /// <param name="baseOffset">Base offset in Hz from the calibration file</param>
        /// <param name="size">Size of the calibration data</param>
        /// <param name="phaseStep">Out parameter containing the phase step to calibrate the IF.</param>
        /// <returns>Calculated IF offset in Hz</returns>
        public static double CalculateIFOffset(double sampleRate, double baseOffset, int size, out double phaseStep)
        {
            // A size of 0 would divide by zero, so both outputs are 0.
            if (size == 0)
            {
                phaseStep = 0.0;
                return 0;
            }

            // M truncates toward zero. With rate 100 MHz, base 12.3 MHz and size 1024, M = 125,
            // the offset is 12,207,031.25 Hz and phaseStep is -250.
            int M = (int)((size * baseOffset) / sampleRate);
            phaseStep = -M * 2.0;
            return (M * sampleRate) / size;
        }

        /// <summary>
        /// Generate a complex response from a calibration file(s).  This routine allows for combining multiple calibration files if necessary
        /// for generating multiple frequency coverage, and/or combing real response with imaginary.
        /// </summary>
        /// <param name="useFreqStep">Forces the generation of this response at a pre-determined frequency step.</param>
        /// <param name="freqStep">If Use_Freq_Step is true, this indicates what frequency step the data is at.</param>
        /// <param name="calFile">First response</param>
        /// <param name="rowList">Row range of cal file to interpolate.</param>
        /// <param name="column">Column of cal file to read</param>
        /// <param name="getFreqIndex">Frequency index function</param>
        /// <param name="getFreqResponse">Frequency response function</param>
        /// <returns></returns>
        public static List<DspLib.Complex> GenerateComplexResponse(bool useFreqStep, 
            double freqStep, 
            Core.CalFiles.CalFile calFile, 
            List<int> rowList,
            int column,
            freqIndexDelegate getFreqIndex,
            responseDelegate getFreqResponse)
        {
            // This is quite a space and time inneficient method but it is designed for clarity..

            // This specific function is called per response only once during 
            // EventDrivenFilterDesign.BuildFilters()

            // Declare and fill
            List<DspLib.Complex> retVal = new List<DspLib.Complex>();

            // This resamples onto a uniform grid so the Hilbert transform can derive the imaginary
            // part.
            if (useFreqStep)
            {
                List<double> freq = new List<double>();
                List<double> realResponse = new List<double>();

                // fill the initial array with the min frequency
                double leastFreq = calFile[rowList[0], column];
                freq.Add(leastFreq);

                // The last grid point may overshoot the last row; e.g. 100 to 170 with step 30
                // gives 100, 130, 160, 190.
                while (leastFreq < calFile[rowList[rowList.Count - 1], column])
                {
                    leastFreq += freqStep;
                    freq.Add(leastFreq);
                }

                for (int i = 0; i < freq.Count; i++)
                {
                    if (freq[i] <= calFile[rowList[rowList.Count - 1], column])
                    {
                        double freqIndex = getFreqIndex(freq[i] * 1e3);
                        realResponse.Add(getFreqResponse(freqIndex));
                    }
                    else if (i == freq.Count - 1)
                    {
                        if (realResponse.Count > 1)
                        {
                            realResponse.Add(realResponse[realResponse.Count - 2] + (freq[i] - freq[i - 2]) * ((realResponse[realResponse.Count - 1] - realResponse[realResponse.Count - 2]) / (freq[i - 1] - freq[i - 2])));
                        }
                        else
                        {
                            realResponse.Add(realResponse[0]);
                        }
                    }
                }

                // The imaginary part is the Hilbert transform of the resampled real response.
                DspLib.Complex[] imagResponse = DspToolbox.DspToolbox.Hilbert(realResponse.ToArray(), 256);

                foreach (int row in rowList)
                {
                    double freqInHz = calFile[row, column];
                    bool exactMatch = false;
                    int index = 0;

                    double rr = 0.0, imr = 0.0;

                    index = 0;
                    // This finds the first grid point at or above the row's frequency. An exact
                    // hit uses that sample; otherwise the value is interpolated from the point
                    // before, which needs the row above the grid's first value.
                    while (index < freq.Count)
                    {
                        if (freq[index] > freqInHz)
                        {
                            exactMatch = false;
                            break;
                        }
                        else if (freq[index] == freqInHz)
                        {
                            exactMatch = true;
                            break;
                        }
                        index += 1;
                    }

                    if (exactMatch)
                    {
                        imr = imagResponse[index].im;
                    }
                    else
                    {
                        imr = (imagResponse[index - 1] + (freqInHz - freq[index - 1]) * ((imagResponse[index] - imagResponse[index - 1]) / (freq[index] - freq[index - 1]))).im;
                    }

                    // The real part takes the row number itself as the frequency index.
                    rr = getFreqResponse(row);

                    retVal.Add(new DspLib.Complex(rr, imr));
                }
            }
            else
            {
                // Without a frequency step, the imaginary parts are always 0.
                foreach (int f in rowList)
                {
                    double rr = 0.0, imr = 0.0;

                    rr = getFreqResponse(f);

                    retVal.Add(new DspLib.Complex(rr, imr));
                }
            }

            return retVal;
        }
        

        /// <summary>
        /// delegate to QueryHeadDacSetting
        /// </summary>
        /// <param name="file"> given calfile to network emu,data extractore, receiver compensatro simulation</param>
        /// <param name="attenSettingdB">given desired atten value</param>
        /// <param name="maxSettingdB">maximum atten value</param>
        /// <param name="minDac">min Dac</param>
        /// <param name="maxDac">man dac</param>
        /// <param name="attenColumn">array index</param>
        /// <returns>dac setting to put hw that compensates for given attenSetting</returns>
        public static int QueryHeadDacSetting(Keysight.ObtPhysics.NG.Core.CalFiles.CalFile file, double attenSettingdB, double maxSettingdB, int minDac, int maxDac, int attenColumn = DAC_SENS_ATTEN_COL)
        {
            // This applies the caller's DAC limits on top of the file's own code range used by the
            // inner query.
            int dac = QueryHeadDacSetting(file, attenSettingdB, maxSettingdB, attenColumn);
            if (dac <= minDac)
                return minDac;
            if (dac >= maxDac)
                return maxDac;
            return dac;
        }

        /// <summary>
        /// Interpolates a requested attenuation value of the minimum of 1d and the requested value for a given cal file and
        ///provides a DAC setting for that value.
        /// </summary>
        /// <param name="file">Cal table to use.</param>
        /// <param name="attenSettingdB">Value to set for attenuation</param>
        /// <param name="attenColumn">Which column contains our atten settings.</param>
        /// <returns>An interpolated DAC value.</returns>
        static int QueryHeadDacSetting(Keysight.ObtPhysics.NG.Core.CalFiles.CalFile file, double attenSettingdB, double maxSettingdB, int attenColumn)
        {
            int idx = 0;
            // The DAC limits come from the first and last rows as stored, before any mirroring.
            int maxIdx = file.RowSize - 1;

            int minDac = (int)file[idx, DAC_SENS_CODE_COL];
            int maxDac = (int)file[maxIdx, DAC_SENS_CODE_COL];

            int retVal;

            bool reverse = false;

            // lambda function to ask for the data
            getDataDelegate getData = (index, column) => reverse ? (file.ColSize <= 1) ? file[maxIdx - index] : file[maxIdx - index, column]
                : (file.ColSize <= 1) ? file[index] : file[index, column];

            // In various cal files, the atten colum decreases with increasing row number
            reverse = getData(idx, attenColumn) > getData(maxIdx, attenColumn);

            // The request is capped at maxSettingdB before any lookup.
            if (attenSettingdB > maxSettingdB)
                attenSettingdB = maxSettingdB;

            // Below 1 dB, the DAC at the low-attenuation end is returned, whichever direction the
            // table runs.
            if (attenSettingdB < 1)
            {
                if (reverse) return maxDac;
                return minDac;
            }

            // Convert to our native file format - mdB
            double attenmdB = attenSettingdB * 1000.0;

            // The attenuation column is in mdB; e.g. 12.5 dB is looked up as 12500.
            if (attenmdB <= getData(idx, attenColumn))
            {
                if (reverse) return maxDac;
                return minDac;
            }
            
            if (attenmdB >= getData(maxIdx, attenColumn))
            {
                if (reverse) return minDac;
                return maxDac;
            }

            // if not, we may need to interpolate
            int i;
            // This finds the first row at or above the target. Since the target lies above row 0,
            // i ends at 1 or more.
            for (i = idx + 1; i <= maxIdx; i++)
            {
                if (getData(i, attenColumn) >= attenmdB)
                    break;
            }

            // Linear interpolation of DAC value
            // center is at previous index
            double factor = getData(i, DAC_SENS_CODE_COL) - getData(i - 1, DAC_SENS_CODE_COL);
            // With codes 1000 and 2000 at 10000 and 20000 mdB, a target of 12500 mdB gives factor
            // 0.1, delta 2500 and DAC 1250.
            factor /= getData(i, attenColumn) - getData(i - 1, attenColumn);

            double delta = attenmdB - getData(i - 1, attenColumn);

            // Math.Round rounds midpoints to even, so 1250.5 becomes 1250.
            retVal = (int)Math.Round(getData(i - 1, DAC_SENS_CODE_COL) + delta * factor);

            // clamp
            if (retVal <= minDac)
                return minDac;

            if (retVal >= maxDac)
                return maxDac;

            return retVal;
        }

        /// <summary>
        /// wrapper Internal Query Head Dac Atten
        /// </summary>
        /// <param name="file">given calfile to network emu,data extractore, receiver compensatro simulation </param>
        /// <param name="dacSetting">desired dac value</param>
        /// <param name="minDacSetting">if given a dac value is less than the specified min value - just use min dac</param>
        /// <param name="minAtten">minimum atten value</param>
        /// <param name="maxAtten">max atten value</param>
        /// <param name="attenColumn">first index of array</param>
        /// <returns>atten value for for given dac setting data</returns>
        public static double QueryHeadDacAtten(Keysight.ObtPhysics.NG.Core.CalFiles.CalFile file, int dacSetting, int minDacSetting, double minAtten, double maxAtten, int attenColumn = DAC_SENS_ATTEN_COL)
        {
            // The result is limited to the caller's dB range, after the inner clamp to the file's
            // range.
            double retVal = QueryHeadDacAtten(file, dacSetting, minDacSetting, attenColumn);
            if (retVal <= minAtten)
                return minAtten;
            if (retVal >= maxAtten)
                return maxAtten;
           
            return retVal;
        }

        /// <summary>
        /// Private Interpolates a requested DAC value to it's attenuation equivalent in dB.
        /// </summary>
        /// <param name="file">Cal file to use in lookup.</param>
        /// <param name="dacSetting">Dac Offset to lookup</param>
        /// <param name="attenColumn">Atten column to use to convert DAC offset to attenuation</param>
        /// <returns>Resulting attenuation value in dB.</returns>
        static double QueryHeadDacAtten(Keysight.ObtPhysics.NG.Core.CalFiles.CalFile file, int dacSetting, int minDacSetting, int attenColumn)
        {
            int idx = 0;
            int maxIdx = file.RowSize - 1;

            // The mdB end values are converted to dB.
            double minOut = file[idx, attenColumn] / 1000.0;
            double maxOut = file[maxIdx, attenColumn] / 1000.0;

            // If the setting is below the specified minDacSetting, consider it to be at the minimum DAC.
            if (dacSetting < minDacSetting)
                dacSetting = minDacSetting;

            // if out of range, limit.
            if (dacSetting <= file[idx, DAC_SENS_CODE_COL]) return minOut;
            // The DAC column is read without mirroring, so this search assumes codes rise with row
            // number.
            if (dacSetting >= file[maxIdx, DAC_SENS_CODE_COL]) return maxOut;

            // if not, we may need to interpolate
            int i;
            for (i = idx + 1; i <= maxIdx; i++)
            {
                if (file[i, DAC_SENS_CODE_COL] >= dacSetting)
                    break;
            }

            // Linear interpolation of DAC value
            // center is at previous index
            double factor = file[i, attenColumn] - file[i - 1, attenColumn];
            // With codes 1000 and 2000 at 10000 and 20000 mdB, DAC 1250 gives 12500 mdB, which is
            // 12.5 dB.
            factor /= file[i, DAC_SENS_CODE_COL] - file[i - 1, DAC_SENS_CODE_COL];

            double delta = dacSetting - file[i - 1, DAC_SENS_CODE_COL];

            // The value is rounded to whole mdB before conversion; e.g. 12345.6 mdB gives 12.346
            // dB.
            double retVal = (int)Math.Round(file[i - 1, attenColumn] + delta * factor) / 1000.0;

            // Bounds are taken from either end so the clamp holds whether attenuation rises or
            // falls with DAC code.
            double tempMin = minOut < maxOut ? minOut : maxOut;
            double tempMax = minOut < maxOut ? maxOut : minOut;

            // clamp for whichever side the dac setting resides
            if (retVal <= tempMin) return tempMin;
            if (retVal >= tempMax) return tempMax;

            return retVal;
        }

        /// <summary>
        /// Writes data to CSV
        /// </summary>
        /// <param name="flatnessTable">data table containing data to write</param>
        /// <param name="outerIdx">which colmn to write</param>
        /// <param name="filename">destination</param>
        public static void ExportFlatnessDataToCSV(DspLib.Complex[, ,] flatnessTable, int outerIdx, string filename)
        {
            try
            {
                // An existing file is overwritten. Any failure is only traced, not rethrown.
                using (StreamWriter streamWriter = new StreamWriter(filename))
                {
                    // idx1 == time ; idx2 == freq ;
                    int N1 = flatnessTable.GetLength(1);
                    // Each idx1 becomes one CSV line, and each idx2 one column in that line.
                    int N2 = flatnessTable.GetLength(2);

                    StringBuilder sb = new StringBuilder();

                    for (int idx1 = 0; idx1 < N1; idx1++)
                    {
                        sb.Clear();

                        for (int idx2 = 0; idx2 < N2; idx2++)
                        {
                            double re = flatnessTable[outerIdx, idx1, idx2].re;
                            double im = flatnessTable[outerIdx, idx1, idx2].im;

                            // Invariant culture keeps "." as the decimal mark; a value is written
                            // as e.g. 1.5-0.25i or 1.5+0i.
                            sb.Append(string.Format(CultureInfo.InvariantCulture, "{0}", re));
                            if (im < 0)
                            {
                                sb.Append(string.Format(CultureInfo.InvariantCulture, "{0}i", im));
                            }
                            else
                            {
                                sb.Append(string.Format(CultureInfo.InvariantCulture, "+{0}i", im));
                            }

                            if (idx2 < N2 - 1)
                                sb.Append(",");
                        }

                        streamWriter.WriteLine(sb.ToString());
                    }

                    streamWriter.Flush();
                }
            }
            catch (Exception e)
            {
                PhysicsTrace.Trace(TraceEventType.Information, "Unable to write CSV file: " + e.Message);
            }
        }

        /// <summary>
        /// DAC setting for an attenuation, limited to maxdB, from the file's attenuation column 1.
        /// </summary>
        /// <param name="file">Cal table to use.</param>
        /// <param name="attenSettingdB">Value to set for attenuation</param>
        /// <param name="maxdB">maximum atten value</param>
        /// <returns>An interpolated DAC value.</returns>
        public static int QueryHeadDacSetting(Keysight.ObtPhysics.NG.Core.CalFiles.CalFile file, double attenSettingdB, double maxdB)
        {
            return QueryHeadDacSetting(file, attenSettingdB, maxdB, DAC_SENS_ATTEN_COL);
        }

        /// <summary>
        /// Attenuation in dB of a DAC setting, from the file's attenuation column 1.
        /// </summary>
        /// <param name="file">Cal file to use in lookup.</param>
        /// <param name="dacSetting">Dac Offset to lookup</param>
        /// <returns>Resulting attenuation value in dB.</returns>
        public static double QueryHeadDacAtten(Keysight.ObtPhysics.NG.Core.CalFiles.CalFile file, int dacSetting)
        {
            // A minimum DAC setting of 0 makes negative settings read as DAC 0.
            return QueryHeadDacAtten(file, dacSetting, 0, DAC_SENS_ATTEN_COL);
        }
    }
}
