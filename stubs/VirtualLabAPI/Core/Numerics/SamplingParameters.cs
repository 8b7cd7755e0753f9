// Stand-in for the host API's sampling of a field (VirtualLabAPI.Core.Numerics.SamplingParameters):
// number of sampling points and sampling distance; the diameter is their product.
using System;

namespace VirtualLabAPI.Core.Numerics
{
    [Serializable]
    public class SamplingParameters
    {
        public SamplingParameters() : this(new Vector(1, 1), new VectorD(1e-6, 1e-6)) { }

        public SamplingParameters(Vector samplingPoints, VectorD samplingDistance)
        {
            SamplingPoints = samplingPoints;
            SamplingDistance = samplingDistance;
        }

        public Vector SamplingPoints { get; set; }

        public VectorD SamplingDistance { get; set; }

        public double SamplingDistanceX
        {
            get { return SamplingDistance.X; }
            set { SamplingDistance = new VectorD(value, SamplingDistance.Y); }
        }

        public double SamplingDistanceY
        {
            get { return SamplingDistance.Y; }
            set { SamplingDistance = new VectorD(SamplingDistance.X, value); }
        }

        /// <summary>Size of the sampled window: points times distance.</summary>
        public VectorD Diameter { get { return new VectorD(SamplingPoints.X * SamplingDistance.X, SamplingPoints.Y * SamplingDistance.Y); } }
    }
}
