/*
 * Holds the settings for a light guide grating design and runs that design. A caller first passes
 * an optical setup to SetOpticalSetup, which checks it and lists the light guide components that
 * carry grating regions. Choosing a component through LightGuideComponentIndex then lists that
 * component's grating regions and picks default incoupling, EPE and outcoupling regions; choosing
 * an EPE or outcoupling region reads that region's grating stack parameters. StartDesign copies
 * these choices, the varied stack parameters, the field-of-view directions and the efficiency
 * targets into a WaveguideDesign and runs it on the stored setup. During the run the design calls
 * back into four private methods that set the chosen stack parameters by full name, and this
 * document re-raises the design's log events.
 */
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;
using System.Threading;
using VirtualLabAPI.Core.Common;
using VirtualLabAPI.Core.GeometryDescription;
using VirtualLabAPI.Core.LightPath;
using VirtualLabAPI.Core.Numerics;
using VirtualLabAPI.Core.ParameterExtraction;
using VirtualLabAPI.Core.ParameterRuns;
using VirtualLabAPI.Core.BasicFunctions;
using VirtualLabAPI.Core.VLCopyProtection;
using System;

namespace VirtualLab.Design.Core.Lightguide
{
    /// <summary>
    /// The formatter skips the four NonSerialized name strings; each StartDesign call fills them
    /// again before the callbacks read them.
    /// </summary>
    [Serializable]
    public class LightGuideDesignDocument : DocumentBase
    {
        #region Members

        public const string FileExtensionString = "lgDesign";

        public const string DefaultDocumentName = "Light Guide Grating Design";

        /// <summary>
        /// Expands to "Light Guide Grating Designs (*.lgDesign) | *.lgDesign": an s is appended to
        /// the document name, and the extension fills both {1} placeholders.
        /// </summary>
        public static readonly string OpenFileDialogFilterString = string.Format("{0}s (*.{1}) | *.{1}", DefaultDocumentName, FileExtensionString);

        /// <summary>
        /// The setup the design runs on; only SetOpticalSetup sets it, and only after all of its
        /// checks pass.
        /// </summary>
        private Lightpath _opticalSetupForOptimization = null;
        /// <summary>
        /// Lightpath indices of the light guide components that passed the checks in
        /// SetOpticalSetup; LightGuideComponentIndex selects a position in this array, not a
        /// Lightpath index.
        /// </summary>
        private int[] _availableComponentIndices;
        /// <summary>
        /// -1 until SetOpticalSetup succeeds; after that it is a position within
        /// _availableComponentIndices.
        /// </summary>
        private int _lightGuideComponentIndex = -1;
        /// <summary>
        /// One entry per grating region of the chosen component: X is the 1-based boundary segment
        /// number (loop index + 1) and Y is the region's key in that segment's SurfaceRegions.
        /// initializeInternalStoredGratingRegion subtracts 1 from X again.
        /// </summary>
        private Vector[] _availableRegionIndices;
        /// <summary>
        /// Display names in the same order as _availableRegionIndices; when no region exists it
        /// holds a single placeholder text instead. The region index setters check values against
        /// the length of this array.
        /// </summary>
        private string[] _availableRegionNames;
        private bool _optimizeIncouplingGrating = false;
        /// <summary>
        /// The three region selections are positions in _availableRegionIndices and stay -1 until
        /// initializeRegionInformation sets them.
        /// </summary>
        private int _indexSelectedRegionIncoupling = -1;
        private bool _optimizeEPEGrating = false;
        private int _indexSelectedRegionEPE = -1;
        /// <summary>
        /// Stack parameters of the EPE region's grating, rebuilt by
        /// initializeInternalStoredGratingRegion; StartDesign feeds the entries with Vary set into
        /// the optimization.
        /// </summary>
        private List<VaryParameterData> _listStackParameterEPE;
        /// <summary>
        /// Region read from the current setup whenever the EPE selection is re-read; StartDesign
        /// checks its UseRealGratings flag.
        /// </summary>
        private GratingRegion _regionEPEGrating = null;
        private List<VaryParameterData> _listStackParameterOutcoupling;
        private GratingRegion _regionOutcoupleGrating = null;
        private int _indexSelectedRegionOutcoupling = -1;
        private bool _optimizeOutcouplingGrating = false;
        /// <summary>
        /// In each entry, X and Y are field-of-view angles in radians and Z is the desired
        /// outcoupling efficiency for that direction.
        /// </summary>
        private List<Vector3D> _listDesignFOVAnglesAndDesiredEfficiencies = new List<Vector3D>();
        private bool _useCaching = false;
        /// <summary>
        /// StartDesign passes this path to the design only while _useCaching is true.
        /// </summary>
        private string _pathForCaching = Globals.TempDir;
        /// <summary>
        /// StartDesign copies this flag into the design's ShowDesignedLPDs setting.
        /// </summary>
        private bool _showIntermediateSetups = true;
        /// <summary>
        /// Default targets are 0.8 for the EPE efficiency and 0.05 for the allowed straylight;
        /// StartDesign hands both to the design unchanged.
        /// </summary>
        private double _desiredEPEEfficiency = 0.8;
        private double _allowedStraylightWithinEPERegion = 0.05;

