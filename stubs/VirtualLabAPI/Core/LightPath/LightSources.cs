// Stand-in for the host program's light sources (VirtualLabAPI.Core.LightPath light source elements and the
// VirtualLabAPI.Core.OpticalSystems source generators): a monochromatic plane wave given by two angles.
using System;
using VirtualLabAPI.Core.Numerics;
using VirtualLabAPI.Core.OpticalSystems;
using VirtualLabAPI.Core.OpticalSystems.BasicParameter;

namespace VirtualLabAPI.Core.OpticalSystems.BasicParameter
{
    /// <summary>Basic parameters of a source.</summary>
    [Serializable]
    public class BasicSourceParameters
    {
        /// <summary>Size of the source aperture (x, y).</summary>
        public VectorD ApertureSize { get; set; } = new VectorD(1e-3, 1e-3);
    }

    /// <summary>Spectral parameters of a source.</summary>
    [Serializable]
    public class PolychromaticSourceParameters
    {
        public bool IsPolychromatic { get; set; }
    }
}

namespace VirtualLabAPI.Core.OpticalSystems
{
    /// <summary>How the direction of a plane wave is given.</summary>
    public enum PlaneWaveDefinitionModes
    {
        /// <summary>Angles (radians) of the direction's projections onto the xz and yz planes against z.</summary>
        AngleInX_AngleInY,
        /// <summary>Polar angle θ (X) and azimuth φ (Y) in radians.</summary>
        SphericalAngles
    }

    /// <summary>Base of the source generators.</summary>
    [Serializable]
    public abstract class LightSourceGenerator
    {
        public double Wavelength { get; set; } = 532e-9;
        public BasicSourceParameters BasicParameter { get; set; } = new BasicSourceParameters();
        public PolychromaticSourceParameters PolychromaticSourceParameter { get; set; } = new PolychromaticSourceParameters();
        public VectorD ApertureSize { get { return BasicParameter.ApertureSize; } }
    }

    /// <summary>A plane wave; its direction is given by <see cref="AchromaticValue"/> in the mode <see cref="AchromaticType"/>.</summary>
    [Serializable]
    public class PlaneWaveGenerator : LightSourceGenerator
    {
        public PlaneWaveDefinitionModes AchromaticType { get; set; } = PlaneWaveDefinitionModes.AngleInX_AngleInY;
        public VectorD AchromaticValue { get; set; }

        /// <summary>The unit propagation direction (towards +z).</summary>
        public Vector3D GetDirection()
        {
            if (AchromaticType == PlaneWaveDefinitionModes.SphericalAngles)
                return new Vector3D(Math.Sin(AchromaticValue.X) * Math.Cos(AchromaticValue.Y), Math.Sin(AchromaticValue.X) * Math.Sin(AchromaticValue.Y), Math.Cos(AchromaticValue.X));
            return new Vector3D(Math.Tan(AchromaticValue.X), Math.Tan(AchromaticValue.Y), 1).Normalize();
        }
    }
}

namespace VirtualLabAPI.Core.LightPath
{
    /// <summary>A light path element holding a source generator.</summary>
    [Serializable]
    public class LightSourceWrapperNew : LightPathElement
    {
        public LightSourceWrapperNew(LightSourceGenerator generator)
        {
            LightSourceOPS = generator;
            DisplayTitleExtended = "Light Source";
        }

        public LightSourceGenerator LightSourceOPS { get; set; }
    }

    /// <summary>The plane wave light source element: a kind of <see cref="LightSourceWrapperNew"/> with a <see cref="PlaneWaveGenerator"/>.</summary>
    [Serializable]
    public class PlaneWaveLightSourceLPE : LightSourceWrapperNew
    {
        public PlaneWaveLightSourceLPE() : base(new PlaneWaveGenerator())
        {
            DisplayTitleExtended = "Plane Wave";
        }
    }
}
