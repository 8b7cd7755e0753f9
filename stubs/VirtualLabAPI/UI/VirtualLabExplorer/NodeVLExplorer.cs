// Stand-in for the host program's document explorer tree node (VirtualLabAPI.UI.VirtualLabExplorer.NodeVLExplorer).
using VirtualLabAPI.Core.Common;

namespace VirtualLabAPI.UI.VirtualLabExplorer
{
    /// <summary>The explorer's tree node of a document.</summary>
    public class NodeVLExplorer : System.Windows.Forms.TreeNode
    {
        public NodeVLExplorer(IDocument document) : base(document.GetType().Name)
        {
            Document = document;
        }

        /// <summary>The document the node stands for.</summary>
        public IDocument Document { get; }
    }
}
