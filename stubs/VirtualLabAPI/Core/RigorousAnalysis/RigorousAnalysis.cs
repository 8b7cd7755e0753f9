// Stand-in for the host program's rigorous grating analysis (VirtualLabAPI.Core.RigorousAnalysis). In place of the
// Fourier modal method: order directions from the grating equation and order amplitudes from a thin-element model
// of the transition point layers (Fourier coefficients of exp(i·k0·Σ n·d) in transmission and of the phase of the
// first boundary in reflection, scaled by the flat-interface Fresnel transmittance/reflectance). Efficiencies of
// evanescent orders are zero, so all efficiencies together are at most 1 for lossless media.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using VirtualLabAPI.Core.FieldRepresentations;
using VirtualLabAPI.Core.Materials;
using VirtualLabAPI.Core.Numerics;
using VirtualLabAPI.Core.OpticalSystems;
using VirtualLabAPI.Core.Propagation;
using VirtualLabAPI.Core.TransitionPointLayers;

namespace VirtualLabAPI.Core.RigorousAnalysis
{
    /// <summary>One diffraction order of a rigorous result.</summary>
    [Serializable]
    public class DiffractionOrderResult
    {
        public Vector OrderNumber { get; set; }
        /// <summary>Unit direction of the order (real part of the grating equation's result).</summary>
        public Vector3D Direction { get; set; }
        /// <summary>Wave vector (rad/m); kz is imaginary for evanescent orders.</summary>
        public Vector3C WaveVector { get; set; }
        public bool IsPropagating { get; set; }
        public double Efficiency { get; set; }
        /// <summary>Transverse field (Ex, Ey) of the order.</summary>
        public VectorC JonesVector { get; set; }
    }

    /// <summary>The orders on one side (transmission or reflection) of a grating.</summary>
    [Serializable]
    public abstract class RigorousSimulationResultBase
    {
        public double Wavelength { get; set; }
        public VectorD Period { get; set; }
        public Complex RefractiveIndex { get; set; }
        public OpticalMedium Medium { get; set; }
        public List<DiffractionOrderResult> Orders { get; set; } = new List<DiffractionOrderResult>();

        /// <summary>
        /// The near field Σ (Ex, Ey)_m·exp(i(kx_m·x + ky_m·y + kz_m·distance)) over numberOfPeriods periods (at least one),
        /// sampled with oversamplingFactor·4·(|m|max + 1) points per period; the evanescent filter drops evanescent orders.
        /// Without sampleLinearPhase the incident (order 0) tangential wave vector becomes the analytic linear phase.
        /// </summary>
        public static ComplexAmplitude ConvertRigorousSimulationResultToNearField(RigorousSimulationResultBase result, double oversamplingFactor,
            int numberOfPeriods, bool returnOnedimensionalField, bool sampleLinearPhase, bool applyEvanescentFieldFilter, double distance)
        {
            int periods = Math.Max(1, numberOfPeriods);
            bool twoD = !(result is RigorousSimulationResult1D) && !returnOnedimensionalField && !double.IsInfinity(result.Period.Y);
            int mx = result.Orders.Count == 0 ? 0 : result.Orders.Max(o => Math.Abs(o.OrderNumber.X));
            int my = result.Orders.Count == 0 ? 0 : result.Orders.Max(o => Math.Abs(o.OrderNumber.Y));
            int nxPerPeriod = Math.Max(4, (int)Math.Ceiling(Math.Max(1, oversamplingFactor) * 4 * (mx + 1)));
            int nyPerPeriod = twoD ? Math.Max(4, (int)Math.Ceiling(Math.Max(1, oversamplingFactor) * 4 * (my + 1))) : 1;
            Vector n = new Vector(nxPerPeriod * periods, twoD ? nyPerPeriod * periods : 1);
            VectorD d = new VectorD(result.Period.X / nxPerPeriod, twoD ? result.Period.Y / nyPerPeriod : result.Period.X / nxPerPeriod);
            DiffractionOrderResult zero = result.Orders.FirstOrDefault(o => o.OrderNumber == new Vector(0, 0));
            VectorD k0t = zero == null ? new VectorD(0, 0) : new VectorD(zero.WaveVector.X.Re, zero.WaveVector.Y.Re);
            if (sampleLinearPhase) k0t = new VectorD(0, 0);
            ComplexField ex = new ComplexField(n), ey = new ComplexField(n);
            foreach (DiffractionOrderResult o in result.Orders)
            {
                if (applyEvanescentFieldFilter && !o.IsPropagating) continue;
                Complex zFactor = Complex.Exp(new Complex(0, 1) * o.WaveVector.Z * Math.Abs(distance));
                for (int j = 0; j < n.Y; j++)
                    for (int i = 0; i < n.X; i++)
                    {
                        double x = (i - n.X / 2) * d.X, y = twoD ? (j - n.Y / 2) * d.Y : 0;
                        Complex p = zFactor * Complex.Polar(1, (o.WaveVector.X.Re - k0t.X) * x + (twoD ? (o.WaveVector.Y.Re - k0t.Y) * y : 0));
                        ex[i, j] += o.JonesVector.X * p;
                        ey[i, j] += o.JonesVector.Y * p;
                    }
            }
            return new ComplexAmplitude(ex, ey)
            {
                SamplingDistance = d,
                Wavelength = result.Wavelength,
                EmbeddingMedium = result.Medium ?? new HomogeneousMedium(new StandardMaterial("Medium", result.RefractiveIndex.Re)),
                LinearPhaseFunction = new Functions.LinearFunction(k0t.X, twoD ? k0t.Y : 0, 0)
            };
        }
    }

