/*
 * A complex value type whose operators each build a new Complex from the operands' parts. A double
 * mixes in only where an overload takes one: subtracting it from a Complex, multiplying either
 * way, or dividing a Complex by it.
 */
namespace Keysight.ObtPhysics.NG.Core.DspLib
{
    /// <summary>
    /// Complex number with public real and imaginary parts.
    /// </summary>
    public struct Complex
    {
        public double re;
        public double im;

        public Complex(double re, double im)
        {
            this.re = re;
            this.im = im;
        }

        public static Complex operator +(Complex a, Complex b)
        {
            return new Complex(a.re + b.re, a.im + b.im);
        }

        public static Complex operator -(Complex a, Complex b)
        {
            return new Complex(a.re - b.re, a.im - b.im);
        }

        public static Complex operator -(Complex a, double b)
        {
            return new Complex(a.re - b, a.im);
        }

        public static Complex operator *(Complex a, Complex b)
        {
            return new Complex(a.re * b.re - a.im * b.im, a.re * b.im + a.im * b.re);
        }

        public static Complex operator *(Complex a, double b)
        {
            return new Complex(a.re * b, a.im * b);
        }

        public static Complex operator *(double a, Complex b)
        {
            return b * a;
        }

        /// <summary>
        /// Multiplies by the conjugate of b and divides by its squared magnitude: (1+2i)/(3+4i) has
        /// denominator 25 and gives 0.44+0.08i. A zero b gives NaN or infinite parts, as double
        /// division does.
        /// </summary>
        public static Complex operator /(Complex a, Complex b)
        {
            double denominator = b.re * b.re + b.im * b.im;
            return new Complex((a.re * b.re + a.im * b.im) / denominator, (a.im * b.re - a.re * b.im) / denominator);
        }

        public static Complex operator /(Complex a, double b)
        {
            return new Complex(a.re / b, a.im / b);
        }

        public static explicit operator Complex(double value)
        {
            return new Complex(value, 0.0);
        }
    }
}
