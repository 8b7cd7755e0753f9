using System;
using VirtualLabAPI.Core.Functions;
using VirtualLabAPI.Core.Numerics;

namespace InceGaussianExample
{
    /// <summary>
    /// Builds Ince-Gaussian modes the way the host program does (constructor, then SetCachingVariables),
    /// and prints |value|² at the waist on a small grid, normalized to the maximum of the grid.
    /// </summary>
    static class Program
    {
        /// <summary>
        /// The 11 × 11 grid spans ±2 mm, twice the 1 mm waist, so the tails of each mode are
        /// visible.
        /// </summary>
        const double WaistRadius = 1e-3;
        const double Wavelength = 532e-9;
        const double Ellipticity = 2;
        const int GridPoints = 11;
        const double HalfWidth = 2e-3;

        static int Main()
        {
            Print(new InceGaussianFunction(WaistRadius, 0, Wavelength, Ellipticity, true, 0, 0));
            Print(new InceGaussianFunction(WaistRadius, 0, Wavelength, Ellipticity, true, 4, 2));
            Print(new InceGaussianFunction(WaistRadius, 0, Wavelength, Ellipticity, false, 3, 3));

            Console.WriteLine("p = 2, m = 1 (even):");
            try
            {
                // An ArgumentException is expected here, from SetCachingVariables rather than the
                // constructor. If none comes, exit code 1 reports that; other exception types are
                // not caught.
                new InceGaussianFunction(WaistRadius, 0, Wavelength, Ellipticity, true, 2, 1).SetCachingVariables();
                Console.WriteLine("  no exception");
                return 1;
            }
            catch (ArgumentException e)
            {
                Console.WriteLine("  ArgumentException: " + e.Message);
            }
            return 0;
        }

        static void Print(InceGaussianFunction function)
        {
            // Called before any evaluation, in the same order the host program uses.
            function.SetCachingVariables();
            var values = new double[GridPoints, GridPoints];
            double max = 0;
            for (int iy = 0; iy < GridPoints; iy++)
                for (int ix = 0; ix < GridPoints; ix++)
                {
                    // The step is 2·HalfWidth/(GridPoints − 1) = 0.4 mm, so ix = 0, 5 and 10 give
                    // x = −2, 0 and +2 mm. y runs the other way, so row 0 is the top (+y) row.
                    double x = -HalfWidth + 2 * HalfWidth * ix / (GridPoints - 1);
                    double y = HalfWidth - 2 * HalfWidth * iy / (GridPoints - 1);
                    values[ix, iy] = function.GetValueWithoutWavefront(x, y).Norm();
                    max = Math.Max(max, values[ix, iy]);
                }

            Console.WriteLine((function.EvenPolynomial ? "Even" : "Odd") + " Ince-Gaussian mode p = " + function.P + ", m = " + function.M
                + ", ellipticity " + Ellipticity + ", waist " + PhysicalUnits.FormatPhysicalUnit(WaistRadius, PhysicalProperty.Length, 3)
                + ": |value|² / max on x, y = ±" + PhysicalUnits.FormatPhysicalUnit(HalfWidth, PhysicalProperty.Length, 3) + " (rows: y from + to −)");
            for (int iy = 0; iy < GridPoints; iy++)
            {
                for (int ix = 0; ix < GridPoints; ix++)
                    Console.Write((values[ix, iy] / max).ToString("0.00", System.Globalization.CultureInfo.InvariantCulture).PadLeft(6));
                Console.WriteLine();
            }
            Console.WriteLine();
        }
    }
}