    /// <summary>Orders of a grating periodic in x.</summary>
    [Serializable]
    public class RigorousSimulationResult1D : RigorousSimulationResultBase { }

    /// <summary>Orders of a grating periodic in x and y.</summary>
    [Serializable]
    public class RigorousSimulationResult2D : RigorousSimulationResultBase { }

    /// <summary>Transmitted and reflected orders of a plane wave.</summary>
    [Serializable]
    public class RigorousSimulationResultsForPlaneWaveInput
    {
        public RigorousSimulationResult1D TransmissionResult { get; set; }
        public RigorousSimulationResult1D ReflectionResult { get; set; }
    }

    /// <summary>A plane wave incident on a grating.</summary>
    public class IdealPlaneWaveData
    {
        public IdealPlaneWaveData(double wavelength, Vector3D direction, Vector3C fieldVector, HomogeneousMedium medium)
        {
            Wavelength = wavelength; Direction = direction; FieldVector = fieldVector; Medium = medium;
        }

        public double Wavelength { get; }
        public Vector3D Direction { get; }
        public Vector3C FieldVector { get; }
        public HomogeneousMedium Medium { get; }
    }

    public static class GratingSupport
    {
        /// <summary>
        /// Grating equation: k_t' = n1·k0·(dx, dy) + 2π·(mx/px, my/py) (an infinite period adds nothing); kz' from the medium
        /// of the output side (n2 in transmission, n1 in reflection), same z sign in transmission, opposite in reflection.
        /// Returns k'/(n_out·k0) (complex z part for evanescent orders).
        /// </summary>
        public static Vector3C GratingEquationLocalCS(Vector3D incidentDirection, Vector orderNumber, VectorD period, Complex refractiveIndexBefore,
                                                      Complex refractiveIndexAfter, double wavelength, bool transmission)
        {
            Vector3D d = incidentDirection.Normalized;
            double k0 = 2 * Math.PI / wavelength;
            VectorD kt = new VectorD(d.X, d.Y) * (refractiveIndexBefore.Re * k0) + gratingVector(orderNumber, period);
            Complex nOut = transmission ? refractiveIndexAfter : refractiveIndexBefore;
            Complex kz = InterfaceInteractionSupportFunctions.Kz(nOut, k0, kt.Norm());
            double sign = (d.Z >= 0) == transmission ? 1 : -1;
            double kOut = nOut.Re * k0;
            return new Vector3C(kt.X / kOut, kt.Y / kOut, kz * (sign / kOut));
        }

        internal static VectorD gratingVector(Vector order, VectorD period)
        {
            return new VectorD(double.IsInfinity(period.X) || order.X == 0 ? 0 : 2 * Math.PI * order.X / period.X,
                               double.IsInfinity(period.Y) || order.Y == 0 ? 0 : 2 * Math.PI * order.Y / period.Y);
        }
    }

