using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using VirtualLabAPI.Core.GeometryDescription;
using VirtualLabAPI.Core.LightPath;
using VirtualLabAPI.Core.Numerics;
using VirtualLabAPI.Core.Propagation;

namespace VirtualLab.Design.Core.Lightguide
{
    /// <summary>
    /// Changes one parameter of a grating stack (e.g. the grating height) to the given value.
    /// </summary>
    /// <param name="stack">Stack to modify.</param>
    /// <param name="parameterValue">Value of the parameter.</param>
    public delegate void UpdateStackForParameter(ref OpticalStack stack, double parameterValue);

    public partial class WaveguideDesign
    {

        #region Design Parameters

        /// <summary>
        /// Index of the light guide component within the optical setup.
        /// </summary>
        public int IndexWaveGuideComponent;
        /// <summary>
        /// If true, the grating of the eye pupil expander (EPE) region is designed.
        /// </summary>
        public bool PerformOptimizationOfEPEGrating;
        /// <summary>
        /// If true, the grating of the outcoupling region is designed.
        /// </summary>
        public bool PerformOptimizationOfOutcouplingRegion;
        /// <summary>
        /// Index of the incoupling region: X is the one-based surface (boundary segment) number, Y the region key of its surface layout.
        /// </summary>
        public Vector SurfaceAndRegionIndexIncoupling;
        /// <summary>
        /// Index of the EPE region: X is the one-based surface (boundary segment) number, Y the region key of its surface layout.
        /// </summary>
        public Vector SurfaceAndRegionIndexEPE;
        /// <summary>
        /// If true, only the first parameter of the EPE grating stack is varied.
        /// </summary>
        public bool OptimizeOnlyOneParameterForGratings_EPE;
        /// <summary>
        /// Number of values of the first EPE grating parameter within <see cref="MinMaxGratingParameter1_EPE"/>.
        /// </summary>
        public int NumberStepsGratingParameterVariationParameter1_EPE = 21;
        /// <summary>
        /// Number of values of the second EPE grating parameter within <see cref="MinMaxGratingParameter2_EPE"/>.
        /// </summary>
        public int NumberStepsGratingParameterVariationParameter2_EPE = 21;
        /// <summary>
        /// Minimum (X) and maximum (Y) of the first EPE grating parameter.
        /// </summary>
        public VectorD MinMaxGratingParameter1_EPE;
        /// <summary>
        /// Minimum (X) and maximum (Y) of the second EPE grating parameter.
        /// </summary>
        public VectorD MinMaxGratingParameter2_EPE;
        /// <summary>
        /// Name of the first varied EPE grating parameter (for logging).
        /// </summary>
        public string NameOfModifiedParameter1_EPE = "";
        /// <summary>
        /// Physical property of the first varied EPE grating parameter.
        /// </summary>
        public PhysicalProperty PropertyModifiedParameter1_EPE;
        /// <summary>
        /// Name of the second varied EPE grating parameter (for logging).
        /// </summary>
        public string NameOfModifiedParameter2_EPE = "";
        /// <summary>
        /// Physical property of the second varied EPE grating parameter.
        /// </summary>
        public PhysicalProperty PropertyModifiedParameter2_EPE;
        /// <summary>
        /// Number of values of the first outcoupling grating parameter within <see cref="MinMaxGratingParameter1_Out"/>.
        /// </summary>
        public int NumberStepsGratingParameterVariationParameter1_Out = 21;
        /// <summary>
        /// Number of values of the second outcoupling grating parameter within <see cref="MinMaxGratingParameter2_Out"/>.
        /// </summary>
        public int NumberStepsGratingParameterVariationParameter2_Out = 21;
        /// <summary>
        /// Minimum (X) and maximum (Y) of the first outcoupling grating parameter.
        /// </summary>
        public VectorD MinMaxGratingParameter1_Out;
        /// <summary>
        /// Minimum (X) and maximum (Y) of the second outcoupling grating parameter.
        /// </summary>
        public VectorD MinMaxGratingParameter2_Out;
        /// <summary>
        /// Design directions (angles in x and y, in degrees).
        /// </summary>
        public VectorD[] ListDesignDirections = new VectorD[0];
        /// <summary>
        /// Desired outcoupling efficiency (part of the source power) of each outcoupling position, one value per design direction.
        /// </summary>
        public double[] DesiredOutcouplingEfficiency = new double[0];
        /// <summary>
        /// If true, the designed optical setup of each direction is shown.
        /// </summary>
        public bool ShowDesignedLPDs;
        /// <summary>
        /// Total efficiency that the EPE deflects towards the outcoupling region, shared by its deflecting positions.
        /// </summary>
        public double DesiredEPEEfficiency = 0.8;
        /// <summary>
        /// Folder in which the Rayleigh matrices of the parameter sweeps are cached. An empty path disables caching.
        /// </summary>
        public string CachingPathForRayleighMatrices = "";
        /// <summary>
        /// If true, the efficiencies (ideal gratings) or grating parameters (real gratings) of all directions are shown as an equidistant (nearest-neighbour) distribution over each designed region.
        /// </summary>
        public bool ShowEquidistantDistributionOfEfficienciesOrGratingParameter = true;
        /// <summary>
        /// Number of sampling points of the equidistant distribution of efficiencies or grating parameters.
        /// </summary>
        public Vector SamplingPointsEquidistiantDistributionEffOrGrating = new Vector(101, 101);
        /// <summary>
        /// Weight of the stray light (light in neither evaluated order) against the distance to the desired efficiency when a grating parameter is selected.
        /// </summary>
        public double WeightFactorForStrayLight = 0.1;
        /// <summary>
        /// Part of the range of the first grating parameter by which the parameter may differ from that of the nearest designed position at <see cref="ReferenceDistanceForRestrictionValue"/>; 1 or more means no restriction.
        /// </summary>
        public double GratingParameterRestrictionValue = 0.5;
        /// <summary>
        /// As <see cref="GratingParameterRestrictionValue"/>, for the second grating parameter.
        /// </summary>
        public double GratingParameter2RestrictionValue = 0.5;
        /// <summary>
        /// Distance between positions (in meters) at which the restriction values apply in full.
        /// </summary>
        public double ReferenceDistanceForRestrictionValue = 10e-3;
        /// <summary>
        /// If true, footprint fluxes are summed over the ray nodes; otherwise over an equidistant sampling of the footprint.
        /// </summary>
        public bool PerformFluxEvaluationForNonEquidistantData = true;

