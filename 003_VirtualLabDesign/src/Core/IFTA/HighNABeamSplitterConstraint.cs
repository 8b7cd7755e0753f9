using System;
using System.IO;
using VirtualLabAPI.Core.Common;
using VirtualLabAPI.Core.FieldRepresentations;
using VirtualLabAPI.Core.Numerics;
using VirtualLabAPI.Core.Threading;
using VirtualLabAPI.Core.SupportFunctions;

namespace VirtualLab.Design.Core.IFTA
{
	/// <summary>
	/// A high NA beam splitter constraint for FFT-based IFTA optimization.
	/// </summary>
    [Serializable]
	public class HighNABeamSplitterConstraint :ConstraintBase
	{
		#region Fields

		/// <summary>
		/// These sets only accumulate per-iteration fields for the debug files. NonSerialized
		/// fields are not restored on deserialization, so after loading they are null and debug
		/// output would fail until they are recreated.
		/// </summary>
		[NonSerializedAttribute]
		HarmonicFieldsSet fieldInSignalDomain = new HarmonicFieldsSet(); // Temporary storage field, even it not deserialzed. 

		[NonSerializedAttribute]
		HarmonicFieldsSet fieldInTransmissionDomain = new HarmonicFieldsSet(); // Temporary storage fieled, even it not desrialized.

		[NonSerializedAttribute]
		HarmonicFieldsSet newIntensityDistribution = new HarmonicFieldsSet();

		[NonSerializedAttribute]
		HarmonicFieldsSet oldIntensityDistribution = new HarmonicFieldsSet();

		[NonSerializedAttribute]
		HarmonicFieldsSet resultingFields = new HarmonicFieldsSet();

        /// <summary>
        /// DataArrayBase for new smooth phase. Used for debugging only.
        /// </summary>
		[NonSerializedAttribute] 
		DataArrayBase newSmoothPhase;

        /// <summary>
        /// DataArrayBase for filtered phase. Used for debugging only.
        /// </summary>
		[NonSerializedAttribute]
		DataArrayBase filteredPhase;

        /// <summary>
        /// DataArrayBase for phase difference. Used for debugging only.
        /// </summary>
		[NonSerializedAttribute] 
		DataArrayBase phaseDifference;

		/// <summary>
		/// Set to false after the first transmission-domain step and copied by the copy
		/// constructor; no branch in this class reads it.
		/// </summary>
		bool _firstIteration = true;

		ComplexAmplitude _desiredIntensityDistribution; // Desired intensity distribution.

		double _maximumWaveNumber; // maximum wavenumber of diffracted waves. It is set by the refractive index of the substrate and the incident angle.

		/// <summary>
		/// Weight of the current intensity in the signal-domain blend; 1 - value is the weight of
		/// the desired intensity.
		/// </summary>
		double _smoothProjectionParameter = 0.9; // Initial smooth projection parameter.

		double _deltaSmoothProjectionParameter; // Change of smooth projection parameter in each iteration. Can be < 0 or 0 or > 0.

		bool _phaseOnlyElement = true; // True: use phase-only element. False: Use amplitude and phase.

		public static bool UseDebuggingOutput = false; // If true, the constraint stores internal constraint states and temporal field distributions in the folder IFTA_Debug of the user data directory.
		#endregion

		#region Properties
		/// <summary>
		/// True: use phase-only element. False: Use amplitude and phase.
		/// </summary>
		public bool PhaseOnlyElement
		{
			get{return _phaseOnlyElement;}
			set{_phaseOnlyElement=value;}
		}
		#endregion

		#region Methods
		// Constructors
		/// <summary>
		/// Initializes the high NA beam spliter constraint by giving the number of iterations maximum wave number amd smooth projection parameter.
		/// </summary>
		/// <param name="numberIterations">Number of iterations.</param>
		/// <param name="maximumWaveNumber">The maximum wave number of the diffracted light.</param>
		/// <param name="smoothProjectionParameter">The initial smooth projection parameter.</param>
		/// <param name="deltaSmoothProjectionParameter">The change of smooth projection parameter in each iteration. Can be &lt; 0 or 0 or &gt; 0.</param>
		public HighNABeamSplitterConstraint(int numberIterations, double maximumWaveNumber, double smoothProjectionParameter, double deltaSmoothProjectionParameter)
			:base(numberIterations)
		{
			_maximumWaveNumber = maximumWaveNumber;
			_smoothProjectionParameter = smoothProjectionParameter;
			_deltaSmoothProjectionParameter = deltaSmoothProjectionParameter;

			if(UseDebuggingOutput)
			{
				System.IO.Directory.CreateDirectory(System.IO.Path.Combine(Globals.UserDataDirectory, "IFTA_Debug"));
			}
		}

