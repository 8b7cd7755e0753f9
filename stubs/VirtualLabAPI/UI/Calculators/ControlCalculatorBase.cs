// Stand-in for the host program's calculator control base (VirtualLabAPI.UI.Calculators): a
// Windows Forms UserControl that edits one calculator; consistency messages go to the host's
// message display.
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using VirtualLabAPI.Core.Calculators;
using VirtualLabAPI.Core.Common;

namespace VirtualLabAPI.UI.Calculators
{
    /// <summary>Base of the controls that edit and start a calculator.</summary>
    public class ControlCalculatorBase : UserControl
    {
        List<ConsistenyErrorOrWarning> _errorMessages = new List<ConsistenyErrorOrWarning>();

        /// <summary>The calculator the control edits.</summary>
        public virtual CalculatorBase Calculator => null;

        /// <summary>Help chapter of the calculator.</summary>
        public virtual string HelpChapter => null;

        /// <summary>Controls the host locks while the calculator runs.</summary>
        public virtual Control[] GetControlsAffectedByLocking()
        {
            return new Control[0];
        }

        /// <summary>
        /// The messages of the last consistency check. A changed list is written to the host's
        /// message display (errors as errors, warnings as warnings).
        /// </summary>
        public List<ConsistenyErrorOrWarning> ErrorMessages
        {
            get { return _errorMessages; }
            set
            {
                List<ConsistenyErrorOrWarning> old = _errorMessages;
                _errorMessages = value ?? new List<ConsistenyErrorOrWarning>();
                string name = Calculator == null ? Name : Calculator.CalculatorName;
                foreach (ConsistenyErrorOrWarning message in _errorMessages.Where(m => !old.Any(o => o.IsError == m.IsError && o.Message == m.Message)))
                {
                    if (message.IsError)
                        Globals.DataDisplay.LogError(name + ": " + message.Message);
                    else
                        Globals.DataDisplay.LogWarning(name + ": " + message.Message);
                }
            }
        }
    }
}
