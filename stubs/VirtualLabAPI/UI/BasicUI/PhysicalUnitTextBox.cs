// Stand-in for the host program's input box for a physical value (VirtualLabAPI.UI.BasicUI): a
// Windows Forms UserControl around a TextBox that shows the value with its unit, reads typed values
// with or without a unit, and takes only values within its limits.
using System;
using System.Drawing;
using System.Globalization;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using VirtualLabAPI.Core.Numerics;

namespace VirtualLabAPI.UI.BasicUI
{
    public class PhysicalUnitTextBox : UserControl
    {
        readonly TextBox _textBox = new TextBox();
        double _value;
        bool _settingText;
        Color _textboxBackColor = SystemColors.Window;
        PhysicalProperty _physicalProperty = PhysicalProperty.Length;

        public PhysicalUnitTextBox()
        {
            _textBox.Dock = DockStyle.Fill;
            _textBox.TextChanged += (s, e) => { if (!_settingText) commitText(); };
            _textBox.Leave += (s, e) => showValue();
            Controls.Add(_textBox);
            showValue();
        }

        /// <summary>Raised when the value changes, by the user or by code.</summary>
        public event EventHandler ValueChanged;

        public PhysicalProperty PhysicalProperty
        {
            get { return _physicalProperty; }
            set { _physicalProperty = value; showValue(); }
        }

        public double MinimumDouble { get; set; } = double.NegativeInfinity;
        public double MaximumDouble { get; set; } = double.PositiveInfinity;
        public bool MinimumValueIsAllowed { get; set; } = true;
        public bool MaximumValueIsAllowed { get; set; } = true;
        public int MinimumInteger { get; set; } = int.MinValue;
        public int MaximumInteger { get; set; } = int.MaxValue;
        public bool RestrictToIntegerValue { get; set; }
        public bool UseNumericUpDown { get; set; }

        public Color TextboxBackColor
        {
            get { return _textboxBackColor; }
            set { _textboxBackColor = value; _textBox.BackColor = value; }
        }

        /// <summary>The value in SI units (radians for angles).</summary>
        public double DoubleValue
        {
            get { return _value; }
            set
            {
                bool changed = value != _value;
                _value = value;
                showValue();
                if (changed)
                    ValueChanged?.Invoke(this, EventArgs.Empty);
            }
        }

        public int IntegerValue
        {
            get { return (int)Math.Round(_value); }
            set { DoubleValue = value; }
        }

        bool isWithinLimits(double value)
        {
            if (double.IsNaN(value) || value < MinimumDouble || value > MaximumDouble)
                return false;
            if ((value == MinimumDouble && !MinimumValueIsAllowed) || (value == MaximumDouble && !MaximumValueIsAllowed))
                return false;
            return !RestrictToIntegerValue || (value == Math.Round(value) && value >= MinimumInteger && value <= MaximumInteger);
        }

        // A typed text that reads as a value within the limits becomes the value; any other text
        // is marked and left uncommitted until the box is left, which shows the value again.
        void commitText()
        {
            double value;
            if (tryParse(_textBox.Text, out value) && isWithinLimits(value))
            {
                _textBox.BackColor = _textboxBackColor;
                if (value != _value)
                {
                    _value = value;
                    ValueChanged?.Invoke(this, EventArgs.Empty);
                }
            }
            else
                _textBox.BackColor = Color.MistyRose;
        }

        void showValue()
        {
            _settingText = true;
            _textBox.Text = format(_value);
            _textBox.BackColor = _textboxBackColor;
            _settingText = false;
        }

        string format(double value)
        {
            CultureInfo c = CultureInfo.InvariantCulture;
            if (PhysicalProperty == PhysicalProperty.Angle)
                return (value * 180 / Math.PI).ToString("0.########", c) + " °";
            if (PhysicalProperty == PhysicalProperty.Length)
            {
                string unit = lengthUnit(value);
                return (value / unitFactor(unit)).ToString("G10", c) + " " + unit;
            }
            return value.ToString(RestrictToIntegerValue ? "0" : "G10", c);
        }

        static string lengthUnit(double value)
        {
            double a = Math.Abs(value);
            return a == 0 || a >= 1 ? (a == 0 ? "mm" : "m") : a >= 1e-3 ? "mm" : a >= 1e-6 ? "µm" : "nm";
        }

        double unitFactor(string unit)
        {
            switch (unit)
            {
                case "km": return 1e3;
                case "m": return 1;
                case "cm": return 1e-2;
                case "mm": return 1e-3;
                case "µm": case "um": return 1e-6;
                case "nm": return 1e-9;
                case "pm": return 1e-12;
                case "°": case "deg": return Math.PI / 180;
                case "rad": return 1;
                case "mrad": return 1e-3;
                case "%": return 1e-2;
                default: return double.NaN;
            }
        }

        // Reads "number [unit]". Without a unit, a length is taken in the unit shown for the current
        // value and an angle in degrees.
        bool tryParse(string text, out double value)
        {
            value = double.NaN;
            Match m = Regex.Match(text.Trim(), @"^([-+]?[0-9]*\.?[0-9]+(?:[eE][-+]?[0-9]+)?)\s*(\S*)$");
            double number;
            if (!m.Success || !double.TryParse(m.Groups[1].Value, NumberStyles.Float, CultureInfo.InvariantCulture, out number))
                return false;
            string unit = m.Groups[2].Value;
            if (unit == "")
                unit = PhysicalProperty == PhysicalProperty.Length ? lengthUnit(_value) : PhysicalProperty == PhysicalProperty.Angle ? "°" : "";
            string units = PhysicalProperty == PhysicalProperty.Length ? " km m cm mm µm um nm pm "
                : PhysicalProperty == PhysicalProperty.Angle ? " ° deg rad mrad " : "  % ";
            bool unitFits = units.Contains(" " + unit + " ");
            if (!unitFits)
                return false;
            value = unit == "" ? number : number * unitFactor(unit);
            return true;
        }
    }
}