		/// <summary>
		/// changeValue is always 100, so the caller's stop test (change below 1) never ends the
		/// loop early and all NumberOfIterations run.
		/// </summary>
		public override ComplexAmplitude ApplyInSignalDomain(ComplexAmplitude inputField, out double changeValue)
		{
			changeValue = 100.0;

			if(UseDebuggingOutput)
			{
				this.fieldInSignalDomain.Add(inputField);
				fieldInSignalDomain.Save(System.IO.Path.Combine(Globals.UserDataDirectory, "IFTA_Debug", "Field in Signal Domain.hfs"));
			}

			ComplexAmplitude intensityDistribution = new ComplexAmplitude(inputField);
			intensityDistribution.ModifyComplexPart(ComplexPart.Intensity, true);
			// Normalized before blending so the current intensity is on a scale comparable to the
			// desired intensity.
			intensityDistribution.Normalize();
			if(UseDebuggingOutput)
			{
				this.oldIntensityDistribution.Add(intensityDistribution);
				this.oldIntensityDistribution.Save(System.IO.Path.Combine(Globals.UserDataDirectory, "IFTA_Debug", "Old Intensity Distribution.hfs"));
			}

			// Smooth projection: with parameter 0.9 a pixel of current intensity 0.5 and desired
			// intensity 1.0 becomes 0.9*0.5 + 0.1*1.0 = 0.55, so the target moves only gradually
			// toward the desired field.
			intensityDistribution = _smoothProjectionParameter*intensityDistribution+(1-_smoothProjectionParameter)*_desiredIntensityDistribution;

			if(UseDebuggingOutput)
			{
				this.newIntensityDistribution.Add(intensityDistribution);
				this.newIntensityDistribution.Save(System.IO.Path.Combine(Globals.UserDataDirectory, "IFTA_Debug", "New Intensity Distribution.hfs"));
			}
			
			// The parameter decreases by delta only while above 0.1, so a positive delta stops
			// shortly after it passes 0.1; a negative delta raises it every call, since the check
			// then stays true.
			if(_smoothProjectionParameter > 0.1 && _deltaSmoothProjectionParameter !=0)
			{
				_smoothProjectionParameter -= _deltaSmoothProjectionParameter;
			}

			ComplexAmplitude returnValue = new ComplexAmplitude(inputField);

			// Perform the amplitude replacement
			ParallelFor.Start((int x) =>
			{
				for(int y = 0; y<returnValue.SamplingPoints.Y; y++)
				{
					// Only the real part is read, because the blend has intensity values in the
					// real part. Amplitude replacement keeps each pixel's phase and swaps in the
					// blended magnitude.
					double amplitude = Math.Sqrt(intensityDistribution[x, y].Re);
					double phase = inputField[x, y].Arg();
					returnValue[x, y] = Complex.Polar(amplitude, phase);
				}
			}, returnValue.SamplingPoints.X, ParallelizationType.StartNewTasks);

			return returnValue;
		}

