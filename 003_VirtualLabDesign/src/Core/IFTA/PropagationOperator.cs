using VirtualLabAPI.Core.FieldRepresentations;

namespace VirtualLab.Design.Core.IFTA
{
	/// <summary>
	/// The base class for propagation operators that propagates a light from forward and backward. 
	/// It can be used for far field propagation, near field propagation, or  the propagation thorugh a phase transmission in defocus condition etc.
	/// </summary>
    [System.Serializable]
	public abstract class PropagationOperator
	{
        /// <summary>
        /// Forward propagation. Signal domain to transmission domain in IFTA optimization.
        /// </summary>
        /// <param name="inputField"></param>
        /// <returns>The field after forward propagation.</returns>
		public abstract ComplexAmplitude Forward(ComplexAmplitude inputField);

        /// <summary>
        /// Backward propagation. Spectral domain to signal domain in IFTA optimization.
        /// </summary>
        /// <param name="caIn"></param>
        /// <returns>The field after backward propagation.</returns>
		public abstract ComplexAmplitude Backward(ComplexAmplitude caIn);
	}
}
