using System;
using VirtualLabAPI.Core.Functions;
using VirtualLabAPI.Core.Numerics;
using Xunit;

namespace VirtualLab.Tests
{
    /// <summary>Job S1: the Ince-Gaussian function of 002 and the Ince polynomials behind it.</summary>
    public class InceGaussianTests
    {
        const double Waist = 1e-3, Wavelength = 632.8e-9;

        static InceGaussianFunction Create(bool even, int p, int m, double ellipticity = 2, double waistDistance = 0)
        {
            return new InceGaussianFunction(Waist, waistDistance, Wavelength, ellipticity, even, p, m);
        }

        [Fact]
        public void EvenModeP0M0IsTheGaussianAndOtherModesHaveNodes()
        {
            var gauss = Create(true, 0, 0);
            gauss.SetCachingVariables();
            double center = gauss.GetValueWithoutWavefront(0, 0).Norm();
            foreach (var (x, y) in new[] { (0.5e-3, 0.0), (0.3e-3, -0.7e-3), (-1.2e-3, 0.4e-3) })
                Assert.Equal(Math.Exp(-2 * (x * x + y * y) / (Waist * Waist)), gauss.GetValueWithoutWavefront(x, y).Norm() / center, 9);

            // The odd mode vanishes on the x axis (η = 0 or π, and ξ = 0 between the foci), but not off it.
            var odd = Create(false, 3, 3);
            odd.SetCachingVariables();
            double offAxis = odd.GetValueWithoutWavefront(0.4e-3, 0.4e-3).Norm();
            Assert.True(offAxis > 0);
            Assert.True(odd.GetValueWithoutWavefront(0.4e-3, 0).Norm() < 1e-20 * offAxis);
            Assert.True(odd.GetValueWithoutWavefront(-1.7e-3, 0).Norm() < 1e-20 * offAxis);

            // Away from the waist the phase is curved, and its derivative is the gradient of the phase.
            var shifted = Create(true, 2, 2, 2, 1.5);
            shifted.SetCachingVariables();
            // On the axis only the Gouy phase is left: (p + 1)·atan(z/zR), as for the Hermite- and Laguerre-Gaussian modes of order p.
            Assert.Equal(-3 * Math.Atan(1.5 / (Math.PI * Waist * Waist / Wavelength)), shifted.GetWavefrontPhase(0, 0), 9);
            double h = 1e-7, x0 = 3e-4, y0 = -2e-4;
            VectorD derivative = shifted.GetWavefrontPhaseDerivative(new VectorD(x0, y0));
            Assert.Equal((shifted.GetWavefrontPhase(x0 + h, y0) - shifted.GetWavefrontPhase(x0 - h, y0)) / (2 * h), derivative.X, 3);
            Assert.Equal((shifted.GetWavefrontPhase(x0, y0 + h) - shifted.GetWavefrontPhase(x0, y0 - h)) / (2 * h), derivative.Y, 3);

            var copy = (InceGaussianFunction)shifted.Clone();
            Assert.True(copy.Equals(shifted, EqualityIntent.Exact));
            Assert.False(copy.Equals(Create(true, 2, 0, 2, 1.5), EqualityIntent.Exact));
            copy.SetCachingVariables();
            Assert.Equal(shifted.GetValueWithoutWavefront(x0, y0), copy.GetValueWithoutWavefront(x0, y0));
        }

        /// <summary>The lowest odd mode, p = m = 1, is accepted (the even p = m = 0 is the Gaussian above).</summary>
        [Fact]
        public void LowestOddModeIsAccepted()
        {
            var function = Create(false, 1, 1);
            function.SetCachingVariables();
            Complex value = function.GetValueWithoutWavefront(0.3e-3, 0.2e-3);
            Assert.False(double.IsNaN(value.Re) || double.IsNaN(value.Im));
        }

        [Theory]
        [InlineData(true, 2, 1, "both odd or both even")]
        [InlineData(true, -2, 0, "Wrong range for 'p'")]
        [InlineData(true, 2, 4, "Wrong range for 'm'")]
        [InlineData(true, 2, -2, "Wrong range for 'm'")]
        [InlineData(false, 0, 0, "Wrong range for 'p'")]
        [InlineData(false, 2, 0, "Wrong range for 'm'")]
        [InlineData(false, 1, 3, "Wrong range for 'm'")]
        public void InvalidOrderAndDegreeThrowOnCaching(bool even, int p, int m, string message)
        {
            var function = Create(even, p, m);
            var error = Assert.Throws<ArgumentException>(() => function.SetCachingVariables());
            Assert.Contains(message, error.Message);
        }
    }
}
