/*
 * Designs the grating parameters of the EPE region position by position, so that each mode gives
 * up its share of the desired total EPE efficiency while the rest of its power travels on. For
 * ideal gratings it only computes transmitted and deflected efficiency pairs for each position and
 * hands them to the general parameters. For real gratings it computes Rayleigh-matrix variations
 * over the grating parameters once per row group. It then simulates the light path to each
 * position and turns those matrices into efficiency curves. It picks the parameter point that best
 * meets the target and writes it into the region before the next position is handled. The first
 * row of positions is designed for the first order, and the following rows for zeroth-order
 * transmission limited by the allowed straylight.
 */
using System;
using System.Collections.Generic;
using VirtualLabAPI.Core.Common;
using VirtualLabAPI.Core.GeometryDescription;
using VirtualLabAPI.Core.Materials;
using VirtualLabAPI.Core.Numerics;
using VirtualLabAPI.Core.OpticalSystems;
using VirtualLabAPI.Core.Propagation;
using VirtualLabAPI.Core.SupportFunctions;

namespace VirtualLab.Design.Core.Lightguide {

    /// <summary>
    /// Class handles the design of SRG-based waveguides with an arbitrary grating profile for input and output gratings.
    /// It contains all handling necessary for optimizing the duty cycle, height and so on of a grating to reach the
    /// desired input or output coupling efficiency for a modal structure in the visual-sense.
    /// </summary>
    public partial class WaveguideDesign {
        /// <summary>
        /// The two lists have the same shape: rows of positions, row 0 first, and for each position
        /// an index into _listEPEDeflectionFlag and _listMDCInAtEPEGrating. The output layout
        /// depends on the branch: ideal design yields [x, y, transmitted, deflected], real design
        /// yields [x, y, parameter 1] plus parameter 2 when two parameters are optimized.
        /// </summary>
        private void performDesignForEPERegion(List<List<Vector3D>> listSortedEPEPositions, List<List<int>> listSortedMDCIndices, out List<double[]> refListPosAndEff) {
            refListPosAndEff = new List<double[]>();
            int numberOfModes = 0;
            // The number of modes that share DesiredEPEEfficiency: with the 100-percent option it
            // is the count of true deflection flags, otherwise the number of positions in row 0.
            if (this.Use100PercentageForNonDeflectedBeamsWithinEPE) {
                for (int i = 0; i < this._listEPEDeflectionFlag.Count; i++) {
                    numberOfModes += (this._listEPEDeflectionFlag[i] ? 1 : 0);
                }
            }
            else {
                numberOfModes = listSortedEPEPositions[0].Count;
            }
            // Ideal grating design needs no simulation; efficiencies are assigned directly from a
            // power budget and the method returns early.
            if (!this._designForRealGratingsEPE) {
                this._loggingStringIntermediateInformation += "For ideal grating design (EPE) no information in file format is supported.\r\n";
                double remainingPower = 1.0;
                // The desired efficiency is split evenly, so every deflecting mode should take out
                // the same absolute power.
                double targetEfficiencyPerMode = this.DesiredEPEEfficiency / (double)numberOfModes;
                for (int j = 0; j < listSortedEPEPositions.Count; j++) {
                    for (int k = 0; k < listSortedEPEPositions[j].Count; k++) {
                        double[] entry = new double[4];
                        entry[0] = listSortedEPEPositions[j][k].X;
                        entry[1] = listSortedEPEPositions[j][k].Y;
                        double deflectedEfficiency;
                        double transmittedEfficiency;
                        // Row 0 positions that deflect: all of row 0 without the option, only
                        // flagged positions with it.
                        if ((this.Use100PercentageForNonDeflectedBeamsWithinEPE && j == 0 && this._listEPEDeflectionFlag[listSortedMDCIndices[j][k]]) || (!this.Use100PercentageForNonDeflectedBeamsWithinEPE && j == 0)) {
                            // Each position deflects its target relative to the power still left,
                            // clamped to 1. Example: desired 0.6 over 3 modes gives 0.2 each; the
                            // ratios are 0.2/1 = 0.2 (0.8 left), 0.2/0.8 = 0.25 (0.6 left),
                            // 0.2/0.6 ≈ 0.333 (0.4 left), and 0.6 is deflected in total.
                            deflectedEfficiency = Math.Min(targetEfficiencyPerMode / remainingPower, 1.0);
                            transmittedEfficiency = 1.0 - deflectedEfficiency;
                            remainingPower *= transmittedEfficiency;
                        }
                        else if (j > 0) {
                            // Positions in the following rows may only deflect the allowed
                            // straylight and pass the rest.
                            transmittedEfficiency = 1.0 - this.AllowedStraylightInsideEPE;
                            deflectedEfficiency = this.AllowedStraylightInsideEPE;
                        }
                        else {
                            // A non-deflecting row 0 position under the option passes everything
                            // and leaves remainingPower unchanged.
                            transmittedEfficiency = 1.0;
                            deflectedEfficiency = 0.0;
                        }
                        entry[2] = transmittedEfficiency;
                        entry[3] = deflectedEfficiency;
                        refListPosAndEff.Add(entry);
                    }
                }
                // The collected entries are converted into a 2D array and applied to the EPE
                // region's general parameters.
                double[,] efficiencyArray = this.convertListOfPositionsAndEfficienciesInto2DArray(refListPosAndEff);
                this.SetEfficiencyValuesToGeneralParameters(efficiencyArray, TypeOfGratingRegion.EPERegion);
                return;
            }
            // SurfaceAndRegionIndexEPE.X is used as a 1-based index into the boundary segments.
            BoundarySegmentOfOpticalInterface interfaceOfRegion = this._waveguideLPEForDesignProgress.GeometryOfComponent.ListOfBoundarySegments[this.SurfaceAndRegionIndexEPE.X - 1];
            // The region is segmented at the sorted positions before any parameter is set;
            // _lpdForDesignProgress is passed by ref, so this call may replace it.
            this.performSegmentationOfRegion(listSortedEPEPositions, ref this._lpdForDesignProgress, TypeOfGratingRegion.EPERegion);
            // Holds the Rayleigh matrices for all rows after the first, so they are computed at
            // most once.
            DataArrayBase[] rayleighMatricesFollowingRows = null;
            Quaternion rotationProperties = Quaternion.Identity;
            List<Vector3D> listOfDirections = null;
            List<VectorD> refractiveIndicesInOut = null;
            DataArrayBase[] rayleighMatrices = null;
            // Numbers the intermediate log lines across both passes and is never reset between
            // them.
            int epeCounter = 1;
            int maxModesInFollowingRows = 0;
            // Rows after the first can differ in length, so pass 1 iterates mode indices up to the
            // longest of them.
            if (listSortedEPEPositions.Count > 1) {
                for (int l = 1; l < listSortedEPEPositions.Count; l++) {
                    maxModesInFollowingRows = Math.Max(maxModesInFollowingRows, listSortedEPEPositions[l].Count);
                }
            }
            // With zero or one row there are that many passes. With more rows there are exactly
            // two passes: pass 0 for row 0 and pass 1 for all remaining rows together.
            for (int passIndex = 0; passIndex < ((listSortedEPEPositions.Count <= 1) ? listSortedEPEPositions.Count : 2); passIndex++) {
                // The reference chief-ray direction and field come from the first position of the
                // row handled by this pass.
                MeshDataContainer meshDataContainer = this._listMDCInAtEPEGrating[listSortedMDCIndices[passIndex][0]];
                Vector3D directionAtChiefData = meshDataContainer.GetDirectionAtNodeData()[meshDataContainer.IndexChiefRay];
                VectorC fieldAtChiefData = meshDataContainer.GetFieldAtNodeData()[meshDataContainer.IndexChiefRay];
                if (passIndex == 0) {
                    // Pass 0 computes the matrices at the first position of row 0. The rotation,
                    // order directions and in/out refractive indices it returns are used by all
                    // efficiency calls of the pass.
                    rayleighMatrices = this.calculateRayleighMatrixVariationForRegionAndDirection(this._regionEPE, TypeOfGratingRegion.EPERegion, interfaceOfRegion, directionAtChiefData, listSortedEPEPositions[0][0], meshDataContainer.Wavelength, this._listOrderChannelConfigEPE, this._listOrderNumbersEPE, out rotationProperties, out listOfDirections, out refractiveIndicesInOut);
                }
                else {
                    // Pass 1 computes the matrices at the first position of row 1, and every
                    // following row reuses them together with their out-values.
                    if (rayleighMatricesFollowingRows == null) {
                        rayleighMatricesFollowingRows = this.calculateRayleighMatrixVariationForRegionAndDirection(this._regionEPE, TypeOfGratingRegion.EPERegion, interfaceOfRegion, directionAtChiefData, listSortedEPEPositions[1][0], meshDataContainer.Wavelength, this._listOrderChannelConfigEPE, this._listOrderNumbersEPE, out rotationProperties, out listOfDirections, out refractiveIndicesInOut);
                    }
                    rayleighMatrices = rayleighMatricesFollowingRows;
                }
                if (this.ShowRayleighCoefficientCurvesDuringOptimization) {
                    Globals.DataDisplay.ShowDocument(rayleighMatrices[0], "Rayleigh Coefficients (EPE Zeroth Order)");
                    Globals.DataDisplay.ShowDocument(rayleighMatrices[1], "Rayleigh Coefficients (EPE First Order)");
                }
                // Exactly two arrays are required: index 0 is the zeroth order and index 1 the
                // first order, as every later access assumes.
                if (rayleighMatrices.Length != 2) {
                    throw new ArgumentException("For EPE more than two orders are handled. This is not expected.");
                }
                // The power budget restarts for each pass; in pass 0 it tracks the power left
                // after each deflecting position.
                double remainingPower = 1.0;
                double targetEfficiencyPerMode = this.DesiredEPEEfficiency / (double)numberOfModes;
                int modeIndex = 0;
                // Pass 0 walks row 0 once. Pass 1 walks column-wise: for each mode index it visits
                // that index in every following row.
                while (modeIndex < ((passIndex == 0) ? listSortedEPEPositions[0].Count : maxModesInFollowingRows)) {
                    // Reset for each mode index, so in pass 1 one simulation serves all rows at
                    // that index.
                    GeometryLightPathTree geometryLightPathTree = null;
                    int rowOffset = 0;
                    // In pass 0 this inner loop runs once. In pass 1, rowOffset runs from 0 to
                    // Count - 2 and addresses row rowOffset + 1.
                    while (rowOffset < ((passIndex == 0) ? 1 : (listSortedEPEPositions.Count - 1))) {
                        // Cancellation is checked before each position, and the exception leaves
                        // the whole design.
                        if (this._cancellationTokenSource.IsCancellationRequested) {
                            throw new OperationCanceledException();
                        }
                        // The total in the label is the length of row passIndex, so in pass 1 it
                        // shows row 1's count for every row.
                        string modeLabel = "      EPE Mode #" + (modeIndex + 1).ToString() + " of " + listSortedEPEPositions[passIndex].Count.ToString();
                        Vector3D position;
                        if (passIndex == 0) {
                            position = listSortedEPEPositions[passIndex][modeIndex];
                        }
                        else {
                            // The light path simulation runs lazily, on the first row that has a
                            // position at this mode index.
                            if (passIndex > 0 && geometryLightPathTree == null) {
                                geometryLightPathTree = this.performLPDSimulation();
                            }
                            // Rows shorter than the mode index throw on access and are skipped.
                            // rowOffset must be advanced before continue, or the same row would be
                            // retried forever. Example: rows 1 and 2 with 3 and 2 positions give
                            // maxModes 3, and mode index 2 skips row 2.
                            try {
                                position = listSortedEPEPositions[rowOffset + 1][modeIndex];
                            }
                            catch {
                                rowOffset++;
                                continue;
                            }
                        }
                        MeshDataContainer mdcAtPosition = null;
                        if (passIndex == 0) {
                            // Pass 0 runs a fresh simulation for each position, after the
                            // parameters chosen for earlier positions have been set on the region.
                            mdcAtPosition = this.performLPDSimulationAndReadMDCAtSpecificNode(position, TypeOfGratingRegion.EPERegion);
                        }
                        else {
                            mdcAtPosition = this.readMDCAtSpecificNode(geometryLightPathTree, position, TypeOfGratingRegion.EPERegion);
                        }
                        // The MDC at the position is converted to a ray bundle in a homogeneous
                        // medium with the EPE input refractive index.
                        RayBundleInformation rayBundleInformation = RayTracingSupportFunction.ConvertMDCToRayBundle(mdcAtPosition, PropagationEngine.Raytracing, new HomogeneousMedium(new StandardMaterial("Material EPE", this._refractiveIndexInputEPE)), this._mdcSource, false);
                        // The bundle is wrapped in a one-wavelength distribution in the EPE
                        // surface coordinate system as coherent mode 0. Field values are resolved
                        // before the chief ray's field scaling matrix is read.
                        RayDistribution rayDistribution = new RayDistribution(new List<double> {
                            rayBundleInformation.Wavelength
                        }, 1, new HomogeneousMedium(new StandardMaterial("Material EPE", this._refractiveIndexInputEPE)), this._coordinateSystemSurfaceEPE);
                        rayDistribution.AddCoherentMode(rayBundleInformation.Wavelength, 0, rayBundleInformation);
                        rayDistribution.ResolveSmartHandlingOfFieldValues();
                        Matrix2x2C fieldScalingMatrix = rayDistribution[rayBundleInformation.Wavelength, 0, 0][rayDistribution[rayBundleInformation.Wavelength, 0, 0].IndexOfChiefRay].FieldScalingFactorMatrix;
                        // The efficiency curve over the grating parameters combines the local
                        // field scaling with the reference chief-ray field and direction, the
                        // order direction, the rotation, the order's Rayleigh matrix and the
                        // in/out refractive indices.
                        DataArrayBase efficiencyZerothOrder = this.calculateEfficienciesForInputParameters(fieldScalingMatrix, fieldAtChiefData, directionAtChiefData, listOfDirections[0], rotationProperties, rayleighMatrices[0], refractiveIndicesInOut[0].X, refractiveIndicesInOut[0].Y);
                        DataArrayBase efficiencyFirstOrder = null;
                        // The first order is only evaluated in pass 0; in pass 1 it stays null,
                        // and every later use is guarded by passIndex.
                        if (passIndex == 0) {
                            efficiencyFirstOrder = this.calculateEfficienciesForInputParameters(fieldScalingMatrix, fieldAtChiefData, directionAtChiefData, listOfDirections[1], rotationProperties, rayleighMatrices[1], refractiveIndicesInOut[1].X, refractiveIndicesInOut[1].Y);
                        }
                        if (WaveguideDesign.ShowEfficiencyCurvesDuringOptimization) {
                            Globals.DataDisplay.ShowDocument(efficiencyZerothOrder, "Efficiency (Zeroth Order) for " + modeLabel);
                            if (passIndex == 0) {
                                Globals.DataDisplay.ShowDocument(efficiencyFirstOrder, "Efficiency (First Order) for " + modeLabel);
                            }
                        }
                        // Layout [x, y, parameter 1] with parameter 2 appended when two parameters
                        // are optimized.
                        double[] positionAndParameters = new double[3];
                        if (!this.OptimizeOnlyOneParameterForGratings_EPE) {
                            positionAndParameters = new double[4];
                        }
                        positionAndParameters[0] = position.X;
                        positionAndParameters[1] = position.Y;
                        // Same rule as the ideal branch, but remainingPower holds the zeroth-order
                        // efficiencies actually reached so far.
                        double desiredEfficiency = Math.Min(targetEfficiencyPerMode / remainingPower, 1.0);
                        // Under the option, a position whose deflection flag is false gets target
                        // 0.
                        if (this.Use100PercentageForNonDeflectedBeamsWithinEPE && !this._listEPEDeflectionFlag[listSortedMDCIndices[passIndex + rowOffset][modeIndex]]) {
                            desiredEfficiency = 0.0;
                        }
                        // Following rows target zeroth-order transmission instead; e.g. allowed
                        // straylight 0.02 gives 0.98.
                        if (passIndex > 0) {
                            desiredEfficiency = 1.0 - this.AllowedStraylightInsideEPE;
                        }
                        // Pass 0 matches the target on the first-order curve, pass 1 on the
                        // zeroth-order curve.
                        Vector selectedGratingIndex = this.selectGratingEfficiencyByTargetValue((passIndex > 0) ? efficiencyZerothOrder : efficiencyFirstOrder, desiredEfficiency, new VectorD(positionAndParameters[0], positionAndParameters[1]), refListPosAndEff);
                        // The index is turned into parameter values with the zeroth-order array's
                        // coordinates, even when it was chosen on the first-order curve, so both
                        // arrays must share one sampling grid.
                        VectorD coordinatesForDataPoint = this.getCoordinatesForDataPoint(efficiencyZerothOrder, selectedGratingIndex);
                        double efficiencyFirstOrderValue;
                        double efficiencyZerothOrderValue;
                        Matrix2x2C rayleighMatrixFirstOrder;
                        Matrix2x2C rayleighMatrixZerothOrder;
                        // For 1D data the index uses X only. The Rayleigh arrays hold four data
                        // channels that form the entries of a 2x2 complex matrix. In pass 1 the
                        // first-order values are zero.
                        if (efficiencyZerothOrder is DataArray1D) {
                            efficiencyFirstOrderValue = ((passIndex > 0) ? 0.0 : ((DataArray1D)efficiencyFirstOrder).Data[0L][(long)selectedGratingIndex.X].Re);
                            efficiencyZerothOrderValue = ((DataArray1D)efficiencyZerothOrder).Data[0L][(long)selectedGratingIndex.X].Re;
                            rayleighMatrixFirstOrder = ((passIndex > 0) ? new Matrix2x2C(0.0, 0.0, 0.0, 0.0) : new Matrix2x2C(((DataArray1D)rayleighMatrices[1]).Data[0L][(long)selectedGratingIndex.X], ((DataArray1D)rayleighMatrices[1]).Data[1L][(long)selectedGratingIndex.X], ((DataArray1D)rayleighMatrices[1]).Data[2L][(long)selectedGratingIndex.X], ((DataArray1D)rayleighMatrices[1]).Data[3L][(long)selectedGratingIndex.X]));
                            rayleighMatrixZerothOrder = new Matrix2x2C(((DataArray1D)rayleighMatrices[0]).Data[0L][(long)selectedGratingIndex.X], ((DataArray1D)rayleighMatrices[0]).Data[1L][(long)selectedGratingIndex.X], ((DataArray1D)rayleighMatrices[0]).Data[2L][(long)selectedGratingIndex.X], ((DataArray1D)rayleighMatrices[0]).Data[3L][(long)selectedGratingIndex.X]);
                        }
                        else {
                            // For 2D data the selected index is (X, Y) on both parameter axes.
                            efficiencyFirstOrderValue = ((passIndex > 0) ? 0.0 : ((DataArray2D)efficiencyFirstOrder).Data[0L][(long)selectedGratingIndex.X, (long)selectedGratingIndex.Y].Re);
                            efficiencyZerothOrderValue = ((DataArray2D)efficiencyZerothOrder).Data[0L][(long)selectedGratingIndex.X, (long)selectedGratingIndex.Y].Re;
                            rayleighMatrixFirstOrder = ((passIndex > 0) ? new Matrix2x2C(0.0, 0.0, 0.0, 0.0) : new Matrix2x2C(((DataArray2D)rayleighMatrices[1]).Data[0L][(long)selectedGratingIndex.X, (long)selectedGratingIndex.Y], ((DataArray2D)rayleighMatrices[1]).Data[1L][(long)selectedGratingIndex.X, (long)selectedGratingIndex.Y], ((DataArray2D)rayleighMatrices[1]).Data[2L][(long)selectedGratingIndex.X, (long)selectedGratingIndex.Y], ((DataArray2D)rayleighMatrices[1]).Data[3L][(long)selectedGratingIndex.X, (long)selectedGratingIndex.Y]));
                            rayleighMatrixZerothOrder = new Matrix2x2C(((DataArray2D)rayleighMatrices[0]).Data[0L][(long)selectedGratingIndex.X, (long)selectedGratingIndex.Y], ((DataArray2D)rayleighMatrices[0]).Data[1L][(long)selectedGratingIndex.X, (long)selectedGratingIndex.Y], ((DataArray2D)rayleighMatrices[0]).Data[2L][(long)selectedGratingIndex.X, (long)selectedGratingIndex.Y], ((DataArray2D)rayleighMatrices[0]).Data[3L][(long)selectedGratingIndex.X, (long)selectedGratingIndex.Y]);
                        }
                        positionAndParameters[2] = coordinatesForDataPoint.X;
                        if (!this.OptimizeOnlyOneParameterForGratings_EPE) {
                            positionAndParameters[3] = coordinatesForDataPoint.Y;
                        }
                        VectorD positionXY = new VectorD(position.X, position.Y);
                        // The chosen parameters are written into the region at this position, so
                        // later simulations see the modified grating.
                        this.SetOptimizedStructureParameterToRegion(coordinatesForDataPoint, positionXY, TypeOfGratingRegion.EPERegion);
                        // The budget is scaled by the achieved zeroth-order efficiency, not by 1
                        // minus the target, so later targets make up for deviations. Example:
                        // target 0.2 with a reached zeroth order of 0.78 leaves 0.78, and the next
                        // target is 0.2/0.78 ≈ 0.256.
                        remainingPower *= efficiencyZerothOrderValue;
                        refListPosAndEff.Add(positionAndParameters);
                        // Detailed per-position data is only gathered when an intermediate storage
                        // path is set.
                        if (!this.PathForIntermediateDataStorage.Equals("")) {
                            double angleIn1 = 0.0;
                            double angleIn2 = 0.0;
                            // The chief ray's incidence angles at the position come back through
                            // ref parameters and are logged in swapped order.
                            DirectionConversion.SphereAnglesFromVector(mdcAtPosition.GetDirectionAtNodeData()[mdcAtPosition.IndexChiefRay], ref angleIn1, ref angleIn2);
                            Vector3C fieldVector = this.calculate3DFieldVector(mdcAtPosition);
                            // Efficiency of the light reaching this position relative to the
                            // source, each side with its own refractive index.
                            double efficiencyAtPosition = this.calculateEfficiency(this._mdcSource, this._refractiveIndexAtSource, mdcAtPosition, this._refractiveIndexInputEPE);
                            double angleFirst1 = 0.0;
                            double angleFirst2 = 0.0;
                            DirectionConversion.SphereAnglesFromVector(listOfDirections[1], ref angleFirst1, ref angleFirst2);
                            Vector3C scatteredFieldFirstOrder;
                            // The scattered field of each order is scaled by the ratio of the Z
                            // direction components of outgoing to incoming light; e.g. 0.5 over
                            // 0.8 gives 0.625.
                            this.calculateEfficiencyAndRayleighMatrixForScatteredWave(fieldScalingMatrix, fieldAtChiefData, directionAtChiefData, listOfDirections[1], rotationProperties, rayleighMatrices[1], selectedGratingIndex, refractiveIndicesInOut[1].X, refractiveIndicesInOut[1].Y, out scatteredFieldFirstOrder);
                            double scalingFirstOrder = Math.Abs(listOfDirections[1].Z / directionAtChiefData.Z);
                            scatteredFieldFirstOrder *= scalingFirstOrder;
                            double angleZeroth1 = 0.0;
                            double angleZeroth2 = 0.0;
                            DirectionConversion.SphereAnglesFromVector(listOfDirections[0], ref angleZeroth1, ref angleZeroth2);
                            Vector3C scatteredFieldZerothOrder;
                            this.calculateEfficiencyAndRayleighMatrixForScatteredWave(fieldScalingMatrix, fieldAtChiefData, directionAtChiefData, listOfDirections[0], rotationProperties, rayleighMatrices[0], selectedGratingIndex, refractiveIndicesInOut[0].X, refractiveIndicesInOut[0].Y, out scatteredFieldZerothOrder);
                            double scalingZerothOrder = Math.Abs(listOfDirections[0].Z / directionAtChiefData.Z);
                            scatteredFieldZerothOrder *= scalingZerothOrder;
                            // One line per position. Inner semicolons become '|' and dots become
                            // commas, so that fields stay split by ';' and use a decimal comma.
                            // The second-parameter field carries its own ';' (empty for one parameter). In pass 1
                            // the first-order fields read N/A, and the last field holds the target
                            // itself instead of 1 minus the target.
                            this._loggingStringIntermediateInformation = string.Concat(new object[] {
                                this._loggingStringIntermediateInformation,
                                "EPE #",
                                epeCounter,
                                ";",
                                PhysicalUnits.FormatVectorDOfPhysicalUnits(positionXY, PhysicalProperty.Length).Replace(';', '|').Replace('.', ','),
                                ";",
                                PhysicalUnits.FormatVectorDOfPhysicalUnits(new VectorD(angleIn2, angleIn1), PhysicalProperty.Angle).Replace(';', '|').Replace('.', ','),
                                ";",
                                PhysicalUnits.FormatVectorCOfPhysicalUnits(new VectorC(fieldVector.X, fieldVector.Y), PhysicalProperty.ElectricFieldStrength, ComplexToStringConversionFormat.DecimalMagnitudeAndAngle).Replace(';', '|').Replace('.', ','),
                                ";",
                                PhysicalUnits.FormatPhysicalUnit(efficiencyAtPosition, PhysicalProperty.Efficiency).Replace('.', ','),
                                ";",
                                PhysicalUnits.FormatPhysicalUnit(coordinatesForDataPoint.X, this.PropertyModifiedParameter1_EPE).Replace('.', ','),
                                ";",
                                this.OptimizeOnlyOneParameterForGratings_EPE ? ";" : (PhysicalUnits.FormatPhysicalUnit(coordinatesForDataPoint.Y, this.PropertyModifiedParameter2_EPE).Replace('.', ',') + ";"),
                                (passIndex > 0) ? "N/A" : rayleighMatrixFirstOrder.ToString().Replace(';', '|').Replace('.', ','),
                                ";",
                                (passIndex > 0) ? "N/A" : PhysicalUnits.FormatVectorDOfPhysicalUnits(new VectorD(angleFirst2, angleFirst1), PhysicalProperty.Angle).Replace(';', '|').Replace('.', ','),
                                ";",
                                (passIndex > 0) ? "N/A" : PhysicalUnits.FormatVectorCOfPhysicalUnits(new VectorC(scatteredFieldFirstOrder.X, scatteredFieldFirstOrder.Y), PhysicalProperty.ElectricFieldStrength, ComplexToStringConversionFormat.DecimalMagnitudeAndAngle).Replace(';', '|').Replace('.', ','),
                                ";",
                                (passIndex > 0) ? "N/A" : PhysicalUnits.FormatPhysicalUnit(efficiencyFirstOrderValue, PhysicalProperty.Efficiency).Replace('.', ','),
                                ";",
                                (passIndex > 0) ? "N/A" : PhysicalUnits.FormatPhysicalUnit(desiredEfficiency, PhysicalProperty.Efficiency).Replace('.', ','),
                                ";",
                                rayleighMatrixZerothOrder.ToString().Replace(';', '|').Replace('.', ','),
                                ";",
                                PhysicalUnits.FormatVectorDOfPhysicalUnits(new VectorD(angleZeroth2, angleZeroth1), PhysicalProperty.Angle).Replace(';', '|').Replace('.', ','),
                                ";",
                                PhysicalUnits.FormatVectorCOfPhysicalUnits(new VectorC(scatteredFieldZerothOrder.X, scatteredFieldZerothOrder.Y), PhysicalProperty.ElectricFieldStrength, ComplexToStringConversionFormat.DecimalMagnitudeAndAngle).Replace(';', '|').Replace('.', ','),
                                ";",
                                PhysicalUnits.FormatPhysicalUnit(efficiencyZerothOrderValue, PhysicalProperty.Efficiency).Replace('.', ','),
                                ";",
                                PhysicalUnits.FormatPhysicalUnit((passIndex > 0) ? desiredEfficiency : (1.0 - desiredEfficiency), PhysicalProperty.Efficiency).Replace('.', ','),
                                "\r\n"
                            });
                        }
                        // Counts every processed position, whether or not it is logged to the
                        // intermediate data.
                        epeCounter++;
                        // Pass 0 reports first-order efficiency against its target; pass 1 reports
                        // zeroth-order efficiency against its target.
                        if (passIndex == 0) {
                            if (this.OptimizeOnlyOneParameterForGratings_EPE) {
                                this.logDesignMessage(string.Concat(new string[] {
                                    modeLabel,
                                    "\r\n         Optimized ",
                                    this.NameOfModifiedParameter1_EPE,
                                    " = ",
                                    PhysicalUnits.FormatPhysicalUnit(coordinatesForDataPoint.X, this.PropertyModifiedParameter1_EPE),
                                    "\r\n         Efficiency EPE Order = ",
                                    PhysicalUnits.FormatPhysicalUnit(efficiencyFirstOrderValue, PhysicalProperty.Efficiency),
                                    "\tDesired Efficiency EPE Order = ",
                                    PhysicalUnits.FormatPhysicalUnit(desiredEfficiency, PhysicalProperty.Efficiency),
                                    "\r\n         Efficiency 0th Order = ",
                                    PhysicalUnits.FormatPhysicalUnit(efficiencyZerothOrderValue, PhysicalProperty.Efficiency)
                                }));
                            }
                            else {
                                this.logDesignMessage(string.Concat(new string[] {
                                    modeLabel,
                                    "\r\n         Optimized ",
                                    this.NameOfModifiedParameter1_EPE,
                                    " = ",
                                    PhysicalUnits.FormatPhysicalUnit(coordinatesForDataPoint.X, this.PropertyModifiedParameter1_EPE),
                                    " and \r\n                         ",
                                    this.NameOfModifiedParameter2_EPE,
                                    " = ",
                                    PhysicalUnits.FormatPhysicalUnit(coordinatesForDataPoint.Y, this.PropertyModifiedParameter2_EPE),
                                    "\r\n         Efficiency EPE Order = ",
                                    PhysicalUnits.FormatPhysicalUnit(efficiencyFirstOrderValue, PhysicalProperty.Efficiency),
                                    "\tDesired Efficiency EPE Order = ",
                                    PhysicalUnits.FormatPhysicalUnit(desiredEfficiency, PhysicalProperty.Efficiency),
                                    "\r\n         Efficiency 0th Order = ",
                                    PhysicalUnits.FormatPhysicalUnit(efficiencyZerothOrderValue, PhysicalProperty.Efficiency)
                                }));
                            }
                        }
                        else {
                            if (this.OptimizeOnlyOneParameterForGratings_EPE) {
                                this.logDesignMessage(string.Concat(new string[] {
                                    "    ",
                                    modeLabel,
                                    "\r\n\t\tOptimized ",
                                    this.NameOfModifiedParameter1_EPE,
                                    " = ",
                                    PhysicalUnits.FormatPhysicalUnit(coordinatesForDataPoint.X, this.PropertyModifiedParameter1_EPE),
                                    "\tEfficiency Zeroth Order = ",
                                    PhysicalUnits.FormatPhysicalUnit(efficiencyZerothOrderValue, PhysicalProperty.Efficiency),
                                    "\tDesired Efficiency Zeroth Order = ",
                                    PhysicalUnits.FormatPhysicalUnit(desiredEfficiency, PhysicalProperty.Efficiency)
                                }));
                            }
                            else {
                                this.logDesignMessage(string.Concat(new string[] {
                                    "    ",
                                    modeLabel,
                                    "\r\n\t\tOptimized ",
                                    this.NameOfModifiedParameter1_EPE,
                                    " = ",
                                    PhysicalUnits.FormatPhysicalUnit(coordinatesForDataPoint.X, this.PropertyModifiedParameter1_EPE),
                                    " and \r\n                         ",
                                    this.NameOfModifiedParameter2_EPE,
                                    " = ",
                                    PhysicalUnits.FormatPhysicalUnit(coordinatesForDataPoint.Y, this.PropertyModifiedParameter2_EPE),
                                    "\r\n         Efficiency Zeroth Order = ",
                                    PhysicalUnits.FormatPhysicalUnit(efficiencyZerothOrderValue, PhysicalProperty.Efficiency),
                                    "\tDesired Zeroth. EPE Order = ",
                                    PhysicalUnits.FormatPhysicalUnit(desiredEfficiency, PhysicalProperty.Efficiency)
                                }));
                            }
                        }
                        // Advances to the next following row; in pass 0 this ends the inner loop.
                        rowOffset++;
                    }
                    modeIndex++;
                }
            }
        }

