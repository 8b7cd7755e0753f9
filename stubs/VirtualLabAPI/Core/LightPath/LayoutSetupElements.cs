// Stand-in for the host program's light path elements and linkage types that a designed layout setup
// is built from (VirtualLabAPI.Core.LightPath): element kinds, channel kinds, linkages, the scanning
// source, the camera detector and the grating range analyzer.
using System;
using VirtualLabAPI.Core.Numerics;
using VirtualLabAPI.Core.OpticalSystems.BasicParameter;

namespace VirtualLabAPI.Core.OpticalSystems.BasicParameter
{
    /// <summary>Shape of an aperture.</summary>
    public enum eApertureShape { Rectangular, Square }
}

namespace VirtualLabAPI.Core.LightPath
{
    /// <summary>Kinds of light path elements.</summary>
    public enum ElementType { LightSource, Component, Detector }

    /// <summary>Kinds of output channels of a component: reflected or transmitted.</summary>
    public enum ChannelType { ReOut, TrOut }

    /// <summary>A link from an output channel of one element to the input of another.</summary>
    [Serializable]
    public class LPELinkage
    {
        public int FromIndex { get; set; }
        public string FromChannel { get; set; }
        public int ToIndex { get; set; }
    }

    /// <summary>The selection of Fourier transforms a detector may use.</summary>
    [Serializable]
    public class FourierTransformationSelection
    {
        public bool OnlyHomeomorphic { get; private set; }

        public static FourierTransformationSelection OnlyHomeomorphicFourierTransformations()
        {
            return new FourierTransformationSelection { OnlyHomeomorphic = true };
        }
    }

    /// <summary>An aperture: size and shape.</summary>
    [Serializable]
    public class SourceAperture
    {
        public VectorD Size { get; set; } = new VectorD(1e-3, 1e-3);
        public eApertureShape Shape { get; set; } = eApertureShape.Rectangular;
    }

    /// <summary>A source that scans the image points of a field of view, one plane wave per image point.</summary>
    [Serializable]
    public class ScanningSourceLPE : LightPathElement
    {
        public ScanningSourceLPE() { DisplayTitleExtended = "Scanning Source"; }

        public double WavelengthUserDefined { get; set; } = 532e-9;
        public SourceAperture ModeAperture { get; } = new SourceAperture();
        /// <summary>Number of image points in x and y.</summary>
        public Vector SamplingPointsUserDefined { get; set; } = new Vector(1, 1);
        /// <summary>Angle between neighbouring image points.</summary>
        public VectorD IncrementPerImagePoint { get; set; }
        public VectorD CentralDirection { get; set; }
        public bool DefineFieldOfView { get; set; }
        public VectorD FieldOfView { get; set; }
    }

    /// <summary>A camera detector: records the intensity in a window.</summary>
    [Serializable]
    public class CameraDetector : LightPathElement
    {
        public CameraDetector() { DisplayTitleExtended = "Camera Detector"; }

        public bool OverwriteFourierTransformationSelection { get; set; }
        public FourierTransformationSelection FourierTransformationSelection { get; set; }
        public InterpolationMethod Interpolation { get; set; } = InterpolationMethod.Linear;
        public VectorD WindowSize { get; set; }
        public bool ScaleWindowSize { get; set; } = true;
    }

    /// <summary>An analyzer that lists the gratings of a setup and the ranges they are hit in.</summary>
    [Serializable]
    public class GratingRangeAnalyzer : LightPathElement
    {
        public GratingRangeAnalyzer() { DisplayTitleExtended = "Grating Range Analyzer"; }
    }
}
