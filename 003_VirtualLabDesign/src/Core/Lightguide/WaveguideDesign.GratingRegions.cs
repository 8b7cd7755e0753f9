using System;
using System.Collections.Generic;
using System.Linq;

using VirtualLabAPI.Core;
using VirtualLabAPI.Core.Typing;
using VirtualLabAPI.Core.Numerics;
using Region2D = VirtualLabAPI.Core.Numerics.Region2D;
using VirtualLabAPI.Core.GeometryDescription;
using VirtualLabAPI.Core.LightPath;
using VirtualLabAPI.Core.BasicFunctions;
using VirtualLabAPI.Core.Modules;
using VirtualLabAPI.Core.RigorousAnalysis;
using VirtualLabAPI.Core.SupportFunctions;
using VirtualLabAPI.Core.ParameterExtraction;

namespace VirtualLab.Design.Core.Lightguide
{
    public partial class WaveguideDesign
    {

        #region private methods
        /// <summary>
        /// Replaces one grating region on its surface by one region per Voronoi cell built from the
        /// given positions, passing the region's outline to the segmentation. Only the outcoupling
        /// and EPE types are accepted; any other type throws before anything is modified. The
        /// surface is read from the component at IndexWaveGuideComponent of lpdToModify, so the
        /// change lands in that light path.
        /// </summary>
        private void performSegmentationOfRegion(List<List<Vector3D>> listSortedOutcouplingPositions, ref Lightpath lpdToModify, TypeOfGratingRegion typeOfGratingRegion)
        {
            GratingRegion regionToModify = null;
            // The enum description of the region type becomes the name prefix of every new cell,
            // followed by " #1", " #2" and so on.
            string strNewNameRegions = EnumDescription.GetDescription(typeOfGratingRegion);
            bool designForRealGratings;
            Vector indexSurfaceAndRegion;
            if (typeOfGratingRegion == TypeOfGratingRegion.OutcouplingRegion)
            {
                regionToModify = _regionOutcoupling;
                designForRealGratings = _designForRealGratingsOutCoupling;
                // The index vectors hold a 1-based boundary-segment index in X and the key of the
                // region within that surface's layout in Y.
                indexSurfaceAndRegion = SurfaceAndRegionIndexOutcoupling;
            }
            else if (typeOfGratingRegion == TypeOfGratingRegion.EPERegion)
            {
                regionToModify = _regionEPE;
                designForRealGratings = _designForRealGratingsEPE;
                indexSurfaceAndRegion = SurfaceAndRegionIndexEPE;
            }
            else
            {
                throw new ArgumentException("For incoupling no different parameters are expected");
            }
            Region2D.SimplePolygon simplePolygonBase = null;
            // The segmentation takes a simple polygon as outline. A polygon region is used as it
            // is. A rectangle becomes a polygon from the corner at centre minus half the size,
            // plus the size itself: centre (0, 0), width 4 and height 2 give corner (-2, -1) and
            // size (4, 2). Any other region type leaves the outline null.
            if (regionToModify.GeometricRegion.RegionType == Region2D.Region2DType.PolygonSimple)
            {
                simplePolygonBase = (regionToModify.GeometricRegion as Region2D.SimplePolygon);
            }
            else if (regionToModify.GeometricRegion.RegionType == Region2D.Region2DType.RectangularRegion)
            {
                simplePolygonBase = new Region2D.SimplePolygon(
                    new RectanglePhysical(
                        new VectorD((regionToModify.GeometricRegion as Region2D.RectangularRegion).Center.X - 0.5 * (regionToModify.GeometricRegion as Region2D.RectangularRegion).Width,
                        (regionToModify.GeometricRegion as Region2D.RectangularRegion).Center.Y - 0.5 * (regionToModify.GeometricRegion as Region2D.RectangularRegion).Height),
                        new VectorD((regionToModify.GeometricRegion as Region2D.RectangularRegion).Width, (regionToModify.GeometricRegion as Region2D.RectangularRegion).Height)),
                    false);
            }
            LargeList<VectorD> pointSetForVoronoiSegmentation = new LargeList<VectorD>();

            List<Region2D.SimplePolygon> listPolygonsVoronoiSegmentation;

            // Flattens the sorted rows into one point list in row order, dropping the Z coordinate
            // of each position.
            for (int row = 0; row < listSortedOutcouplingPositions.Count; row++)
            {
                List<Vector3D> currentRow = listSortedOutcouplingPositions[row];
                for (int col = 0; col < currentRow.Count; col++)
                {
                    VectorD position = new VectorD(currentRow[col].X, currentRow[col].Y);
                    pointSetForVoronoiSegmentation.Add(position);
                }
            }

            listPolygonsVoronoiSegmentation = null;

            #region reorder pointSetVoronoiSegmentation
            // The segmentation can throw for some point orders, so it is retried with the list
            // rotated cyclically: try k starts at point k and wraps around. With points A, B, C
            // the tries use A B C, then B C A, then C A B. The first try that returns ends the
            // loop; a throwing try logs a warning and moves on. At most one try per point is made.
            for (int runOrderingTries = 0; runOrderingTries < pointSetForVoronoiSegmentation.Count; runOrderingTries++)
            {
                LargeList<VectorD> newOrder = new LargeList<VectorD>();
                for (int runPoints = 0; runPoints < pointSetForVoronoiSegmentation.Count; runPoints++)
                {
                    int run = runOrderingTries + runPoints;
                    if(run >= pointSetForVoronoiSegmentation.Count)
                    {
                        run -= (int)pointSetForVoronoiSegmentation.Count;
                    }
                    VectorD testPoint = new VectorD(pointSetForVoronoiSegmentation[run].X, pointSetForVoronoiSegmentation[run].Y);
                    newOrder.Add(testPoint);
                }
                try
                {
                    listPolygonsVoronoiSegmentation = SegmentationSupportFunctions.GetVoronoiSegmentation(newOrder, simplePolygonBase);
                }
                catch
                {
                    logDesignMessage("WARNING: Voronoi Generation failed ⇒ try with new order of positions.");
                    continue;
                }
                break;
            }
            // Still null when every rotation threw, or when there were no positions at all so the
            // loop never ran.
            if (listPolygonsVoronoiSegmentation == null)
            {
                throw new ArgumentException("Generation of Voronoi Cells failed");
            }
            #endregion

            // X of the index vector is 1-based, hence the minus one when indexing the boundary
            // segment list.
            BoundaryOperatorSurfaceWithGratingLayout boundaryOperatorVoronoi =
                ((lpdToModify[IndexWaveGuideComponent].GeometryOfElement.ListOfBoundarySegments[indexSurfaceAndRegion.X - 1]).Operator as
                BoundaryOperatorSurfaceWithGratingLayout);

            // The original region is removed before the cells are added. Because new keys are the
            // current maximum plus one, its key goes to the first cell when it was the largest:
            // with keys 1, 2 and 3, segmenting region 3 gives the cells keys 3, 4, 5 and so on.
            boundaryOperatorVoronoi.SurfaceLayoutOfOperator.RemoveSurfaceRegion(indexSurfaceAndRegion.Y);
            for (int runVoronoiCell = 0; runVoronoiCell < listPolygonsVoronoiSegmentation.Count; runVoronoiCell++)
            {
                // Each cell is constructed from the original region, then gets its Voronoi polygon
                // as outline and a numbered name, and is excluded from parameter extraction.
                GratingRegion newRegion = new GratingRegion(regionToModify);
                newRegion.UseWithinParameterExtraction = false;
                newRegion.SetGeometricRegion(listPolygonsVoronoiSegmentation[runVoronoiCell]);
                newRegion.GeometricRegion.Name = strNewNameRegions + " #" + (runVoronoiCell + 1).ToString();
                // Each cell gets the next key above the largest existing one, so keys already used
                // by other regions on the surface are never reused; on an empty surface it is 1.
                int index = boundaryOperatorVoronoi.SurfaceLayoutOfOperator.SurfaceRegions.Keys.DefaultIfEmpty().Max() + 1;
                boundaryOperatorVoronoi.SurfaceLayoutOfOperator.AddSurfaceRegion(index, newRegion, false);
            }
        }

