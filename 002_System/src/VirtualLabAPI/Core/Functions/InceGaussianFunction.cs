using System;
using CenterSpace.NMath.Core;
using VirtualLabAPI.Core.Common;
using VirtualLabAPI.Core.Numerics;
using static System.Math;

namespace VirtualLabAPI.Core.Functions
{
    /// <summary>
    /// A Gauss mode function with a Ince mode polynomial.
    /// </summary>
    public class InceGaussianFunction : BaseGaussianFunction
    {
        /// <summary>
        /// The key of the ellipticity parameter.
        /// </summary>
        public const string EllipticityKey = "Ellipticity";

        #region Fields

        #region Function Parameters

        private int _p;
        private int _m;
        private bool _evenPolynomial;

        #endregion

        #region Caching Variables 

        private double _phaseOffset;
        private double _preFactorRealPart;
        private double _preFactorImaginaryRadialPart;

        private double _f;
        private DoubleComplexVector _coefficients;

        #endregion

        #endregion

        #region Constructor and Copy Constructor

        /// <summary>
        /// Creates new instance of <see cref="InceGaussianFunction"/> with defined waist, wavelength, ellipticity and Ince polynomial.
        /// </summary>
        /// <param name="waistRadius">The radius of the waist in meters.</param>
        /// <param name="waistDistance">The waist distance in meters.</param>
        /// <param name="mediumWavelength">The medium wavelength in u where 'λ/u' yields the wavelength (vacuum wavelength by analogy).</param>
        /// <param name="ellipticity">The ellipticity in waist system.</param>
        /// <param name="evenPolynomial">Defines weather even or odd Ince polynomial is used.</param>
        /// <param name="p">The order of the Ince polynomial.</param>
        /// <param name="m">The degree of the Ince polynomial.</param>
        public InceGaussianFunction(double waistRadius,  double waistDistance,   double mediumWavelength, double ellipticity, bool evenPolynomial, int p, int m)
        {
            // P, M and EvenPolynomial are only stored here; the order and degree rules are checked
            // later, when SetCachingVariables calls calculateCoefficients, so an invalid
            // combination does not fail at construction.
            P = p;
            M = m;
            EvenPolynomial = evenPolynomial;

            AddParameter("Medium Wavelength", mediumWavelength, PhysicalProperty.Length, -1E+300, 1E+300, true);
            AddParameter("Waist Distance", waistDistance, PhysicalProperty.Length, -1E+300, 1E+300, false);
            // The lower bound of 1E-9 keeps the waist radius positive, since it divides the waist
            // distance when the Rayleigh range is formed.
            AddParameter("Waist Radius", waistRadius, PhysicalProperty.Length, 1E-9, 1E+300, false);
            AddParameter(EllipticityKey, ellipticity, PhysicalProperty.None, -1E+300, 1E+300, false);
        }

        /// <summary>
        /// The copy constructor.
        /// </summary>
        /// <param name="functionToCopy">The base function from which to copy.</param>
        public InceGaussianFunction(InceGaussianFunction functionToCopy)
        {
            P = functionToCopy.P;
            M = functionToCopy.M;
            EvenPolynomial = functionToCopy.EvenPolynomial;

            // The caching variables are not copied here, so SetCachingVariables must run again
            // before the copy is evaluated.
            cloneParameters(functionToCopy);
        }

        #endregion

        #region Properties

        /// <summary>
        /// The number of parameters of the function.
        /// </summary>
        public override int NumberOfParameters => 4;

        /// <summary>
        /// The order of the Ince polynomial.
        /// </summary>
        public int P { get => _p; set => _p = value; }

        /// <summary>
        /// The degree of the Ince polynomial.
        /// </summary>
        public int M { get => _m; set => _m = value; }

        /// <summary>
        /// Defines weather even or odd Ince polynomial is used.
        /// </summary>
        public bool EvenPolynomial { get => _evenPolynomial; set => _evenPolynomial = value; }

        #endregion

        #region Methods

        /// <summary>
        /// Sets the caching variables used to speed up calculations on current wavelength.
        /// </summary>
        public override void SetCachingVariables()
        {
            base.SetCachingVariables();

            double mediumWavelength = ((PhysicalValue)_parameters["Medium Wavelength"]).Value;
            double waistRadius = ((PhysicalValue)_parameters["Waist Radius"]).Value;
            double waistDistance = ((PhysicalValue)_parameters["Waist Distance"]).Value;
            double ellipticity = ((PhysicalValue)_parameters[EllipticityKey]).Value;

            // This throws ArgumentException for an invalid order and degree, before any caching
            // variable is overwritten.
            _coefficients = calculateCoefficients(ellipticity);

            // The Gouy phase of this mode scales with p + 1; for example, p = 2 gives n = 3.
            int n = (P + 1);
            double rayleighRange = PI * MathFunctions.Pow(waistRadius, 2) / mediumWavelength;
            // This is the radius of wavefront curvature. At a waist distance of zero it divides by
            // zero and yields infinity, which makes the radial phase term zero.
            double radiusOfCurvature = waistDistance + MathFunctions.Pow(rayleighRange, 2) / waistDistance;
            // This is the beam radius at the evaluation plane. For example, with a waist distance
            // equal to the Rayleigh range it is the waist radius times √2.
            double beamRadius = waistRadius * Sqrt(1 + MathFunctions.Pow(waistDistance / rayleighRange, 2));

            // Atan2 keeps the sign of the waist distance and stays finite at zero distance, where
            // the offset is 0.
            _phaseOffset = Atan2(waistDistance, rayleighRange);
            _phaseOffset *= -n;

            _preFactorRealPart = -1 / MathFunctions.Pow(beamRadius, 2);
            _preFactorImaginaryRadialPart = PI / mediumWavelength / radiusOfCurvature;

            // This is the semi-focal distance of the elliptic coordinates. A negative ellipticity
            // makes Sqrt return NaN.
            _f = Sqrt(ellipticity / 2) * beamRadius;
        }

