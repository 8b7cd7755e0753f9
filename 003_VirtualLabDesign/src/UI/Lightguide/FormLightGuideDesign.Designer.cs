namespace VirtualLab.Design.UI.Lightguide {
    partial class FormLightGuideDesign {
        /// <summary> 
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;
        private System.Windows.Forms.TabControl tabControlMain;
        private System.Windows.Forms.TabPage tabPageSetup;
        private System.Windows.Forms.TabPage tabPageGratingParamters;
        private System.Windows.Forms.Label labelOpticalSetup;
        private VirtualLabAPI.UI.BasicUI.ButtonSetDataObject buttonSetDataObject;
        private System.Windows.Forms.Button button_ViewOSForOptimization;
        private System.Windows.Forms.Label labelComponent;
        private System.Windows.Forms.ComboBox comboBoxAvailableComponents;
        private System.Windows.Forms.GroupBox groupBoxSelectRegions;
        private System.Windows.Forms.ComboBox comboBoxSelectIncouplingGrating;
        private System.Windows.Forms.ComboBox comboBoxSelectOutcouplingGrating;
        private System.Windows.Forms.ComboBox comboBoxSelectEPEGrating;
        private System.Windows.Forms.TabPage tabPageDesignSpecification;
        private System.Windows.Forms.TabPage tabPageLogging;
        private System.Windows.Forms.GroupBox groupBoxFOVAngles;
        private System.Windows.Forms.Button buttonEdit;
        private System.Windows.Forms.Button buttonRemove;
        private System.Windows.Forms.Button buttonAdd;
        private VirtualLabAPI.UI.BasicUI.ToolTipFlexGrid flexGridFOVAngles;
        private System.Windows.Forms.GroupBox groupBoxEPEOptimizationOptions;
        private System.Windows.Forms.CheckBox checkBoxUseCache;
        private System.Windows.Forms.CheckBox checkBoxShowFOVResults;
        private VirtualLabAPI.UI.BasicUI.PhysicalUnitTextBox putbAllowedStrayLightInEPE;
        private System.Windows.Forms.Label labelStraylightEPERegion;
        private VirtualLabAPI.UI.BasicUI.PhysicalUnitTextBox putbDesiredEfficiency;
        private System.Windows.Forms.Label labelEPEEfficiency;
        private VirtualLabAPI.UI.BasicUI.ButtonStartStop buttonStartStop;
        private System.Windows.Forms.RichTextBox richTextBoxLogging;
        private System.Windows.Forms.GroupBox groupBoxSelectRegionsToOptimize;
        private System.Windows.Forms.CheckBox checkBoxOptimizeOutcouplingGrating;
        private System.Windows.Forms.CheckBox checkBoxOptimizeEPEGrating;
        private System.Windows.Forms.Label labelOutcoupleRegion;
        private System.Windows.Forms.Label labelEPERegion;
        private System.Windows.Forms.Label labelIncoupleRegion;
        private System.Windows.Forms.Button buttonNext;
        private System.Windows.Forms.Button buttonBack;
        private VirtualLabAPI.UI.BasicUI.ControlValidityMessages controlValidityMessages;
        private System.Windows.Forms.TabControl tabControlSelectGratingParameters;
        private System.Windows.Forms.TabPage tabPageEPEGrating;
        private System.Windows.Forms.TabPage tabPageOutcoupleGrating;
        private VirtualLabAPI.UI.ParameterRuns.ControlVaryParameterRanges controlParameterVariationEPE;
        private System.Windows.Forms.Label labelEPEIdealGratings;
        private System.Windows.Forms.Label labelOutcouplingIdealGratings;
        private VirtualLabAPI.UI.ParameterRuns.ControlVaryParameterRanges controlParameterVariationOutcoupling;
        private VirtualLabAPI.UI.BasicUI.ControlDefineFolder controlDefineCachingFolder;

        /// <summary> 
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing) {
            if (disposing && (components != null)) {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent() {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(FormLightGuideDesign));
            this.tabControlMain = new System.Windows.Forms.TabControl();
            this.tabPageSetup = new System.Windows.Forms.TabPage();
            this.groupBoxSelectRegions = new System.Windows.Forms.GroupBox();
            this.labelOutcoupleRegion = new System.Windows.Forms.Label();
            this.labelEPERegion = new System.Windows.Forms.Label();
            this.labelIncoupleRegion = new System.Windows.Forms.Label();
            this.comboBoxSelectOutcouplingGrating = new System.Windows.Forms.ComboBox();
            this.comboBoxSelectEPEGrating = new System.Windows.Forms.ComboBox();
            this.comboBoxSelectIncouplingGrating = new System.Windows.Forms.ComboBox();
            this.comboBoxAvailableComponents = new System.Windows.Forms.ComboBox();
            this.labelComponent = new System.Windows.Forms.Label();
            this.buttonSetDataObject = new VirtualLabAPI.UI.BasicUI.ButtonSetDataObject();
            this.button_ViewOSForOptimization = new System.Windows.Forms.Button();
            this.labelOpticalSetup = new System.Windows.Forms.Label();
            this.tabPageGratingParamters = new System.Windows.Forms.TabPage();
            this.tabControlSelectGratingParameters = new System.Windows.Forms.TabControl();
            this.tabPageEPEGrating = new System.Windows.Forms.TabPage();
            this.labelEPEIdealGratings = new System.Windows.Forms.Label();
            this.controlParameterVariationEPE = new VirtualLabAPI.UI.ParameterRuns.ControlVaryParameterRanges();
            this.tabPageOutcoupleGrating = new System.Windows.Forms.TabPage();
            this.labelOutcouplingIdealGratings = new System.Windows.Forms.Label();
            this.controlParameterVariationOutcoupling = new VirtualLabAPI.UI.ParameterRuns.ControlVaryParameterRanges();
            this.groupBoxSelectRegionsToOptimize = new System.Windows.Forms.GroupBox();
            this.checkBoxOptimizeOutcouplingGrating = new System.Windows.Forms.CheckBox();
            this.checkBoxOptimizeEPEGrating = new System.Windows.Forms.CheckBox();
            this.tabPageDesignSpecification = new System.Windows.Forms.TabPage();
            this.controlDefineCachingFolder = new VirtualLabAPI.UI.BasicUI.ControlDefineFolder();
            this.checkBoxUseCache = new System.Windows.Forms.CheckBox();
            this.checkBoxShowFOVResults = new System.Windows.Forms.CheckBox();
            this.groupBoxEPEOptimizationOptions = new System.Windows.Forms.GroupBox();
            this.putbAllowedStrayLightInEPE = new VirtualLabAPI.UI.BasicUI.PhysicalUnitTextBox();
            this.labelStraylightEPERegion = new System.Windows.Forms.Label();
            this.putbDesiredEfficiency = new VirtualLabAPI.UI.BasicUI.PhysicalUnitTextBox();
            this.labelEPEEfficiency = new System.Windows.Forms.Label();
            this.groupBoxFOVAngles = new System.Windows.Forms.GroupBox();
            this.buttonEdit = new System.Windows.Forms.Button();
            this.buttonRemove = new System.Windows.Forms.Button();
            this.buttonAdd = new System.Windows.Forms.Button();
            this.flexGridFOVAngles = new VirtualLabAPI.UI.BasicUI.ToolTipFlexGrid();
            this.tabPageLogging = new System.Windows.Forms.TabPage();
            this.richTextBoxLogging = new System.Windows.Forms.RichTextBox();
            this.buttonStartStop = new VirtualLabAPI.UI.BasicUI.ButtonStartStop();
            this.controlValidityMessages = new VirtualLabAPI.UI.BasicUI.ControlValidityMessages();
            this.buttonNext = new System.Windows.Forms.Button();
            this.buttonBack = new System.Windows.Forms.Button();
            this.tabControlMain.SuspendLayout();
            this.tabPageSetup.SuspendLayout();
            this.groupBoxSelectRegions.SuspendLayout();
            this.tabPageGratingParamters.SuspendLayout();
            this.tabControlSelectGratingParameters.SuspendLayout();
            this.tabPageEPEGrating.SuspendLayout();
            this.tabPageOutcoupleGrating.SuspendLayout();
            this.groupBoxSelectRegionsToOptimize.SuspendLayout();
            this.tabPageDesignSpecification.SuspendLayout();
            this.groupBoxEPEOptimizationOptions.SuspendLayout();
            this.groupBoxFOVAngles.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.flexGridFOVAngles)).BeginInit();
            this.tabPageLogging.SuspendLayout();
            this.SuspendLayout();
            // 
            // tabControlMain
            // 
            this.tabControlMain.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.tabControlMain.Controls.Add(this.tabPageSetup);
            this.tabControlMain.Controls.Add(this.tabPageGratingParamters);
            this.tabControlMain.Controls.Add(this.tabPageDesignSpecification);
            this.tabControlMain.Controls.Add(this.tabPageLogging);
            this.tabControlMain.Location = new System.Drawing.Point(0, 0);
            this.tabControlMain.Name = "tabControlMain";
            this.tabControlMain.SelectedIndex = 0;
            this.tabControlMain.Size = new System.Drawing.Size(506, 377);
            this.tabControlMain.TabIndex = 0;
            this.tabControlMain.SelectedIndexChanged += new System.EventHandler(this.tabControlMain_SelectedIndexChanged);
            // 
            // tabPageSetup
            // 
            this.tabPageSetup.Controls.Add(this.groupBoxSelectRegions);
            this.tabPageSetup.Controls.Add(this.comboBoxAvailableComponents);
            this.tabPageSetup.Controls.Add(this.labelComponent);
            this.tabPageSetup.Controls.Add(this.buttonSetDataObject);
            this.tabPageSetup.Controls.Add(this.button_ViewOSForOptimization);
            this.tabPageSetup.Controls.Add(this.labelOpticalSetup);
            this.tabPageSetup.Location = new System.Drawing.Point(4, 22);
            this.tabPageSetup.Name = "tabPageSetup";
            this.tabPageSetup.Padding = new System.Windows.Forms.Padding(3);
            this.tabPageSetup.Size = new System.Drawing.Size(498, 351);
            this.tabPageSetup.TabIndex = 0;
            this.tabPageSetup.Text = "Optical Setup";
            this.tabPageSetup.UseVisualStyleBackColor = true;
            // 
            // groupBoxSelectRegions
            // 
            this.groupBoxSelectRegions.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.groupBoxSelectRegions.Controls.Add(this.labelOutcoupleRegion);
            this.groupBoxSelectRegions.Controls.Add(this.labelEPERegion);
            this.groupBoxSelectRegions.Controls.Add(this.labelIncoupleRegion);
            this.groupBoxSelectRegions.Controls.Add(this.comboBoxSelectOutcouplingGrating);
            this.groupBoxSelectRegions.Controls.Add(this.comboBoxSelectEPEGrating);
            this.groupBoxSelectRegions.Controls.Add(this.comboBoxSelectIncouplingGrating);
            this.groupBoxSelectRegions.Location = new System.Drawing.Point(30, 83);
            this.groupBoxSelectRegions.Name = "groupBoxSelectRegions";
            this.groupBoxSelectRegions.Size = new System.Drawing.Size(448, 132);
            this.groupBoxSelectRegions.TabIndex = 5;
            this.groupBoxSelectRegions.TabStop = false;
            this.groupBoxSelectRegions.Text = "Assign Regions";
            // 
            // labelOutcoupleRegion
            // 
            this.labelOutcoupleRegion.AutoSize = true;
            this.labelOutcoupleRegion.Location = new System.Drawing.Point(18, 84);
            this.labelOutcoupleRegion.Name = "labelOutcoupleRegion";
            this.labelOutcoupleRegion.Size = new System.Drawing.Size(101, 13);
            this.labelOutcoupleRegion.TabIndex = 4;
            this.labelOutcoupleRegion.Text = "Outcoupling Grating";
            // 
            // labelEPERegion
            // 
            this.labelEPERegion.AutoSize = true;
            this.labelEPERegion.Location = new System.Drawing.Point(18, 57);
            this.labelEPERegion.Name = "labelEPERegion";
            this.labelEPERegion.Size = new System.Drawing.Size(99, 13);
            this.labelEPERegion.TabIndex = 2;
            this.labelEPERegion.Text = "Eye Pupil Expander";
            // 
            // labelIncoupleRegion
            // 
            this.labelIncoupleRegion.AutoSize = true;
            this.labelIncoupleRegion.Location = new System.Drawing.Point(18, 30);
            this.labelIncoupleRegion.Name = "labelIncoupleRegion";
            this.labelIncoupleRegion.Size = new System.Drawing.Size(93, 13);
            this.labelIncoupleRegion.TabIndex = 0;
            this.labelIncoupleRegion.Text = "Incoupling Grating";
            // 
            // comboBoxSelectOutcouplingGrating
            // 
            this.comboBoxSelectOutcouplingGrating.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.comboBoxSelectOutcouplingGrating.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.comboBoxSelectOutcouplingGrating.FormattingEnabled = true;
            this.comboBoxSelectOutcouplingGrating.Location = new System.Drawing.Point(134, 81);
            this.comboBoxSelectOutcouplingGrating.Name = "comboBoxSelectOutcouplingGrating";
            this.comboBoxSelectOutcouplingGrating.Size = new System.Drawing.Size(303, 21);
            this.comboBoxSelectOutcouplingGrating.TabIndex = 5;
            this.comboBoxSelectOutcouplingGrating.SelectedIndexChanged += new System.EventHandler(this.comboBoxSelectOutcouplingGrating_SelectedIndexChanged);
            // 
            // comboBoxSelectEPEGrating
            // 
            this.comboBoxSelectEPEGrating.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.comboBoxSelectEPEGrating.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.comboBoxSelectEPEGrating.FormattingEnabled = true;
            this.comboBoxSelectEPEGrating.Location = new System.Drawing.Point(134, 54);
            this.comboBoxSelectEPEGrating.Name = "comboBoxSelectEPEGrating";
            this.comboBoxSelectEPEGrating.Size = new System.Drawing.Size(303, 21);
            this.comboBoxSelectEPEGrating.TabIndex = 3;
            this.comboBoxSelectEPEGrating.SelectedIndexChanged += new System.EventHandler(this.comboBoxSelectEPEGrating_SelectedIndexChanged);
            // 
            // comboBoxSelectIncouplingGrating
            // 
            this.comboBoxSelectIncouplingGrating.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.comboBoxSelectIncouplingGrating.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.comboBoxSelectIncouplingGrating.FormattingEnabled = true;
            this.comboBoxSelectIncouplingGrating.Location = new System.Drawing.Point(134, 27);
            this.comboBoxSelectIncouplingGrating.Margin = new System.Windows.Forms.Padding(3, 3, 8, 3);
            this.comboBoxSelectIncouplingGrating.Name = "comboBoxSelectIncouplingGrating";
            this.comboBoxSelectIncouplingGrating.Size = new System.Drawing.Size(303, 21);
            this.comboBoxSelectIncouplingGrating.TabIndex = 1;
            this.comboBoxSelectIncouplingGrating.SelectedIndexChanged += new System.EventHandler(this.comboBoxSelectIncouplingGrating_SelectedIndexChanged);
            // 
            // comboBoxAvailableComponents
            // 
            this.comboBoxAvailableComponents.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.comboBoxAvailableComponents.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.comboBoxAvailableComponents.FormattingEnabled = true;
            this.comboBoxAvailableComponents.Location = new System.Drawing.Point(164, 47);
            this.comboBoxAvailableComponents.Name = "comboBoxAvailableComponents";
            this.comboBoxAvailableComponents.Size = new System.Drawing.Size(303, 21);
            this.comboBoxAvailableComponents.TabIndex = 4;
            this.comboBoxAvailableComponents.SelectedIndexChanged += new System.EventHandler(this.comboBoxAvailableComponents_SelectedIndexChanged);
            // 
            // labelComponent
            // 
            this.labelComponent.AutoSize = true;
            this.labelComponent.Location = new System.Drawing.Point(27, 50);
            this.labelComponent.Name = "labelComponent";
            this.labelComponent.Size = new System.Drawing.Size(118, 13);
            this.labelComponent.TabIndex = 3;
            this.labelComponent.Text = "Light Guide Component";
            // 
            // buttonSetDataObject
            // 
            this.buttonSetDataObject.EnableImportFromFile = false;
            this.buttonSetDataObject.EnableLoadFromFile = true;
            this.buttonSetDataObject.EnableSelectFromDocuments = true;
            this.buttonSetDataObject.ImportSource = "file";
            this.buttonSetDataObject.Location = new System.Drawing.Point(164, 14);
            this.buttonSetDataObject.Name = "buttonSetDataObject";
            this.buttonSetDataObject.PhysicalMeaningForImport = VirtualLabAPI.Core.Numerics.PhysicalMeaningType.RelativeIntensity;
            this.buttonSetDataObject.Restrictions = null;
            this.buttonSetDataObject.Size = new System.Drawing.Size(75, 23);
            this.buttonSetDataObject.TabIndex = 1;
            this.buttonSetDataObject.Text = "&Set";
            this.buttonSetDataObject.TypeDescription = "Optical Setup";
            this.buttonSetDataObject.TypeOfDataObject = VirtualLabAPI.Core.Common.DocumentFilter.OpticalSetup;
            this.buttonSetDataObject.UseVisualStyleBackColor = true;
            this.buttonSetDataObject.GotNewDataObject += new System.EventHandler<VirtualLabAPI.UI.BasicUI.DocumentWindowEventArgs>(this.buttonSetDataObject_GotNewDataObject);
            // 
            // button_ViewOSForOptimization
            // 
            this.button_ViewOSForOptimization.Enabled = false;
            this.button_ViewOSForOptimization.Location = new System.Drawing.Point(288, 14);
            this.button_ViewOSForOptimization.Name = "button_ViewOSForOptimization";
            this.button_ViewOSForOptimization.Size = new System.Drawing.Size(75, 23);
            this.button_ViewOSForOptimization.TabIndex = 2;
            this.button_ViewOSForOptimization.Text = "S&how";
            this.button_ViewOSForOptimization.UseVisualStyleBackColor = true;
            this.button_ViewOSForOptimization.Click += new System.EventHandler(this.button_ViewOSForOptimization_Click);
            // 
            // labelOpticalSetup
            // 
            this.labelOpticalSetup.AutoSize = true;
            this.labelOpticalSetup.Location = new System.Drawing.Point(27, 19);
            this.labelOpticalSetup.Name = "labelOpticalSetup";
            this.labelOpticalSetup.Size = new System.Drawing.Size(71, 13);
            this.labelOpticalSetup.TabIndex = 0;
            this.labelOpticalSetup.Text = "Optical Setup";
            // 
            // tabPageGratingParamters
            // 
            this.tabPageGratingParamters.Controls.Add(this.tabControlSelectGratingParameters);
            this.tabPageGratingParamters.Controls.Add(this.groupBoxSelectRegionsToOptimize);
            this.tabPageGratingParamters.Location = new System.Drawing.Point(4, 22);
            this.tabPageGratingParamters.Name = "tabPageGratingParamters";
            this.tabPageGratingParamters.Padding = new System.Windows.Forms.Padding(3);
            this.tabPageGratingParamters.Size = new System.Drawing.Size(498, 351);
            this.tabPageGratingParamters.TabIndex = 1;
            this.tabPageGratingParamters.Text = "Grating Parameters";
            this.tabPageGratingParamters.UseVisualStyleBackColor = true;
            // 
            // tabControlSelectGratingParameters
            // 
            this.tabControlSelectGratingParameters.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.tabControlSelectGratingParameters.Controls.Add(this.tabPageEPEGrating);
            this.tabControlSelectGratingParameters.Controls.Add(this.tabPageOutcoupleGrating);
            this.tabControlSelectGratingParameters.Location = new System.Drawing.Point(8, 87);
            this.tabControlSelectGratingParameters.Name = "tabControlSelectGratingParameters";
            this.tabControlSelectGratingParameters.SelectedIndex = 0;
            this.tabControlSelectGratingParameters.Size = new System.Drawing.Size(478, 258);
            this.tabControlSelectGratingParameters.TabIndex = 1;
            // 
            // tabPageEPEGrating
            // 
            this.tabPageEPEGrating.Controls.Add(this.labelEPEIdealGratings);
            this.tabPageEPEGrating.Controls.Add(this.controlParameterVariationEPE);
            this.tabPageEPEGrating.Location = new System.Drawing.Point(4, 22);
            this.tabPageEPEGrating.Name = "tabPageEPEGrating";
            this.tabPageEPEGrating.Padding = new System.Windows.Forms.Padding(3);
            this.tabPageEPEGrating.Size = new System.Drawing.Size(470, 232);
            this.tabPageEPEGrating.TabIndex = 0;
            this.tabPageEPEGrating.Text = "Parameters for Eye Pupil Expander";
            this.tabPageEPEGrating.UseVisualStyleBackColor = true;
            // 
            // labelEPEIdealGratings
            // 
            this.labelEPEIdealGratings.AutoSize = true;
            this.labelEPEIdealGratings.Location = new System.Drawing.Point(57, 50);
            this.labelEPEIdealGratings.Name = "labelEPEIdealGratings";
            this.labelEPEIdealGratings.Size = new System.Drawing.Size(248, 13);
            this.labelEPEIdealGratings.TabIndex = 1;
            this.labelEPEIdealGratings.Text = "For Eye Pupil Expander ideal gratings are specified.";
            // 
            // controlParameterVariationEPE
            // 
            this.controlParameterVariationEPE.Dock = System.Windows.Forms.DockStyle.Fill;
            this.controlParameterVariationEPE.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F);
            this.controlParameterVariationEPE.Location = new System.Drawing.Point(3, 3);
            this.controlParameterVariationEPE.Name = "controlParameterVariationEPE";
            this.controlParameterVariationEPE.ShowOnlyVariedParameters = false;
            this.controlParameterVariationEPE.Size = new System.Drawing.Size(464, 226);
            this.controlParameterVariationEPE.TabIndex = 0;
            this.controlParameterVariationEPE.UsageMode = VirtualLabAPI.Core.ParameterRuns.ParameterRunMode.VaryOnlyParameterRanges;
            this.controlParameterVariationEPE.UsedWithin = VirtualLabAPI.Core.ParameterExtraction.ParameterVariationType.ParameterRun;
            this.controlParameterVariationEPE.AfterEdit += new System.EventHandler<VirtualLabAPI.UI.BasicUI.ParameterRunDataChangedEventArgs>(this.controlParameterVariationEPE_AfterEdit);
            // 
            // tabPageOutcoupleGrating
            // 
            this.tabPageOutcoupleGrating.Controls.Add(this.labelOutcouplingIdealGratings);
            this.tabPageOutcoupleGrating.Controls.Add(this.controlParameterVariationOutcoupling);
            this.tabPageOutcoupleGrating.Location = new System.Drawing.Point(4, 22);
            this.tabPageOutcoupleGrating.Name = "tabPageOutcoupleGrating";
            this.tabPageOutcoupleGrating.Padding = new System.Windows.Forms.Padding(3);
            this.tabPageOutcoupleGrating.Size = new System.Drawing.Size(470, 207);
            this.tabPageOutcoupleGrating.TabIndex = 1;
            this.tabPageOutcoupleGrating.Text = "Parameters for Outcoupling Grating";
            this.tabPageOutcoupleGrating.UseVisualStyleBackColor = true;
            // 
            // labelOutcouplingIdealGratings
            // 
            this.labelOutcouplingIdealGratings.AutoSize = true;
            this.labelOutcouplingIdealGratings.Location = new System.Drawing.Point(57, 50);
            this.labelOutcouplingIdealGratings.Name = "labelOutcouplingIdealGratings";
            this.labelOutcouplingIdealGratings.Size = new System.Drawing.Size(243, 13);
            this.labelOutcouplingIdealGratings.TabIndex = 7;
            this.labelOutcouplingIdealGratings.Text = "For outcoupling grating ideal gratings are specified";
            // 
            // controlParameterVariationOutcoupling
            // 
            this.controlParameterVariationOutcoupling.Dock = System.Windows.Forms.DockStyle.Fill;
            this.controlParameterVariationOutcoupling.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F);
            this.controlParameterVariationOutcoupling.Location = new System.Drawing.Point(3, 3);
            this.controlParameterVariationOutcoupling.Name = "controlParameterVariationOutcoupling";
            this.controlParameterVariationOutcoupling.ShowOnlyVariedParameters = false;
            this.controlParameterVariationOutcoupling.Size = new System.Drawing.Size(464, 201);
            this.controlParameterVariationOutcoupling.TabIndex = 6;
            this.controlParameterVariationOutcoupling.UsageMode = VirtualLabAPI.Core.ParameterRuns.ParameterRunMode.VaryOnlyParameterRanges;
            this.controlParameterVariationOutcoupling.UsedWithin = VirtualLabAPI.Core.ParameterExtraction.ParameterVariationType.ParameterRun;
            this.controlParameterVariationOutcoupling.AfterEdit += new System.EventHandler<VirtualLabAPI.UI.BasicUI.ParameterRunDataChangedEventArgs>(this.controlParameterVariationOutcoupling_AfterEdit);
            // 
            // groupBoxSelectRegionsToOptimize
            // 
            this.groupBoxSelectRegionsToOptimize.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.groupBoxSelectRegionsToOptimize.Controls.Add(this.checkBoxOptimizeOutcouplingGrating);
            this.groupBoxSelectRegionsToOptimize.Controls.Add(this.checkBoxOptimizeEPEGrating);
            this.groupBoxSelectRegionsToOptimize.Location = new System.Drawing.Point(8, 6);
            this.groupBoxSelectRegionsToOptimize.Name = "groupBoxSelectRegionsToOptimize";
            this.groupBoxSelectRegionsToOptimize.Size = new System.Drawing.Size(478, 75);
            this.groupBoxSelectRegionsToOptimize.TabIndex = 0;
            this.groupBoxSelectRegionsToOptimize.TabStop = false;
            this.groupBoxSelectRegionsToOptimize.Text = "Select Regions to be Optimized";
            // 
            // checkBoxOptimizeOutcouplingGrating
            // 
            this.checkBoxOptimizeOutcouplingGrating.AutoSize = true;
            this.checkBoxOptimizeOutcouplingGrating.Location = new System.Drawing.Point(23, 46);
            this.checkBoxOptimizeOutcouplingGrating.Name = "checkBoxOptimizeOutcouplingGrating";
            this.checkBoxOptimizeOutcouplingGrating.Size = new System.Drawing.Size(120, 17);
            this.checkBoxOptimizeOutcouplingGrating.TabIndex = 1;
            this.checkBoxOptimizeOutcouplingGrating.Text = "Outcoupling Grating";
            this.checkBoxOptimizeOutcouplingGrating.UseVisualStyleBackColor = true;
            this.checkBoxOptimizeOutcouplingGrating.CheckedChanged += new System.EventHandler(this.checkBoxOptimizeOutcouplingGrating_CheckedChanged);
            // 
            // checkBoxOptimizeEPEGrating
            // 
            this.checkBoxOptimizeEPEGrating.AutoSize = true;
            this.checkBoxOptimizeEPEGrating.Location = new System.Drawing.Point(23, 19);
            this.checkBoxOptimizeEPEGrating.Name = "checkBoxOptimizeEPEGrating";
            this.checkBoxOptimizeEPEGrating.Size = new System.Drawing.Size(118, 17);
            this.checkBoxOptimizeEPEGrating.TabIndex = 0;
            this.checkBoxOptimizeEPEGrating.Text = "Eye Pupil Expander";
            this.checkBoxOptimizeEPEGrating.UseVisualStyleBackColor = true;
            this.checkBoxOptimizeEPEGrating.CheckedChanged += new System.EventHandler(this.checkBoxOptimizeEPEGrating_CheckedChanged);
            // 
            // tabPageDesignSpecification
            // 
            this.tabPageDesignSpecification.Controls.Add(this.controlDefineCachingFolder);
            this.tabPageDesignSpecification.Controls.Add(this.checkBoxUseCache);
            this.tabPageDesignSpecification.Controls.Add(this.checkBoxShowFOVResults);
            this.tabPageDesignSpecification.Controls.Add(this.groupBoxEPEOptimizationOptions);
            this.tabPageDesignSpecification.Controls.Add(this.groupBoxFOVAngles);
            this.tabPageDesignSpecification.Location = new System.Drawing.Point(4, 22);
            this.tabPageDesignSpecification.Name = "tabPageDesignSpecification";
            this.tabPageDesignSpecification.Size = new System.Drawing.Size(498, 351);
            this.tabPageDesignSpecification.TabIndex = 2;
            this.tabPageDesignSpecification.Text = "Design Specification";
            this.tabPageDesignSpecification.UseVisualStyleBackColor = true;
            // 
            // controlDefineCachingFolder
            // 
            this.controlDefineCachingFolder.DescriptionOfPath = "Temp Path";
            this.controlDefineCachingFolder.LeftPositionFolderControl = 0;
            this.controlDefineCachingFolder.Location = new System.Drawing.Point(214, 296);
            this.controlDefineCachingFolder.MaximumSize = new System.Drawing.Size(2000, 32);
            this.controlDefineCachingFolder.MinimumSize = new System.Drawing.Size(0, 25);
            this.controlDefineCachingFolder.Name = "controlDefineCachingFolder";
            this.controlDefineCachingFolder.Size = new System.Drawing.Size(256, 25);
            this.controlDefineCachingFolder.TabIndex = 4;
            this.controlDefineCachingFolder.FolderChanged += new System.EventHandler(this.controlDefineCachingFolder_FolderChanged);
            // 
            // checkBoxUseCache
            // 
            this.checkBoxUseCache.AutoSize = true;
            this.checkBoxUseCache.Location = new System.Drawing.Point(8, 298);
            this.checkBoxUseCache.Name = "checkBoxUseCache";
            this.checkBoxUseCache.Size = new System.Drawing.Size(149, 17);
            this.checkBoxUseCache.TabIndex = 3;
            this.checkBoxUseCache.Text = "Use Cache During Design";
            this.checkBoxUseCache.UseVisualStyleBackColor = true;
            this.checkBoxUseCache.CheckedChanged += new System.EventHandler(this.checkBoxUseCache_CheckedChanged);
            // 
            // checkBoxShowFOVResults
            // 
            this.checkBoxShowFOVResults.AutoSize = true;
            this.checkBoxShowFOVResults.Location = new System.Drawing.Point(8, 275);
            this.checkBoxShowFOVResults.Name = "checkBoxShowFOVResults";
            this.checkBoxShowFOVResults.Size = new System.Drawing.Size(285, 17);
            this.checkBoxShowFOVResults.TabIndex = 2;
            this.checkBoxShowFOVResults.Text = "Show Optimized Optical Setups per Field of View Angle";
            this.checkBoxShowFOVResults.UseVisualStyleBackColor = true;
            this.checkBoxShowFOVResults.CheckedChanged += new System.EventHandler(this.checkBoxShowFOVResults_CheckedChanged);
            // 
            // groupBoxEPEOptimizationOptions
            // 
            this.groupBoxEPEOptimizationOptions.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.groupBoxEPEOptimizationOptions.Controls.Add(this.putbAllowedStrayLightInEPE);
            this.groupBoxEPEOptimizationOptions.Controls.Add(this.labelStraylightEPERegion);
            this.groupBoxEPEOptimizationOptions.Controls.Add(this.putbDesiredEfficiency);
            this.groupBoxEPEOptimizationOptions.Controls.Add(this.labelEPEEfficiency);
            this.groupBoxEPEOptimizationOptions.Location = new System.Drawing.Point(8, 184);
            this.groupBoxEPEOptimizationOptions.Name = "groupBoxEPEOptimizationOptions";
            this.groupBoxEPEOptimizationOptions.Size = new System.Drawing.Size(468, 85);
            this.groupBoxEPEOptimizationOptions.TabIndex = 1;
            this.groupBoxEPEOptimizationOptions.TabStop = false;
            this.groupBoxEPEOptimizationOptions.Text = "Optimization Options for Eye Pupil Expander";
            // 
            // putbAllowedStrayLightInEPE
            // 
            this.putbAllowedStrayLightInEPE.CausesValidation = false;
            this.putbAllowedStrayLightInEPE.Location = new System.Drawing.Point(206, 49);
            this.putbAllowedStrayLightInEPE.MaximumDouble = 1;
            this.putbAllowedStrayLightInEPE.MaximumSize = new System.Drawing.Size(300, 24);
            this.putbAllowedStrayLightInEPE.MinimumDouble = 0;
            this.putbAllowedStrayLightInEPE.MinimumSize = new System.Drawing.Size(0, 24);
            this.putbAllowedStrayLightInEPE.Name = "putbAllowedStrayLightInEPE";
            this.putbAllowedStrayLightInEPE.PhysicalProperty = VirtualLabAPI.Core.Numerics.PhysicalProperty.Efficiency;
            this.putbAllowedStrayLightInEPE.Size = new System.Drawing.Size(135, 24);
            this.putbAllowedStrayLightInEPE.TabIndex = 3;
            this.putbAllowedStrayLightInEPE.TextboxBackColor = System.Drawing.SystemColors.Window;
            this.putbAllowedStrayLightInEPE.ValueChanged += new System.EventHandler(this.putbAllowedStrayLightInEPE_ValueChanged);
            // 
            // labelStraylightEPERegion
            // 
            this.labelStraylightEPERegion.AutoSize = true;
            this.labelStraylightEPERegion.Location = new System.Drawing.Point(5, 52);
            this.labelStraylightEPERegion.Name = "labelStraylightEPERegion";
            this.labelStraylightEPERegion.Size = new System.Drawing.Size(97, 13);
            this.labelStraylightEPERegion.TabIndex = 2;
            this.labelStraylightEPERegion.Text = "Allowed Stray Light";
            // 
            // putbDesiredEfficiency
            // 
            this.putbDesiredEfficiency.CausesValidation = false;
            this.putbDesiredEfficiency.Location = new System.Drawing.Point(206, 23);
            this.putbDesiredEfficiency.MaximumDouble = 1;
            this.putbDesiredEfficiency.MaximumSize = new System.Drawing.Size(300, 24);
            this.putbDesiredEfficiency.MinimumDouble = 1E-15;
            this.putbDesiredEfficiency.MinimumSize = new System.Drawing.Size(0, 24);
            this.putbDesiredEfficiency.Name = "putbDesiredEfficiency";
            this.putbDesiredEfficiency.PhysicalProperty = VirtualLabAPI.Core.Numerics.PhysicalProperty.Efficiency;
            this.putbDesiredEfficiency.Size = new System.Drawing.Size(135, 24);
            this.putbDesiredEfficiency.TabIndex = 1;
            this.putbDesiredEfficiency.TextboxBackColor = System.Drawing.SystemColors.Window;
            this.putbDesiredEfficiency.ValueChanged += new System.EventHandler(this.putbDesiredEfficiency_ValueChanged);
            // 
            // labelEPEEfficiency
            // 
            this.labelEPEEfficiency.AutoSize = true;
            this.labelEPEEfficiency.Location = new System.Drawing.Point(5, 26);
            this.labelEPEEfficiency.Name = "labelEPEEfficiency";
            this.labelEPEEfficiency.Size = new System.Drawing.Size(92, 13);
            this.labelEPEEfficiency.TabIndex = 0;
            this.labelEPEEfficiency.Text = "Desired Efficiency";
            // 
            // groupBoxFOVAngles
            // 
            this.groupBoxFOVAngles.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.groupBoxFOVAngles.Controls.Add(this.buttonEdit);
            this.groupBoxFOVAngles.Controls.Add(this.buttonRemove);
            this.groupBoxFOVAngles.Controls.Add(this.buttonAdd);
            this.groupBoxFOVAngles.Controls.Add(this.flexGridFOVAngles);
            this.groupBoxFOVAngles.Location = new System.Drawing.Point(8, 8);
            this.groupBoxFOVAngles.Margin = new System.Windows.Forms.Padding(8);
            this.groupBoxFOVAngles.Name = "groupBoxFOVAngles";
            this.groupBoxFOVAngles.Padding = new System.Windows.Forms.Padding(8, 8, 3, 8);
            this.groupBoxFOVAngles.Size = new System.Drawing.Size(468, 165);
            this.groupBoxFOVAngles.TabIndex = 0;
            this.groupBoxFOVAngles.TabStop = false;
            this.groupBoxFOVAngles.Text = "Selected Field of View Angles for Design";
            // 
            // buttonEdit
            // 
            this.buttonEdit.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.buttonEdit.Image = global::VirtualLab.Design.Properties.Resources.pencil;
            this.buttonEdit.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.buttonEdit.Location = new System.Drawing.Point(350, 21);
            this.buttonEdit.Name = "buttonEdit";
            this.buttonEdit.Size = new System.Drawing.Size(112, 25);
            this.buttonEdit.TabIndex = 1;
            this.buttonEdit.Text = " Edit Angle";
            this.buttonEdit.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.buttonEdit.TextImageRelation = System.Windows.Forms.TextImageRelation.ImageBeforeText;
            this.buttonEdit.UseVisualStyleBackColor = true;
            this.buttonEdit.Click += new System.EventHandler(this.buttonEdit_Click);
            // 
            // buttonRemove
            // 
            this.buttonRemove.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.buttonRemove.Image = global::VirtualLab.Design.Properties.Resources.Kreuz_duenner;
            this.buttonRemove.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.buttonRemove.Location = new System.Drawing.Point(350, 83);
            this.buttonRemove.Name = "buttonRemove";
            this.buttonRemove.Size = new System.Drawing.Size(112, 25);
            this.buttonRemove.TabIndex = 3;
            this.buttonRemove.Text = " Remove Angle";
            this.buttonRemove.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.buttonRemove.TextImageRelation = System.Windows.Forms.TextImageRelation.ImageBeforeText;
            this.buttonRemove.UseVisualStyleBackColor = true;
            this.buttonRemove.Click += new System.EventHandler(this.buttonRemove_Click);
            // 
            // buttonAdd
            // 
            this.buttonAdd.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.buttonAdd.Image = global::VirtualLab.Design.Properties.Resources.Icon_Append_16x16;
            this.buttonAdd.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.buttonAdd.Location = new System.Drawing.Point(350, 52);
            this.buttonAdd.Name = "buttonAdd";
            this.buttonAdd.Size = new System.Drawing.Size(112, 25);
            this.buttonAdd.TabIndex = 2;
            this.buttonAdd.Text = " Add Angle";
            this.buttonAdd.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.buttonAdd.TextImageRelation = System.Windows.Forms.TextImageRelation.ImageBeforeText;
            this.buttonAdd.UseVisualStyleBackColor = true;
            this.buttonAdd.Click += new System.EventHandler(this.buttonAdd_Click);
            // 
            // flexGridFOVAngles
            // 
            this.flexGridFOVAngles.AllowEditing = false;
            this.flexGridFOVAngles.AllowPaste = false;
            this.flexGridFOVAngles.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.flexGridFOVAngles.ColumnInfo = resources.GetString("flexGridFOVAngles.ColumnInfo");
            this.flexGridFOVAngles.CustomMergeColumn = null;
            this.flexGridFOVAngles.ExtendLastCol = true;
            this.flexGridFOVAngles.Location = new System.Drawing.Point(8, 21);
            this.flexGridFOVAngles.Name = "flexGridFOVAngles";
            this.flexGridFOVAngles.ReferenceColumn = 0;
            this.flexGridFOVAngles.Rows.DefaultSize = 17;
            this.flexGridFOVAngles.Size = new System.Drawing.Size(333, 136);
            this.flexGridFOVAngles.TabIndex = 0;
            this.flexGridFOVAngles.DoubleClick += new System.EventHandler(this.flexGridFOVAngles_Click);
            // 
            // tabPageLogging
            // 
            this.tabPageLogging.Controls.Add(this.richTextBoxLogging);
            this.tabPageLogging.Controls.Add(this.buttonStartStop);
            this.tabPageLogging.Location = new System.Drawing.Point(4, 22);
            this.tabPageLogging.Name = "tabPageLogging";
            this.tabPageLogging.RightToLeft = System.Windows.Forms.RightToLeft.No;
            this.tabPageLogging.Size = new System.Drawing.Size(498, 351);
            this.tabPageLogging.TabIndex = 3;
            this.tabPageLogging.Text = "Logging";
            this.tabPageLogging.UseVisualStyleBackColor = true;
            // 
            // richTextBoxLogging
            // 
            this.richTextBoxLogging.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.richTextBoxLogging.Font = new System.Drawing.Font("Microsoft Sans Serif", 6F);
            this.richTextBoxLogging.Location = new System.Drawing.Point(8, 42);
            this.richTextBoxLogging.Name = "richTextBoxLogging";
            this.richTextBoxLogging.ReadOnly = true;
            this.richTextBoxLogging.Size = new System.Drawing.Size(478, 301);
            this.richTextBoxLogging.TabIndex = 1;
            this.richTextBoxLogging.Text = "";
            this.richTextBoxLogging.WordWrap = false;
            // 
            // buttonStartStop
            // 
            this.buttonStartStop.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.buttonStartStop.Image = ((System.Drawing.Image)(resources.GetObject("buttonStartStop.Image")));
            this.buttonStartStop.ImageAlign = System.Drawing.ContentAlignment.MiddleRight;
            this.buttonStartStop.Location = new System.Drawing.Point(187, 13);
            this.buttonStartStop.Name = "buttonStartStop";
            this.buttonStartStop.Size = new System.Drawing.Size(85, 23);
            this.buttonStartStop.TabIndex = 0;
            this.buttonStartStop.Text = "Go!";
            this.buttonStartStop.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.buttonStartStop.TextImageRelation = System.Windows.Forms.TextImageRelation.ImageBeforeText;
            this.buttonStartStop.UseVisualStyleBackColor = true;
            this.buttonStartStop.StartClicked += new System.EventHandler(this.buttonStartStop_StartClicked);
            this.buttonStartStop.StopClicked += new System.EventHandler(this.buttonStartStop_StopClicked);
            // 
            // controlValidityMessages
            // 
            this.controlValidityMessages.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.controlValidityMessages.BackColor = System.Drawing.SystemColors.Control;
            this.controlValidityMessages.Description = "";
            this.controlValidityMessages.Location = new System.Drawing.Point(10, 381);
            this.controlValidityMessages.Margin = new System.Windows.Forms.Padding(0);
            this.controlValidityMessages.MaximumSize = new System.Drawing.Size(92, 25);
            this.controlValidityMessages.MinimumSize = new System.Drawing.Size(92, 25);
            this.controlValidityMessages.Name = "controlValidityMessages";
            this.controlValidityMessages.Size = new System.Drawing.Size(92, 25);
            this.controlValidityMessages.TabIndex = 6;
            this.controlValidityMessages.TabStop = false;
            // 
            // buttonNext
            // 
            this.buttonNext.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.buttonNext.Location = new System.Drawing.Point(415, 383);
            this.buttonNext.Name = "buttonNext";
            this.buttonNext.Size = new System.Drawing.Size(75, 23);
            this.buttonNext.TabIndex = 2;
            this.buttonNext.Text = "Next ⯈";
            this.buttonNext.UseVisualStyleBackColor = true;
            this.buttonNext.Click += new System.EventHandler(this.buttonNext_Click);
            // 
            // buttonBack
            // 
            this.buttonBack.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.buttonBack.Location = new System.Drawing.Point(334, 383);
            this.buttonBack.Name = "buttonBack";
            this.buttonBack.Size = new System.Drawing.Size(75, 23);
            this.buttonBack.TabIndex = 1;
            this.buttonBack.Text = "⯇ Back";
            this.buttonBack.UseVisualStyleBackColor = true;
            this.buttonBack.Click += new System.EventHandler(this.buttonBack_Click);
            // 
            // FormLightGuideDesign
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
            this.ClientHeight = 418;
            this.ClientSize = new System.Drawing.Size(502, 418);
            this.ClientWidth = 502;
            this.Controls.Add(this.controlValidityMessages);
            this.Controls.Add(this.buttonBack);
            this.Controls.Add(this.buttonNext);
            this.Controls.Add(this.tabControlMain);
            this.Name = "FormLightGuideDesign";
            this.Load += new System.EventHandler(this.FormLightGuideDesign_Load);
            this.tabControlMain.ResumeLayout(false);
            this.tabPageSetup.ResumeLayout(false);
            this.tabPageSetup.PerformLayout();
            this.groupBoxSelectRegions.ResumeLayout(false);
            this.groupBoxSelectRegions.PerformLayout();
            this.tabPageGratingParamters.ResumeLayout(false);
            this.tabControlSelectGratingParameters.ResumeLayout(false);
            this.tabPageEPEGrating.ResumeLayout(false);
            this.tabPageEPEGrating.PerformLayout();
            this.tabPageOutcoupleGrating.ResumeLayout(false);
            this.tabPageOutcoupleGrating.PerformLayout();
            this.groupBoxSelectRegionsToOptimize.ResumeLayout(false);
            this.groupBoxSelectRegionsToOptimize.PerformLayout();
            this.tabPageDesignSpecification.ResumeLayout(false);
            this.tabPageDesignSpecification.PerformLayout();
            this.groupBoxEPEOptimizationOptions.ResumeLayout(false);
            this.groupBoxEPEOptimizationOptions.PerformLayout();
            this.groupBoxFOVAngles.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.flexGridFOVAngles)).EndInit();
            this.tabPageLogging.ResumeLayout(false);
            this.ResumeLayout(false);
        }
        #endregion
    }
}