		/// <summary>
		/// First, multiply the sum of smooth phase and phase error with a phase filterfor high refractive index case. 
		/// Then, it its FFT transformed to a phase distribution with high spatial frequencies, where the propagation constant is &lt; k0*N.
		/// The phase is bounded to this maximumWaveNumber.
		/// </summary>
		/// <param name="inputField">Input field in smooth phase and error phase sum is multiplied with H function is propagated via FFT.</param>
		/// <returns>Modified phase according to the filter in finite difference structure.</returns>
		public override ComplexAmplitude ApplyInTransmissionDomain(ComplexAmplitude inputField)
		{
			if(UseDebuggingOutput)
			{
				this.fieldInTransmissionDomain.Add(inputField);
				this.fieldInTransmissionDomain.Save(System.IO.Path.Combine(Globals.UserDataDirectory, "IFTA_Debug", "Field in Transmission Domain.hfs"));
			}

			// Works on the unwrapped phase so that the smooth part can exceed 2π and the filter
			// below sees a continuous profile.
			DataArrayBase currentPhase = CurrentTransmission.UnwrappedPhase;
			DataArrayBase phaseError = currentPhase.Clone() as DataArrayBase;

			if(currentPhase is DataArray1D)
			{
				var data = currentPhase as DataArray1D;

				for(int xIndex = 0; xIndex < data.NoOfDataPoints; xIndex++)
				{
					ComplexField dataField = data.Data[0];
					var smoothPhase = dataField[xIndex, 0].Re; // smooth phase
					
					Complex comp = inputField[xIndex, 0];
					// Phase error is the field phase relative to the reduced smooth phase, reduced
					// again so it stays within one 2π period; adding it to the unreduced smooth
					// phase keeps the result unwrapped.
					double error = MathFunctions.ReducedPhase(comp.Arg() - MathFunctions.ReducedPhase(smoothPhase));
					(((phaseError as DataArray1D).Data[0])[xIndex,0]) = error;
					// Writes straight into currentPhase; whether this changes the transmission's
					// stored data depends on UnwrappedPhase returning a copy or a reference.
					dataField[xIndex, 0] =  (smoothPhase+error); // add smooth phase and phase error
				}
			}
			else if(currentPhase is DataArray2D)
			{
				var data = currentPhase as DataArray2D;

				for(int xIndex = 0; xIndex<data.NoOfDataPoints_X; xIndex++)
				{
					for(int yIndex=0; yIndex<data.NoOfDataPoints_Y; yIndex++)
					{
						double smoothPhase = data.Data[0][xIndex, yIndex].Re;
						double error = MathFunctions.ReducedPhase(inputField[xIndex, yIndex].Arg() - MathFunctions.ReducedPhase(smoothPhase));
						((phaseError as DataArray2D)).Data[0][xIndex, yIndex] = error;
						data.Data[0][xIndex, yIndex] = (smoothPhase + error);
					}
				}
			}

			if(UseDebuggingOutput)
			{
				if(newSmoothPhase == null)
					newSmoothPhase = currentPhase;
				else
					newSmoothPhase = DataArrayManipulations.AppendSubsetsFromAnotherDataArray(newSmoothPhase, currentPhase, new int[]{0},out _);
				
				if(phaseDifference == null)
					phaseDifference = phaseError;
				else
					phaseDifference = DataArrayManipulations.AppendSubsetsFromAnotherDataArray(phaseDifference, phaseError, new int[]{0},out _);
				
				// The number of appended subsets serves as the index that labels the newest debug
				// entry.
				var smoothPhaseIndex = newSmoothPhase.DimensionalityOfData;
				newSmoothPhase.CommentsOfDataEntries[smoothPhaseIndex - 1] += $"Index #{smoothPhaseIndex}: ";
				newSmoothPhase.Save(System.IO.Path.Combine(Globals.UserDataDirectory, "IFTA_Debug", "New Smooth Phase.da"));
				
				phaseDifference.CommentsOfDataEntries[smoothPhaseIndex -1] += $"Index #{smoothPhaseIndex}: ";
				phaseDifference.Save(System.IO.Path.Combine(Globals.UserDataDirectory, "IFTA_Debug", "Phase Difference.da"));
			}

			// perform the phase filtering in FFT dataarraybase
			var proceedPhase = DataArrayManipulations.FourierTransformationOfDataArray(currentPhase, false, false);
			// Spectrum is forward-transformed, filtered, then inverse-transformed (last flag
			// true), so the result is a phase in the original coordinates.
			proceedPhase = applyPhaseFilter(proceedPhase);
			proceedPhase = DataArrayManipulations.FourierTransformationOfDataArray(proceedPhase, false, true);

			// Stores the filtered phase back so the next iteration and IFTADocument read the
			// updated transmission.
			CurrentTransmission.UnwrappedPhase = proceedPhase;
		
			if(UseDebuggingOutput)
			{
				if(filteredPhase == null)
					filteredPhase = proceedPhase;
				else
					filteredPhase = DataArrayManipulations.AppendSubsetsFromAnotherDataArray(filteredPhase, proceedPhase, new int[]{0},out _);
				var filteredIndex = filteredPhase.DimensionalityOfData;
				filteredPhase.CommentsOfDataEntries[filteredIndex-1] += $"Index #{filteredIndex}: ";
				filteredPhase.Save(System.IO.Path.Combine(Globals.UserDataDirectory, "IFTA_Debug", "Filtered Phase.da"));
			}

			// Create the resulting field. Note the original amplitude is blocked in high NA case.
			ComplexField field = new ComplexField(_desiredIntensityDistribution.SamplingPoints, Globals.Defaults.Precision, delegate(double xIndex, double yIndex)
				{
				// Phase-only elements get unit amplitude; otherwise the propagated amplitude at
				// each point is kept.
				double amplitude = 1;
				if(!PhaseOnlyElement)
					amplitude = inputField[(int)xIndex, (int)yIndex].Abs();

				double phase = 0.0;
				if(proceedPhase is DataArray1D)
					phase = (proceedPhase as DataArray1D).Data[0][(int)xIndex].Re;
				else if(proceedPhase is DataArray2D)
					phase = (proceedPhase as DataArray2D).Data[0][(int)xIndex,(int)yIndex].Re;

				return Complex.Polar(amplitude, phase);
			}, ParallelizationType.StartNewTasks);

			ComplexAmplitude returnValue = new ComplexAmplitude(inputField);
			returnValue.Field = field;

			if(UseDebuggingOutput)
			{
				resultingFields.Add(returnValue);
				resultingFields.Save(System.IO.Path.Combine(Globals.UserDataDirectory, "IFTA_Debug", "Resulting Field.hfs"));
			}
			_firstIteration = false;
			return returnValue;
		}