        #endregion

        #region Internal Design Variables

        /// <summary>
        /// Label of the incoupling surface (set within <see cref="Run"/>).
        /// </summary>
        private string nameBoundaryIncoupling;
        /// <summary>
        /// Label of the outcoupling surface (set within <see cref="Run"/>).
        /// </summary>
        private string nameBoundaryOutcoupling;
        /// <summary>
        /// Label of the EPE surface (set within <see cref="Run"/>).
        /// </summary>
        private string nameBoundaryEPE;
        /// <summary>
        /// Designed positions with efficiencies or grating parameters of the outcoupling region, for all directions designed so far.
        /// </summary>
        private List<double[]> _positionsAndEfficiencyDistributionOutcouplingAll = new List<double[]>();
        /// <summary>
        /// Designed positions with efficiencies or grating parameters of the EPE region, for all directions designed so far.
        /// </summary>
        private List<double[]> _positionsAndEfficiencyDistributionEPEAll = new List<double[]>();
        /// <summary>
        /// Flux of the source field for footprint evaluation; NaN until it is computed.
        /// </summary>
        private double _fluxSourceField = double.NaN;
        /// <summary>
        /// Tolerance (positions in meters, directions and slopes unitless) for collecting positions on one line of propagation.
        /// </summary>
        private double _directionAndPositionToleranceToModeWays = 1e-6;
        /// <summary>
        /// Largest distance (in meters) between a requested position and the mesh data found for it.
        /// </summary>
        private const double _positionToleranceForNodeSearch = 1e-6;
        /// <summary>
        /// Wavelength of the design (the wavelength of the plane wave source of the optical setup).
        /// </summary>
        private double _designWavelength
        {
            get { return (_lpdBaseForDesign[0] as LightSourceWrapperNew).LightSourceOPS.Wavelength; }
        }

        #endregion

        #region Simulation and Mesh Data

        /// <summary>
        /// Traces the current design setup and returns its light path tree.
        /// </summary>
        private GeometryLightPathTree performLPDSimulation()
        {
            RayTracingSupportFunction.RayTracingTreeAlgorithm2DNonSequential(_lpdForDesignProgress, PropagationEngine.PT_SCALAR, logger: null, out List<GeometryLightPathTree> resultingTrees, calcOpticalPath: true, cancellationTokenSource: _cancellationTokenSource);
            return resultingTrees[0];
        }