        /// <summary>
        /// Builds a sampled 2D data array over the bounding box of the outcoupling or EPE region.
        /// Each pixel inside the region takes the values of the nearest entry of
        /// positionsAndEfficiencies, giving a piecewise constant Voronoi-like map. Each entry holds
        /// X, Y and one or two values: index 2 is always read, and index 3 is read only when two
        /// channels are produced. Other region types throw.
        /// </summary>
        private DataArray2D generateVoronoiDiagramEfficiencyDistribution(List<double[]> positionsAndEfficiencies,
            TypeOfGratingRegion typeOfGratingRegion)
        {
            GratingRegion regionToModify = null;
            bool designForRealGratings, flagOptimizeOnlyOneParame;
            PhysicalProperty physicalPropertyModifiedParameter1, physicalPropertyModifiedParameter2;
            string nameOfModifiedParameter1, nameOfModifiedParameter2;
            if (typeOfGratingRegion == TypeOfGratingRegion.OutcouplingRegion)
            {
                regionToModify = _regionOutcoupling;
                designForRealGratings = _designForRealGratingsOutCoupling;
                flagOptimizeOnlyOneParame = OptimizeOnlyOneParameterForGratings_Out;
                physicalPropertyModifiedParameter1 = PropertyModifiedParameter1_Out;
                physicalPropertyModifiedParameter2 = PropertyModifiedParameter2_Out;
                nameOfModifiedParameter1 = NameOfModifiedParameter1_Out;
                nameOfModifiedParameter2 = NameOfModifiedParameter2_Out;
            }
            else if (typeOfGratingRegion == TypeOfGratingRegion.EPERegion)
            {
                regionToModify = _regionEPE;
                designForRealGratings = _designForRealGratingsEPE;
                flagOptimizeOnlyOneParame = OptimizeOnlyOneParameterForGratings_EPE;
                physicalPropertyModifiedParameter1 = PropertyModifiedParameter1_EPE;
                physicalPropertyModifiedParameter2 = PropertyModifiedParameter2_EPE;
                nameOfModifiedParameter1 = NameOfModifiedParameter1_EPE;
                nameOfModifiedParameter2 = NameOfModifiedParameter2_EPE;
            }
            else
            {
                throw new ArgumentException("For incoupling no different parameters are expected");
            }
            RectanglePhysical boundingBoxOfRegion = regionToModify.GeometricRegion.AxisAlignedBoundingBox;
            VectorD centerPosition = boundingBoxOfRegion.Center;
            // Both sample counts are made odd before the sampling distance is derived, for example
            // 100 x 64 becomes 101 x 65.
            SamplingParameters sparam = new SamplingParameters();
            sparam.SamplingPoints = SamplingPointsEquidistiantDistributionEffOrGrating;
            if (sparam.SamplingPoints.X % 2 == 0)
            {
                sparam.SamplingPoints = new Vector(sparam.SamplingPoints.X + 1, sparam.SamplingPoints.Y);
            }
            if (sparam.SamplingPoints.Y % 2 == 0)
            {
                sparam.SamplingPoints = new Vector(sparam.SamplingPoints.X, sparam.SamplingPoints.Y + 1);
            }
            // The sampling distance is the bounding box size divided by the number of points. For
            // example, a 10 mm wide box with 100 points (made odd: 101) gives about 0.099 mm per pixel in X.
            sparam.SamplingDistance = new VectorD(boundingBoxOfRegion.Width, boundingBoxOfRegion.Height) / (VectorD)sparam.SamplingPoints;

            // One channel when real gratings are designed with a single optimised parameter, two
            // otherwise: either the two structure parameters or the two efficiencies. The same
            // condition decides below whether index 3 of an entry is read.
            ComplexField[] complexFields = 
                new ComplexField[(designForRealGratings && flagOptimizeOnlyOneParame) ? 1 : 2];
            complexFields[0] = new ComplexField(sparam.SamplingPoints, false, PrecisionMode.Unspecified);
            if (!designForRealGratings || !flagOptimizeOnlyOneParame)
            {
                complexFields[1] = new ComplexField(sparam.SamplingPoints, false, PrecisionMode.Unspecified);
            }

            for (int runY = 0; runY < sparam.SamplingPoints.Y; runY++)
            {
                for (int runX = 0; runX < sparam.SamplingPoints.X; runX++)
                {
                    // Pixel coordinates come out relative to the sampling centre and are shifted
                    // by the bounding box centre, so the grid lies over the box around the region.
                    VectorD currentLocationAt = 
                        CoordinateTransformations.PointFromPixelToPhysicalCoordinates(new Vector(runX, runY), sparam, 
                        ComplexAmplitudePropertyWrapper.LocationFixation2D.RIGHT_BOTTOM, true);
                    currentLocationAt = currentLocationAt + centerPosition;
                    // Pixels outside the region are not written and keep the value the field was
                    // created with.
                    if (regionToModify.IsInsideSurfaceRegion(currentLocationAt))
                    {
                        int index = 0;
                        double minDistance = double.MaxValue;
                        // Linear nearest-neighbour search over all entries, so the cost is the
                        // number of inside pixels times the number of entries. The strict
                        // less-than keeps the earlier entry on equal distances. With an empty
                        // entry list the index stays 0, and reading it throws as soon as one pixel
                        // lies inside the region.
                        for (int runPositionsAndEffs = 0; runPositionsAndEffs < positionsAndEfficiencies.Count; runPositionsAndEffs++)
                        {
                            double currentDistance = (new VectorD(positionsAndEfficiencies[runPositionsAndEffs][0], 
                                positionsAndEfficiencies[runPositionsAndEffs][1]) - currentLocationAt).Abs();
                            if (currentDistance < minDistance)
                            {
                                index = runPositionsAndEffs;
                                minDistance = currentDistance;
                            }
                        }
                        complexFields[0][runX, runY] = positionsAndEfficiencies[index][2];
                        if (!designForRealGratings || !flagOptimizeOnlyOneParame)
                        {
                            complexFields[1][runX, runY] = positionsAndEfficiencies[index][3];
                        }
                    }
                }
            }
            // Channel properties and names follow the same cases as the channel count. Real
            // gratings use the modified-parameter properties and names; otherwise there are two
            // efficiency channels named for the zeroth and the +/-1 order. Both axes are lengths
            // named X and Y, starting at minus half the sampling diameter plus half a sampling
            // distance, shifted by the box centre.
            DataArray2D returnValue = new DataArray2D(new ComplexFieldArray(complexFields),
                (designForRealGratings) ? (
                    (flagOptimizeOnlyOneParame) ? new PhysicalProperty[] { physicalPropertyModifiedParameter1 }
                                                : new PhysicalProperty[] { physicalPropertyModifiedParameter1, physicalPropertyModifiedParameter2 })
                                        : new PhysicalProperty[] { PhysicalProperty.Efficiency, PhysicalProperty.Efficiency },
                (designForRealGratings) ? (
                    (flagOptimizeOnlyOneParame) ? new string[] { nameOfModifiedParameter1 }
                                                : new string[] { nameOfModifiedParameter1, nameOfModifiedParameter2 })
                                        : new string[] { "Eff 0th Order", "Eff +/-1 Order" },
                sparam.SamplingDistanceX, -0.5 * sparam.Diameter.X + 0.5 * sparam.SamplingDistanceX + centerPosition.X, PhysicalProperty.Length,
                "X",
                sparam.SamplingDistanceY, -0.5 * sparam.Diameter.Y + 0.5 * sparam.SamplingDistanceY + centerPosition.Y, PhysicalProperty.Length,
                "Y");
            return returnValue;
        }

