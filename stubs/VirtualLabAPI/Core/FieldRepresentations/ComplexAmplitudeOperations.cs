// Stand-in for the host API's operations on complex amplitudes (VirtualLabAPI.Core.FieldRepresentations):
// linear phase fit/removal/sampling, evaluation regions, Ez from Ex/Ey, fields-set evaluation and
// conversion of fields to data arrays.
using System;
using System.Collections.Generic;
using VirtualLabAPI.Core.Functions;
using VirtualLabAPI.Core.Numerics;

namespace VirtualLabAPI.Core.FieldRepresentations
{
    public static class ComplexAmplitudeOperations
    {
        /// <summary>
        /// The central direction from a fit of the linear phase: in the spatial domain kx = arg Σ E(x+dx)·E*(x) / dx
        /// (likewise ky) plus the analytic linear phase; in the spectral domain the intensity centroid 2π·ν.
        /// Direction = (kx, ky, kz) / (2π·n/λ).
        /// </summary>
        public static Vector3D GetDirectionVectorFromLinearPhaseFit(ComplexAmplitude field)
        {
            VectorD k = fittedK(field) + new VectorD(field.LinearPhaseFunction.A, field.LinearPhaseFunction.B);
            double k0 = 2 * Math.PI * field.RefractiveIndex / field.Wavelength;
            double dx = k.X / k0, dy = k.Y / k0;
            return new Vector3D(dx, dy, Math.Sqrt(Math.Max(0, 1 - dx * dx - dy * dy)));
        }

        /// <summary>Replaces the field by its rotation to the tilted plane, done by the given rotation operator.</summary>
        public static void RotationToTiltedPlaneViaRotationOperator(ref ComplexAmplitude field, OrientedPlane targetPlane,
            Propagation.RotationOperatorBase rotationOperator, bool extractLinearPhaseBeforeRotation, bool sampleLinearPhaseAfterRotation)
        {
            field = rotationOperator.Rotate(field, targetPlane, extractLinearPhaseBeforeRotation, sampleLinearPhaseAfterRotation);
        }

        static VectorD fittedK(ComplexAmplitude field)
        {
            Vector n = field.SamplingPoints;
            if (field.IsSpectral)
            {
                double s = 0, sx = 0, sy = 0;
                for (int y = 0; y < n.Y; y++)
                    for (int x = 0; x < n.X; x++)
                    {
                        double I = field.IntensityAt(x + y * n.X);
                        s += I; sx += I * field.X(x); sy += I * field.Y(y);
                    }
                return s > 0 ? new VectorD(2 * Math.PI * sx / s, 2 * Math.PI * sy / s) : new VectorD(0, 0);
            }
            Complex cx = Complex.Zero, cy = Complex.Zero;
            field.ForEachComponent(c =>
            {
                for (int y = 0; y < n.Y; y++)
                    for (int x = 0; x < n.X; x++)
                    {
                        if (x + 1 < n.X) cx += c[x + 1, y] * c[x, y].Conjugate;
                        if (y + 1 < n.Y) cy += c[x, y + 1] * c[x, y].Conjugate;
                    }
            });
            return new VectorD(cx.Arg() / field.SamplingDistance.X, n.Y > 1 ? cy.Arg() / field.SamplingDistance.Y : 0);
        }

        /// <summary>
        /// A copy whose samples are divided by the linear phase of the direction, exp(i(kx·x + ky·y)), k = 2π·n/λ,
        /// while the analytic linear phase takes it over (the field stays the same).
        /// </summary>
        public static ComplexAmplitude RemoveSampledLinearPhase(ComplexAmplitude field, Vector3D centralDirectionVector)
        {
            double k0 = 2 * Math.PI * field.RefractiveIndex / field.Wavelength / centralDirectionVector.Abs();
            return removeLinearPhase(field, new VectorD(centralDirectionVector.X * k0, centralDirectionVector.Y * k0));
        }

        /// <summary>A copy with the fitted linear phase of the samples moved into the analytic linear phase.</summary>
        public static ComplexAmplitude OptimizeSamplingByRemovingLinearPhase(ComplexAmplitude field, InterpolationMethod interpolationMethod)
        {
            if (field.IsSpectral)
                throw new ArgumentException("The linear phase can only be removed from a field in the spatial domain.");
            return removeLinearPhase(field, fittedK(field));
        }

