// Stand-in for the host program's document window (VirtualLabAPI.UI.BasicUI.FormDocument) and its help chapter
// (HelpSection): a plain Windows Forms window that shows one document.
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using VirtualLabAPI.Core.Common;

namespace VirtualLabAPI.UI.BasicUI
{
    /// <summary>A window of the host program that shows and edits one document.</summary>
    public abstract class FormDocument : Form
    {
        /// <summary>True: saving offers the host's default file filter instead of <see cref="saveDialogFilter"/>.</summary>
        protected bool useDefaultSaveDialogFilter;

        /// <summary>Designer support only.</summary>
        protected FormDocument() { }

        /// <summary>A document window of the main window <paramref name="formMain"/>, titled by the file name or the default document name.</summary>
        protected FormDocument(Form formMain, string fileName)
        {
            Text = string.IsNullOrEmpty(fileName) ? defaultDocumentName : Path.GetFileName(fileName);
        }

        /// <summary>Height of the client area (the designers set it).</summary>
        public int ClientHeight
        {
            get { return ClientSize.Height; }
            set { ClientSize = new Size(ClientSize.Width, value); }
        }

        /// <summary>Width of the client area (the designers set it).</summary>
        public int ClientWidth
        {
            get { return ClientSize.Width; }
            set { ClientSize = new Size(value, ClientSize.Height); }
        }

        /// <summary>The help chapter of the window.</summary>
        public virtual HelpSection HelpChapter
        {
            get { return new HelpSection(defaultDocumentName, ""); }
        }

        /// <summary>An independent copy of the shown document.</summary>
        public abstract IDocument GetDocumentCopy();

        /// <summary>The shown document itself.</summary>
        public abstract IDocument GetDocumentRef();

        /// <summary>Name of a new document of this window.</summary>
        protected virtual string defaultDocumentName
        {
            get { return "Document"; }
        }

        /// <summary>File filter of the save dialog.</summary>
        protected virtual string saveDialogFilter
        {
            get { return "All files (*.*) | *.*"; }
        }
    }

    /// <summary>A chapter of the host's help: its title and its topic id.</summary>
    public class HelpSection
    {
        public HelpSection(string title, string topicId) { }
    }
}
