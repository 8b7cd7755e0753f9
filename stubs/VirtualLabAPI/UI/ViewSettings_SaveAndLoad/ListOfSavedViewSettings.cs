// Stand-in for the host program's saved view settings (VirtualLabAPI.UI.ViewSettings_SaveAndLoad):
// the settings a document view is opened with.
using System.Collections.Generic;

namespace VirtualLabAPI.UI.ViewSettings_SaveAndLoad
{
    /// <summary>Saved settings of document views.</summary>
    public class ListOfSavedViewSettings : List<string>
    {
    }
}
