// Stand-in for the host program's input of a two-component physical value (VirtualLabAPI.UI.BasicUI):
// a Windows Forms UserControl with a description and two PhysicalUnitTextBoxes for x and y.
using System;
using System.Drawing;
using System.Windows.Forms;
using VirtualLabAPI.Core.Numerics;

namespace VirtualLabAPI.UI.BasicUI
{
    public class ControlVectorD : UserControl
    {
        readonly Label _labelDescription = new Label();
        readonly Label _labelSeparator = new Label();
        readonly PhysicalUnitTextBox _boxX = new PhysicalUnitTextBox();
        readonly PhysicalUnitTextBox _boxY = new PhysicalUnitTextBox();
        int _sizeOfBoxes = 100;
        bool _useForExtension = true;

        public ControlVectorD()
        {
            _labelSeparator.TextAlign = ContentAlignment.MiddleCenter;
            _labelSeparator.Text = "×";
            _labelDescription.TextAlign = ContentAlignment.MiddleLeft;
            _boxX.ValueChanged += (s, e) => ValueChanged?.Invoke(this, EventArgs.Empty);
            _boxY.ValueChanged += (s, e) => ValueChanged?.Invoke(this, EventArgs.Empty);
            Controls.AddRange(new Control[] { _labelDescription, _boxX, _labelSeparator, _boxY });
        }

        /// <summary>Raised when x or y changes.</summary>
        public event EventHandler ValueChanged;

        public string Description
        {
            get { return _labelDescription.Text; }
            set { _labelDescription.Text = value; }
        }

        public VectorD VectorD
        {
            get { return new VectorD(_boxX.DoubleValue, _boxY.DoubleValue); }
            set { _boxX.DoubleValue = value.X; _boxY.DoubleValue = value.Y; }
        }

        public PhysicalProperty PhysicalProperty
        {
            get { return _boxX.PhysicalProperty; }
            set { _boxX.PhysicalProperty = _boxY.PhysicalProperty = value; }
        }

        /// <summary>Lower limit of both components.</summary>
        public double MinimumValue
        {
            get { return _boxX.MinimumDouble; }
            set { _boxX.MinimumDouble = _boxY.MinimumDouble = value; }
        }

        public bool MinimumValueIsAllowed
        {
            get { return _boxX.MinimumValueIsAllowed; }
            set { _boxX.MinimumValueIsAllowed = _boxY.MinimumValueIsAllowed = value; }
        }

        /// <summary>True shows the value as an extension "x × y", false as a position "x ; y".</summary>
        public bool UseForExtension
        {
            get { return _useForExtension; }
            set { _useForExtension = value; _labelSeparator.Text = value ? "×" : ";"; }
        }

        public int SizeOfPhysicalUnitTextBoxes
        {
            get { return _sizeOfBoxes; }
            set { _sizeOfBoxes = value; PerformLayout(); }
        }

        protected override void OnLayout(LayoutEventArgs e)
        {
            base.OnLayout(e);
            int h = Math.Max(ClientSize.Height, 20);
            int xY = ClientSize.Width - _sizeOfBoxes;
            _boxY.SetBounds(xY, 0, _sizeOfBoxes, 24);
            _labelSeparator.SetBounds(xY - 16, 0, 16, 24);
            _boxX.SetBounds(xY - 16 - _sizeOfBoxes, 0, _sizeOfBoxes, 24);
            _labelDescription.SetBounds(0, 0, Math.Max(0, xY - 16 - _sizeOfBoxes - 4), h);
        }
    }
}
