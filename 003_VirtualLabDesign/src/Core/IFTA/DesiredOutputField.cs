using VirtualLabAPI.Core.FieldRepresentations;

namespace VirtualLab.Design.Core.IFTA
{
	/// <summary>
	/// Represents the desired output field in a far-field region or on a parallel image screen.
	/// </summary>
    [System.Serializable]
	public class DesiredOutputField
	{
		#region Fields
			ComplexAmplitude _storedField;
		#endregion

		#region Properties
			/// <summary>
			/// If necessary it transposes the field to the correect direction, sets the stored fields of the desired output field.
			/// </summary>
			protected ComplexAmplitude storedField 
			{
				get {return _storedField;}
				set 
				{
					// A one-dimensional field sampled along Y (one point in X) is transposed so
					// that 1D data always runs along X; callers can index it as [x, 0]. Transpose
					// acts on the passed object, so the caller's field changes too.
					if((value.Field.IsOneD)&&(value.SamplingPoints.X==1))
						value.Transpose();
					_storedField = value;
				}
			}

		#endregion

		#region Methods
		// Constructors
		/// <summary>
		/// Initializes an instance of the desired output field class with a field.
		/// </summary>
		/// <param name="desiredOutputField"></param>
		public DesiredOutputField(ComplexAmplitude desiredOutputField)
		{
			storedField = desiredOutputField; 
		}

		/// <summary>
		/// Returns the stored field itself when it is already spectral, so callers must not modify
		/// the result; otherwise a Fourier-transformed copy is built on every call.
		/// </summary>
		public ComplexAmplitude GetSpectralField()
		{
			if(storedField.IsSpectral)
				return storedField;

			var newField = new ComplexAmplitude(storedField);
			Transformations.Fourier_Physical(newField);

			return newField;
		}
		#endregion
	}
}
