/*
 * Builds diffraction-efficiency tables over a grid of grating parameters, and picks from such
 * tables the grid point whose efficiency best matches a target value. The two calculate methods
 * walk every sample of a Rayleigh-coefficient array, get one efficiency per sample, and return a
 * DataArray1D or DataArray2D with the same coordinates as their input. The flux variant propagates
 * a field through the outcoupling operator for each sample, while the other variant takes each
 * value from calculateEfficiencyAndRayleighMatrixForScatteredWave. The two select methods search
 * only an index window from getSamplingCandidatesForEfficiencySelection and return the grid index
 * of the best sample. That window is centred on the parameter value stored at the known position
 * nearest to the current one, and it widens with that distance. The methods share class state: the
 * stored position lists, the restriction settings, the min/max parameter ranges and the
 * outcoupling operator fields.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using VirtualLabAPI.Core.GeometryDescription;
using VirtualLabAPI.Core.Propagation;
using VirtualLabAPI.Core.Numerics;
using VirtualLabAPI.Core.OpticalSystems;
using C1.Win.C1FlexGrid;
using VirtualLabAPI.Core.Common;
using VirtualLab.Programming;

namespace VirtualLab.Design.Core.Lightguide
{
    public partial class WaveguideDesign
    {
        /// <summary>
        /// Picks the outcoupling sample that best balances closeness to desiredEfficiencyValue
        /// against stray light, meaning whatever the working and other orders together do not
        /// carry. It returns the grid index of the minimum of the normalized distance plus the
        /// weighted normalized stray term. The index is (n, 0) for 1D data and (first index, second
        /// index) for 2D data.
        /// </summary>
        private Vector selectGratingEfficiencyByTargetValueWeightedStrayLight(DataArrayBase daEfficienciesWorkingOrder, DataArrayBase daEfficienciesOtherOrder, double desiredEfficiencyValue, List<double[]> listAvailablePositionsCurrentOptimization, VectorD currentPosition)
        {
            //find the point with the closest value to desiredEfficiencyValue and return it's position
            ComplexField cfDes;
            ComplexField cfOther;
            // The index window is converted from the other-order array's coordinates but is then
            // used to index both arrays, so the two arrays must share the same sampling.
            // Outcoupling position lists are used.
            Vector[] vecCandidates = getSamplingCandidatesForEfficiencySelection(daEfficienciesOtherOrder, currentPosition, listAvailablePositionsCurrentOptimization, TypeOfGratingRegion.OutcouplingRegion);
            if (daEfficienciesWorkingOrder is DataArray1D)
            {
                // Every cell starts at 1e3. For efficiencies around 0 to 1, that is far above any
                // distance or stray value written inside the window, so cells outside the window
                // cannot become the minimum.
                cfDes = new ComplexField(new Vector((daEfficienciesWorkingOrder as DataArray1D).NoOfDataPoints, 1), false, PrecisionMode.Double, Complex.One * 1e3);
                cfOther = new ComplexField(new Vector((daEfficienciesWorkingOrder as DataArray1D).NoOfDataPoints, 1), false, PrecisionMode.Double, Complex.One * 1e3);
                // Both window bounds are inclusive indices, so a window such as (4, 9) scores six
                // samples.
                for (int n = vecCandidates[0].X; n <= vecCandidates[0].Y; n++)
                {
                    double dblCurvalueDes = (daEfficienciesWorkingOrder as DataArray1D).Data[0][n].Re;
                    double dblDistanceToDesiredValue = System.Math.Abs(dblCurvalueDes - desiredEfficiencyValue);
                    double dblCurvalueOther = (daEfficienciesOtherOrder as DataArray1D).Data[0][n].Re;
                    // Stray light is whatever neither order carries, e.g. 0.3 working and 0.5
                    // other gives 0.2. If the two orders sum above 1 the excess counts through its
                    // magnitude, so it cannot cancel the distance.
                    double dblCurvalueStray = System.Math.Abs(1 - (dblCurvalueDes + dblCurvalueOther));
                    cfDes[n, 0] = dblDistanceToDesiredValue;
                    cfOther[n, 0] = dblCurvalueStray;
                }
            }
            else
            {
                cfDes = new ComplexField(new Vector((daEfficienciesWorkingOrder as DataArray2D).NoOfDataPoints_X, (daEfficienciesWorkingOrder as DataArray2D).NoOfDataPoints_Y), false, PrecisionMode.Double, Complex.One * 1e3);
                cfOther = new ComplexField(new Vector((daEfficienciesWorkingOrder as DataArray2D).NoOfDataPoints_X, (daEfficienciesWorkingOrder as DataArray2D).NoOfDataPoints_Y), false, PrecisionMode.Double, Complex.One * 1e3);
                // vecCandidates[0] holds the range for the first data index (parameter 1, X axis)
                // and vecCandidates[1] the range for the second. Here ny walks the first index and
                // nx the second, matching Data[0][ny, nx].
                for (int nx = vecCandidates[1].X; nx <= vecCandidates[1].Y; nx++)
                {
                    for (int ny = vecCandidates[0].X; ny <= vecCandidates[0].Y; ny++)
                    {
                        double dblCurvalueDes = (daEfficienciesWorkingOrder as DataArray2D).Data[0][ny, nx].Re;
                        double dblDistanceToDesiredValue = System.Math.Abs(dblCurvalueDes - desiredEfficiencyValue);
                        double dblCurvalueOther = (daEfficienciesOtherOrder as DataArray2D).Data[0][ny, nx].Re;
                        double dblCurvalueStray = System.Math.Abs(1 - (dblCurvalueDes + dblCurvalueOther));
                        cfDes[ny, nx] = dblDistanceToDesiredValue;
                        cfOther[ny, nx] = dblCurvalueStray;
                    }
                }
            }
            // Each field is normalized on its own before the weight is applied.
            // WeightFactorForStrayLight therefore sets the balance between the two terms rather
            // than their raw sizes: 0 ranks by target distance alone, and larger values favour low
            // stray light.
            cfDes.Normalize();
            cfOther.Normalize();
            cfOther *= WeightFactorForStrayLight;
            // Both terms are real and non-negative, so taking the minimum magnitude of their sum
            // picks the best compromise sample.
            return (cfDes + cfOther).GetMinValuePosition(ComplexPart.Magnitude);
        }

        /// <summary>
        /// Plain nearest-value search over the EPE candidate window: it returns the index of the
        /// sample whose real efficiency is closest to desiredEfficiencyValue, with no stray-light
        /// term.
        /// </summary>
        private Vector selectGratingEfficiencyByTargetValue(DataArrayBase daEfficiencies, double desiredEfficiencyValue, VectorD currentPosition, List<double[]> listAvailablePositionsCurrentOptimization)
        {
            //find the point with the closest value to desiredEfficiencyValue and return it's position
            double dblMinDistanceToDesiredValue = double.MaxValue;
            // If the window is empty, for example when its minimum index exceeds its maximum, no
            // sample is visited and this parameterless Vector is returned unchanged.
            Vector vecIndexMinDistance = new Vector();
            Vector[] vecCandidates = getSamplingCandidatesForEfficiencySelection(daEfficiencies, currentPosition, listAvailablePositionsCurrentOptimization, TypeOfGratingRegion.EPERegion);
            if (daEfficiencies is DataArray1D)
            {
                for (int i = vecCandidates[0].X; i <= vecCandidates[0].Y; i++)
                {
                    double dblCurValue = (daEfficiencies as DataArray1D).Data[0][i].Re;
                    double dblDistanceToDesiredValue = System.Math.Abs(dblCurValue - desiredEfficiencyValue);
                    // The strict comparison keeps the first sample found on ties. In 2D the scan
                    // runs along the first index inside each step of the second, so with equal
                    // distances the lowest first index in the lowest second-index column wins.
                    if (dblDistanceToDesiredValue < dblMinDistanceToDesiredValue)
                    {
                        dblMinDistanceToDesiredValue = dblDistanceToDesiredValue;
                        // 1D results carry 0 as the second component, the same layout the weighted
                        // method gets from its N x 1 fields.
                        vecIndexMinDistance = new Vector(i, 0);

                    }
                }
            }
            else
            {
                for (int nx = vecCandidates[1].X; nx <= vecCandidates[1].Y; nx++)
                {
                    for (int ny = vecCandidates[0].X; ny <= vecCandidates[0].Y; ny++)
                    {
                        // The first data index comes from vecCandidates[0] and the second from
                        // vecCandidates[1]. The returned Vector keeps that order.
                        double dblCurValue = (daEfficiencies as DataArray2D).Data[0][ny, nx].Re;
                        double dblDistanceToDesiredValue = System.Math.Abs(dblCurValue - desiredEfficiencyValue);
                        if (dblDistanceToDesiredValue < dblMinDistanceToDesiredValue)
                        {
                            dblMinDistanceToDesiredValue = dblDistanceToDesiredValue;
                            vecIndexMinDistance = new Vector(ny, nx);

                        }

                    }
                }
            }

            return vecIndexMinDistance;
        }

        /// <returns>Two Vectors holding the minimum and maximum index offset for sampling points of daEfficiencies (in X and Y direction) given
        /// current position and optimization setup info (ReferenceDistanceForRestrictionValue, GratingParameterRestrictionValue and GratingParameter2RestrictionValue).</returns>
        private Vector[] getSamplingCandidatesForEfficiencySelection(DataArrayBase daEfficienciesWorkingOrder, VectorD position, List<double[]> listAvailablePositionsCurrentOptimization, TypeOfGratingRegion typeOfGratingRegion)
        {
            // The region type picks which stored list of positions and parameter values is
            // searched. Any value other than incoupling or outcoupling falls through to the EPE
            // list.
            List<double[]> listAvailablePositionsAndEfficiencyDistribution = null;
            switch (typeOfGratingRegion)
            {
                case TypeOfGratingRegion.IncouplingRegion:
                    // Only EPE and outcoupling regions have stored lists, so incoupling is
                    // rejected at once.
                    throw new ArgumentException("Method for sampling candidates not available for incoupling grating.");
                case TypeOfGratingRegion.OutcouplingRegion:
                    listAvailablePositionsAndEfficiencyDistribution = _positionsAndEfficiencyDistributionOutcouplingAll;
                    break;
                case TypeOfGratingRegion.EPERegion:
                default:
                    listAvailablePositionsAndEfficiencyDistribution = _positionsAndEfficiencyDistributionEPEAll;
                    break;
            }
            double dblMinDistance = double.MaxValue;
            int IndexOfMinimum = -1;

            // Each stored entry holds x and y at indices 0 and 1, grating parameter 1 at index 2
            // and, for 2D data, parameter 2 at index 3. The loop keeps the entry nearest to
            // position by Euclidean distance.
            for (int i = 0; i < listAvailablePositionsAndEfficiencyDistribution.Count; i++)
            {
                VectorD vecDistance = new VectorD(listAvailablePositionsAndEfficiencyDistribution[i][0], listAvailablePositionsAndEfficiencyDistribution[i][1]) - position;
                double dblDistance = vecDistance.Abs();
                if (dblDistance < dblMinDistance)
                {
                    dblMinDistance = dblDistance;
                    IndexOfMinimum = i;
                }
            }
            bool boolFromOptimizationSetup = false;
            // Positions from the current optimization compete with the stored ones. Only a
            // strictly closer one replaces the stored match, so on a tie the stored list wins.
            for (int i = 0; i < listAvailablePositionsCurrentOptimization.Count; i++)
            {
                VectorD vecPositionToEvaluate = new VectorD(listAvailablePositionsCurrentOptimization[i][0], listAvailablePositionsCurrentOptimization[i][1]);
                VectorD vecDistance = vecPositionToEvaluate - position;
                double dblDistance = vecDistance.Abs();
                if (dblDistance < dblMinDistance)
                {
                    dblMinDistance = dblDistance;
                    // IndexOfMinimum is shared by both lists, and boolFromOptimizationSetup
                    // records which list it points into. Every later lookup must read from the
                    // list that flag selects.
                    IndexOfMinimum = i;
                    boolFromOptimizationSetup = true;
                }
            }
            Vector[] vecResultCandidates;
            double dblGratingParameterClosestValue;
            double dblMinValue, dblMaxValue, dblLengthRange;
            bool boolHit;
            int nIndexMin, nIndexMax;
            if (daEfficienciesWorkingOrder is DataArray1D)

            {
                DataArray1D da = daEfficienciesWorkingOrder as DataArray1D;

                // With both lists empty the whole axis is returned. This also keeps the -1 left in
                // IndexOfMinimum from ever being used as an index.
                if (listAvailablePositionsAndEfficiencyDistribution.Count == 0 && listAvailablePositionsCurrentOptimization.Count == 0)
                {
                    return new Vector[] { new Vector(0, da.NoOfDataPoints - 1) };
                }
                else if (GratingParameterRestrictionValue >= 1)
                {
                    // A restriction of 1 or more lifts the limit, and the full index range is
                    // searched.
                    return new Vector[] { new Vector(0, da.NoOfDataPoints - 1) };
                }
                else
                {
                    // The window is centred on parameter 1 of the nearest known position.
                    dblGratingParameterClosestValue = boolFromOptimizationSetup ? listAvailablePositionsCurrentOptimization[IndexOfMinimum][2] : listAvailablePositionsAndEfficiencyDistribution[IndexOfMinimum][2];
                    // The parameter range comes from the ranges of the region type passed in.
                    dblLengthRange = typeOfGratingRegion == TypeOfGratingRegion.EPERegion ? MinMaxGratingParameter1_EPE.Y - MinMaxGratingParameter1_EPE.X : MinMaxGratingParameter1_Out.Y - MinMaxGratingParameter1_Out.X;
                    // The half-width grows linearly with the distance to that position. For
                    // example, distance 0.5, ReferenceDistanceForRestrictionValue 1,
                    // GratingParameterRestrictionValue 0.2 and range length 100 give 0.5 / 1 * 0.2
                    // * 100 = 10, so a closest value of 300 yields 290 to 310. At distance 0 the
                    // window shrinks to a single coordinate.
                    dblMinValue = dblGratingParameterClosestValue - dblMinDistance / ReferenceDistanceForRestrictionValue * GratingParameterRestrictionValue
                        * dblLengthRange;
                    dblMaxValue = dblGratingParameterClosestValue + dblMinDistance / ReferenceDistanceForRestrictionValue * GratingParameterRestrictionValue
                        * dblLengthRange;
                    boolHit = false;
                    // The coordinate bounds are turned into sample indices of the efficiency
                    // array. The hit flag is set by reference and is not read afterwards.
                    nIndexMin = (int)da.IndexOfDataPointAtCoordinate(dblMinValue, true, ref boolHit);
                    nIndexMax = (int)da.IndexOfDataPointAtCoordinate(dblMaxValue, true, ref boolHit);
                    vecResultCandidates = new Vector[] { new Vector(nIndexMin, nIndexMax) };
                }
                return vecResultCandidates;
            }
            else
            {
                DataArray2D da = (daEfficienciesWorkingOrder as DataArray2D);
                // Same rules for 2D data, with one window per parameter axis.
                if (listAvailablePositionsAndEfficiencyDistribution.Count == 0 && listAvailablePositionsCurrentOptimization.Count == 0)
                {
                    return new Vector[] { new Vector(0, da.NoOfDataPoints_X - 1), new Vector(0, da.NoOfDataPoints_Y - 1) };
                }
                else if (GratingParameterRestrictionValue >= 1 && GratingParameter2RestrictionValue >= 1)
                {
                    // The full grid is returned only when both restrictions are 1 or more. If just
                    // one is, that axis still gets a window from the formula; that restriction
                    // only scales its width.
                    return new Vector[] { new Vector(0, da.NoOfDataPoints_X - 1), new Vector(0, da.NoOfDataPoints_Y - 1) };
                }
                else
                {
                    // Entries 2 and 3 of the nearest position give the centres for parameter 1 and
                    // parameter 2.
                    double dblGratingParameters1ClosestValue = boolFromOptimizationSetup ? listAvailablePositionsCurrentOptimization[IndexOfMinimum][2] : listAvailablePositionsAndEfficiencyDistribution[IndexOfMinimum][2];
                    bool dummy = false;
                    double dblGratingParameters2ClosestValue = boolFromOptimizationSetup ? listAvailablePositionsCurrentOptimization[IndexOfMinimum][3] : listAvailablePositionsAndEfficiencyDistribution[IndexOfMinimum][3];
                    double dblLengthRange1 = typeOfGratingRegion == TypeOfGratingRegion.EPERegion ? MinMaxGratingParameter1_EPE.Y - MinMaxGratingParameter1_EPE.X : MinMaxGratingParameter1_Out.Y - MinMaxGratingParameter1_Out.X;
                    // Same half-width formula as in 1D, here for parameter 1 with
                    // GratingParameterRestrictionValue and the parameter-1 range of the region.
                    double dblGP1CurrentValueMin = dblGratingParameters1ClosestValue - dblMinDistance / ReferenceDistanceForRestrictionValue * GratingParameterRestrictionValue
                        * dblLengthRange1;
                    double dblGP1CurrentValueMax = dblGratingParameters1ClosestValue + dblMinDistance / ReferenceDistanceForRestrictionValue * GratingParameterRestrictionValue
                        * dblLengthRange1;
                    // Parameter 1 maps to the X axis of the efficiency array.
                    int nIndexMinGP1 = (int)da.IndexOfDataPointAtCoordinate_X(dblGP1CurrentValueMin, true, ref dummy);
                    int nIndexMaxGP1 = (int)da.IndexOfDataPointAtCoordinate_X(dblGP1CurrentValueMax, true, ref dummy);

                    // Parameter 2 uses its own restriction value and its own range length, so the
                    // two axes can have windows of different widths.
                    double dblLengthRange2 = typeOfGratingRegion == TypeOfGratingRegion.EPERegion ? MinMaxGratingParameter2_EPE.Y - MinMaxGratingParameter2_EPE.X : MinMaxGratingParameter2_Out.Y - MinMaxGratingParameter2_Out.X;
                    double dblGP2CurrentValueMin = dblGratingParameters2ClosestValue - dblMinDistance / ReferenceDistanceForRestrictionValue * GratingParameter2RestrictionValue
                        * dblLengthRange2;
                    double dblGP2CurrentValueMax = dblGratingParameters2ClosestValue + dblMinDistance / ReferenceDistanceForRestrictionValue * GratingParameter2RestrictionValue
                        * dblLengthRange2;
                    // Parameter 2 maps to the Y axis.
                    int nIndexMinGP2 = (int)da.IndexOfDataPointAtCoordinate_Y(dblGP2CurrentValueMin, true, ref dummy);
                    int nIndexMaxGP2 = (int)da.IndexOfDataPointAtCoordinate_Y(dblGP2CurrentValueMax, true, ref dummy);
                    if (ShowEfficiencyCurvesDuringOptimization)
                    {
                        VectorD vecPositioncorresponding = new VectorD()
                        {
                            X = boolFromOptimizationSetup ? listAvailablePositionsCurrentOptimization[IndexOfMinimum][0] : listAvailablePositionsAndEfficiencyDistribution[IndexOfMinimum][0],
                            Y = boolFromOptimizationSetup ? listAvailablePositionsCurrentOptimization[IndexOfMinimum][1] : listAvailablePositionsAndEfficiencyDistribution[IndexOfMinimum][1]
                        };
                    }

                    // Results are ordered X range first and Y range second, which is the order
                    // both select methods read them in.
                    vecResultCandidates = new Vector[] { new Vector(nIndexMinGP1, nIndexMaxGP1), new Vector(nIndexMinGP2, nIndexMaxGP2) };
                }
                return vecResultCandidates;

            }


        }


        /// <summary>
        /// For each sample of the Rayleigh-coefficient array, the sample's 2x2 coefficient matrix
        /// is set on the chosen outcoupling channel. The incident mesh field is then propagated
        /// through the modified outcoupling operator, and the scattered flux is turned into an
        /// efficiency relative to the source. The result is returned on the same coordinates as the
        /// coefficient array.
        /// </summary>
        private DataArrayBase calculateEfficienciesForOutcoupling_Flux(MeshDataContainer mdcIncident, Vector3D scatteredDirectionInSurfaceCS, double efficiencyIncidentLight, bool ZeroOrderProcessing, DataArrayBase daRayleighCoefficientsInGratingCS, double n_Out)
        {
            ComplexField cfEfficiency;

            if (daRayleighCoefficientsInGratingCS is DataArray1D)
            {
                // 1D coefficient data gives an N x 1 field, so the inner loop below runs once for
                // each X sample.
                cfEfficiency = new ComplexField(new Vector((daRayleighCoefficientsInGratingCS as DataArray1D).NoOfDataPoints, 1));

            }
            else 
                cfEfficiency = new ComplexField (new Vector((daRayleighCoefficientsInGratingCS as DataArray2D).NoOfDataPoints_X, (daRayleighCoefficientsInGratingCS as DataArray2D).NoOfDataPoints_Y));


            Vector3D vecIncidentK = Vector3D.UndefinedVector;
            // The incident direction is taken from the first mesh node whose direction is defined.
            // Only its Z sign is used below.
            for (int i = 0; i < mdcIncident.GetMesh().NumberOfNodes; i++)
            {

                Vector3D vecK_i = mdcIncident.GetDirectionAtNodeData()[i];
                if (!vecK_i.IsUndefined)
                {
                    vecIncidentK = vecK_i;
                    break;
                }
            }

            BoundaryOperatorSurfaceWithGratingLayout op = _boundarySegmentOutcouplingModified.Operator as BoundaryOperatorSurfaceWithGratingLayout;

            GratingRegion outcouplingRegion = op.SurfaceLayoutOfOperator.SurfaceRegions[SurfaceAndRegionIndexOutcoupling.Y] as GratingRegion;
            List<Grating1DChannelInformation> gratingChannels = null;
            BoundaryOperatoreDirectionMode opDirMode;
            // The Z signs of the incident and scattered directions select the operator direction
            // mode and the matching channel list. For example, incident Z > 0 with scattered Z <=
            // 0 gives PlusMinus.
            if (vecIncidentK.Z > 0)
            {
                if (scatteredDirectionInSurfaceCS.Z > 0)
                {
                    opDirMode = BoundaryOperatoreDirectionMode.PlusPlus;
                    gratingChannels = outcouplingRegion.GratingChannelsPlusPlus;
                }
                else
                {
                    opDirMode = BoundaryOperatoreDirectionMode.PlusMinus;
                    gratingChannels = outcouplingRegion.GratingChannelsPlusMinus;
                }
            }
            else
            {
                if (scatteredDirectionInSurfaceCS.Z > 0)
                {
                    opDirMode = BoundaryOperatoreDirectionMode.MinusPlus;
                    gratingChannels = outcouplingRegion.GratingChannelsMinusPlus;
                }
                else
                {
                    opDirMode = BoundaryOperatoreDirectionMode.MinusMinus;
                    gratingChannels = outcouplingRegion.GratingChannelsMinusMinus;
                }
            }
            int indexOfZeroOrder = -1;
            int iOrderToProcess = 0;
            // With ZeroOrderProcessing the first channel whose X order is 0 is used, and
            // iOrderToProcess stays 0. Otherwise the first channel with a nonzero X order is used,
            // and its order is passed to the operator.
            for (int j = 0; j < gratingChannels.Count; j++)
            {
                if (ZeroOrderProcessing)
                {
                    if (gratingChannels[j].OrderNumber.X != 0)
                    {
                        continue;
                    }
                    indexOfZeroOrder = j;
                    break;
                }
                else
                {
                    if (gratingChannels[j].OrderNumber.X != 0)
                    {
                        indexOfZeroOrder = j;
                        iOrderToProcess = gratingChannels[j].OrderNumber.X;
                        break;
                    }
                }
            }
            // Packs the outcoupling region index and the processed order for the Apply call. The Z
            // component is 0.
            Vector3D regionIndexAndOrder = new Vector3D(SurfaceAndRegionIndexOutcoupling.Y, iOrderToProcess, 0);
            DateTime dtimeStart = DateTime.Now;
            Globals.DataDisplay.LogMessage("Calculation of efficiency by flux started …");

            // Starts as null and is filled by reference on each Apply call.
            List<MeshDataContainer> listMeshDataContainerScattered = null;
            for (int nSurfacePoint_X = 0; nSurfacePoint_X < cfEfficiency.SamplingPoints.X; nSurfacePoint_X++)
            {
                for (int nSurfacePoint_Y = 0; nSurfacePoint_Y < cfEfficiency.SamplingPoints.Y; nSurfacePoint_Y++)
                {
                    // Data components 0 to 3 of the coefficient array fill the matrix entries 11,
                    // 12, 21 and 22, in that order.
                    Matrix2x2C mat = new Matrix2x2C();
                    if (daRayleighCoefficientsInGratingCS is DataArray1D)
                    {
                        mat.MEntry11 = (daRayleighCoefficientsInGratingCS as DataArray1D).Data[0][nSurfacePoint_X];
                        mat.MEntry12 = (daRayleighCoefficientsInGratingCS as DataArray1D).Data[1][nSurfacePoint_X];
                        mat.MEntry21 = (daRayleighCoefficientsInGratingCS as DataArray1D).Data[2][nSurfacePoint_X];
                        mat.MEntry22 = (daRayleighCoefficientsInGratingCS as DataArray1D).Data[3][nSurfacePoint_X];

                    }
                    else
                    {
                        mat.MEntry11 = (daRayleighCoefficientsInGratingCS as DataArray2D).Data[0][nSurfacePoint_X, nSurfacePoint_Y];
                        mat.MEntry12 = (daRayleighCoefficientsInGratingCS as DataArray2D).Data[1][nSurfacePoint_X, nSurfacePoint_Y];
                        mat.MEntry21 = (daRayleighCoefficientsInGratingCS as DataArray2D).Data[2][nSurfacePoint_X, nSurfacePoint_Y];
                        mat.MEntry22 = (daRayleighCoefficientsInGratingCS as DataArray2D).Data[3][nSurfacePoint_X, nSurfacePoint_Y];
                    }
                    // This overwrites the coefficient on the channel object of the operator's own
                    // region before Apply runs, so each sample is propagated with its own matrix.
                    // After the loop, the channel keeps the matrix of the last sample.
                    gratingChannels[indexOfZeroOrder].RayleighCoefficientForPropagation = mat;

                    // The region-and-order vector and the Stratton-Chu numerical engine fix what
                    // Apply computes. The incident container is reused unchanged for every sample.
                    op.Apply(opDirMode, _mediumBeforeOperatorForOutcoupling, _mediumAfterOperatorForOutcoupling
                            , _boundarySegmentOutcouplingModified.Interface
                            , mdcIncident, ref listMeshDataContainerScattered, false, false, PropagationEngine.StrattonChu_LibraryEFie_Numerical, regionIndexAndOrder, false);
                    // The flux comparison below reads element 0 only, so any other count of output
                    // fields is rejected.
                    if(listMeshDataContainerScattered.Count != 1)
                    {
                        throw new ArgumentException("More than one output field is not expected.");
                    }
                    //use fluxes to calculate efficiency. because of different medium in source volume and in substrate,
                    //we need to scale the results with the different speeds of the light in the two mediums, see eq. A9 in https://doi.org/10.1117/1.OE.61.8.085101
                    double dblEfficiency = calculateEfficiency(_mdcSource,_refractiveIndexAtSource, listMeshDataContainerScattered[0],n_Out) / efficiencyIncidentLight;
                    cfEfficiency[nSurfacePoint_X, nSurfacePoint_Y] = dblEfficiency;

                }
            }
            Globals.DataDisplay.LogMessage("Calculation of efficiency by flux finished (" + (DateTime.Now - dtimeStart).ToString() + ")");

            // The result keeps the sampling distance, origin, coordinate property and comments of
            // the coefficient array, so its indices line up with the parameter grid used by the
            // select methods.
            if (daRayleighCoefficientsInGratingCS is DataArray1D)
            {
                return new DataArray1D(new ComplexField1DArray(new ComplexField[] { cfEfficiency })
                , new PhysicalProperty[] { PhysicalProperty.DiffractionEfficiency }, new string[] { "Efficiency" }
                , (daRayleighCoefficientsInGratingCS as DataArray1D).SamplingDistance, (daRayleighCoefficientsInGratingCS as DataArray1D).CoordinateOfFirstDataPoint, (daRayleighCoefficientsInGratingCS as DataArray1D).PhysicalPropertyOfCoordinates, (daRayleighCoefficientsInGratingCS as DataArray1D).CommentOfCoordinates, null, InterpolationMethod.Linear);
            }
            else
                return new DataArray2D(new ComplexFieldArray(new ComplexField[] { cfEfficiency })
                    , new PhysicalProperty[] { PhysicalProperty.DiffractionEfficiency }, new string[] { "Efficiency" }
                    , (daRayleighCoefficientsInGratingCS as DataArray2D).SamplingDistance_X, (daRayleighCoefficientsInGratingCS as DataArray2D).CoordinateOfFirstDataPoint_X, (daRayleighCoefficientsInGratingCS as DataArray2D).PhysicalPropertyOf_X_Coordinates, (daRayleighCoefficientsInGratingCS as DataArray2D).CommentOfCoordinates_X
                    , (daRayleighCoefficientsInGratingCS as DataArray2D).SamplingDistance_Y, (daRayleighCoefficientsInGratingCS as DataArray2D).CoordinateOfFirstDataPoint_Y, (daRayleighCoefficientsInGratingCS as DataArray2D).PhysicalPropertyOf_Y_Coordinates, (daRayleighCoefficientsInGratingCS as DataArray2D).CommentOfCoordinates_Y
                    , null, InterpolationMethod.Linear, InterpolationMethod.Linear);

        }

        /// <summary>
        /// Calculates Diffraction efficiency distribution for scattered light defined by scatteredDirectionInSurfaceCS and the Rayleigh coefficients
        /// </summary>
        private DataArrayBase calculateEfficienciesForInputParameters(Matrix2x2C fieldScalingInSurfaceCS_In, VectorC fieldValuesInSurfaceCS_In, Vector3D directionInSurfaceCS_In, Vector3D scatteredDirectionInSurfaceCS, Quaternion rotationMatrixSurfaceToGratingCS, DataArrayBase daRayleighCoefficientsInGratingCS, double n_In, double n_Out)
        {
            // The output grid copies the size of the coefficient array: N x 1 for 1D data, X by Y
            // samples for 2D data.
            ComplexField cfEfficiency;

            if (daRayleighCoefficientsInGratingCS is DataArray1D)
            {
                cfEfficiency = new ComplexField(new Vector((daRayleighCoefficientsInGratingCS as DataArray1D).NoOfDataPoints, 1));

            }
            else
                cfEfficiency = new ComplexField(new Vector((daRayleighCoefficientsInGratingCS as DataArray2D).NoOfDataPoints_X, (daRayleighCoefficientsInGratingCS as DataArray2D).NoOfDataPoints_Y));

            // Every sample is evaluated independently. Only the sample index changes between
            // calls.
            for (int nSurfacePoint_X = 0; nSurfacePoint_X < cfEfficiency.SamplingPoints.X; nSurfacePoint_X++)
            {
                for (int nSurfacePoint_Y = 0; nSurfacePoint_Y < cfEfficiency.SamplingPoints.Y; nSurfacePoint_Y++)
                {
                    Vector3C vecEFieldRotatedMatrix;
                    // The per-sample value comes from
                    // calculateEfficiencyAndRayleighMatrixForScatteredWave using the sample's
                    // index, instead of propagating a mesh through the operator as the flux
                    // variant does. The rotated field returned through out is not kept.
                    double dblEfficiency = calculateEfficiencyAndRayleighMatrixForScatteredWave(
                                                                                fieldScalingInSurfaceCS_In,
                                                                                fieldValuesInSurfaceCS_In,
                                                                                directionInSurfaceCS_In,
                                                                                scatteredDirectionInSurfaceCS, rotationMatrixSurfaceToGratingCS,
                                                                                daRayleighCoefficientsInGratingCS,
                                                                                new Vector(nSurfacePoint_X, nSurfacePoint_Y),
                                                                                n_In,
                                                                                n_Out,
                                                                                out vecEFieldRotatedMatrix);

                    cfEfficiency[nSurfacePoint_X, nSurfacePoint_Y] = dblEfficiency;
                }
            }


            // Packaged the same way as the flux result: a DiffractionEfficiency array on the input
            // coordinates with linear interpolation.
            if (daRayleighCoefficientsInGratingCS is DataArray1D)
            {
                return new DataArray1D(new ComplexField1DArray(new ComplexField[] { cfEfficiency })
                , new PhysicalProperty[] { PhysicalProperty.DiffractionEfficiency }, new string[] { "Efficiency" }
                , (daRayleighCoefficientsInGratingCS as DataArray1D).SamplingDistance, (daRayleighCoefficientsInGratingCS as DataArray1D).CoordinateOfFirstDataPoint, (daRayleighCoefficientsInGratingCS as DataArray1D).PhysicalPropertyOfCoordinates, (daRayleighCoefficientsInGratingCS as DataArray1D).CommentOfCoordinates, null, InterpolationMethod.Linear);
            }
            else
                return new DataArray2D(new ComplexFieldArray(new ComplexField[] { cfEfficiency })
                    , new PhysicalProperty[] { PhysicalProperty.DiffractionEfficiency }, new string[] { "Efficiency" }
                    , (daRayleighCoefficientsInGratingCS as DataArray2D).SamplingDistance_X, (daRayleighCoefficientsInGratingCS as DataArray2D).CoordinateOfFirstDataPoint_X, (daRayleighCoefficientsInGratingCS as DataArray2D).PhysicalPropertyOf_X_Coordinates, (daRayleighCoefficientsInGratingCS as DataArray2D).CommentOfCoordinates_X
                    , (daRayleighCoefficientsInGratingCS as DataArray2D).SamplingDistance_Y, (daRayleighCoefficientsInGratingCS as DataArray2D).CoordinateOfFirstDataPoint_Y, (daRayleighCoefficientsInGratingCS as DataArray2D).PhysicalPropertyOf_Y_Coordinates, (daRayleighCoefficientsInGratingCS as DataArray2D).CommentOfCoordinates_Y
                    , null, InterpolationMethod.Linear, InterpolationMethod.Linear);




        }
    }
}
