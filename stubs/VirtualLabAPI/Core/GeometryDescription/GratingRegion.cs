// Stand-in for the host program's grating regions of a surface layout (VirtualLabAPI.Core.GeometryDescription):
// a region of a surface with a 1D grating whose order efficiencies come from channel values, a
// programmable snippet's efficiency table, or a thin-element estimate of its grating stack.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using VirtualLabAPI.Core.Interfaces.Operators.GeometricRegion;
using VirtualLabAPI.Core.GeometryDescription;
using VirtualLabAPI.Core.Modules;
using VirtualLabAPI.Core.Numerics;
using VirtualLabAPI.Core.OpticalSystems;

namespace VirtualLabAPI.Core.GeometryDescription
{
    /// <summary>How the order efficiencies of a grating region are given.</summary>
    public enum EfficiencySpecificationMode
    {
        EfficiencyValues,
        ANALYTICAL,
        ProgrammableEfficiency,
        GratingStack,
        RIGOROUS,
        RigorousGeometrical
    }

    /// <summary>Which diffraction orders a grating region passes on.</summary>
    public enum PropagatingOrderSelection
    {
        NoBandLimitation,
        SpecifiedOrders
    }

    /// <summary>One diffraction order of a 1D grating with its efficiency (and Rayleigh matrix, when set).</summary>
    [Serializable]
    public class Grating1DChannelInformation
    {
        public Grating1DChannelInformation(Vector orderNumber, double efficiency)
        {
            OrderNumber = orderNumber;
            EfficiencyValue = efficiency;
        }

        public Vector OrderNumber { get; set; }
        public double EfficiencyValue { get; set; }
        /// <summary>Rayleigh matrix (in the grating's polarisation basis) used by the boundary operator; null means √efficiency.</summary>
        public Matrix2x2C? RayleighCoefficientForPropagation { get; set; }

        public Grating1DChannelInformation Clone() { return (Grating1DChannelInformation)MemberwiseClone(); }
    }

    /// <summary>A region of a surface layout.</summary>
    [Serializable]
    public class SurfaceRegion : ICloneable
    {
        public IGeometricRegion GeometricRegion { get; private set; }

        public bool UseWithinParameterExtraction { get; set; } = true;

        public void SetGeometricRegion(IGeometricRegion region) { GeometricRegion = region; }

        public bool IsInsideSurfaceRegion(VectorD position)
        {
            return GeometricRegion != null && GeometricRegion.IsInside(position);
        }

        public virtual object Clone()
        {
            SurfaceRegion copy = (SurfaceRegion)MemberwiseClone();
            copy.GeometricRegion = GeometricRegion?.Clone() as IGeometricRegion;
            return copy;
        }
    }

    /// <summary>A surface region with a 1D grating.</summary>
    [Serializable]
    public class GratingRegion : SurfaceRegion
    {
        /// <summary>Efficiency given to each specified order of a real grating that has no stack result.</summary>
        public static double DefaultOrderEfficiencyRealGratings1DGratings = 0.1;

        public GratingRegion() { }

        public GratingRegion(GratingRegion other)
        {
            if (other.GeometricRegion != null)
                SetGeometricRegion(other.GeometricRegion.Clone() as IGeometricRegion);
            UseWithinParameterExtraction = other.UseWithinParameterExtraction;
            Period = other.Period;
            OrientationAngle = other.OrientationAngle;
            OverallTransmission = other.OverallTransmission;
            SChannelPlusPlusIsOpen = other.SChannelPlusPlusIsOpen; SChannelPlusMinusIsOpen = other.SChannelPlusMinusIsOpen;
            SChannelMinusPlusIsOpen = other.SChannelMinusPlusIsOpen; SChannelMinusMinusIsOpen = other.SChannelMinusMinusIsOpen;
            GratingChannelsPlusPlus = other.GratingChannelsPlusPlus.Select(c => c.Clone()).ToList();
            GratingChannelsPlusMinus = other.GratingChannelsPlusMinus.Select(c => c.Clone()).ToList();
            GratingChannelsMinusPlus = other.GratingChannelsMinusPlus.Select(c => c.Clone()).ToList();
            GratingChannelsMinusMinus = other.GratingChannelsMinusMinus.Select(c => c.Clone()).ToList();
            PropagatingOrders = other.PropagatingOrders;
            EfficiencySpecification = other.EfficiencySpecification;
            GratingStack = other.GratingStack?.Clone() as OpticalStack;
            SnippetProgrammableEfficiencies = other.SnippetProgrammableEfficiencies?.Clone();
            LUTGratingResults = other.LUTGratingResults;
        }

