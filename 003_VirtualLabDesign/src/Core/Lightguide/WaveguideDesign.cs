using System;
using System.Collections.Generic;
using System.Linq;
using VirtualLabAPI.Core.GeometryDescription;
using VirtualLabAPI.Core.LightPath;
using VirtualLabAPI.Core.Numerics;
using VirtualLabAPI.Core.Numerics.Region2D;
using VirtualLabAPI.Core.VLCopyProtection;
using VirtualLabAPI.Core.ParameterExtraction;
using VirtualLabAPI.Core.Common;
using System.Threading;
using System.ComponentModel;
using VirtualLab.Programming;
using VirtualLabAPI.Core.OpticalSystems;
using VirtualLabAPI.Core.FieldRepresentations;
using VirtualLabAPI.Core.Propagation;
using VirtualLabAPI.UI.LightPath;

namespace VirtualLab.Design.Core.Lightguide
{
    public partial class WaveguideDesign
    {

        #region Design Parameters

        /// <summary>
        /// Specifies the type of design that should be performed (1D Exit pupil expansion - two grating regions are optimized independently to achieve the desired efficiencies for each pupil direction - or 2D Exit pupil expansion - only one grating region is optimized and each direction will fit).
        /// </summary>
        public Boolean Design1DEPE;
        /// <summary>
        /// Specifies the stack modification for the first parameter of the EPE grating (modification of grating heights + check if the resulting stack can be utilized within the current LPD setup).
        /// </summary>
        public UpdateStackForParameter DelegateForStackModificationParameter1_EPE;
        /// <summary>
        /// Specifies the stack modification for the second parameter of the EPE grating (modification of grating heights + check if the resulting stack can be utilized within the current LPD setup).
        /// </summary>
        public UpdateStackForParameter DelegateForStackModificationParameter2_EPE;
        /// <summary>
        /// Specifies the stack modification for the first parameter of the outcoupling grating (modification of grating heights + check if the resulting stack can be utilized within the current LPD setup).
        /// </summary>
        public UpdateStackForParameter DelegateForStackModificationParameter1_Out;
        /// <summary>
        /// Specifies the stack modification for the second parameter of the outcoupling grating (modification of grating heights + check if the resulting stack can be utilized within the current LPD setup).
        /// </summary>
        public UpdateStackForParameter DelegateForStackModificationParameter2_Out;
        /// <summary>
        /// If true, outcoupling efficiency will be not limited to 10% when deflecting to a propagation order of -1 or 1.
        /// </summary>
        public bool Use100PercentageForNonDeflectedBeamsWithinEPE;
        /// <summary>
        /// Allowed amount of straylight inside EPE.
        /// </summary>
        public Double AllowedStraylightInsideEPE;
        /// <summary>
        /// Generate coefficient curves (relation between grating parameter and summed Rayleigh coefficients of all diffracted orders) as a Data Export Tree during optimization
        /// </summary>
        public bool ShowRayleighCoefficientCurvesDuringOptimization;
        /// <summary>
        /// Generation of lookup tables might take several hours depending on performance of the computer (in parallelization mode). If set to true, lookup tables will be deleted within a final lightpath (safes memory when saving). Deactivate if you want to save time when doing consecutive optimization runs.
        /// </summary>
        public bool DeleteLUTsDuringDesignProcess;

        #endregion

        #region Internal Design Variables
        /// <summary>
        /// Placeholder for an optional instantiation of a CancellationTokenSource that allows aborting the design process.
        /// </summary>
        private CancellationTokenSource _cancellationTokenSource;
        /// <summary>
        /// Contains the target efficiency for the current design direction.
        /// </summary>
        private double _currentTargetEfficiency;
        /// <summary>
        /// Character that separates values while logging intermediate data into a text file.
        /// </summary>
        private const char separationCharacter = ';';
        /// <summary>
        /// Coordinate system of boundary segment that defines the outcoupling region.
        /// </summary>
        private CartesianCoordinateSystem _coordinateSystemSurfaceOutcoupling;
        /// <summary>
        /// Coordinate system of boundary segment that defines the eye pupil expansion region.
        /// </summary>
        private CartesianCoordinateSystem _coordinateSystemSurfaceEPE;
        /// <summary>
        /// Sampling parameter class that defines the sampling for evaluation of the exit pupil footprint (illumination of EPE and outcoupling region).
        /// </summary>
        private SamplingParameters _sParaForEvaluationOfFootPrintFlux;

        /// <summary>
        /// List of all directions that might diffract into the EPE.
        /// </summary>
        private List<VectorB> _listOrderChannelConfigInCoupling;
        /// <summary>
        /// List of propagation orders that has to be evaluated within the incoupling region.
        /// </summary>
        private List<int> _listOrderNumbersInCoupling;
        /// <summary>
        /// If true, grating should be designed with analytical known grooves (e.g. for EBL for U-Grooves etc.).
        /// </summary>
        private Boolean _designForRealGratingsInCoupling;

