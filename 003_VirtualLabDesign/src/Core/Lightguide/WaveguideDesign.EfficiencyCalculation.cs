/*
 * Computes how much power passes from one field to another at a grating or waveguide step, and
 * turns optimized per-position values into grating regions of a light path. Efficiencies come
 * either from the chief ray of two mesh data containers, compared in a plane-wave formula, or from
 * field values summed over the whole footprint and normalised by a source flux that is cached in a
 * field the first time it is needed. The scattered-wave routine rotates field scaling into grating
 * coordinates, applies a Rayleigh matrix read from a data array, rotates back and feeds the same
 * plane-wave formula. Chief-ray positions of many containers are grouped into lines along their
 * direction and sorted by distance. The last routine splits an outcoupling or EPE region into
 * Voronoi cells, one per position, and writes each cell's two values into its grating stack or
 * channel efficiencies.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization.Formatters.Binary;
using VirtualLabAPI;
using VirtualLabAPI.Core;
using VirtualLabAPI.Core.FieldRepresentations;
using VirtualLabAPI.Core.GeometryDescription;
using VirtualLabAPI.Core.LightPath;
using VirtualLabAPI.Core.Numerics;
using VirtualLabAPI.Core.Numerics.Region2D;
using VirtualLabAPI.Core.Propagation;
using System.Windows.Forms;
using System.Data.OleDb;
using System.Drawing;
using VirtualLabAPI.Core.OpticalSystems;
using VirtualLabAPI.Core.Materials;
using VirtualLabAPI.Core.Interfaces.Operators.GeometricRegion;
using VirtualLabAPI.Core.SupportFunctions;
using C1.Win.C1FlexGrid;
using VirtualLab.Programming;
using System.Linq;

namespace VirtualLab.Design.Core.Lightguide
{
    /// <summary>
    /// Class to offer optimization routines for the design of waveguide based Head-up-displays
    /// </summary>
    public partial class WaveguideDesign
    {
        #region Private Methods
        /// <summary>
        /// Returns the efficiency of one scattered plane wave and hands back its 3D field vector in
        /// surface coordinates. The incoming field-scaling matrix is moved into grating
        /// coordinates, multiplied by the 2x2 Rayleigh matrix picked from the data array at
        /// indexInDataArray, and the product is moved back to surface coordinates. Incoming and
        /// scattered field vectors are then built from the same 2D field values and compared by
        /// calculateEfficiencyForPlaneWavewithPolarisationState.
        /// </summary>
        private double calculateEfficiencyAndRayleighMatrixForScatteredWave(Matrix2x2C fieldScalingInSurfaceCS_In,
            VectorC fieldValuesInSurfaceCS_In,
            Vector3D directionInSurfaceCS_In,
            Vector3D scatteredDirectionInSurfaceCS,
            Quaternion rotationMatrixSurfaceToGratingCS,
            DataArrayBase daRayleighCoefficientsInGratingCS,
            Vector indexInDataArray,
            double n_In,
            double n_Out,
            out Vector3C fieldVectorInSurfaceCS_Out)
        {
            #region Preparation
            //Transform matrix to grating coordinate system
            Matrix2x2C fieldScalingInGratingCS_In =
                RayTracingSupportFunction.CalculateFieldScalingMatrixIntoOtherCS(fieldScalingInSurfaceCS_In,
                    directionInSurfaceCS_In,
                    rotationMatrixSurfaceToGratingCS);

            // The conjugate of the rotation quaternion reverses the rotation, so it carries the
            // scattered scaling from grating coordinates back to surface coordinates.
            Quaternion inverseRotation = rotationMatrixSurfaceToGratingCS.Conjugate;
            // The scattered direction is needed in grating coordinates because the back
            // transformation starts from that system.
            Vector3D directionInGratingCS_Out = rotationMatrixSurfaceToGratingCS * scatteredDirectionInSurfaceCS;

            Matrix2x2C fieldScalingInGratingCS_Out;
            Matrix2x2C rayleighMatrix = new Matrix2x2C();
            // The array holds four data sets, one per matrix entry, in the order 11, 12, 21, 22. A
            // 1D array is addressed with indexInDataArray.X only; any other array must be a
            // DataArray2D and is addressed with X and Y.
            if (daRayleighCoefficientsInGratingCS is DataArray1D)
            {
                rayleighMatrix.MEntry11 = (daRayleighCoefficientsInGratingCS as DataArray1D).Data[0][(long)indexInDataArray.X];
                rayleighMatrix.MEntry12 = (daRayleighCoefficientsInGratingCS as DataArray1D).Data[1][(long)indexInDataArray.X];
                rayleighMatrix.MEntry21 = (daRayleighCoefficientsInGratingCS as DataArray1D).Data[2][(long)indexInDataArray.X];
                rayleighMatrix.MEntry22 = (daRayleighCoefficientsInGratingCS as DataArray1D).Data[3][(long)indexInDataArray.X];
            }
            else
            {
                rayleighMatrix.MEntry11 = (daRayleighCoefficientsInGratingCS as DataArray2D).Data[0][(long)indexInDataArray.X, (long)indexInDataArray.Y];
                rayleighMatrix.MEntry12 = (daRayleighCoefficientsInGratingCS as DataArray2D).Data[1][(long)indexInDataArray.X, (long)indexInDataArray.Y];
                rayleighMatrix.MEntry21 = (daRayleighCoefficientsInGratingCS as DataArray2D).Data[2][(long)indexInDataArray.X, (long)indexInDataArray.Y];
                rayleighMatrix.MEntry22 = (daRayleighCoefficientsInGratingCS as DataArray2D).Data[3][(long)indexInDataArray.X, (long)indexInDataArray.Y];
            }
            //prepare calculations:
            //- Calculate total scaling leading to d scaling in polarisation base coordinate system
            //- Calculate scattered polarisation base state
            fieldScalingInGratingCS_Out = RayTracingSupportFunction.CalculateFieldScalingMatrixIntoOtherCS(rayleighMatrix * fieldScalingInGratingCS_In, directionInGratingCS_Out, inverseRotation);

            #endregion
            #region Calculation of results
            // The incoming field vector applies the unrotated surface scaling to the 2D field
            // values and lifts the result to 3D along the incoming direction.
            VectorC help = fieldScalingInSurfaceCS_In * fieldValuesInSurfaceCS_In;
            Vector3C fieldVectorInSurfaceCS_In = RayTracingSupportFunction.Calculate3DFieldVectorFrom2D(help.X, help.Y, directionInSurfaceCS_In);

            // The scattered field reuses the incoming 2D field values, so every change in
            // amplitude and polarisation comes from the combined scaling that holds the Rayleigh
            // matrix.
            help = fieldScalingInGratingCS_Out * fieldValuesInSurfaceCS_In;
            fieldVectorInSurfaceCS_Out = RayTracingSupportFunction.Calculate3DFieldVectorFrom2D(help.X, help.Y, scatteredDirectionInSurfaceCS);

            
            // The refractive indices enter only here, through the ratio n_Out / n_In in the
            // plane-wave formula.
            return calculateEfficiencyForPlaneWavewithPolarisationState(
                fieldVectorInSurfaceCS_In, directionInSurfaceCS_In, n_In,
                fieldVectorInSurfaceCS_Out, scatteredDirectionInSurfaceCS, n_Out);

            #endregion

        }

        /// <summary>
        /// Returns the power ratio between the field in mdc1 (medium refractiveIndex1) and the
        /// field in mdc2 (medium refractiveIndex2). With UseFullFootStepInformationForDesign the
        /// whole footprint of each container is summed. Otherwise only the chief ray of each
        /// container is compared, with field vectors from calculate3DFieldVector.
        /// </summary>
        private double calculateEfficiency(MeshDataContainer mdc1, double refractiveIndex1, MeshDataContainer mdc2, double refractiveIndex2)
        {
            #region Calculation with foot print information
            if (UseFullFootStepInformationForDesign)
            {
                // The source flux is computed once and cached in _fluxSourceField. While that
                // field holds a number, later calls reuse it, so a different source field is only
                // picked up after the field is set back to NaN.
                if (double.IsNaN(_fluxSourceField))
                {
                    //Convert mdc to ray bundle
                    RayBundleInformation rbSource = RayTracingSupportFunction.ConvertMDCToRayBundle(mdc1,
                        PropagationEngine.PhysicalOptics, new HomogeneousMedium(
                        new StandardMaterial("Material Source", refractiveIndex1)), mdc1, false);

                    // Non-equidistant mode sums directly over the ray nodes; equidistant mode
                    // first resamples onto a regular 51 x 51 grid. The same flag selects the mode
                    // for the output field below, so source and output are summed the same way.
                    if(PerformFluxEvaluationForNonEquidistantData)
                    {
                        // Node mapping for the source is resolved in a plain Cartesian system,
                        // while the output below uses the outcoupling surface system.
                        rbSource.ResolveMappingInformationOnNodes(new CartesianCoordinateSystem());
                        double value = 0;
                        for (int i = 0; i < rbSource.NumberOfNodesWithinRayBundle; i++)
                        {
                            VLRayInformation rayInfo = rbSource[i];
                            // Nodes with an undefined position or direction add nothing to the
                            // sum.
                            if (rayInfo.Position.IsUndefined == false)
                            {
                                if (rayInfo.Direction.IsUndefined == false)
                                {
                                    Complex Ex = rbSource.EvaluateFieldValue( HarmonicFieldComponents.Ex,i, true, true);
                                    Complex Ey = rbSource.EvaluateFieldValue(HarmonicFieldComponents.Ey,i, true, true);
                                    Complex Ez = rbSource.EvaluateFieldValue(HarmonicFieldComponents.Ez, i, true, true);

                                    // Each ray adds the sum of the Norm() values of its three
                                    // electric components, weighted by the z direction cosine of
                                    // that ray, so rays that travel more obliquely count less.
                                    double value2 = Ex.Norm() + Ey.Norm() + Ez.Norm();
                                    double weight = rayInfo.Direction.Z;
                                    value = value + value2 * weight;
                                }
                            }
                        }
                        // Multiplying by the refractive index matches the output flux, which is
                        // scaled by refractiveIndex2 in the same way before the ratio is taken.
                        _fluxSourceField = value * refractiveIndex1;
                    }
                    else
                    {
                        //Calculate field size
                        PhysicalValueRange xRange;
                        PhysicalValueRange yRange;

                        rbSource.CalculateFieldSize(false,out xRange , out yRange);

                        // The grid spans 2.1 times the largest absolute extent on each axis, a
                        // little more than the full width the field covers. For an x range of -3
                        // to 2 the width is 2.1 * 3 = 6.3, and the sampling distance below is 6.3
                        // / 51, about 0.124.
                        VectorD sizeFF = new VectorD(2.1 * Math.Max(Math.Abs(xRange.Value1), Math.Abs(xRange.Value2)), 2.1 * Math.Max(Math.Abs(yRange.Value1), Math.Abs(yRange.Value2)));
                        // These sampling parameters are kept in a field because the equidistant
                        // output branch reuses them, so that branch depends on a source flux
                        // having been computed in equidistant mode first.
                        _sParaForEvaluationOfFootPrintFlux = new SamplingParameters();
                        _sParaForEvaluationOfFootPrintFlux.SamplingPoints = new Vector(51, 51);
                        _sParaForEvaluationOfFootPrintFlux.SamplingDistance = sizeFF / _sParaForEvaluationOfFootPrintFlux.SamplingPoints;

                        // The grid is centred on the chief-ray position in x and y.
                        Vector3D chiefRayPosition = mdc1.GetMesh().GetNodePosition(mdc1.IndexChiefRay);
                        RayBundleInformationConverter converter = new RayBundleInformationConverter(rbSource,
                            _sParaForEvaluationOfFootPrintFlux, new VectorD(chiefRayPosition.X, chiefRayPosition.Y));

                        // The chief-ray direction is passed to the converter and later weights
                        // every grid point, because the resampled grid carries no direction per
                        // point.
                        Vector3D directionChiefRay = mdc1.GetDirectionAtNodeData()[mdc1.IndexChiefRay];
                        ComplexField Ex, Ey, Ez, Hx, Hy, Hz;
                        converter.ConvertToEquidistantFieldComponent(true, directionChiefRay, null,
                            true, true, true, false, false, false,
                            out Ex, out Ey, out Ez, out Hx, out Hy, out Hz);

                        double value = 0;
                        for (int yy = 0; yy < _sParaForEvaluationOfFootPrintFlux.SamplingPoints.Y; yy++)
                        {
                            for (int xx = 0; xx < _sParaForEvaluationOfFootPrintFlux.SamplingPoints.X; xx++)
                            {

                                Complex Ex01 = Ex[xx, yy];
                                Complex Ey01 = Ey[xx, yy];
                                Complex Ez01 = Ez[xx, yy];
                                double value2 = Ex01.Norm() + Ey01.Norm() + Ez01.Norm();
                                // Unlike the sum over rays, every sample here gets the same
                                // weight, the chief ray's z direction cosine.
                                double weight = directionChiefRay.Z;
                                value = value + value2 * weight;
                            }
                        }

                        _fluxSourceField = value * refractiveIndex1;
                    }
                }

                //Convert mdc to ray bundle
                RayBundleInformation rb = RayTracingSupportFunction.ConvertMDCToRayBundle(mdc2,
                    PropagationEngine.PhysicalOptics, new HomogeneousMedium(
                    new StandardMaterial("Material Source", refractiveIndex2)), mdc1, false);

                // The output flux is summed the same way as the source flux, but over mdc2 in
                // refractiveIndex2.
                double fllux = 0.0;
                if(PerformFluxEvaluationForNonEquidistantData)
                {
                    // Output node mapping is resolved in the outcoupling surface coordinate
                    // system, unlike the Cartesian system used for the source.
                    rb.ResolveMappingInformationOnNodes(_coordinateSystemSurfaceOutcoupling);
                    for (int i = 0; i < rb.NumberOfNodesWithinRayBundle; i++)
                    {
                        VLRayInformation rayInfo = rb[i];
                        if (rayInfo.Position.IsUndefined == false)
                        {
                            if (rayInfo.Direction.IsUndefined == false)
                            {
                                Complex Ex = rb.EvaluateFieldValue(HarmonicFieldComponents.Ex,i, true, true);
                                Complex Ey = rb.EvaluateFieldValue(HarmonicFieldComponents.Ey,i, true, true);
                                Complex Ez = rb.EvaluateFieldValue(HarmonicFieldComponents.Ez,i, true, true);

                                double value = Ex.Norm() + Ey.Norm() + Ez.Norm();
                                double weight = rayInfo.Direction.Z;
                                fllux = fllux + value * weight;
                            }
                        }
                    }
                }
                else
                {
                    // The output is resampled with the sampling parameters stored while the source
                    // flux was computed, so both grids have the same point count and spacing, each
                    // centred on its own chief ray.
                    Vector3D chiefRayPosition = mdc2.GetMesh().GetNodePosition(mdc2.IndexChiefRay);
                    RayBundleInformationConverter converter = new RayBundleInformationConverter(rb,
                        _sParaForEvaluationOfFootPrintFlux, new VectorD(chiefRayPosition.X, chiefRayPosition.Y));

                    Vector3D directionChiefRay = mdc2.GetDirectionAtNodeData()[mdc2.IndexChiefRay];
                    ComplexField Ex, Ey, Ez, Hx, Hy, Hz;
                    converter.ConvertToEquidistantFieldComponent(true, directionChiefRay, null,
                        true, true, true, false, false, false,
                        out Ex, out Ey, out Ez, out Hx, out Hy, out Hz);

                    ComplexAmplitude CA = new ComplexAmplitude(Ex, Ey);
                    CA.SamplingDistance = _sParaForEvaluationOfFootPrintFlux.SamplingDistance;



                    for (int yy = 0; yy < _sParaForEvaluationOfFootPrintFlux.SamplingPoints.Y; yy++)
                    {
                        for (int xx = 0; xx < _sParaForEvaluationOfFootPrintFlux.SamplingPoints.X; xx++)
                        {

                            Complex Ex01 = Ex[xx, yy];
                            Complex Ey01 = Ey[xx, yy];
                            Complex Ez01 = Ez[xx, yy];
                            double value = Ex01.Norm() + Ey01.Norm() + Ez01.Norm();
                            fllux = fllux + value * directionChiefRay.Z;
                        }
                    }
                }

                // Efficiency is (output sum * refractiveIndex2) / (source sum * refractiveIndex1).
                // For example, an output sum of 0.3 at index 1.0 against a source sum of 0.5 at
                // index 1.5 gives 0.3 / 0.75 = 0.4.
                return fllux * refractiveIndex2 / _fluxSourceField;
            }
            #endregion


            #region Calculation with chief ray
            // Chief-ray path: only the single chief-ray node of each container is compared.
            Vector3D directionInCSChiefRay_Inc = mdc1.GetDirectionAtNodeData()[mdc1.IndexChiefRay];
            Vector3C fieldVectorInCSChiefRay_Inc = calculate3DFieldVector(mdc1);

            Vector3D directionInCSChiefRay_Out = mdc2.GetDirectionAtNodeData()[mdc2.IndexChiefRay];
            Vector3C fieldVectorInCSChiefRay_Out = calculate3DFieldVector(mdc2);

            // The same formula as calculateEfficiencyForPlaneWavewithPolarisationState, written
            // out inline with the chief-ray data.
            return refractiveIndex2 / refractiveIndex1 * Math.Abs(directionInCSChiefRay_Out.Z / directionInCSChiefRay_Inc.Z) *
                (fieldVectorInCSChiefRay_Out.Norm() / fieldVectorInCSChiefRay_Inc.Norm());

            #endregion
        }

        /// <summary>
        /// Plane-wave efficiency: n2 / n1 times the ratio of the absolute z direction cosines times
        /// the ratio of the field-vector Norm() values. For n1 = 1.5, n2 = 1.0, z cosines 0.8 in
        /// and 0.6 out and a Norm ratio of 0.5, it gives (1 / 1.5) * 0.75 * 0.5 = 0.25.
        /// </summary>
        private double calculateEfficiencyForPlaneWavewithPolarisationState(Vector3C fieldVector1, Vector3D direction1, double refractiveIndex1,
            Vector3C fieldVector2, Vector3D direction2, double refractiveIndex2)
        {

            return refractiveIndex2 / refractiveIndex1 * Math.Abs(direction2.Z / direction1.Z) * (fieldVector2.Norm() / fieldVector1.Norm());

        }

        /// <summary>
        /// Builds the chief-ray field vector of a container with every factor stored on its nodes
        /// applied: field scaling, polarisation state, energy-conservation factor, absorption and
        /// complex interface response.
        /// </summary>
        private Vector3C calculate3DFieldVector(MeshDataContainer mdcToUse)
        {
            Matrix2x2C fieldScaling = mdcToUse.GetFieldScalingAtNodeData()[mdcToUse.IndexChiefRay];
            VectorC polarisationState = mdcToUse.GetFieldAtNodeData()[mdcToUse.IndexChiefRay];
            double energyConservation = mdcToUse.GetEnergyConservationFactor()[mdcToUse.IndexChiefRay];
            double absorption = mdcToUse.GeAbsorptionAtNodeData()[mdcToUse.IndexChiefRay];
            Complex icr = mdcToUse.GetComplexInterfaceResponse()[mdcToUse.IndexChiefRay];
            Vector3D directionInLocalCS = mdcToUse.GetDirectionAtNodeData()[mdcToUse.IndexChiefRay];
            // The energy-conservation factor is rescaled by the ratio of the source chief ray's z
            // direction cosine, taken from the _mdcSource field, to this container's, for example
            // 0.9 / 0.6 = 1.5. _mdcSource must therefore be set before this is called.
            energyConservation = energyConservation * Math.Abs(_mdcSource.GetDirectionAtNodeData()[_mdcSource.IndexChiefRay].Z / directionInLocalCS.Z);
            // The scaling matrix acts on the 2D polarisation state first; the scalar factors then
            // multiply both components alike.
            VectorC fieldIn = fieldScaling * polarisationState * energyConservation * absorption * icr;
            // The 2D result is lifted to 3D along the local chief-ray direction.
            return RayTracingSupportFunction.Calculate3DFieldVectorFrom2D(fieldIn.X, fieldIn.Y, directionInLocalCS);

        }

        /// <summary>
        /// Function to evaluate for each position in the region the reference position and sort it such that for each index the sum of MDCs can be evaluated for a distance based within a certain tolerance. 
        /// </summary>
        /// <param name="referencePosition">Reference position to which the distance should be calculated</param>
        /// <param name="listMDCs">List of MDCs which are assumed to be in the same region</param>
        /// <param name="listIndicesMDCsSorted">List of positions in the MDC List, where the first entry is the closest one and the last the futherst</param>
        /// <returns></returns>
        private List<List<Vector3D>> evaluateAndSortPositionsInRegion(Vector3D referencePosition, List<MeshDataContainer> listMDCs, out List<List<int>> listIndicesMDCsSorted)
        {
            // Only x and y are compared; the z of the reference and of every chief-ray position is
            // ignored.
            VectorD position = new VectorD(referencePosition.X, referencePosition.Y);
            List<Vector3D> chiefRayPositions = new List<Vector3D>();
            List<VectorD> directions = new List<VectorD>();
            // The chief-ray position and the in-plane direction of every container are collected
            // once, at the same index as in listMDCs, so every later index refers back to that
            // list.
            for (int i = 0; i < listMDCs.Count; i++)
            {
                MeshDataContainer mdc = listMDCs[i];
                var chief = mdc.IndexChiefRay;
                var pos = mdc.GetMesh().GetNodePosition(chief);
                var dir = mdc.GetDirectionAtNodeData()[chief];
                chiefRayPositions.Add(pos);
                directions.Add(new VectorD(dir.X,dir.Y));
            }

            List<List<Vector3D>> listPosList = new List<List<Vector3D>>();
            listIndicesMDCsSorted = new List<List<int>>();
            List<int> indicesAlreadyUsed = new List<int>();
            // Each pass of the outer loop builds one group: a seed plus every unused position
            // lying on the line through the seed along the seed's direction. The loop stops once
            // every container is assigned; an empty listMDCs still runs one pass, finds no seed
            // and breaks, which returns empty lists.
            do
            {
                // The seed is the unused chief ray closest to the reference position in x and y;
                // an index of -1 means none is left.
                int index = -1;
                double minValue = double.MaxValue;
                //Check which one is closest reference
                for (int i = 0; i < chiefRayPositions.Count; i++)
                {
                    if (indicesAlreadyUsed.Contains(i) == false)
                    {
                        double distance = (position - new VectorD(chiefRayPositions[i].X, chiefRayPositions[i].Y)).Abs();
                        if (distance < minValue)
                        {
                            index = i;
                            minValue = distance;
                            continue;
                        }
                    }
                }
                if (index < 0)
                {
                    //went through all, now continue with next list
                    break;
                }
                // The seed is marked used and opens its group at distance 0.
                indicesAlreadyUsed.Add(index);
                var currentPosition = new VectorD(chiefRayPositions[index].X, chiefRayPositions[index].Y);
                var currentDirection = directions[index];
                List<Vector3D> positionsOnGrating = new List<Vector3D>();
                List<int> indexOnGrating = new List<int>();
                List<double> distances = new List<double>();
                positionsOnGrating.Add(chiefRayPositions[index]);
                distances.Add(0);
                indexOnGrating.Add(index);
                //Go through all positions and sort them .. 
                for (int l = 0; l < chiefRayPositions.Count; l++)
                {
                    if (indicesAlreadyUsed.Contains(l) == false)
                    {
                        Vector3D posi = chiefRayPositions[l];
                        // A candidate joins the group when its offset from the seed points along
                        // the seed's direction within _directionAndPositionToleranceToModeWays:
                        // both x parts near zero (a line along y), both y parts near zero (a line
                        // along x), or equal x/y slopes. The same tolerance serves for the zero
                        // tests and for the slope comparison.
                        var diff = (new VectorD(posi.X, posi.Y) - currentPosition);
                        bool correctDirectionPosition = false;
                        if (NumericalChecks.IsEqualToZero(diff.X, _directionAndPositionToleranceToModeWays) && NumericalChecks.IsEqualToZero(currentDirection.X, _directionAndPositionToleranceToModeWays))
                        {
                            correctDirectionPosition = true;
                        }
                        else if (NumericalChecks.IsEqualToZero(diff.Y, _directionAndPositionToleranceToModeWays) && NumericalChecks.IsEqualToZero(currentDirection.Y, _directionAndPositionToleranceToModeWays))
                        {
                            correctDirectionPosition = true;
                        }
                        else
                        {
                            // Example: a seed direction of (1, 1) gives slope 1, so an offset of
                            // (2, 2) has slope 1 and joins at a distance of about 2.83, while an
                            // offset of (3, 1) has slope 3 and is left for a later group.
                            var directionSlope = currentDirection.X / currentDirection.Y;
                            var offsetSlope = diff.X / diff.Y;
                            if (NumericalChecks.AreEqual(directionSlope, offsetSlope, _directionAndPositionToleranceToModeWays))
                            {
                                correctDirectionPosition = true;
                            }
                        }
                        if (correctDirectionPosition)
                        {
                            // A member is marked used at once, so it cannot seed a group of its
                            // own or join a later one.
                            indicesAlreadyUsed.Add(l);
                            var distance = (new VectorD(posi.X, posi.Y) - currentPosition).Abs();
                            if (distances.Count == 0)
                            {
                                indexOnGrating.Add(l);
                                positionsOnGrating.Add(posi);
                                distances.Add(distance);
                            }
                            else
                            {
                                bool insert = false;
                                // Insertion keeps the group ordered by rising distance: a new
                                // entry goes before the first strictly larger distance, so ties
                                // keep their arrival order and the seed at distance 0 stays first.
                                // The three lists stay parallel.
                                for (int k = 0; k < distances.Count; k++)
                                {
                                    if (distances[k] > distance)
                                    {
                                        indexOnGrating.Insert(k, l);
                                        positionsOnGrating.Insert(k, posi);
                                        distances.Insert(k, distance);
                                        insert = true;
                                        break;
                                    }
                                }
                                if (insert == false)
                                {
                                    indexOnGrating.Add(l);
                                    positionsOnGrating.Add(posi);
                                    distances.Add(distance);
                                }
                            }
                        }
                    }
                }
                // The position list and the index list of a group are added together, so
                // listPosList[g][m] is the chief-ray position of
                // listMDCs[listIndicesMDCsSorted[g][m]].
                listPosList.Add(positionsOnGrating);
                listIndicesMDCsSorted.Add(indexOnGrating);
            }while(indicesAlreadyUsed.Count<listMDCs.Count);
            return listPosList;
        }

        /// <summary>
        /// Function to convert a list of positions and efficiencies to double[,] to be printed in excel for checking/debugging purposes
        /// </summary>
        /// <param name="listPosAndEff"></param>
        /// <returns></returns>
        private double[,] convertListOfPositionsAndEfficienciesInto2DArray(List<double[]> listPosAndEff)
        {
            // Transposes the list into a 4 x N array with one column per entry, where rows 0 to 3
            // take elements 0 to 3 of each entry, so every entry needs at least four elements. An
            // empty list gives a 4 x 0 array.
            double[,] array = new double[4, listPosAndEff.Count];
            for (int i = 0; i < listPosAndEff.Count; i++)
            {
                array[0, i] = listPosAndEff[i][0];
                array[1, i] = listPosAndEff[i][1];
                array[2, i] = listPosAndEff[i][2];
                array[3, i] = listPosAndEff[i][3];
            }

            return array;
        }
        /// <summary>
        /// This function updates the LPD with the selected segments
        /// </summary>
        /// <param name="positionsAndEfficiencies">Positions and efficiencies given based on x and y directions</param>
        /// <param name="lpdToModify">LPD to modify</param>
        private void updateLPDWithSelectedSegments(List<double[]> positionsAndEfficiencies, ref Lightpath lpdToModify, TypeOfGratingRegion typeOfGratingRegion)
        {
            // Each entry of positionsAndEfficiencies holds x, y and two values: [0] and [1] place
            // a Voronoi seed, and [2] and [3] go to the grating stack parameters or to the
            // zero-order and non-zero-order efficiencies of the cell built around that seed.
            GratingRegion referenceGratingRegion = null;
            String keyWordFoRegion = "";
            Vector SurfaceAndRegionIndex;
            bool optimizeOnlyOneParameterForGratings;
     
            UpdateStackForParameter DelegateForStackModificationParameter1 = null;
            UpdateStackForParameter DelegateForStackModificationParameter2 = null;
            // The region type chooses the reference region, the surface and region index, the
            // one-parameter switch and the two stack delegates; incoupling, or any other type,
            // throws.
            if (typeOfGratingRegion == TypeOfGratingRegion.OutcouplingRegion)
            {
                keyWordFoRegion = "Outcoupling Region";
                referenceGratingRegion = _regionOutcoupling;
                SurfaceAndRegionIndex = SurfaceAndRegionIndexOutcoupling;
                optimizeOnlyOneParameterForGratings = OptimizeOnlyOneParameterForGratings_Out;
                DelegateForStackModificationParameter1 = DelegateForStackModificationParameter1_Out;
                DelegateForStackModificationParameter2 = DelegateForStackModificationParameter2_Out;
            }
            else if (typeOfGratingRegion == TypeOfGratingRegion.EPERegion)
            {
                keyWordFoRegion = "EPE Region";
                referenceGratingRegion = _regionEPE;
                SurfaceAndRegionIndex = SurfaceAndRegionIndexEPE;
                optimizeOnlyOneParameterForGratings = OptimizeOnlyOneParameterForGratings_EPE;
                DelegateForStackModificationParameter1 = DelegateForStackModificationParameter1_EPE;
                DelegateForStackModificationParameter2 = DelegateForStackModificationParameter2_EPE;
            }
            else
            {
                throw new ArgumentException("For incoupling no different parameters are expected");
            }

            #region Preparation
            //Create Voronoi tesselation and update LPD
            SimplePolygon regionPolygon = null;
            // The region becomes a polygon that bounds the Voronoi cells. A rectangle is rebuilt
            // from its lower-left corner and size: centre (0, 0), width 10 and height 4 give
            // corner (-5, -2) and size (10, 4).
            if (referenceGratingRegion.GeometricRegion.RegionType == Region2DType.SimplePolygon)
            {
                regionPolygon = referenceGratingRegion.GeometricRegion as SimplePolygon;
            }
            else if (referenceGratingRegion.GeometricRegion.RegionType == Region2DType.RectangularRegion)
            {
                regionPolygon = new SimplePolygon(new RectanglePhysical(new VectorD(
                    (referenceGratingRegion.GeometricRegion as RectangularRegion).Center.X - (0.5 * (referenceGratingRegion.GeometricRegion as RectangularRegion).Width),
                    (referenceGratingRegion.GeometricRegion as RectangularRegion).Center.Y - (0.5 * (referenceGratingRegion.GeometricRegion as RectangularRegion).Height)),
                    new VectorD((referenceGratingRegion.GeometricRegion as RectangularRegion).Width,
                    (referenceGratingRegion.GeometricRegion as RectangularRegion).Height)),
                    false);
            }

            List<SimplePolygon> areas = null;
            List<int> indices = null;
            #endregion
            //Create and assign Voronoi cells as soon as generation is successfull
            for (int i = 0; i < positionsAndEfficiencies.Count; i++)
            {
                #region Sort based on position
                // Each attempt rotates the seed order to start at entry i, so five entries with i
                // = 2 give the order 2, 3, 4, 0, 1. indices records this order so that each cell
                // can be traced back to its entry.
                LargeList<VectorD> dataSet = new LargeList<VectorD>();
                //create pos/eff vectorpos
                indices = new List<int>();
                for (int k = 0; k < positionsAndEfficiencies.Count; k++)
                {
                    int kToUse = i + k;
                    if (kToUse >= positionsAndEfficiencies.Count)
                    {
                        kToUse = kToUse - positionsAndEfficiencies.Count;
                    }
                    indices.Add(kToUse);
                    VectorD vd = new VectorD(positionsAndEfficiencies[kToUse][0], positionsAndEfficiencies[kToUse][1]);
                    dataSet.Add((vd));
                }
                #endregion
                #region Create Voronoi cells
                // A failed segmentation is logged and retried with the next rotation. The first
                // success ends the loop, so at most positionsAndEfficiencies.Count attempts are
                // made.
                try
                {
                areas = SegmentationSupportFunctions.
                    GetVoronoiSegmentation(dataSet, regionPolygon);
                }
                catch
                {
                    logDesignMessage("WARNING: Voronoi Generation failed ⇒ try with new order of positions.");
                    continue;
                }
                #endregion
                break;
            }
            // This stays null when every rotation failed, or when there were no positions and the
            // loop never ran; the region is then left in place.
            if (areas == null)
            {
                throw new ArgumentException("Generation of Voronoi Cells failed");
            }
            // SurfaceAndRegionIndex.X counts boundary segments from 1, hence the -1; its Y is the
            // key of the region that the cells replace.
            BoundaryOperatorSurfaceWithGratingLayout boundaryOperator =
                (lpdToModify[IndexWaveGuideComponent].GeometryOfElement.ListOfBoundarySegments[SurfaceAndRegionIndex.X - 1].Operator as BoundaryOperatorSurfaceWithGratingLayout);
            //Remove region
            boundaryOperator.SurfaceLayoutOfOperator.RemoveSurfaceRegion(SurfaceAndRegionIndex.Y);
            //Add the set of regions
            for (int i = 0; i < areas.Count; i++)
            {
                // Each cell copies the reference region, takes its cell polygon as shape and is
                // named after the region with a running number, for example "EPE Region #1". Cell
                // i is paired with entry indices[i], the seed at position i of the rotated order.
                GratingRegion regionToAdd = new GratingRegion(referenceGratingRegion);
                regionToAdd.UseWithinParameterExtraction = false;
                regionToAdd.SetGeometricRegion(areas[i]);
                regionToAdd.GeometricRegion.Name = keyWordFoRegion + " #" + (i + 1).ToString();
                #region update grating stack and grating region
                // With real-grating design for this region type, the values drive the stack
                // through the delegates: [2] always, and [3] only when both parameters are
                // optimized.
                if ((typeOfGratingRegion == TypeOfGratingRegion.OutcouplingRegion && _designForRealGratingsOutCoupling) ||
                    (typeOfGratingRegion == TypeOfGratingRegion.EPERegion && _designForRealGratingsEPE))
                {
                    regionToAdd.EfficiencySpecification = EfficiencySpecificationMode.GratingStack;
                    OpticalStack os = regionToAdd.GratingStack;
                    DelegateForStackModificationParameter1(ref os, positionsAndEfficiencies[indices[i]][2]);
                    if (optimizeOnlyOneParameterForGratings == false)
                    {
                        DelegateForStackModificationParameter2(ref os, positionsAndEfficiencies[indices[i]][3]);
                    }
                }
                else
                {
                    // Otherwise efficiencies are set directly: in each of the four channel lists,
                    // channels whose order number X is 0 get value [2] and all others get [3].
                    regionToAdd.EfficiencySpecification = EfficiencySpecificationMode.EfficiencyValues;
                    //in plus plus reflection mode zero order orthonormal
                    for (int j = 0; j < regionToAdd.GratingChannelsPlusPlus.Count; j++)
                    {
                        if (regionToAdd.GratingChannelsPlusPlus[j].OrderNumber.X == 0)
                        {
                            regionToAdd.GratingChannelsPlusPlus[j].EfficiencyValue = positionsAndEfficiencies[indices[i]][2];
                        }
                        if (regionToAdd.GratingChannelsPlusPlus[j].OrderNumber.X != 0)
                        {
                            regionToAdd.GratingChannelsPlusPlus[j].EfficiencyValue = positionsAndEfficiencies[indices[i]][3];
                        }
                    }
                    //in plus minus reflection mode zero order orthonormal
                    for (int j = 0; j < regionToAdd.GratingChannelsPlusMinus.Count; j++)
                    {
                        if (regionToAdd.GratingChannelsPlusMinus[j].OrderNumber.X == 0)
                        {
                            regionToAdd.GratingChannelsPlusMinus[j].EfficiencyValue = positionsAndEfficiencies[indices[i]][2];
                        }
                        if (regionToAdd.GratingChannelsPlusMinus[j].OrderNumber.X != 0)
                        {
                            regionToAdd.GratingChannelsPlusMinus[j].EfficiencyValue = positionsAndEfficiencies[indices[i]][3];
                        }
                    }
                    //in minus plus reflection mode zero order orthonormal
                    for (int j = 0; j < regionToAdd.GratingChannelsMinusPlus.Count; j++)
                    {
                        if (regionToAdd.GratingChannelsMinusPlus[j].OrderNumber.X == 0)
                        {
                            regionToAdd.GratingChannelsMinusPlus[j].EfficiencyValue = positionsAndEfficiencies[indices[i]][2];
                        }
                        if (regionToAdd.GratingChannelsMinusPlus[j].OrderNumber.X != 0)
                        {
                            regionToAdd.GratingChannelsMinusPlus[j].EfficiencyValue = positionsAndEfficiencies[indices[i]][3];
                        }
                    }
                    //in minus minus reflection mode zero order orthonormal
                    for (int j = 0; j < regionToAdd.GratingChannelsMinusMinus.Count; j++)
                    {
                        if (regionToAdd.GratingChannelsMinusMinus[j].OrderNumber.X == 0)
                        {
                            regionToAdd.GratingChannelsMinusMinus[j].EfficiencyValue = positionsAndEfficiencies[indices[i]][2];
                        }
                        if (regionToAdd.GratingChannelsMinusMinus[j].OrderNumber.X != 0)
                        {
                            regionToAdd.GratingChannelsMinusMinus[j].EfficiencyValue = positionsAndEfficiencies[indices[i]][3];
                        }
                    }
                }
                #endregion

                // The new key is one above the current largest key, which avoids clashes with the
                // remaining regions; with no region left on the surface the first key is 1.
                int index = boundaryOperator.SurfaceLayoutOfOperator.SurfaceRegions.Keys.DefaultIfEmpty().Max() + 1;
                // Because the largest key grows with each addition, the cells end up under
                // consecutive keys.
                boundaryOperator.SurfaceLayoutOfOperator.AddSurfaceRegion(index, regionToAdd);

            }
        }

        #endregion
    }
}