        /// <summary>
        /// Writes an efficiency table into the snippet parameter named "EfficiencyValues" of a
        /// region on the design-progress waveguide, found by the type's surface index (1-based X)
        /// and region key (Y). The table must have the layout the generated snippet reads: rows 0
        /// and 1 hold X and Y of each sample column, and row 2 + n holds the efficiency of the n-th
        /// configured order. Only the first parameter with that name is set; if none exists the
        /// call changes nothing.
        /// </summary>
        private void SetEfficiencyValuesToGeneralParameters(double[,] efficiencyValues, TypeOfGratingRegion regionType)
        {
            Vector indexInAperture = new Vector(0, 0);
            switch (regionType)
            {
                case TypeOfGratingRegion.IncouplingRegion:
                    indexInAperture = SurfaceAndRegionIndexIncoupling;
                    break;
                case TypeOfGratingRegion.OutcouplingRegion:
                    indexInAperture = SurfaceAndRegionIndexOutcoupling;
                    break;
                case TypeOfGratingRegion.EPERegion:
                    indexInAperture = SurfaceAndRegionIndexEPE;
                    break;
            }
            // _waveguideLPEForDesignProgress is assigned in
            // configureGratingRegionsForFindingAllPaths from the cloned design-progress light
            // path.
            GratingRegion regionToSetValue = ((((_waveguideLPEForDesignProgress.GeometryOfComponent.ListOfBoundarySegments[indexInAperture.X - 1]).Operator) as
                BoundaryOperatorSurfaceWithGratingLayout).SurfaceLayoutOfOperator.SurfaceRegions[indexInAperture.Y] as GratingRegion);
            for (int run = 0; run < regionToSetValue.SnippetProgrammableEfficiencies.GeneralParameters.Count; run++)
            {
                if (regionToSetValue.SnippetProgrammableEfficiencies.GeneralParameters[run].Name == "EfficiencyValues")
                {
                    regionToSetValue.SnippetProgrammableEfficiencies.GeneralParameters[run].Value = efficiencyValues;
                    return;
                }
            }
        }