        static ComplexAmplitude removeLinearPhase(ComplexAmplitude field, VectorD k)
        {
            ComplexAmplitude r = new ComplexAmplitude(field);
            Vector n = r.SamplingPoints;
            r.ForEachComponent(c =>
            {
                for (int y = 0; y < n.Y; y++)
                    for (int x = 0; x < n.X; x++)
                        c[x, y] *= Complex.Polar(1, -(k.X * r.X(x) + k.Y * r.Y(y)));
            });
            LinearFunction p = field.LinearPhaseFunction;
            r.LinearPhaseFunction = new LinearFunction(p.A + k.X, p.B + k.Y, p.C);
            return r;
        }

        /// <summary>
        /// The rectangle around the nonzero samples of Ex (or Ey) as a sampled region in the field's domain.
        /// </summary>
        public static IRegion1D2D EvaluationRegionFromField(ComplexAmplitude field, bool evaluateEy = false)
        {
            ComplexField c = evaluateEy ? field.FieldY : field.FieldX;
            Vector n = c.SamplingPoints;
            int x0 = n.X, x1 = -1, y0 = n.Y, y1 = -1;
            for (int y = 0; y < n.Y; y++)
                for (int x = 0; x < n.X; x++)
                    if (c[x, y].Norm() > 0)
                    {
                        x0 = Math.Min(x0, x); x1 = Math.Max(x1, x); y0 = Math.Min(y0, y); y1 = Math.Max(y1, y);
                    }
            ComplexField mask = new ComplexField(n, false, PrecisionMode.Double);
            for (int y = Math.Max(0, y0); y <= y1; y++)
                for (int x = Math.Max(0, x0); x <= x1; x++)
                    mask[x, y] = Complex.One;
            ComplexAmplitude region = new ComplexAmplitude(field) { Field = mask, LinearPhaseFunction = null };
            region._fy = null;
            region._jones = new VectorC(Complex.One, Complex.Zero);
            region.ComplexAmplitudeType = field.IsSpatial ? ComplexAmplitudeType.Signal : ComplexAmplitudeType.SignalRegionFourier;
            if (c.IsOneD) return new Numerics.Region1D.SampledRegion1D(region);
            return new Numerics.Region2D.SampledRegion2D(region);
        }
    }

    public static class ComplexAmplitudeInterpolation
    {
        /// <summary>Multiplies the analytic linear phase onto the samples and sets it to zero.</summary>
        public static void SampleLinearPhaseFromAnalyticFunctionAtField(ref ComplexAmplitude field, InterpolationMethod interpolationMethod)
        {
            SampleLinearPhase(field);
        }

        /// <summary>
        /// The field resampled on the given sampling points and distance, its grid centred at <paramref name="center"/>;
        /// nearest neighbour or bilinear (every other method); 0 outside the input window.
        /// </summary>
        public static ComplexAmplitude Interpolation(ComplexAmplitude field, SamplingParameters sampling, VectorD center, InterpolationMethod interpolationMethod)
        {
            ComplexAmplitude r = new ComplexAmplitude(field);
            Vector n = sampling.SamplingPoints;
            r._fx = new ComplexField(n);
            r._fy = field._fy == null ? null : new ComplexField(n);
            r.SamplingDistance = sampling.SamplingDistance;
            r._shift = center;
            ComplexField[] source = { field._fx, field._fy }, target = { r._fx, r._fy };
            for (int c = 0; c < 2; c++)
            {
                if (source[c] == null) continue;
                Vector m = source[c].SamplingPoints;
                for (int y = 0; y < n.Y; y++)
                    for (int x = 0; x < n.X; x++)
                    {
                        double px = r.X(x), py = r.Y(y);
                        if (interpolationMethod != InterpolationMethod.NearestNeighbor)
                        {
                            target[c][x, y] = ValueAt(field, source[c], px, py);
                            continue;
                        }
                        VectorD f = field.IndexOf(new VectorD(px, py));
                        int i = (int)Math.Round(f.X), j = m.Y == 1 ? 0 : (int)Math.Round(f.Y);
                        if (i >= 0 && i < m.X && j >= 0 && j < m.Y)
                            target[c][x, y] = source[c][i, j] * Complex.Polar(1, field.LinearPhaseFunction.GetValue(px, py));
                    }
            }
            r.LinearPhaseFunction = null;
            return r;
        }

        internal static void SampleLinearPhase(ComplexAmplitude field)
        {
            LinearFunction p = field.LinearPhaseFunction;
            if (p.A == 0 && p.B == 0 && p.C == 0) return;
            Vector n = field.SamplingPoints;
            field.ForEachComponent(c =>
            {
                for (int y = 0; y < n.Y; y++)
                    for (int x = 0; x < n.X; x++)
                        c[x, y] *= Complex.Polar(1, p.GetValue(field.X(x), field.Y(y)));
            });
            field.LinearPhaseFunction = null;
        }

