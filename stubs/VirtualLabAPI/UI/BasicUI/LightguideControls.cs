// Stand-in for the host program's basic controls used by the lightguide design form (VirtualLabAPI.UI.BasicUI): a
// grid with tool tips, a validity message box, a folder chooser and a button that sets a data object.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using VirtualLabAPI.Core.Common;
using VirtualLabAPI.Core.Numerics;

namespace VirtualLabAPI.UI.BasicUI
{
    /// <summary>The host's grid with tool tips.</summary>
    public class ToolTipFlexGrid : C1.Win.C1FlexGrid.C1FlexGrid
    {
        public object CustomMergeColumn { get; set; }
        public int ReferenceColumn { get; set; }
    }

    /// <summary>Shows whether the messages of a check contain an error ("OK", or the first message; all in the tool tip).</summary>
    public class ControlValidityMessages : UserControl
    {
        readonly Label _label = new Label { Dock = DockStyle.Fill, TextAlign = ContentAlignment.MiddleLeft, AutoEllipsis = true };
        readonly ToolTip _toolTip = new ToolTip();
        List<ConsistenyErrorOrWarning> _messages = new List<ConsistenyErrorOrWarning>();

        public ControlValidityMessages()
        {
            Controls.Add(_label);
            Messages = new List<ConsistenyErrorOrWarning>();
        }

        public string Description { get; set; } = "";

        /// <summary>True if no message is an error.</summary>
        public bool IsValid { get { return !_messages.Any(m => m.IsError); } }

        public List<ConsistenyErrorOrWarning> Messages
        {
            get { return _messages; }
            set
            {
                _messages = value ?? new List<ConsistenyErrorOrWarning>();
                _label.Text = _messages.Count == 0 ? "OK" : (IsValid ? "Warning" : "Error");
                _label.ForeColor = IsValid ? (_messages.Count == 0 ? Color.DarkGreen : Color.DarkOrange) : Color.Red;
                _toolTip.SetToolTip(_label, string.Join("\n", _messages.Select(m => m.ToString())));
            }
        }
    }

    /// <summary>A folder text box with a browse button.</summary>
    public class ControlDefineFolder : UserControl
    {
        readonly Label _label = new Label { Dock = DockStyle.Left, AutoSize = true, TextAlign = ContentAlignment.MiddleLeft };
        readonly TextBox _textBox = new TextBox { Dock = DockStyle.Fill };
        readonly Button _browse = new Button { Text = "...", Dock = DockStyle.Right, Width = 30 };

        public ControlDefineFolder()
        {
            Controls.Add(_textBox);
            Controls.Add(_browse);
            Controls.Add(_label);
            _textBox.Leave += (s, e) => Folder = _textBox.Text;
            _browse.Click += (s, e) =>
            {
                using (FolderBrowserDialog dialog = new FolderBrowserDialog { SelectedPath = Folder })
                    if (dialog.ShowDialog(this) == DialogResult.OK)
                        Folder = dialog.SelectedPath;
            };
        }

        public string DescriptionOfPath { get { return _label.Text; } set { _label.Text = value; } }
        public int LeftPositionFolderControl { get; set; }

        public string Folder
        {
            get { return _textBox.Text; }
            set
            {
                bool changed = _textBox.Text != (value ?? "");
                _textBox.Text = value ?? "";
                if (changed)
                    FolderChanged?.Invoke(this, EventArgs.Empty);
            }
        }

        public event EventHandler FolderChanged;
    }

    /// <summary>Event data of a document chosen among the open ones.</summary>
    public class DocumentWindowEventArgs : EventArgs
    {
        public DocumentWindowEventArgs(object document) { }
    }

    /// <summary>A button that lets the user choose a data object of a type among the open documents.</summary>
    public class ButtonSetDataObject : Button
    {
        public bool EnableImportFromFile { get; set; }
        public bool EnableLoadFromFile { get; set; }
        public bool EnableSelectFromDocuments { get; set; } = true;
        public string ImportSource { get; set; }
        public PhysicalMeaningType PhysicalMeaningForImport { get; set; }
        public object Restrictions { get; set; }
        public string TypeDescription { get; set; } = "Document";
        public DocumentFilter TypeOfDataObject { get; set; }
        /// <summary>The chosen data object (null before a choice).</summary>
        public object DataObject { get; private set; }

        public event EventHandler<DocumentWindowEventArgs> GotNewDataObject;

        protected override void OnClick(EventArgs e)
        {
            base.OnClick(e);
            object selected = null;
            if (EnableSelectFromDocuments)
                selected = Globals.ActiveDocumentHistory.BrowseLastDocuments(TypeOfDataObject, out int index, "Select " + TypeDescription);
            if (selected == null && EnableLoadFromFile)
            {
                using (OpenFileDialog dialog = new OpenFileDialog { Title = "Load " + TypeDescription })
                    if (dialog.ShowDialog(this) == DialogResult.OK)
                        selected = DocumentFile.Load<object>(dialog.FileName);
            }
            if (selected != null)
            {
                DataObject = selected;
                GotNewDataObject?.Invoke(this, new DocumentWindowEventArgs(selected));
            }
        }
    }

    /// <summary>Event data of an edit of parameter run data.</summary>
    public class ParameterRunDataChangedEventArgs : EventArgs
    {
        public ParameterRunDataChangedEventArgs(object data) { }
    }
}