		public override void InitializeTransmissionAndDesiredOutputField(DesiredOutputField desiredOutputField, Transmission transmission)
		{
			base.InitializeTransmissionAndDesiredOutputField(desiredOutputField, transmission);
			// Desired intensity is kept in the spectral domain because the signal-domain step
			// blends it with the field after the forward FFT.
			ComplexAmplitude desired = new ComplexAmplitude(desiredOutputField.GetSpectralField());
			if(desired.IsLocallyPolarized)
				throw new ArgumentException("Desired Output Field must be globally polarized");
			// Replaces the copy's field with its intensity in the real part, normalized like the
			// intensity it is blended with; the document's desired output stays as given.
			desired.ModifyComplexPart(ComplexPart.Intensity, true);
			desired.Normalize();
			this._desiredIntensityDistribution = desired;
		}

		/// <summary>
		/// Performs the phase filtering, which limits the maximum possible wave number.
		/// </summary>
		/// <param name="inputField">Input distribution.</param>
		/// <returns>The modified phase after filer w.r.t. maximum wavenumber.</returns>
		private DataArrayBase applyPhaseFilter(DataArrayBase inputField)
		{
			// Frequencies at or above the maximum wave number are scaled by max/|k|; with a
			// maximum of 10 and |k| = 20 the component is halved. Lower frequencies pass
			// unchanged.
			if(inputField is DataArray1D)
			{
				DataArray1D da = inputField as DataArray1D;
				DataArray1D da2 = new DataArray1D(da);
				for(int xIndex = 0; xIndex < da.NoOfDataPoints;xIndex++)
				{
					double xValue = Math.Abs(da.CoordinateOfDataPointIndex(xIndex).Value);
					if(xValue >= _maximumWaveNumber)
					{
						da2.Data[0][xIndex] *= _maximumWaveNumber/xValue;
					}
				}

				return da2;
			}
			else if(inputField is DataArray2D)
			{
				DataArray2D da = inputField as DataArray2D;
				DataArray2D da2 = new DataArray2D(da);
				for(int xIndex = 0; xIndex <da.NoOfDataPoints_X; xIndex++)
				{
					for(int yIndex = 0; yIndex <da.NoOfDataPoints_Y; yIndex++)
					{
						// In 2D the radial frequency magnitude is compared, so the cutoff is
						// circular.
						VectorD vector = new VectorD(da.CoordinateOfDataPointIndex_X(xIndex).Value, da.CoordinateOfDataPointIndex_Y(yIndex).Value);
						double frequency = vector.Abs();
						if(frequency>=_maximumWaveNumber)
						{
							da2.Data[0][xIndex, yIndex] *= (_maximumWaveNumber/frequency);
						}
					}
				}

				return da2;
			}
			else 
				throw new ArgumentException("Phase distribution must be a gridded data array.");
		}

        #region cloning
        /// <summary>
        /// Debug arrays and the temporary sets are not copied; the clone starts with fresh debug
        /// state.
        /// </summary>
        public HighNABeamSplitterConstraint(HighNABeamSplitterConstraint constraintToCopy) : base(constraintToCopy)
        {
            this._maximumWaveNumber = constraintToCopy._maximumWaveNumber;
            this._desiredIntensityDistribution = constraintToCopy._desiredIntensityDistribution?.Clone() as ComplexAmplitude;
            this._firstIteration = constraintToCopy._firstIteration;
            this._smoothProjectionParameter = constraintToCopy._smoothProjectionParameter;
            this._deltaSmoothProjectionParameter = constraintToCopy._deltaSmoothProjectionParameter;
            this.PhaseOnlyElement = constraintToCopy.PhaseOnlyElement;
        }
        #endregion

        public override string Description
        {
            get { return "High NA Beam Splitter Constraint"; }
        }

        /// <summary>
        /// Clones the highNA constraint.
        /// </summary>
        /// <returns>The cloned constraing.</returns>
        public override object Clone()
        {
            return new HighNABeamSplitterConstraint(this);
        }
        #endregion
    }
}