        [NonSerialized]
        private string _parameter1_EPEToBeOptimized_Fullname = "";
        [NonSerialized]
        private string _parameter2_EPEToBeOptimized_Fullname = "";
        [NonSerialized]
        private string _parameter1_OutcouplingToBeOptimized_Fullname = "";
        [NonSerialized]
        private string _parameter2_OutcouplingToBeOptimized_Fullname = "";

        #endregion Members

        #region Constructors
        /// <summary>
        /// The default and the deserializing constructors run the same toolbox license check.
        /// </summary>
        public LightGuideDesignDocument() : base()
        {
            VirtualLabLicenseInformation.CheckToolBox(ToolBoxes.PrismBasedInOutCoupling, true, ToolboxLevel.DefaultLevel);
        }

        /// <summary>
        /// The base constructor receives info and context first; the license check runs after it.
        /// </summary>
        public LightGuideDesignDocument(SerializationInfo info, StreamingContext context) : base(info, context)
        {
            VirtualLabLicenseInformation.CheckToolBox(ToolBoxes.PrismBasedInOutCoupling, true, ToolboxLevel.DefaultLevel);
        }

        /// <summary>
        /// Builds an independent copy for Clone. Arrays are copied with Array.Clone, which copies
        /// the elements shallowly; the setup, grating regions and parameter lists go through their
        /// own Clone helpers; value fields and strings are assigned. The four parameter-name
        /// strings are not copied, because StartDesign sets them before they are read.
        /// </summary>
        public LightGuideDesignDocument(LightGuideDesignDocument documentToCopy)
        {
            if (documentToCopy._availableComponentIndices != null)
            {
                this._availableComponentIndices = documentToCopy._availableComponentIndices.Clone() as Int32[];
            }
            else
            {
                this._availableComponentIndices = null;
            }
            if (documentToCopy._availableRegionIndices != null)
            {
                this._availableRegionIndices = documentToCopy._availableRegionIndices.Clone() as Vector[];
            }
            else
            {
                this._availableRegionIndices = null;
            }
            if (documentToCopy._availableRegionNames != null)
            {
                this._availableRegionNames = documentToCopy._availableRegionNames.Clone() as String[];
            }
            else
            {
                this._availableRegionNames = null;
            }
            this._indexSelectedRegionEPE = documentToCopy._indexSelectedRegionEPE;
            this._indexSelectedRegionIncoupling = documentToCopy._indexSelectedRegionIncoupling;
            this._indexSelectedRegionOutcoupling = documentToCopy._indexSelectedRegionOutcoupling;
            this._lightGuideComponentIndex = documentToCopy._lightGuideComponentIndex;
            if (documentToCopy._opticalSetupForOptimization != null)
            {
                // The copy holds the result of Lightpath.Clone rather than a reference to the
                // source document's setup.
                this._opticalSetupForOptimization = (Lightpath)documentToCopy._opticalSetupForOptimization.Clone();
            }
            else
            {
                this._opticalSetupForOptimization = null;
            }
            this._optimizeEPEGrating = documentToCopy._optimizeEPEGrating;
            this._optimizeIncouplingGrating = documentToCopy._optimizeIncouplingGrating;
            this._optimizeOutcouplingGrating = documentToCopy._optimizeOutcouplingGrating;
            if (documentToCopy._listDesignFOVAnglesAndDesiredEfficiencies != null)
            {
                // A new list with the same Vector3D items, so adding or removing entries in one
                // document does not change the other's list.
                this._listDesignFOVAnglesAndDesiredEfficiencies = new List<Vector3D>(documentToCopy._listDesignFOVAnglesAndDesiredEfficiencies);
            }
            else
            {
                this._listDesignFOVAnglesAndDesiredEfficiencies = null;
            }
            this._useCaching = documentToCopy._useCaching;
            this._pathForCaching = documentToCopy._pathForCaching;
            this._desiredEPEEfficiency = documentToCopy._desiredEPEEfficiency;
            this._allowedStraylightWithinEPERegion = documentToCopy._allowedStraylightWithinEPERegion;
            this._listStackParameterEPE = CloneSupport.Clone<VaryParameterData>(documentToCopy._listStackParameterEPE);
            this._listStackParameterOutcoupling = CloneSupport.Clone<VaryParameterData>(documentToCopy._listStackParameterOutcoupling);
            // The null-conditional call gives null when the source has no stored region.
            this._regionEPEGrating = documentToCopy._regionEPEGrating?.Clone() as GratingRegion;
            this._regionOutcoupleGrating = documentToCopy._regionOutcoupleGrating?.Clone() as GratingRegion;
            this._showIntermediateSetups = documentToCopy._showIntermediateSetups;
        }