        /// <summary>
        /// List of all directions that might diffract into the outcoupling region.
        /// </summary>
        private List<VectorB> _listOrderChannelConfigOutCoupling;
        /// <summary>
        /// List of propagation orders that has to be evaluated within the outcoupling region.
        /// </summary>
        private List<int> _listOrderNumbersOutCoupling;
        /// <summary>
        /// If true, efficiency will be defined as >0,1 (due to the uneffectiveness of -1 1 order coupling in case of binary grating reconstruction within the analytical efficiency retrievals)
        /// </summary>
        private Boolean _designForRealGratingsOutCoupling;

        /// <summary>
        /// List of all directions that might diffract into the EPE.
        /// </summary>
        private List<VectorB> _listOrderChannelConfigEPE;
        /// <summary>
        /// List of propagation orders that has to be evaluated within the EPE.
        /// </summary>
        private List<int> _listOrderNumbersEPE;
        /// <summary>
        /// If true, efficiency will be defined as >0,1 (due to the uneffectiveness of -1 1 order coupling in case of binary grating reconstruction within the analytical efficiency retrievals)
        /// </summary>
        private Boolean _designForRealGratingsEPE;

        /// <summary>
        /// Holds refractive index of input/output material of the waveguide.
        /// </summary>
        private double _refractiveIndexInputOutcoupling;
        /// <summary>
        /// Equal to the Lightpath that is used for the design progress.
        /// </summary>
        private VirtualLabAPI.Core.LightPath.Lightpath _lpdForDesignProgress;
        /// <summary>
        /// Equal to the waveguide lpe that is used for the design progress.
        /// </summary>
        private VirtualLabAPI.Core.LightPath.WaveGuideComponentLPE _waveguideLPEForDesignProgress;
        /// <summary>
        /// Variable holds list of mdc data that is passed through incoupling region.
        /// </summary>
        private List<MeshDataContainer> _listMDCInAtIncoupleGrating;
        /// <summary>
        /// Variable holds list of mdc data that is passed through outcoupling region.
        /// </summary>
        private List<MeshDataContainer> _listMDCInAtOutcoupleGrating;
        /// <summary>
        /// Variable holds list of mdc data that is passed through eye pupil expansion region.
        /// </summary>
        private List<MeshDataContainer> _listMDCInAtEPEGrating;
        /// <summary>
        /// Variable contains IDs of incoming node (targeted from incoupling)
        /// </summary>
        private List<int> _listIDNodesIncoupling;
        /// <summary>
        /// Variable contains IDs of incoming node (targeted from outcoupling)
        /// </summary>
        private List<int> _listIDNodesOutcoupling;
        /// <summary>
        /// Variable contains IDs of incoming node (targeted from EPE)
        /// </summary>
        private List<int> _listIDNodesEPE;
        /// <summary>
        /// Flag that informs whether direction was deflected by EPE (only valid if 1d eye pupil expander will be designed )
        /// </summary>
        private List<bool> _listEPEDeflectionFlag;
        /// <summary>
        /// variable that contains the Jones Matrix of the system before the waveguide
        /// </summary>
        private MeshDataContainer _mdcSource;
        /// <summary>
        /// Equals the lightpath that is optimized (must not contain incoming plane wave source).
        /// </summary>
        private Lightpath _lpdBaseForDesign;
        /// <summary>
        /// Equals the grating region that defines the incoupling (boundary segment index of waveguide component is selected and defined within <see cref="Run"/>.
        /// </summary>
        private GratingRegion _regionIncoupling;
        /// <summary>
        /// Holds initial efficiency values for incoupling region.
        /// </summary>
        private double[,] _initialAnalyticEfficienciesIncoupling;
        /// <summary>
        /// Equals the grating region that defines the outcoupling (boundary segment index of waveguide component is selected and defined within <see cref="Run"/>.
        /// </summary>
        private GratingRegion _regionOutcoupling;
        /// <summary>
        /// Holds initial efficiency values for outcoupling region.
        /// </summary>
        private double[,] _initialAnalyticEfficienciesOutcoupling;
        /// <summary>
        /// Equals the grating region that defines the eye pupil expander (boundary segment index of waveguide component is selected and defined within <see cref="Run"/>.
        /// </summary>
        private GratingRegion _regionEPE;
        /// <summary>
        /// Holds initial efficiency values for EPE region.
        /// </summary>
        private double[,] _initialAnalyticEfficienciesEPE;
        /// <summary>
        /// Holder for boundary segment for modification of outcoupling grating region for intermediate analysis.
        /// </summary>
        private BoundarySegmentOfOpticalInterface _boundarySegmentOutcouplingModified;
        /// <summary>
        /// holder for medium that was used before operator for outcoupling
        /// </summary>
        private OpticalMedium _mediumBeforeOperatorForOutcoupling;
        /// <summary>
        /// holder for medium that was used after operator for outcoupling.
        /// </summary>
        private OpticalMedium _mediumAfterOperatorForOutcoupling;

        #endregion

        #region Design Procedure