        /// <summary>
        /// Gets the value without any wavefront curvature at a given position in 2D space.
        /// </summary>
        /// <param name="xPosition">The X-position.</param>
        /// <param name="yPosition">The Y-position.</param>
        /// <returns>The value at the given position.</returns>
        public override Complex GetValueWithoutWavefront(double xPosition, double yPosition)
        {
            double radialComponent = MathFunctions.Pow(xPosition, 2) + MathFunctions.Pow(yPosition, 2);

            // Ince mode part.
            VectorD ellipticalCoordinates = SpecialFunctions.ConvertToEllipticalCoordinatesForIncePolynomials(new VectorD(xPosition, yPosition), _f);
            // The radial elliptic coordinate enters IncePoly as an imaginary argument, and the
            // angular one as a real argument.
            Complex xi = new Complex(0, ellipticalCoordinates.X);
            Complex eta = new Complex(ellipticalCoordinates.Y, 0);
            Complex inceValues = SpecialFunctions.IncePoly(P, eta, _coefficients, EvenPolynomial)  * SpecialFunctions.IncePoly(P, xi, _coefficients, EvenPolynomial) ;

            // Real part
            double realPart = radialComponent * _preFactorRealPart;

            // The Gaussian envelope is exp(-r²/w²), where w is the beam radius at this plane.
            return inceValues * Exp(realPart);
        }

        /// <summary>
        /// Gets the wavefront phase at a given position in 2D space.
        /// </summary>
        /// <param name="xPosition">The X-position.</param>
        /// <param name="yPosition">The Y-position.</param>
        /// <returns>The wavefront phase at the given position.</returns>
        public override double GetWavefrontPhase(double xPosition, double yPosition)
        {
            double radialComponent = MathFunctions.Pow(xPosition, 2) + MathFunctions.Pow(yPosition, 2);
            double imaginaryRadialPart = radialComponent * _preFactorImaginaryRadialPart;

            // The phase is the curvature term πr²/(λR) plus the constant Gouy offset.
            return imaginaryRadialPart + _phaseOffset;
        }

        /// <summary>
        /// Gets the wavefront phase derivative at a given position in 2D space.
        /// </summary>
        /// <param name="position">The position in 2D space.</param>
        public override VectorD GetWavefrontPhaseDerivative(VectorD position)
        {
            // This is the analytic gradient of the quadratic term in GetWavefrontPhase; the
            // constant offset contributes nothing.
            return new VectorD(2 * _preFactorImaginaryRadialPart * position.X, 2 * _preFactorImaginaryRadialPart * position.Y);
        }

        private DoubleComplexVector calculateCoefficients(double ellipticity)
        {
            // The parity check comes before the range checks, so a mismatch is reported even when
            // p or m is also out of range.
            if (MathFunctions.IsOdd(P) != MathFunctions.IsOdd(M))
                throw new ArgumentException("The order p and the degree m of the Ince-Gaussian must either be both odd or both even.");

            if (EvenPolynomial)
            {
                if (P < 0)
                    throw new ArgumentException("Wrong range for 'p'. p = 0, 1, 2, 3, … for even Ince-Gaussian mode.");
                if (M < 0 || M > P)
                    throw new ArgumentException("Wrong range for 'm'. 0 ≤ m ≤ p  for even Ince-Gaussian mode.");
                return SpecialFunctions.EvenInceCoefficient(P, M, ellipticity);
            }
            else
            {
                // Odd modes start at p = 1 and m = 1, while even modes allow zero for both.
                if (P < 1)
                    throw new ArgumentException("Wrong range for 'p'. p = 1, 2, 3, … for odd Ince-Gaussian mode.");
                if (M < 1 || M > P)
                    throw new ArgumentException("Wrong range for 'm'. 1 ≤ m ≤ p for odd Ince-Gaussian mode.");
                return SpecialFunctions.OddInceCoefficient(P, M, ellipticity);
            }
        }

        /// <summary>
        /// Overridden to also check member variables last.
        /// </summary>
        /// <param name="otherObject">The other object.</param>
        /// <param name="equalityIntent">Determines details of equality.</param>
        /// <returns>True if equal.</returns>
        public override bool Equals(object otherObject, EqualityIntent equalityIntent)
        {
            var other = otherObject as InceGaussianFunction;
            // Only the polynomial selection is compared here; the base comparison covers the
            // parameters.
            return other != null && base.Equals(other, equalityIntent) &&
                   Equals(other._evenPolynomial, _evenPolynomial) &&
                   Equals(other._m, _m) &&
                   Equals(other._p, _p);
        }

        /// <summary>
        /// Clones this function.
        /// </summary>
        /// <returns>The copy of this function.</returns>
        public override object Clone()
        {
            return new InceGaussianFunction(this);
        }

        #endregion
    }
}