        /// <summary>Period in x and y (a 1D grating has an infinite y period).</summary>
        public VectorD Period { get; set; } = new VectorD(1e-6, double.PositiveInfinity);
        /// <summary>Rotation of the grating lines in the surface (radians).</summary>
        public double OrientationAngle { get; set; }
        public double OverallTransmission { get; set; }
        public bool SChannelPlusPlusIsOpen { get; set; } = true;
        public bool SChannelPlusMinusIsOpen { get; set; } = true;
        public bool SChannelMinusPlusIsOpen { get; set; } = true;
        public bool SChannelMinusMinusIsOpen { get; set; } = true;
        /// <summary>Orders for light coming with +z and leaving with +z (first sign: incident, second: output direction).</summary>
        public List<Grating1DChannelInformation> GratingChannelsPlusPlus { get; set; } = new List<Grating1DChannelInformation>();
        public List<Grating1DChannelInformation> GratingChannelsPlusMinus { get; set; } = new List<Grating1DChannelInformation>();
        public List<Grating1DChannelInformation> GratingChannelsMinusPlus { get; set; } = new List<Grating1DChannelInformation>();
        public List<Grating1DChannelInformation> GratingChannelsMinusMinus { get; set; } = new List<Grating1DChannelInformation>();
        public PropagatingOrderSelection PropagatingOrders { get; set; } = PropagatingOrderSelection.SpecifiedOrders;
        public EfficiencySpecificationMode EfficiencySpecification { get; set; } = EfficiencySpecificationMode.EfficiencyValues;
        /// <summary>True when the efficiencies come from the grating stack (real gratings).</summary>
        public bool UseRealGratings
        {
            get
            {
                return EfficiencySpecification == EfficiencySpecificationMode.GratingStack || EfficiencySpecification == EfficiencySpecificationMode.RIGOROUS
                    || EfficiencySpecification == EfficiencySpecificationMode.RigorousGeometrical;
            }
        }
        public OpticalStack GratingStack { get; set; }
        public SnippetWithSourceCode SnippetProgrammableEfficiencies { get; set; }
        /// <summary>Cached rigorous results; cleared when the stack changes.</summary>
        public object LUTGratingResults { get; set; }

        public override object Clone() { return new GratingRegion(this); }

        /// <summary>The channel list for the given incident and output z directions.</summary>
        public List<Grating1DChannelInformation> GetChannelList(bool incidentPlus, bool outputPlus)
        {
            if (incidentPlus)
                return outputPlus ? GratingChannelsPlusPlus : GratingChannelsPlusMinus;
            return outputPlus ? GratingChannelsMinusPlus : GratingChannelsMinusMinus;
        }

        /// <summary>
        /// Order numbers and efficiencies for light hitting the region at <paramref name="position"/> with direction
        /// <paramref name="kDirection"/> (surface coordinates), for the transmitted or the reflected side.
        /// </summary>
        public List<Grating1DChannelInformation> GetEfficiencies(VectorD position, Vector3D kDirection, bool useForTransmission,
            double wavelength, double nIncident, double nOutput)
        {
            bool incidentPlus = kDirection.Z > 0;
            bool outputPlus = useForTransmission ? incidentPlus : !incidentPlus;
            List<Grating1DChannelInformation> specified = GetChannelList(incidentPlus, outputPlus);
            switch (EfficiencySpecification)
            {
                case EfficiencySpecificationMode.ProgrammableEfficiency:
                    return SnippetProgrammableEfficiencies == null ? new List<Grating1DChannelInformation>()
                        : SnippetProgrammableEfficiencies.EvaluateGratingChannels(position, kDirection, useForTransmission);
                case EfficiencySpecificationMode.GratingStack:
                case EfficiencySpecificationMode.RIGOROUS:
                case EfficiencySpecificationMode.RigorousGeometrical:
                    return specified.Select(c => new Grating1DChannelInformation(c.OrderNumber,
                        GratingStack == null ? DefaultOrderEfficiencyRealGratings1DGratings
                        : ThinElementGratingEstimate.OrderEfficiency(GratingStack, c.OrderNumber.X, wavelength, nIncident, nOutput))).ToList();
                default:
                    return specified.Select(c => c.Clone()).ToList();
            }
        }
    }

