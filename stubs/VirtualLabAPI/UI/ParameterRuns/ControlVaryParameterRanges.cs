// Stand-in for the host program's parameter range editor (VirtualLabAPI.UI.ParameterRuns.ControlVaryParameterRanges):
// a grid of parameters with their vary flag, minimum, maximum and number of steps.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Windows.Forms;
using VirtualLabAPI.Core.ParameterExtraction;
using VirtualLabAPI.Core.ParameterRuns;
using VirtualLabAPI.UI.BasicUI;

namespace VirtualLabAPI.UI.ParameterRuns
{
    /// <summary>Edits which parameters vary and over which range.</summary>
    public class ControlVaryParameterRanges : UserControl
    {
        readonly DataGridView _grid = new DataGridView { Dock = DockStyle.Fill, AllowUserToAddRows = false, AllowUserToDeleteRows = false, RowHeadersVisible = false };
        List<VaryParameterData> _parameters = new List<VaryParameterData>();

        public ControlVaryParameterRanges()
        {
            _grid.Columns.Add(new DataGridViewTextBoxColumn { HeaderText = "Parameter", ReadOnly = true, AutoSizeMode = DataGridViewAutoSizeColumnMode.Fill });
            _grid.Columns.Add(new DataGridViewCheckBoxColumn { HeaderText = "Vary", Width = 40 });
            _grid.Columns.Add(new DataGridViewTextBoxColumn { HeaderText = "Min", Width = 70 });
            _grid.Columns.Add(new DataGridViewTextBoxColumn { HeaderText = "Max", Width = 70 });
            _grid.Columns.Add(new DataGridViewTextBoxColumn { HeaderText = "Steps", Width = 50 });
            _grid.CellValueChanged += grid_CellValueChanged;
            _grid.CurrentCellDirtyStateChanged += (s, e) => { if (_grid.IsCurrentCellDirty) _grid.CommitEdit(DataGridViewDataErrorContexts.Commit); };
            Controls.Add(_grid);
        }

        public bool ShowOnlyVariedParameters { get; set; }
        public ParameterRunMode UsageMode { get; set; }
        public ParameterVariationType UsedWithin { get; set; }

        /// <summary>The edited parameters (edits are written into these objects).</summary>
        public List<VaryParameterData> VaryParameters
        {
            get { return _parameters; }
            set
            {
                _parameters = value ?? new List<VaryParameterData>();
                _grid.Rows.Clear();
                foreach (VaryParameterData p in _parameters)
                    _grid.Rows.Add(p.ParameterInfo.Name, p.Vary, p.MinValue.ToString("G6", CultureInfo.InvariantCulture), p.MaxValue.ToString("G6", CultureInfo.InvariantCulture), p.Steps.ToString());
            }
        }

        public event EventHandler<ParameterRunDataChangedEventArgs> AfterEdit;

        void grid_CellValueChanged(object sender, DataGridViewCellEventArgs e)
        {
            if (e.RowIndex < 0 || e.RowIndex >= _parameters.Count)
                return;
            VaryParameterData p = _parameters[e.RowIndex];
            object value = _grid.Rows[e.RowIndex].Cells[e.ColumnIndex].Value;
            switch (e.ColumnIndex)
            {
                case 1: p.Vary = value is bool b && b; break;
                case 2: if (double.TryParse("" + value, NumberStyles.Float, CultureInfo.InvariantCulture, out double min)) p.MinValue = min; break;
                case 3: if (double.TryParse("" + value, NumberStyles.Float, CultureInfo.InvariantCulture, out double max)) p.MaxValue = max; break;
                case 4: if (int.TryParse("" + value, out int steps) && steps > 0) p.Steps = steps; break;
            }
            AfterEdit?.Invoke(this, new ParameterRunDataChangedEventArgs(p));
        }
    }
}
