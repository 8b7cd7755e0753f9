using System;
using VirtualLabAPI.Core.Numerics;
using Xunit;

namespace VirtualLab.Tests
{
    /// <summary>The numeric value types and the unit formatting the project's code relies on.</summary>
    public class NumericsTests
    {
        [Theory]
        [InlineData(5.32e-7, PhysicalProperty.Length, 4, "532 nm")]
        [InlineData(0.0123456789, PhysicalProperty.Distance, 4, "12.35 mm")]
        [InlineData(999.9996e-9, PhysicalProperty.Length, 4, "1 µm")]
        [InlineData(-2500.0, PhysicalProperty.Length, 3, "-2.5 km")]
        [InlineData(0.25, PhysicalProperty.Efficiency, 3, "25%")]
        [InlineData(0.7853981633974483, PhysicalProperty.Angle, 4, "45°")]
        [InlineData(1234.5678, PhysicalProperty.None, 6, "1234.57")]
        public void FormatPhysicalUnitRoundsToDigitsWithSIPrefix(double value, PhysicalProperty property, int digits, string expected)
        {
            Assert.Equal(expected, PhysicalUnits.FormatPhysicalUnit(value, property, digits));
        }

        [Fact]
        public void FormatComplexPhysicalUnitWritesCartesianAndPolar()
        {
            var c = new Complex(3e-3, -4e-3);
            Assert.Equal("(3 - 4i) mV/m", PhysicalUnits.FormatComplexPhysicalUnit(c, PhysicalProperty.ElectricFieldStrength, 4, ComplexToStringConversionFormat.Cartesian, true));
            Assert.Equal("5 mV/m ∠ -53.13°", PhysicalUnits.FormatComplexPhysicalUnit(c, PhysicalProperty.ElectricFieldStrength, 4, ComplexToStringConversionFormat.DecimalMagnitudeAndAngle, true));
            Assert.Equal("1.5 + 2i", PhysicalUnits.FormatComplexPhysicalUnit(new Complex(1.5, 2), PhysicalProperty.None, 4));
        }

        [Fact]
        public void ComplexAndVectorArithmetic()
        {
            var a = new Complex(1, 2);
            var b = Complex.Polar(2, Math.PI / 2);
            Assert.Equal(5, a.Norm(), 12);
            Assert.Equal(Math.Sqrt(5), a.Abs(), 12);
            Complex product = a * b;
            Assert.Equal(-4, product.Re, 12);
            Assert.Equal(2, product.Im, 12);
            Assert.Equal(a, a * b / b);
            Assert.Equal(new Complex(1, -2), a.Conjugate);
            Assert.Equal(25, new VectorD(3, 4).Norm());
            Assert.Equal(6, new Vector3C(new Complex(1, 2), 0, new Complex(0, 1)).Norm(), 12);
            Vector3D n = new Vector3D(0, 3, 4);
            n.Normalize();
            Assert.Equal(0.8, n.Z, 12);
            Assert.Equal(new Vector3D(0, 0, 1), Vector3D.CrossProduct(Vector3D.UnitVectorX, new Vector3D(0, 1, 0)));
        }

        [Fact]
        public void QuaternionRotatesAboutZ()
        {
            var rotation = new Quaternion(Vector3D.UnitVectorZ, Math.PI / 2);
            Vector3D turned = rotation * new Vector3D(1, 0, 2);
            Assert.Equal(0, turned.X, 12);
            Assert.Equal(1, turned.Y, 12);
            Assert.Equal(2, turned.Z, 12);
            Vector3D back = rotation.Conjugate * turned;
            Assert.Equal(1, back.X, 12);
            Assert.Equal(0, back.Y, 12);
        }

        [Fact]
        public void Matrix2x2CMultipliesJonesVectors()
        {
            var m = new Matrix2x2C(1, new Complex(0, 1), 2, 0);
            VectorC v = m * new VectorC(1, 1);
            Assert.Equal(new Complex(1, 1), v.X);
            Assert.Equal(new Complex(2, 0), v.Y);
            Matrix2x2C square = m * m;
            Assert.Equal(new Complex(1, 2), square.MEntry11);
            Assert.Equal(new Complex(0, 1), square.MEntry12);
        }
    }
}
