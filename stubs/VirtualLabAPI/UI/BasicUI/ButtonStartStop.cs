// Stand-in for the host program's start/stop button (VirtualLabAPI.UI.BasicUI): a Windows Forms
// Button that raises StartClicked when idle and StopClicked while running.
using System;
using System.Windows.Forms;

namespace VirtualLabAPI.UI.BasicUI
{
    public class ButtonStartStop : Button
    {
        bool _isRunning;
        string _startString = "Start";

        /// <summary>Raised by a click while not running; the button then shows "Stop".</summary>
        public event EventHandler StartClicked;

        /// <summary>Raised by a click while running.</summary>
        public event EventHandler StopClicked;

        /// <summary>Text shown while not running.</summary>
        public string StartString
        {
            get { return _startString; }
            set { _startString = value; if (!_isRunning) Text = value; }
        }

        /// <summary>True while the started work runs; the text follows it.</summary>
        public bool IsRunning
        {
            get { return _isRunning; }
            set { _isRunning = value; Text = value ? "Stop" : StartString; }
        }

        protected override void OnClick(EventArgs e)
        {
            base.OnClick(e);
            if (!IsRunning)
            {
                IsRunning = true;
                StartClicked?.Invoke(this, EventArgs.Empty);
            }
            else
                StopClicked?.Invoke(this, EventArgs.Empty);
        }
    }
}
