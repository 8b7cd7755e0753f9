// Stand-in for the host program's optical media (VirtualLabAPI.Core.OpticalSystems): a medium gives the
// complex refractive index at a vacuum wavelength; a homogeneous medium takes it from its material.
using System;
using VirtualLabAPI.Core.Materials;
using VirtualLabAPI.Core.Numerics;

namespace VirtualLabAPI.Core.OpticalSystems
{
    /// <summary>An optical medium.</summary>
    [Serializable]
    public abstract class OpticalMedium
    {
        /// <summary>Complex refractive index at the vacuum wavelength [m].</summary>
        public abstract Complex GetComplexRefractiveIndex(double wavelength);

        public double GetRealRefractiveIndex(Vector3D position, double wavelength) { return GetComplexRefractiveIndex(wavelength).Re; }
    }

    /// <summary>A medium of one material everywhere.</summary>
    [Serializable]
    public class HomogeneousMedium : OpticalMedium
    {
        public HomogeneousMedium(StandardMaterial material) { BaseMaterial = material; }

        /// <summary>The material the medium is made of.</summary>
        public StandardMaterial BaseMaterial { get; set; }

        public override Complex GetComplexRefractiveIndex(double wavelength)
        {
            return new Complex(BaseMaterial.GetRefractiveIndex(wavelength), 0);
        }

        /// <summary>Real refractive index at the vacuum wavelength [m].</summary>
        public double GetRealRefractiveIndex(double wavelength) { return BaseMaterial.GetRefractiveIndex(wavelength); }

        /// <summary>The wavelengths the material data holds for.</summary>
        public PhysicalValueRange GetWavelengthRange()
        {
            return new PhysicalValueRange(BaseMaterial.MinimumWavelength, BaseMaterial.MaximumWavelength, PhysicalProperty.Length);
        }

        public object Clone() { return new HomogeneousMedium(BaseMaterial); }

        public override string ToString() => BaseMaterial?.Name ?? "Homogeneous Medium";
    }

    /// <summary>Where a spreadsheet-like object (operator, detector) is used; decides where it reports.</summary>
    public enum SpreadSheetObjectUsedIn
    {
        GuiCommunicationOnly,
        GuiAndLogging,
        Programming,
        SignalRegion
    }
}