    /// <summary>Thin-element model of a periodic structure, sampled over one period.</summary>
    internal class ThinElementModel
    {
        Complex[,] _t, _r;
        int _nx, _ny;
        internal VectorD Period;

        internal static ThinElementModel From2D(TransitionPointLayers2D s, Complex nBefore, double wavelength)
        {
            const int n = 1024;
            var layers = s.Layers;
            return build(new VectorD(s.Period, double.PositiveInfinity), n, 1, wavelength, nBefore,
                layers.Select(l => l.Thickness).ToList(),
                (l, i, j) => layers[l].MediumAt(-s.Period / 2 + (i + 0.5) * s.Period / n, s.Period));
        }

        internal static ThinElementModel From3D(TransitionPointLayers3D s, Complex nBefore, double wavelength)
        {
            int nx = s.Layers.Count == 0 ? 1 : s.Layers[0].Media.GetLength(0), ny = s.Layers.Count == 0 ? 1 : s.Layers[0].Media.GetLength(1);
            return build(s.Period, nx, ny, wavelength, nBefore, s.Layers.Select(l => l.Thickness).ToList(), (l, i, j) => s.Layers[l].Media[i, j]);
        }

        static ThinElementModel build(VectorD period, int nx, int ny, double wavelength, Complex nBefore, List<double> thickness,
                                      Func<int, int, int, HomogeneousMedium> medium)
        {
            var m = new ThinElementModel { _nx = nx, _ny = ny, Period = period, _t = new Complex[nx, ny], _r = new Complex[nx, ny] };
            double k0 = 2 * Math.PI / wavelength;
            for (int i = 0; i < nx; i++)
                for (int j = 0; j < ny; j++)
                {
                    Complex phase = Complex.Zero;
                    double depth = 0;
                    bool boundaryFound = false;
                    for (int l = 0; l < thickness.Count; l++)
                    {
                        Complex n = medium(l, i, j).GetComplexRefractiveIndex(wavelength);
                        phase += n * (k0 * thickness[l]);
                        if (!boundaryFound && (n - nBefore).Norm() < 1e-20) depth += thickness[l];
                        else boundaryFound = true;
                    }
                    m._t[i, j] = Complex.Exp(new Complex(0, 1) * phase);
                    m._r[i, j] = Complex.Polar(1, 2 * k0 * nBefore.Re * depth);
                }
            return m;
        }

        /// <summary>Fourier coefficient (mx, my) of the transmission or reflection function over the period.</summary>
        internal Complex Coefficient(Vector order, bool reflection)
        {
            Complex s = Complex.Zero;
            Complex[,] f = reflection ? _r : _t;
            for (int i = 0; i < _nx; i++)
                for (int j = 0; j < _ny; j++)
                    s += f[i, j] * Complex.Polar(1, -2 * Math.PI * (order.X * (i + 0.5 - _nx / 2.0) / _nx + order.Y * (j + 0.5 - _ny / 2.0) / _ny));
            return s / (_nx * _ny);
        }

        /// <summary>Transmitted and reflected orders of a plane wave (tangential wave vector kt, transverse field jones).</summary>
        internal void Orders(IEnumerable<Vector> orders, Complex nBefore, Complex nAfter, VectorD kt, VectorC jones, double wavelength,
                             RigorousSimulationResultBase transmission, RigorousSimulationResultBase reflection)
        {
            double k0 = 2 * Math.PI / wavelength, q = kt.Norm();
            Complex kz1 = InterfaceInteractionSupportFunctions.Kz(nBefore, k0, q), kz2 = InterfaceInteractionSupportFunctions.Kz(nAfter, k0, q);
            // flat-interface Fresnel power coefficients for s and p, mixed by the power of the incident s and p parts
            // (none for a plane wave that cannot propagate in front: it carries no power into the orders)
            Complex[] eta1 = { kz1 / k0, nBefore * nBefore * k0 / kz1 }, eta2 = { kz2 / k0, nAfter * nAfter * k0 / kz2 };
            double l = Math.Sqrt(q);
            VectorD p = l > 0 ? kt / l : new VectorD(1, 0), s = new VectorD(-p.Y, p.X);
            double cos1 = kz1.Re / (nBefore.Re * k0);
            double ps = (jones.X * s.X + jones.Y * s.Y).Norm(), pp = (jones.X * p.X + jones.Y * p.Y).Norm() / (cos1 * cos1);
            double fs = ps + pp > 0 ? ps / (ps + pp) : 0.5, fp = 1 - fs, T = 0, R = 0;
            for (int pol = 0; pol < 2 && cos1 > 0; pol++)
            {
                Complex r = (eta1[pol] - eta2[pol]) / (eta1[pol] + eta2[pol]), t = 2 * eta1[pol] / (eta1[pol] + eta2[pol]);
                double f = pol == 0 ? fs : fp;
                T += f * t.Norm() * eta2[pol].Re / eta1[pol].Re;
                R += f * r.Norm();
            }
            foreach (Vector order in orders)
            {
                VectorD ktm = kt + GratingSupport.gratingVector(order, Period);
                addOrder(transmission, order, ktm, nAfter, k0, Coefficient(order, false), T, jones, nBefore.Re * cos1, 1);
                addOrder(reflection, order, ktm, nBefore, k0, Coefficient(order, true), R, jones, nBefore.Re * cos1, -1);
            }
        }