        /// <summary>
        /// Applies one or two optimised structure values to the grating stack of a region on the
        /// design-progress waveguide, using the parameter delegates of the outcoupling or EPE
        /// settings. X goes to the first delegate, and Y goes to the second only when two
        /// parameters are optimised. An undefined position selects the region stored under the
        /// type's own region key. A defined position selects the region containing it or, if none
        /// does, the nearest one. The region is then set to rigorous geometrical efficiency and its
        /// lookup table of grating results is cleared.
        /// </summary>
        private void SetOptimizedStructureParameterToRegion(VectorD optimizedStructureValue, VectorD positionToSet, TypeOfGratingRegion regionType)
        {
            // Only the outcoupling and EPE cases set this flag and the two delegates.
            bool flagOptimizeOnlyOneParame = true;
            UpdateStackForParameter function1, function2;
            function1 = null;
            function2 = null;
            Vector indexInAperture = new Vector(0, 0);
            switch (regionType)
            {
                case TypeOfGratingRegion.IncouplingRegion:
                    indexInAperture = SurfaceAndRegionIndexIncoupling;
                    break;
                case TypeOfGratingRegion.OutcouplingRegion:
                    indexInAperture = SurfaceAndRegionIndexOutcoupling;
                    flagOptimizeOnlyOneParame = OptimizeOnlyOneParameterForGratings_Out;
                    function1 = DelegateForStackModificationParameter1_Out;
                    function2 = DelegateForStackModificationParameter2_Out;
                    break;
                case TypeOfGratingRegion.EPERegion:
                    indexInAperture = SurfaceAndRegionIndexEPE;
                    flagOptimizeOnlyOneParame = OptimizeOnlyOneParameterForGratings_EPE;
                    function1 = DelegateForStackModificationParameter1_EPE;
                    function2 = DelegateForStackModificationParameter2_EPE;
                    break;
            }
            GratingRegion regionToModify = null;
            BoundaryOperatorSurfaceWithGratingLayout operatorToModify = 
                ((_waveguideLPEForDesignProgress.GeometryOfComponent.ListOfBoundarySegments[indexInAperture.X - 1]).Operator
                as BoundaryOperatorSurfaceWithGratingLayout);
            if (positionToSet.IsUndefined)
            {
                regionToModify = operatorToModify.SurfaceLayoutOfOperator.SurfaceRegions[indexInAperture.Y] as GratingRegion;
            }
            else
            {
                int indexToModify = -1;
                List<int> keysRegionToSelect = new List<int>();
                List<double> distanceToPoint = new List<double>();
                // Regions are visited in the order the layout enumerates them, and the first one
                // containing the position wins. For each region passed before that, the distance
                // to its bounding box is recorded. pos starts at the position and is clamped to
                // the box edges: (3, 0.5) against a box with X from 0 to 2 and Y from 0 to 1
                // becomes (2, 0.5).
                foreach (var item in operatorToModify.SurfaceLayoutOfOperator.SurfaceRegions)
                {
                    if (item.Value.IsInsideSurfaceRegion(positionToSet))
                    {
                        indexToModify = item.Key;
                        break;
                    }
                    RectanglePhysical region = item.Value.GeometricRegion.AxisAlignedBoundingBox;
                    VectorD pos = positionToSet;
                    if (pos.X < region.Left)
                    {
                        pos.X = region.Left;
                    }
                    else if (pos.X > region.Right)
                    {
                        pos.X = region.Right;
                    }
                    if (pos.Y < region.Bottom)
                    {
                        pos.Y = region.Bottom;
                    }
                    else if (pos.Y > region.Top)
                    {
                        pos.Y = region.Top;
                    }
                    keysRegionToSelect.Add(item.Key);
                    distanceToPoint.Add((positionToSet - pos).Abs());
                }
                // When no region contains the position, the region with the smallest recorded box
                // distance is taken, the first one on ties. A surface with no regions leaves the
                // list empty and the call throws.
                if(indexToModify == -1)
                {
                    int indexMin = -1;
                    double minBefore = double.MaxValue;
                    for (int run = 0; run < distanceToPoint.Count; run++)
                    {
                        if(minBefore > distanceToPoint[run])
                        {
                            minBefore = distanceToPoint[run];
                            indexMin = run;
                        }
                    }
                    if(indexMin != -1)
                    {
                        indexToModify = keysRegionToSelect[indexMin];
                    }
                    else
                    {
                        throw new ArgumentException("No region found to set optimized parameters.");
                    }
                }
                regionToModify = operatorToModify.SurfaceLayoutOfOperator.SurfaceRegions[indexToModify] as GratingRegion;
            }
            OpticalStack opticalStackToModify = regionToModify.GratingStack;
            // With a single optimised parameter only the first delegate runs and the Y component
            // of the value is ignored.
            function1(ref opticalStackToModify, optimizedStructureValue.X);
            if (!flagOptimizeOnlyOneParame)
            {
                function2(ref opticalStackToModify, optimizedStructureValue.Y);
            }
            regionToModify.EfficiencySpecification = EfficiencySpecificationMode.RigorousGeometrical;
            regionToModify.LUTGratingResults = null;
        }

