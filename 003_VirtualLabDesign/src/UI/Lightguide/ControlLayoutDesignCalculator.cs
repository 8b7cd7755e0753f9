/*
 * Edits the parameters of a LayoutDesign calculator across three tabs and runs its light-path
 * generation in the background. Assigning ActualCalculator stores the calculator and pushes each
 * of its values through the matching property. Each property setter writes the calculator and
 * refreshes its control only when the shown value differs. The control event handlers call those
 * same setters, but only while the control holds focus, so a setter refreshing a control does not
 * feed the value back. The start/stop button runs startCalculation, which locks the tabs, builds
 * the light path on a pool thread, shows or logs the outcome and restores the panel.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;
using VirtualLab.Design.Core.Lightguide;
using VirtualLabAPI.Core.Common;
using VirtualLabAPI.Core.Materials;
using VirtualLabAPI.Core.Numerics;
using VirtualLabAPI.Core.OpticalSystems;
using VirtualLabAPI.UI.BasicUI;
using VirtualLabAPI.UI.Calculators;
using VirtualLabAPI.UI.Catalogs;

namespace VirtualLab.Design.UI.Lightguide
{
    /// <summary>
    /// Every generic property reads and writes through ActualCalculator, so the calculator must be
    /// assigned before any of them is used; the constructor does this right after building the
    /// controls.
    /// </summary>
    public class ControlLayoutDesignCalculator : ControlCalculatorBase
    {
        /// <summary>
        /// Replaced with a fresh source at the start of each run and cancelled by the stop handler,
        /// so a stop always targets the most recent run.
        /// </summary>
        private CancellationTokenSource _cancellationTokenSource;

        /// <summary>
        /// Single backing store for the edited calculator, returned both by ActualCalculator and by
        /// the base-class Calculator override.
        /// </summary>
        private LayoutDesign _calculatorToEdit;

        private IContainer components;
        private Label labelWavelength;
        private PhysicalUnitTextBox physicalBoxWavelength;
        private PhysicalUnitTextBox physicalBoxThicknessOfLightGuide;
        private ControlVectorD controlFieldOfViewExtension;
        private ControlVectorD controlFieldOfViewOffset;
        private CheckBox checkBoxDesignForReflection;
        private CheckBox checkBoxFixedIncouplingPeriod;
        private Label labelThicknessOfLightGuide;
        private ControlVectorD controlSizeOfEyeBox;
        private Label labelDistanceLightGuideToEye;
        private PhysicalUnitTextBox physicalBoxDistanceLightGuideToEye;
        private Label labelDistanceSourceToLightGuide;
        private PhysicalUnitTextBox physicalBoxDistanceSourceToLightGuide;
        private ControlVectorD controlBeamSize;
        private ControlVectorD controlRelativePositionIncouplingToOutcoupling;
        private ControlVectorD controlAbsolutePositionIncoupling;
        private GroupBox groupBoxGratingParameters;
        private PhysicalUnitTextBox physicalBoxEyePupilGratingDeflectionAngle;
        private Label labelEyePupilGratingDeflectionAngle;
        private PhysicalUnitTextBox physicalBoxIncouplingGratingPeriod;
        private Label labelIncouplingGratingPeriod;
        private PhysicalUnitTextBox physicalBoxIncouplingGratingOrientation;
        private Label labelIncouplingGratingOrientation;
        private TabControl tabControlMain;
        private TabPage tabPageIncidentLight;
        private TabPage tabPage2;
        private TabPage tabPage3;
        private ButtonStartStop buttonStartStop;
        private Label labelDesiredModeDensity;
        private PhysicalUnitTextBox physicalBoxDesiredModeDensity;
        private ControlSingleCatalogEntry controlSurroundingMedium;
        private GroupBox groupBoxFieldOfView;
        private ControlSingleCatalogEntry controlLightGuideMedium;
        
        /// <summary>
        /// InitializeComponent has to run first, because assigning ActualCalculator immediately
        /// writes into the controls it creates.
        /// </summary>
        public ControlLayoutDesignCalculator (LayoutDesign calculator)
        {
            InitializeComponent();

            // Fills every control from the calculator; the value limits below are applied only
            // after this initial fill.
            ActualCalculator = calculator;
            
            physicalBoxWavelength.MinimumDouble = StandardMaterial.DefaultMinimumWavelength;
            physicalBoxWavelength.MaximumDouble = StandardMaterial.DefaultMaximumWavelength;
            
            // Both medium pickers offer only homogeneous media, which matches the
            // HomogeneousMedium casts in the two CatalogEntryChanged handlers.
            controlSurroundingMedium.Filter = controlLightGuideMedium.Filter = CatalogFilter.HomogeneousMediumFilter;

            // Thickness and incoupling period share one lower bound, the smallest length the unit
            // system supports, so neither can be zero or negative.
            physicalBoxThicknessOfLightGuide.MinimumDouble = physicalBoxIncouplingGratingPeriod.MinimumDouble = PhysicalUnits.GetMinimumValue(PhysicalProperty.Length);
            // The orientation box works in radians; the ±20° range becomes about ±0.349 rad here.
            physicalBoxIncouplingGratingOrientation.MinimumDouble = MathFunctions.DegreeToRadian(-20);
            physicalBoxIncouplingGratingOrientation.MaximumDouble = MathFunctions.DegreeToRadian(20);

            // Limits the deflection angle to the interval from -π to π; the designer code also
            // marks both end values as not allowed.
            physicalBoxEyePupilGratingDeflectionAngle.MinimumDouble = -Math.PI;
            physicalBoxEyePupilGratingDeflectionAngle.MaximumDouble = Math.PI;
        }

        #region Overrides

        public LayoutDesign ActualCalculator
        {
            get => _calculatorToEdit;
            set
            {
                // Stored first, because every assignment below goes through a setter that writes
                // into ActualCalculator.
                _calculatorToEdit = value;

                // Each assignment writes the calculator's own value back to it and refreshes the
                // matching control. The Wavelength, SurroundingMedium and LightGuideMedium setters
                // also rerun CheckConsistency, so ErrorMessages ends up with the result from the
                // LightGuideMedium step; the values assigned after that step do not trigger
                // another check.
                Wavelength = value.Wavelength;
                BeamSize = value.BeamSize;

                SurroundingMedium = value.SurroundingMedium;
                DistanceSourceToLightGuide = value.DistanceSourceToLightGuide;

                FieldOfViewExtension = value.FieldOfViewExtension;
                FieldOfViewOffset = value.FieldOfViewOffset;

                AbsolutePositionIncoupling = value.AbsolutePositionIncoupling;

                ThicknessOfLightGuide = value.ThicknessOfLightGuide;

                LightGuideMedium = value.LightGuideMedium;
                
                DesignForReflection = value.DesignForReflection;
                RelativePositionIncouplingToOutcoupling = value.RelativePositionIncouplingToOutcoupling;
                IncouplingGratingOrientation = value.IncouplingGratingOrientation;
                // This setter also switches between the period and mode-density boxes, so the
                // visible box matches the loaded calculator before its value is filled in.
                FixedIncouplingPeriod = value.FixedIncouplingPeriod;
                IncouplingGratingPeriod = value.IncouplingGratingPeriod;
                DesiredModeDensity = value.DesiredModeDensity;
                EyePupilGratingDeflectionAngle = value.EyePupilGratingDeflectionAngle;

                DistanceLightGuideToEye = value.DistanceLightGuideToEye;
                SizeOfEyeBox = value.SizeOfEyeBox;
            }
        }
        /// <summary>
        /// Gives the base class the same object that this panel edits.
        /// </summary>
        public override VirtualLabAPI.Core.Calculators.CalculatorBase Calculator => _calculatorToEdit;

        public override string HelpChapter => "ts1093";

        #endregion Overrides

        #region Generic properties

        /// <summary>
        /// Pattern shared by all setters below: write the calculator, update the control only if it
        /// shows a different value, and, for this one and the two media, refresh ErrorMessages.
        /// Example: the user types a new wavelength, the handler passes it here, the box already
        /// holds that value, so it is not reassigned and does not raise ValueChanged again.
        /// </summary>
        public double Wavelength
        {
            get => ActualCalculator.Wavelength;
            set
            {
                ActualCalculator.Wavelength = value;

                if (physicalBoxWavelength.DoubleValue != value)
                {
                    physicalBoxWavelength.DoubleValue = value;
                }

                ErrorMessages = ActualCalculator.CheckConsistency();
            }
        }

        /// <summary>
        /// Unlike Wavelength, changing the beam size does not rerun the consistency check, so
        /// ErrorMessages keeps its previous content.
        /// </summary>
        public VectorD BeamSize
        {
            get => ActualCalculator.BeamSize;
            set
            {
                ActualCalculator.BeamSize = value;

                if (controlBeamSize.VectorD != value)
                {
                    controlBeamSize.VectorD = value;
                }
            }
        }

        /// <summary>
        /// The picker's entry is compared and assigned as an object, so choosing a different
        /// catalog entry replaces the medium reference in the calculator.
        /// </summary>
        public HomogeneousMedium SurroundingMedium
        {
            get => ActualCalculator.SurroundingMedium;
            set
            {
                ActualCalculator.SurroundingMedium = value;

                if (controlSurroundingMedium.CatalogEntry != value)
                {
                    controlSurroundingMedium.CatalogEntry = value;
                }

                ErrorMessages = ActualCalculator.CheckConsistency();
            }
        }

        public double DistanceSourceToLightGuide
        {
            get => ActualCalculator.DistanceSourceToLightGuide;
            set
            {
                ActualCalculator.DistanceSourceToLightGuide = value;

                if (physicalBoxDistanceSourceToLightGuide.DoubleValue != value)
                {
                    physicalBoxDistanceSourceToLightGuide.DoubleValue = value;
                }
            }
        }

        public VectorD FieldOfViewExtension
        {
            get => ActualCalculator.FieldOfViewExtension;
            set
            {
                ActualCalculator.FieldOfViewExtension = value;

                if (controlFieldOfViewExtension.VectorD != value)
                {
                    controlFieldOfViewExtension.VectorD = value;
                }
            }
        }

        public VectorD FieldOfViewOffset
        {
            get => ActualCalculator.FieldOfViewOffset;
            set
            {
                ActualCalculator.FieldOfViewOffset = value;

                if (controlFieldOfViewOffset.VectorD != value)
                {
                    controlFieldOfViewOffset.VectorD = value;
                }
            }
        }

        public VectorD AbsolutePositionIncoupling
        {
            get => ActualCalculator.AbsolutePositionIncoupling;
            set
            {
                ActualCalculator.AbsolutePositionIncoupling = value;

                if (controlAbsolutePositionIncoupling.VectorD != value)
                {
                    controlAbsolutePositionIncoupling.VectorD = value;
                }
            }
        }

        public double ThicknessOfLightGuide
        {
            get => ActualCalculator.ThicknessOfLightGuide;
            set
            {
                ActualCalculator.ThicknessOfLightGuide = value;

                if (physicalBoxThicknessOfLightGuide.DoubleValue != value)
                {
                    physicalBoxThicknessOfLightGuide.DoubleValue = value;
                }
            }
        }

        public HomogeneousMedium LightGuideMedium
        {
            get => ActualCalculator.LightGuideMedium;
            set
            {
                ActualCalculator.LightGuideMedium = value;

                if (controlLightGuideMedium.CatalogEntry != value)
                {
                    controlLightGuideMedium.CatalogEntry = value;
                }

                ErrorMessages = ActualCalculator.CheckConsistency();
            }
        }

        public bool DesignForReflection
        {
            get => ActualCalculator.DesignForReflection;
            set
            {
                ActualCalculator.DesignForReflection = value;

                if (checkBoxDesignForReflection.Checked != value)
                {
                    checkBoxDesignForReflection.Checked = value;
                }
            }
        }

        public VectorD RelativePositionIncouplingToOutcoupling
        {
            get => ActualCalculator.RelativePositionIncouplingToOutcoupling;
            set
            {
                ActualCalculator.RelativePositionIncouplingToOutcoupling = value;

                if (controlRelativePositionIncouplingToOutcoupling.VectorD != value)
                {
                    controlRelativePositionIncouplingToOutcoupling.VectorD = value;
                }
            }
        }

        public double IncouplingGratingOrientation
        {
            get => ActualCalculator.IncouplingGratingOrientation;

            set
            {
                ActualCalculator.IncouplingGratingOrientation = value;

                if (physicalBoxIncouplingGratingOrientation.DoubleValue != value)
                {
                    physicalBoxIncouplingGratingOrientation.DoubleValue = value;
                }
            }
        }

        /// <summary>
        /// Besides storing the flag, this setter decides which of two grating inputs the user sees.
        /// </summary>
        public bool FixedIncouplingPeriod
        {
            get => ActualCalculator.FixedIncouplingPeriod;
            set
            {
                ActualCalculator.FixedIncouplingPeriod = value;

                if (checkBoxFixedIncouplingPeriod.Checked != value)
                {
                    checkBoxFixedIncouplingPeriod.Checked = value;
                }

                // The period and mode-density pairs sit at the same place in the group box (labels
                // at 9,72, boxes at 289,69), so exactly one pair is visible at a time: checked
                // shows the period, unchecked shows the mode density.
                labelIncouplingGratingPeriod.Visible = physicalBoxIncouplingGratingPeriod.Visible = value;
                labelDesiredModeDensity.Visible = physicalBoxDesiredModeDensity.Visible = !value; 
            }
        }

        public double IncouplingGratingPeriod
        {
            get => ActualCalculator.IncouplingGratingPeriod;
            set
            {
                ActualCalculator.IncouplingGratingPeriod = value;

                if (physicalBoxIncouplingGratingPeriod.DoubleValue != value)
                {
                    physicalBoxIncouplingGratingPeriod.DoubleValue = value;
                }
            }
        }

        public double DesiredModeDensity
        {
            get => ActualCalculator.DesiredModeDensity;
            set
            {
                ActualCalculator.DesiredModeDensity = value;

                if (physicalBoxDesiredModeDensity.DoubleValue != value)
                {
                    physicalBoxDesiredModeDensity.DoubleValue = value;
                }
            }
        }

        public double EyePupilGratingDeflectionAngle
        {
            get => ActualCalculator.EyePupilGratingDeflectionAngle;
            set
            {
                ActualCalculator.EyePupilGratingDeflectionAngle = value;

                if (physicalBoxEyePupilGratingDeflectionAngle.DoubleValue != value)
                {
                    physicalBoxEyePupilGratingDeflectionAngle.DoubleValue = value;
                }
            }
        }

        public double DistanceLightGuideToEye
        {
            get => ActualCalculator.DistanceLightGuideToEye;
            set
            {
                ActualCalculator.DistanceLightGuideToEye = value;

                if (physicalBoxDistanceLightGuideToEye.DoubleValue != value)
                {
                    physicalBoxDistanceLightGuideToEye.DoubleValue = value;
                }
            }
        }

        public VectorD SizeOfEyeBox
        {
            get => ActualCalculator.SizeOfEyeBox;
            set
            {
                ActualCalculator.SizeOfEyeBox = value;

                if (controlSizeOfEyeBox.VectorD != value)
                {
                    controlSizeOfEyeBox.VectorD = value;
                }
            }
        }
        #endregion Generic properties

        #region ControlCalculatorBase Members

        /// <inheritdoc />
        public override Control[] GetControlsAffectedByLocking()
        {
            // Only the start/stop button is returned, so locking leaves the parameter tabs
            // editable; the tabs are disabled only while startCalculation runs.
            return new Control[]
            {
                buttonStartStop
            };
        }

        /// <summary>
        /// As an async void handler on the UI thread, the code after the await resumes on that
        /// thread, which makes the control updates at the end valid. Design errors are caught
        /// inside the task, so nothing escapes to the caller.
        /// </summary>
        private async void startCalculation()
        {
            // A new source per run, so a cancel from an earlier run does not affect this one.
            _cancellationTokenSource = new CancellationTokenSource();
            
            // Locks all parameter tabs so the calculator cannot be edited while the pool thread
            // reads it.
            Cursor = Cursors.AppStarting;
            tabControlMain.Enabled = false;

            try
            {
                // The token is passed only to Task.Run and is not observed inside the lambda, so
                // it can stop the task before it starts but not a design already in progress.
                await Task.Run(() =>
                    {
                        try
                        {
                            // Runs on a pool thread; both the result display and the failure log
                            // are called from that thread.
                            var designedLightpath = ActualCalculator.GenerateLightPathBySurfaceLayout();
                            Globals.DataDisplay.ShowDocument(designedLightpath, "Designed Optical Setup");
                        }
                        catch (Exception e)
                        {
                            // Only the message is logged and nothing is rethrown, so a failed
                            // design still ends the await normally and the panel is restored.
                            Globals.DataDisplay.LogMessage("Design failed: " + e.Message);
                        }
                    },
                    _cancellationTokenSource.Token);
            }
            catch (OperationCanceledException)
            {
                // A stop before the work started cancels the task itself. The panel is restored
                // below as after any other run.
            }

            // Re-enables the button that the stop handler disabled and puts it back into its start
            // state; this runs after success, failure and cancellation alike.
            buttonStartStop.Enabled = true;
            buttonStartStop.IsRunning = false;
            tabControlMain.Enabled = true;
            Cursor = Cursors.Default;
        }


        #endregion ControlCalculatorBase Members

        #region Events

        #region PARAMPAGE 1

        /// <summary>
        /// ValueChanged also fires when a setter writes the box from code. The focus check passes
        /// on only user edits, which stops a setter-to-handler loop and keeps the ActualCalculator
        /// fill from writing each value a second time.
        /// </summary>
        private void physicalBoxWavelength_ValueChanged(object sender, EventArgs e)
        {
            if (physicalBoxWavelength.ContainsFocus)
            {
                Wavelength = physicalBoxWavelength.DoubleValue;
            }
        }

        /// <summary>
        /// The sender is controlBeamSize, which is the only control wired to this handler, so
        /// checking its focus here is the same as checking controlBeamSize.
        /// </summary>
        private void controlBeamSize_ValueChanged(object sender, EventArgs e)
        {
            if ((sender as Control).ContainsFocus)
            {
                BeamSize = controlBeamSize.VectorD;
            }
        }

        private void controlSurroundingMedium_CatalogEntryChanged(object sender, EventArgs e)
        {
            if (controlSurroundingMedium.ContainsFocus)
            {
                // If the entry is not a HomogeneousMedium, the cast yields null and null is
                // stored; the picker filter set in the constructor offers homogeneous media only.
                SurroundingMedium = controlSurroundingMedium.CatalogEntry as HomogeneousMedium;
            }
        }

        private void physicalBoxDistanceSourceToLightGuide_ValueChanged(object sender, EventArgs e)
        {
            if ((sender as Control).ContainsFocus)
            {
                DistanceSourceToLightGuide = physicalBoxDistanceSourceToLightGuide.DoubleValue;
            }
        }

        private void controlFieldOfViewExtension_ValueChanged(object sender, EventArgs e)
        {
            if ((sender as Control).ContainsFocus)
            {
                FieldOfViewExtension = controlFieldOfViewExtension.VectorD;
            }
        }

        private void controlFieldOfViewOffset_ValueChanged(object sender, EventArgs e)
        {
            if ((sender as Control).ContainsFocus)
            {
                FieldOfViewOffset = controlFieldOfViewOffset.VectorD;
            }
        }

        #endregion PARAMPAGE 1

        #region PARAMPAGE 2

        private void controlAbsolutePositionIncoupling_ValueChanged(object sender, EventArgs e)
        {
            if ((sender as Control).ContainsFocus)
            {
                AbsolutePositionIncoupling = controlAbsolutePositionIncoupling.VectorD;
            }
        }

        private void physicalBoxThicknessOfLightGuide_ValueChanged(object sender, EventArgs e)
        {
            if ((sender as Control).ContainsFocus)
            {
                ThicknessOfLightGuide = physicalBoxThicknessOfLightGuide.DoubleValue;
            }
        }

        private void controlLightGuideMedium_CatalogEntryChanged(object sender, EventArgs e)
        {
            if (controlLightGuideMedium.ContainsFocus)
            {
                // Same cast and filter rule as for the surrounding medium, and the consistency
                // check runs again through the setter.
                LightGuideMedium = controlLightGuideMedium.CatalogEntry as HomogeneousMedium;
            }
        }

        private void checkBoxDesignForReflection_CheckedChanged(object sender, EventArgs e)
        {
            if ((sender as Control).ContainsFocus)
            {
                // Stores the flag only; unlike the fixed-period box, it changes no other controls.
                DesignForReflection = checkBoxDesignForReflection.Checked;
            }
        }

        private void controlRelativePositionIncouplingToOutcoupling_ValueChanged(object sender, EventArgs e)
        {
            if ((sender as Control).ContainsFocus)
            {
                RelativePositionIncouplingToOutcoupling = controlRelativePositionIncouplingToOutcoupling.VectorD;
            }
        }

        private void physicalBoxIncouplingGratingOrientation_ValueChanged(object sender, EventArgs e)
        {
            if ((sender as Control).ContainsFocus)
            {
                IncouplingGratingOrientation = physicalBoxIncouplingGratingOrientation.DoubleValue;
            }
        }

        private void checkBoxFixedIncouplingPeriod_CheckedChanged(object sender, EventArgs e)
        {
            if ((sender as Control).ContainsFocus)
            {
                // Through the setter, a user toggle also swaps the visible period and mode-density
                // inputs.
                FixedIncouplingPeriod = checkBoxFixedIncouplingPeriod.Checked;
            }
        }

        private void physicalBoxIncouplingGratingPeriod_ValueChanged(object sender, EventArgs e)
        {
            if ((sender as Control).ContainsFocus)
            {
                // Fires only while the period box is visible, because a hidden box cannot hold
                // focus.
                IncouplingGratingPeriod = physicalBoxIncouplingGratingPeriod.DoubleValue;
            }
        }

        private void physicalBoxDesiredModeDensity_ValueChanged(object sender, EventArgs e)
        {
            if ((sender as Control).ContainsFocus)
            {
                // The designer gives this box a lower limit of 0.0005, so values below it never
                // reach the calculator through this path.
                DesiredModeDensity = physicalBoxDesiredModeDensity.DoubleValue;
            }
        }

        private void physicalBoxEyePupilGratingDeflectionAngle_ValueChanged(object sender, EventArgs e)
        {
            if ((sender as Control).ContainsFocus)
            {
                EyePupilGratingDeflectionAngle = physicalBoxEyePupilGratingDeflectionAngle.DoubleValue;
            }
        }

        #endregion PARAMPAGE 2

        #region PARAMPAGE 3

        private void physicalBoxDistanceLightGuideToEye_ValueChanged(object sender, EventArgs e)
        {
            if ((sender as Control).ContainsFocus)
            {
                DistanceLightGuideToEye = physicalBoxDistanceLightGuideToEye.DoubleValue;
            }
        }

        private void controlSizeOfEyeBox_ValueChanged(object sender, EventArgs e)
        {
            if ((sender as Control).ContainsFocus)
            {
                SizeOfEyeBox = controlSizeOfEyeBox.VectorD;
            }
        }

        #endregion PARAMPAGE 3

        /// <summary>
        /// The button shows its running state itself; startCalculation resets it once the work
        /// ends.
        /// </summary>
        private void buttonStartStop_StartClicked(object sender, EventArgs e)
        {
            startCalculation();
        }

        private void buttonStartStop_StopClicked(object sender, EventArgs e)
        {
            // Cancel only prevents a task that has not yet started, so the button stays disabled
            // until startCalculation finishes and re-enables it.
            buttonStartStop.Enabled = false; // block button until calculation has been stopped
            _cancellationTokenSource.Cancel();
        }
        #endregion Events

        #region Component Designer generated code

        /// <summary>
        /// Disposes the components container as well as the base control with its children.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Builds the three tabs (incident light, light guide, outgoing light) and the start/stop
        /// button, and wires every ValueChanged, CheckedChanged and CatalogEntryChanged event to
        /// the focus-guarded handlers above. Field-of-view extension, beam size and eye-box size
        /// are given a lower limit of zero and marked so that zero itself is not allowed.
        /// </summary>
        private void InitializeComponent()
        {
            components = new Container();
            ComponentResourceManager resources = new ComponentResourceManager(typeof(ControlLayoutDesignCalculator));
            labelWavelength = new Label();
            physicalBoxWavelength = new PhysicalUnitTextBox();
            physicalBoxThicknessOfLightGuide = new PhysicalUnitTextBox();
            controlSizeOfEyeBox = new ControlVectorD();
            labelDistanceLightGuideToEye = new Label();
            physicalBoxDistanceLightGuideToEye = new PhysicalUnitTextBox();
            controlFieldOfViewExtension = new ControlVectorD();
            controlFieldOfViewOffset = new ControlVectorD();
            checkBoxDesignForReflection = new CheckBox();
            checkBoxFixedIncouplingPeriod = new CheckBox();
            labelThicknessOfLightGuide = new Label();
            labelDistanceSourceToLightGuide = new Label();
            physicalBoxDistanceSourceToLightGuide = new PhysicalUnitTextBox();
            controlBeamSize = new ControlVectorD();
            controlRelativePositionIncouplingToOutcoupling = new ControlVectorD();
            controlAbsolutePositionIncoupling = new ControlVectorD();
            groupBoxGratingParameters = new GroupBox();
            labelDesiredModeDensity = new Label();
            physicalBoxEyePupilGratingDeflectionAngle = new PhysicalUnitTextBox();
            labelEyePupilGratingDeflectionAngle = new Label();
            physicalBoxIncouplingGratingPeriod = new PhysicalUnitTextBox();
            labelIncouplingGratingPeriod = new Label();
            physicalBoxIncouplingGratingOrientation = new PhysicalUnitTextBox();
            labelIncouplingGratingOrientation = new Label();
            physicalBoxDesiredModeDensity = new PhysicalUnitTextBox();
            tabControlMain = new TabControl();
            tabPageIncidentLight = new TabPage();
            groupBoxFieldOfView = new GroupBox();
            controlSurroundingMedium = new ControlSingleCatalogEntry();
            tabPage2 = new TabPage();
            controlLightGuideMedium = new ControlSingleCatalogEntry();
            tabPage3 = new TabPage();
            buttonStartStop = new ButtonStartStop();
            groupBoxGratingParameters.SuspendLayout();
            tabControlMain.SuspendLayout();
            tabPageIncidentLight.SuspendLayout();
            groupBoxFieldOfView.SuspendLayout();
            tabPage2.SuspendLayout();
            tabPage3.SuspendLayout();
            SuspendLayout();
            // 
            // labelWavelength
            // 
            labelWavelength.AutoSize = true;
            labelWavelength.Location = new Point(16, 19);
            labelWavelength.Margin = new Padding(16, 16, 3, 0);
            labelWavelength.Name = "labelWavelength";
            labelWavelength.Size = new Size(65, 13);
            labelWavelength.TabIndex = 0;
            labelWavelength.Text = "Wavelength";
            // 
            // physicalBoxWavelength
            // 
            physicalBoxWavelength.CausesValidation = false;
            physicalBoxWavelength.Location = new Point(177, 16);
            physicalBoxWavelength.MaximumSize = new Size(300, 24);
            physicalBoxWavelength.MinimumSize = new Size(0, 24);
            physicalBoxWavelength.Name = "physicalBoxWavelength";
            physicalBoxWavelength.Size = new Size(110, 24);
            physicalBoxWavelength.TabIndex = 1;
            physicalBoxWavelength.TextboxBackColor = SystemColors.Window;
            physicalBoxWavelength.ValueChanged += new EventHandler(physicalBoxWavelength_ValueChanged);
            // 
            // physicalBoxThicknessOfLightGuide
            // 
            physicalBoxThicknessOfLightGuide.CausesValidation = false;
            physicalBoxThicknessOfLightGuide.Location = new Point(177, 85);
            physicalBoxThicknessOfLightGuide.MaximumSize = new Size(300, 24);
            physicalBoxThicknessOfLightGuide.MinimumSize = new Size(0, 24);
            physicalBoxThicknessOfLightGuide.Name = "physicalBoxThicknessOfLightGuide";
            physicalBoxThicknessOfLightGuide.Size = new Size(110, 24);
            physicalBoxThicknessOfLightGuide.TabIndex = 3;
            physicalBoxThicknessOfLightGuide.TextboxBackColor = SystemColors.Window;
            physicalBoxThicknessOfLightGuide.ValueChanged += new EventHandler(physicalBoxThicknessOfLightGuide_ValueChanged);
            // 
            // controlSizeOfEyeBox
            // 
            controlSizeOfEyeBox.Description = "Size of Eye Box";
            controlSizeOfEyeBox.Location = new Point(15, 47);
            controlSizeOfEyeBox.MaximumSize = new Size(1000, 24);
            controlSizeOfEyeBox.MinimumSize = new Size(250, 24);
            controlSizeOfEyeBox.MinimumValue = 0d;
            controlSizeOfEyeBox.MinimumValueIsAllowed = false;
            controlSizeOfEyeBox.Name = "controlSizeOfEyeBox";
            controlSizeOfEyeBox.Size = new Size(402, 24);
            controlSizeOfEyeBox.SizeOfPhysicalUnitTextBoxes = 110;
            controlSizeOfEyeBox.TabIndex = 2;
            controlSizeOfEyeBox.ValueChanged += new EventHandler(controlSizeOfEyeBox_ValueChanged);
            // 
            // labelDistanceLightGuideToEye
            // 
            labelDistanceLightGuideToEye.AutoSize = true;
            labelDistanceLightGuideToEye.Location = new Point(16, 19);
            labelDistanceLightGuideToEye.Name = "labelDistanceLightGuideToEye";
            labelDistanceLightGuideToEye.Size = new Size(139, 13);
            labelDistanceLightGuideToEye.TabIndex = 0;
            labelDistanceLightGuideToEye.Text = "Distance Light Guide to Eye";
            // 
            // physicalBoxDistanceLightGuideToEye
            // 
            physicalBoxDistanceLightGuideToEye.CausesValidation = false;
            physicalBoxDistanceLightGuideToEye.Location = new Point(177, 16);
            physicalBoxDistanceLightGuideToEye.MaximumSize = new Size(300, 24);
            physicalBoxDistanceLightGuideToEye.MinimumSize = new Size(0, 24);
            physicalBoxDistanceLightGuideToEye.Name = "physicalBoxDistanceLightGuideToEye";
            physicalBoxDistanceLightGuideToEye.Size = new Size(110, 24);
            physicalBoxDistanceLightGuideToEye.TabIndex = 1;
            physicalBoxDistanceLightGuideToEye.TextboxBackColor = SystemColors.Window;
            physicalBoxDistanceLightGuideToEye.ValueChanged += new EventHandler(physicalBoxDistanceLightGuideToEye_ValueChanged);
            // 
            // controlFieldOfViewExtension
            // 
            controlFieldOfViewExtension.Description = "Extension";
            controlFieldOfViewExtension.Location = new Point(11, 16);
            controlFieldOfViewExtension.Margin = new Padding(8, 3, 3, 3);
            controlFieldOfViewExtension.MaximumSize = new Size(1000, 24);
            controlFieldOfViewExtension.MinimumSize = new Size(250, 24);
            controlFieldOfViewExtension.MinimumValue = 0d;
            controlFieldOfViewExtension.MinimumValueIsAllowed = false;
            controlFieldOfViewExtension.Name = "controlFieldOfViewExtension";
            controlFieldOfViewExtension.PhysicalProperty = PhysicalProperty.Angle;
            controlFieldOfViewExtension.Size = new Size(387, 24);
            controlFieldOfViewExtension.SizeOfPhysicalUnitTextBoxes = 110;
            controlFieldOfViewExtension.TabIndex = 0;
            controlFieldOfViewExtension.ValueChanged += new EventHandler(controlFieldOfViewExtension_ValueChanged);
            // 
            // controlFieldOfViewOffset
            // 
            controlFieldOfViewOffset.Description = "Offset";
            controlFieldOfViewOffset.Location = new Point(14, 43);
            controlFieldOfViewOffset.MaximumSize = new Size(1000, 24);
            controlFieldOfViewOffset.MinimumSize = new Size(250, 24);
            controlFieldOfViewOffset.Name = "controlFieldOfViewOffset";
            controlFieldOfViewOffset.PhysicalProperty = PhysicalProperty.Angle;
            controlFieldOfViewOffset.Size = new Size(384, 24);
            controlFieldOfViewOffset.SizeOfPhysicalUnitTextBoxes = 110;
            controlFieldOfViewOffset.TabIndex = 1;
            controlFieldOfViewOffset.UseForExtension = false;
            controlFieldOfViewOffset.ValueChanged += new EventHandler(controlFieldOfViewOffset_ValueChanged);
            // 
            // checkBoxDesignForReflection
            // 
            checkBoxDesignForReflection.AutoSize = true;
            checkBoxDesignForReflection.Location = new Point(18, 120);
            checkBoxDesignForReflection.Name = "checkBoxDesignForReflection";
            checkBoxDesignForReflection.Size = new Size(125, 17);
            checkBoxDesignForReflection.TabIndex = 4;
            checkBoxDesignForReflection.Text = "Design for Reflection";
            checkBoxDesignForReflection.UseVisualStyleBackColor = true;
            checkBoxDesignForReflection.CheckedChanged += new EventHandler(checkBoxDesignForReflection_CheckedChanged);
            // 
            // checkBoxFixedIncouplingPeriod
            // 
            checkBoxFixedIncouplingPeriod.AutoSize = true;
            checkBoxFixedIncouplingPeriod.Location = new Point(11, 47);
            checkBoxFixedIncouplingPeriod.Name = "checkBoxFixedIncouplingPeriod";
            checkBoxFixedIncouplingPeriod.Size = new Size(136, 17);
            checkBoxFixedIncouplingPeriod.TabIndex = 2;
            checkBoxFixedIncouplingPeriod.Text = "Fixed Incoupling Period";
            checkBoxFixedIncouplingPeriod.UseVisualStyleBackColor = true;
            checkBoxFixedIncouplingPeriod.CheckedChanged += new EventHandler(checkBoxFixedIncouplingPeriod_CheckedChanged);
            // 
            // labelThicknessOfLightGuide
            // 
            labelThicknessOfLightGuide.AutoSize = true;
            labelThicknessOfLightGuide.Location = new Point(15, 88);
            labelThicknessOfLightGuide.Name = "labelThicknessOfLightGuide";
            labelThicknessOfLightGuide.Size = new Size(125, 13);
            labelThicknessOfLightGuide.TabIndex = 2;
            labelThicknessOfLightGuide.Text = "Thickness of Light Guide";
            // 
            // labelDistanceSourceToLightGuide
            // 
            labelDistanceSourceToLightGuide.AutoSize = true;
            labelDistanceSourceToLightGuide.Location = new Point(16, 86);
            labelDistanceSourceToLightGuide.Name = "labelDistanceSourceToLightGuide";
            labelDistanceSourceToLightGuide.Size = new Size(155, 13);
            labelDistanceSourceToLightGuide.TabIndex = 3;
            labelDistanceSourceToLightGuide.Text = "Distance Source to Light Guide";
            // 
            // physicalBoxDistanceSourceToLightGuide
            // 
            physicalBoxDistanceSourceToLightGuide.CausesValidation = false;
            physicalBoxDistanceSourceToLightGuide.Location = new Point(177, 83);
            physicalBoxDistanceSourceToLightGuide.MaximumSize = new Size(300, 24);
            physicalBoxDistanceSourceToLightGuide.MinimumDouble = 0d;
            physicalBoxDistanceSourceToLightGuide.MinimumSize = new Size(0, 24);
            physicalBoxDistanceSourceToLightGuide.Name = "physicalBoxDistanceSourceToLightGuide";
            physicalBoxDistanceSourceToLightGuide.Size = new Size(110, 24);
            physicalBoxDistanceSourceToLightGuide.TabIndex = 4;
            physicalBoxDistanceSourceToLightGuide.TextboxBackColor = SystemColors.Window;
            physicalBoxDistanceSourceToLightGuide.ValueChanged += new EventHandler(physicalBoxDistanceSourceToLightGuide_ValueChanged);
            // 
            // controlBeamSize
            // 
            controlBeamSize.Description = "Beam Size";
            controlBeamSize.Location = new Point(15, 47);
            controlBeamSize.Margin = new Padding(3, 8, 3, 3);
            controlBeamSize.MaximumSize = new Size(1000, 24);
            controlBeamSize.MinimumSize = new Size(250, 24);
            controlBeamSize.MinimumValue = 0d;
            controlBeamSize.MinimumValueIsAllowed = false;
            controlBeamSize.Name = "controlBeamSize";
            controlBeamSize.Size = new Size(402, 24);
            controlBeamSize.SizeOfPhysicalUnitTextBoxes = 110;
            controlBeamSize.TabIndex = 2;
            controlBeamSize.ValueChanged += new EventHandler(controlBeamSize_ValueChanged);
            // 
            // controlRelativePositionIncouplingToOutcoupling
            // 
            controlRelativePositionIncouplingToOutcoupling.Description = "Position Outcoupling Grating \r\n(Relative to Incoupling One)";
            controlRelativePositionIncouplingToOutcoupling.Location = new Point(15, 48);
            controlRelativePositionIncouplingToOutcoupling.MaximumSize = new Size(1000, 48);
            controlRelativePositionIncouplingToOutcoupling.MinimumSize = new Size(250, 24);
            controlRelativePositionIncouplingToOutcoupling.Name = "controlRelativePositionIncouplingToOutcoupling";
            controlRelativePositionIncouplingToOutcoupling.Size = new Size(402, 27);
            controlRelativePositionIncouplingToOutcoupling.SizeOfPhysicalUnitTextBoxes = 110;
            controlRelativePositionIncouplingToOutcoupling.TabIndex = 1;
            controlRelativePositionIncouplingToOutcoupling.UseForExtension = false;
            controlRelativePositionIncouplingToOutcoupling.ValueChanged += new EventHandler(controlRelativePositionIncouplingToOutcoupling_ValueChanged);
            // 
            // controlAbsolutePositionIncoupling
            // 
            controlAbsolutePositionIncoupling.Description = "Absolute Position \r\n(of Incoupling Grating)";
            controlAbsolutePositionIncoupling.Location = new Point(15, 14);
            controlAbsolutePositionIncoupling.MaximumSize = new Size(1000, 48);
            controlAbsolutePositionIncoupling.MinimumSize = new Size(250, 24);
            controlAbsolutePositionIncoupling.Name = "controlAbsolutePositionIncoupling";
            controlAbsolutePositionIncoupling.Size = new Size(402, 30);
            controlAbsolutePositionIncoupling.SizeOfPhysicalUnitTextBoxes = 110;
            controlAbsolutePositionIncoupling.TabIndex = 0;
            controlAbsolutePositionIncoupling.UseForExtension = false;
            controlAbsolutePositionIncoupling.ValueChanged += new EventHandler(controlAbsolutePositionIncoupling_ValueChanged);
            // 
            // groupBoxGratingParameters
            // 
            groupBoxGratingParameters.Controls.Add(labelDesiredModeDensity);
            groupBoxGratingParameters.Controls.Add(physicalBoxEyePupilGratingDeflectionAngle);
            groupBoxGratingParameters.Controls.Add(labelEyePupilGratingDeflectionAngle);
            groupBoxGratingParameters.Controls.Add(physicalBoxIncouplingGratingPeriod);
            groupBoxGratingParameters.Controls.Add(labelIncouplingGratingPeriod);
            groupBoxGratingParameters.Controls.Add(physicalBoxIncouplingGratingOrientation);
            groupBoxGratingParameters.Controls.Add(labelIncouplingGratingOrientation);
            groupBoxGratingParameters.Controls.Add(checkBoxFixedIncouplingPeriod);
            groupBoxGratingParameters.Controls.Add(physicalBoxDesiredModeDensity);
            groupBoxGratingParameters.Location = new Point(18, 238);
            groupBoxGratingParameters.Margin = new Padding(3, 8, 3, 3);
            groupBoxGratingParameters.Name = "groupBoxGratingParameters";
            groupBoxGratingParameters.Size = new Size(408, 134);
            groupBoxGratingParameters.TabIndex = 0;
            groupBoxGratingParameters.TabStop = false;
            groupBoxGratingParameters.Text = "Grating Parameters";
            // 
            // labelDesiredModeDensity
            // 
            labelDesiredModeDensity.AutoSize = true;
            labelDesiredModeDensity.Location = new Point(9, 72);
            labelDesiredModeDensity.Margin = new Padding(3, 8, 3, 0);
            labelDesiredModeDensity.Name = "labelDesiredModeDensity";
            labelDesiredModeDensity.Size = new Size(111, 13);
            labelDesiredModeDensity.TabIndex = 3;
            labelDesiredModeDensity.Text = "Desired Mode Density";
            // 
            // physicalBoxEyePupilGratingDeflectionAngle
            // 
            physicalBoxEyePupilGratingDeflectionAngle.CausesValidation = false;
            physicalBoxEyePupilGratingDeflectionAngle.Location = new Point(289, 103);
            physicalBoxEyePupilGratingDeflectionAngle.MaximumSize = new Size(300, 24);
            physicalBoxEyePupilGratingDeflectionAngle.MaximumValueIsAllowed = false;
            physicalBoxEyePupilGratingDeflectionAngle.MinimumSize = new Size(0, 24);
            physicalBoxEyePupilGratingDeflectionAngle.MinimumValueIsAllowed = false;
            physicalBoxEyePupilGratingDeflectionAngle.Name = "physicalBoxEyePupilGratingDeflectionAngle";
            physicalBoxEyePupilGratingDeflectionAngle.PhysicalProperty = PhysicalProperty.Angle;
            physicalBoxEyePupilGratingDeflectionAngle.Size = new Size(110, 24);
            physicalBoxEyePupilGratingDeflectionAngle.TabIndex = 8;
            physicalBoxEyePupilGratingDeflectionAngle.TextboxBackColor = SystemColors.Window;
            physicalBoxEyePupilGratingDeflectionAngle.ValueChanged += new EventHandler(physicalBoxEyePupilGratingDeflectionAngle_ValueChanged);
            // 
            // labelEyePupilGratingDeflectionAngle
            // 
            labelEyePupilGratingDeflectionAngle.AutoSize = true;
            labelEyePupilGratingDeflectionAngle.Location = new Point(8, 106);
            labelEyePupilGratingDeflectionAngle.Name = "labelEyePupilGratingDeflectionAngle";
            labelEyePupilGratingDeflectionAngle.Size = new Size(192, 13);
            labelEyePupilGratingDeflectionAngle.TabIndex = 7;
            labelEyePupilGratingDeflectionAngle.Text = "Deflection Angle of Eye Pupil Expander";
            // 
            // physicalBoxIncouplingGratingPeriod
            // 
            physicalBoxIncouplingGratingPeriod.CausesValidation = false;
            physicalBoxIncouplingGratingPeriod.Location = new Point(289, 69);
            physicalBoxIncouplingGratingPeriod.MaximumSize = new Size(300, 24);
            physicalBoxIncouplingGratingPeriod.MinimumSize = new Size(0, 24);
            physicalBoxIncouplingGratingPeriod.Name = "physicalBoxIncouplingGratingPeriod";
            physicalBoxIncouplingGratingPeriod.Size = new Size(110, 24);
            physicalBoxIncouplingGratingPeriod.TabIndex = 4;
            physicalBoxIncouplingGratingPeriod.TextboxBackColor = SystemColors.Window;
            physicalBoxIncouplingGratingPeriod.ValueChanged += new EventHandler(physicalBoxIncouplingGratingPeriod_ValueChanged);
            // 
            // labelIncouplingGratingPeriod
            // 
            labelIncouplingGratingPeriod.AutoSize = true;
            labelIncouplingGratingPeriod.Location = new Point(9, 72);
            labelIncouplingGratingPeriod.Name = "labelIncouplingGratingPeriod";
            labelIncouplingGratingPeriod.Size = new Size(126, 13);
            labelIncouplingGratingPeriod.TabIndex = 5;
            labelIncouplingGratingPeriod.Text = "Period Incoupling Grating";
            // 
            // physicalBoxIncouplingGratingOrientation
            // 
            physicalBoxIncouplingGratingOrientation.CausesValidation = false;
            physicalBoxIncouplingGratingOrientation.Location = new Point(289, 18);
            physicalBoxIncouplingGratingOrientation.MaximumSize = new Size(300, 24);
            physicalBoxIncouplingGratingOrientation.MinimumSize = new Size(0, 24);
            physicalBoxIncouplingGratingOrientation.Name = "physicalBoxIncouplingGratingOrientation";
            physicalBoxIncouplingGratingOrientation.PhysicalProperty = PhysicalProperty.Angle;
            physicalBoxIncouplingGratingOrientation.Size = new Size(110, 24);
            physicalBoxIncouplingGratingOrientation.TabIndex = 1;
            physicalBoxIncouplingGratingOrientation.TextboxBackColor = SystemColors.Window;
            physicalBoxIncouplingGratingOrientation.ValueChanged += new EventHandler(physicalBoxIncouplingGratingOrientation_ValueChanged);
            // 
            // labelIncouplingGratingOrientation
            // 
            labelIncouplingGratingOrientation.AutoSize = true;
            labelIncouplingGratingOrientation.Location = new Point(9, 21);
            labelIncouplingGratingOrientation.Name = "labelIncouplingGratingOrientation";
            labelIncouplingGratingOrientation.Size = new Size(147, 13);
            labelIncouplingGratingOrientation.TabIndex = 0;
            labelIncouplingGratingOrientation.Text = "Orientation Incoupling Grating";
            // 
            // physicalBoxDesiredModeDensity
            // 
            physicalBoxDesiredModeDensity.CausesValidation = false;
            physicalBoxDesiredModeDensity.Location = new Point(289, 69);
            physicalBoxDesiredModeDensity.MaximumSize = new Size(300, 24);
            physicalBoxDesiredModeDensity.MinimumDouble = 0.0005;
            physicalBoxDesiredModeDensity.MinimumSize = new Size(0, 24);
            physicalBoxDesiredModeDensity.Name = "physicalBoxDesiredModeDensity";
            physicalBoxDesiredModeDensity.Size = new Size(110, 24);
            physicalBoxDesiredModeDensity.TabIndex = 6;
            physicalBoxDesiredModeDensity.TextboxBackColor = SystemColors.Window;
            physicalBoxDesiredModeDensity.ValueChanged += new EventHandler(physicalBoxDesiredModeDensity_ValueChanged);
            // 
            // tabControlMain
            // 
            tabControlMain.Controls.Add(tabPageIncidentLight);
            tabControlMain.Controls.Add(tabPage2);
            tabControlMain.Controls.Add(tabPage3);
            tabControlMain.Dock = DockStyle.Top;
            tabControlMain.Location = new Point(0, 0);
            tabControlMain.Name = "tabControlMain";
            tabControlMain.SelectedIndex = 0;
            tabControlMain.Size = new Size(446, 405);
            tabControlMain.TabIndex = 0;
            // 
            // tabPageIncidentLight
            // 
            tabPageIncidentLight.Controls.Add(groupBoxFieldOfView);
            tabPageIncidentLight.Controls.Add(controlSurroundingMedium);
            tabPageIncidentLight.Controls.Add(labelDistanceSourceToLightGuide);
            tabPageIncidentLight.Controls.Add(labelWavelength);
            tabPageIncidentLight.Controls.Add(physicalBoxWavelength);
            tabPageIncidentLight.Controls.Add(physicalBoxDistanceSourceToLightGuide);
            tabPageIncidentLight.Controls.Add(controlBeamSize);
            tabPageIncidentLight.Location = new Point(4, 22);
            tabPageIncidentLight.Name = "tabPageIncidentLight";
            tabPageIncidentLight.Padding = new Padding(3);
            tabPageIncidentLight.Size = new Size(438, 379);
            tabPageIncidentLight.TabIndex = 0;
            tabPageIncidentLight.Text = "Incident Light";
            tabPageIncidentLight.UseVisualStyleBackColor = true;
            // 
            // groupBoxFieldOfView
            // 
            groupBoxFieldOfView.Controls.Add(controlFieldOfViewExtension);
            groupBoxFieldOfView.Controls.Add(controlFieldOfViewOffset);
            groupBoxFieldOfView.Location = new Point(18, 204);
            groupBoxFieldOfView.Margin = new Padding(3, 8, 3, 3);
            groupBoxFieldOfView.Name = "groupBoxFieldOfView";
            groupBoxFieldOfView.Size = new Size(408, 77);
            groupBoxFieldOfView.TabIndex = 6;
            groupBoxFieldOfView.TabStop = false;
            groupBoxFieldOfView.Text = "Field of View";
            // 
            // controlSurroundingMedium
            // 
            controlSurroundingMedium.Caption = "Surrounding Medium";
            controlSurroundingMedium.EnableEdit = true;
            controlSurroundingMedium.EnableLoad = true;
            controlSurroundingMedium.EnableView = true;
            controlSurroundingMedium.Location = new Point(19, 114);
            controlSurroundingMedium.Margin = new Padding(3, 8, 3, 3);
            controlSurroundingMedium.MinimumSize = new Size(200, 79);
            controlSurroundingMedium.Name = "controlSurroundingMedium";
            controlSurroundingMedium.Size = new Size(408, 79);
            controlSurroundingMedium.TabIndex = 5;
            controlSurroundingMedium.CatalogEntryChanged += new EventHandler(controlSurroundingMedium_CatalogEntryChanged);
            // 
            // tabPage2
            // 
            tabPage2.Controls.Add(controlLightGuideMedium);
            tabPage2.Controls.Add(controlRelativePositionIncouplingToOutcoupling);
            tabPage2.Controls.Add(controlAbsolutePositionIncoupling);
            tabPage2.Controls.Add(checkBoxDesignForReflection);
            tabPage2.Controls.Add(labelThicknessOfLightGuide);
            tabPage2.Controls.Add(groupBoxGratingParameters);
            tabPage2.Controls.Add(physicalBoxThicknessOfLightGuide);
            tabPage2.Location = new Point(4, 22);
            tabPage2.Name = "tabPage2";
            tabPage2.Padding = new Padding(3);
            tabPage2.Size = new Size(438, 379);
            tabPage2.TabIndex = 1;
            tabPage2.Text = "Light Guide";
            tabPage2.UseVisualStyleBackColor = true;
            // 
            // controlLightGuideMedium
            // 
            controlLightGuideMedium.Caption = "Light Guide Medium";
            controlLightGuideMedium.EnableEdit = true;
            controlLightGuideMedium.EnableLoad = true;
            controlLightGuideMedium.EnableView = true;
            controlLightGuideMedium.Location = new Point(18, 148);
            controlLightGuideMedium.Margin = new Padding(3, 8, 3, 3);
            controlLightGuideMedium.MinimumSize = new Size(200, 79);
            controlLightGuideMedium.Name = "controlLightGuideMedium";
            controlLightGuideMedium.Size = new Size(408, 79);
            controlLightGuideMedium.TabIndex = 5;
            controlLightGuideMedium.CatalogEntryChanged += new EventHandler(controlLightGuideMedium_CatalogEntryChanged);
            // 
            // tabPage3
            // 
            tabPage3.Controls.Add(controlSizeOfEyeBox);
            tabPage3.Controls.Add(labelDistanceLightGuideToEye);
            tabPage3.Controls.Add(physicalBoxDistanceLightGuideToEye);
            tabPage3.Location = new Point(4, 22);
            tabPage3.Name = "tabPage3";
            tabPage3.Size = new Size(438, 379);
            tabPage3.TabIndex = 2;
            tabPage3.Text = "Outgoing Light";
            tabPage3.UseVisualStyleBackColor = true;
            // 
            // buttonStartStop
            // 
            buttonStartStop.Anchor = AnchorStyles.Bottom | AnchorStyles.Left;
            buttonStartStop.Image = (Image)resources.GetObject("buttonStartStop.Image");
            buttonStartStop.ImageAlign = ContentAlignment.MiddleRight;
            buttonStartStop.Location = new Point(181, 411);
            buttonStartStop.Margin = new Padding(3, 3, 3, 8);
            buttonStartStop.Name = "buttonStartStop";
            buttonStartStop.Size = new Size(110, 24);
            buttonStartStop.StartString = "Create Result";
            buttonStartStop.TabIndex = 1;
            buttonStartStop.Text = "Create Result";
            buttonStartStop.TextAlign = ContentAlignment.MiddleLeft;
            buttonStartStop.TextImageRelation = TextImageRelation.ImageBeforeText;
            buttonStartStop.UseVisualStyleBackColor = true;
            buttonStartStop.StartClicked += new EventHandler(buttonStartStop_StartClicked);
            buttonStartStop.StopClicked += new EventHandler(buttonStartStop_StopClicked);
            // 
            // ControlLayoutDesignCalculator
            // 
            AutoScaleMode = AutoScaleMode.None;
            Controls.Add(buttonStartStop);
            Controls.Add(tabControlMain);
            Name = "ControlLayoutDesignCalculator";
            Size = new Size(446, 437);
            groupBoxGratingParameters.ResumeLayout(false);
            groupBoxGratingParameters.PerformLayout();
            tabControlMain.ResumeLayout(false);
            tabPageIncidentLight.ResumeLayout(false);
            tabPageIncidentLight.PerformLayout();
            groupBoxFieldOfView.ResumeLayout(false);
            tabPage2.ResumeLayout(false);
            tabPage2.PerformLayout();
            tabPage3.ResumeLayout(false);
            tabPage3.PerformLayout();
            ResumeLayout(false);
        }

        #endregion Component Designer generated code
    }
}
