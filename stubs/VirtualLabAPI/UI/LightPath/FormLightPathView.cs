// Stand-in for the host program's light path view (VirtualLabAPI.UI.LightPath): the window that
// shows a light path's elements on a canvas.
using System.Drawing;
using System.Windows.Forms;

namespace VirtualLabAPI.UI.LightPath
{
    public class FormLightPathView : Form
    {
        /// <summary>Canvas position of the first element of a light path.</summary>
        public static PointF LPE_Position_Start => new PointF(80, 100);
    }
}