        /// <summary>
        /// Runs design process.
        /// </summary>
        /// <param name="opticalSetup">Optical setup that should be used for design process.</param>
        /// <param name="cancellationTokenSource">Enables receiving the CancellationToken used internally to abort the current calculation process.</param>
        public void Run(VirtualLabAPI.Core.LightPath.Lightpath opticalSetup = null, System.Threading.CancellationTokenSource cancellationTokenSource = null)
        {

            #region Adjust global data

            VirtualLabAPI.Core.VLCopyProtection.VirtualLabLicenseInformation.CheckToolBox(VirtualLabAPI.Core.VLCopyProtection.ToolBoxes.DiffractiveOptics_16, returnException: true, minLevel: VirtualLabAPI.Core.VLCopyProtection.ToolboxLevel.Designer);


            if (cancellationTokenSource == null)
                _cancellationTokenSource = new CancellationTokenSource();
            else
                _cancellationTokenSource = cancellationTokenSource;

            #region Select proper Lightpath

            // Without an explicit setup, the user picks a lightpath from the document history and
            // that instance is used directly. A passed-in setup is cloned first, so the caller's
            // object is not modified by the final region updates.
            if (opticalSetup == null)
                _lpdBaseForDesign = (VirtualLabAPI.Core.Common.Globals.ActiveDocumentHistory.BrowseLastDocuments(VirtualLabAPI.Core.Common.DocumentFilter.ST_OPS_LIGHTPATH, out Int32 lastSelectedIndex,
                    title: "Select Optical Setup for Design") as VirtualLabAPI.Core.LightPath.Lightpath);
            else
                _lpdBaseForDesign = opticalSetup.Clone() as VirtualLabAPI.Core.LightPath.Lightpath;
            // A cancelled selection dialog or a document that is not a Lightpath ends here. Run
            // returns quietly with only a log message and no exception.
            if (_lpdBaseForDesign == null)
            {
                logDesignMessage("No Optical Setup specified.");
                return;
            }

            #endregion

            #region Read specified wave guide component and make some checks

            var waveguidelpeBase = _lpdBaseForDesign[IndexWaveGuideComponent] as VirtualLabAPI.Core.LightPath.WaveGuideComponentLPE;
            if (waveguidelpeBase == null)
            {
                logDesignMessage("No light guide component found.");
                return;
            }

            // SurfaceAndRegionIndex*.X is treated as one-based and converted to a zero-based
            // boundary segment index. Y is used unchanged as the region key of the surface layout.
            // If the operator is not a grating layout, the cast yields null and the member access
            // throws before the region check is reached.
            var boundaryOperatorIncoupling = waveguidelpeBase.GeometryOfComponent.ListOfBoundarySegments[SurfaceAndRegionIndexIncoupling.X - 1].Operator as VirtualLabAPI.Core.GeometryDescription.BoundaryOperatorSurfaceWithGratingLayout;
            nameBoundaryIncoupling = GeometryViewSupportFunctions.CreateInternLPELabel(waveguidelpeBase, waveguidelpeBase.GeometryOfComponent.ListOfBoundarySegments[SurfaceAndRegionIndexIncoupling.X - 1], SurfaceAndRegionIndexIncoupling.X - 1);
            _regionIncoupling = boundaryOperatorIncoupling.SurfaceLayoutOfOperator.SurfaceRegions[SurfaceAndRegionIndexIncoupling.Y] as GratingRegion;
            if (_regionIncoupling == null)
            {
                logDesignMessage("The region for incoupling could not be found.");
                return;
            }

            var boundaryOperatorOutcoupling = waveguidelpeBase.GeometryOfComponent.ListOfBoundarySegments[SurfaceAndRegionIndexOutcoupling.X - 1].Operator as VirtualLabAPI.Core.GeometryDescription.BoundaryOperatorSurfaceWithGratingLayout;
            nameBoundaryOutcoupling = GeometryViewSupportFunctions.CreateInternLPELabel(waveguidelpeBase, waveguidelpeBase.GeometryOfComponent.ListOfBoundarySegments[SurfaceAndRegionIndexOutcoupling.X - 1], SurfaceAndRegionIndexOutcoupling.X - 1);
            _regionOutcoupling = boundaryOperatorOutcoupling.SurfaceLayoutOfOperator.SurfaceRegions[SurfaceAndRegionIndexOutcoupling.Y] as GratingRegion;
            // The coordinate system is copied before the null check below, so it is set even when
            // the run then stops because the outcoupling region is missing.
            _coordinateSystemSurfaceOutcoupling = new CartesianCoordinateSystem(waveguidelpeBase.GeometryOfComponent.ListOfBoundarySegments[SurfaceAndRegionIndexOutcoupling.X - 1].CoordinateSystem);
            if (_regionOutcoupling == null)
            {
                logDesignMessage("The region for outcoupling could not be found.");
                return;
            }

            // With real gratings, a separate copy of the outcoupling segment is built for
            // intermediate analysis. It holds only the design region, stretched over the whole
            // interface definition area, so evaluation is not limited by the region's own outline.
            if (_regionOutcoupling.UseRealGratings)
            {
                _boundarySegmentOutcouplingModified = new BoundarySegmentOfOpticalInterface(waveguidelpeBase.GeometryOfComponent.ListOfBoundarySegments[SurfaceAndRegionIndexOutcoupling.X - 1]);
                var boundaryOperatorOutcouplingCopy = new VirtualLabAPI.Core.GeometryDescription.BoundaryOperatorSurfaceWithGratingLayout(boundaryOperatorOutcoupling);
                var listKeys = new List<Int32>();
                foreach(var currentKeyValuePair in boundaryOperatorOutcouplingCopy.SurfaceLayoutOfOperator.SurfaceRegions)
                {
                    if (currentKeyValuePair.Key != SurfaceAndRegionIndexOutcoupling.Y)
                        listKeys.Add(currentKeyValuePair.Key);
                }
                // Keys are collected first and removed afterwards, because removing entries while
                // enumerating SurfaceRegions would break the foreach.
                for(int i=0; i<listKeys.Count; i++)
                        boundaryOperatorOutcouplingCopy.SurfaceLayoutOfOperator.RemoveSurfaceRegion(listKeys[i]);

                var gratingRegionTmp = boundaryOperatorOutcouplingCopy.SurfaceLayoutOfOperator.SurfaceRegions[SurfaceAndRegionIndexOutcoupling.Y] as GratingRegion;
                gratingRegionTmp.SetGeometricRegion(new RectangularRegion(new VectorD(0, 0), _boundarySegmentOutcouplingModified.Interface.DefinitionArea_Size_X, _boundarySegmentOutcouplingModified.Interface.DefinitionArea_Size_Y, 0, flagIterCoordinates: false));
                // The period is read before the switch to ANALYTICAL efficiency and written back
                // afterwards, so a period value reset by the mode change does not carry into the
                // analysis copy.
                var periodTmp = gratingRegionTmp.Period;
                gratingRegionTmp.EfficiencySpecification = EfficiencySpecificationMode.ANALYTICAL;
                gratingRegionTmp.Period = periodTmp;
                _boundarySegmentOutcouplingModified.Operator = boundaryOperatorOutcouplingCopy;
                // The media in front of and behind the segment are stored so that the isolated
                // copy can later be evaluated with the same media as the original surface.
                _mediumBeforeOperatorForOutcoupling = waveguidelpeBase.GeometryOfComponent.MediaList[waveguidelpeBase.GeometryOfComponent.ListOfBoundarySegments[SurfaceAndRegionIndexOutcoupling.X-1].MediumInFront];
                _mediumAfterOperatorForOutcoupling = waveguidelpeBase.GeometryOfComponent.MediaList[waveguidelpeBase.GeometryOfComponent.ListOfBoundarySegments[SurfaceAndRegionIndexOutcoupling.X-1].MediumBehind];
            }


            // An EPE region is only resolved in 2D mode with EPE optimization enabled. In every
            // other case _regionEPE and _coordinateSystemSurfaceEPE keep whatever value they had
            // before.
            if (!Design1DEPE)
            {
                if (PerformOptimizationOfEPEGrating)
                {
                    var boundaryOperatorEPE = waveguidelpeBase.GeometryOfComponent.ListOfBoundarySegments[SurfaceAndRegionIndexEPE.X - 1].Operator as VirtualLabAPI.Core.GeometryDescription.BoundaryOperatorSurfaceWithGratingLayout;
                    nameBoundaryEPE = GeometryViewSupportFunctions.CreateInternLPELabel(waveguidelpeBase, waveguidelpeBase.GeometryOfComponent.ListOfBoundarySegments[SurfaceAndRegionIndexEPE.X - 1], SurfaceAndRegionIndexEPE.X - 1);
                    _regionEPE = boundaryOperatorEPE.SurfaceLayoutOfOperator.SurfaceRegions[SurfaceAndRegionIndexEPE.Y] as GratingRegion;
                    _coordinateSystemSurfaceEPE = new CartesianCoordinateSystem(waveguidelpeBase.GeometryOfComponent.ListOfBoundarySegments[SurfaceAndRegionIndexEPE.X - 1].CoordinateSystem);
                    if (_regionEPE == null)
                    {
                        logDesignMessage("The region for the Eye Pupil Expander could not be found.");
                        return;
                    }
                }
            }

            #endregion
           
            #region Adjust efficiencies of regions to minimum grating efficiency

            //Impossible to evaluate reference order (and -1 order) within incoupling region when using analytical grating layout
            _initialAnalyticEfficienciesIncoupling = new double[3, 1];
            // The rows of each array are efficiency entries per order, and these start values are
            // given to the regions before every direction. For example, the outcoupling array
            // becomes rows {0, 0, 1, 1}, one column. The incoupling array has only three rows.
            _initialAnalyticEfficienciesIncoupling[0, 0] = 0; _initialAnalyticEfficienciesIncoupling[1, 0] = 0; _initialAnalyticEfficienciesIncoupling[2, 0] = 1;
            _initialAnalyticEfficienciesOutcoupling = new double[4, 1];
            _initialAnalyticEfficienciesOutcoupling[0, 0] = 0; _initialAnalyticEfficienciesOutcoupling[1, 0] = 0; _initialAnalyticEfficienciesOutcoupling[2, 0] = 1; _initialAnalyticEfficienciesOutcoupling[3, 0] = 1;
            _initialAnalyticEfficienciesEPE = new double[4, 1];
            _initialAnalyticEfficienciesEPE[0, 0] = 0; _initialAnalyticEfficienciesEPE[1, 0] = 0; _initialAnalyticEfficienciesEPE[2, 0] = 1; _initialAnalyticEfficienciesEPE[3, 0] = 1;

            #endregion

            // The accumulators are recreated on every Run, so results from a previous run are
            // never mixed into the final tables or the final setup.
            _positionsAndEfficiencyDistributionOutcouplingAll = new List<double[]>();
            _positionsAndEfficiencyDistributionEPEAll = new List<double[]>();

            #endregion

            #region Create output folder for (optional) data storages

            // An empty PathForIntermediateDataStorage disables all intermediate file output. If
            // the property is null, Equals throws before any direction is designed.
            if (!PathForIntermediateDataStorage.Equals(""))
            {
                if (!System.IO.Directory.Exists(PathForIntermediateDataStorage))
                    System.IO.Directory.CreateDirectory(PathForIntermediateDataStorage);
                else
                {
                    //Clear all contents (deleting of subdirectories might cause problems with files that are open ... therefore only cleaning for csv-files)
                    System.IO.DirectoryInfo di = new System.IO.DirectoryInfo(PathForIntermediateDataStorage);
                    // Only *.csv files in the top level are removed. Subdirectories and other file
                    // types are left in place, so leftovers from earlier runs can coexist with new
                    // tables.
                    foreach (System.IO.FileInfo file in di.GetFiles("*.csv"))
                        file.Delete();
                }
            }

            #endregion

            #region Loop all design directions


            for (int i = 0; i < ListDesignDirections.Length; i++)
            {
                var currentInputDir = ListDesignDirections[i];
                try
                {
                    // DesiredOutcouplingEfficiency is indexed in step with ListDesignDirections.
                    // If it has fewer entries, the index error is turned into an
                    // ArgumentException, and directions designed before that point are not merged
                    // into the final setup.
                    _currentTargetEfficiency = this.DesiredOutcouplingEfficiency[i];
                }
                catch
                {
                    // The original exception, whether an index error or a null array, is
                    // discarded. Only the consistency message reaches the caller.
                    throw new ArgumentException("Inconsistent pupil efficiency specification. Please check number of directions and desired efficiencies.");
                }
                List<double[]> positionsAndEfficiencyDistributionOutcoupling;
                List<double[]> positionsAndEfficiencyDistributionEPE;
                var designedLPD = designWaveguideForGivenIncidentCartesianAngles(currentInputDir, out positionsAndEfficiencyDistributionOutcoupling, out positionsAndEfficiencyDistributionEPE);
                if (ShowDesignedLPDs && !(_cancellationTokenSource.IsCancellationRequested))
                {
                    _lpdForDesignProgress.UsedParameterVariation = ParameterVariationType.PVT_ALL_COMBINATIONS;
                    VirtualLabAPI.Core.Common.Globals.DataDisplay.ShowDocument(designedLPD, "Intermediate Result: Designed System for " + currentInputDir.ToString());
                }
                // The per-direction lists are only non-null when the matching optimization flag is
                // set. These guards must match the conditions inside
                // designWaveguideForGivenIncidentCartesianAngles, otherwise AddRange receives
                // null.
                if (PerformOptimizationOfOutcouplingRegion)
                    _positionsAndEfficiencyDistributionOutcouplingAll.AddRange(positionsAndEfficiencyDistributionOutcoupling);
                // In 1D EPE mode the EPE output is always null, so the Design1DEPE check is
                // required here and not just PerformOptimizationOfEPEGrating.
                if(!Design1DEPE && PerformOptimizationOfEPEGrating)
                    _positionsAndEfficiencyDistributionEPEAll.AddRange(positionsAndEfficiencyDistributionEPE);
            }

            #endregion

            #region Update tables to visualize complete efficiency distribution (all angles) and show resulting light path system

            // The Voronoi tables combine the sample points of all directions. They show grating
            // parameters when real gratings are designed, and efficiencies otherwise.
            if(ShowEquidistantDistributionOfEfficienciesOrGratingParameter && !(_cancellationTokenSource.IsCancellationRequested))
            { 
                if(PerformOptimizationOfOutcouplingRegion)
                { 
                    var outputTablePositionsEfficienciesOutcoupling = generateVoronoiDiagramEfficiencyDistribution(_positionsAndEfficiencyDistributionOutcouplingAll, TypeOfGratingRegion.OutcouplingRegion);
                    VirtualLabAPI.Core.Common.Globals.DataDisplay.ShowDocument(outputTablePositionsEfficienciesOutcoupling, _designForRealGratingsOutCoupling ? "Grating Parameters (Outcoupling)" : "Efficiency Distribution (Outcoupling)");
                }
                if (!Design1DEPE && PerformOptimizationOfEPEGrating)
                { 
                    var outputTablePositionsEfficienciesEPE = generateVoronoiDiagramEfficiencyDistribution(_positionsAndEfficiencyDistributionEPEAll, TypeOfGratingRegion.EPERegion);
                    VirtualLabAPI.Core.Common.Globals.DataDisplay.ShowDocument(outputTablePositionsEfficienciesEPE, _designForRealGratingsEPE ? "Grating Parameters (Eye Pupil Expander)" : "Efficiency Distribution (Eye Pupil Expander)");
                }
            }
            try
            { 
                // This is not a copy. The final updates write directly into _lpdBaseForDesign,
                // which is either the caller's clone or the document chosen from the history.
                var lpdTmp = _lpdBaseForDesign;
                var regionIncoupling = (lpdTmp[IndexWaveGuideComponent].GeometryOfElement.ListOfBoundarySegments[SurfaceAndRegionIndexIncoupling.X - 1].Operator as BoundaryOperatorSurfaceWithGratingLayout).SurfaceLayoutOfOperator.SurfaceRegions[SurfaceAndRegionIndexIncoupling.Y] as GratingRegion;
                // When real gratings are designed for incoupling, its efficiency mode is switched
                // to RIGOROUS in the final setup.
                if (this._designForRealGratingsInCoupling)
                {
                    var gratingStackTmp = regionIncoupling.GratingStack;
                    regionIncoupling.EfficiencySpecification = EfficiencySpecificationMode.RIGOROUS;
                }

                if (PerformOptimizationOfOutcouplingRegion)
                    updateLPDWithSelectedSegments(_positionsAndEfficiencyDistributionOutcouplingAll, ref lpdTmp, TypeOfGratingRegion.OutcouplingRegion);
                if(!Design1DEPE && PerformOptimizationOfEPEGrating)
                    updateLPDWithSelectedSegments(_positionsAndEfficiencyDistributionEPEAll, ref lpdTmp, TypeOfGratingRegion.EPERegion);
                

                if (!_cancellationTokenSource.IsCancellationRequested)
                {
                    // Lookup tables are stripped before the final setup is shown, but only if the
                    // run was not cancelled. A cancelled run shows no final setup.
                    LightPathTools_GUISupport.RemoveAllLookupTablesFromWaveguideSystem(lpdTmp);
                    VirtualLabAPI.Core.Common.Globals.DataDisplay.ShowDocument(lpdTmp, "Final Optimization Setup");
                }
            }
            catch(Exception e)
            {
                logDesignMessage("ERROR: Generation of final optimization setup failed (all selected design Field of View angles could not be generated:" + e.Message + ")");
            }

            #endregion

        }

