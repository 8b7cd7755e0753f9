// Stands in for the host API's complex number type VirtualLabAPI.Core.Numerics.Complex.
using System;
using System.Globalization;

namespace VirtualLabAPI.Core.Numerics
{
    [Serializable]
    public struct Complex
    {
        public double Re;
        public double Im;

        public Complex(double re, double im) { Re = re; Im = im; }
        public Complex(double re) { Re = re; Im = 0; }

        public static readonly Complex Zero = new Complex(0, 0);
        public static readonly Complex One = new Complex(1, 0);
        public static readonly Complex c_1 = One;

        /// <summary>Squared magnitude.</summary>
        public double Norm() => Re * Re + Im * Im;
        public double Abs() => Math.Sqrt(Re * Re + Im * Im);
        public double Arg() => Math.Atan2(Im, Re);
        public Complex Conjugate => new Complex(Re, -Im);

        public static Complex Polar(double amplitude, double phase) => new Complex(amplitude * Math.Cos(phase), amplitude * Math.Sin(phase));
        public static Complex Exp(Complex c) { double e = Math.Exp(c.Re); return new Complex(e * Math.Cos(c.Im), e * Math.Sin(c.Im)); }
        public static Complex Sqrt(Complex c) { var s = System.Numerics.Complex.Sqrt(new System.Numerics.Complex(c.Re, c.Im)); return new Complex(s.Real, s.Imaginary); }
        public static Complex Cos(Complex c) => new Complex(Math.Cos(c.Re) * Math.Cosh(c.Im), -Math.Sin(c.Re) * Math.Sinh(c.Im));
        public static Complex Sin(Complex c) => new Complex(Math.Sin(c.Re) * Math.Cosh(c.Im), Math.Cos(c.Re) * Math.Sinh(c.Im));

        public static implicit operator Complex(double d) => new Complex(d, 0);
        public static Complex operator +(Complex a, Complex b) => new Complex(a.Re + b.Re, a.Im + b.Im);
        public static Complex operator -(Complex a, Complex b) => new Complex(a.Re - b.Re, a.Im - b.Im);
        public static Complex operator -(Complex a) => new Complex(-a.Re, -a.Im);
        public static Complex operator *(Complex a, Complex b) => new Complex(a.Re * b.Re - a.Im * b.Im, a.Re * b.Im + a.Im * b.Re);
        public static Complex operator *(Complex a, double b) => new Complex(a.Re * b, a.Im * b);
        public static Complex operator *(double b, Complex a) => new Complex(a.Re * b, a.Im * b);
        public static Complex operator /(Complex a, double b) => new Complex(a.Re / b, a.Im / b);
        public static Complex operator /(Complex a, Complex b)
        {
            double d = b.Re * b.Re + b.Im * b.Im;
            return new Complex((a.Re * b.Re + a.Im * b.Im) / d, (a.Im * b.Re - a.Re * b.Im) / d);
        }
        public static bool operator ==(Complex a, Complex b) => a.Re == b.Re && a.Im == b.Im;
        public static bool operator !=(Complex a, Complex b) => !(a == b);

        public override bool Equals(object obj) => obj is Complex c && this == c;
        public override int GetHashCode() => Re.GetHashCode() ^ (Im.GetHashCode() * 397);
        public override string ToString() => ToString(CultureInfo.InvariantCulture);
        public string ToString(IFormatProvider provider) =>
            Re.ToString("G", provider) + (Im < 0 || (Im == 0 && 1 / Im < 0) ? " - " : " + ") + Math.Abs(Im).ToString("G", provider) + "i";
    }
}