        #endregion Constructors

        #region Properties

        public override string FileExtension
        {
            get { return FileExtensionString; }
        }

        public override VirtualLabAPI.Core.Common.DocumentType TypeOfDocument
        {
            get { return DocumentType.Other; }
        }

        #endregion Properties

        #region Methods

        /// <summary>
        /// Hands the work to the copy constructor, so all of its copy rules apply.
        /// </summary>
        public override Object Clone()
        {
            return new LightGuideDesignDocument(this);
        }

        /// <summary>
        /// Reads the grating region selected for the EPE or outcoupling role from the current
        /// setup, stores it and rebuilds that role's stack parameter list. It needs the setup,
        /// _availableComponentIndices, _lightGuideComponentIndex and _availableRegionIndices to be
        /// set already, which holds for its callers: the two region setters and
        /// initializeRegionInformation.
        /// </summary>
        private void initializeInternalStoredGratingRegion(TypeOfGratingRegion typeOfGrating)
        {
            // Get volume grating stack and overwrite current
            Vector surfaceAndRegionIndex = null;
            // Only the EPE and outcoupling roles have stored stack data; any other value,
            // including the incoupling type, throws an ArgumentException.
            if (typeOfGrating == TypeOfGratingRegion.OutcouplingRegion)
            {
                surfaceAndRegionIndex = _availableRegionIndices[IndexSelectedRegionOutcoupling];
            }
            else if (typeOfGrating == TypeOfGratingRegion.EPERegion)
            {
                surfaceAndRegionIndex = _availableRegionIndices[IndexSelectedRegionEPE];
            }
            else
            {
                throw new ArgumentException("Incoupling grating not supported.");
            }
            // Walks from setup to light guide component, to boundary segment (X - 1 turns the
            // 1-based number back into a list index), to grating layout operator, to the region
            // stored under key Y. For X = 2 and Y = 0 it takes segment 1 and that segment's region
            // with key 0.
            GratingRegion gratingRegion = (((((this.OpticalSetupForOptimization[this.AvailableComponentIndices[this.LightGuideComponentIndex]] as WaveGuideComponentLPE).GeometryOfComponent.ListOfBoundarySegments[surfaceAndRegionIndex.X - 1]).Operator as BoundaryOperatorSurfaceWithGratingLayout).SurfaceLayoutOfOperator.SurfaceRegions[surfaceAndRegionIndex.Y] as GratingRegion));
            // Starts as null and stays null for regions that do not use real gratings, unless the
            // copy step below replaces it through ref.
            List<VaryParameterData> variationItemsGratingStack = null;
            // Get stack information
            if (gratingRegion.UseRealGratings)
            {
                List<ParameterData_Base> listData = new List<ParameterData_Base>();
                // Turns the stack's parameter run parameters into parameter entries labelled with
                // the enum's description text; each entry is then cast to VaryParameterData.
                listData.AddRange(ParameterExtractionSupport.ConvertToListOfVaryParameterDataBase(gratingRegion.GratingStack, EnumDescription.GetDescription(typeOfGrating),
                                gratingRegion.GratingStack.ParameterRunParameters));
                variationItemsGratingStack = listData.ConvertAll(item => (VaryParameterData)item);
            }
            if (typeOfGrating == TypeOfGratingRegion.EPERegion)
            {
                _regionEPEGrating = gratingRegion;
                // Skipped on the first read, when no earlier list exists. Otherwise the earlier
                // list is passed, together with the new list by reference, to
                // CopyMatchingDataToNewParameterList before the field is replaced.
                if (_listStackParameterEPE != null)
                {
                    ParameterExtractionSupport.CopyMatchingDataToNewParameterList(ref variationItemsGratingStack, _listStackParameterEPE);
                }
                // The region and its list are replaced in the same call, so both come from the
                // same region.
                _listStackParameterEPE = variationItemsGratingStack;
            }
            else
            {
                _regionOutcoupleGrating = gratingRegion;
                if (_listStackParameterOutcoupling != null)
                {
                    ParameterExtractionSupport.CopyMatchingDataToNewParameterList(ref variationItemsGratingStack, _listStackParameterOutcoupling);
                }
                _listStackParameterOutcoupling = variationItemsGratingStack;
            }
        }

