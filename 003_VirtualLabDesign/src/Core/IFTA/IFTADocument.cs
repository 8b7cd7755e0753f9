using System;
using System.Collections.Generic;
using System.Runtime.Serialization.Formatters.Binary;
using System.IO;
using VirtualLabAPI.Core;
using VirtualLabAPI.Core.VirtualLabExplorer;
using VirtualLabAPI.Core.Common;
using VirtualLabAPI.Core.FieldRepresentations;
using VirtualLabAPI.Core.SupportFunctions;
using VirtualLabAPI.UI.VirtualLabExplorer;
using VirtualLabAPI.Core.OpticalSystems;
using VirtualLabAPI.Core.Numerics;
using VirtualLabAPI.Core.LightPath;
using BasicFunctions = VirtualLabAPI.Core.BasicFunctions;

namespace VirtualLab.Design.Core.IFTA
{
	/// <summary>
	///  Represents an IFTA document including the data arrays and the propagation operator for optimization. 
	///  Stores all the information for execution the optimization.
	/// </summary>
	 [Serializable]
	public class IFTADocument : ManualSerialization, IDocument, ICloneable
	{
		#region Fields
		public const string FileExtensionString = "ifta";

		public const string DefaultDocumentName = "IFTA Optimization";

		/// <summary>
		/// Yields a filter like "IFTA Optimization (*.ifta) | *.ifta" for file dialogs.
		/// </summary>
		public static readonly string FileDialogFilterString = string.Format("{0} (*.{1}) | *.{1}", DefaultDocumentName, FileExtensionString);

		PropagationOperator _propagationOperator = null;
		List<ConstraintBase> _listConstraints = null;

		[NonSerializedAttribute]
		NodeVLExplorer _vlExplorerNode;

		[NonSerializedAttribute]
		VirtualLabSession _session = new VirtualLabSession();

		ComplexAmplitude _inputField = null;
		DesiredOutputField _desiredOutput =null;
		Transmission _initialTransmission = null;
		Transmission _currentTransmission = null;
		ComplexAmplitude _resultingField = null;

		bool _allowScaleFreedom = true;
		#endregion

		#region Properties

		/// <summary>
		/// Represents the input field for optimization.
		/// </summary>
		public ComplexAmplitude InputField
		{
			get{return _inputField;}
			set
			{
				// Same 1D orientation rule as DesiredOutputField: one X sample means data along Y,
				// transposed so it runs along X. Transposes the caller's object.
				if((value.Field.IsOneD)&&(value.SamplingPoints.X==1))
					value.Transpose();

				_inputField = value;
			}
		}

		/// <summary>
		/// The desired field distribution in far field region.
		/// </summary>
		public DesiredOutputField DesiredOutput
		{
			get{return _desiredOutput;}
			set{_desiredOutput=value;}
		}

		/// <summary>
		/// The initial transmission represents the starting phase distribution and the phase limitations (e.g., if phase-only element are mounted on the surface.
		/// </summary>
		public Transmission InitialTransmission
		{
			get{return _initialTransmission;}
			set{_initialTransmission=value;}
		}

		/// <summary>
		/// The current transmission.
		/// </summary>
		public Transmission CurrentTransmission
		{
			get{ return _currentTransmission;}
			set{_currentTransmission=value;}
		}

		/// <summary>
		/// The resulting field.
		/// </summary>
		public ComplexAmplitude ResultingField
		{
			get {return _resultingField;}
		}
		
		/// <summary>
		/// If true, the field in the scalar magnitude only somehow defines the performence of the element.
		/// </summary>
		public bool AllowScaleFreedom
		{
			get { return _allowScaleFreedom; }
			set {_allowScaleFreedom=value; }
		}
				
		public string FileExtension {get{ return FileExtensionString;}}

		public DocumentType TypeOfDocument {get{return DocumentType.IFTA_OPTIMIZATION;}}
		
		public NodeVLExplorer TreeStructure 
		{ 
			get 
			{ 
				if(_vlExplorerNode == null)
					_vlExplorerNode = new NodeVLExplorer(this); 

				return _vlExplorerNode; 
			} 
		}

		public VirtualLabSession Session
		{
			get{ return _session; }
			set{ _session = value; }
		}


		#endregion

		#region Methods
		// Constructors
		/// <summary>
		/// Initializes an IFTA optimization document by giving the input field distribution, initial transmission distribution, desired output field, propagation operator, and constraints.
		/// </summary>
		/// <param name="inputField">The input field for optimization.</param>
		/// <param name="initialTransmission">The initial transmission.</param>
		/// <param name="desiredOutput">The desired output field.</param>
		/// <param name="propagationOperator">The propagation operator.</param>
		/// <param name="listConstraints">The constraints.</param>
		public IFTADocument(
			ComplexAmplitude inputField, 
			Transmission initialTransmission, 
			DesiredOutputField desiredOutput, 
			PropagationOperator propagationOperator, 
			List<ConstraintBase> listConstraints)
		{
			InputField = inputField;

			InitialTransmission = initialTransmission;
			// Initial and current transmission start as the same object, and constraints may
			// modify it, so InitialTransmission can reflect later changes.
			CurrentTransmission = initialTransmission;
			this.DesiredOutput = desiredOutput;

			this._propagationOperator = propagationOperator;
			this._listConstraints = listConstraints;
		}

		public IFTADocument(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context) : base(info, context) { }

		public static bool EvaluateMeritFunctions = true;