        /// <summary>Value of Ex, Ey (and, for the scalar field, Ex) at a physical point, bilinear; 0 outside.</summary>
        internal static Complex ValueAt(ComplexAmplitude field, ComplexField component, double x, double y)
        {
            VectorD f = field.IndexOf(new VectorD(x, y));
            Vector n = component.SamplingPoints;
            if (n.Y == 1) f.Y = 0;
            if (f.X < -0.5 || f.Y < -0.5 || f.X > n.X - 0.5 || f.Y > n.Y - 0.5) return Complex.Zero;
            int x0 = Math.Max(0, Math.Min(n.X - 1, (int)Math.Floor(f.X))), y0 = Math.Max(0, Math.Min(n.Y - 1, (int)Math.Floor(f.Y)));
            int x1 = Math.Min(x0 + 1, n.X - 1), y1 = Math.Min(y0 + 1, n.Y - 1);
            double tx = Math.Max(0, Math.Min(1, f.X - x0)), ty = Math.Max(0, Math.Min(1, f.Y - y0));
            Complex v = DataArrayBase.Lerp(DataArrayBase.Lerp(component[x0, y0], component[x1, y0], tx),
                                           DataArrayBase.Lerp(component[x0, y1], component[x1, y1], tx), ty);
            LinearFunction p = field.LinearPhaseFunction;
            return v * Complex.Polar(1, p.GetValue(x, y));
        }
    }

    public static class HarmonicFieldComponentCalculation
    {
        /// <summary>
        /// Ez from Ex and Ey through the angular spectrum: Ez(k) = -(kx·Ex(k) + ky·Ey(k)) / kz, kz = √(k² - kx² - ky²),
        /// k = 2π·n/λ. Returns a field in the input's domain whose Field is Ez.
        /// </summary>
        public static ComplexAmplitude CalculateEzComponentFromExEy(ComplexAmplitude field)
        {
            bool spatial = field.IsSpatial;
            ComplexAmplitude a = new ComplexAmplitude(new ComplexField(field.FieldX), new ComplexField(field.FieldY));
            a.SamplingDistance = field.SamplingDistance; a.Wavelength = field.Wavelength; a.EmbeddingMedium = field.EmbeddingMedium;
            a._shift = field._shift; a._spectral = field._spectral; a.LinearPhaseFunction = field.LinearPhaseFunction;
            if (spatial) Transformations.Fourier_Physical(a);
            double k0 = 2 * Math.PI * field.RefractiveIndex / field.Wavelength;
            Vector n = a.SamplingPoints;
            ComplexField ez = new ComplexField(n);
            for (int y = 0; y < n.Y; y++)
                for (int x = 0; x < n.X; x++)
                {
                    double kx = 2 * Math.PI * a.X(x), ky = n.Y > 1 ? 2 * Math.PI * a.Y(y) : 0;
                    Complex kz = Complex.Sqrt(new Complex(k0 * k0 - kx * kx - ky * ky, 0));
                    ez[x, y] = kz.Norm() == 0 ? Complex.Zero : -1.0 * (kx * a._fx[x, y] + ky * a._fy[x, y]) / kz;
                }
            ComplexAmplitude r = new ComplexAmplitude(ez, true) { SamplingDistance = a.SamplingDistance, Wavelength = a.Wavelength, EmbeddingMedium = a.EmbeddingMedium };
            if (spatial) Transformations.InverseFourier_Physical(r);
            return r;
        }
    }

    public class HarmonicFieldsSetEvaluation
    {
        /// <summary>The component at a point for each wavelength (ascending), as a 1D field.</summary>
        public static ComplexField ExtractProfileAtAPoint(HarmonicFieldsSet set, VectorialComponent component, double x, double y)
        {
            List<double> wavelengths = set.GetSortedListOfWavelength();
            ComplexField r = new ComplexField(new Vector(wavelengths.Count, 1));
            for (int w = 0; w < wavelengths.Count; w++)
                for (int i = 0; i < set.Count; i++)
                    if (set[i].Wavelength == wavelengths[w])
                    {
                        ComplexField c = component == VectorialComponent.Ex ? set[i].FieldX : component == VectorialComponent.Ey ? set[i].FieldY
                            : HarmonicFieldComponentCalculation.CalculateEzComponentFromExEy(set[i]).Field;
                        r[w, 0] += ComplexAmplitudeInterpolation.ValueAt(set[i], c, x, y);
                    }
            return r;
        }