        /// <summary>
        /// Checks a candidate setup and, if it passes, stores it and selects its first qualifying
        /// light guide. Each failing check logs an error and returns before any field is written,
        /// so a rejected setup leaves the earlier one and its selections in place.
        /// </summary>
        public void SetOpticalSetup(Lightpath os)
        {
            // validate optical setup
            int[] indicesWaveGuide = os.GetLPEsForGivenType(typeof(WaveGuideComponentLPE), true);
            // Light source has to a be plane wave and polychromatic set to false
            if (!(os[0] is PlaneWaveLightSourceLPE))
            {
                Globals.DataDisplay.LogError("The light source of selected optical setup has to be plane wave.");
                return;
            }
            if ((os[0] as PlaneWaveLightSourceLPE).LightSourceOPS.PolychromaticSourceParameter.IsPolychromatic)
            {
                Globals.DataDisplay.LogError("The light source (plane wave) of selected optical setup has to be defined as monochromatic.");
                return;
            }
            // There must be a light guide component
            if (indicesWaveGuide.Length == 0)
            {
                Globals.DataDisplay.LogError("Selected optical setup does not contain a connected light guide component.");
                return;
            }
            // It must at least contain a grating region
            List<int> components = new List<int>();
            // A light guide qualifies as soon as one of its boundary segments has a grating layout
            // with more than zero regions; the inner break stops at that segment, so each
            // component is added at most once.
            for (int i = 0; i < indicesWaveGuide.Length; i++)
            {
                WaveGuideComponentLPE lightGuide = os[indicesWaveGuide[i]] as WaveGuideComponentLPE;
                for (int j = 0; j < lightGuide.GeometryOfComponent.ListOfBoundarySegments.Count; j++)
                {
                    if (lightGuide.GeometryOfComponent.ListOfBoundarySegments[j].Operator is BoundaryOperatorSurfaceWithGratingLayout
                        && (lightGuide.GeometryOfComponent.ListOfBoundarySegments[j].Operator as BoundaryOperatorSurfaceWithGratingLayout).SurfaceLayoutOfOperator.NumberOfRegions > 0)
                    {
                        components.Add(indicesWaveGuide[i]);
                        break;
                    }
                }
            }
            if (components.Count == 0)
            {
                Globals.DataDisplay.LogError("Selected optical setup does not contain a connected light guide component with at least one grating region.");
                return;
            }
            // ok optical setup is compatible so lets set indice information
            _opticalSetupForOptimization = os;
            _availableComponentIndices = components.ToArray();
            // The setter has no equality check, so this rebuilds the region information even when
            // the index was already 0.
            LightGuideComponentIndex = 0;
        }

        /// <summary>
        /// Lists every region on every grating-layout boundary segment of the chosen light guide
        /// and picks defaults: the first region for incoupling, the middle one for EPE and the last
        /// one for outcoupling.
        /// </summary>
        private void initializeRegionInformation()
        {
            // Determine information and set max.
            WaveGuideComponentLPE lightGuide = this.OpticalSetupForOptimization[this.AvailableComponentIndices[this.LightGuideComponentIndex]] as WaveGuideComponentLPE;
            // Initialize available regions for upper/lower surface and select both
            List<Vector> listInfo = new List<Vector>();
            List<string> listInfoText = new List<string>();
            for (int i = 0; i < lightGuide.GeometryOfComponent.ListOfBoundarySegments.Count; i++)
            {
                if (lightGuide.GeometryOfComponent.ListOfBoundarySegments[i].Operator is BoundaryOperatorSurfaceWithGratingLayout)
                {
                    foreach (KeyValuePair<int, SurfaceRegion> pairIndexAndRegion in (lightGuide.GeometryOfComponent.ListOfBoundarySegments[i].Operator as BoundaryOperatorSurfaceWithGratingLayout).SurfaceLayoutOfOperator.SurfaceRegions)
                    {
                        // Surface numbers are stored 1-based for display, and the region number is
                        // the dictionary key, not a position in the dictionary.
                        listInfo.Add(new Vector(i + 1, pairIndexAndRegion.Key));
                        listInfoText.Add("Surface #" + (i + 1).ToString() + ": " + lightGuide.GeometryOfComponent.ListOfBoundarySegments[i].Interface.Name
                            + " | Region #" + pairIndexAndRegion.Key.ToString() + ": " + pairIndexAndRegion.Value.GeometricRegion.Name);
                    }
                }
            }
            if (listInfo.Count == 0)
            {
                listInfoText.Add("No grating region found.");
            }
            _availableRegionIndices = listInfo.ToArray();
            _availableRegionNames = listInfoText.ToArray();
            int numberRegions = listInfo.Count;
            // Incoupling region: the first entry.
            this.IndexSelectedRegionIncoupling = 0;
            // Integer division picks the middle region. With 3 regions EPE gets 1 and outcoupling
            // 2; with 4 regions EPE gets 3 / 2 = 1 and outcoupling 3; with 1 region all three
            // roles point at 0.
            int defaultIndexEPE = (numberRegions - 1) / 2;
            // The EPE and outcoupling setters re-read a region only when the index changes. If the
            // index already equals the default, the region is read directly, so the stored grating
            // and list come from the newly chosen component.
            if (this.IndexSelectedRegionEPE != defaultIndexEPE)
            {
                this.IndexSelectedRegionEPE = defaultIndexEPE;
            }
            else
            {
                initializeInternalStoredGratingRegion(TypeOfGratingRegion.EPERegion);
            }
            if (this.IndexSelectedRegionOutcoupling != numberRegions - 1)
            {
                this.IndexSelectedRegionOutcoupling = numberRegions - 1;
            }
            else
            {
                initializeInternalStoredGratingRegion(TypeOfGratingRegion.OutcouplingRegion);
            }
        }

