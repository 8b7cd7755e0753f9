// Stand-in for the host API's evaluation regions (VirtualLabAPI.Core.Numerics.IRegion1D2D and the sampled
// regions Region1D.SampledRegion1D / Region2D.SampledRegion2D): a region given by the nonzero samples of a field.
using System;
using VirtualLabAPI.Core.FieldRepresentations;

namespace VirtualLabAPI.Core.Numerics
{
    /// <summary>A 1D or 2D region in physical coordinates.</summary>
    public interface IRegion1D2D
    {
        /// <summary>True if the point (x, y) lies in the region (y is ignored for a 1D region).</summary>
        bool IsInside(double x, double y);
    }

    /// <summary>Common part of the sampled regions: inside where the nearest sample of the region field is nonzero.</summary>
    [Serializable]
    public abstract class SampledRegionBase : IRegion1D2D
    {
        protected SampledRegionBase(ComplexAmplitude regionField) { RegionField = regionField; }

        /// <summary>The field whose nonzero samples form the region.</summary>
        public ComplexAmplitude RegionField { get; }

        /// <summary>The sampling of the region field (the size a document window shows).</summary>
        public Vector SamplingPoints { get { return RegionField.SamplingPoints; } }

        protected bool inside(double x, double y, bool oneD)
        {
            VectorD f = RegionField.IndexOf(new VectorD(x, y));
            int ix = (int)Math.Round(f.X), iy = oneD ? 0 : (int)Math.Round(f.Y);
            Vector n = RegionField.SamplingPoints;
            if (ix < 0 || iy < 0 || ix >= n.X || iy >= n.Y) return false;
            return RegionField.IntensityAt(ix + iy * n.X) > 0;
        }

        public abstract bool IsInside(double x, double y);
    }
}

namespace VirtualLabAPI.Core.Numerics.Region1D
{
    [Serializable]
    public class SampledRegion1D : SampledRegionBase
    {
        public SampledRegion1D(ComplexAmplitude regionField) : base(regionField) { }

        public override bool IsInside(double x, double y) { return inside(x, 0, true); }
    }
}

namespace VirtualLabAPI.Core.Numerics.Region2D
{
    [Serializable]
    public class SampledRegion2D : SampledRegionBase
    {
        public SampledRegion2D(ComplexAmplitude regionField) : base(regionField) { }

        public override bool IsInside(double x, double y) { return inside(x, y, false); }
    }
}