        /// <summary>
        /// Prepares the light path used during the design. The outcoupling order list doubles as a
        /// done flag: the regions are configured for path finding only while it is still null, so
        /// repeated calls do not reconfigure them. The design-progress light path, by contrast, is
        /// cloned anew from the base on every call.
        /// </summary>
        private void configureGratingRegionsForFindingAllPaths()
        {
            if (_listOrderChannelConfigOutCoupling == null)
            {
                configureSpecificRegionForFindingAllPaths(ref _regionOutcoupling, out _listOrderChannelConfigOutCoupling,
                    out _listOrderNumbersOutCoupling, out _designForRealGratingsOutCoupling);
                if (!Design1DEPE && PerformOptimizationOfEPEGrating)
                {
                    configureSpecificRegionForFindingAllPaths(ref _regionEPE, out _listOrderChannelConfigEPE,
                    out _listOrderNumbersEPE, out _designForRealGratingsEPE);
                }
            }
            // Fixed path-detection settings follow: sampling accuracy 0.5, an energy threshold of
            // 1e-10, all parameter variations, and a channel resolution accuracy of 0.1, or 1.0
            // when full footstep information is used.
            _lpdForDesignProgress = _lpdBaseForDesign.Clone() as Lightpath;
            _lpdForDesignProgress.SamplingAccuracy = 0.5;
            if (!UseFullFootStepInformationForDesign)
            {
                _lpdForDesignProgress.ChannelResolutionAccuracyForNonSequentialPathDetection = 0.1;
            }
            else
            {
                _lpdForDesignProgress.ChannelResolutionAccuracyForNonSequentialPathDetection = 1.0;
            }
            _lpdForDesignProgress.EnergyThresholdNonSequential = 1e-10;
            _lpdForDesignProgress.UsedParameterVariation = ParameterVariationType.All;
            // The waveguide component of this clone is what both setters above search for regions.
            _waveguideLPEForDesignProgress = (_lpdForDesignProgress[IndexWaveGuideComponent] as WaveGuideComponentLPE);

            int mediumIndexOutCoupling = -1;
            // The first configured order, which is the zeroth order whenever one is specified,
            // decides which medium is the input. X of its sign pair being true takes the medium in
            // front of the outcoupling surface; false takes the medium behind. In the generated
            // snippet the same X selects kDirection.Z > 0 versus < 0. At least one specified order
            // is needed, or reading index 0 throws.
            if (_listOrderChannelConfigOutCoupling[0].X)
            {
                mediumIndexOutCoupling = _waveguideLPEForDesignProgress.GeometryOfComponent.ListOfBoundarySegments[SurfaceAndRegionIndexOutcoupling.X - 1].MediumInFront;
            }
            else
            {
                mediumIndexOutCoupling = _waveguideLPEForDesignProgress.GeometryOfComponent.ListOfBoundarySegments[SurfaceAndRegionIndexOutcoupling.X - 1].MediumBehind;
            }
            _refractiveIndexInputOutcoupling =
                _waveguideLPEForDesignProgress.GeometryOfComponent.MediaList[mediumIndexOutCoupling].GetRealRefractiveIndex(new Vector3D(0, 0, 0), _designWavelength);

            #region EPE
            // Same medium choice for the EPE surface, under the same condition that configured the
            // EPE order lists.
            if (!Design1DEPE && PerformOptimizationOfEPEGrating)
            {
                int mediumIndexEPE = -1;
                if (_listOrderChannelConfigEPE[0].X)
                {
                    mediumIndexEPE = _waveguideLPEForDesignProgress.GeometryOfComponent.ListOfBoundarySegments[SurfaceAndRegionIndexEPE.X - 1].MediumInFront;
                }
                else
                {
                    mediumIndexEPE = _waveguideLPEForDesignProgress.GeometryOfComponent.ListOfBoundarySegments[SurfaceAndRegionIndexEPE.X - 1].MediumBehind;
                }
                _refractiveIndexInputEPE =
                    _waveguideLPEForDesignProgress.GeometryOfComponent.MediaList[mediumIndexEPE].GetRealRefractiveIndex(new Vector3D(0, 0, 0), _designWavelength);
            }
            #endregion
        }