        /// <summary>
        /// Runs the grating design on the stored setup with the current selections, and returns
        /// after a log message when no setup is stored. Errors other than cancellation are logged
        /// and swallowed; an OperationCanceledException passes to the caller. In every case the
        /// finally block clears the static reflection switch.
        /// </summary>
        public void StartDesign(CancellationTokenSource cancellationTokenSource = null)
        {
            VirtualLabLicenseInformation.CheckToolBox(ToolBoxes.PrismBasedInOutCoupling, false, ToolboxLevel.DefaultLevel);
            if (cancellationTokenSource == null)
            {
                // A new source is created when none is given, so Run and the cancellation check
                // below always have one; nothing in this method cancels it.
                cancellationTokenSource = new CancellationTokenSource();
            }
            // start optimization
            if (this._opticalSetupForOptimization == null)
            {
                Globals.DataDisplay.LogMessage("No Optical Setup specified.");
                return;
            }

            // Start time for the duration shown in the finish message.
            DateTime startTime = DateTime.Now;

            // This static switch affects every BoundaryOperatorSurfaceWithGratingLayout while the
            // design runs. It is reset when the run ends, however it ends.
            BoundaryOperatorSurfaceWithGratingLayout.SuppressReflectionsBesidesTotalReflectionForStandardSurfaceEffect = true;
            WaveguideDesign design = new WaveguideDesign();
            try
            {
                // General settings
                design.IndexWaveGuideComponent = this.AvailableComponentIndices[this.LightGuideComponentIndex];
                
                // General settings
                design.PerformOptimizationOfEPEGrating = this.OptimizeEPEGrating;
                design.PerformOptimizationOfOutcouplingRegion = this.OptimizeOutcouplingGrating;
                // Each region role is passed as its (surface number, region key) vector, not as a
                // position in the list.
                design.SurfaceAndRegionIndexIncoupling = this._availableRegionIndices[this.IndexSelectedRegionIncoupling];

                design.SurfaceAndRegionIndexEPE = this._availableRegionIndices[this.IndexSelectedRegionEPE];
                design.SurfaceAndRegionIndexOutcoupling = this._availableRegionIndices[this.IndexSelectedRegionOutcoupling];
                // EPE region grating stack parameters to be optimized

                #region EPE region information
                if (this.OptimizeEPEGrating && this.RegionEPEGrating.UseRealGratings)
                {
                    // Collects the positions of the entries marked Vary. The first position fills
                    // parameter 1; parameter 2 is filled only when exactly two entries vary.
                    List<int> indicesOfVariations = new List<int>();
                    for (int i = 0; i < _listStackParameterEPE.Count; i++)
                    {
                        if (_listStackParameterEPE[i].Vary)
                        {
                            indicesOfVariations.Add(i);
                        }
                    }
                    // True only when exactly one entry varies; zero or several varied entries give
                    // false.
                    design.OptimizeOnlyOneParameterForGratings_EPE = indicesOfVariations.Count == 1;
                    if (indicesOfVariations.Count > 0)
                    {
                        // Kept in a field because the callback assigned below reads it when the
                        // design calls back during Run.
                        this._parameter1_EPEToBeOptimized_Fullname = _listStackParameterEPE[indicesOfVariations[0]].ParameterInfo.FullName;
                        design.NumberStepsGratingParameterVariationParameter1_EPE = _listStackParameterEPE[indicesOfVariations[0]].Steps;
                        design.MinMaxGratingParameter1_EPE = new VectorD(_listStackParameterEPE[indicesOfVariations[0]].MinValue,
                            _listStackParameterEPE[indicesOfVariations[0]].MaxValue);
                        design.NameOfModifiedParameter1_EPE = this._listStackParameterEPE[indicesOfVariations[0]].ParameterInfo.Name;
                        design.PropertyModifiedParameter1_EPE = this._listStackParameterEPE[indicesOfVariations[0]].ParameterInfo.PhysicalProperty;
                        if (indicesOfVariations.Count == 2)
                        {
                            this._parameter2_EPEToBeOptimized_Fullname = _listStackParameterEPE[indicesOfVariations[1]].ParameterInfo.FullName;
                            design.NumberStepsGratingParameterVariationParameter2_EPE = _listStackParameterEPE[indicesOfVariations[1]].Steps;
                            design.MinMaxGratingParameter2_EPE = new VectorD(_listStackParameterEPE[indicesOfVariations[1]].MinValue,
                                _listStackParameterEPE[indicesOfVariations[1]].MaxValue);
                            design.NameOfModifiedParameter2_EPE = this._listStackParameterEPE[indicesOfVariations[1]].ParameterInfo.Name;
                            design.PropertyModifiedParameter2_EPE = this._listStackParameterEPE[indicesOfVariations[1]].ParameterInfo.PhysicalProperty;
                        }
                    }
                    // Both callbacks are assigned even when fewer than two parameters vary; each
                    // one sets the stack parameter whose full name its field holds at call time.
                    design.DelegateForStackModificationParameter1_EPE = updateStackForSpecificParameterConfigurationParameter1_EPE;
                    design.DelegateForStackModificationParameter2_EPE = updateStackForSpecificParameterConfigurationParameter2_EPE;
                }
                #endregion

                //  outcoupling region grating stack parameters to be optimized
                #region Outcoupling region information
                if (this.OptimizeOutcouplingGrating && this.RegionOutcoupleGrating.UseRealGratings)
                {
                    List<int> indicesOfVariations = new List<int>();
                    for (int i = 0; i < _listStackParameterOutcoupling.Count; i++)
                    {
                        if (_listStackParameterOutcoupling[i].Vary)
                        {
                            indicesOfVariations.Add(i);
                        }
                    }
                    design.OptimizeOnlyOneParameterForGratings_Out = indicesOfVariations.Count == 1;
                    if (indicesOfVariations.Count > 0)
                    {
                        this._parameter1_OutcouplingToBeOptimized_Fullname = _listStackParameterOutcoupling[indicesOfVariations[0]].ParameterInfo.FullName;
                        design.NumberStepsGratingParameterVariationParameter1_Out = _listStackParameterOutcoupling[indicesOfVariations[0]].Steps;
                        design.MinMaxGratingParameter1_Out = new VectorD(_listStackParameterOutcoupling[indicesOfVariations[0]].MinValue,
                            _listStackParameterOutcoupling[indicesOfVariations[0]].MaxValue);
                        design.NameOfModifiedParameter1_Out = this._listStackParameterOutcoupling[indicesOfVariations[0]].ParameterInfo.Name;
                        design.PropertyModifiedParameter1_Out = this._listStackParameterOutcoupling[indicesOfVariations[0]].ParameterInfo.PhysicalProperty;
                        if (indicesOfVariations.Count == 2)
                        {
                            this._parameter2_OutcouplingToBeOptimized_Fullname = _listStackParameterOutcoupling[indicesOfVariations[1]].ParameterInfo.FullName;
                            design.NumberStepsGratingParameterVariationParameter2_Out = _listStackParameterOutcoupling[indicesOfVariations[1]].Steps;
                            design.MinMaxGratingParameter2_Out = new VectorD(_listStackParameterOutcoupling[indicesOfVariations[1]].MinValue,
                                _listStackParameterOutcoupling[indicesOfVariations[1]].MaxValue);
                            design.NameOfModifiedParameter2_Out = this._listStackParameterOutcoupling[indicesOfVariations[1]].ParameterInfo.Name;
                            design.PropertyModifiedParameter2_Out = this._listStackParameterOutcoupling[indicesOfVariations[1]].ParameterInfo.PhysicalProperty;
                        }
                    }
                    design.DelegateForStackModificationParameter1_Out = updateStackForSpecificParameterConfigurationParameter1_Out;
                    design.DelegateForStackModificationParameter2_Out = updateStackForSpecificParameterConfigurationParameter2_Out;
                }
                #endregion

                // design direction with desired efficiency
                VectorD[] inputDirections = new VectorD[this.ListDesignFOVAnglesAndDesiredEfficiencies.Count];
                double[] efficiencies = new double[this.ListDesignFOVAnglesAndDesiredEfficiencies.Count];
                for (int i = 0; i < this.ListDesignFOVAnglesAndDesiredEfficiencies.Count; i++)
                {
                    inputDirections[i] = new VectorD(MathFunctions.RadianToDegree(this.ListDesignFOVAnglesAndDesiredEfficiencies[i].X),
                               MathFunctions.RadianToDegree(this.ListDesignFOVAnglesAndDesiredEfficiencies[i].Y));
                    efficiencies[i] = this.ListDesignFOVAnglesAndDesiredEfficiencies[i].Z;
                }
                design.ListDesignDirections = inputDirections;
                design.DesiredOutcouplingEfficiency = efficiencies;
                // Log intermediate setups
                design.ShowDesignedLPDs = this.ShowIntermediateSetups;
                // Define total efficiency at EPE mediator interfaces
                design.DesiredEPEEfficiency = this.DesiredEPEEfficiency;
                // Define maximal straylight at EPE mediator interfaces
                design.AllowedStraylightInsideEPE = this.AllowedStraylightWithinEPERegion;
                
                // An empty path is passed when caching is off.
                if (this.UseCaching)
                {
                    design.CachingPathForRayleighMatrices = this.PathForCaching;
                }
                else
                {
                    design.CachingPathForRayleighMatrices = "";
                }
                // The handler is attached only around Run, so the design's log messages are
                // re-raised by this document while it runs.
                design.NewLoggingMessage += Design_NewLoggingMessage;
                design.Run(this._opticalSetupForOptimization,
                           cancellationTokenSource);
                design.NewLoggingMessage -= Design_NewLoggingMessage;
                // The finish message is skipped when the token reports that cancellation was
                // requested.
                if (!cancellationTokenSource.IsCancellationRequested)
                {
                    Globals.DataDisplay.LogMessage("Light Guide Grating Design finished (" + (DateTime.Now - startTime).ToString() + ")");
                }
            }
            catch (Exception ex) when (!(ex is OperationCanceledException))
            {
                Globals.DataDisplay.LogMessage("Design failed (" + ex.Message + "). Please contact support@ralberio.com.");
            }
            finally
            {
                // Cleared here so the static switch is reset after success, failure or
                // cancellation alike.
                BoundaryOperatorSurfaceWithGratingLayout.SuppressReflectionsBesidesTotalReflectionForStandardSurfaceEffect = false;
            }
        }

