// Stand-in for the host program's session of its document explorer (VirtualLabAPI.Core.VirtualLabExplorer.VirtualLabSession).
namespace VirtualLabAPI.Core.VirtualLabExplorer
{
    /// <summary>The explorer session a document belongs to.</summary>
    public class VirtualLabSession
    {
    }
}