        /// <summary>
        /// Performs the IFTA by using the constraints and the propagator in each iteration.
        /// </summary>
		public void PerformIFTA()
		{
			// apply initial transmission
			ComplexAmplitude currentField = new ComplexAmplitude(InputField);
			// Input is copied first so that ApplyOn does not replace the stored InputField.
			InitialTransmission.ApplyOn(ref currentField);
			// The lists are not cleared between constraints, so each chart after a constraint
			// shows all iterations run so far.
			List<double> efficiencyList = new List<double>(300);
			List<double> uniformityList = new List<double>(300);

			// Transform the field via the propagation operator
			currentField = _propagationOperator.Forward(currentField);
			// Performs all cosntraints one by one.
			for(int i = 0; i<_listConstraints.Count; i++)
			{
				ConstraintBase constraint = _listConstraints[i];
				// Each constraint starts from the transmission left by the previous one.
				constraint.InitializeTransmissionAndDesiredOutputField(this.DesiredOutput, this.CurrentTransmission);
				
				Globals.DataDisplay.LogMessage("Constraint #" + i + ": " + constraint.Description);
				
				for(int j = 0; j<constraint.NumberOfIterations;j++)
				{
					Globals.DataDisplay.LogMessage("Iteration #" + j);
					double changeValue;
					var field = currentField;
					
					field = constraint.ApplyInSignalDomain(field, out changeValue);
					// The loop stops once a constraint reports a change below 1. In the high NA
					// constraint the change is always 100, so this test never stops its loop.
					if(changeValue < 1) // no change occurred anymore
						break;

					// add current uniformity and efficiency values
					if(EvaluateMeritFunctions)
					{
						StandardMeritFunctionsEvaluation evalFunctions = new StandardMeritFunctionsEvaluation();
						evalFunctions.UsedIn = SpreadSheetObjectUsedIn.SignalRegion;
						for(int ii =0; ii < evalFunctions.MeritFunctionSelection.Length;ii++)
							evalFunctions.MeritFunctionSelection[ii] = (ii == 1); // only evaluate efficiency

						evalFunctions.SignalField = this.DesiredOutput.GetSpectralField();
						evalFunctions.EvaluationRegionMode = EvaluationRegionModeEnum.Auto_DerivedFromInputField;
						evalFunctions.SignalRegion = ComplexAmplitudeOperations.EvaluationRegionFromField(
                            this.DesiredOutput.GetSpectralField());
						// Shown once per constraint, since j restarts at 0 for each.
						if(j == 0) // store the evaluation region
							Globals.DataDisplay.ShowDocument(evalFunctions.SignalRegion, "Signal Region");

						evalFunctions.EffRelatedToInputField = false;
						evalFunctions.AllowScaleFreedom = true;
						evalFunctions.SignalType = SignalType.Conventional;

						evalFunctions.Apply(field);

						efficiencyList.Add((evalFunctions.Result.Data as List<PhysicalValue>)[0].Value);
						uniformityList.Add(ComplexFieldEvaluation.GetUniformityError(field.FieldX, field.SamplingParameters, 
							evalFunctions.SignalField.FieldX, evalFunctions.SignalRegion, true));

						
					}


					// One iteration: back to the transmission domain, apply the element
					// constraint, then forward again for the next signal-domain step.
					field = _propagationOperator.Backward(field);
					
					field = constraint.ApplyInTransmissionDomain(field);
				
					field = _propagationOperator.Forward(field);
					// With scale freedom, only the shape of the field matters, so normalizing
					// keeps magnitudes bounded from iteration to iteration.
					if(AllowScaleFreedom)
						field.Normalize();

					currentField = field;
				}

				// Takes the latest transmission from the constraint so the next constraint and
				// later callers see it.
				CurrentTransmission = constraint.CurrentTransmission;
				Globals.DataDisplay.ShowDocument(CurrentTransmission.UnwrappedPhase, "Final Transmission");
				DataArray1D dataEfficiency = new DataArray1D(efficiencyList.ToArray(),PhysicalProperty.OpticalPower,"Conversion Efficiency",1.0,1,PhysicalProperty.Other,"Iteration",null, InterpolationMethod.Linear);
				DataArray1D dataUniformity = new DataArray1D(uniformityList.ToArray(),PhysicalProperty.OpticalPower,"Uniformity",1.0,1,PhysicalProperty.Other, "Iteration", null,InterpolationMethod.Linear);
				Globals.DataDisplay.ShowDocument(dataEfficiency, "Conversion Efficiency");
				Globals.DataDisplay.ShowDocument(dataUniformity, "Uniformity");
			}

			this._resultingField = currentField;
		}

		/// <summary>
        /// Save the iFTA optimization document.
        /// </summary>
        /// <param name="fileName">The file path to save.</param>
		public void Save(string fileName)
		{
			// BinaryFormatter writes the NonSerialized fields as absent, so after loading the
			// explorer node and session are missing until set again.
			BinaryFormatter formatter = new BinaryFormatter();
			using (Stream fileStream = new FileStream(fileName, FileMode.Create, FileAccess.Write, FileShare.None))
			{
				formatter.Serialize(fileStream, this);
				fileStream.Close();
			}
		}
		
		/// <summary>
		/// Unsupported. Does nothing
		/// </summary>
		public void Reload()
		{
		}

        /// <summary>
        /// Clones the document.
        /// </summary>
        /// <returns>The cloned document.</returns>
		public object Clone()
		{
			// The clone shares this document's propagation operator and scale freedom, and stores
			// the desired output in its spectral form. Its current transmission restarts from the
			// cloned initial transmission.
			var copyDoc = new IFTADocument(new ComplexAmplitude(this.InputField), this.InitialTransmission.Clone() as Transmission, new DesiredOutputField(new ComplexAmplitude(this.DesiredOutput.GetSpectralField())), this._propagationOperator, BasicFunctions.CloneSupport.Clone(this._listConstraints));
			copyDoc.AllowScaleFreedom = this.AllowScaleFreedom;

			return copyDoc;

		}

		#endregion
	}
}
