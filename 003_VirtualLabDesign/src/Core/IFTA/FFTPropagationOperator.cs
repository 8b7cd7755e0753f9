using VirtualLabAPI.Core.FieldRepresentations;

namespace VirtualLab.Design.Core.IFTA
{
	/// <summary>
	///  A propagation operator based on FFT/iFFT. It can be used for far field and near field propagation. In case of IFTAs
	/// A rotationally symmetric phase plate illuminated by a defocus light can be also used as a propagation operator.
	/// </summary>
    [System.Serializable]
	public class FFTPropagationOperator : PropagationOperator
	{
        /// <summary>
        /// Forward propagation via FFT.
        /// </summary>
        /// <param name="inputField"></param>
        /// <returns>The field after FFT.</returns>
		public override ComplexAmplitude Forward(ComplexAmplitude inputField)
		{		
			// Works on a copy so the caller's field keeps its domain and data; Fourier_Physical
			// transforms in place.
			var newField = new ComplexAmplitude(inputField);
			Transformations.Fourier_Physical(newField);
			return newField;
		}

        /// <summary>
        /// Backward propagation via FFT.
        /// </summary>
        /// <param name="inputField"></param>
        /// <returns>The field after iFFT.</returns>
		public override ComplexAmplitude Backward(ComplexAmplitude inputField)
		{
			// Copy first for the same reason as Forward; the input field is left unchanged.
			var newField = new ComplexAmplitude(inputField);
			Transformations.InverseFourier_Physical(newField);
			return newField;
		}
	}
}