        /// <summary>
        /// Callback handed to the design that writes parameterToSet into the stack parameter whose
        /// full name StartDesign stored for EPE parameter 1. The four callbacks differ only in the
        /// name field they read.
        /// </summary>
        private void updateStackForSpecificParameterConfigurationParameter1_EPE(ref OpticalStack stack, double parameterToSet)
        {
            DynamicExtractionOfParameters.SetParameter(stack, this._parameter1_EPEToBeOptimized_Fullname, parameterToSet);
        }

        private void updateStackForSpecificParameterConfigurationParameter2_EPE(ref OpticalStack stack, double parameterToSet)
        {
            DynamicExtractionOfParameters.SetParameter(stack, this._parameter2_EPEToBeOptimized_Fullname, parameterToSet);
        }

        private void updateStackForSpecificParameterConfigurationParameter1_Out(ref OpticalStack stack, double parameterToSet)
        {
            DynamicExtractionOfParameters.SetParameter(stack, this._parameter1_OutcouplingToBeOptimized_Fullname, parameterToSet);
        }

        private void updateStackForSpecificParameterConfigurationParameter2_Out(ref OpticalStack stack, double parameterToSet)
        {
            DynamicExtractionOfParameters.SetParameter(stack, this._parameter2_OutcouplingToBeOptimized_Fullname, parameterToSet);
        }