        /// <summary>
        /// Turns a region's specified channels into two parallel lists: a sign pair per order in
        /// listOrderChannelConfig and the order number in listOrderNumbers. It then gives the
        /// region a generated programmable-efficiency snippet built from them. The channel sets
        /// PlusPlus, PlusMinus, MinusPlus and MinusMinus map to sign pairs (true, true), (true,
        /// false), (false, true) and (false, false).
        /// </summary>
        private void configureSpecificRegionForFindingAllPaths(ref GratingRegion regionToAdapt,
            out List<VectorB> listOrderChannelConfig, out List<int> listOrderNumbers, out bool designForRealGratings)
        {
            listOrderChannelConfig = new List<VectorB>();
            listOrderNumbers = new List<int>();
            designForRealGratings = regionToAdapt.UseRealGratings;
            // Only regions with explicitly specified orders are accepted, and every order must
            // have a Y component of 0.
            if (regionToAdapt.PropagatingOrders != PropagatingOrderSelection.SpecifiedOrders)
            {
                throw new ArgumentException("For the design algorithm only specified orders are supported.");
            }
            #region configure listOrderChannelConfig
            // A zeroth order is always moved to the front of both lists and other orders are
            // appended, so the duplicate check only has to look at index 0. For example, order 1
            // in PlusPlus and order 0 in PlusMinus give numbers [0, 1] and pairs [(true, false),
            // (true, true)].
            for (int run = 0; run < regionToAdapt.GratingChannelsPlusPlus.Count; run++)
            {
                int index = regionToAdapt.GratingChannelsPlusPlus[run].OrderNumber.X;
                if (regionToAdapt.GratingChannelsPlusPlus[run].OrderNumber.Y != 0)
                {
                    throw new ArgumentException("Design algorithm does not support 3D gratings.");
                }
                if (index == 0)
                {
                    if (listOrderChannelConfig.Count == 0)
                    {
                        listOrderChannelConfig.Add(new VectorB(true, true));
                        listOrderNumbers.Add(index);
                    }
                    else
                    {
                        if (listOrderNumbers[0] == 0)
                        {
                            throw new ArgumentException("More than one zeroth order is specified!");
                        }
                        listOrderChannelConfig.Insert(0, new VectorB(true, true));
                        listOrderNumbers.Insert(0, index);
                    }
                }
                else
                {
                    listOrderChannelConfig.Add(new VectorB(true, true));
                    listOrderNumbers.Add(index);
                }
            }
            // Same rules for the PlusMinus channels, with sign pair (true, false).
            for (int run = 0; run < regionToAdapt.GratingChannelsPlusMinus.Count; run++)
            {
                int index = regionToAdapt.GratingChannelsPlusMinus[run].OrderNumber.X;
                if (regionToAdapt.GratingChannelsPlusMinus[run].OrderNumber.Y != 0)
                {
                    throw new ArgumentException("Design algorithm does not support 3D gratings.");
                }
                if (index == 0)
                {
                    if (listOrderChannelConfig.Count == 0)
                    {
                        listOrderChannelConfig.Add(new VectorB(true, false));
                        listOrderNumbers.Add(index);
                    }
                    else
                    {
                        if (listOrderNumbers[0] == 0)
                        {
                            throw new ArgumentException("More than one zeroth order is specified!");
                        }
                        listOrderChannelConfig.Insert(0, new VectorB(true, false));
                        listOrderNumbers.Insert(0, index);
                    }
                }
                else
                {
                    listOrderChannelConfig.Add(new VectorB(true, false));
                    listOrderNumbers.Add(index);
                }
            }
            // Same rules for the MinusPlus channels, with sign pair (false, true).
            for (int run = 0; run < regionToAdapt.GratingChannelsMinusPlus.Count; run++)
            {
                int index = regionToAdapt.GratingChannelsMinusPlus[run].OrderNumber.X;
                if (regionToAdapt.GratingChannelsMinusPlus[run].OrderNumber.Y != 0)
                {
                    throw new ArgumentException("Design algorithm does not support 3D gratings.");
                }
                if (index == 0)
                {
                    if (listOrderChannelConfig.Count == 0)
                    {
                        listOrderChannelConfig.Add(new VectorB(false, true));
                        listOrderNumbers.Add(index);
                    }
                    else
                    {
                        if (listOrderNumbers[0] == 0)
                        {
                            throw new ArgumentException("More than one zeroth order is specified!");
                        }
                        listOrderChannelConfig.Insert(0, new VectorB(false, true));
                        listOrderNumbers.Insert(0, index);
                    }
                }
                else
                {
                    listOrderChannelConfig.Add(new VectorB(false, true));
                    listOrderNumbers.Add(index);
                }
            }
            // Same rules for the MinusMinus channels, with sign pair (false, false).
            for (int run = 0; run < regionToAdapt.GratingChannelsMinusMinus.Count; run++)
            {
                int index = regionToAdapt.GratingChannelsMinusMinus[run].OrderNumber.X;
                if (regionToAdapt.GratingChannelsMinusMinus[run].OrderNumber.Y != 0)
                {
                    throw new ArgumentException("Design algorithm does not support 3D gratings.");
                }
                if (index == 0)
                {
                    if (listOrderChannelConfig.Count == 0)
                    {
                        listOrderChannelConfig.Add(new VectorB(false, false));
                        listOrderNumbers.Add(index);
                    }
                    else
                    {
                        if (listOrderNumbers[0] == 0)
                        {
                            throw new ArgumentException("More than one zeroth order is specified!");
                        }
                        listOrderChannelConfig.Insert(0, new VectorB(false, false));
                        listOrderNumbers.Insert(0, index);
                    }
                }
                else
                {
                    listOrderChannelConfig.Add(new VectorB(false, false));
                    listOrderNumbers.Add(index);
                }
            }
            // The total is checked only after all four channel sets are read, so three orders
            // spread over several sets still throw here.
            if (listOrderChannelConfig.Count > 2)
            {
                throw new ArgumentException("More than two propagation orders selected. This is not supported");
            }
            #endregion
            //create snippet
            GlobalParameterInternal globalParameters;
            // The snippet is generated from the final, zeroth-first lists, so table row 2 + n
            // belongs to listOrderNumbers[n].
            string sourceCodeProgrammableEfficiency = generateSourceCodeProgrammableEfficienciesForFindingAllWays(listOrderChannelConfig, listOrderNumbers, out globalParameters);

            #region configure geometry to fit model
            // For real gratings the region's Period is taken from its grating stack before the
            // region switches to programmable efficiency.
            bool usesRealGratings = regionToAdapt.UseRealGratings;
            regionToAdapt.EfficiencySpecification = EfficiencySpecificationMode.ProgrammableEfficiency;
            if (usesRealGratings)
            {
                regionToAdapt.Period = regionToAdapt.GratingStack.Period;
            }
            // The snippet is of type G1DC and carries the generated table as a general parameter
            // named "EfficiencyValues", which SetEfficiencyValuesToGeneralParameters later
            // overwrites.
            SnippetWithSourceCode snippetForFullPaths = new SnippetWithSourceCode(SnippetType.G1DC, sourceCodeProgrammableEfficiency);
            snippetForFullPaths.GeneralParameters.Add(globalParameters);
            regionToAdapt.SnippetProgrammableEfficiencies = snippetForFullPaths;
            #endregion
        }

