// Stand-in for the host program's optical interfaces (VirtualLabAPI.Core.OpticalSystems): interfaces given by a
// profile height z = h(x, y) (plane, binary grating), and the base of spatially varying boundary responses.
using System;
using VirtualLabAPI.Core.Coating;
using VirtualLabAPI.Core.Numerics;

namespace VirtualLabAPI.Core.OpticalSystems
{
    /// <summary>An interface between two media, optionally coated.</summary>
    [Serializable]
    public abstract class OpticalInterface
    {
        public CoatingBase Coating { get; set; }
        public CoatingOrientation CoatingOrientation { get; set; }
        public string Name { get; set; } = "Interface";
        /// <summary>The area (centred on the origin) the interface is defined on.</summary>
        public InterfaceDefinitionArea DefinitionArea { get; set; } = new InterfaceDefinitionArea();
        public double DefinitionArea_Size_X => DefinitionArea.Size.X;
        public double DefinitionArea_Size_Y => DefinitionArea.Size.Y;
        public virtual OpticalInterface Clone()
        {
            OpticalInterface copy = (OpticalInterface)MemberwiseClone();
            copy.DefinitionArea = new InterfaceDefinitionArea { Size = DefinitionArea.Size };
            return copy;
        }
    }

    [Serializable]
    public class InterfaceDefinitionArea
    {
        public VectorD Size { get; set; } = new VectorD(0.05, 0.05);
    }

    /// <summary>An interface given by its height profile; the medium before lies below the profile (z &lt; h).</summary>
    [Serializable]
    public abstract class ProfileHeightInterface : OpticalInterface
    {
        /// <summary>Profile height h at the lateral position [m].</summary>
        public abstract double ProfileHeight(VectorD position);

        /// <summary>Unit normal (pointing to +z) from the numerical gradient of the profile.</summary>
        public virtual Vector3D CalculateNormalVector(VectorD position)
        {
            const double d = 1e-9;
            double dx = (ProfileHeight(position + new VectorD(d, 0)) - ProfileHeight(position - new VectorD(d, 0))) / (2 * d);
            double dy = (ProfileHeight(position + new VectorD(0, d)) - ProfileHeight(position - new VectorD(0, d))) / (2 * d);
            return new Vector3D(-dx, -dy, 1).Normalize();
        }
    }

    /// <summary>The plane z = 0.</summary>
    [Serializable]
    public class PlaneInterface : ProfileHeightInterface
    {
        public override double ProfileHeight(VectorD position) => 0;
        public override Vector3D CalculateNormalVector(VectorD position) => Vector3D.UnitVectorZ;
    }

    /// <summary>A binary (lamellar) grating profile in x: height Height on the ridge (fill factor of the period centred at x = 0), 0 in the groove.</summary>
    [Serializable]
    public class BinaryGratingInterface : ProfileHeightInterface
    {
        public BinaryGratingInterface(double period, double height, double fillFactor)
        {
            Period = period; Height = height; FillFactor = fillFactor;
        }

        public double Period { get; set; }
        public double Height { get; set; }
        public double FillFactor { get; set; }

        public override double ProfileHeight(VectorD position)
        {
            double f = position.X / Period - Math.Floor(position.X / Period + 0.5); // in [-0.5, 0.5)
            return Math.Abs(f) < FillFactor / 2 ? Height : 0;
        }
    }

    /// <summary>A spatially varying complex response (transmission) of a boundary.</summary>
    [Serializable]
    public abstract class BoundaryResponseBase
    {
        /// <summary>Complex factor at the lateral position for the vacuum wavelength.</summary>
        public abstract Complex GetLocalBoundaryResponse(VectorD position, double wavelength);
    }
}
