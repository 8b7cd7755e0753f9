// Stand-in for the host program's material catalog (VirtualLabAPI.Core.Materials): materials with a
// constant index or a dispersion formula (Sellmeier, Cauchy, air after Ciddor) and the wavelength
// range their data holds for.
using System;
using System.Collections.Generic;

namespace VirtualLabAPI.Core.Materials
{
    [Serializable]
    public class StandardMaterial
    {
        enum Formula { Constant, Sellmeier, Cauchy, Air }

        /// <summary>Smallest wavelength a material may be asked for (the input limit of the calculators).</summary>
        public const double DefaultMinimumWavelength = 100e-9;

        /// <summary>Largest wavelength a material may be asked for.</summary>
        public const double DefaultMaximumWavelength = 100e-6;

        readonly Formula _formula;
        readonly double[] _coefficients;

        /// <summary>A material with the same refractive index at every wavelength.</summary>
        public StandardMaterial(string name, double refractiveIndex)
            : this(name, Formula.Constant, new[] { refractiveIndex }, DefaultMinimumWavelength, DefaultMaximumWavelength) { }

        StandardMaterial(string name, Formula formula, double[] coefficients, double minimumWavelength, double maximumWavelength)
        {
            Name = name;
            _formula = formula;
            _coefficients = coefficients;
            MinimumWavelength = minimumWavelength;
            MaximumWavelength = maximumWavelength;
        }

        public string Name { get; }

        /// <summary>Lower end of the wavelength range of the material data [m].</summary>
        public double MinimumWavelength { get; }

        /// <summary>Upper end of the wavelength range of the material data [m].</summary>
        public double MaximumWavelength { get; }

        /// <summary>Real refractive index at the vacuum wavelength [m].</summary>
        public double GetRefractiveIndex(double wavelength)
        {
            double l2 = wavelength * 1e6 * wavelength * 1e6; // squared wavelength in µm²
            double[] c = _coefficients;
            switch (_formula)
            {
                case Formula.Sellmeier:
                    double n2 = 1;
                    for (int i = 0; i < c.Length; i += 2)
                        n2 += c[i] * l2 / (l2 - c[i + 1]);
                    return Math.Sqrt(n2);
                case Formula.Cauchy:
                    return c[0] + c[1] / l2;
                case Formula.Air:
                    return 1 + 0.05792105 / (238.0185 - 1 / l2) + 0.00167917 / (57.362 - 1 / l2);
                default:
                    return c[0];
            }
        }


        /// <summary>Cauchy formula n = A + B/λ² fitted to the catalogue values nd and νd (d, F and C lines).</summary>
        static StandardMaterial fromAbbeNumber(string name, double nd, double vd, double minimumWavelength, double maximumWavelength)
        {
            double b = (nd - 1) / vd / (1 / (0.4861327 * 0.4861327) - 1 / (0.6562725 * 0.6562725));
            return new StandardMaterial(name, Formula.Cauchy, new[] { nd - b / (0.5875618 * 0.5875618), b }, minimumWavelength, maximumWavelength);
        }

        /// <summary>The catalog of materials the host offers.</summary>
        public static readonly IReadOnlyList<StandardMaterial> Catalog = new List<StandardMaterial>
        {
            // Ciddor (1996), standard air: 15 °C, 101 325 Pa, 450 ppm CO2.
            new StandardMaterial("Standard Air", Formula.Air, new double[0], 230e-9, 1690e-9),
            // Sellmeier pairs (B, C [µm²]).
            new StandardMaterial("N-BK7", Formula.Sellmeier, new[] { 1.03961212, 0.00600069867, 0.231792344, 0.0200179144, 1.01046945, 103.560653 }, 300e-9, 2500e-9),
            // Malitson (1965).
            new StandardMaterial("Fused Silica", Formula.Sellmeier, new[] { 0.6961663, 0.0684043 * 0.0684043, 0.4079426, 0.1162414 * 0.1162414, 0.8974794, 9.896161 * 9.896161 }, 210e-9, 3710e-9),
            fromAbbeNumber("S-LAH79", 2.00330, 28.27, 400e-9, 1000e-9),
        };

        /// <summary>The catalog material of the given name.</summary>
        public static StandardMaterial FromCatalog(string name)
        {
            foreach (StandardMaterial m in Catalog)
                if (m.Name == name)
                    return m;
            throw new ArgumentException("No material \"" + name + "\" in the catalog.");
        }
    }
}
