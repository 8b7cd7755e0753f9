// Stand-in for the host program's calculator base (VirtualLabAPI.Core.Calculators): a named
// calculation with a consistency check, and its error-or-warning messages.
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using VirtualLabAPI.Core.Common;
using VirtualLabAPI.Core.SupportFunctions;

namespace VirtualLabAPI.Core.Calculators
{
    /// <summary>Base of the host's calculators; serialized field by field.</summary>
    [Serializable]
    public abstract class CalculatorBase : ManualSerialization
    {
        protected CalculatorBase() { }

        protected CalculatorBase(SerializationInfo info, StreamingContext context) : base(info, context) { }

        /// <summary>Name shown in the user interface.</summary>
        public abstract string CalculatorName { get; }

        /// <summary>Checks the parameters; the base finds nothing to complain about.</summary>
        public virtual List<ConsistenyErrorOrWarning> CheckConsistency()
        {
            return new List<ConsistenyErrorOrWarning>();
        }
    }
}

// The message type sits in the common namespace, which every caller (calculators and the lightguide design form) imports.
namespace VirtualLabAPI.Core.Common
{
    /// <summary>One message of a consistency check: an error or a warning.</summary>
    [Serializable]
    public class ConsistenyErrorOrWarning
    {
        public ConsistenyErrorOrWarning(bool isError, string message)
        {
            IsError = isError;
            Message = message;
        }

        /// <summary>True for an error, false for a warning.</summary>
        public bool IsError { get; }

        public string Message { get; }

        public override string ToString()
        {
            return (IsError ? "Error: " : "Warning: ") + Message;
        }
    }
}