    /// <summary>
    /// Thin-element estimate of the order efficiencies of the first binary grating interface of a stack: phase depth
    /// φ = 2π·h·|n_ridge − n_groove|/λ, η0 = 1 − 2c(1−c)(1−cos φ), ηm = 2(1−cos φ)·(sin(π m c)/(π m))² for fill factor c
    /// (the same split for the reflected and the transmitted side, so the orders never carry more than the incident light).
    /// A stack without a binary grating passes all light in order 0.
    /// </summary>
    public static class ThinElementGratingEstimate
    {
        public static double OrderEfficiency(OpticalStack stack, int order, double wavelength, double nIncident, double nOutput)
        {
            int index = stack.Interfaces.FindIndex(im => im.Interface is BinaryGratingInterface);
            if (index < 0)
                return order == 0 ? 1 : 0;
            BinaryGratingInterface grating = (BinaryGratingInterface)stack.Interfaces[index].Interface;
            HomogeneousMedium before = index == 0 ? stack.MediumBefore : stack.Interfaces[index - 1].Medium;
            HomogeneousMedium after = (index == stack.Interfaces.Count - 1 && stack.MediumAfter != null) ? stack.MediumAfter : stack.Interfaces[index].Medium;
            double nBefore = before == null ? nIncident : before.GetComplexRefractiveIndex(wavelength).Re;
            double nAfter = after == null ? nOutput : after.GetComplexRefractiveIndex(wavelength).Re;
            double c = Math.Min(Math.Max(grating.FillFactor, 0), 1);
            double oneMinusCos = 1 - Math.Cos(2 * Math.PI * grating.Height * Math.Abs(nBefore - nAfter) / wavelength);
            if (order == 0)
                return 1 - 2 * c * (1 - c) * oneMinusCos;
            double s = Math.Sin(Math.PI * order * c) / (Math.PI * order);
            return 2 * oneMinusCos * s * s;
        }
    }
}

namespace VirtualLabAPI.Core.Modules
{
    /// <summary>Kinds of programmable snippets.</summary>
    public enum SnippetType
    {
        G1DC
    }

    /// <summary>A named global parameter of a snippet.</summary>
    [Serializable]
    public class GlobalParameterInternal
    {
        public GlobalParameterInternal(object value, VirtualLabAPI.Core.Typing.SupportedDataTypes dataType, string name)
        {
            Value = value; DataType = dataType; Name = name;
        }

        public object Value { get; set; }
        public VirtualLabAPI.Core.Typing.SupportedDataTypes DataType { get; set; }
        public string Name { get; set; }
    }

    /// <summary>
    /// A programmable snippet given by its source code. This stand-in runs the grating-channel snippets of the
    /// lightguide design form: a nearest-position lookup in a real 2D table, then one channel per
    /// "if([!]UseForTransmission &amp;&amp; kDirection.Z [&lt;|&gt;] 0) … new Vector(order, 0) … Table[row, …]" block.
    /// </summary>
    [Serializable]
    public class SnippetWithSourceCode
    {
        static readonly Regex _channelBlock = new Regex(@"if\((!?)UseForTransmission && kDirection\.Z([<>]) 0\)\{\s*returnValue\.Add\(new Grating1DChannelInformation\(orderNumber: new Vector\((-?\d+), 0\), efficiency: (\w+)\[(\d+), indexInEfficiencyTable\]\)\);");

        public SnippetWithSourceCode(SnippetType type, string sourceCode)
        {
            Type = type; SourceCode = sourceCode;
        }

        public SnippetType Type { get; private set; }
        public string SourceCode { get; set; }
        public List<GlobalParameterInternal> GeneralParameters { get; private set; } = new List<GlobalParameterInternal>();

        public SnippetWithSourceCode Clone()
        {
            SnippetWithSourceCode copy = new SnippetWithSourceCode(Type, SourceCode);
            foreach (GlobalParameterInternal p in GeneralParameters)
                copy.GeneralParameters.Add(new GlobalParameterInternal(p.Value is Array a ? a.Clone() : p.Value, p.DataType, p.Name));
            return copy;
        }

        /// <summary>Runs the snippet for one ray: the channels (order and efficiency) it returns.</summary>
        public List<Grating1DChannelInformation> EvaluateGratingChannels(VectorD position, Vector3D kDirection, bool useForTransmission)
        {
            List<Grating1DChannelInformation> result = new List<Grating1DChannelInformation>();
            foreach (Match m in _channelBlock.Matches(SourceCode))
            {
                bool transmissionCondition = m.Groups[1].Value == "" ? useForTransmission : !useForTransmission;
                bool zCondition = m.Groups[2].Value == ">" ? kDirection.Z > 0 : kDirection.Z < 0;
                if (!transmissionCondition || !zCondition)
                    continue;
                double[,] table = GeneralParameters.FirstOrDefault(p => p.Name == m.Groups[4].Value)?.Value as double[,];
                if (table == null)
                    throw new InvalidOperationException("Snippet parameter \"" + m.Groups[4].Value + "\" is missing.");
                int index = 0;
                double minDistance = double.MaxValue;
                for (int i = 0; i < table.GetLength(1); i++)
                {
                    double distance = (new VectorD(table[0, i], table[1, i]) - position).Abs();
                    if (distance < minDistance)
                    {
                        index = i;
                        minDistance = distance;
                    }
                }
                result.Add(new Grating1DChannelInformation(new Vector(int.Parse(m.Groups[3].Value), 0), table[int.Parse(m.Groups[5].Value), index]));
            }
            return result;
        }
    }
}

namespace VirtualLabAPI.Core.Typing
{
    /// <summary>Data types of snippet parameters.</summary>
    public enum SupportedDataTypes
    {
        Real64Array2D
    }
}