        static void addOrder(RigorousSimulationResultBase result, Vector order, VectorD kt, Complex n, double k0, Complex c, double fresnelPower,
                             VectorC jones, double incidentNCos, double zSign)
        {
            Complex kz = InterfaceInteractionSupportFunctions.Kz(n, k0, kt.Norm());
            bool propagating = kz.Re > 1e-9 * k0 && kz.Im < 1e-9 * k0;
            double nCos = kz.Re / k0;
            double amplitude = Math.Sqrt(fresnelPower * (propagating ? incidentNCos / nCos : 1));
            Vector3D direction = new Vector3D(kt.X, kt.Y, zSign * kz.Re);
            result.Orders.Add(new DiffractionOrderResult
            {
                OrderNumber = order,
                WaveVector = new Vector3C(kt.X, kt.Y, kz * zSign),
                Direction = direction.Abs() > 0 ? direction.Normalized : direction,
                IsPropagating = propagating,
                Efficiency = propagating ? c.Norm() * fresnelPower : 0,
                JonesVector = jones * (c * amplitude)
            });
        }
    }

    /// <summary>The grating solver for a plane wave.</summary>
    public class FMMPropagationBase
    {
        readonly bool _oneDimensional;

        /// <param name="oneDimensional">True for structures periodic in x only (transition point layers 2D).</param>
        public FMMPropagationBase(bool oneDimensional) { _oneDimensional = oneDimensional; }

        public bool SpecifyEvanescentOrders { get; set; }

        /// <summary>Orders −N/2 … N/2 are calculated in each direction (none for a negative N).</summary>
        public Vector NumberOfEvanescentOrPropagatingOrders { get; set; }

        public void CalculateResults(IdealPlaneWaveData planeWave, HomogeneousMedium mediumInFront, HomogeneousMedium mediumBehind,
                                     TransitionPointLayers2D structure, CancellationToken cancellationToken,
                                     out RigorousSimulationResultBase transmission, out RigorousSimulationResultBase reflection)
        {
            Complex n1 = mediumInFront.GetComplexRefractiveIndex(planeWave.Wavelength);
            calculate(ThinElementModel.From2D(structure, n1, planeWave.Wavelength), planeWave, mediumInFront, mediumBehind, cancellationToken,
                      out transmission, out reflection);
        }

        public void CalculateResults(IdealPlaneWaveData planeWave, HomogeneousMedium mediumInFront, HomogeneousMedium mediumBehind,
                                     TransitionPointLayers3D structure, CancellationToken cancellationToken,
                                     out RigorousSimulationResultBase transmission, out RigorousSimulationResultBase reflection)
        {
            Complex n1 = mediumInFront.GetComplexRefractiveIndex(planeWave.Wavelength);
            calculate(ThinElementModel.From3D(structure, n1, planeWave.Wavelength), planeWave, mediumInFront, mediumBehind, cancellationToken,
                      out transmission, out reflection);
        }

