/*
 * Provides the editor for a LightGuideDesignDocument as a four-page wizard: choose the optical
 * setup, light guide component and grating regions; choose which gratings to optimize and which of
 * their parameters to vary; list the field of view angles with efficiencies and set the design
 * options; then run the design and watch its log. Every control writes straight into the document
 * held in _designDocument, and the Update methods copy the document back into the controls while
 * _supressUpdateOfCore keeps the change handlers from writing those values back. One
 * ControlValidityMessages control is shared by all pages: each page's check replaces its message
 * list, and that list decides whether Next is enabled. The design runs on a pool thread with a
 * cancellation source, and its log messages are marshalled back to the UI thread before they are
 * appended.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Forms;
using VirtualLab.Design.Core.Lightguide;
using VirtualLabAPI.Core.Common;
using VirtualLabAPI.Core.LightPath;
using VirtualLabAPI.Core.Numerics;
using VirtualLabAPI.Core.OpticalSystems;
using VirtualLabAPI.Core.ParameterExtraction;
using VirtualLabAPI.UI.BasicUI;
using VirtualLabAPI.UI.ParameterRuns;

namespace VirtualLab.Design.UI.Lightguide
    {
    /// <summary>
    /// This form allows the user to setup the parameters for the design of a light guide grating.
    /// </summary>
    public partial class FormLightGuideDesign : FormDocument
        {
        /// <summary>
        /// Signature of AddLoggingString, so that a call from a worker thread can pass through
        /// Control.Invoke back into that same method.
        /// </summary>
        private delegate void setStringCallbackDelegate(string stringVariable);
        /// <summary>
        /// Created anew by each startDesign call and null until the first run. StartDesign receives
        /// it for cancellation, the Stop button cancels it, and the logging handler reads it to
        /// drop messages after a stop.
        /// </summary>
        private System.Threading.CancellationTokenSource _cancellationTokenSource;

        /// <summary>
        /// The document every control edits. It is either the caller's object or a copy, depending
        /// on the duplicateDocument flag in the constructor.
        /// </summary>
        private LightGuideDesignDocument _designDocument;
        /// <summary>
        /// True while the Update methods push document values into controls. Setting SelectedIndex,
        /// Checked or DoubleValue raises the change handlers, and without this flag they would
        /// write the same values back and rerun the refresh.
        /// </summary>
        private bool _supressUpdateOfCore;
        #region C'tors.

        /// <summary>
        /// Default C'tor.
        /// Should not be used.
        /// Is needed for designer support within Visual Studio.
        /// </summary>
        public FormLightGuideDesign()
            {
            // Leaves _designDocument null. Load calls UpdateSelectionBoxComponent, which reads it
            // without a check, and only UpdateSelectedFOVAngleTable tests for null.
            this.InitializeComponent();
            }

        /// <summary>
        /// Creates a <see cref="FormLightGuideDesign"/> object, that contains the data of <paramref name="design"/>.
        /// The data can be changed in this <see cref="FormLightGuideDesign"/> without affecting the original <see cref="LightGuideDesignDocument"/>.
        /// </summary>
        public FormLightGuideDesign(LightGuideDesignDocument design, Form formMain, string fileName, bool duplicateDocument)
            : base(formMain, fileName)
            {
            // Controls must exist before the tab control is restyled and before the logging event
            // is wired below.
            this.InitializeComponent();

            // When the flag is true the copy constructor is used, so edits stay in the copy. When
            // it is false the form edits the caller's instance directly.
            if (duplicateDocument)
                this._designDocument = new LightGuideDesignDocument(design);
            else
                this._designDocument = design;

            // Button appearance with a fixed item size one pixel high shrinks the tab strip to
            // almost nothing, so pages are reached through Next and Back, which apply the validity
            // gating in updateNextBackButton.
            this.tabControlMain.Appearance = TabAppearance.Buttons;
            this.tabControlMain.ItemSize = new Size(0, 1);
            this.tabControlMain.SizeMode = TabSizeMode.Fixed;

            // Messages raised during StartDesign arrive here, usually from the pool thread that
            // Task.Run uses.
            this._designDocument.NewLoggingMessage += this._designDocument_NewLoggingMessage;

            this.useDefaultSaveDialogFilter = true;
            }
        #endregion

        #region UIElement mechanism

        /// <summary>
        /// Builds a new HelpSection on each read from the default document name and a fixed topic
        /// key.
        /// </summary>
        public override HelpSection HelpChapter
            {
            get
                {
                return new HelpSection(defaultDocumentName, "ts1096");
                }
            }

        /// <summary>
        /// Returns an independent copy through the copy constructor, while GetDocumentRef below
        /// hands out the live instance the form keeps editing.
        /// </summary>
        public override IDocument GetDocumentCopy()
            {
            return new LightGuideDesignDocument(this._designDocument);
            }

        public override IDocument GetDocumentRef()
            {
            return this._designDocument;
            }

        protected override String defaultDocumentName
            {
            get
                {
                return LightGuideDesignDocument.DefaultDocumentName;
                }
            }
        #endregion
        #region GUI update methods

        /// <summary>
        /// Copies document state into the controls of the first three pages. The combo boxes must
        /// already hold their items, because a SelectedIndex beyond the item count raises an error.
        /// A stored index of -1 clears the selection.
        /// </summary>
        public void UpdateGUIElements()
            {
            this._supressUpdateOfCore = true;
            //Optical Setup.
            this.button_ViewOSForOptimization.Enabled = this._designDocument.OpticalSetupForOptimization != null;
            // Component and region selection only make sense once a setup exists. Without one the
            // combos hold only a placeholder item.
            this.comboBoxAvailableComponents.Enabled = this._designDocument.OpticalSetupForOptimization != null;
            this.groupBoxSelectRegions.Enabled = this._designDocument.OpticalSetupForOptimization != null;
            this.comboBoxSelectIncouplingGrating.SelectedIndex = this._designDocument.IndexSelectedRegionIncoupling;

            //Grating Parameters parameters.
            this.checkBoxOptimizeEPEGrating.Checked = this._designDocument.OptimizeEPEGrating;
            this.comboBoxSelectEPEGrating.SelectedIndex = this._designDocument.IndexSelectedRegionEPE;
            this.checkBoxOptimizeOutcouplingGrating.Checked = this._designDocument.OptimizeOutcouplingGrating;
            this.comboBoxSelectOutcouplingGrating.SelectedIndex = this._designDocument.IndexSelectedRegionOutcoupling;

            //Design options.
            this.checkBoxUseCache.Checked = this._designDocument.UseCaching;
            this.controlDefineCachingFolder.Folder = this._designDocument.PathForCaching;
            // The folder picker is shown only while caching is on. This is why
            // checkBoxUseCache_CheckedChanged reruns this method.
            this.controlDefineCachingFolder.Visible = this._designDocument.UseCaching;
            this.checkBoxShowFOVResults.Checked = this._designDocument.ShowIntermediateSetups;
            this.putbDesiredEfficiency.DoubleValue = this._designDocument.DesiredEPEEfficiency;
            this.putbAllowedStrayLightInEPE.DoubleValue = this._designDocument.AllowedStraylightWithinEPERegion;

            //Stuff for all.
            this.updateVaidityIconOpticalSetup();
            // The flag is cleared only at the end, so every handler raised by the assignments
            // above returned early without touching the document.
            this.updateNextBackButton();
            this._supressUpdateOfCore = false;
            }

        /// <summary>
        /// Back is disabled on page 0. Next is disabled on the last page and otherwise follows the
        /// current validity messages. With four pages, index 3 disables Next whatever the messages
        /// say, and this also keeps Next and Back from leaving the page range.
        /// </summary>
        private void updateNextBackButton()
            {
            if (this.tabControlMain.SelectedIndex == 0)
                this.buttonBack.Enabled = false;
            else
                this.buttonBack.Enabled = true;

            if (this.tabControlMain.SelectedIndex == this.tabControlMain.TabPages.Count - 1)
                this.buttonNext.Enabled = false;
            else
                this.buttonNext.Enabled = this.controlValidityMessages.IsValid;
            }

        /// <summary>
        /// Checks only while the setup page is shown, because the shared message control must
        /// reflect the visible page. Otherwise the region combo handlers, which call this, would
        /// overwrite the messages of another page.
        /// </summary>
        private void updateVaidityIconOpticalSetup()
            {
            if (this.tabControlMain.SelectedTab != this.tabPageSetup)
                return;

            // Any message added below is constructed with true as its first argument.
            List<ConsistenyErrorOrWarning> list = new List<ConsistenyErrorOrWarning>();

            // Missing selections are tested in a fixed order, and only the first missing one is
            // reported. For example, with no component chosen the region messages stay hidden
            // until a component is picked.
            if (this._designDocument.OpticalSetupForOptimization == null)
                list.Add(new ConsistenyErrorOrWarning(true, "No system selected."));
            else if (this._designDocument.LightGuideComponentIndex == -1)
                list.Add(new ConsistenyErrorOrWarning(true, "No component selected."));
            else if (this._designDocument.IndexSelectedRegionEPE == -1)
                list.Add(new ConsistenyErrorOrWarning(true, "No Eye Pupil Expander region selected."));
            else if (this._designDocument.IndexSelectedRegionIncoupling == -1)
                list.Add(new ConsistenyErrorOrWarning(true, "No Incoupling Grating region selected."));
            else if (this._designDocument.IndexSelectedRegionOutcoupling == -1)
                list.Add(new ConsistenyErrorOrWarning(true, "No Outcoupling Grating region selected."));

            else
                {
                // Reached only when all three regions are assigned. Regions are compared by combo
                // position, which works because all three combos list the same names in the same
                // order. Up to three messages can appear: all three indices equal yields all
                // three.
                if (this._designDocument.IndexSelectedRegionEPE == this._designDocument.IndexSelectedRegionIncoupling)
                    list.Add(new ConsistenyErrorOrWarning(true, "Selected Incoupling Grating and Eye Pupil Expander region are the same."));
                if (this._designDocument.IndexSelectedRegionIncoupling == this._designDocument.IndexSelectedRegionOutcoupling)
                    list.Add(new ConsistenyErrorOrWarning(true, "Selected Incoupling and Outcoupling Grating region are the same."));
                if (this._designDocument.IndexSelectedRegionEPE == this._designDocument.IndexSelectedRegionOutcoupling)
                    list.Add(new ConsistenyErrorOrWarning(true, "Selected Eye Pupil Expander and Outcoupling Grating region are the same."));
                }

            // Replaces whatever the previous page had posted, then re-gates Next with the new
            // list.
            this.controlValidityMessages.Messages = list;
            this.updateNextBackButton();
            }

        /// <summary>
        /// Rebuilds the inner tab control so it holds a page only for each grating marked for
        /// optimization. Pages are moved in and out of TabPages rather than hidden.
        /// </summary>
        private void updateGratingParameterSelection()
            {
            if ( (!this._designDocument.OptimizeEPEGrating) && (!this._designDocument.OptimizeOutcouplingGrating) )
                {
                //Nothing here to optimize.
                this.tabControlSelectGratingParameters.Visible = false;
                // With nothing to optimize the whole inner tab control is hidden, and its pages
                // are left as they are.
                return;
                }

            // Shown again here because the early return above may have hidden it on an earlier
            // call.
            this.tabControlSelectGratingParameters.Visible = true;

            // The EPE page is inserted at position 0 and the outcoupling page is appended, so the
            // order stays EPE then outcoupling whichever was added last.
            if (this._designDocument.OptimizeEPEGrating)
                {
                //add control.
                if (!this.tabControlSelectGratingParameters.TabPages.Contains(this.tabPageEPEGrating))
                    this.tabControlSelectGratingParameters.TabPages.Insert(0, this.tabPageEPEGrating);

                // Real gratings show the parameter variation control, while ideal gratings show
                // only an explanatory label in its place.
                this.controlParameterVariationEPE.Visible = this._designDocument.RegionEPEGrating.UseRealGratings;
                this.labelEPEIdealGratings.Visible = !this._designDocument.RegionEPEGrating.UseRealGratings;

                // The variation list is bound only for real gratings. For ideal gratings the
                // control keeps whatever list it had before.
                if (this._designDocument.RegionEPEGrating.UseRealGratings)
                    this.controlParameterVariationEPE.VaryParameters = this._designDocument.ListStackParameterEPE;
                }
            else
                {
                //remove control.
                if (this.tabControlSelectGratingParameters.TabPages.Contains(this.tabPageEPEGrating))
                    this.tabControlSelectGratingParameters.TabPages.Remove(this.tabPageEPEGrating);
                }

            // Mirrors the EPE branch. Add, instead of Insert, places this page after the EPE page.
            if (this._designDocument.OptimizeOutcouplingGrating)
                {
                //add control.
                if (!this.tabControlSelectGratingParameters.TabPages.Contains(this.tabPageOutcoupleGrating))
                    this.tabControlSelectGratingParameters.TabPages.Add(this.tabPageOutcoupleGrating);

                this.controlParameterVariationOutcoupling.Visible = this._designDocument.RegionOutcoupleGrating.UseRealGratings;
                this.labelOutcouplingIdealGratings.Visible = !this._designDocument.RegionOutcoupleGrating.UseRealGratings;

                if (this._designDocument.RegionOutcoupleGrating.UseRealGratings)
                    this.controlParameterVariationOutcoupling.VaryParameters = this._designDocument.ListStackParameterOutcoupling;
                }
            else
                {
                if (this.tabControlSelectGratingParameters.TabPages.Contains(this.tabPageOutcoupleGrating))
                    this.tabControlSelectGratingParameters.TabPages.Remove(this.tabPageOutcoupleGrating);
                }
            }

        /// <summary>
        /// Validity for the grating parameter page. Each optimized region with real gratings must
        /// mark one or two stack parameters to vary. Ideal-grating regions pass without a check.
        /// </summary>
        private void updateVaidityIconGratingParameters()
            {

            List<ConsistenyErrorOrWarning> list = new List<ConsistenyErrorOrWarning>();

            if ( (!this._designDocument.OptimizeEPEGrating ) && (!this._designDocument.OptimizeOutcouplingGrating ) )
                {
                // Also raised when both checkboxes are cleared, which blocks Next on this page.
                list.Add(new ConsistenyErrorOrWarning(true, "No grating to optimize is selected."));
                }
            else
                {
                // Counts the Vary flags in the EPE stack parameter list. For example, flags true,
                // false, true give 2 and pass, one more true gives 3 and fails, and all false
                // gives 0 and fails.
                if (this._designDocument.OptimizeEPEGrating && this._designDocument.RegionEPEGrating.UseRealGratings)
                    {
                    //count how many data are marked to vary
                    int varyCounter = 0;
                    for (int i = 0; i < this._designDocument.ListStackParameterEPE.Count; i++)
                        {
                        if (this._designDocument.ListStackParameterEPE[i].Vary)
                            varyCounter = varyCounter + 1;
                        }

                    // A count of zero and a count above two are mutually exclusive, so at most one
                    // message comes from each region.
                    if (varyCounter <= 0)
                        list.Add(new ConsistenyErrorOrWarning(true, "No grating parameter variation specified for Eye Pupil Expander."));
                    if (varyCounter > 2)
                        list.Add(new ConsistenyErrorOrWarning(true, "More than two grating parameter variations specified for Eye Pupil Expander. This is currently not supported within the design algorithm."));
                    }

                // Same one-to-two rule applied to the outcoupling stack parameters. Both regions
                // can report, giving up to two messages.
                if (this._designDocument.OptimizeOutcouplingGrating && this._designDocument.RegionOutcoupleGrating.UseRealGratings)
                    {
                    //count how many data are marked to vary
                    int varyCounter = 0;
                    for (int i = 0; i < this._designDocument.ListStackParameterOutcoupling.Count; i++)
                        {
                        if (this._designDocument.ListStackParameterOutcoupling[i].Vary)
                            varyCounter = varyCounter + 1;
                        }

                    if (varyCounter <= 0)
                        list.Add(new ConsistenyErrorOrWarning(true, "No grating parameter variation specified for outcoupling grating."));
                    if (varyCounter > 2)
                        list.Add(new ConsistenyErrorOrWarning(true, "More than two grating parameter variations specified for outcoupling grating. This is currently not supported within the design algorithm."));
                    }

                }

            // Only the last validity method called owns the shared message list.
            // tabControlMain_SelectedIndexChanged calls the one matching the new page.
            this.controlValidityMessages.Messages = list;
            this.updateNextBackButton();
            }

        /// <summary>
        /// The only rule on the design specification page is at least one field of view entry.
        /// Efficiency and stray light bounds are limited by the text boxes' own minimum and
        /// maximum.
        /// </summary>
        private void updateVaidityIconDesignParameters()
            {
            List<ConsistenyErrorOrWarning> list = new List<ConsistenyErrorOrWarning>();

            // An empty list disables Next, so the logging page and Go! cannot be reached from
            // here.
            if (this._designDocument.ListDesignFOVAnglesAndDesiredEfficiencies.Count == 0)
                {
                list.Add(new ConsistenyErrorOrWarning(true, "No Field of View angle for design specified."));
                }

            this.controlValidityMessages.Messages = list;
            this.updateNextBackButton();
            }

        /// <summary>
        /// Refills the component combo. Position i in the combo stands for
        /// AvailableComponentIndices[i], so LightGuideComponentIndex, read and written through
        /// SelectedIndex, is that position rather than the component's own Index.
        /// </summary>
        public void UpdateSelectionBoxComponent()
            {
            this._supressUpdateOfCore = true;
            // Clearing the items can itself raise SelectedIndexChanged, which the flag above turns
            // into a no-op.
            this.comboBoxAvailableComponents.Items.Clear();

            if (this._designDocument.OpticalSetupForOptimization == null)
                {
                // A placeholder at index 0 makes the disabled combo show text instead of staying
                // blank.
                this.comboBoxAvailableComponents.Items.Add("Not available.");
                this.comboBoxAvailableComponents.SelectedIndex = 0;
                }
            else
                {
                for (Int32 i = 0; i < this._designDocument.AvailableComponentIndices.Length; i++)
                    {
                    //Only WGCs are listed.
                    WaveGuideComponentLPE comp = this._designDocument.OpticalSetupForOptimization[this._designDocument.AvailableComponentIndices[i]] as WaveGuideComponentLPE;
                    // comp comes from an as-cast, so the string assumes each listed index refers
                    // to a WaveGuideComponentLPE.
                    String boxString = "Element #" + comp.Index + ": " + comp.DisplayTitleExtended;
                    this.comboBoxAvailableComponents.Items.Add(boxString);
                    }

                // A stored -1 leaves the combo with no selection, which the optical setup check
                // reports as no component selected.
                this.comboBoxAvailableComponents.SelectedIndex = this._designDocument.LightGuideComponentIndex;
                }
            this._supressUpdateOfCore = false;
            }

        /// <summary>
        /// Fills all three region combos from the same name array, so one index means the same
        /// region in each. The duplicate checks in updateVaidityIconOpticalSetup rely on this.
        /// </summary>
        public void UpdateSelectionBoxesRegions()
            {
            this._supressUpdateOfCore = true;
            this.comboBoxSelectIncouplingGrating.Items.Clear();
            this.comboBoxSelectEPEGrating.Items.Clear();
            this.comboBoxSelectOutcouplingGrating.Items.Clear();

            if (this._designDocument.OpticalSetupForOptimization == null)
                {
                this.comboBoxSelectIncouplingGrating.Items.Add("Not available.");
                this.comboBoxSelectIncouplingGrating.SelectedIndex = 0;
                this.comboBoxSelectEPEGrating.Items.Add("Not available.");
                this.comboBoxSelectEPEGrating.SelectedIndex = 0;
                this.comboBoxSelectOutcouplingGrating.Items.Add("Not available.");
                this.comboBoxSelectOutcouplingGrating.SelectedIndex = 0;
                }
            else
                {
                // The names are read from the document each time, so rebuilding after a component
                // change picks up that component's regions.
                for (Int32 i = 0; i < this._designDocument.AvailableRegionNames.Length; i++)
                    {
                    this.comboBoxSelectIncouplingGrating.Items.Add(this._designDocument.AvailableRegionNames[i]);
                    this.comboBoxSelectEPEGrating.Items.Add(this._designDocument.AvailableRegionNames[i]);
                    this.comboBoxSelectOutcouplingGrating.Items.Add(this._designDocument.AvailableRegionNames[i]);
                    }

                this.comboBoxSelectIncouplingGrating.SelectedIndex = this._designDocument.IndexSelectedRegionIncoupling;
                this.comboBoxSelectEPEGrating.SelectedIndex = this._designDocument.IndexSelectedRegionEPE;
                this.comboBoxSelectOutcouplingGrating.SelectedIndex = this._designDocument.IndexSelectedRegionOutcoupling;
                }
            this._supressUpdateOfCore = false;
            }

        /// <summary>
        /// Redraws the field of view grid from the document list. Grid row r shows list entry r -
        /// 1, because row 0 is the header. Edit and Remove rely on this offset.
        /// </summary>
        public void UpdateSelectedFOVAngleTable()
            {
            //Clear at all.
            this.flexGridFOVAngles.Rows.Count = 1;

            // Tested after the grid reset so that a form without a document still shows an empty
            // table.
            if (this._designDocument == null)
                //Nothing here at all.
                return;

            //Enable updating
            this.flexGridFOVAngles.BeginUpdate();
            this.flexGridFOVAngles.SuspendLayout();

            // Each Vector3D packs one entry: X is the alpha angle, Y the beta angle, Z the desired
            // efficiency. The row's Index column counts from 1.
            List<Vector3D> array = this._designDocument.ListDesignFOVAnglesAndDesiredEfficiencies;
            for (int i = 0; i < array.Count; i++)
                {
                Vector3D fov = array[i];

                C1.Win.C1FlexGrid.Row row = this.flexGridFOVAngles.Rows.Add();
                row["Index"] = (i + 1).ToString();
                row["Alpha"] = PhysicalUnits.FormatPhysicalUnit(fov.X, PhysicalProperty.Angle);
                row["Beta"] = PhysicalUnits.FormatPhysicalUnit(fov.Y, PhysicalProperty.Angle);
                row["Efficiency"] = PhysicalUnits.FormatPhysicalUnit(fov.Z, PhysicalProperty.Efficiency);
                }

            // Only the header row left means nothing to edit or remove, so both buttons are
            // disabled.
            this.buttonEdit.Enabled = this.flexGridFOVAngles.Rows.Count > 1;
            this.buttonRemove.Enabled = this.flexGridFOVAngles.Rows.Count > 1;

            // Pairs with the BeginUpdate and SuspendLayout above, so the grid repaints once after
            // all rows exist.
            this.flexGridFOVAngles.EndUpdate();
            this.flexGridFOVAngles.ResumeLayout();
            }

        /// <summary>
        /// Blocks going back while a design runs and shows the busy cursor. Next is already
        /// disabled on the logging page by updateNextBackButton.
        /// </summary>
        private void adaptControlsForPerformingDesign(Boolean designIsRunning)
            {
            this.buttonBack.Enabled = !designIsRunning;

            if(designIsRunning)
                {
                this.Cursor = Cursors.AppStarting;
                }
            else
                {
                this.Cursor = Cursors.Default;
                }

            }

        #endregion

        #region logging
        /// <summary>
        /// May be called from the design thread. Invoke blocks that thread until the UI thread has
        /// run this same method with the same string, so log lines keep their order.
        /// </summary>
        public void AddLoggingString(String newLoggingString)
            {
            if (this.InvokeRequired)
                {
                // This is a worker thread so delegate the task.
                this.Invoke(new setStringCallbackDelegate(this.AddLoggingString), newLoggingString);
                }
            else
                {
                // Each entry gets its own line. The caret is then moved to the end and scrolled
                // to, so the newest line stays in view.
                this.richTextBoxLogging.AppendText(newLoggingString + "\r\n");

                // set the current caret position to the end
                this.richTextBoxLogging.SelectionStart = this.richTextBoxLogging.TextLength;
                // scroll it automatically
                this.richTextBoxLogging.ScrollToCaret();
                }
            }

        /// <summary>
        /// The message text is the sender's ToString. Once cancellation has been requested, further
        /// messages from the running design are dropped, while AddLoggingString called directly
        /// still appends. This requires startDesign to have created _cancellationTokenSource before
        /// any message is raised.
        /// </summary>
        private void _designDocument_NewLoggingMessage(object sender, EventArgs e)
            {
            if (!this._cancellationTokenSource.IsCancellationRequested)
                {
                //Add logging string.
                this.AddLoggingString(sender.ToString());
                }
            }
        #endregion
        #region Optical setup panel.

        /// <summary>
        /// Only a Lightpath is taken. The component combo is filled first, then the region combos,
        /// then the remaining controls, so each selected index has items to point at.
        /// </summary>
        private void buttonSetDataObject_GotNewDataObject(object sender, DocumentWindowEventArgs e)
            {
            if (this.buttonSetDataObject.DataObject != null && this.buttonSetDataObject.DataObject is Lightpath)
                {
                this._designDocument.SetOpticalSetup(this.buttonSetDataObject.DataObject as Lightpath);
                this.UpdateSelectionBoxComponent();
                this.UpdateSelectionBoxesRegions();
                this.UpdateGUIElements();
                }
            }

        /// <summary>
        /// Opens the stored setup in a document window. The button is disabled while no setup
        /// exists, and the null check repeats that rule.
        /// </summary>
        private void button_ViewOSForOptimization_Click(object sender, EventArgs e)
            {
            if(this._designDocument.OpticalSetupForOptimization != null)
                Globals.DataDisplay.ShowDocument(this._designDocument.OpticalSetupForOptimization, "Stored Optical Setup for Light Guide Grating Design");
            }

        /// <summary>
        /// Fills the combos before UpdateGUIElements assigns their selected indices, then builds
        /// the angle grid.
        /// </summary>
        private void FormLightGuideDesign_Load(object sender, EventArgs e)
            {
            this.UpdateSelectionBoxComponent();
            this.UpdateSelectionBoxesRegions();
            this.UpdateGUIElements();
            this.UpdateSelectedFOVAngleTable();
            }

        /// <summary>
        /// A new component changes the available regions, so the region combos are rebuilt and the
        /// first page is re-checked.
        /// </summary>
        private void comboBoxAvailableComponents_SelectedIndexChanged(object sender, EventArgs e)
            {
            if (this._supressUpdateOfCore)
                return;

            this._designDocument.LightGuideComponentIndex = this.comboBoxAvailableComponents.SelectedIndex;
            this.UpdateSelectionBoxesRegions();
            this.updateVaidityIconOpticalSetup();
            }

        #endregion
        #region Grating parameter panel.
        /// <summary>
        /// The EPE option group on the design specification page follows the checkbox before the
        /// suppression test, so it also updates during a refresh from the document.
        /// </summary>
        private void checkBoxOptimizeEPEGrating_CheckedChanged(object sender, EventArgs e)
            {
            //GUI stuff.
            this.groupBoxEPEOptimizationOptions.Visible = this.checkBoxOptimizeEPEGrating.Checked;

            if (this._supressUpdateOfCore)
                return;

            // The order matters: the page set is rebuilt from the new flag, then validated, then
            // the controls are reloaded from the document.
            this._designDocument.OptimizeEPEGrating = this.checkBoxOptimizeEPEGrating.Checked;
            this.updateGratingParameterSelection();
            this.updateVaidityIconGratingParameters();
            this.UpdateGUIElements();
            }

        private void checkBoxOptimizeOutcouplingGrating_CheckedChanged(object sender, EventArgs e)
            {
            if (this._supressUpdateOfCore)
                return;

            // Same sequence as the EPE checkbox, without any panel visibility of its own.
            this._designDocument.OptimizeOutcouplingGrating = this.checkBoxOptimizeOutcouplingGrating.Checked;
            this.updateGratingParameterSelection();
            this.updateVaidityIconGratingParameters();
            this.UpdateGUIElements();
            }

        private void comboBoxSelectIncouplingGrating_SelectedIndexChanged(object sender, EventArgs e)
            {
            if (this._supressUpdateOfCore)
                return;

            // Each region combo stores its position directly. The shared name order lets the
            // validity check compare the three positions.
            this._designDocument.IndexSelectedRegionIncoupling = this.comboBoxSelectIncouplingGrating.SelectedIndex;
            this.updateVaidityIconOpticalSetup();
            }

        private void comboBoxSelectEPEGrating_SelectedIndexChanged(object sender, EventArgs e)
            {
            if (this._supressUpdateOfCore)
                return;

            this._designDocument.IndexSelectedRegionEPE = this.comboBoxSelectEPEGrating.SelectedIndex;
            this.updateVaidityIconOpticalSetup();
            }

        private void comboBoxSelectOutcouplingGrating_SelectedIndexChanged(object sender, EventArgs e)
            {
            if (this._supressUpdateOfCore)
                return;

            this._designDocument.IndexSelectedRegionOutcoupling = this.comboBoxSelectOutcouplingGrating.SelectedIndex;
            this.updateVaidityIconOpticalSetup();
            }
        #endregion
        #region Design specification panel.
        /// <summary>
        /// RowSel - 1 maps the grid row to the list index. The range test rejects the header row
        /// (-1) and no selection, where RowSel is -1 and the index is -2.
        /// </summary>
        private void buttonEdit_Click(object sender, EventArgs e)
            {
            Int32 index = this.flexGridFOVAngles.RowSel - 1;
            if (index >= 0 && index < this._designDocument.ListDesignFOVAnglesAndDesiredEfficiencies.Count)
                {
                Vector3D angle = this._designDocument.ListDesignFOVAnglesAndDesiredEfficiencies[index];
                FormEditAddAngle dlg = new FormEditAddAngle();
                dlg.AngleAndDesiredEfficiency = angle;
                dlg.Text = "Edit FOV Angle";
                if (dlg.ShowDialog() == DialogResult.OK)
                    {
                    // Duplicates are judged by alpha and beta alone, with exact double equality.
                    // The entry being edited is skipped, so changing only its efficiency is
                    // allowed. For example, with entries (0, 0, 0.01) and (5, 0, 0.02), editing
                    // the first to alpha 5, beta 0 is refused.
                    Vector3D newFovAnglesAndDesiredEfficiency = dlg.AngleAndDesiredEfficiency;

                    //Check if angle does not already exist.
                    for (int i = 0; i < this._designDocument.ListDesignFOVAnglesAndDesiredEfficiencies.Count; i++)
                        {
                        if (i == index)
                            continue;

                        if (this._designDocument.ListDesignFOVAnglesAndDesiredEfficiencies[i].X == newFovAnglesAndDesiredEfficiency.X && this._designDocument.ListDesignFOVAnglesAndDesiredEfficiencies[i].Y == newFovAnglesAndDesiredEfficiency.Y)
                            {
                            // A rejected edit logs an error and leaves the list and grid
                            // unchanged.
                            Globals.DataDisplay.LogError("Angle could not be edited, because angle is already is defined.");
                            return;
                            }
                        }

                    // Replaces the entry in place. The entry count does not change, so no
                    // revalidation is needed.
                    this._designDocument.ListDesignFOVAnglesAndDesiredEfficiencies[index] = newFovAnglesAndDesiredEfficiency;

                    this.UpdateSelectedFOVAngleTable();
                    }
                }
            }

        private void buttonAdd_Click(object sender, EventArgs e)
            {
            // Dialog defaults: alpha 0, beta 0, efficiency 0.01.
            Vector3D angle = new Vector3D(0, 0, 0.01);
            FormEditAddAngle dlg = new FormEditAddAngle();
            dlg.AngleAndDesiredEfficiency = angle;
            dlg.Text = "Add new Field of View Angle";
            if (dlg.ShowDialog() == DialogResult.OK)
                {
                Vector3D newFovAngle = dlg.AngleAndDesiredEfficiency;

                //Check if angle does not already exist.
                for (int i = 0; i < this._designDocument.ListDesignFOVAnglesAndDesiredEfficiencies.Count; i++)
                    {
                    // Same alpha-and-beta rule as in edit, over every entry, because a new entry
                    // has nothing to skip.
                    if (this._designDocument.ListDesignFOVAnglesAndDesiredEfficiencies[i].X == newFovAngle.X && this._designDocument.ListDesignFOVAnglesAndDesiredEfficiencies[i].Y == newFovAngle.Y)
                        {
                        Globals.DataDisplay.LogError("Angle could not be added, because it already is defined.");
                        return;
                        }
                    }

                // Appended at the end, so it appears as the last grid row. The page is then
                // revalidated, since an empty list may have just become valid.
                this._designDocument.ListDesignFOVAnglesAndDesiredEfficiencies.Add(newFovAngle);

                this.UpdateSelectedFOVAngleTable();
                this.updateVaidityIconDesignParameters();
                }
            }

        private void buttonRemove_Click(object sender, EventArgs e)
            {
            // Same row-to-index mapping and range check as in edit.
            Int32 index = this.flexGridFOVAngles.RowSel - 1;

            if (index >= 0 && index < this._designDocument.ListDesignFOVAnglesAndDesiredEfficiencies.Count)
                {
                // Removing the last entry brings back the empty-list message and disables Next.
                this._designDocument.ListDesignFOVAnglesAndDesiredEfficiencies.RemoveAt(index);
                this.UpdateSelectedFOVAngleTable();
                this.updateVaidityIconDesignParameters();
                }
            }

        /// <summary>
        /// Wired to the grid's DoubleClick event. It routes to edit, which uses the currently
        /// selected row.
        /// </summary>
        private void flexGridFOVAngles_Click(object sender, EventArgs e)
            {
            this.buttonEdit_Click(sender, e);
            }

        private void checkBoxUseCache_CheckedChanged(object sender, EventArgs e)
            {
            if (this._supressUpdateOfCore)
                return;

            // Refreshes the whole form so the caching folder control appears or disappears with
            // the checkbox.
            this._designDocument.UseCaching = this.checkBoxUseCache.Checked;
            this.UpdateGUIElements();
            }

        private void checkBoxShowFOVResults_CheckedChanged(object sender, EventArgs e)
            {
            if (this._supressUpdateOfCore)
                return;

            this._designDocument.ShowIntermediateSetups= this.checkBoxShowFOVResults.Checked;
            }

        private void putbDesiredEfficiency_ValueChanged(object sender, EventArgs e)
            {
            if (this._supressUpdateOfCore)
                return;

            // The text box range of 1E-15 to 1 keeps the desired efficiency above zero. Allowed
            // stray light below may be zero, with its range 0 to 1.
            this._designDocument.DesiredEPEEfficiency = this.putbDesiredEfficiency.DoubleValue;
            }

        private void putbAllowedStrayLightInEPE_ValueChanged(object sender, EventArgs e)
            {
            if (this._supressUpdateOfCore)
                return;

            this._designDocument.AllowedStraylightWithinEPERegion = this.putbAllowedStrayLightInEPE.DoubleValue;
            }

        #endregion
        #region logging panel.

        /// <summary>
        /// The Go! button's start event, which only hands over to the async runner.
        /// </summary>
        private void buttonStartStop_StartClicked(object sender, EventArgs e)
            {
            this.startDesign();
            }

        /// <summary>
        /// async void, so exceptions are caught inside. A fresh cancellation source per run means a
        /// Stop from an earlier run has no effect on this one.
        /// </summary>
        private async void startDesign()
            {
            this._cancellationTokenSource = new System.Threading.CancellationTokenSource();
            this.adaptControlsForPerformingDesign(true);
            // The log is cleared before the run, so it shows only this run's messages.
            this.richTextBoxLogging.Text = "";
            try
                {
                // The token passed to Task.Run only prevents the start if it is already cancelled.
                // Stopping a running design depends on StartDesign watching the source it is
                // given. The code after await resumes on the UI thread through the form's
                // synchronization context.
                await Task.Run(() => this._designDocument.StartDesign(this._cancellationTokenSource), this._cancellationTokenSource.Token);
                }
            catch (TaskCanceledException)
                {
                }
            catch (Exception excep)
                {
                // Other failures are written to the log instead of being thrown, and the controls
                // are restored below either way.
                this.AddLoggingString("\r\n\r\n\r\n         DESIGN FAILED: " + excep.Message);
                }

            // Resets the start/stop button after any outcome: finished, cancelled or failed.
            this.buttonStartStop.Enabled = true;
            this.buttonStartStop.IsRunning = false;
            this.adaptControlsForPerformingDesign(false);
            }

        /// <summary>
        /// Requests cancellation without waiting. Controls are restored and the abort is logged at
        /// once, while startDesign's own cleanup runs later when the task actually ends.
        /// </summary>
        private void buttonStartStop_StopClicked(object sender, EventArgs e)
            {
            //hard stop
            this._cancellationTokenSource.Cancel();
            
            this.adaptControlsForPerformingDesign(false);
            this.AddLoggingString("\r\n\r\n\r\n         DESIGN ABORTED BY USER");
            }
        #endregion

        #region total OK button

        /// <summary>
        /// Setting SelectedIndex raises tabControlMain_SelectedIndexChanged, which validates the
        /// new page. updateNextBackButton disables Next on the last page, which keeps the index in
        /// range.
        /// </summary>
        private void buttonNext_Click(object sender, EventArgs e)
            {
            this.tabControlMain.SelectedIndex = this.tabControlMain.SelectedIndex + 1;
            }

        /// <summary>
        /// Back is disabled on page 0 and during a design, so the index does not go below zero.
        /// </summary>
        private void buttonBack_Click(object sender, EventArgs e)
            {
            this.tabControlMain.SelectedIndex = this.tabControlMain.SelectedIndex - 1;
            }

        /// <summary>
        /// Runs the check that belongs to the page just shown. The logging page, index 3, runs none
        /// and keeps the messages of the page before it.
        /// </summary>
        private void tabControlMain_SelectedIndexChanged(object sender, EventArgs e)
            {
            if (this.tabControlMain.SelectedIndex == 0)
                this.updateVaidityIconOpticalSetup();
            else if (this.tabControlMain.SelectedIndex == 1)
                {
                // The grating page set is rebuilt on entry because the document's region settings
                // may have changed on the setup page.
                this.updateGratingParameterSelection();
                this.updateVaidityIconGratingParameters();
                }
            else if (this.tabControlMain.SelectedIndex == 2)
                this.updateVaidityIconDesignParameters();

            this.updateNextBackButton();
            }

        #endregion

        /// <summary>
        /// Edits to the variation grid can change Vary flags, so the one-to-two count is rechecked.
        /// </summary>
        private void controlParameterVariationEPE_AfterEdit(object sender, ParameterRunDataChangedEventArgs e)
            {
            this.updateVaidityIconGratingParameters();
            }

        private void controlParameterVariationOutcoupling_AfterEdit(object sender, ParameterRunDataChangedEventArgs e)
            {
            this.updateVaidityIconGratingParameters();
            }

        /// <summary>
        /// Unlike the other handlers, this one does not test _supressUpdateOfCore. The shown folder
        /// is written to the document and the whole form is refreshed.
        /// </summary>
        private void controlDefineCachingFolder_FolderChanged(object sender, EventArgs e)
            {
            this._designDocument.PathForCaching = this.controlDefineCachingFolder.Folder;
            this.UpdateGUIElements();
            }
        }
    }
