// Stand-in for the host program's documents (VirtualLabAPI.Core.Common): the document interface and
// base classes, document types and filters, saving and loading by binary serialization, and the
// history of shown or opened documents with its selection dialog.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using System.Windows.Forms;
using VirtualLabAPI.Core.SupportFunctions;

namespace VirtualLabAPI.Core.Common
{
    /// <summary>A document of the host program.</summary>
    public interface IDocument
    {
        void Save(string fileName);
    }

    /// <summary>Kinds of documents.</summary>
    public enum DocumentType
    {
        Other,
        Image,
        IFTA_OPTIMIZATION,
        OptiSLangOptimization,
    }

    /// <summary>Document kinds for selections; several may be combined.</summary>
    [Flags]
    public enum DocumentFilter : long
    {
        ComplexAmplitude_Homogeneous = 1,
        ComplexAmplitude_Inhomogeneous = 2,
        C_ComplexAmplitude = ComplexAmplitude_Homogeneous | ComplexAmplitude_Inhomogeneous,
        C_ComplexAmplitudeTransmission = 4,
        C_FieldTracingDataDetector = 8,
        C_HarmonicFieldsSet = 16,
        DataArray1D_Complex = 32,
        DataArray1D_Real = 64,
        DataArray2D_Complex = 128,
        DataArray2D_Real = 256,
        RayDistribution = 512,
        OpticalSetup = 1024,
        ST_OPS_LIGHTPATH = OpticalSetup,
        Other = 2048,
    }

    /// <summary>Saving and loading of documents (binary serialization).</summary>
    public static class DocumentFile
    {
        public static void Save(object document, string fileName)
        {
            using (FileStream stream = File.Create(fileName))
                new BinaryFormatter().Serialize(stream, document);
        }

        public static T Load<T>(string fileName) where T : class
        {
            using (FileStream stream = File.OpenRead(fileName))
                return new BinaryFormatter().Deserialize(stream) as T;
        }

        /// <summary>The filter kinds a document belongs to, found from its type (or a base type) name.</summary>
        public static DocumentFilter FilterOf(object document)
        {
            for (Type type = document?.GetType(); type != null; type = type.BaseType)
            {
                switch (type.Name)
                {
                    case "Transmission": return DocumentFilter.C_ComplexAmplitudeTransmission;
                    case "ComplexAmplitude": return DocumentFilter.ComplexAmplitude_Homogeneous;
                    case "HarmonicFieldsSet": return DocumentFilter.C_HarmonicFieldsSet;
                    case "DataArray1D": return DocumentFilter.DataArray1D_Complex | DocumentFilter.DataArray1D_Real;
                    case "DataArray2D": return DocumentFilter.DataArray2D_Complex | DocumentFilter.DataArray2D_Real;
                    case "RayDistribution": return DocumentFilter.RayDistribution;
                    case "Lightpath": return DocumentFilter.OpticalSetup;
                }
            }
            return DocumentFilter.Other;
        }
    }

    /// <summary>Base of documents: saved by binary serialization, field by field.</summary>
    [Serializable]
    public abstract class Document : ManualSerialization, IDocument, ICloneable
    {
        protected Document() { }

        protected Document(SerializationInfo info, StreamingContext context) : base(info, context) { }

        public abstract string FileExtension { get; }

        public abstract DocumentType TypeOfDocument { get; }

        public virtual void Save(string fileName)
        {
            DocumentFile.Save(this, fileName);
        }

        public virtual object Clone()
        {
            return MemberwiseClone();
        }
    }

    /// <summary>Base of documents that are restored by deserialization.</summary>
    [Serializable]
    public abstract class DocumentBase : Document
    {
        protected DocumentBase() { }

        protected DocumentBase(SerializationInfo info, StreamingContext context) : base(info, context) { }
    }

    /// <summary>An image document: one bitmap, or the frames of an animation.</summary>
    [Serializable]
    public class ImageDocument : DocumentBase
    {
        public ImageDocument() { }

        protected ImageDocument(SerializationInfo info, StreamingContext context) : base(info, context) { }

        public List<System.Drawing.Bitmap> Frames { get; } = new List<System.Drawing.Bitmap>();

        public override string FileExtension { get { return "img"; } }

        public override DocumentType TypeOfDocument { get { return DocumentType.Image; } }

        public override string ToString()
        {
            return Frames.Count == 0 ? "no frames" : Frames.Count + " frame(s) of " + Frames[0].Width + " x " + Frames[0].Height + " pixels";
        }
    }

    /// <summary>Documents shown or opened, most recent first.</summary>
    public class DocumentHistory
    {
        readonly List<(object Document, string Name)> _entries = new List<(object, string)>();

        /// <summary>Enters a document (again) as the most recent one.</summary>
        public void Add(object document, string name)
        {
            _entries.RemoveAll(e => ReferenceEquals(e.Document, document));
            _entries.Insert(0, (document, name));
        }

        /// <summary>Documents of the given kinds, most recent first.</summary>
        public List<(object Document, string Name)> Entries(DocumentFilter types)
        {
            return _entries.Where(e => (DocumentFile.FilterOf(e.Document) & types) != 0).ToList();
        }

        /// <summary>The index-th most recent document of the given kinds, or null.</summary>
        public object GetLastDocument(int index = 0, DocumentFilter types = (DocumentFilter)(-1))
        {
            var entries = Entries(types);
            return index >= 0 && index < entries.Count ? entries[index].Document : null;
        }

        /// <summary>Lets the user pick a document of the given kinds in a dialog; null if cancelled or none.</summary>
        public object BrowseLastDocuments(DocumentFilter types, out int lastSelectedIndex, string title = "Select Document")
        {
            var entries = Entries(types);
            lastSelectedIndex = -1;
            if (entries.Count == 0)
            {
                Globals.DataDisplay.LogWarning("No document of the requested type is open.");
                return null;
            }
            using (var dialog = new FormSelectDocument(title, entries.Select(e => e.Name + " (" + e.Document.GetType().Name + ")")))
            {
                if (dialog.ShowDialog() != DialogResult.OK || dialog.SelectedIndex < 0)
                    return null;
                lastSelectedIndex = dialog.SelectedIndex;
                return entries[dialog.SelectedIndex].Document;
            }
        }
    }

    /// <summary>Dialog listing documents to pick one.</summary>
    public class FormSelectDocument : Form
    {
        public ListBox ListDocuments { get; } = new ListBox { Dock = DockStyle.Fill };

        public int SelectedIndex { get { return ListDocuments.SelectedIndex; } }

        public FormSelectDocument(string title, IEnumerable<string> names)
        {
            Text = title;
            Width = 400;
            Height = 300;
            StartPosition = FormStartPosition.CenterScreen;
            ListDocuments.Items.AddRange(names.ToArray());
            ListDocuments.SelectedIndex = 0;
            ListDocuments.DoubleClick += (s, e) => { DialogResult = DialogResult.OK; };
            var ok = new Button { Text = "OK", DialogResult = DialogResult.OK, Dock = DockStyle.Right };
            var cancel = new Button { Text = "Cancel", DialogResult = DialogResult.Cancel, Dock = DockStyle.Right };
            var buttons = new Panel { Dock = DockStyle.Bottom, Height = 30 };
            buttons.Controls.Add(ok);
            buttons.Controls.Add(cancel);
            Controls.Add(ListDocuments);
            Controls.Add(buttons);
            AcceptButton = ok;
            CancelButton = cancel;
        }
    }
}
