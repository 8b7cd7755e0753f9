// Stand-in for the host program's names of harmonic field components (VirtualLabAPI.Core.FieldRepresentations).
namespace VirtualLabAPI.Core.FieldRepresentations
{
    /// <summary>The electric and magnetic field components of a harmonic field.</summary>
    public enum HarmonicFieldComponents
    {
        Ex,
        Ey,
        Ez
    }
}
