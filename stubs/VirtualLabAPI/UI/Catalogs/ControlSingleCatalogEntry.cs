// Stand-in for the host program's catalog picker (VirtualLabAPI.UI.Catalogs): a Windows Forms
// UserControl with a caption and a drop-down of the catalog entries its filter allows.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using VirtualLabAPI.Core.Materials;
using VirtualLabAPI.Core.OpticalSystems;

namespace VirtualLabAPI.UI.Catalogs
{
    /// <summary>Chooses which catalog entries a picker offers.</summary>
    public class CatalogFilter
    {
        readonly Func<IEnumerable<object>> _entries;

        CatalogFilter(Func<IEnumerable<object>> entries) { _entries = entries; }

        /// <summary>The homogeneous media of the material catalog.</summary>
        public static readonly CatalogFilter HomogeneousMediumFilter =
            new CatalogFilter(() => StandardMaterial.Catalog.Select(m => (object)new HomogeneousMedium(m)));

        /// <summary>New instances of the entries the filter allows.</summary>
        public IEnumerable<object> CreateEntries() => _entries();
    }

    public class ControlSingleCatalogEntry : UserControl
    {
        readonly GroupBox _groupBox = new GroupBox();
        readonly ComboBox _comboBox = new ComboBox();
        CatalogFilter _filter;
        object _catalogEntry;
        bool _updating;

        public ControlSingleCatalogEntry()
        {
            _comboBox.DropDownStyle = ComboBoxStyle.DropDownList;
            _comboBox.SelectedIndexChanged += (s, e) => comboBoxSelectionChanged();
            _groupBox.Dock = DockStyle.Fill;
            _groupBox.Controls.Add(_comboBox);
            Controls.Add(_groupBox);
        }

        /// <summary>Raised when the chosen entry changes, by the user or by code.</summary>
        public event EventHandler CatalogEntryChanged;

        public string Caption
        {
            get { return _groupBox.Text; }
            set { _groupBox.Text = value; }
        }

        public bool EnableEdit { get; set; }
        public bool EnableLoad { get; set; }
        public bool EnableView { get; set; }

        /// <summary>Which entries the drop-down offers.</summary>
        public CatalogFilter Filter
        {
            get { return _filter; }
            set { _filter = value; fillList(); }
        }

        /// <summary>The chosen entry. An entry set by code is shown under its name.</summary>
        public object CatalogEntry
        {
            get { return _catalogEntry; }
            set
            {
                bool changed = !ReferenceEquals(value, _catalogEntry);
                _catalogEntry = value;
                fillList();
                if (changed)
                    CatalogEntryChanged?.Invoke(this, EventArgs.Empty);
            }
        }

        // Lists the filter's entries; the current entry stands in for the catalog entry of the same
        // name (or is added) so that the list shows it as chosen.
        void fillList()
        {
            _updating = true;
            List<object> entries = _filter == null ? new List<object>() : _filter.CreateEntries().ToList();
            int index = -1;
            if (_catalogEntry != null)
            {
                index = entries.FindIndex(e => e.ToString() == _catalogEntry.ToString());
                if (index < 0)
                {
                    entries.Add(_catalogEntry);
                    index = entries.Count - 1;
                }
                else
                    entries[index] = _catalogEntry;
            }
            _comboBox.Items.Clear();
            _comboBox.Items.AddRange(entries.ToArray());
            _comboBox.SelectedIndex = index;
            _updating = false;
        }

        protected override void OnLayout(LayoutEventArgs e)
        {
            base.OnLayout(e);
            _comboBox.SetBounds(10, 20, System.Math.Max(50, ClientSize.Width - 20), 24);
        }

        void comboBoxSelectionChanged()
        {
            if (_updating || _comboBox.SelectedItem == null || ReferenceEquals(_comboBox.SelectedItem, _catalogEntry))
                return;
            _catalogEntry = _comboBox.SelectedItem;
            CatalogEntryChanged?.Invoke(this, EventArgs.Empty);
        }
    }
}