        #endregion Methods

        #region Public properties

        /// <summary>
        /// Gets the optical setup for the design.
        /// </summary>
        public Lightpath OpticalSetupForOptimization
        {
            get { return this._opticalSetupForOptimization; }
        }

        /// <summary>
        /// Gets the indices of components containing WaveGuideComponentsLPE which
        /// has at least one grating region
        /// </summary>
        public int[] AvailableComponentIndices
        {
            get { return this._availableComponentIndices; }
        }

        /// <summary>
        /// Gets or sets the component index for the lightguide component of the
        /// optical setup.
        /// </summary>
        public int LightGuideComponentIndex
        {
            get { return _lightGuideComponentIndex; }
            set
            {
                // The value is ignored without notice while no component list is stored or when it
                // is not below the array length. A value that passes the check, even the current
                // one, triggers a full rebuild of the region list and the default selections.
                if (this._availableComponentIndices != null && value < this._availableComponentIndices.Length)
                {
                    this._lightGuideComponentIndex = value;
                    this.initializeRegionInformation();
                }
            }
        }

        /// <summary>
        /// Gets the names of the available regions for selection.
        /// </summary>
        public string[] AvailableRegionNames
        {
            get { return this._availableRegionNames; }
        }

        /// <summary>
        /// Determines, whether the incoupling grating should be optimized.
        /// </summary>
        public bool OptimizeIncouplingGrating
        {
            get { return this._optimizeIncouplingGrating; }
            set
            {
                this._optimizeIncouplingGrating = value;
            }
        }

        /// <summary>
        /// Gets or sets the index of the selected region of the incoupling region.
        /// </summary>
        public int IndexSelectedRegionIncoupling
        {
            get { return _indexSelectedRegionIncoupling; }
            set {
                // Only stores the index; unlike the EPE and outcoupling setters it reads no
                // region, because no incoupling stack is stored.
                if (this._availableRegionNames != null && value < this._availableRegionNames.Length)
                {
                    this._indexSelectedRegionIncoupling = value;
                }
            }
        }

        /// <summary>
        /// Determines, whether the exit pupil expander should be modified.
        /// </summary>
        public bool OptimizeEPEGrating
        {
            get { return this._optimizeEPEGrating; }
            set
            {
                this._optimizeEPEGrating = value;
            }
        }

