// Stand-in for the host program's input dialogs (VirtualLabAPI.UI.BasicUI.FormInputVariable,
// FormInputComplex): real Windows Forms dialogs that read a number, check it, and keep it on OK.
using System;
using System.Drawing;
using System.Globalization;
using System.Windows.Forms;
using VirtualLabAPI.Core.Numerics;

namespace VirtualLabAPI.UI.BasicUI
{
    /// <summary>Input dialog with labelled text boxes, an error line, OK and Cancel.</summary>
    public abstract class FormInputBase : Form
    {
        protected readonly Label _labelError = new Label { AutoSize = true, ForeColor = Color.Red, Location = new Point(10, 70) };

        public Button ButtonOK { get; } = new Button { Text = "OK", Location = new Point(150, 95) };

        public Button ButtonCancel { get; } = new Button { Text = "Cancel", DialogResult = DialogResult.Cancel, Location = new Point(235, 95) };

        /// <summary>The message of the last rejected input.</summary>
        public string ErrorMessage { get { return _labelError.Text; } }

        protected FormInputBase(string caption)
        {
            Text = caption;
            ClientSize = new Size(320, 130);
            FormBorderStyle = FormBorderStyle.FixedDialog;
            StartPosition = FormStartPosition.CenterScreen;
            MinimizeBox = MaximizeBox = false;
            Controls.AddRange(new Control[] { _labelError, ButtonOK, ButtonCancel });
            AcceptButton = ButtonOK;
            CancelButton = ButtonCancel;
            ButtonOK.Click += (s, e) =>
            {
                string error = Accept();
                _labelError.Text = error ?? "";
                if (error == null)
                    DialogResult = DialogResult.OK;
            };
        }

        protected TextBox AddInput(string label, string value, int row)
        {
            Controls.Add(new Label { Text = label, Location = new Point(10, 13 + 28 * row), AutoSize = true });
            var box = new TextBox { Text = value, Location = new Point(120, 10 + 28 * row), Width = 190 };
            Controls.Add(box);
            return box;
        }

        protected static bool TryParse(string text, out double value)
        {
            return double.TryParse(text, NumberStyles.Float, CultureInfo.CurrentCulture, out value)
                || double.TryParse(text, NumberStyles.Float, CultureInfo.InvariantCulture, out value);
        }

        /// <summary>Reads the input; returns an error message, or null if accepted.</summary>
        protected abstract string Accept();
    }

    /// <summary>Dialog for a real or integer value within limits.</summary>
    public class FormInputVariable : FormInputBase
    {
        public TextBox TextBoxValue { get; }

        public double MinInputDoubleValue { get; set; } = double.NegativeInfinity;

        public double MaxInputDoubleValue { get; set; } = double.PositiveInfinity;

        public bool RestrictToIntegerValue { get; set; }

        public double DoubleInput { get; private set; }

        public int IntInput { get; private set; }

        public FormInputVariable(string caption, string name, double defaultValue, PhysicalProperty physicalProperty = PhysicalProperty.None) : base(caption)
        {
            string unit = physicalProperty == PhysicalProperty.None || physicalProperty == PhysicalProperty.UnknownUnit ? "" : " (" + physicalProperty + ", SI)";
            TextBoxValue = AddInput(name + unit, defaultValue.ToString("R", CultureInfo.CurrentCulture), 0);
            DoubleInput = defaultValue;
            IntInput = (int)defaultValue;
        }

        protected override string Accept()
        {
            if (!TryParse(TextBoxValue.Text, out double value) || double.IsNaN(value))
                return "Please enter a number.";
            if (RestrictToIntegerValue && (value != Math.Round(value) || value < int.MinValue || value > int.MaxValue))
                return "Please enter an integer.";
            if (value < MinInputDoubleValue || value > MaxInputDoubleValue)
                return "The value must lie between " + MinInputDoubleValue + " and " + MaxInputDoubleValue + ".";
            DoubleInput = value;
            IntInput = RestrictToIntegerValue ? (int)value : IntInput;
            return null;
        }
    }

    /// <summary>Dialog for a complex value: real and imaginary part.</summary>
    public class FormInputComplex : FormInputBase
    {
        public TextBox TextBoxReal { get; }

        public TextBox TextBoxImaginary { get; }

        public Complex ComplexInput { get; private set; }

        public FormInputComplex(string caption, Complex defaultValue, PhysicalProperty physicalProperty) : base(caption)
        {
            TextBoxReal = AddInput("Real part", defaultValue.Re.ToString("R", CultureInfo.CurrentCulture), 0);
            TextBoxImaginary = AddInput("Imaginary part", defaultValue.Im.ToString("R", CultureInfo.CurrentCulture), 1);
            ComplexInput = defaultValue;
        }

        protected override string Accept()
        {
            if (!TryParse(TextBoxReal.Text, out double re))
                return "Please enter a number as real part.";
            if (!TryParse(TextBoxImaginary.Text, out double im))
                return "Please enter a number as imaginary part.";
            ComplexInput = new Complex(re, im);
            return null;
        }
    }
}
