using System;
using Keysight.ObtPhysics.NG.Core.DspLib;

namespace Keysight.ObtPhysics.NG.Core.DspToolbox
{
    /// <summary>
    /// Signal processing helpers.
    /// </summary>
    public static class DspToolbox
    {
        /// <summary>
        /// Analytic signal of the data, zero-padded or cut to n points: the real part is the data,
        /// the imaginary part its Hilbert transform (computed through the discrete Fourier transform).
        /// </summary>
        public static Complex[] Hilbert(double[] data, int n)
        {
            // A direct DFT costing n² steps per transform; n = 0 gives an empty result.
            Complex[] spectrum = new Complex[n];
            for (int k = 0; k < n; k++)
            {
                // Samples past n are dropped, and missing ones count as zero.
                for (int t = 0; t < Math.Min(n, data.Length); t++)
                {
                    double angle = -2.0 * Math.PI * k * t / n;
                    spectrum[k] += new Complex(Math.Cos(angle), Math.Sin(angle)) * data[t];
                }
            }

            // Keep DC (and Nyquist for even n), double the positive frequencies, clear the negative ones
            for (int k = 1; k < n; k++)
            {
                // Example, n = 8: bins 1–3 are doubled, bin 4 (Nyquist) is kept and bins 5–7 are
                // cleared.
                if (2 * k < n)
                {
                    spectrum[k] *= 2.0;
                }
                else if (2 * k > n)
                {
                    spectrum[k] = new Complex(0.0, 0.0);
                }
            }

            Complex[] analytic = new Complex[n];
            for (int t = 0; t < n; t++)
            {
                for (int k = 0; k < n; k++)
                {
                    double angle = 2.0 * Math.PI * k * t / n;
                    analytic[t] += spectrum[k] * new Complex(Math.Cos(angle), Math.Sin(angle));
                }
                // Dividing by n completes the inverse DFT, so the real part returns the input
                // data.
                analytic[t] /= n;
            }
            return analytic;
        }
    }
}