        /// <summary>
        /// Gets or sets the index of the region where the exit pupil expander
        /// should be modified.
        /// </summary>
        public int IndexSelectedRegionEPE
        {
            get { return _indexSelectedRegionEPE; }
            set
            {
                // A value equal to the current one is ignored, so re-reading the same region
                // happens only through initializeRegionInformation.
                if (this._availableRegionNames != null && value < this._availableRegionNames.Length && this._indexSelectedRegionEPE != value)
                {
                    this._indexSelectedRegionEPE = value;
                    this.initializeInternalStoredGratingRegion(TypeOfGratingRegion.EPERegion);
                }
            }
        }

        /// <summary>
        /// Gets the stack parameters to be varied if the epe region is applied.
        /// </summary>
        public List<VaryParameterData> ListStackParameterEPE
        {
            // Returns the stored list itself, so the Vary flags, steps and limits a caller changes
            // on it are the values StartDesign reads.
            get
            {
                return this._listStackParameterEPE;
            }
        }

        public GratingRegion RegionEPEGrating
        {
            get { return this._regionEPEGrating; }
        }

        /// <summary>
        /// Gets the stack parameters to be varied if the outcoupling region is applied.
        /// </summary>
        public List<VaryParameterData> ListStackParameterOutcoupling
        {
            get
            {
                return this._listStackParameterOutcoupling;
            }
        }

        public GratingRegion RegionOutcoupleGrating
        {
            get { return this._regionOutcoupleGrating; }
        }

        /// <summary>
        /// Determines, whether the outcoupling grating should be optimized.
        /// </summary>
        public bool OptimizeOutcouplingGrating
        {
            get { return this._optimizeOutcouplingGrating; }
            set
            {
                this._optimizeOutcouplingGrating = value;
            }
        }

        /// <summary>
        /// Gets or sets the index of the outcoupling region to be optimized.
        /// </summary>
        public int IndexSelectedRegionOutcoupling
        {
            get { return _indexSelectedRegionOutcoupling; }
            set
            {
                // Same rule as the EPE setter: an unchanged index does not re-read the region.
                if (this._availableRegionNames != null && value < this._availableRegionNames.Length
                    && this._indexSelectedRegionOutcoupling != value)
                {
                    this._indexSelectedRegionOutcoupling = value;
                    this.initializeInternalStoredGratingRegion(TypeOfGratingRegion.OutcouplingRegion);
                }
            }
        }

        /// <summary>
        /// Gets or sets the list of field of view angles (in radian!) and the associated desired efficiency (between 0 and 1)
        /// for which the design should be performed.
        /// </summary>
        public List<Vector3D> ListDesignFOVAnglesAndDesiredEfficiencies
        {
            // The list is stored by reference, and StartDesign reads it when it runs, so later
            // edits made through it still count.
            get { return _listDesignFOVAnglesAndDesiredEfficiencies; }
            set
            {
                this._listDesignFOVAnglesAndDesiredEfficiencies = value;
            }
        }
        /// <summary>
        /// To activate and deactivate the caching of Rayleigh/RCWA matrices.
        /// </summary>
        public bool UseCaching
        {
            get { return this._useCaching; }
            set
            {

                this._useCaching = value;
            }
        }
        /// <summary>
        /// Gets or sets the path in which the caching should be stored.
        /// </summary>
        public string PathForCaching
        {
            get { return this._pathForCaching; }
            set
            {

                this._pathForCaching = value;
            }
        }
        /// <summary>
        /// Gets or sets the parameter whether for every n^th optimization step the current
        /// optical setup should be plotted. (normally only final optical setup is plotted) .
        /// </summary>
        public bool ShowIntermediateSetups
        {
            get { return this._showIntermediateSetups; }
            set
            {
              
                this._showIntermediateSetups = value;
            }
        }

        public double DesiredEPEEfficiency
        {
            // No range check is made; any value is stored and passed to the design as it is.
            get { return this._desiredEPEEfficiency; }
            set
            {

                this._desiredEPEEfficiency = value;
            }
        }

        public double AllowedStraylightWithinEPERegion
        {
            get { return this._allowedStraylightWithinEPERegion; }
            set
            {

                this._allowedStraylightWithinEPERegion = value;
            }
        }
        #endregion Public properties

        #region Events

        /// <summary>
        /// Passes the design's log event on to this document's subscribers, with the sender it
        /// received rather than this document.
        /// </summary>
        private void Design_NewLoggingMessage(object sender, EventArgs e)
        {
            this.OnNewLoggingMessage(sender);
        }

        public event EventHandler NewLoggingMessage;
        protected virtual void OnNewLoggingMessage(object sender)
        {
            // With no subscribers the null-conditional invoke does nothing.
            NewLoggingMessage?.Invoke(sender, EventArgs.Empty);
        }

        #endregion Events
    }
}