        /// <summary>
        /// A field on the grid of the first field whose amplitude is √(Σ over fields and chosen components of |E|²),
        /// so that its squared amplitude is the summed squared amplitude.
        /// </summary>
        public ComplexAmplitude ExtractFieldSummation(HarmonicFieldsSet set, VectorialComponents components, bool coherent)
        {
            ComplexAmplitude first = set[0];
            Vector n = first.SamplingPoints;
            ComplexField sum = new ComplexField(n, false, PrecisionMode.Double);
            for (int i = 0; i < set.Count; i++)
            {
                ComplexAmplitude f = set[i];
                var comps = new List<ComplexField>();
                if ((components & VectorialComponents.Ex) != 0) comps.Add(f.FieldX);
                if ((components & VectorialComponents.Ey) != 0) comps.Add(f.FieldY);
                if ((components & VectorialComponents.Ez) != 0) comps.Add(HarmonicFieldComponentCalculation.CalculateEzComponentFromExEy(f).Field);
                foreach (ComplexField c in comps)
                    for (int y = 0; y < n.Y; y++)
                        for (int x = 0; x < n.X; x++)
                            sum[x, y] += ComplexAmplitudeInterpolation.ValueAt(f, c, first.X(x), first.Y(y)).Norm();
            }
            for (int i = 0; i < sum._v.Length; i++) sum._v[i] = Math.Sqrt(sum._v[i].Re);
            ComplexAmplitude r = new ComplexAmplitude(sum, first.IsSpectral)
            {
                SamplingDistance = first.SamplingDistance, Wavelength = first.Wavelength, EmbeddingMedium = first.EmbeddingMedium
            };
            r._shift = first._shift;
            return r;
        }
    }

    /// <summary>How the vectorial components of a field become subsets of a data array.</summary>
    public enum VectorComponentModesForConversionToDataArray { Separately }

    public static class DataArrayConversions
    {
        /// <summary>
        /// The field quantity of each nonzero vectorial component (Ex, Ey) as a subset of a data array with the
        /// field's coordinates; the wavelength is stored as additional information.
        /// </summary>
        public static DataArrayBase ConvertHarmonicFieldToDataArray(ComplexAmplitude field, bool includeAnalyticPhase, FieldQuantity quantity,
            InterpolationMethod interpolationX, InterpolationMethod interpolationY, VectorComponentModesForConversionToDataArray mode, bool realValued)
        {
            var subsets = new List<ComplexField>();
            var comments = new List<string>();
            bool ex = field.IsLocallyPolarized || field.JonesVector.X != Complex.Zero, ey = field.IsLocallyPolarized || field.JonesVector.Y != Complex.Zero;
            if (ex) { subsets.Add(field.FieldX); comments.Add("Ex"); }
            if (ey) { subsets.Add(field.FieldY); comments.Add("Ey"); }
            var props = new List<PhysicalProperty>();
            for (int s = 0; s < subsets.Count; s++)
            {
                subsets[s] = subsets[s].Map(v => quantity == FieldQuantity.Complex ? v : new Complex(v.EvaluateFielQuantity(quantity), 0));
                subsets[s].IsComplex = quantity == FieldQuantity.Complex;
                comments[s] = quantity + " of " + comments[s];
                props.Add(quantity == FieldQuantity.Phase_rad ? PhysicalProperty.Angle : PhysicalProperty.ElectricFieldStrength);
            }
            PhysicalProperty coordinate = field.IsSpatial ? PhysicalProperty.Length : PhysicalProperty.Wavenumber;
            DataArrayBase r;
            if (field.Field.IsOneD)
                r = new DataArray1D(new ComplexField1DArray(subsets.ToArray()), props.ToArray(), comments.ToArray(),
                    field.SamplingDistance.X, field.X(0), coordinate, "X", null, interpolationX);
            else
                r = new DataArray2D(new ComplexFieldArray(subsets.ToArray()), props.ToArray(), comments.ToArray(),
                    field.SamplingDistance.X, field.X(0), coordinate, "X", field.SamplingDistance.Y, field.Y(0), coordinate, "Y",
                    null, interpolationX, interpolationY);
            r.IsComplex = quantity == FieldQuantity.Complex;
            r.AdditionalInformation = new Dictionary<string, object> { { DataArrayBase.AdditionalInfoName_SingleWavelength, field.Wavelength } };
            return r;
        }
    }
}