        /// <summary>
        /// Builds the source text of the programmable-efficiency snippet and its initial parameter
        /// table. The generated code finds the table column whose position (rows 0 and 1) is
        /// nearest to the ray Position. It then adds one channel per configured order whose
        /// condition holds, with the efficiency from row 2 + n of that column.
        /// </summary>
        private string generateSourceCodeProgrammableEfficienciesForFindingAllWays(List<VectorB> listOrderChannelConfig,
            List<int> listOrderNumbers, out GlobalParameterInternal globalParameters)
        {
            string returnValue = "";
            returnValue += @"List<Grating1DChannelInformation> returnValue = new List<Grating1DChannelInformation>();
int indexInEfficiencyTable = 0;
double minDistanceToGivenEfficiencyValue = double.MaxValue;
//loop over all entries in efficiency table and perform nearest neighbor interpolations
for(int runDistances = 0; runDistances < EfficiencyValues.GetLength(1); runDistances++){
     //get position
     VectorD positionOfEfficiencyValue = new VectorD(EfficiencyValues[0, runDistances], EfficiencyValues[1, runDistances]);
     //evaluate distance between position of ray and current efficiency coordinate
     double distancePositions = (positionOfEfficiencyValue - Position).Abs();
     if(distancePositions < minDistanceToGivenEfficiencyValue){
         indexInEfficiencyTable = runDistances;
         minDistanceToGivenEfficiencyValue = distancePositions;
     }
}

";
            for (int run = 0; run < listOrderChannelConfig.Count; run++)
            {
                // Each order's condition works as follows. X of the sign pair picks kDirection.Z >
                // 0 (true) or < 0 (false). X equal to Y requires UseForTransmission, while unequal
                // requires its negation. So (true, true) gives UseForTransmission && kDirection.Z
                // > 0, and (false, true) gives !UseForTransmission && kDirection.Z < 0.
                returnValue += @"if(" + ((listOrderChannelConfig[run].X == listOrderChannelConfig[run].Y) ? "" : "!") +
                    "UseForTransmission && kDirection.Z";
                returnValue += ((listOrderChannelConfig[run].X) ? ">" : "<") +
                    @" 0){
     returnValue.Add(new Grating1DChannelInformation(orderNumber: new Vector(" + listOrderNumbers[run].ToString() +
     @", 0), efficiency: EfficiencyValues[" + (2 + run).ToString() + @", indexInEfficiencyTable]));
}

";
            }
            returnValue += @"return returnValue;";
            // The initial table is a single column at position (0, 0) with efficiency 1 for every
            // order. Until it is replaced, each ray gets efficiency 1 in each order whose
            // condition it meets. With two orders it is the 4 x 1 array 0, 0, 1, 1.
            double[,] efficiencyValues = new double[2 + listOrderChannelConfig.Count, 1];
            efficiencyValues[0, 0] = 0;
            efficiencyValues[1, 0] = 0;
            for (int run = 0; run < listOrderChannelConfig.Count; run++)
            {
                efficiencyValues[2 + run, 0] = 1;
            }
            // The name has to match both the identifier used in the generated code and the name
            // SetEfficiencyValuesToGeneralParameters searches for.
            globalParameters = new GlobalParameterInternal(efficiencyValues, SupportedDataTypes.Real64Array2D, "EfficiencyValues");
            return returnValue;
        }

        #endregion
    }
}