        /// <summary>
        /// Returns the coordinates (x and, for two-dimensional data, y) of the data point with the given index.
        /// </summary>
        /// <param name="daToEvaluateCoordinate">The data array whose coordinates are evaluated.</param>
        /// <param name="indexOfDataPoint">The index of the data point.</param>
        /// <returns>The coordinates of the data point; the y-coordinate is 0 for one-dimensional data.</returns>
        private VectorD getCoordinatesForDataPoint(DataArrayBase daToEvaluateCoordinate, Vector indexOfDataPoint) {
            // Any array that is not 1D is cast to DataArray2D.
            if (daToEvaluateCoordinate is DataArray1D) {
                double coordinate = ((DataArray1D)daToEvaluateCoordinate).CoordinateOfDataPointIndex((long)indexOfDataPoint.X).Value;
                return new VectorD(coordinate, 0.0);
            }
            double coordinateX = ((DataArray2D)daToEvaluateCoordinate).CoordinateOfDataPointIndex_X((long)indexOfDataPoint.X).Value;
            double coordinateY = ((DataArray2D)daToEvaluateCoordinate).CoordinateOfDataPointIndex_Y((long)indexOfDataPoint.Y).Value;
            return new VectorD(coordinateX, coordinateY);
        }

        /// <summary>
        /// Scans the real part of data channel 0 and returns the index of the largest value, as (i,
        /// 0) for 1D data. Because the comparison is strict, the first maximum in scan order wins.
        /// If no value exceeds -1, as with an empty array, (-1, -1) is returned.
        /// </summary>
        private Vector selectGratingEfficiencyByMaximum(DataArrayBase daEfficiencies) {
            Vector result = new Vector(-1, -1);
            double maxEfficiency = -1.0;
            if (daEfficiencies is DataArray1D) {
                for (int i = 0; i < ((DataArray1D)daEfficiencies).NoOfDataPoints; i++) {
                    double efficiency = ((DataArray1D)daEfficiencies).Data[0L][(long)i].Re;
                    if (maxEfficiency < efficiency) {
                        result = new Vector(i, 0);
                        maxEfficiency = efficiency;
                    }
                }
            }
            else {
                // Y is the outer loop and X the inner, so among equal maxima the one with the
                // lowest Y, then the lowest X, is kept. The result is stored as (X, Y).
                for (int j = 0; j < ((DataArray2D)daEfficiencies).NoOfDataPoints_Y; j++) {
                    for (int k = 0; k < ((DataArray2D)daEfficiencies).NoOfDataPoints_X; k++) {
                        double efficiency2D = ((DataArray2D)daEfficiencies).Data[0L][(long)k, (long)j].Re;
                        if (maxEfficiency < efficiency2D) {
                            result = new Vector(k, j);
                            maxEfficiency = efficiency2D;
                        }
                    }
                }
            }
            return result;
        }
    }
}