        /// <summary>
        /// Traces the current design setup and returns the mesh data arriving at the given position of the region (null if no light arrives there).
        /// </summary>
        private MeshDataContainer performLPDSimulationAndReadMDCAtSpecificNode(Vector3D position, TypeOfGratingRegion typeOfGratingRegion)
        {
            return readMDCAtSpecificNode(performLPDSimulation(), position, typeOfGratingRegion);
        }

        /// <summary>
        /// Returns the mesh data arriving at the region whose chief ray lies closest to the position (in the surface plane), or null if none lies within the tolerance.
        /// </summary>
        private MeshDataContainer readMDCAtSpecificNode(GeometryLightPathTree tree, Vector3D position, TypeOfGratingRegion typeOfGratingRegion)
        {
            MeshDataContainer result = null;
            double minDistance = _positionToleranceForNodeSearch;
            foreach (GeometryLightPathTreeNode node in tree.Nodes)
            {
                if (!isNodeInRegion(node, typeOfGratingRegion))
                    continue;
                Vector3D nodePosition = node.IncidentField.GetMesh().GetNodePosition(node.IncidentField.IndexChiefRay);
                double distance = (new VectorD(nodePosition.X, nodePosition.Y) - new VectorD(position.X, position.Y)).Abs();
                if (distance <= minDistance)
                {
                    minDistance = distance;
                    result = node.IncidentField;
                }
            }
            return result;
        }

        /// <summary>
        /// Reads the source field and the mesh data arriving at the incoupling, outcoupling and EPE regions from the traced tree.
        /// </summary>
        private void readMDCDataFromTree(GeometryLightPathTree tree)
        {
            _mdcSource = tree.SourceField;
            _refractiveIndexAtSource = tree.SourceRefractiveIndex;
            _listMDCInAtIncoupleGrating = new List<MeshDataContainer>();
            _listMDCInAtOutcoupleGrating = new List<MeshDataContainer>();
            _listMDCInAtEPEGrating = new List<MeshDataContainer>();
            _listIDNodesIncoupling = new List<int>();
            _listIDNodesOutcoupling = new List<int>();
            _listIDNodesEPE = new List<int>();
            _listEPEDeflectionFlag = new List<bool>();
            foreach (GeometryLightPathTreeNode node in tree.Nodes)
            {
                if (isNodeInRegion(node, TypeOfGratingRegion.IncouplingRegion))
                {
                    _listMDCInAtIncoupleGrating.Add(node.IncidentField);
                    _listIDNodesIncoupling.Add(node.Id);
                }
                else if (isNodeInRegion(node, TypeOfGratingRegion.OutcouplingRegion))
                {
                    _listMDCInAtOutcoupleGrating.Add(node.IncidentField);
                    _listIDNodesOutcoupling.Add(node.Id);
                }
                else if (isNodeInRegion(node, TypeOfGratingRegion.EPERegion))
                {
                    _listMDCInAtEPEGrating.Add(node.IncidentField);
                    _listIDNodesEPE.Add(node.Id);
                    // Light that has not yet left an EPE position by a nonzero order is deflected here.
                    bool deflectedBefore = false;
                    for (GeometryLightPathTreeNode child = node, parent = tree.GetNode(node.ParentId); parent != null; child = parent, parent = tree.GetNode(parent.ParentId))
                    {
                        if (child.OrderFromParent != 0 && isNodeInRegion(parent, TypeOfGratingRegion.EPERegion))
                            deflectedBefore = true;
                    }
                    _listEPEDeflectionFlag.Add(!deflectedBefore);
                }
            }
            if (_listMDCInAtIncoupleGrating.Count == 0)
                throw new ArgumentException("No light reaches the incoupling region.");
        }

