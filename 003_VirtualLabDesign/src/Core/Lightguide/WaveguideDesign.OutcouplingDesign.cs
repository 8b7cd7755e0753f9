/*
 * Designs the gratings of a waveguide's outcoupling region point by point along sorted paths, and
 * returns one numeric record per processed position. With ideal gratings, it works out the
 * first-order efficiency each position needs to meet the target efficiency. The incoming
 * efficiency is either simulated once per path and then reduced step by step, or simulated again
 * at every position after the results so far are written back. With real gratings, it computes
 * Rayleigh matrices and runs one light path simulation per step index, shared by all paths. It
 * picks grating parameters from the efficiency arrays, writes them into the region, and builds
 * intermediate records and a uniformity summary. Both modes read shared fields (cancellation
 * source, target efficiency, source field, refractive indices), and the path at index i of the
 * position list must match the path at index i of the index list.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using VirtualLabAPI.Core.Common;
using VirtualLabAPI.Core.GeometryDescription;
using VirtualLabAPI.Core.LightPath;
using VirtualLabAPI.Core.Materials;
using VirtualLabAPI.Core.Numerics;
using VirtualLabAPI.Core.OpticalSystems;
using VirtualLabAPI.Core.Propagation;
using VirtualLabAPI.Core.SupportFunctions;

namespace VirtualLab.Design.Core.Lightguide
{
    public partial class WaveguideDesign
    {
        /// <summary>
        /// Speichert die Indices für die zu optimierenden Gratings (Oberfläche, Region)
        /// </summary>
        public Vector SurfaceAndRegionIndexOutcoupling;

        /// <summary>
        /// When true, only the first grating parameter is chosen: real-grating records then hold
        /// three values instead of four, and the log text and record columns leave out the second
        /// parameter.
        /// </summary>
        public bool OptimizeOnlyOneParameterForGratings_Out;
        /// <summary>
        /// Names and units of the modified parameters are used only to label log output and to
        /// format record columns; they do not affect which parameters are selected.
        /// </summary>
        public string NameOfModifiedParameter1_Out;
        public PhysicalProperty PropertyModifiedParameter1_Out;
        public string NameOfModifiedParameter2_Out;
        public PhysicalProperty PropertyModifiedParameter2_Out;
        /// <summary>
        /// An empty string turns off building the per-point records in real-grating mode. The check
        /// calls Equals on this field, so it must not be null.
        /// </summary>
        public string PathForIntermediateDataStorage = "";
        /// <summary>
        /// In ideal-grating mode, true means every position gets its own simulation after the
        /// results so far are written back; false means one simulation at the first position of
        /// each path, with later efficiencies derived by multiplication.
        /// </summary>
        public bool UseFullFootStepInformationForDesign;
        /// <summary>
        /// Text that only grows: per-point records, then the closing summary, each appended in
        /// processing order.
        /// </summary>
        private string _loggingStringIntermediateInformation;
        private double _refractiveIndexInputEPE;
        /// <summary>
        /// Refractive index on the source side, passed to calculateEfficiency together with
        /// _mdcSource whenever an incoming efficiency is computed.
        /// </summary>
        private double _refractiveIndexAtSource;
        /// <summary>
        /// Static, so it is shared by every instance; when true, the zero-order and first-order
        /// efficiency arrays of each real-grating point are shown as documents.
        /// </summary>
        public static bool ShowEfficiencyCurvesDuringOptimization = false;

        /// <summary>
        /// Fills refListPosAndEff and, depending on the mode, writes efficiencies or chosen
        /// structure parameters into the design. Ideal mode gives entries [x, y, zero-order
        /// efficiency, first-order efficiency]; real mode gives [x, y, parameter 1] or [x, y,
        /// parameter 1, parameter 2]. Cancellation throws OperationCanceledException instead of
        /// returning a partial list.
        /// </summary>
        private void performDesignForOutcouplingRegion(List<List<Vector3D>> listSortedOutcouplingPositions, List<List<int>> listSortedMDCIndices, out List<double[]> refListPosAndEff)
        {
            refListPosAndEff = new List<double[]>();
            if (!_designForRealGratingsOutCoupling)
            {
                double currentMinEfficiency = double.MaxValue;
                double currentMaxEfficiency = double.MinValue;
                // Prefills one entry per position with 1.0 placeholders in flattened path order.
                // In full-footstep mode, the complete list is converted and written back after
                // every step, so positions not yet reached still hold 1.0 at that point.
                for (int j = 0; j < listSortedOutcouplingPositions.Count; j++)
                {
                    for (int k = 0; k < listSortedOutcouplingPositions[j].Count; k++)
                    {
                        double[] entry = new double[4];
                        entry[0] = listSortedOutcouplingPositions[j][k].X;
                        entry[1] = listSortedOutcouplingPositions[j][k].Y;
                        entry[2] = 1.0;
                        entry[3] = 1.0;
                        refListPosAndEff.Add(entry);
                    }
                }
                // indexCounter walks the flattened list in the same path-then-step order used to
                // prefill it; if the index list has fewer paths than the position list, the
                // trailing entries keep their placeholder values.
                int indexCounter = 0;
                for (int i = 0; i < listSortedMDCIndices.Count; i++)
                {
                    if (_cancellationTokenSource.IsCancellationRequested)
                    {
                        throw new OperationCanceledException();
                    }
                    logDesignMessage("      Path #" + (i + 1) + " of " + listSortedMDCIndices.Count);
                    List<Vector3D> listSortedIN_PositionsCurrentPath = listSortedOutcouplingPositions[i];
                    double currentEfficiencyZeroOrder = 0.0;
                    // The path must contain at least one position here, since element 0 is read
                    // for the single simulation.
                    if (!UseFullFootStepInformationForDesign)
                    {
                        MeshDataContainer mdcAtPoint = this.performLPDSimulationAndReadMDCAtSpecificNode(listSortedIN_PositionsCurrentPath[0], TypeOfGratingRegion.OutcouplingRegion);
                        currentEfficiencyZeroOrder = calculateEfficiency(_mdcSource, _refractiveIndexAtSource, mdcAtPoint, _refractiveIndexInputOutcoupling);
                    }
                    // Without full footstep information, the incoming efficiency shrinks by the
                    // zero-order share at each step. Example with target 0.1 and start 0.5: step 1
                    // needs 0.2 and keeps 0.8, so step 2 sees 0.4 and needs 0.25, so step 3 sees
                    // 0.3 and needs about 0.333.
                    for (int j = 0; j < listSortedIN_PositionsCurrentPath.Count; j++)
                    {
                        if (UseFullFootStepInformationForDesign)
                        {
                            MeshDataContainer mdcAtPoint = this.performLPDSimulationAndReadMDCAtSpecificNode(listSortedIN_PositionsCurrentPath[j], TypeOfGratingRegion.OutcouplingRegion);
                            // A null field at the node gives an incoming efficiency of 0; with a
                            // positive target, the division below then yields infinity, and the
                            // clamp sets it to 1.
                            if (mdcAtPoint == null)
                            {
                                currentEfficiencyZeroOrder = 0.0;
                            }
                            else
                            {
                                currentEfficiencyZeroOrder = calculateEfficiency(_mdcSource, _refractiveIndexAtSource, mdcAtPoint, _refractiveIndexInputOutcoupling);
                            }
                        }
                        refListPosAndEff[indexCounter][0] = listSortedIN_PositionsCurrentPath[j].X;
                        refListPosAndEff[indexCounter][1] = listSortedIN_PositionsCurrentPath[j].Y;
                        // The first-order share is the target divided by the incoming efficiency,
                        // so that incoming times share equals the target; 0/0 yields NaN, which
                        // the check below also catches.
                        double efficiencyPlusOneOrder = _currentTargetEfficiency / currentEfficiencyZeroOrder;
                        if ((efficiencyPlusOneOrder > 1.0) || double.IsNaN(efficiencyPlusOneOrder))
                        {
                            logDesignMessage("      WARNING: Ideal grating efficiency of over 100\u200A\u200A% necessary to reach desired outcoupling efficiency. You may adapt the design parameters.");
                            efficiencyPlusOneOrder = 1.0;
                        }
                        // The two orders are treated as summing to 1: what is not outcoupled stays
                        // in the zero order and travels on.
                        double efficiencyZeroOrder = 1.0 - efficiencyPlusOneOrder;
                        refListPosAndEff[indexCounter][2] = efficiencyZeroOrder;
                        refListPosAndEff[indexCounter][3] = efficiencyPlusOneOrder;
                        double efficiencyCurrentOutcoupling = currentEfficiencyZeroOrder * efficiencyPlusOneOrder;
                        currentMinEfficiency = Math.Min(currentMinEfficiency, efficiencyCurrentOutcoupling);
                        currentMaxEfficiency = Math.Max(currentMaxEfficiency, efficiencyCurrentOutcoupling);
                        // Cancellation is checked per path and again per step, so long paths can
                        // still be stopped between positions.
                        if (_cancellationTokenSource.IsCancellationRequested)
                        {
                            throw new OperationCanceledException();
                        }
                        logDesignMessage("      Step #" + (j + 1) + " of " + listSortedIN_PositionsCurrentPath.Count + "\t=>\tEfficiency In = " + PhysicalUnits.FormatPhysicalUnit(currentEfficiencyZeroOrder, PhysicalProperty.RelativeQuantity) + "\tEfficiency Out = " + PhysicalUnits.FormatPhysicalUnit(efficiencyPlusOneOrder, PhysicalProperty.RelativeQuantity) + "\tEfficiency Zeroth Order = " + PhysicalUnits.FormatPhysicalUnit(efficiencyZeroOrder, PhysicalProperty.RelativeQuantity));
                        if (!UseFullFootStepInformationForDesign)
                        {
                            currentEfficiencyZeroOrder *= efficiencyZeroOrder;
                        }
                        else
                        {
                            // The whole list, placeholders included, is converted to a 2D array
                            // and written to the general parameters before the next position is
                            // simulated.
                            double[,] efficiencyValuesArray = convertListOfPositionsAndEfficienciesInto2DArray(refListPosAndEff);
                            SetEfficiencyValuesToGeneralParameters(efficiencyValuesArray, TypeOfGratingRegion.OutcouplingRegion);
                        }
                        indexCounter++;
                    }
                }
            }
            else
            {
                // The outcoupling surface index stored in X is one-based, hence the subtraction
                // when reading the boundary segment list.
                BoundarySegmentOfOpticalInterface segment = _waveguideLPEForDesignProgress.GeometryOfComponent.ListOfBoundarySegments[this.SurfaceAndRegionIndexOutcoupling.X - 1];
                // Segments the region at the outcoupling positions; _lpdForDesignProgress is
                // passed by reference, so the simulation setup used later may be replaced by this
                // call.
                performSegmentationOfRegion(listSortedOutcouplingPositions, ref _lpdForDesignProgress, TypeOfGratingRegion.OutcouplingRegion);
                DataArrayBase[] RayleighMatrices = null;
                Quaternion qOutcoupling = Quaternion.Identity;
                List<Vector3D> outcouplingDirections = null;
                List<VectorD> refractiveIndicesInOut = null;
                int countMDC = 1;
                // For a plane interface, the Rayleigh matrices, rotation, directions and index
                // pairs are computed once, from the first path's chief ray and first position.
                // Otherwise RayleighMatrices stays null, and they are recomputed for every point
                // in the loop below.
                if (segment.Interface is PlaneInterface)
                {
                    // Requires that the first path has at least one index and one position.
                    MeshDataContainer mdcFirst = _listMDCInAtOutcoupleGrating[listSortedMDCIndices[0][0]];
                    Vector3D directionIN = mdcFirst.GetDirectionAtNodeData()[mdcFirst.IndexChiefRay];
                    RayleighMatrices = calculateRayleighMatrixVariationForRegionAndDirection(_regionOutcoupling, TypeOfGratingRegion.OutcouplingRegion, segment, directionIN, listSortedOutcouplingPositions[0][0], mdcFirst.Wavelength, _listOrderChannelConfigOutCoupling, _listOrderNumbersOutCoupling, out qOutcoupling, out outcouplingDirections, out refractiveIndicesInOut);
                    if (ShowRayleighCoefficientCurvesDuringOptimization)
                    {
                        Globals.DataDisplay.ShowDocument(RayleighMatrices[0], "Rayleigh Coefficients (Outcoupling Zeroth Order)");
                        Globals.DataDisplay.ShowDocument(RayleighMatrices[1], "Rayleigh Coefficients (Outcoupling First Order)");
                    }
                }
                List<double> listofEfficienciesLP = new List<double>();
                // Finds the longest path length, so the outer loop runs over step indices and
                // paths shorter than the current index are skipped.
                int maxPathCount = 0;
                for (int pathIndex = 0; pathIndex < listSortedOutcouplingPositions.Count; pathIndex++)
                {
                    maxPathCount = Math.Max(maxPathCount, listSortedOutcouplingPositions[pathIndex].Count);
                }
                for (int pointIndex = 0; pointIndex < maxPathCount; pointIndex++)
                {
                    if (_cancellationTokenSource.IsCancellationRequested)
                    {
                        throw new OperationCanceledException();
                    }
                    // One simulation per step index serves the same step of every path; it
                    // includes the parameters set for all earlier steps by
                    // SetOptimizedStructureParameterToRegion.
                    GeometryLightPathTree lightPathTree = performLPDSimulation();
                    for (int i = 0; i < listSortedMDCIndices.Count; i++)
                    {
                        Vector3D curOutcouplingPos;
                        // A path with fewer positions than pointIndex raises an index error here,
                        // and that path is skipped for this step.
                        try
                        {
                            curOutcouplingPos = listSortedOutcouplingPositions[i][pointIndex];
                        }
                        catch
                        {
                            continue;
                        }
                        // Direction and field are always taken from the first field data of path
                        // i, whatever the current step.
                        MeshDataContainer mdcLP = _listMDCInAtOutcoupleGrating[listSortedMDCIndices[i][0]];
                        Vector3D chiefRayDir = mdcLP.GetDirectionAtNodeData()[mdcLP.IndexChiefRay];
                        VectorC chiefRayFieldCoordinates = mdcLP.GetFieldAtNodeData()[mdcLP.IndexChiefRay];
                        DataArrayBase[] curRayleighMatrices = null;
                        if (RayleighMatrices != null)
                        {
                            curRayleighMatrices = RayleighMatrices;
                        }
                        else
                        {
                            // These out arguments overwrite qOutcoupling, outcouplingDirections
                            // and refractiveIndicesInOut, which the efficiency calls and the
                            // record block below depend on.
                            curRayleighMatrices = calculateRayleighMatrixVariationForRegionAndDirection(_regionOutcoupling, TypeOfGratingRegion.OutcouplingRegion, segment, chiefRayDir, curOutcouplingPos, mdcLP.Wavelength, _listOrderChannelConfigOutCoupling, _listOrderNumbersOutCoupling, out qOutcoupling, out outcouplingDirections, out refractiveIndicesInOut);
                            if (ShowRayleighCoefficientCurvesDuringOptimization)
                            {
                                Globals.DataDisplay.ShowDocument(curRayleighMatrices[0], "Rayleigh Coefficients (Outcoupling Zeroth Order)");
                                Globals.DataDisplay.ShowDocument(curRayleighMatrices[1], "Rayleigh Coefficients (Outcoupling First Order)");
                            }
                        }
                        // Index 0 holds the zero order and index 1 the first (outcoupling) order;
                        // any other count stops the design.
                        if (curRayleighMatrices.Length != 2)
                        {
                            throw new ArgumentException("For outcoupling more than two orders are handled. This is not expected.");
                        }
                        string pathDescr = "      Outcoupling Optimization of [Path #" + (i + 1) + " of " + listSortedMDCIndices.Count + "] ==> Outcouple Mode #" + (pointIndex + 1) + " of " + listSortedOutcouplingPositions[i].Count;
                        // Reads the field at this position from the simulation run for the current
                        // step, then turns it into an efficiency relative to the source.
                        MeshDataContainer outcouplingMDC1 = readMDCAtSpecificNode(lightPathTree, curOutcouplingPos, TypeOfGratingRegion.OutcouplingRegion);
                        double mdcInEfficiency = calculateEfficiency(_mdcSource, _refractiveIndexAtSource, outcouplingMDC1, _refractiveIndexInputOutcoupling);
                        // Converts the field into a ray bundle in a homogeneous medium with the
                        // outcoupling index, only to get the chief ray's field scaling matrix,
                        // which is used later in the record block.
                        RayBundleInformation rayBundleInformation = RayTracingSupportFunction.ConvertMDCToRayBundle(outcouplingMDC1, PropagationEngine.ABCD, new HomogeneousMedium(new StandardMaterial("Material Outcoupling", _refractiveIndexInputOutcoupling)), _mdcSource, false);
                        RayDistribution distribution = new RayDistribution(new List<double> { rayBundleInformation.Wavelength }, 1, new HomogeneousMedium(new StandardMaterial("Material Outcoupling", _refractiveIndexInputOutcoupling)), _coordinateSystemSurfaceOutcoupling);
                        distribution.AddCoherentMode(rayBundleInformation.Wavelength, 0, rayBundleInformation);
                        distribution.ResolveSmartHandlingOfFieldValues();
                        Matrix2x2C fieldScalingMatrix = distribution[rayBundleInformation.Wavelength, 0, 0][distribution[rayBundleInformation.Wavelength, 0, 0].IndexOfChiefRay].FieldScalingFactorMatrix;
                        // The boolean marks the zero-order call (true) versus the first-order call
                        // (false); the Y component of each refractive index pair is passed as that
                        // order's index.
                        DataArrayBase zeroOrderEfficiencyArray = calculateEfficienciesForOutcoupling_Flux(outcouplingMDC1, outcouplingDirections[0], mdcInEfficiency, true, curRayleighMatrices[0], refractiveIndicesInOut[0].Y);
                        DataArrayBase plusOneEfficiencyArray = calculateEfficienciesForOutcoupling_Flux(outcouplingMDC1, outcouplingDirections[1], mdcInEfficiency, false, curRayleighMatrices[1], refractiveIndicesInOut[1].Y);
                        if (ShowEfficiencyCurvesDuringOptimization)
                        {
                            Globals.DataDisplay.ShowDocument(zeroOrderEfficiencyArray, "Efficiency (Zeroth Order) of " + pathDescr);
                            Globals.DataDisplay.ShowDocument(plusOneEfficiencyArray, "Efficiency (First Order) of " + pathDescr);
                        }
                        // Three slots for one parameter and four for two; slots 0 and 1 hold the
                        // position and are filled now, and the parameters are filled at the end of
                        // the iteration.
                        double[] varyingElementsCurrent = new double[3];
                        if (!OptimizeOnlyOneParameterForGratings_Out)
                        {
                            varyingElementsCurrent = new double[4];
                        }
                        VectorD outcouplingPosition = new VectorD(curOutcouplingPos.X, curOutcouplingPos.Y);
                        varyingElementsCurrent[0] = outcouplingPosition.X;
                        varyingElementsCurrent[1] = outcouplingPosition.Y;
                        // The grating must diffract target divided by incoming into the first
                        // order. Example: target 0.05 and incoming 0.25 give 0.2; anything above 1
                        // is capped at 1.
                        double ideallyWantedDiffEfficiency = _currentTargetEfficiency / mdcInEfficiency;
                        if (ideallyWantedDiffEfficiency > 1.0)
                        {
                            logDesignMessage("         Grating efficiency of over 100\u200A\u200A% necessary to reach desired outcoupling efficiency. You may adapt the design parameters.");
                            ideallyWantedDiffEfficiency = 1.0;
                        }
                        // The selector gets both efficiency arrays, the wanted value, the current
                        // position and every record already added for earlier points.
                        Vector selectedGratingIndex = this.selectGratingEfficiencyByTargetValueWeightedStrayLight(plusOneEfficiencyArray, zeroOrderEfficiencyArray, ideallyWantedDiffEfficiency, refListPosAndEff, outcouplingPosition);
                        // Converts the selected array index into parameter values: X is the first
                        // parameter and Y the second.
                        VectorD optimizedParametersOutcoupling = getCoordinatesForDataPoint(plusOneEfficiencyArray, selectedGratingIndex);
                        double efficiencyOutcouplingOrder;
                        double efficiencyZerothOrder;
                        Matrix2x2C effectiveRayleighmatrixElementLP;
                        Matrix2x2C effectiveRayleighMatrixElementOC;
                        if (plusOneEfficiencyArray is DataArray1D)
                        {
                            // selectedGratingIndex holds indices into the efficiency arrays, read
                            // as long. The Rayleigh arrays are read at the same indices,
                            // so all these arrays must share one sampling grid.
                            efficiencyOutcouplingOrder = (plusOneEfficiencyArray as DataArray1D).Data[0][(long)selectedGratingIndex.X].Re;
                            efficiencyZerothOrder = (zeroOrderEfficiencyArray as DataArray1D).Data[0][(long)selectedGratingIndex.X].Re;
                            // LP matrix from the first-order Rayleigh array, OC matrix from the
                            // zero-order array; the four data channels are passed in the order the
                            // Matrix2x2C constructor takes them.
                            effectiveRayleighmatrixElementLP = new Matrix2x2C((curRayleighMatrices[1] as DataArray1D).Data[0][(long)selectedGratingIndex.X], (curRayleighMatrices[1] as DataArray1D).Data[1][(long)selectedGratingIndex.X], (curRayleighMatrices[1] as DataArray1D).Data[2][(long)selectedGratingIndex.X], (curRayleighMatrices[1] as DataArray1D).Data[3][(long)selectedGratingIndex.X]);
                            effectiveRayleighMatrixElementOC = new Matrix2x2C((curRayleighMatrices[0] as DataArray1D).Data[0][(long)selectedGratingIndex.X], (curRayleighMatrices[0] as DataArray1D).Data[1][(long)selectedGratingIndex.X], (curRayleighMatrices[0] as DataArray1D).Data[2][(long)selectedGratingIndex.X], (curRayleighMatrices[0] as DataArray1D).Data[3][(long)selectedGratingIndex.X]);
                        }
                        else
                        {
                            // For 2D arrays, both index components choose the sample, so the
                            // Rayleigh arrays must have the same two-dimensional layout as the
                            // efficiency arrays.
                            efficiencyOutcouplingOrder = (plusOneEfficiencyArray as DataArray2D).Data[0][(long)selectedGratingIndex.X, (long)selectedGratingIndex.Y].Re;
                            efficiencyZerothOrder = (zeroOrderEfficiencyArray as DataArray2D).Data[0][(long)selectedGratingIndex.X, (long)selectedGratingIndex.Y].Re;
                            effectiveRayleighmatrixElementLP = new Matrix2x2C((curRayleighMatrices[1] as DataArray2D).Data[0][(long)selectedGratingIndex.X, (long)selectedGratingIndex.Y], (curRayleighMatrices[1] as DataArray2D).Data[1][(long)selectedGratingIndex.X, (long)selectedGratingIndex.Y], (curRayleighMatrices[1] as DataArray2D).Data[2][(long)selectedGratingIndex.X, (long)selectedGratingIndex.Y], (curRayleighMatrices[1] as DataArray2D).Data[3][(long)selectedGratingIndex.X, (long)selectedGratingIndex.Y]);
                            effectiveRayleighMatrixElementOC = new Matrix2x2C((curRayleighMatrices[0] as DataArray2D).Data[0][(long)selectedGratingIndex.X, (long)selectedGratingIndex.Y], (curRayleighMatrices[0] as DataArray2D).Data[1][(long)selectedGratingIndex.X, (long)selectedGratingIndex.Y], (curRayleighMatrices[0] as DataArray2D).Data[2][(long)selectedGratingIndex.X, (long)selectedGratingIndex.Y], (curRayleighMatrices[0] as DataArray2D).Data[3][(long)selectedGratingIndex.X, (long)selectedGratingIndex.Y]);
                        }
                        // Stores incoming efficiency times the chosen first-order efficiency, the
                        // fraction outcoupled at this point; the uniformity summary is computed
                        // from these values.
                        listofEfficienciesLP.Add(mdcInEfficiency * efficiencyOutcouplingOrder);
                        if (!this.PathForIntermediateDataStorage.Equals(""))
                        {
                            double phiInAtLP = 0;
                            double thetaInAtLP = 0;
                            // Here the first ref argument is named phi; calls below pass theta
                            // first. In every record column, the second ref value is written
                            // before the first, so the column layout is the same for all three
                            // directions.
                            DirectionConversion.SphereAnglesFromVector(outcouplingMDC1.GetDirectionAtNodeData()[outcouplingMDC1.IndexChiefRay], ref phiInAtLP, ref thetaInAtLP);
                            Vector3C electricFieldVectorIn = calculate3DFieldVector(outcouplingMDC1);
                            double mdcOutEfficiency = calculateEfficiency(_mdcSource, _refractiveIndexAtSource, outcouplingMDC1, _refractiveIndexInputOutcoupling);
                            double thetaAtLPD = 0;
                            double phiAtLPD = 0;
                            DirectionConversion.SphereAnglesFromVector(outcouplingDirections[1], ref thetaAtLPD, ref phiAtLPD);
                            Vector3C electricFieldVectorInScattering;
                            // Works out the field scattered into the first order for the chosen
                            // grating, using the chief ray's scaling matrix, field and direction
                            // and the rotation from the Rayleigh step.
                            calculateEfficiencyAndRayleighMatrixForScatteredWave(fieldScalingMatrix, chiefRayFieldCoordinates, chiefRayDir, outcouplingDirections[1], qOutcoupling, curRayleighMatrices[1], selectedGratingIndex, refractiveIndicesInOut[1].X, refractiveIndicesInOut[1].Y, out electricFieldVectorInScattering);
                            // Scales the scattered field by the absolute ratio of z-components,
                            // outgoing over incoming. Example: 0.5 over 0.8 gives 0.625.
                            double zDirRatio = Math.Abs(outcouplingDirections[1].Z / chiefRayDir.Z);
                            electricFieldVectorInScattering *= (Complex)zDirRatio;
                            double thetaOutDiffractionChannelZero = 0;
                            double phiOutDiffractionChannelZero = 0;
                            DirectionConversion.SphereAnglesFromVector(outcouplingDirections[0], ref thetaOutDiffractionChannelZero, ref phiOutDiffractionChannelZero);
                            Vector3C electricFieldVectorOutRotation;
                            // The same computation for the zero order, with its own direction,
                            // Rayleigh array and refractive index pair.
                            calculateEfficiencyAndRayleighMatrixForScatteredWave(fieldScalingMatrix, chiefRayFieldCoordinates, chiefRayDir, outcouplingDirections[0], qOutcoupling, curRayleighMatrices[0], selectedGratingIndex, refractiveIndicesInOut[0].X, refractiveIndicesInOut[0].Y, out electricFieldVectorOutRotation);
                            double zDirRatioZero = Math.Abs(outcouplingDirections[0].Z / chiefRayDir.Z);
                            electricFieldVectorOutRotation *= (Complex)zDirRatioZero;
                            // This builds one semicolon-separated record per point. Semicolons
                            // inside formatted values become '|' and decimal points become ',', so
                            // the record keeps its column structure when a decimal comma is used.
                            // The second-parameter column is always present; it stays empty when
                            // only one parameter is optimized.
                            this._loggingStringIntermediateInformation += "Outcoupling #" + countMDC + ";" + PhysicalUnits.FormatVectorDOfPhysicalUnits(outcouplingPosition, PhysicalProperty.Distance).Replace(';', '|').Replace(".", ",") + ";" + PhysicalUnits.FormatVectorDOfPhysicalUnits(new VectorD(thetaInAtLP, phiInAtLP), PhysicalProperty.Angle).Replace(';', '|').Replace(".", ",") + ";" + PhysicalUnits.FormatVectorCOfPhysicalUnits(new VectorC(electricFieldVectorIn.X, electricFieldVectorIn.Y), PhysicalProperty.ElectricFieldStrength).Replace(';', '|').Replace(".", ",") + ";" + PhysicalUnits.FormatPhysicalUnit(mdcOutEfficiency, PhysicalProperty.RelativeQuantity).Replace(".", ",") + ";" + PhysicalUnits.FormatPhysicalUnit(optimizedParametersOutcoupling.X, this.PropertyModifiedParameter1_Out).Replace(".", ",") + ";" + (this.OptimizeOnlyOneParameterForGratings_Out ? ";" :
                                PhysicalUnits.FormatPhysicalUnit(optimizedParametersOutcoupling.Y, this.PropertyModifiedParameter2_Out).Replace(".", ",") + ";") + effectiveRayleighmatrixElementLP.ToString().Replace(';', '|').Replace(".", ",") + ";" + PhysicalUnits.FormatVectorDOfPhysicalUnits(new VectorD(phiAtLPD, thetaAtLPD), PhysicalProperty.Angle).Replace(';', '|').Replace(".", ",") + ";" + PhysicalUnits.FormatVectorCOfPhysicalUnits(new VectorC(electricFieldVectorInScattering.X, electricFieldVectorInScattering.Y), PhysicalProperty.ElectricFieldStrength).Replace(';', '|').Replace(".", ",") + ";" + PhysicalUnits.FormatPhysicalUnit(efficiencyOutcouplingOrder, PhysicalProperty.RelativeQuantity).Replace(';', '|').Replace(".", ",") + ";" + PhysicalUnits.FormatPhysicalUnit(ideallyWantedDiffEfficiency, PhysicalProperty.RelativeQuantity).Replace(';', '|').Replace(".", ",") + ";" + effectiveRayleighMatrixElementOC.ToString().Replace(';', '|').Replace(".", ",") + ";" + PhysicalUnits.FormatVectorDOfPhysicalUnits(new VectorD(phiOutDiffractionChannelZero, thetaOutDiffractionChannelZero), PhysicalProperty.Angle).Replace(';', '|').Replace(".", ",") + ";" + PhysicalUnits.FormatVectorCOfPhysicalUnits(new VectorC(electricFieldVectorOutRotation.X, electricFieldVectorOutRotation.Y), PhysicalProperty.ElectricFieldStrength).Replace(';', '|').Replace(".", ",") + ";" + PhysicalUnits.FormatPhysicalUnit(efficiencyZerothOrder, PhysicalProperty.RelativeQuantity).Replace(".", ",") + ";" + PhysicalUnits.FormatPhysicalUnit(1.0 - ideallyWantedDiffEfficiency, PhysicalProperty.RelativeQuantity).Replace(".", ",") + "\r\n";
                        }
                        // Counts every processed point across all paths and steps, starting at 1;
                        // it labels the records and grows even when no records are built.
                        countMDC++;
                        if (this.OptimizeOnlyOneParameterForGratings_Out)
                        {
                            logDesignMessage(pathDescr + "\r\n         Efficiency of Incident Wave: " + PhysicalUnits.FormatPhysicalUnit(mdcInEfficiency, PhysicalProperty.RelativeQuantity) + " @ " + PhysicalUnits.FormatVector3DOfPhysicalUnits(outcouplingMDC1.GetMesh().GetNodePosition(outcouplingMDC1.IndexChiefRay), PhysicalProperty.Distance) + "\r\n         Optimized " + NameOfModifiedParameter1_Out + " = " + PhysicalUnits.FormatPhysicalUnit(optimizedParametersOutcoupling.X, PropertyModifiedParameter1_Out) + "\r\n         Efficiency Outcoupling Order = " + PhysicalUnits.FormatPhysicalUnit(efficiencyOutcouplingOrder, PhysicalProperty.RelativeQuantity) + "\tDesired Efficiency Outcoupling Order = " + PhysicalUnits.FormatPhysicalUnit(ideallyWantedDiffEfficiency, PhysicalProperty.RelativeQuantity) + "\r\n         Efficiency 0th Order = " + PhysicalUnits.FormatPhysicalUnit(efficiencyZerothOrder, PhysicalProperty.RelativeQuantity));
                        }
                        else
                        {
                            logDesignMessage(pathDescr + "\r\n         Efficiency of Incident Wave: " + PhysicalUnits.FormatPhysicalUnit(mdcInEfficiency, PhysicalProperty.RelativeQuantity) + " @ " + PhysicalUnits.FormatVector3DOfPhysicalUnits(outcouplingMDC1.GetMesh().GetNodePosition(outcouplingMDC1.IndexChiefRay), PhysicalProperty.Distance) + "\r\n         Optimized " + NameOfModifiedParameter1_Out + " = " + PhysicalUnits.FormatPhysicalUnit(optimizedParametersOutcoupling.X, PropertyModifiedParameter1_Out) + " and \r\n                         " + NameOfModifiedParameter2_Out + " = " + PhysicalUnits.FormatPhysicalUnit(optimizedParametersOutcoupling.Y, PropertyModifiedParameter2_Out) + "\r\n         Efficiency Outcoupling Order = " + PhysicalUnits.FormatPhysicalUnit(efficiencyOutcouplingOrder, PhysicalProperty.RelativeQuantity) + "\tDesired Efficiency Outcoupling Order = " + PhysicalUnits.FormatPhysicalUnit(ideallyWantedDiffEfficiency, PhysicalProperty.RelativeQuantity) + "\r\n         Efficiency 0th Order = " + PhysicalUnits.FormatPhysicalUnit(efficiencyZerothOrder, PhysicalProperty.RelativeQuantity));
                        }
                        // The chosen parameters follow the position in the record; the fourth slot
                        // exists only when two parameters are optimized.
                        varyingElementsCurrent[2] = optimizedParametersOutcoupling.X;
                        if (!OptimizeOnlyOneParameterForGratings_Out)
                        {
                            varyingElementsCurrent[3] = optimizedParametersOutcoupling.Y;
                        }
                        refListPosAndEff.Add(varyingElementsCurrent);
                        // Writes the chosen parameters into the region at this position, so the
                        // next step's simulation includes them.
                        SetOptimizedStructureParameterToRegion(optimizedParametersOutcoupling, new VectorD(curOutcouplingPos.X, curOutcouplingPos.Y), TypeOfGratingRegion.OutcouplingRegion);
                    }
                }
                // If no point was processed, minimum and maximum keep their sentinel values.
                double minEfficiency = double.MaxValue;
                double maxEfficiency = double.MinValue;
                for (int i = 0; i < listofEfficienciesLP.Count; i++)
                {
                    double currentVal = listofEfficienciesLP[i];
                    minEfficiency = Math.Min(minEfficiency, currentVal);
                    maxEfficiency = Math.Max(maxEfficiency, currentVal);
                }
                // Uniformity error is (max minus min) over (max plus min). Example: 0.12 and 0.08
                // give 0.04 over 0.20, or 0.2; equal values give 0.
                double currentUniformityError = (maxEfficiency - minEfficiency) / (maxEfficiency + minEfficiency);
                // The summary is appended after three blank lines, whether or not per-point
                // records were built.
                this._loggingStringIntermediateInformation += "\r\n\r\n\r\n";
                this._loggingStringIntermediateInformation += "Minimum Efficiency at Outcoupling = " + PhysicalUnits.FormatPhysicalUnit(minEfficiency, PhysicalProperty.RelativeQuantity).Replace(".", ",") + "\r\nMaximum Efficiency at Outcoupling = " + PhysicalUnits.FormatPhysicalUnit(maxEfficiency, PhysicalProperty.RelativeQuantity).Replace(".", ",") + "\r\nUniformity Error at Outcoupling = " + PhysicalUnits.FormatPhysicalUnit(currentUniformityError, PhysicalProperty.RelativeQuantity).Replace(".", ",");
            }
        }
    }
}
