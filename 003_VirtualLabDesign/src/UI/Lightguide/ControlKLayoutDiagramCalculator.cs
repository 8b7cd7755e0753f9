/*
 * Provides a Windows Forms editor for a KLayoutDiagramGenerator and runs its k-layout generation
 * on a background task. Every editable value lives in the generator. Each public property writes
 * into the generator, then pushes the value into its UI control only when the control shows
 * something else. Each control's change handler writes back into its property only while that
 * control has focus, so programmatic updates do not echo back. Wavelength and medium changes also
 * refresh ErrorMessages through the generator's consistency check. The start/stop button drives
 * startCalculation, which owns the cancellation token source that the stop handler cancels.
 */
using System;
using System.ComponentModel;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;
using VirtualLab.Design.Core.Lightguide;
using VirtualLabAPI.Core.Common;
using VirtualLabAPI.Core.Materials;
using VirtualLabAPI.Core.Numerics;
using VirtualLabAPI.Core.OpticalSystems;
using VirtualLabAPI.UI.ViewSettings_SaveAndLoad;
using VirtualLabAPI.UI.BasicUI;
using VirtualLabAPI.UI.Calculators;
using VirtualLabAPI.UI.Catalogs;

namespace VirtualLab.Design.UI.Lightguide
{
    /// <summary>
    /// Edits the generator passed to the constructor. InitializeComponent builds two tabs, for
    /// physical settings and view settings, with the start/stop button below them.
    /// </summary>
    public class ControlKLayoutDiagramCalculator : ControlCalculatorBase
    {
        /// <summary>
        /// Created anew by each startCalculation run and cancelled by the stop handler; it is null
        /// until the first run and is handed both to the generator and to Task.Run.
        /// </summary>
        private System.Threading.CancellationTokenSource _cancellationTokenSource;

        /// <summary>
        /// Backing field of ActualCalculator; every public property reads and writes the generator
        /// through it, so it must be assigned before any of them is used.
        /// </summary>
        private KLayoutDiagramGenerator _calculatorToEdit;

        /// <summary>
        /// Designer container, released in Dispose when disposing is true.
        /// </summary>
        private System.ComponentModel.IContainer components;
        private VirtualLabAPI.UI.BasicUI.ButtonStartStop buttonStartStop;
        private VirtualLabAPI.UI.BasicUI.PhysicalUnitTextBox physicalBoxWavelength;
        private System.Windows.Forms.Label labelWavelength;
        private VirtualLabAPI.UI.Catalogs.ControlSingleCatalogEntry controlSurroundingMedium;
        private VirtualLabAPI.UI.Catalogs.ControlSingleCatalogEntry controlLightGuideMedium;
        private VirtualLabAPI.UI.BasicUI.ControlVectorD controlFieldOfViewExtension;
        private VirtualLabAPI.UI.BasicUI.ControlVectorD controlFieldOfViewOffset;
        private System.Windows.Forms.Label labelIncouplingGrating;
        private System.Windows.Forms.Label labelEyePupilExpander;
        private System.Windows.Forms.Label labelOutcouplingGrating;
        private System.Windows.Forms.GroupBox groupBoxGratingParameters;
        private System.Windows.Forms.Label labelGratingOrder;
        private System.Windows.Forms.Label labelRotationAngle;
        private System.Windows.Forms.Label labelPeriod;
        private VirtualLabAPI.UI.BasicUI.PhysicalUnitTextBox physicalBoxOutcouplingGratingOrder;
        private VirtualLabAPI.UI.BasicUI.PhysicalUnitTextBox physicalBoxOutcouplingGratingOrientation;
        private VirtualLabAPI.UI.BasicUI.PhysicalUnitTextBox physicalBoxOutcouplingGratingPeriod;
        private VirtualLabAPI.UI.BasicUI.PhysicalUnitTextBox physicalBoxEyePupilGratingOrder;
        private VirtualLabAPI.UI.BasicUI.PhysicalUnitTextBox physicalBoxEyePupilGratingOrientation;
        private VirtualLabAPI.UI.BasicUI.PhysicalUnitTextBox physicalBoxEyePupilGratingPeriod;
        private VirtualLabAPI.UI.BasicUI.PhysicalUnitTextBox physicalBoxIncouplingGratingOrder;
        private VirtualLabAPI.UI.BasicUI.PhysicalUnitTextBox physicalBoxIncouplingGratingOrientation;
        private VirtualLabAPI.UI.BasicUI.PhysicalUnitTextBox physicalBoxIncouplingGratingPeriod;
        private System.Windows.Forms.GroupBox groupBoxEnvironment;
        private System.Windows.Forms.GroupBox groupBoxFieldOfView;
        private System.Windows.Forms.TabControl tabControlMain;
        private System.Windows.Forms.TabPage tabPagePhysicalSettings;
        private System.Windows.Forms.TabPage tabPageViewSettings;
        private System.Windows.Forms.Label labelAccuracyFactor;
        private System.Windows.Forms.CheckBox checkBoxDrawFilledArea;
        private VirtualLabAPI.UI.BasicUI.PhysicalUnitTextBox physicalBoxAccuracyFactor;

        /// <summary>
        /// The controls are built first, since the limit settings below and the property setters
        /// reached through ActualCalculator all dereference control fields that are null before
        /// InitializeComponent runs.
        /// </summary>
        public ControlKLayoutDiagramCalculator(KLayoutDiagramGenerator calculator)
        {
            InitializeComponent();

            // Wavelength input is bounded by the material library's default wavelength range.
            physicalBoxWavelength.MinimumDouble = StandardMaterial.DefaultMinimumWavelength;
            physicalBoxWavelength.MaximumDouble = StandardMaterial.DefaultMaximumWavelength;
            // Both medium pickers are filtered to homogeneous media, matching the
            // HomogeneousMedium casts in their change handlers.
            controlSurroundingMedium.Filter = controlLightGuideMedium.Filter = CatalogFilter.HomogeneousMediumFilter;
            // All three grating periods take the smallest length the physical unit system provides
            // as their lower bound.
            physicalBoxIncouplingGratingPeriod.MinimumDouble = physicalBoxOutcouplingGratingPeriod.MinimumDouble = physicalBoxEyePupilGratingPeriod.MinimumDouble
                = PhysicalUnits.GetMinimumValue(PhysicalProperty.Length);
            // Rotation angles are limited to one full turn either way, in radians roughly -6.283
            // to 6.283.
            physicalBoxIncouplingGratingOrientation.MinimumDouble = physicalBoxEyePupilGratingOrientation.MinimumDouble = physicalBoxOutcouplingGratingOrientation.MinimumDouble = -2 * Math.PI;
            physicalBoxIncouplingGratingOrientation.MaximumDouble = physicalBoxEyePupilGratingOrientation.MaximumDouble = physicalBoxOutcouplingGratingOrientation.MaximumDouble = 2 * Math.PI;
            // Assigning the generator fills every box from it through the property setters; this
            // needs the controls and limits configured above.
            ActualCalculator = calculator;
        }

