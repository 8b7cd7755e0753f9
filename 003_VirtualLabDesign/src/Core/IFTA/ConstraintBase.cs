using System;
using VirtualLabAPI.Core.FieldRepresentations;

namespace VirtualLab.Design.Core.IFTA
{
	/// <summary>
	/// The base class for IFTA optimization constraints.
	/// </summary>
    [Serializable]
	public abstract class ConstraintBase : ICloneable
	{
		#region Fields

		/// <summary>
		/// Default used only until a constructor runs; both constructors overwrite it.
		/// IFTADocument.PerformIFTA runs this many iterations per constraint unless the
		/// signal-domain step reports a change below 1 first.
		/// </summary>
		int _numberOfIterations = 100; // the number of total iterations

		/// <summary>
		/// Set by InitializeTransmissionAndDesiredOutputField and read back by IFTADocument after
		/// the iteration loop, so a subclass must keep it current when it changes the phase.
		/// </summary>
		Transmission _currentTransmission; // the up to date transmission after constraint is performed

		#endregion

		#region Properties
			public abstract string Description {get;} // description of the constraint

			/// <summary>
			/// The number of iterations to perform an action that can be repeted multiple times (e.g., amplitude replacement).
			/// </summary>
			public int NumberOfIterations
			{
				get{return _numberOfIterations;}
				set{_numberOfIterations=value;}
			}

			/// <summary>
			/// Gets and sets the transmission after a constraint is performed.
			/// </summary>
			public Transmission CurrentTransmission
        	{
            	get {return _currentTransmission;}
            	set {_currentTransmission = value;}
        	}
            #endregion

		#region Methods
			
		/// <summary>
		/// A constructor that takes the number of iterations.
		/// </summary>
		/// <param name="numberIterations">Numbers of iterations.</param>
		public ConstraintBase(int numberIterations)
		{
			NumberOfIterations = numberIterations;
		}

		/// <summary>
		/// Copy constructor for Clone overrides. The transmission is cloned, so the copy and the
		/// original do not share phase data; null stays null.
		/// </summary>
		public ConstraintBase(ConstraintBase constraintToCopy)
		{
			NumberOfIterations = constraintToCopy.NumberOfIterations;
			CurrentTransmission = constraintToCopy.CurrentTransmission?.Clone() as Transmission;
		}

		/// <summary>
		/// Performs the constraits in signal domain, which therefore result an input field. Note that the constraint also returns the changed input field (i.e., field after the constraint).
		/// </summary>
		/// <param name="inputField">Input Field in Signal Domain.</param>
		/// <param name="changeValue">Change that the constraint applied.</param>
		/// <returns>The modified input field.</returns>
		public abstract ComplexAmplitude ApplyInSignalDomain(ComplexAmplitude inputField, out double changeValue);

		/// <summary>
		/// Perfroms the constraint in transmission domain, which therefore result an input field, which is assumed to represent a field that is comes out of Transmission T. Note that the constraint also returns the changed input field (i.e., field after the constraint).
		/// </summary>
		/// <param name="inputField">Input field in Transmission Domain.</param>
		/// <returns>The field after transmission T. </returns>
		public abstract ComplexAmplitude ApplyInTransmissionDomain(ComplexAmplitude inputField);

		/// <summary>
		/// Initializes the constraint. For example, the initial transmission and the desired output field are set.
		/// </summary>
		/// <param name="desiredOutputField">The desired output field.</param>
		/// <param name="transmission">The initial transmission.</param>
		public virtual void InitializeTransmissionAndDesiredOutputField(DesiredOutputField desiredOutputField, Transmission transmission)
		{
			// Stores the reference, not a copy, so constraints that modify CurrentTransmission
			// also modify the transmission object passed in.
			CurrentTransmission = transmission;
		}
			#endregion
			
			/// <summary>
			/// Performs a shallow or a deep clone of the constraint.
			/// </summary>
			/// <returns>The cloned constraint.</returns>
			public abstract object Clone();
	}
}