        void calculate(ThinElementModel model, IdealPlaneWaveData planeWave, HomogeneousMedium mediumInFront, HomogeneousMedium mediumBehind,
                       CancellationToken cancellationToken, out RigorousSimulationResultBase transmission, out RigorousSimulationResultBase reflection)
        {
            double wavelength = planeWave.Wavelength;
            Complex n1 = mediumInFront.GetComplexRefractiveIndex(wavelength), n2 = mediumBehind.GetComplexRefractiveIndex(wavelength);
            if (_oneDimensional)
            {
                transmission = new RigorousSimulationResult1D();
                reflection = new RigorousSimulationResult1D();
            }
            else
            {
                transmission = new RigorousSimulationResult2D();
                reflection = new RigorousSimulationResult2D();
            }
            foreach (var r in new[] { transmission, reflection })
            {
                r.Wavelength = wavelength;
                r.Period = model.Period;
                r.RefractiveIndex = r == transmission ? n2 : n1;
                r.Medium = r == transmission ? mediumBehind : mediumInFront;
            }
            Vector3D d = planeWave.Direction.Normalized;
            VectorD kt = new VectorD(d.X, d.Y) * (2 * Math.PI * n1.Re / wavelength);
            int hx = NumberOfEvanescentOrPropagatingOrders.X / 2, hy = _oneDimensional ? 0 : NumberOfEvanescentOrPropagatingOrders.Y / 2;
            var orders = new List<Vector>();
            for (int mx = -hx; mx <= hx; mx++)
                for (int my = -hy; my <= hy; my++)
                    orders.Add(new Vector(mx, my));
            cancellationToken.ThrowIfCancellationRequested();
            model.Orders(orders, n1, n2, kt, new VectorC(planeWave.FieldVector.X, planeWave.FieldVector.Y), wavelength, transmission, reflection);
        }
    }

    public static class RigorousMethods
    {
        /// <summary>Orders minimumOrder … maximumOrder of a plane wave with tangential wave vector kt on a structure periodic in x.</summary>
        public static RigorousSimulationResultsForPlaneWaveInput FourierModalMethod(Complex refractiveIndexInFront, Complex refractiveIndexBehind,
            TransitionPointLayers2D structure, VectorD tangentialWaveVector, VectorC jonesVector, double wavelength,
            int minimumOrder, int maximumOrder, CancellationToken cancellationToken)
        {
            var model = ThinElementModel.From2D(structure, refractiveIndexInFront, wavelength);
            var result = new RigorousSimulationResultsForPlaneWaveInput
            {
                TransmissionResult = new RigorousSimulationResult1D { Wavelength = wavelength, Period = model.Period, RefractiveIndex = refractiveIndexBehind },
                ReflectionResult = new RigorousSimulationResult1D { Wavelength = wavelength, Period = model.Period, RefractiveIndex = refractiveIndexInFront }
            };
            var orders = Enumerable.Range(minimumOrder, Math.Max(0, maximumOrder - minimumOrder + 1)).Select(m => new Vector(m, 0));
            cancellationToken.ThrowIfCancellationRequested();
            model.Orders(orders, refractiveIndexInFront, refractiveIndexBehind, tangentialWaveVector, jonesVector, wavelength,
                         result.TransmissionResult, result.ReflectionResult);
            return result;
        }

