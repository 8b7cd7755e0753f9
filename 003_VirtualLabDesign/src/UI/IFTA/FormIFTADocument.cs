/*
 * Edit view for an IFTADocument, with one button that runs IFTA on it. The constructor decides
 * whether the form works on a clone or on the caller's instance. GetDocumentRef returns that
 * working instance and GetDocumentCopy returns a fresh clone of it. The default name and save
 * dialog filter come from IFTADocument's static values.
 */
using System;
using System.Windows.Forms;
using VirtualLab.Design.Core.IFTA;
using VirtualLabAPI.Core.Common;
using VirtualLabAPI.UI.BasicUI;

namespace VirtualLab.Design.UI.IFTA
{
    /// <summary>
    /// Represents the edit view for <see cref="IFTADocument"/> instances.
    /// </summary>
    public partial class FormIFTADocument : FormDocument
    {
        private IFTADocument _shownDocument;

        /// <summary>
        /// Initializes a new instance of the <see cref="FormIFTADocument"/>.
        /// </summary>
        public FormIFTADocument(IFTADocument document, bool duplicateDocument, string fileName, Form formMain) 
            : base(formMain, fileName)
        {
            // With duplicateDocument true, edits in this form leave the caller's document
            // untouched. The as-cast yields null if Clone returns another type.
            if (duplicateDocument)
            {
                _shownDocument = document.Clone() as IFTADocument;
            }
            else
            {
                _shownDocument = document;
            }

            InitializeComponent();

        }

        public IFTADocument ShownDocument
        {
            get { return _shownDocument; }
        }

        protected override string defaultDocumentName
        {
            get
            {
                return IFTADocument.DefaultDocumentName;
            }
        }

        protected override string saveDialogFilter
        {
            get { return IFTADocument.FileDialogFilterString; }
        }

        public override IDocument GetDocumentCopy()
        {
            // The caller gets a separate clone, so changing it cannot alter the document this form
            // shows.
            return ShownDocument.Clone() as IDocument;
        }

        public override IDocument GetDocumentRef()
        {
            return ShownDocument;
        }

        private void buttonStart_Click(object sender, EventArgs e)
        {
            // PerformIFTA runs synchronously on the UI thread, so the form stays blocked while the
            // hourglass cursor is shown.
            Globals.AccessFormMain.HourGlass(true);
            ShownDocument.PerformIFTA();
            Globals.AccessFormMain.HourGlass(false);
        }

    }
}
