// Stand-in for the commercial grid control C1.Win.C1FlexGrid.C1FlexGrid: a plain Windows Forms control (a details
// list view) with columns from a ColumnInfo string, a fixed header row and named cells.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Text.RegularExpressions;
using System.Windows.Forms;

namespace C1.Win.C1FlexGrid
{
    /// <summary>A grid row; cells are addressed by column name.</summary>
    public class Row
    {
        readonly C1FlexGrid _grid;
        readonly Dictionary<string, object> _cells = new Dictionary<string, object>();

        internal Row(C1FlexGrid grid) { _grid = grid; }

        public object this[string columnName]
        {
            get { return _cells.TryGetValue(columnName, out object value) ? value : null; }
            set
            {
                if (!_grid.ColumnNames.Contains(columnName))
                    throw new ArgumentException("The grid has no column \"" + columnName + "\".");
                _cells[columnName] = value;
                _grid.RefreshView();
            }
        }
    }

    /// <summary>The rows of a grid, the fixed header row (index 0) included.</summary>
    public class RowCollection
    {
        readonly C1FlexGrid _grid;
        internal readonly List<Row> Items = new List<Row>();

        internal RowCollection(C1FlexGrid grid)
        {
            _grid = grid;
            Items.Add(new Row(grid));
        }

        /// <summary>
        /// Only stored here; in C1FlexGrid it sets the default row height.
        /// </summary>
        public int DefaultSize { get; set; } = 17;

        /// <summary>Number of rows (header included); setting it removes or adds rows at the end.</summary>
        public int Count
        {
            get { return Items.Count; }
            set
            {
                value = Math.Max(1, value);
                while (Items.Count > value) Items.RemoveAt(Items.Count - 1);
                while (Items.Count < value) Items.Add(new Row(_grid));
                _grid.RefreshView();
            }
        }

        public Row this[int index] { get { return Items[index]; } }

        public Row Add()
        {
            Row row = new Row(_grid);
            Items.Add(row);
            _grid.RefreshView();
            return row;
        }
    }

    /// <summary>The grid control.</summary>
    public class C1FlexGrid : UserControl, ISupportInitialize
    {
        readonly ListView _view = new ListView { View = View.Details, FullRowSelect = true, HideSelection = false, MultiSelect = false, Dock = DockStyle.Fill };
        string _columnInfo = "";
        int _updateLevel;

        public C1FlexGrid()
        {
            Rows = new RowCollection(this);
            Controls.Add(_view);
            _view.DoubleClick += (s, e) => OnDoubleClick(e);
            _view.Click += (s, e) => OnClick(e);
        }

        public RowCollection Rows { get; private set; }
        internal List<string> ColumnNames { get; } = new List<string>();
        /// <summary>
        /// These three flags are only stored here. In C1FlexGrid they let the user edit cells,
        /// paste into the grid and stretch the last column to the grid width; this stub's list view
        /// allows none of that.
        /// </summary>
        public bool AllowEditing { get; set; }
        public bool AllowPaste { get; set; }
        public bool ExtendLastCol { get; set; }

        /// <summary>Column layout: "count,fixedRows,…,Columns:0{Width:w;Name:"n";Caption:"c";}\t1{…}".</summary>
        public string ColumnInfo
        {
            get { return _columnInfo; }
            set
            {
                _columnInfo = value ?? "";
                ColumnNames.Clear();
                _view.Columns.Clear();
                foreach (Match m in Regex.Matches(_columnInfo, @"\d+\{([^}]*)\}"))
                {
                    string name = Regex.Match(m.Groups[1].Value, "Name:\"([^\"]*)\"").Groups[1].Value;
                    string caption = Regex.Match(m.Groups[1].Value, "Caption:\"([^\"]*)\"").Groups[1].Value;
                    Match width = Regex.Match(m.Groups[1].Value, @"Width:(\d+)");
                    ColumnNames.Add(name);
                    _view.Columns.Add(caption == "" ? name : caption, width.Success ? int.Parse(width.Groups[1].Value) : 90);
                }
                RefreshView();
            }
        }

        /// <summary>Selected row (1 for the first row below the header), -1 for none.</summary>
        public int RowSel
        {
            get { return _view.SelectedIndices.Count == 0 ? -1 : _view.SelectedIndices[0] + 1; }
            set
            {
                _view.SelectedIndices.Clear();
                if (value >= 1 && value <= _view.Items.Count)
                    _view.Items[value - 1].Selected = true;
            }
        }

        public void BeginUpdate() { _updateLevel++; }

        public void EndUpdate()
        {
            _updateLevel = Math.Max(0, _updateLevel - 1);
            RefreshView();
        }

        public void BeginInit() { BeginUpdate(); }

        public void EndInit() { EndUpdate(); }

        internal void RefreshView()
        {
            if (_updateLevel > 0)
                return;
            int selected = RowSel;
            _view.BeginUpdate();
            _view.Items.Clear();
            foreach (Row row in Rows.Items.Skip(1))
            {
                string[] cells = ColumnNames.Select(c => row[c]?.ToString() ?? "").ToArray();
                _view.Items.Add(new ListViewItem(cells.Length == 0 ? new[] { "" } : cells));
            }
            _view.EndUpdate();
            RowSel = selected;
        }
    }
}