        private Lightpath designWaveguideForGivenIncidentCartesianAngles(VectorD incidentAngle, out List<double[]> positionsAndEfficiencyDistributionOutcoupling, out List<double[]> positionsAndEfficiencyDistributionEPE)
        {
            DateTime startTime = DateTime.Now;

            #region Configure grating regions for finding all paths

            configureGratingRegionsForFindingAllPaths();

            #endregion

            #region Adjust efficiency values

            SetEfficiencyValuesToGeneralParameters(_initialAnalyticEfficienciesOutcoupling, TypeOfGratingRegion.OutcouplingRegion);
            if (!Design1DEPE && PerformOptimizationOfEPEGrating)
                SetEfficiencyValuesToGeneralParameters(_initialAnalyticEfficienciesEPE, TypeOfGratingRegion.EPERegion);

            #endregion

            #region Adjust default efficiency (needed for internal reasons)

            // This is a static setting shared by all GratingRegion instances, not only the regions
            // of this design. It is raised to 1 while tracing and optimizing one direction and set
            // back to 0.1 near the end of this method, so the two assignments must stay paired.
            GratingRegion.DefaultOrderEfficiencyRealGratings1DGratings = 1;

            #endregion

            try
            {
                #region Create cartesian direction for the current design angle

                // Design directions are given in degrees and converted here to radians for the
                // AngleInX_AngleInY plane-wave mode and for the file name. For example, (10, 5)
                // degrees becomes about (0.1745, 0.0873) rad.
                VectorD inputDirCartesianVectorRad = new VectorD(MathFunctions.DegreeToRadian(incidentAngle.X), MathFunctions.DegreeToRadian(incidentAngle.Y));

                #endregion

                #region Prepare intermediate (debug) table if needed

                //Intermediate (debug) table
                string filePath = "";
                // The header has three rows: column names, the coordinate system of each column, and
                // the component notation. The second grating-parameter column is always present (rows of
                // a grating with one parameter leave it empty), and the coordinate-system and notation
                // rows get an extra separator for it so they stay aligned with the names.
                if (!PathForIntermediateDataStorage.Equals(""))
                {
                    filePath = System.IO.Path.Combine(PathForIntermediateDataStorage, "IntermediateData_WaveguideDesign_" + VirtualLabAPI.Core.Numerics.PhysicalUnits.FormatVectorDOfPhysicalUnits(inputDirCartesianVectorRad) + ".csv");
                    _loggingStringIntermediateInformation = "";

                    _loggingStringIntermediateInformation += "Interaction" + separationCharacter + "Position" + separationCharacter + "Direction_in" + separationCharacter + "E_in" + separationCharacter + "Efficiency_in" + separationCharacter + "Grating Parameter 1" + separationCharacter;
                    _loggingStringIntermediateInformation += "GratingParameter 2" + separationCharacter;
                    _loggingStringIntermediateInformation += "Rayleigh Matrix (Working Order)" + separationCharacter + "Direction_out (Working Order)" + separationCharacter + "E_out (Working Order)" + separationCharacter + "Efficiency_out(Working Order)" + separationCharacter + "Desired Efficiency_out (Working Order)" + separationCharacter + "Rayleigh Matrix (0th Order)" + separationCharacter + "Direction_out (0th Order)" + separationCharacter + "E_out (0th Order)" + separationCharacter + "Efficiency_out(0th Order)" + separationCharacter + "Desired Efficiency_out (0th Order)" + "\r\n";

                    _loggingStringIntermediateInformation += ";" + "in Surface CS" + separationCharacter + "in Surface CS" + separationCharacter + "in Surface CS" + separationCharacter + separationCharacter + separationCharacter;
                    _loggingStringIntermediateInformation += separationCharacter;
                    _loggingStringIntermediateInformation += "in Grating CS" + separationCharacter + "in Surface CS" + separationCharacter + "in Surface CS" + separationCharacter + separationCharacter;
                    _loggingStringIntermediateInformation += ";" + "in Grating CS" + separationCharacter + "in Surface CS" + separationCharacter + "in Surface CS" + separationCharacter + separationCharacter + "\r\n";

                    _loggingStringIntermediateInformation += ";" + "(x|y)" + separationCharacter + "(Theta|Phi)" + separationCharacter + "(Ex|Ey)" + separationCharacter + separationCharacter + separationCharacter;
                    _loggingStringIntermediateInformation += separationCharacter;
                    _loggingStringIntermediateInformation += "(Rxx|Rxy|Ryx|Ryy)" + separationCharacter + "(Theta|Phi)" + separationCharacter + "(Ex|Ey)" + separationCharacter + separationCharacter;
                    _loggingStringIntermediateInformation += ";" + "(Rxx|Rxy|Ryx|Ryy)" + separationCharacter + "(Theta|Phi)" + separationCharacter + "(Ex|Ey)" + separationCharacter + separationCharacter + "\r\n";
                }

                #endregion

                #region Find all possible directions and positions and optimize gratings

                logDesignMessage("Design for " + VirtualLabAPI.Core.Numerics.PhysicalUnits.FormatVectorDOfPhysicalUnits(inputDirCartesianVectorRad) + " started …");
                // Index 0 of the design lightpath is expected to be a light source wrapper holding a
                // PlaneWaveGenerator. Any other source makes this cast null, and the next line throws.
                var planeWaveGenerator = (_lpdForDesignProgress[0] as LightSourceWrapperNew).LightSourceOPS as PlaneWaveGenerator;
                planeWaveGenerator.AchromaticType = PlaneWaveDefinitionModes.AngleInX_AngleInY;
                planeWaveGenerator.AchromaticValue = inputDirCartesianVectorRad;
                VirtualLabAPI.Core.Propagation.RayTracingSupportFunction.RayTracingTreeAlgorithm2DNonSequential(_lpdForDesignProgress, VirtualLabAPI.Core.Propagation.PropagationEngine.PT_SCALAR, logger: null, out List<VirtualLabAPI.Core.Propagation.GeometryLightPathTree> resultingTrees, calcOpticalPath: true, cancellationTokenSource:_cancellationTokenSource);


                // Only the first resulting tree is read. The chief ray position at incoupling, taken
                // from the first container, is the reference point for sorting all positions
                // downstream.
                readMDCDataFromTree(resultingTrees[0]);
                Vector3D positionChiefRayIncoupling = _listMDCInAtIncoupleGrating[0].GetMesh().GetNodePosition(_listMDCInAtIncoupleGrating[0].IndexChiefRay);
                if (Design1DEPE)
                {
                    List<List<int>> listIDNodesIncomingDirectionForEPE;
                    List<List<Vector3D>> systemPositionsOutcoupleGrating = evaluateAndSortPositionsInRegion(positionChiefRayIncoupling, _listMDCInAtOutcoupleGrating, out listIDNodesIncomingDirectionForEPE);


                    // In 1D EPE mode the outcoupling positions must form exactly one sorted group. Any
                    // other count aborts the design of this direction with an exception.
                    if (systemPositionsOutcoupleGrating.Count != 1)
                        throw new ArgumentException("No meaningful information found for outcoupling (1D Eye Pupil Expander).");

                    List<double[]> positionsAndEfficiencyDistributionOutcouplingLocal = null;
                    if (PerformOptimizationOfOutcouplingRegion)
                    {
                        positionsAndEfficiencyDistributionOutcouplingLocal = new List<double[]>();
                        logDesignMessage("   Design of outcoupling grating started …");
                        performDesignForOutcouplingRegion(systemPositionsOutcoupleGrating, listIDNodesIncomingDirectionForEPE, out positionsAndEfficiencyDistributionOutcouplingLocal);
                        logDesignMessage("   Design of outcoupling grating finished …");
                    }
                    positionsAndEfficiencyDistributionOutcoupling = positionsAndEfficiencyDistributionOutcouplingLocal;
                    positionsAndEfficiencyDistributionEPE = null;

                }
                else
                {
                    List<List<Vector3D>> systemPositionsEPE = null;
                    List<double[]> positionsAndEfficiencyDistributionEPELocal = null;
                    if (PerformOptimizationOfEPEGrating)
                    {
                        List<List<int>> listIDNodesIncomingDirectionForEPE;
                        systemPositionsEPE = evaluateAndSortPositionsInRegion(positionChiefRayIncoupling, _listMDCInAtEPEGrating, out listIDNodesIncomingDirectionForEPE);
                        logDesignMessage("   Design of Eye Pupil Expander grating started …");
                        positionsAndEfficiencyDistributionEPELocal = new List<double[]>();
                        performDesignForEPERegion(systemPositionsEPE, listIDNodesIncomingDirectionForEPE, out positionsAndEfficiencyDistributionEPELocal);
                        logDesignMessage("   Design of Eye Pupil Expander grating finished …");
                    }


                    List<double[]> positionsAndEfficiencyDistributionOutcouplingLocal = null;

                    if (PerformOptimizationOfOutcouplingRegion)
                    {
                        List<List<int>> listIDNodesIncomingDirectionForOutcoupling;
                        //Positions at outcoupling are sorted with respect to the first position within the EPE (if available)
                        var correctPositionForOutcouplingGrating = positionChiefRayIncoupling;
                        // In 2D mode the outcoupling positions are sorted relative to the first EPE
                        // position when the EPE was designed, and relative to the incoupling chief ray
                        // otherwise. Changing this reference changes the order in which outcoupling
                        // sample points are optimized.
                        if (systemPositionsEPE != null)
                            correctPositionForOutcouplingGrating = systemPositionsEPE[0][0];
                    
                        List<List<Vector3D>> systemPositionsOutcoupleGrating = evaluateAndSortPositionsInRegion(correctPositionForOutcouplingGrating, _listMDCInAtOutcoupleGrating, out listIDNodesIncomingDirectionForOutcoupling);
                    
                        positionsAndEfficiencyDistributionOutcouplingLocal = new List<double[]>();
                        logDesignMessage("   Design of outcoupling grating started …");
                        performDesignForOutcouplingRegion(systemPositionsOutcoupleGrating, listIDNodesIncomingDirectionForOutcoupling, out positionsAndEfficiencyDistributionOutcouplingLocal);
                        logDesignMessage("   Design of outcoupling grating finished …");
                    }

                    positionsAndEfficiencyDistributionOutcoupling = positionsAndEfficiencyDistributionOutcouplingLocal;
                    positionsAndEfficiencyDistributionEPE = positionsAndEfficiencyDistributionEPELocal;

                }

                #endregion

                #region Write intermediate table, delete gratings and reset default efficiency

                // The table is written only once, after the whole direction has finished, so a
                // direction that throws leaves no CSV behind.
                if (!PathForIntermediateDataStorage.Equals(""))
                    VL_Files.WriteToLogFile(filePath, _loggingStringIntermediateInformation);
            }
            finally
            {
                // Restores the process-wide default of 0.1 after it was raised to 1 at the start of
                // this method, also when the design of this direction throws.
                GratingRegion.DefaultOrderEfficiencyRealGratings1DGratings = 0.1;
            }

            #endregion

            logDesignMessage("Design for current direction finished (" + (DateTime.Now - startTime).ToString() + ")");

            // The design lightpath may run with different accuracy settings during tracing. These
            // are restored from the base setup before it is returned for display.
            _lpdForDesignProgress.SamplingAccuracy = _lpdBaseForDesign.SamplingAccuracy;
            _lpdForDesignProgress.ChannelResolutionAccuracyForNonSequentialPathDetection = _lpdBaseForDesign.ChannelResolutionAccuracyForNonSequentialPathDetection;
            return _lpdForDesignProgress;
        }

        #endregion

        #region Event Declaration

        private void logDesignMessage(string loggingInfo)
        {
            // Every progress and error message of the design goes through this single path.
            // Without subscribers to NewLoggingMessage, the early-return reasons in Run ("No
            // Optical Setup specified." and the others) leave no visible trace.
            OnNewLoggingMessage(loggingInfo);
        }

        public event EventHandler NewLoggingMessage;
        protected virtual void OnNewLoggingMessage(object sender)
        {
            EventHandler handler = NewLoggingMessage;
            // The handler is copied to a local first so that a subscriber detaching between the
            // null check and the call cannot cause a null invocation. The message text is passed
            // as the sender argument, not as event data, so subscribers must cast sender to string
            // to read it.
            if (handler != null)
                handler(sender, EventArgs.Empty);
        }
        #endregion
    }
}