        /// <summary>
        /// Gets/sets the actual calculator
        /// </summary>
        public KLayoutDiagramGenerator ActualCalculator
        {
            get { return _calculatorToEdit; }
            // Stores the generator first, then passes each of its values through the matching
            // property. The generator receives its own values again while each setter copies the
            // value into its box, and the wavelength and medium setters refresh ErrorMessages. A
            // null value throws at the first read of value.Wavelength, after the field has already
            // been replaced.
            set
            {

                _calculatorToEdit = value;
                Wavelength = value.Wavelength;
                SurroundingMedium = value.SurroundingMedium;
                LightGuideMedium = value.LightGuideMedium;
                FieldOfViewExtension = value.FieldOfViewExtension;
                FieldOfViewOffset = value.FieldOfViewOffset;
                IncouplingGratingPeriod = value.IncouplingGratingPeriod;
                IncouplingGratingOrientation = value.IncouplingGratingOrientation;
                IncouplingGratingOrder = value.IncouplingGratingOrder;
                EyePupilGratingPeriod = value.EyePupilGratingPeriod;
                EyePupilGratingOrientation = value.EyePupilGratingOrientation;
                EyePupilGratingOrder = value.EyePupilGratingOrder;
                OutcouplingGratingPeriod = value.OutcouplingGratingPeriod;
                OutcouplingGratingOrientation = value.OutcouplingGratingOrientation;
                OutcouplingGratingOrder = value.OutcouplingGratingOrder;
                AccuracyFactorVisualization = value.AccuracyFactorVisualization;
                DrawFilledAreaForFOVBox = value.DrawFilledAreaForFOVBox;
            }
        }

        /// <inheritdoc />
        public override VirtualLabAPI.Core.Calculators.CalculatorBase Calculator => _calculatorToEdit;

        /// <inheritdoc />
        public override string HelpChapter => @"ts1092";

        /// <summary>
        /// Generator wavelength. Example: a value typed into the focused box arrives through
        /// physicalBoxWavelength_ValueChanged; the box already holds it, so only the generator and
        /// ErrorMessages change.
        /// </summary>
        public double Wavelength
        {
            get
            {
                return ActualCalculator.Wavelength;
            }

            set
            {
                ActualCalculator.Wavelength = value;
                // The inequality test skips reassigning a box that already holds the value, as
                // when the user's own edit triggered this setter.
                if (physicalBoxWavelength.DoubleValue != value)
                {
                    physicalBoxWavelength.DoubleValue = value;
                }

                // Re-run after every wavelength change so the reported errors match the new
                // wavelength.
                ErrorMessages = ActualCalculator.CheckConsistency();
            }
        }

        /// <summary>
        /// Surrounding medium; the picker's entry is compared with != as HomogeneousMedium, and
        /// like the wavelength the setter re-runs the consistency check.
        /// </summary>
        public HomogeneousMedium SurroundingMedium
        {
            get
            {
                return ActualCalculator.SurroundingMedium;
            }

            set
            {
                ActualCalculator.SurroundingMedium = value;
                if ((HomogeneousMedium) controlSurroundingMedium.CatalogEntry != value)
                {
                    controlSurroundingMedium.CatalogEntry = value;
                }

                ErrorMessages = ActualCalculator.CheckConsistency();
            }
        }

        /// <summary>
        /// Same pattern as SurroundingMedium, for the medium of the light guide itself.
        /// </summary>
        public HomogeneousMedium LightGuideMedium
        {
            get
            {
                return ActualCalculator.LightGuideMedium;
            }

            set
            {
                ActualCalculator.LightGuideMedium = value;
                if ((HomogeneousMedium)controlLightGuideMedium.CatalogEntry != value)
                {
                    controlLightGuideMedium.CatalogEntry = value;
                }

                ErrorMessages = ActualCalculator.CheckConsistency();
            }
        }

        /// <summary>
        /// Field-of-view extension as an angle vector; unlike the environment values, this setter
        /// and all those after it leave ErrorMessages unchanged.
        /// </summary>
        public VectorD FieldOfViewExtension
        {
            get
            {
                return ActualCalculator.FieldOfViewExtension;
            }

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
            get
            {
                return ActualCalculator.FieldOfViewOffset;
            }

            set
            {
                ActualCalculator.FieldOfViewOffset = value;
                if (controlFieldOfViewOffset.VectorD != value)
                {
                    controlFieldOfViewOffset.VectorD = value;
                }
            }
        }

        /// <summary>
        /// Period, orientation and order properties follow one pattern for the incoupling, eye
        /// pupil expander and outcoupling gratings: write the generator, then sync the box.
        /// </summary>
        public double IncouplingGratingPeriod
        {
            get
            {
                return ActualCalculator.IncouplingGratingPeriod;
            }

            set
            {
                ActualCalculator.IncouplingGratingPeriod = value;
                if (physicalBoxIncouplingGratingPeriod.DoubleValue != value)
                {
                    physicalBoxIncouplingGratingPeriod.DoubleValue = value;
                }
            }
        }