        /// <summary>
        /// True if the interaction lies on the surface of the region and inside the region's outline (the segments of a split region included).
        /// </summary>
        private bool isNodeInRegion(GeometryLightPathTreeNode node, TypeOfGratingRegion typeOfGratingRegion)
        {
            Vector surfaceAndRegion;
            GratingRegion region;
            switch (typeOfGratingRegion)
            {
                case TypeOfGratingRegion.IncouplingRegion:
                    surfaceAndRegion = SurfaceAndRegionIndexIncoupling;
                    region = _regionIncoupling;
                    break;
                case TypeOfGratingRegion.OutcouplingRegion:
                    surfaceAndRegion = SurfaceAndRegionIndexOutcoupling;
                    region = _regionOutcoupling;
                    break;
                default:
                    surfaceAndRegion = SurfaceAndRegionIndexEPE;
                    region = (!Design1DEPE && PerformOptimizationOfEPEGrating) ? _regionEPE : null;
                    break;
            }
            if (region == null || node.SegmentIndex != surfaceAndRegion.X - 1)
                return false;
            Vector3D position = node.IncidentField.GetMesh().GetNodePosition(node.IncidentField.IndexChiefRay);
            return region.IsInsideSurfaceRegion(new VectorD(position.X, position.Y));
        }

        #endregion

        #region Rayleigh Matrices