        /// <summary>
        /// A field of any incidence on a structure periodic in x: its plane-wave spectrum (embedded by embeddingFactor, refined
        /// by oversamplingFactor) is split into the calculated orders (amplitudes from every spectralSamplingStep-th spectral
        /// sample, reused in between); each shown order is shifted by its grating frequency m/period and the orders are summed.
        /// </summary>
        public static void FourierModalMethodForGeneralIncidence(TransitionPointLayers2D structure, HomogeneousMedium mediumInFront,
            HomogeneousMedium mediumBehind, ComplexAmplitude incidentField, int minimumCalculatedOrder, int maximumCalculatedOrder,
            int minimumShownOrder, int maximumShownOrder, Vector spectralSamplingStep, double oversamplingFactor, double embeddingFactor,
            out ComplexAmplitude transmittedField, out ComplexAmplitude reflectedField)
        {
            double wavelength = incidentField.Wavelength;
            Complex n1 = mediumInFront.GetComplexRefractiveIndex(wavelength), n2 = mediumBehind.GetComplexRefractiveIndex(wavelength);
            var model = ThinElementModel.From2D(structure, n1, wavelength);
            ComplexAmplitude spectrum = new ComplexAmplitude(incidentField);
            ComplexAmplitudeInterpolation.SampleLinearPhase(spectrum);
            Vector n0 = spectrum.SamplingPoints;
            bool twoD = n0.Y > 1;
            Vector n1Points = new Vector(Math.Max(n0.X, (int)Math.Round(n0.X * embeddingFactor)), twoD ? Math.Max(n0.Y, (int)Math.Round(n0.Y * embeddingFactor)) : 1);
            embed(spectrum, n1Points);
            Transformations.Fourier_Physical(spectrum);
            Vector n2Points = new Vector(Math.Max(n1Points.X, (int)Math.Round(n1Points.X * oversamplingFactor)), twoD ? Math.Max(n1Points.Y, (int)Math.Round(n1Points.Y * oversamplingFactor)) : 1);
            var calculated = Enumerable.Range(minimumCalculatedOrder, Math.Max(0, maximumCalculatedOrder - minimumCalculatedOrder + 1)).Select(m => new Vector(m, 0)).ToList();
            int stepX = Math.Max(1, spectralSamplingStep.X), stepY = Math.Max(1, spectralSamplingStep.Y);
            var cache = new Dictionary<Vector, Tuple<RigorousSimulationResult1D, RigorousSimulationResult1D>>();
            Func<int, int, Tuple<RigorousSimulationResult1D, RigorousSimulationResult1D>> resultAt = (i, j) =>
            {
                Vector key = new Vector(i / stepX * stepX, j / stepY * stepY);
                if (!cache.TryGetValue(key, out var r))
                {
                    VectorD kt = new VectorD(2 * Math.PI * spectrum.X(key.X), twoD ? 2 * Math.PI * spectrum.Y(key.Y) : 0);
                    var t = new RigorousSimulationResult1D { Period = model.Period };
                    var rr = new RigorousSimulationResult1D { Period = model.Period };
                    model.Orders(calculated, n1, n2, kt, new VectorC(Complex.One, Complex.Zero), wavelength, t, rr);
                    cache[key] = r = Tuple.Create(t, rr);
                }
                return r;
            };
            transmittedField = null;
            reflectedField = null;
            for (int m = Math.Max(minimumShownOrder, minimumCalculatedOrder); m <= Math.Min(maximumShownOrder, maximumCalculatedOrder); m++)
                for (int side = 0; side < 2; side++)
                {
                    ComplexAmplitude order = new ComplexAmplitude(spectrum);
                    int index = calculated.IndexOf(new Vector(m, 0));
                    order.ForEachComponent(c =>
                    {
                        for (int j = 0; j < n1Points.Y; j++)
                            for (int i = 0; i < n1Points.X; i++)
                            {
                                var r = resultAt(i, j);
                                c[i, j] *= (side == 0 ? r.Item1 : r.Item2).Orders[index].JonesVector.X;
                            }
                    });
                    embed(order, n2Points);
                    Transformations.InverseFourier_Physical(order);
                    double g = 2 * Math.PI * m / model.Period.X;
                    order.ForEachComponent(c =>
                    {
                        for (int j = 0; j < n2Points.Y; j++)
                            for (int i = 0; i < n2Points.X; i++)
                                c[i, j] *= Complex.Polar(1, g * order.X(i));
                    });
                    order.EmbeddingMedium = side == 0 ? mediumBehind : mediumInFront;
                    if (side == 0) transmittedField = transmittedField == null ? order : transmittedField + order;
                    else reflectedField = reflectedField == null ? order : reflectedField + order;
                }
            if (transmittedField == null)
                throw new ArgumentException("No calculated order lies in the range of shown orders.");
        }

        /// <summary>Pads (zeros around, centred) every component of the field to the given number of points.</summary>
        static void embed(ComplexAmplitude field, Vector points)
        {
            Vector old = field.SamplingPoints;
            if (old == points) return;
            Func<ComplexField, ComplexField> pad = c =>
            {
                if (c == null) return null;
                ComplexField p = new ComplexField(points);
                for (int j = 0; j < old.Y; j++)
                    for (int i = 0; i < old.X; i++)
                        p[i - old.X / 2 + points.X / 2, j - old.Y / 2 + points.Y / 2] = c[i, j];
                return p;
            };
            field._fx = pad(field._fx);
            field._fy = pad(field._fy);
        }
    }
}
