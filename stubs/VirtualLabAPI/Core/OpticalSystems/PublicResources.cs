// Stand-in for the host program's ready-made catalog media (VirtualLabAPI.Core.OpticalSystems): each
// call gives a new medium of the catalog material.
using VirtualLabAPI.Core.Materials;

namespace VirtualLabAPI.Core.OpticalSystems
{
    public static class PublicResources
    {
        public static HomogeneousMedium Medium_StandardAir => new HomogeneousMedium(StandardMaterial.FromCatalog("Standard Air"));

        public static HomogeneousMedium Medium_S_LAH79 => new HomogeneousMedium(StandardMaterial.FromCatalog("S-LAH79"));
    }
}