        /// <summary>
        /// Sweeps the one or two varied stack parameters of the region over their ranges and returns, for each order, the Rayleigh
        /// matrices (subsets Rxx, Rxy, Ryx, Ryy; a DataArray1D over parameter 1, or a DataArray2D over parameters 1 and 2).
        /// </summary>
        /// <param name="regionToEvaluate">Grating region whose stack is varied.</param>
        /// <param name="typeOfGratingRegion">Region type (selects the parameter ranges and stack modifications).</param>
        /// <param name="segment">Boundary segment of the region.</param>
        /// <param name="directionIn">Incident direction (surface coordinate system).</param>
        /// <param name="position">Position on the surface.</param>
        /// <param name="wavelength">Wavelength.</param>
        /// <param name="listOrderChannelConfig">Incident and output z directions of each order.</param>
        /// <param name="listOrderNumbers">Order numbers.</param>
        /// <param name="rotationSurfaceToGratingCS">Rotation from the surface into the grating coordinate system.</param>
        /// <param name="orderDirections">Direction of each order (surface coordinate system).</param>
        /// <param name="refractiveIndicesInOut">Refractive indices on the incident (X) and output (Y) side of each order.</param>
        private DataArrayBase[] calculateRayleighMatrixVariationForRegionAndDirection(GratingRegion regionToEvaluate, TypeOfGratingRegion typeOfGratingRegion,
            BoundarySegmentOfOpticalInterface segment, Vector3D directionIn, Vector3D position, double wavelength, List<VectorB> listOrderChannelConfig,
            List<int> listOrderNumbers, out Quaternion rotationSurfaceToGratingCS, out List<Vector3D> orderDirections, out List<VectorD> refractiveIndicesInOut)
        {
            bool outcoupling = typeOfGratingRegion == TypeOfGratingRegion.OutcouplingRegion;
            bool onlyOneParameter = outcoupling ? OptimizeOnlyOneParameterForGratings_Out : OptimizeOnlyOneParameterForGratings_EPE;
            int steps1 = Math.Max(1, outcoupling ? NumberStepsGratingParameterVariationParameter1_Out : NumberStepsGratingParameterVariationParameter1_EPE);
            int steps2 = onlyOneParameter ? 1 : Math.Max(1, outcoupling ? NumberStepsGratingParameterVariationParameter2_Out : NumberStepsGratingParameterVariationParameter2_EPE);
            VectorD range1 = outcoupling ? MinMaxGratingParameter1_Out : MinMaxGratingParameter1_EPE;
            VectorD range2 = outcoupling ? MinMaxGratingParameter2_Out : MinMaxGratingParameter2_EPE;
            UpdateStackForParameter modification1 = outcoupling ? DelegateForStackModificationParameter1_Out : DelegateForStackModificationParameter1_EPE;
            UpdateStackForParameter modification2 = outcoupling ? DelegateForStackModificationParameter2_Out : DelegateForStackModificationParameter2_EPE;
            double step1 = steps1 > 1 ? (range1.Y - range1.X) / (steps1 - 1) : 1;
            double step2 = steps2 > 1 ? (range2.Y - range2.X) / (steps2 - 1) : 1;

            rotationSurfaceToGratingCS = new Quaternion(Vector3D.UnitVectorZ, -regionToEvaluate.OrientationAngle);
            orderDirections = new List<Vector3D>();
            refractiveIndicesInOut = new List<VectorD>();
            Geometry geometry = _waveguideLPEForDesignProgress.GeometryOfComponent;
            double nInFront = geometry.MediaList[segment.MediumInFront].GetRealRefractiveIndex(position, wavelength);
            double nBehind = geometry.MediaList[segment.MediumBehind].GetRealRefractiveIndex(position, wavelength);
            for (int k = 0; k < listOrderChannelConfig.Count; k++)
            {
                double nIn = listOrderChannelConfig[k].X ? nInFront : nBehind;
                double nOut = listOrderChannelConfig[k].Y ? nBehind : nInFront;
                Vector3D direction = RayTracingSupportFunction.DiffractedDirection(directionIn, nIn, nOut, listOrderChannelConfig[k].Y, listOrderNumbers[k], regionToEvaluate.Period.X, regionToEvaluate.OrientationAngle, wavelength);
                if (direction.IsUndefined)
                    throw new ArgumentException("Order " + listOrderNumbers[k] + " of the " + enumDescriptionText(typeOfGratingRegion) + " does not propagate.");
                orderDirections.Add(direction);
                refractiveIndicesInOut.Add(new VectorD(nIn, nOut));
            }

            // Rayleigh coefficients [order][parameter 1 index, parameter 2 index] from the cache or from the stack.
            double[][,] coefficients = readRayleighCoefficientsFromCache(regionToEvaluate, typeOfGratingRegion, directionIn, wavelength, listOrderNumbers, steps1, steps2, range1, range2);
            if (coefficients == null)
            {
                coefficients = new double[listOrderChannelConfig.Count][,];
                for (int k = 0; k < listOrderChannelConfig.Count; k++)
                    coefficients[k] = new double[steps1, steps2];
                for (int i1 = 0; i1 < steps1; i1++)
                {
                    for (int i2 = 0; i2 < steps2; i2++)
                    {
                        if (_cancellationTokenSource != null && _cancellationTokenSource.IsCancellationRequested)
                            throw new OperationCanceledException();
                        OpticalStack stack = regionToEvaluate.GratingStack.Clone();
                        modification1(ref stack, range1.X + i1 * step1);
                        if (!onlyOneParameter)
                            modification2(ref stack, range2.X + i2 * step2);
                        for (int k = 0; k < listOrderChannelConfig.Count; k++)
                        {
                            double efficiency = ThinElementGratingEstimate.OrderEfficiency(stack, listOrderNumbers[k], wavelength, refractiveIndicesInOut[k].X, refractiveIndicesInOut[k].Y);
                            coefficients[k][i1, i2] = RayTracingSupportFunction.RayleighAmplitudeForEfficiency(efficiency, directionIn, refractiveIndicesInOut[k].X, orderDirections[k], refractiveIndicesInOut[k].Y);
                        }
                    }
                }
                writeRayleighCoefficientsToCache(coefficients, regionToEvaluate, typeOfGratingRegion, directionIn, wavelength, listOrderNumbers, steps1, steps2, range1, range2);
            }

            string parameterName1 = outcoupling ? NameOfModifiedParameter1_Out : NameOfModifiedParameter1_EPE;
            string parameterName2 = outcoupling ? NameOfModifiedParameter2_Out : NameOfModifiedParameter2_EPE;
            PhysicalProperty property1 = outcoupling ? PropertyModifiedParameter1_Out : PropertyModifiedParameter1_EPE;
            PhysicalProperty property2 = outcoupling ? PropertyModifiedParameter2_Out : PropertyModifiedParameter2_EPE;
            PhysicalProperty[] properties = { PhysicalProperty.NoUnit, PhysicalProperty.NoUnit, PhysicalProperty.NoUnit, PhysicalProperty.NoUnit };
            string[] names = { "Rxx", "Rxy", "Ryx", "Ryy" };
            DataArrayBase[] result = new DataArrayBase[listOrderChannelConfig.Count];
            for (int k = 0; k < listOrderChannelConfig.Count; k++)
            {
                ComplexField[] entries = new ComplexField[4];
                for (int e = 0; e < 4; e++)
                {
                    entries[e] = new ComplexField(new Vector(steps1, steps2));
                    // Only the diagonal entries are nonzero: the estimate treats both polarisations alike.
                    if (e == 0 || e == 3)
                    {
                        for (int i1 = 0; i1 < steps1; i1++)
                            for (int i2 = 0; i2 < steps2; i2++)
                                entries[e][i1, i2] = new Complex(coefficients[k][i1, i2]);
                    }
                }
                if (onlyOneParameter)
                    result[k] = new DataArray1D(new ComplexField1DArray(entries), properties, names, step1, range1.X, property1, parameterName1, null, InterpolationMethod.Linear);
                else
                    result[k] = new DataArray2D(new ComplexFieldArray(entries), properties, names, step1, range1.X, property1, parameterName1, step2, range2.X, property2, parameterName2);
            }
            return result;
        }