        public double IncouplingGratingOrientation
        {
            get
            {
                return ActualCalculator.IncouplingGratingOrientation;
            }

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
        /// Orders are integers, so this setter and the other order setters compare and assign
        /// through IntegerValue instead of DoubleValue.
        /// </summary>
        public int IncouplingGratingOrder
        {
            get
            {
                return ActualCalculator.IncouplingGratingOrder;
            }

            set
            {
                ActualCalculator.IncouplingGratingOrder = value;
                if (physicalBoxIncouplingGratingOrder.IntegerValue != value)
                {
                    physicalBoxIncouplingGratingOrder.IntegerValue = value;
                }
            }
        }

        public double EyePupilGratingPeriod
        {
            get
            {
                return ActualCalculator.EyePupilGratingPeriod;
            }

            set
            {
                ActualCalculator.EyePupilGratingPeriod = value;
                if (physicalBoxEyePupilGratingPeriod.DoubleValue != value)
                {
                    physicalBoxEyePupilGratingPeriod.DoubleValue = value;
                }
            }
        }

        public double EyePupilGratingOrientation
        {
            get
            {
                return ActualCalculator.EyePupilGratingOrientation;
            }

            set
            {
                ActualCalculator.EyePupilGratingOrientation = value;
                if (physicalBoxEyePupilGratingOrientation.DoubleValue != value)
                {
                    physicalBoxEyePupilGratingOrientation.DoubleValue = value;
                }
            }
        }

        public int EyePupilGratingOrder
        {
            get
            {
                return ActualCalculator.EyePupilGratingOrder;
            }

            set
            {
                ActualCalculator.EyePupilGratingOrder = value;
                if (physicalBoxEyePupilGratingOrder.IntegerValue != value)
                {
                    physicalBoxEyePupilGratingOrder.IntegerValue = value;
                }
            }
        }

        public double OutcouplingGratingPeriod
        {
            get
            {
                return ActualCalculator.OutcouplingGratingPeriod;
            }

            set
            {
                ActualCalculator.OutcouplingGratingPeriod = value;
                if (physicalBoxOutcouplingGratingPeriod.DoubleValue != value)
                {
                    physicalBoxOutcouplingGratingPeriod.DoubleValue = value;
                }
            }
        }

        public double OutcouplingGratingOrientation
        {
            get
            {
                return ActualCalculator.OutcouplingGratingOrientation;
            }

            set
            {
                ActualCalculator.OutcouplingGratingOrientation = value;
                if (physicalBoxOutcouplingGratingOrientation.DoubleValue != value)
                {
                    physicalBoxOutcouplingGratingOrientation.DoubleValue = value;
                }
            }
        }

        public int OutcouplingGratingOrder
        {
            get
            {
                return ActualCalculator.OutcouplingGratingOrder;
            }

            set
            {
                ActualCalculator.OutcouplingGratingOrder = value;
                if (physicalBoxOutcouplingGratingOrder.IntegerValue != value)
                {
                    physicalBoxOutcouplingGratingOrder.IntegerValue = value;
                }
            }
        }

        /// <summary>
        /// Visualization accuracy factor from the View Settings tab; the box restricts user input
        /// to 0.05 through 10.
        /// </summary>
        public double AccuracyFactorVisualization
        {
            get
            {
                return ActualCalculator.AccuracyFactorVisualization;
            }

            set
            {
                ActualCalculator.AccuracyFactorVisualization = value;
                if (physicalBoxAccuracyFactor.DoubleValue != value)
                {
                    physicalBoxAccuracyFactor.DoubleValue = value;
                }
            }
        }

        /// <summary>
        /// Setting Checked raises CheckedChanged, which the handler ignores while the checkbox
        /// lacks focus.
        /// </summary>
        public bool DrawFilledAreaForFOVBox
        {
            get
            {
                return ActualCalculator.DrawFilledAreaForFOVBox;
            }

            set
            {
                ActualCalculator.DrawFilledAreaForFOVBox = value;
                if (checkBoxDrawFilledArea.Checked != value)
                {
                    checkBoxDrawFilledArea.Checked = value;
                }
            }
        }

        /// <inheritdoc />
        public override Control[] GetControlsAffectedByLocking()
        {
            // Only the start/stop button is returned; startCalculation disables the parameter tabs
            // separately while a run is active.
            return new Control[] { buttonStartStop };
        }

        /// <summary>
        /// async void because it is started from a button event. The generation runs on a
        /// thread-pool thread while the UI stays responsive, and the code after the await resumes
        /// on the UI thread through the Windows Forms synchronization context, where the controls
        /// may be touched.
        /// </summary>
        private async void startCalculation()
        {
            // A fresh source per run, so a cancel from an earlier run does not carry over into
            // this one.
            _cancellationTokenSource = new System.Threading.CancellationTokenSource();
            Cursor = System.Windows.Forms.Cursors.AppStarting; //Wait cursor
            // Disabling the tabs blocks edits to the generator's parameters while the background
            // task reads them.
            tabControlMain.Enabled = false; //Prevent further user input

            try
            {
                // The token given to Task.Run only keeps the task from starting once cancelled;
                // stopping a generation already in progress depends on GenerateKLayoutDiagram
                // observing the source it receives.
                await Task.Run(() =>
                    {
                        var kLayout = ActualCalculator.GenerateKLayoutDiagram(_cancellationTokenSource);

                        // Nothing is shown when the generator returns null.
                        if (kLayout != null)
                        {
                            Globals.DataDisplayInternal.ShowDocument(kLayout, "k-Layout", false,
                                (ListOfSavedViewSettings)null);
                        }
                    },
                    _cancellationTokenSource.Token);
            }
            catch (OperationCanceledException)
            {
            }
            catch (Exception e)
            {
                // A failure of the generation is logged, and the controls are restored below.
                Globals.DataDisplay.LogMessage("k-Layout generation failed: " + e.Message);
            }

            // Reached after success, cancellation or a logged failure alike; it re-enables the
            // button that the stop handler disabled and switches it back to its start state.
            buttonStartStop.Enabled = true; //Stop -> Start
            buttonStartStop.IsRunning = false;
            tabControlMain.Enabled = true; //Enable user input
            Cursor = System.Windows.Forms.Cursors.Default; //Change back cursor
        }

        /// <summary>
        /// The property setters also write this box, which raises ValueChanged. Only a change made
        /// while the box holds focus, that is a user edit, is written back, which keeps setter and
        /// handler from calling each other.
        /// </summary>
        private void physicalBoxWavelength_ValueChanged(object sender, EventArgs e)
        {
            if (physicalBoxWavelength.ContainsFocus)
            {
                Wavelength = physicalBoxWavelength.DoubleValue;
            }
        }

        private void controlSurroundingMedium_CatalogEntryChanged(object sender, EventArgs e)
        {
            if (controlSurroundingMedium.ContainsFocus)
            {
                // The as-cast yields null for an entry that is not a HomogeneousMedium, and that
                // null is then passed on to the generator.
                SurroundingMedium = controlSurroundingMedium.CatalogEntry as HomogeneousMedium;
            }
        }

        private void controlLightGuideMedium_CatalogEntryChanged(object sender, EventArgs e)
        {
            if (controlLightGuideMedium.ContainsFocus)
            {
                LightGuideMedium = controlLightGuideMedium.CatalogEntry as HomogeneousMedium;
            }
        }

        private void controlFieldOfViewExtension_ValueChanged(object sender, EventArgs e)
        {
            // Tests the sender's focus instead of naming the control; the sender is the control
            // this handler is attached to in InitializeComponent.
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

        private void physicalBoxIncouplingGratingPeriod_ValueChanged(object sender, EventArgs e)
        {
            if ((sender as Control).ContainsFocus)
            {
                IncouplingGratingPeriod = physicalBoxIncouplingGratingPeriod.DoubleValue;
            }
        }

        private void physicalBoxIncouplingGratingOrientation_ValueChanged(object sender, EventArgs e)
        {
            if ((sender as Control).ContainsFocus)
            {
                IncouplingGratingOrientation = physicalBoxIncouplingGratingOrientation.DoubleValue;
            }
        }

        private void physicalBoxIncouplingGratingOrder_ValueChanged(object sender, EventArgs e)
        {
            if ((sender as Control).ContainsFocus)
            {
                // The order boxes accept only integers from -10000 through 10000, so IntegerValue
                // stays within that range for user edits.
                IncouplingGratingOrder = physicalBoxIncouplingGratingOrder.IntegerValue;
            }
        }

        private void physicalBoxEyePupilGratingPeriod_ValueChanged(object sender, EventArgs e)
        {
            if ((sender as Control).ContainsFocus)
            {
                EyePupilGratingPeriod = physicalBoxEyePupilGratingPeriod.DoubleValue;
            }
        }

        private void physicalBoxEyePupilGratingOrientation_ValueChanged(object sender, EventArgs e)
        {
            if ((sender as Control).ContainsFocus)
            {
                EyePupilGratingOrientation = physicalBoxEyePupilGratingOrientation.DoubleValue;
            }
        }

        private void physicalBoxEyePupilGratingOrder_ValueChanged(object sender, EventArgs e)
        {
            if ((sender as Control).ContainsFocus)
            {
                EyePupilGratingOrder = physicalBoxEyePupilGratingOrder.IntegerValue;
            }
        }

        private void physicalBoxOutcouplingGratingPeriod_ValueChanged(object sender, EventArgs e)
        {
            if ((sender as Control).ContainsFocus)
            {
                OutcouplingGratingPeriod = physicalBoxOutcouplingGratingPeriod.DoubleValue;
            }
        }

        private void physicalBoxOutcouplingGratingOrientation_ValueChanged(object sender, EventArgs e)
        {
            if ((sender as Control).ContainsFocus)
            {
                OutcouplingGratingOrientation = physicalBoxOutcouplingGratingOrientation.DoubleValue;
            }
        }

        private void physicalBoxOutcouplingGratingOrder_ValueChanged(object sender, EventArgs e)
        {
            if ((sender as Control).ContainsFocus)
            {
                OutcouplingGratingOrder = physicalBoxOutcouplingGratingOrder.IntegerValue;
            }
        }

        private void physicalBoxAccuracyFactor_ValueChanged(object sender, EventArgs e)
        {
            if ((sender as Control).ContainsFocus)
            {
                AccuracyFactorVisualization = physicalBoxAccuracyFactor.DoubleValue;
            }
        }

        private void checkBoxDrawFilledArea_CheckedChanged(object sender, EventArgs e)
        {
            if ((sender as Control).ContainsFocus)
            {
                DrawFilledAreaForFOVBox = checkBoxDrawFilledArea.Checked;
            }
        }

        /// <summary>
        /// Starts a run without awaiting it; startCalculation restores the controls itself when it
        /// finishes.
        /// </summary>
        private void buttonStartStop_StartClicked(object sender, EventArgs e)
        {
            startCalculation();
        }

        private void buttonStartStop_StopClicked(object sender, EventArgs e)
        {
            // Stays disabled until startCalculation's cleanup re-enables it, so neither a second
            // stop nor a new start can be clicked while cancellation winds down.
            buttonStartStop.Enabled = false; // Do not allow new start clicks
            // Signals the current run's source; startCalculation then finishes either through the
            // caught OperationCanceledException or when the generator returns.
            _cancellationTokenSource.Cancel();
        }

        /// <summary>
        /// Standard designer dispose: the component container is released only on explicit
        /// disposal, and the base class always runs afterwards.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Creates and lays out all controls and wires each change event to its handler above, with
        /// layout suspended while children are added and resumed at the end. It also sets value
        /// limits: grating orders are integers from -10000 to 10000, the accuracy factor runs from
        /// 0.05 to 10, and the field-of-view extension has a minimum of 0 marked as not allowed.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ControlKLayoutDiagramCalculator));
            this.physicalBoxWavelength = new VirtualLabAPI.UI.BasicUI.PhysicalUnitTextBox();
            this.labelWavelength = new System.Windows.Forms.Label();
            this.controlSurroundingMedium = new VirtualLabAPI.UI.Catalogs.ControlSingleCatalogEntry();
            this.controlLightGuideMedium = new VirtualLabAPI.UI.Catalogs.ControlSingleCatalogEntry();
            this.controlFieldOfViewExtension = new VirtualLabAPI.UI.BasicUI.ControlVectorD();
            this.controlFieldOfViewOffset = new VirtualLabAPI.UI.BasicUI.ControlVectorD();
            this.labelIncouplingGrating = new System.Windows.Forms.Label();
            this.labelEyePupilExpander = new System.Windows.Forms.Label();
            this.labelOutcouplingGrating = new System.Windows.Forms.Label();
            this.groupBoxGratingParameters = new System.Windows.Forms.GroupBox();
            this.labelGratingOrder = new System.Windows.Forms.Label();
            this.labelRotationAngle = new System.Windows.Forms.Label();
            this.labelPeriod = new System.Windows.Forms.Label();
            this.physicalBoxOutcouplingGratingOrder = new VirtualLabAPI.UI.BasicUI.PhysicalUnitTextBox();
            this.physicalBoxOutcouplingGratingOrientation = new VirtualLabAPI.UI.BasicUI.PhysicalUnitTextBox();
            this.physicalBoxOutcouplingGratingPeriod = new VirtualLabAPI.UI.BasicUI.PhysicalUnitTextBox();
            this.physicalBoxEyePupilGratingOrder = new VirtualLabAPI.UI.BasicUI.PhysicalUnitTextBox();
            this.physicalBoxEyePupilGratingOrientation = new VirtualLabAPI.UI.BasicUI.PhysicalUnitTextBox();
            this.physicalBoxEyePupilGratingPeriod = new VirtualLabAPI.UI.BasicUI.PhysicalUnitTextBox();
            this.physicalBoxIncouplingGratingOrder = new VirtualLabAPI.UI.BasicUI.PhysicalUnitTextBox();
            this.physicalBoxIncouplingGratingOrientation = new VirtualLabAPI.UI.BasicUI.PhysicalUnitTextBox();
            this.physicalBoxIncouplingGratingPeriod = new VirtualLabAPI.UI.BasicUI.PhysicalUnitTextBox();
            this.groupBoxEnvironment = new System.Windows.Forms.GroupBox();
            this.groupBoxFieldOfView = new System.Windows.Forms.GroupBox();
            this.tabControlMain = new System.Windows.Forms.TabControl();
            this.tabPagePhysicalSettings = new System.Windows.Forms.TabPage();
            this.tabPageViewSettings = new System.Windows.Forms.TabPage();
            this.checkBoxDrawFilledArea = new System.Windows.Forms.CheckBox();
            this.physicalBoxAccuracyFactor = new VirtualLabAPI.UI.BasicUI.PhysicalUnitTextBox();
            this.labelAccuracyFactor = new System.Windows.Forms.Label();
            this.buttonStartStop = new VirtualLabAPI.UI.BasicUI.ButtonStartStop();
            this.groupBoxGratingParameters.SuspendLayout();
            this.groupBoxEnvironment.SuspendLayout();
            this.groupBoxFieldOfView.SuspendLayout();
            this.tabControlMain.SuspendLayout();
            this.tabPagePhysicalSettings.SuspendLayout();
            this.tabPageViewSettings.SuspendLayout();
            this.SuspendLayout();
            // 
            // physicalBoxWavelength
            // 
            this.physicalBoxWavelength.CausesValidation = false;
            this.physicalBoxWavelength.Location = new System.Drawing.Point(125, 28);
            this.physicalBoxWavelength.MaximumSize = new System.Drawing.Size(300, 24);
            this.physicalBoxWavelength.MinimumSize = new System.Drawing.Size(0, 24);
            this.physicalBoxWavelength.Name = "physicalBoxWavelength";
            this.physicalBoxWavelength.Size = new System.Drawing.Size(110, 24);
            this.physicalBoxWavelength.TabIndex = 1;
            this.physicalBoxWavelength.TextboxBackColor = System.Drawing.SystemColors.Window;
            this.physicalBoxWavelength.ValueChanged += new System.EventHandler(this.physicalBoxWavelength_ValueChanged);
            // 
            // labelWavelength
            // 
            this.labelWavelength.AutoSize = true;
            this.labelWavelength.Location = new System.Drawing.Point(19, 31);
            this.labelWavelength.Name = "labelWavelength";
            this.labelWavelength.Size = new System.Drawing.Size(65, 13);
            this.labelWavelength.TabIndex = 0;
            this.labelWavelength.Text = "Wavelength";
            // 
            // controlSurroundingMedium
            // 
            this.controlSurroundingMedium.Caption = "Surrounding Medium";
            this.controlSurroundingMedium.EnableEdit = true;
            this.controlSurroundingMedium.EnableLoad = true;
            this.controlSurroundingMedium.EnableView = true;
            this.controlSurroundingMedium.Location = new System.Drawing.Point(12, 65);
            this.controlSurroundingMedium.Margin = new System.Windows.Forms.Padding(3, 3, 3, 8);
            this.controlSurroundingMedium.MinimumSize = new System.Drawing.Size(200, 79);
            this.controlSurroundingMedium.Name = "controlSurroundingMedium";
            this.controlSurroundingMedium.Size = new System.Drawing.Size(224, 92);
            this.controlSurroundingMedium.TabIndex = 2;
            this.controlSurroundingMedium.CatalogEntryChanged += new System.EventHandler(this.controlSurroundingMedium_CatalogEntryChanged);
            // 
            // controlLightGuideMedium
            // 
            this.controlLightGuideMedium.Caption = "Light Guide Medium";
            this.controlLightGuideMedium.EnableEdit = true;
            this.controlLightGuideMedium.EnableLoad = true;
            this.controlLightGuideMedium.EnableView = true;
            this.controlLightGuideMedium.Location = new System.Drawing.Point(256, 65);
            this.controlLightGuideMedium.MinimumSize = new System.Drawing.Size(200, 79);
            this.controlLightGuideMedium.Name = "controlLightGuideMedium";
            this.controlLightGuideMedium.Size = new System.Drawing.Size(224, 92);
            this.controlLightGuideMedium.TabIndex = 3;
            this.controlLightGuideMedium.CatalogEntryChanged += new System.EventHandler(this.controlLightGuideMedium_CatalogEntryChanged);
            // 
            // controlFieldOfViewExtension
            // 
            this.controlFieldOfViewExtension.Description = "Extension";
            this.controlFieldOfViewExtension.Location = new System.Drawing.Point(19, 16);
            this.controlFieldOfViewExtension.MaximumSize = new System.Drawing.Size(1000, 24);
            this.controlFieldOfViewExtension.MinimumSize = new System.Drawing.Size(250, 24);
            this.controlFieldOfViewExtension.MinimumValue = 0D;
            this.controlFieldOfViewExtension.MinimumValueIsAllowed = false;
            this.controlFieldOfViewExtension.Name = "controlFieldOfViewExtension";
            this.controlFieldOfViewExtension.PhysicalProperty = VirtualLabAPI.Core.Numerics.PhysicalProperty.Angle;
            this.controlFieldOfViewExtension.Size = new System.Drawing.Size(347, 24);
            this.controlFieldOfViewExtension.SizeOfPhysicalUnitTextBoxes = 110;
            this.controlFieldOfViewExtension.TabIndex = 0;
            this.controlFieldOfViewExtension.ValueChanged += new System.EventHandler(this.controlFieldOfViewExtension_ValueChanged);
            // 
            // controlFieldOfViewOffset
            // 
            this.controlFieldOfViewOffset.Description = "Offset";
            this.controlFieldOfViewOffset.Location = new System.Drawing.Point(19, 43);
            this.controlFieldOfViewOffset.MaximumSize = new System.Drawing.Size(1000, 24);
            this.controlFieldOfViewOffset.MinimumSize = new System.Drawing.Size(250, 24);
            this.controlFieldOfViewOffset.Name = "controlFieldOfViewOffset";
            this.controlFieldOfViewOffset.PhysicalProperty = VirtualLabAPI.Core.Numerics.PhysicalProperty.Angle;
            this.controlFieldOfViewOffset.Size = new System.Drawing.Size(347, 24);
            this.controlFieldOfViewOffset.SizeOfPhysicalUnitTextBoxes = 110;
            this.controlFieldOfViewOffset.TabIndex = 1;
            this.controlFieldOfViewOffset.UseForExtension = false;
            this.controlFieldOfViewOffset.ValueChanged += new System.EventHandler(this.controlFieldOfViewOffset_ValueChanged);
            // 
            // labelIncouplingGrating
            // 
            this.labelIncouplingGrating.AutoSize = true;
            this.labelIncouplingGrating.Location = new System.Drawing.Point(16, 43);
            this.labelIncouplingGrating.Name = "labelIncouplingGrating";
            this.labelIncouplingGrating.Size = new System.Drawing.Size(93, 13);
            this.labelIncouplingGrating.TabIndex = 3;
            this.labelIncouplingGrating.Text = "Incoupling Grating";
            // 
            // labelEyePupilExpander
            // 
            this.labelEyePupilExpander.AutoSize = true;
            this.labelEyePupilExpander.Location = new System.Drawing.Point(16, 69);
            this.labelEyePupilExpander.Name = "labelEyePupilExpander";
            this.labelEyePupilExpander.Size = new System.Drawing.Size(99, 13);
            this.labelEyePupilExpander.TabIndex = 7;
            this.labelEyePupilExpander.Text = "Eye Pupil Expander";
            // 
            // labelOutcouplingGrating
            // 
            this.labelOutcouplingGrating.AutoSize = true;
            this.labelOutcouplingGrating.Location = new System.Drawing.Point(16, 95);
            this.labelOutcouplingGrating.Name = "labelOutcouplingGrating";
            this.labelOutcouplingGrating.Size = new System.Drawing.Size(101, 13);
            this.labelOutcouplingGrating.TabIndex = 11;
            this.labelOutcouplingGrating.Text = "Outcoupling Grating";
            // 
            // groupBoxGratingParameters
            // 
            this.groupBoxGratingParameters.Controls.Add(this.labelGratingOrder);
            this.groupBoxGratingParameters.Controls.Add(this.labelRotationAngle);
            this.groupBoxGratingParameters.Controls.Add(this.labelPeriod);
            this.groupBoxGratingParameters.Controls.Add(this.physicalBoxOutcouplingGratingOrder);
            this.groupBoxGratingParameters.Controls.Add(this.physicalBoxOutcouplingGratingOrientation);
            this.groupBoxGratingParameters.Controls.Add(this.physicalBoxOutcouplingGratingPeriod);
            this.groupBoxGratingParameters.Controls.Add(this.physicalBoxEyePupilGratingOrder);
            this.groupBoxGratingParameters.Controls.Add(this.physicalBoxEyePupilGratingOrientation);
            this.groupBoxGratingParameters.Controls.Add(this.physicalBoxEyePupilGratingPeriod);
            this.groupBoxGratingParameters.Controls.Add(this.physicalBoxIncouplingGratingOrder);
            this.groupBoxGratingParameters.Controls.Add(this.physicalBoxIncouplingGratingOrientation);
            this.groupBoxGratingParameters.Controls.Add(this.physicalBoxIncouplingGratingPeriod);
            this.groupBoxGratingParameters.Controls.Add(this.labelIncouplingGrating);
            this.groupBoxGratingParameters.Controls.Add(this.labelOutcouplingGrating);
            this.groupBoxGratingParameters.Controls.Add(this.labelEyePupilExpander);
            this.groupBoxGratingParameters.Location = new System.Drawing.Point(11, 278);
            this.groupBoxGratingParameters.Name = "groupBoxGratingParameters";
            this.groupBoxGratingParameters.Size = new System.Drawing.Size(509, 126);
            this.groupBoxGratingParameters.TabIndex = 2;
            this.groupBoxGratingParameters.TabStop = false;
            this.groupBoxGratingParameters.Text = "Grating Parameters";
            // 
            // labelGratingOrder
            // 
            this.labelGratingOrder.AutoSize = true;
            this.labelGratingOrder.Location = new System.Drawing.Point(378, 16);
            this.labelGratingOrder.Name = "labelGratingOrder";
            this.labelGratingOrder.Size = new System.Drawing.Size(70, 13);
            this.labelGratingOrder.TabIndex = 2;
            this.labelGratingOrder.Text = "Grating Order";
            // 
            // labelRotationAngle
            // 
            this.labelRotationAngle.AutoSize = true;
            this.labelRotationAngle.Location = new System.Drawing.Point(252, 16);
            this.labelRotationAngle.Name = "labelRotationAngle";
            this.labelRotationAngle.Size = new System.Drawing.Size(77, 13);
            this.labelRotationAngle.TabIndex = 1;
            this.labelRotationAngle.Text = "Rotation Angle";
            // 
            // labelPeriod
            // 
            this.labelPeriod.AutoSize = true;
            this.labelPeriod.Location = new System.Drawing.Point(122, 16);
            this.labelPeriod.Margin = new System.Windows.Forms.Padding(3, 0, 3, 8);
            this.labelPeriod.Name = "labelPeriod";
            this.labelPeriod.Size = new System.Drawing.Size(37, 13);
            this.labelPeriod.TabIndex = 0;
            this.labelPeriod.Text = "Period";
            // 
            // physicalBoxOutcouplingGratingOrder
            // 
            this.physicalBoxOutcouplingGratingOrder.CausesValidation = false;
            this.physicalBoxOutcouplingGratingOrder.Location = new System.Drawing.Point(381, 92);
            this.physicalBoxOutcouplingGratingOrder.MaximumInteger = 10000;
            this.physicalBoxOutcouplingGratingOrder.MaximumSize = new System.Drawing.Size(300, 24);
            this.physicalBoxOutcouplingGratingOrder.MinimumInteger = -10000;
            this.physicalBoxOutcouplingGratingOrder.MinimumSize = new System.Drawing.Size(0, 24);
            this.physicalBoxOutcouplingGratingOrder.Name = "physicalBoxOutcouplingGratingOrder";
            this.physicalBoxOutcouplingGratingOrder.PhysicalProperty = VirtualLabAPI.Core.Numerics.PhysicalProperty.Number;
            this.physicalBoxOutcouplingGratingOrder.RestrictToIntegerValue = true;
            this.physicalBoxOutcouplingGratingOrder.Size = new System.Drawing.Size(110, 24);
            this.physicalBoxOutcouplingGratingOrder.TabIndex = 14;
            this.physicalBoxOutcouplingGratingOrder.TextboxBackColor = System.Drawing.SystemColors.Window;
            this.physicalBoxOutcouplingGratingOrder.UseNumericUpDown = true;
            this.physicalBoxOutcouplingGratingOrder.ValueChanged += new System.EventHandler(this.physicalBoxOutcouplingGratingOrder_ValueChanged);
            // 
            // physicalBoxOutcouplingGratingOrientation
            // 
            this.physicalBoxOutcouplingGratingOrientation.CausesValidation = false;
            this.physicalBoxOutcouplingGratingOrientation.Location = new System.Drawing.Point(256, 92);
            this.physicalBoxOutcouplingGratingOrientation.MaximumSize = new System.Drawing.Size(300, 24);
            this.physicalBoxOutcouplingGratingOrientation.MinimumSize = new System.Drawing.Size(0, 24);
            this.physicalBoxOutcouplingGratingOrientation.Name = "physicalBoxOutcouplingGratingOrientation";
            this.physicalBoxOutcouplingGratingOrientation.PhysicalProperty = VirtualLabAPI.Core.Numerics.PhysicalProperty.Angle;
            this.physicalBoxOutcouplingGratingOrientation.Size = new System.Drawing.Size(110, 24);
            this.physicalBoxOutcouplingGratingOrientation.TabIndex = 13;
            this.physicalBoxOutcouplingGratingOrientation.TextboxBackColor = System.Drawing.SystemColors.Window;
            this.physicalBoxOutcouplingGratingOrientation.ValueChanged += new System.EventHandler(this.physicalBoxOutcouplingGratingOrientation_ValueChanged);
            // 
            // physicalBoxOutcouplingGratingPeriod
            // 
            this.physicalBoxOutcouplingGratingPeriod.CausesValidation = false;
            this.physicalBoxOutcouplingGratingPeriod.Location = new System.Drawing.Point(125, 92);
            this.physicalBoxOutcouplingGratingPeriod.MaximumSize = new System.Drawing.Size(300, 24);
            this.physicalBoxOutcouplingGratingPeriod.MinimumSize = new System.Drawing.Size(0, 24);
            this.physicalBoxOutcouplingGratingPeriod.Name = "physicalBoxOutcouplingGratingPeriod";
            this.physicalBoxOutcouplingGratingPeriod.Size = new System.Drawing.Size(110, 24);
            this.physicalBoxOutcouplingGratingPeriod.TabIndex = 12;
            this.physicalBoxOutcouplingGratingPeriod.TextboxBackColor = System.Drawing.SystemColors.Window;
            this.physicalBoxOutcouplingGratingPeriod.ValueChanged += new System.EventHandler(this.physicalBoxOutcouplingGratingPeriod_ValueChanged);
            // 
            // physicalBoxEyePupilGratingOrder
            // 
            this.physicalBoxEyePupilGratingOrder.CausesValidation = false;
            this.physicalBoxEyePupilGratingOrder.Location = new System.Drawing.Point(381, 66);
            this.physicalBoxEyePupilGratingOrder.MaximumInteger = 10000;
            this.physicalBoxEyePupilGratingOrder.MaximumSize = new System.Drawing.Size(300, 24);
            this.physicalBoxEyePupilGratingOrder.MinimumInteger = -10000;
            this.physicalBoxEyePupilGratingOrder.MinimumSize = new System.Drawing.Size(0, 24);
            this.physicalBoxEyePupilGratingOrder.Name = "physicalBoxEyePupilGratingOrder";
            this.physicalBoxEyePupilGratingOrder.PhysicalProperty = VirtualLabAPI.Core.Numerics.PhysicalProperty.Number;
            this.physicalBoxEyePupilGratingOrder.RestrictToIntegerValue = true;
            this.physicalBoxEyePupilGratingOrder.Size = new System.Drawing.Size(110, 24);
            this.physicalBoxEyePupilGratingOrder.TabIndex = 10;
            this.physicalBoxEyePupilGratingOrder.TextboxBackColor = System.Drawing.SystemColors.Window;
            this.physicalBoxEyePupilGratingOrder.UseNumericUpDown = true;
            this.physicalBoxEyePupilGratingOrder.ValueChanged += new System.EventHandler(this.physicalBoxEyePupilGratingOrder_ValueChanged);
            // 
            // physicalBoxEyePupilGratingOrientation
            // 
            this.physicalBoxEyePupilGratingOrientation.CausesValidation = false;
            this.physicalBoxEyePupilGratingOrientation.Location = new System.Drawing.Point(256, 66);
            this.physicalBoxEyePupilGratingOrientation.MaximumSize = new System.Drawing.Size(300, 24);
            this.physicalBoxEyePupilGratingOrientation.MinimumSize = new System.Drawing.Size(0, 24);
            this.physicalBoxEyePupilGratingOrientation.Name = "physicalBoxEyePupilGratingOrientation";
            this.physicalBoxEyePupilGratingOrientation.PhysicalProperty = VirtualLabAPI.Core.Numerics.PhysicalProperty.Angle;
            this.physicalBoxEyePupilGratingOrientation.Size = new System.Drawing.Size(110, 24);
            this.physicalBoxEyePupilGratingOrientation.TabIndex = 9;
            this.physicalBoxEyePupilGratingOrientation.TextboxBackColor = System.Drawing.SystemColors.Window;
            this.physicalBoxEyePupilGratingOrientation.ValueChanged += new System.EventHandler(this.physicalBoxEyePupilGratingOrientation_ValueChanged);
            // 
            // physicalBoxEyePupilGratingPeriod
            // 
            this.physicalBoxEyePupilGratingPeriod.CausesValidation = false;
            this.physicalBoxEyePupilGratingPeriod.Location = new System.Drawing.Point(125, 66);
            this.physicalBoxEyePupilGratingPeriod.MaximumSize = new System.Drawing.Size(300, 24);
            this.physicalBoxEyePupilGratingPeriod.MinimumSize = new System.Drawing.Size(0, 24);
            this.physicalBoxEyePupilGratingPeriod.Name = "physicalBoxEyePupilGratingPeriod";
            this.physicalBoxEyePupilGratingPeriod.Size = new System.Drawing.Size(110, 24);
            this.physicalBoxEyePupilGratingPeriod.TabIndex = 8;
            this.physicalBoxEyePupilGratingPeriod.TextboxBackColor = System.Drawing.SystemColors.Window;
            this.physicalBoxEyePupilGratingPeriod.ValueChanged += new System.EventHandler(this.physicalBoxEyePupilGratingPeriod_ValueChanged);
            // 
            // physicalBoxIncouplingGratingOrder
            // 
            this.physicalBoxIncouplingGratingOrder.CausesValidation = false;
            this.physicalBoxIncouplingGratingOrder.Location = new System.Drawing.Point(381, 40);
            this.physicalBoxIncouplingGratingOrder.MaximumInteger = 10000;
            this.physicalBoxIncouplingGratingOrder.MaximumSize = new System.Drawing.Size(300, 24);
            this.physicalBoxIncouplingGratingOrder.MinimumInteger = -10000;
            this.physicalBoxIncouplingGratingOrder.MinimumSize = new System.Drawing.Size(0, 24);
            this.physicalBoxIncouplingGratingOrder.Name = "physicalBoxIncouplingGratingOrder";
            this.physicalBoxIncouplingGratingOrder.PhysicalProperty = VirtualLabAPI.Core.Numerics.PhysicalProperty.Number;
            this.physicalBoxIncouplingGratingOrder.RestrictToIntegerValue = true;
            this.physicalBoxIncouplingGratingOrder.Size = new System.Drawing.Size(110, 24);
            this.physicalBoxIncouplingGratingOrder.TabIndex = 6;
            this.physicalBoxIncouplingGratingOrder.TextboxBackColor = System.Drawing.SystemColors.Window;
            this.physicalBoxIncouplingGratingOrder.UseNumericUpDown = true;
            this.physicalBoxIncouplingGratingOrder.ValueChanged += new System.EventHandler(this.physicalBoxIncouplingGratingOrder_ValueChanged);
            // 
            // physicalBoxIncouplingGratingOrientation
            // 
            this.physicalBoxIncouplingGratingOrientation.CausesValidation = false;
            this.physicalBoxIncouplingGratingOrientation.Location = new System.Drawing.Point(256, 40);
            this.physicalBoxIncouplingGratingOrientation.MaximumSize = new System.Drawing.Size(300, 24);
            this.physicalBoxIncouplingGratingOrientation.MinimumSize = new System.Drawing.Size(0, 24);
            this.physicalBoxIncouplingGratingOrientation.Name = "physicalBoxIncouplingGratingOrientation";
            this.physicalBoxIncouplingGratingOrientation.PhysicalProperty = VirtualLabAPI.Core.Numerics.PhysicalProperty.Angle;
            this.physicalBoxIncouplingGratingOrientation.Size = new System.Drawing.Size(110, 24);
            this.physicalBoxIncouplingGratingOrientation.TabIndex = 5;
            this.physicalBoxIncouplingGratingOrientation.TextboxBackColor = System.Drawing.SystemColors.Window;
            this.physicalBoxIncouplingGratingOrientation.ValueChanged += new System.EventHandler(this.physicalBoxIncouplingGratingOrientation_ValueChanged);
            // 
            // physicalBoxIncouplingGratingPeriod
            // 
            this.physicalBoxIncouplingGratingPeriod.CausesValidation = false;
            this.physicalBoxIncouplingGratingPeriod.Location = new System.Drawing.Point(125, 40);
            this.physicalBoxIncouplingGratingPeriod.MaximumSize = new System.Drawing.Size(300, 24);
            this.physicalBoxIncouplingGratingPeriod.MinimumSize = new System.Drawing.Size(0, 24);
            this.physicalBoxIncouplingGratingPeriod.Name = "physicalBoxIncouplingGratingPeriod";
            this.physicalBoxIncouplingGratingPeriod.Size = new System.Drawing.Size(110, 24);
            this.physicalBoxIncouplingGratingPeriod.TabIndex = 4;
            this.physicalBoxIncouplingGratingPeriod.TextboxBackColor = System.Drawing.SystemColors.Window;
            this.physicalBoxIncouplingGratingPeriod.ValueChanged += new System.EventHandler(this.physicalBoxIncouplingGratingPeriod_ValueChanged);
            // 
            // groupBoxEnvironment
            // 
            this.groupBoxEnvironment.Controls.Add(this.controlSurroundingMedium);
            this.groupBoxEnvironment.Controls.Add(this.controlLightGuideMedium);
            this.groupBoxEnvironment.Controls.Add(this.labelWavelength);
            this.groupBoxEnvironment.Controls.Add(this.physicalBoxWavelength);
            this.groupBoxEnvironment.Location = new System.Drawing.Point(11, 11);
            this.groupBoxEnvironment.Margin = new System.Windows.Forms.Padding(8);
            this.groupBoxEnvironment.Name = "groupBoxEnvironment";
            this.groupBoxEnvironment.Size = new System.Drawing.Size(509, 168);
            this.groupBoxEnvironment.TabIndex = 0;
            this.groupBoxEnvironment.TabStop = false;
            this.groupBoxEnvironment.Text = "Environment";
            // 
            // groupBoxFieldOfView
            // 
            this.groupBoxFieldOfView.Controls.Add(this.controlFieldOfViewExtension);
            this.groupBoxFieldOfView.Controls.Add(this.controlFieldOfViewOffset);
            this.groupBoxFieldOfView.Location = new System.Drawing.Point(11, 190);
            this.groupBoxFieldOfView.Margin = new System.Windows.Forms.Padding(3, 3, 3, 8);
            this.groupBoxFieldOfView.Name = "groupBoxFieldOfView";
            this.groupBoxFieldOfView.Size = new System.Drawing.Size(509, 77);
            this.groupBoxFieldOfView.TabIndex = 1;
            this.groupBoxFieldOfView.TabStop = false;
            this.groupBoxFieldOfView.Text = "Field of View";
            // 
            // tabControlMain
            // 
            this.tabControlMain.Controls.Add(this.tabPagePhysicalSettings);
            this.tabControlMain.Controls.Add(this.tabPageViewSettings);
            this.tabControlMain.Dock = System.Windows.Forms.DockStyle.Top;
            this.tabControlMain.Location = new System.Drawing.Point(0, 0);
            this.tabControlMain.Name = "tabControlMain";
            this.tabControlMain.SelectedIndex = 0;
            this.tabControlMain.Size = new System.Drawing.Size(539, 438);
            this.tabControlMain.TabIndex = 0;
            // 
            // tabPagePhysicalSettings
            // 
            this.tabPagePhysicalSettings.Controls.Add(this.groupBoxGratingParameters);
            this.tabPagePhysicalSettings.Controls.Add(this.groupBoxEnvironment);
            this.tabPagePhysicalSettings.Controls.Add(this.groupBoxFieldOfView);
            this.tabPagePhysicalSettings.Location = new System.Drawing.Point(4, 22);
            this.tabPagePhysicalSettings.Name = "tabPagePhysicalSettings";
            this.tabPagePhysicalSettings.Padding = new System.Windows.Forms.Padding(3);
            this.tabPagePhysicalSettings.Size = new System.Drawing.Size(531, 412);
            this.tabPagePhysicalSettings.TabIndex = 0;
            this.tabPagePhysicalSettings.Text = "Physical Settings";
            this.tabPagePhysicalSettings.UseVisualStyleBackColor = true;
            // 
            // tabPageViewSettings
            // 
            this.tabPageViewSettings.Controls.Add(this.checkBoxDrawFilledArea);
            this.tabPageViewSettings.Controls.Add(this.physicalBoxAccuracyFactor);
            this.tabPageViewSettings.Controls.Add(this.labelAccuracyFactor);
            this.tabPageViewSettings.Location = new System.Drawing.Point(4, 22);
            this.tabPageViewSettings.Name = "tabPageViewSettings";
            this.tabPageViewSettings.Padding = new System.Windows.Forms.Padding(3);
            this.tabPageViewSettings.Size = new System.Drawing.Size(531, 412);
            this.tabPageViewSettings.TabIndex = 1;
            this.tabPageViewSettings.Text = "View Settings";
            this.tabPageViewSettings.UseVisualStyleBackColor = true;
            // 
            // checkBoxDrawFilledArea
            // 
            this.checkBoxDrawFilledArea.AutoSize = true;
            this.checkBoxDrawFilledArea.Location = new System.Drawing.Point(29, 62);
            this.checkBoxDrawFilledArea.Margin = new System.Windows.Forms.Padding(8);
            this.checkBoxDrawFilledArea.Name = "checkBoxDrawFilledArea";
            this.checkBoxDrawFilledArea.Size = new System.Drawing.Size(163, 17);
            this.checkBoxDrawFilledArea.TabIndex = 2;
            this.checkBoxDrawFilledArea.Text = "Draw Filled Area for Field of View Boxes";
            this.checkBoxDrawFilledArea.UseVisualStyleBackColor = true;
            this.checkBoxDrawFilledArea.CheckedChanged += new System.EventHandler(this.checkBoxDrawFilledArea_CheckedChanged);
            // 
            // physicalBoxAccuracyFactor
            // 
            this.physicalBoxAccuracyFactor.CausesValidation = false;
            this.physicalBoxAccuracyFactor.Location = new System.Drawing.Point(117, 21);
            this.physicalBoxAccuracyFactor.MaximumDouble = 10D;
            this.physicalBoxAccuracyFactor.MaximumSize = new System.Drawing.Size(300, 24);
            this.physicalBoxAccuracyFactor.MinimumDouble = 0.05D;
            this.physicalBoxAccuracyFactor.MinimumSize = new System.Drawing.Size(0, 24);
            this.physicalBoxAccuracyFactor.Name = "physicalBoxAccuracyFactor";
            this.physicalBoxAccuracyFactor.PhysicalProperty = VirtualLabAPI.Core.Numerics.PhysicalProperty.Number;
            this.physicalBoxAccuracyFactor.Size = new System.Drawing.Size(135, 24);
            this.physicalBoxAccuracyFactor.TabIndex = 1;
            this.physicalBoxAccuracyFactor.TextboxBackColor = System.Drawing.SystemColors.Window;
            this.physicalBoxAccuracyFactor.ValueChanged += new System.EventHandler(this.physicalBoxAccuracyFactor_ValueChanged);
            // 
            // labelAccuracyFactor
            // 
            this.labelAccuracyFactor.AutoSize = true;
            this.labelAccuracyFactor.Location = new System.Drawing.Point(26, 24);
            this.labelAccuracyFactor.Margin = new System.Windows.Forms.Padding(8, 8, 3, 0);
            this.labelAccuracyFactor.Name = "labelAccuracyFactor";
            this.labelAccuracyFactor.Size = new System.Drawing.Size(85, 13);
            this.labelAccuracyFactor.TabIndex = 0;
            this.labelAccuracyFactor.Text = "Accuracy Factor";
            // 
            // buttonStartStop
            // 
            this.buttonStartStop.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.buttonStartStop.Image = ((System.Drawing.Image)(resources.GetObject("buttonStartStop.Image")));
            this.buttonStartStop.ImageAlign = System.Drawing.ContentAlignment.MiddleRight;
            this.buttonStartStop.Location = new System.Drawing.Point(216, 444);
            this.buttonStartStop.Margin = new System.Windows.Forms.Padding(3, 3, 3, 8);
            this.buttonStartStop.Name = "buttonStartStop";
            this.buttonStartStop.Size = new System.Drawing.Size(107, 24);
            this.buttonStartStop.StartString = "Create Result";
            this.buttonStartStop.TabIndex = 1;
            this.buttonStartStop.Text = "Create Result";
            this.buttonStartStop.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.buttonStartStop.TextImageRelation = System.Windows.Forms.TextImageRelation.ImageBeforeText;
            this.buttonStartStop.UseVisualStyleBackColor = true;
            this.buttonStartStop.StartClicked += new System.EventHandler(this.buttonStartStop_StartClicked);
            this.buttonStartStop.StopClicked += new System.EventHandler(this.buttonStartStop_StopClicked);
            // 
            // ControlKLayoutDiagramCalculator
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
            this.Controls.Add(this.tabControlMain);
            this.Controls.Add(this.buttonStartStop);
            this.Name = "ControlKLayoutDiagramCalculator";
            this.Size = new System.Drawing.Size(539, 468);
            this.groupBoxGratingParameters.ResumeLayout(false);
            this.groupBoxGratingParameters.PerformLayout();
            this.groupBoxEnvironment.ResumeLayout(false);
            this.groupBoxEnvironment.PerformLayout();
            this.groupBoxFieldOfView.ResumeLayout(false);
            this.tabControlMain.ResumeLayout(false);
            this.tabPagePhysicalSettings.ResumeLayout(false);
            this.tabPageViewSettings.ResumeLayout(false);
            this.tabPageViewSettings.PerformLayout();
            this.ResumeLayout(false);

        }
    }
}
