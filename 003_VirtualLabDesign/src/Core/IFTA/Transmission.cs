/*
 * Holds a gridded phase profile and applies it to a complex field as a pure-phase transmission
 * factor. The setter accepts only one- or two-dimensional data arrays, so ApplyOn can branch on
 * exactly those two types and interpolate the phase at each field coordinate.
 */
using System;
using System.Drawing.Design;
using System.Windows.Forms;
using System.Xml.Serialization;
using VirtualLabAPI.Core;
using VirtualLabAPI.Core.BasicFunctions;
using VirtualLabAPI.Core.BasicMath;
using VirtualLabAPI.Core.FieldRepresentations;
using VirtualLabAPI.Core.Numerics;


namespace VirtualLab.Design.Core.IFTA
{
    /// <summary>
    /// Wraps the output of an iterative fourier-transform algorithm.
    /// </summary>
    [Serializable]
    public class Transmission : ICloneable
    {        

        /// <summary>
        /// Unwrapped output of an IFTA to be used as an input into a functional component.
        /// </summary>
        public DataArrayBase UnwrappedPhase
        {
            get => _unwrappedPhase;
            set
            {
                // Null fails both type tests, so assigning null also throws.
                if (!(value is DataArray1D) && !(value is DataArray2D))
                {
                    throw new ArgumentException("Smooth Input Phase must be a gridded data array.");
                }
                _unwrappedPhase = value;
            }
        }
        
        bool phaseIsWrapped => false;

        DataArrayBase _unwrappedPhase;

        /// <summary>
        /// Multiplies the field in place by exp(i·φ), where φ is the real part of the first
        /// interpolated value; with no phase set, the field is left unchanged.
        /// </summary>
        internal void ApplyOn(ref ComplexAmplitude inputField)
        {
            if (!phaseIsWrapped)
            {
                if (UnwrappedPhase is DataArray2D dataArray2D)
                {
                    inputField.MultiplyFunctionMeterMeasured(new ComplexFunction((x, y) => 
                        Complex.Polar(1, dataArray2D.PointInterpolation(new VectorD(x, y))[0].Re)), true);
                    return;
                }
                
                if (UnwrappedPhase is DataArray1D dataArray1D)
                {
                    // Only x is used, so a one-dimensional phase is constant along y.
                    inputField.MultiplyFunctionMeterMeasured(new ComplexFunction((x, y) =>
                        Complex.Polar(1, dataArray1D.PointInterpolation(x, false, out long _, out bool _)[0].Re)), true);
                    return;
                }
            }
        }

        public object Clone()
        {
            // Assigns the backing field directly, skipping setter validation, so a null phase
            // stays null.
            return new Transmission()
            {
                _unwrappedPhase = _unwrappedPhase?.Clone() as DataArrayBase,
            };
        }

    }
}