        /// <summary>
        /// Name of the cache file for a sweep, or null if caching is disabled. The name holds a hash of the sweep's inputs.
        /// </summary>
        private string rayleighCacheFileName(GratingRegion region, TypeOfGratingRegion typeOfGratingRegion, Vector3D directionIn, double wavelength, List<int> listOrderNumbers, int steps1, int steps2, VectorD range1, VectorD range2)
        {
            if (string.IsNullOrEmpty(CachingPathForRayleighMatrices))
                return null;
            string key = string.Join(";", typeOfGratingRegion, region.Period.X.ToString("R"), region.OrientationAngle.ToString("R"), directionIn.X.ToString("R"), directionIn.Y.ToString("R"), directionIn.Z.ToString("R"),
                wavelength.ToString("R"), string.Join(",", listOrderNumbers), steps1, steps2, range1.X.ToString("R"), range1.Y.ToString("R"), range2.X.ToString("R"), range2.Y.ToString("R"),
                typeOfGratingRegion == TypeOfGratingRegion.OutcouplingRegion ? NameOfModifiedParameter1_Out + NameOfModifiedParameter2_Out : NameOfModifiedParameter1_EPE + NameOfModifiedParameter2_EPE,
                string.Join(",", region.GratingStack.Interfaces.Select(im => im.Interface.GetType().Name + im.Distance.ToString("R"))));
            using (System.Security.Cryptography.SHA1 sha = System.Security.Cryptography.SHA1.Create())
            {
                string hash = BitConverter.ToString(sha.ComputeHash(System.Text.Encoding.UTF8.GetBytes(key))).Replace("-", "");
                return Path.Combine(CachingPathForRayleighMatrices, "RayleighMatrices_" + hash + ".txt");
            }
        }

        private double[][,] readRayleighCoefficientsFromCache(GratingRegion region, TypeOfGratingRegion typeOfGratingRegion, Vector3D directionIn, double wavelength, List<int> listOrderNumbers, int steps1, int steps2, VectorD range1, VectorD range2)
        {
            string fileName = rayleighCacheFileName(region, typeOfGratingRegion, directionIn, wavelength, listOrderNumbers, steps1, steps2, range1, range2);
            if (fileName == null || !File.Exists(fileName))
                return null;
            double[] values = File.ReadAllText(fileName).Split(new[] { ';' }, StringSplitOptions.RemoveEmptyEntries).Select(v => double.Parse(v, System.Globalization.CultureInfo.InvariantCulture)).ToArray();
            if (values.Length != listOrderNumbers.Count * steps1 * steps2)
                return null;
            double[][,] coefficients = new double[listOrderNumbers.Count][,];
            for (int k = 0, n = 0; k < listOrderNumbers.Count; k++)
            {
                coefficients[k] = new double[steps1, steps2];
                for (int i1 = 0; i1 < steps1; i1++)
                    for (int i2 = 0; i2 < steps2; i2++)
                        coefficients[k][i1, i2] = values[n++];
            }
            logDesignMessage("      Rayleigh matrices read from cache " + fileName);
            return coefficients;
        }

        private void writeRayleighCoefficientsToCache(double[][,] coefficients, GratingRegion region, TypeOfGratingRegion typeOfGratingRegion, Vector3D directionIn, double wavelength, List<int> listOrderNumbers, int steps1, int steps2, VectorD range1, VectorD range2)
        {
            string fileName = rayleighCacheFileName(region, typeOfGratingRegion, directionIn, wavelength, listOrderNumbers, steps1, steps2, range1, range2);
            if (fileName == null)
                return;
            Directory.CreateDirectory(CachingPathForRayleighMatrices);
            File.WriteAllText(fileName, string.Join(";", coefficients.SelectMany(c => c.Cast<double>()).Select(v => v.ToString("R", System.Globalization.CultureInfo.InvariantCulture))));
        }

        private static string enumDescriptionText(TypeOfGratingRegion typeOfGratingRegion)
        {
            return VirtualLabAPI.Core.BasicFunctions.EnumDescription.GetDescription(typeOfGratingRegion);
        }

        #endregion
    }
}
