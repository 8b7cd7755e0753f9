/*
 * Builds a k-space layout diagram for a grating light guide. It samples rings at the surrounding
 * and light-guide wavenumbers, samples the field of view as transverse k-vectors in the
 * surrounding medium, and then shifts that field of view by three gratings in turn.
 * GenerateKLayoutDiagram first validates the settings through CheckConsistency and then calls the
 * two private samplers. It chains the grating shifts so that each stage starts from the previous
 * stage's points, and packs everything into one gridless array tagged with a group index. A
 * separate static helper estimates the range of incoupling grating periods for a given field of
 * view.
 */
namespace VirtualLab.Design.Core.Lightguide
{
    using VirtualLabAPI.Core;
    using VirtualLabAPI.Core.Calculators;
    using VirtualLabAPI.Core.OpticalSystems;
    using VirtualLabAPI.Core.Numerics;
    using VirtualLabAPI.Core.Common;
    using VirtualLabAPI.Core.SupportFunctions;
    using VirtualLabAPI.Core.BasicFunctions;
    using VirtualLabAPI.UI.BasicUI;
    using VLCopyProtection = VirtualLabAPI.Core.VLCopyProtection;

    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Windows.Forms;
    using System.Runtime.Versioning;
    using System.Threading;
    
    /// <summary>
    /// Allows generating k-diagrams of wave guides (like it used in augmented reality) and compare them with the FOV.
    /// </summary>
    [Serializable]
    public class KLayoutDiagramGenerator : CalculatorBase
    {

        #region Fields

        /// <summary>
        /// Wavenumbers and grating vectors are both formed as 2π divided by these lengths, so the
        /// wavelength and all three periods must use one and the same length unit. Angles are held
        /// in radians, converted from degrees at initialisation.
        /// </summary>
        private double _wavelength = 5.32e-7;
        private HomogeneousMedium _surroundingMedium = PublicResources.Medium_StandardAir;
        private HomogeneousMedium _lightGuideMedium = PublicResources.Medium_S_LAH79;
        /// <summary>
        /// Full angular width per axis: sampling runs from half this extension below to half above
        /// the offset, so 32° spans −16° to +16° when the offset is zero.
        /// </summary>
        private VectorD _fieldOfViewExtension = new VectorD(MathFunctions.DegreeToRadian(32), MathFunctions.DegreeToRadian(18));
        private VectorD _fieldOfViewOffset = new VectorD(0, 0);
        private double _incouplingGratingPeriod = 3.8e-7;
        private double _incouplingGratingOrientation = MathFunctions.DegreeToRadian(0);
        private int _incouplingGratingOrder = 1;
        private double _eyePupilGratingPeriod = 2.687e-7;
        private double _eyePupilGratingOrientation = MathFunctions.DegreeToRadian(-45);
        private int _eyePupilGratingOrder = -1;
        private double _outcouplingGratingPeriod = 3.8e-7;
        private double _outcouplingGratingOrientation = MathFunctions.DegreeToRadian(-90);
        private int _outcouplingGratingOrder = 1;

        /// <summary>
        /// Scales the sample counts, which are truncated to int: 501 points per ring and 51 per
        /// field-of-view axis or edge at factor 1, and 250 and 25 at factor 0.5.
        /// </summary>
        private double _accuracyFactorVisualization = 1.0;
        /// <summary>
        /// Chooses between a filled grid of N×N field-of-view samples and an outline of 4N samples,
        /// where N is the per-axis count derived from the accuracy factor.
        /// </summary>
        private bool _drawFilledAreaForFOVBox = true;

        #endregion //Fields

        #region Constructors

        public KLayoutDiagramGenerator() : 
                base()
        {
            // The deserialization constructor below repeats this toolbox license check, so
            // instances restored from a stream are checked as well as newly created ones.
            VLCopyProtection.VirtualLabLicenseInformation.CheckToolBox(VLCopyProtection.ToolBoxes.VirtualLab_Wide_Field_of_View_Visualization_and_Configuration);
        }

        public KLayoutDiagramGenerator(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context) : 
                base(info, context)
        {
            VLCopyProtection.VirtualLabLicenseInformation.CheckToolBox(VLCopyProtection.ToolBoxes.VirtualLab_Wide_Field_of_View_Visualization_and_Configuration);
        }
        #endregion// Constructors

        #region Properties

        //Name of this calculator
        public override string CalculatorName
        {
            // Also used as the prefix of the error logged when GenerateKLayoutDiagram finds the
            // settings inconsistent.
            get { return "k-Layout Visualization"; }
        }

        /// <summary>
        /// Wavelength
        /// </summary>
        public double Wavelength
        {
            get
            {
                return _wavelength;
            }
            set { _wavelength = value; }
        }

        /// <summary>
        /// Surrounding medium (enclose the light guide).
        /// </summary>
        public HomogeneousMedium SurroundingMedium
        {
            get { return _surroundingMedium; }
            set { _surroundingMedium = value;  }
        }

        /// <summary>
        /// Light guide medium
        /// </summary>
        public HomogeneousMedium LightGuideMedium
        {
            get { return _lightGuideMedium; }
            set { _lightGuideMedium = value; }
        }

        /// <summary>
        /// Field-of-view extension in terms of cartesian angles.
        /// </summary>
        public VectorD FieldOfViewExtension
        {
            get { return _fieldOfViewExtension; }
            set { _fieldOfViewExtension = value; }
        }

        /// <summary>
        /// Field-of-view offset in terms of cartesian angles.
        /// </summary>
        public VectorD FieldOfViewOffset
        {
            get { return _fieldOfViewOffset; }
            set { _fieldOfViewOffset = value; }
        }

        /// <summary>
        /// Period of the incoupling grating.
        /// </summary>
        public double IncouplingGratingPeriod
        {
            // The grating vector length is 2π divided by this period, so a zero period gives an
            // infinite shift. Example: 3.8e-7 gives about 1.653e7 per length unit.
            get { return _incouplingGratingPeriod; }
            set { _incouplingGratingPeriod = value; }
        }

        /// <summary>
        /// Orientation of the incoupling grating.
        /// </summary>
        public double IncouplingGratingOrientation
        {
            // Rotation angle in radians about the z axis; it turns the grating vector, which lies
            // along x in the grating's own frame.
            get { return _incouplingGratingOrientation; }
            set { _incouplingGratingOrientation = value; }
        }

        /// <summary>
        /// Diffraction order of the incoupling grating.
        /// </summary>
        public int IncouplingGratingOrder
        {
            get { return _incouplingGratingOrder; }
            set
            {
                // Any integer is accepted. Order 0 adds a zero vector, so that stage simply
                // repeats the points of the stage before it.
                _incouplingGratingOrder = value;
            }
        }

        /// <summary>
        /// Grating period of the eyepupil grating.
        /// </summary>
        public double EyePupilGratingPeriod
        {
            get { return _eyePupilGratingPeriod; }
            set { _eyePupilGratingPeriod = value; }
        }

        /// <summary>
        /// Orientation of the eyepupil grating.
        /// </summary>
        public double EyePupilGratingOrientation
        {
            get { return _eyePupilGratingOrientation; }
            set { _eyePupilGratingOrientation = value; }
        }

        /// <summary>
        /// Diffraction order of the eyepupil grating.
        /// </summary>
        public int EyePupilGratingOrder
        {
            get { return _eyePupilGratingOrder; }
            set
            {               
                _eyePupilGratingOrder = value;
            }
        }

        /// <summary>
        /// Grating period of the outcoupling grating.
        /// </summary>
        public double OutcouplingGratingPeriod
        {
            get { return _outcouplingGratingPeriod; }
            set { _outcouplingGratingPeriod = value; }
        }

        /// <summary>
        /// Orientation of the outcoupling grating.
        /// </summary>
        public double OutcouplingGratingOrientation
        {
            get { return _outcouplingGratingOrientation; }
            set { _outcouplingGratingOrientation = value; }
        }

        /// <summary>
        /// Diffraction order of the outcoupling grating.
        /// </summary>
        public int OutcouplingGratingOrder
        {
            get { return _outcouplingGratingOrder; }
            set
            {               
                _outcouplingGratingOrder = value;
            }
        }

        /// <summary>
        /// Accuracy factor of the visualization.
        /// </summary>
        public double AccuracyFactorVisualization
        {
            // Values below about 0.04 make the field-of-view count drop under 2, because it is
            // computed as (int)(51 × factor).
            get { return _accuracyFactorVisualization; }
            set { _accuracyFactorVisualization = value; }
        }

        public bool DrawFilledAreaForFOVBox
        {
            get { return _drawFilledAreaForFOVBox; }
            set { _drawFilledAreaForFOVBox = value; }
        }

        #endregion// Properties

        #region Methods
        /// <summary>
        /// Generates k-diagram for the light guide.
        /// </summary>
        /// <param name="cancellationTokenSource"> 
        /// A token object which is used to programmatically cancel the ongoing calculation. 
        /// If this argument is null (default behavior), there is no possibility to cancel the calculation programmatically because the internally used token will not be accessable outside the method.
        /// </param>
        /// <remarks>
        /// The layout diagram can be generated requiring a large amount of time for high order diffration gratings. 
        /// To increase computational speed use a loweres accuracy and/or a more narrow FOV.
        /// </remarks>
        public DataArrayGridLess GenerateKLayoutDiagram(CancellationTokenSource cancellationTokenSource = null)
        {
            // With no caller token a private one is created, so the cancellation checks below
            // still run but can never fire from outside.
            if(cancellationTokenSource == null)
            {
                // Create an internal token object which can not be referenced after method execution and programatically adressed. 
                // This is a hacky implementation to avoid an additional overload without the cancellationTokenSource to avoid many overloads.
                cancellationTokenSource = new CancellationTokenSource();
            }
            // Check consistency.
            var consistencyList = CheckConsistency();
            // Only entries flagged IsError stop the calculation; warnings alone let it continue.
            // Null is returned after the error is logged.
            if (consistencyList.Exists(item => item.IsError))
            {
                VirtualLabAPI.Core.Common.Globals.DataDisplay.LogError(
                    this.CalculatorName + " is not consistent:\r\n " + consistencyList.ListToString("and", false, true));

                return null;
            }

            // Real refractive indices at the chosen wavelength give the ring radii k = 2πn/λ. For
            // example, n = 1 at 5.32e-7 gives about 1.181e7.
            double refractiveIndexLightguide = LightGuideMedium.GetRealRefractiveIndex(Wavelength);
            double refractiveIndexSurrounding = SurroundingMedium.GetRealRefractiveIndex(Wavelength);
            double wavenumberSurrounding = 2 * System.Math.PI * refractiveIndexSurrounding / Wavelength;
            double wavenumberLightGuide = 2 * System.Math.PI * refractiveIndexLightguide / Wavelength;

            // Generate light lines accounting for the refractive indices of substraterial and surrounding medium
            var circleCoordsSurrounding = generateCoordinatesForCircle(wavenumberSurrounding);
            var circleCoordsLightguide = generateCoordinatesForCircle(wavenumberLightGuide);

            var FOVCoordsMaxWindow = generateFOVWindow();

            // Create interim ComplexField
            // (a) (k-circle + FOV corner point) * k-vector-orders
            // (b) FOV corner points after grating A
            // (c) FOV corner points after grating B
            // (d) FOV corner points after grating C
            int numOfDiffractionPoints = circleCoordsSurrounding.Count + circleCoordsLightguide.Count + 4 * FOVCoordsMaxWindow.Count;
            // Two rows hold Kx and Ky for every point. With factor 1 and a filled box the total is
            // 501 + 501 + 4·2601 = 11406 points; with the outline it is 501 + 501 + 4·204 = 1818.
            // The counter must end exactly at this total.
            ComplexField collectedKVectorsAfterEachGratings = new ComplexField(new Vector(2, numOfDiffractionPoints));
            // Parallel label for each point, which becomes the data value of the result: 1 for the
            // surrounding ring, 2 for the light-guide ring, 3 for the unshifted field of view, and
            // 4–6 for the points after each grating stage.
            var currentKVectorGratingOrder = new CFieldDerivative1DReal(numOfDiffractionPoints);
            int counter = 0;


            // Assemble (a)
            for (int i = 0; i < circleCoordsSurrounding.Count; i++)
            {
                // Cancellation is tested once per point in every loop. Partially filled data is
                // dropped and null is returned.
                if (cancellationTokenSource.IsCancellationRequested == true)
                {
                    return null;
                }

                collectedKVectorsAfterEachGratings[0, counter] = circleCoordsSurrounding[i].X;
                collectedKVectorsAfterEachGratings[1, counter] = circleCoordsSurrounding[i].Y;
                currentKVectorGratingOrder[counter] = 1;
                counter++;
            }
            for (int i = 0; i < circleCoordsLightguide.Count; i++)
            {
                if (cancellationTokenSource.IsCancellationRequested == true)
                {
                    return null;
                }

                collectedKVectorsAfterEachGratings[0, counter] = circleCoordsLightguide[i].X;
                collectedKVectorsAfterEachGratings[1, counter] = circleCoordsLightguide[i].Y;
                currentKVectorGratingOrder[counter] = 2;
                counter++;
            }
            for(int i = 0; i < FOVCoordsMaxWindow.Count; i++)
            {
                if (cancellationTokenSource.IsCancellationRequested == true)
                {
                    return null;
                }

                collectedKVectorsAfterEachGratings[0, counter] = FOVCoordsMaxWindow[i].X;
                collectedKVectorsAfterEachGratings[1, counter] = FOVCoordsMaxWindow[i].Y;
                currentKVectorGratingOrder[counter] = 3;
                counter++;
            }

            //Assemble (b)
            var phi = IncouplingGratingOrientation;
            var gratingPeriod = IncouplingGratingPeriod;
            // In the grating's own frame the grating vector points along x with length 2π/period;
            // the orientation is applied through the rotation below.
            var gratingKGratingVector = new VectorD(2 * System.Math.PI / gratingPeriod, 0);
            var gratingOrder = IncouplingGratingOrder;
            // Rconj takes the k-vector into the grating frame, where order × grating vector is
            // added along x, and R takes it back. The net effect is a shift of order × 2π/period
            // along the grating direction, and z stays 0.
            var R = new Quaternion(Vector3D.UnitVectorZ, phi);
            var Rconj = R.Conjugate;

            // Kept so the eye-pupil stage can start from these shifted points. Its index i must
            // stay aligned with the field-of-view list, since both loops run over the same count.
            List<Vector3D> FOVCornerPointsAfterGratingA = new List<Vector3D>();
            for (int i = 0; i < FOVCoordsMaxWindow.Count; i++)
            {
                if (cancellationTokenSource.IsCancellationRequested == true)
                {
                    return null;
                }

                Vector3D FOVRotated = Rconj * new Vector3D(FOVCoordsMaxWindow[i].X, FOVCoordsMaxWindow[i].Y, 0);
                var k_in_gratingframe = new Vector3D(FOVRotated.X + gratingOrder * gratingKGratingVector.X, FOVRotated.Y + gratingOrder * gratingKGratingVector.Y, 0);
                var k_in_originalframe = R * k_in_gratingframe;
                FOVCornerPointsAfterGratingA.Add(k_in_originalframe);
                collectedKVectorsAfterEachGratings[0, counter] = k_in_originalframe.X;
                collectedKVectorsAfterEachGratings[1, counter] = k_in_originalframe.Y;
                currentKVectorGratingOrder[counter] = 4;
                counter++;
            }

            //Assemble (c)
            phi = EyePupilGratingOrientation;
            gratingPeriod = EyePupilGratingPeriod;
            gratingKGratingVector = new VectorD(2 * System.Math.PI / gratingPeriod, 0);
            gratingOrder = EyePupilGratingOrder;           
            R = new Quaternion(Vector3D.UnitVectorZ, phi);
            Rconj = R.Conjugate;
            var FOVCornerPointsAfterGratingB = new List<Vector3D>();
            for (int i = 0; i < FOVCoordsMaxWindow.Count; i++)
            {
                if (cancellationTokenSource.IsCancellationRequested == true)
                {
                    return null;
                }

                // Starts from the incoupled points, not the original field of view, so the shifts
                // accumulate: the result equals the original point plus the first shift plus this
                // one.
                Vector3D FOVRotated = Rconj * FOVCornerPointsAfterGratingA[i];
                var k_in_gratingframe = new Vector3D(FOVRotated.X + gratingOrder * gratingKGratingVector.X, FOVRotated.Y + gratingOrder * gratingKGratingVector.Y, 0);
                var k_in_originalframe = R * k_in_gratingframe;
                FOVCornerPointsAfterGratingB.Add(k_in_originalframe);
                collectedKVectorsAfterEachGratings[0, counter] = k_in_originalframe.X;
                collectedKVectorsAfterEachGratings[1, counter] = k_in_originalframe.Y;
                currentKVectorGratingOrder[counter] = 5;
                counter++;
            }

            //Assemble (d)
            phi = OutcouplingGratingOrientation;
            gratingPeriod = OutcouplingGratingPeriod;
            gratingKGratingVector = new VectorD(2 * System.Math.PI / gratingPeriod, 0);
            gratingOrder = OutcouplingGratingOrder;
            R = new Quaternion(Vector3D.UnitVectorZ, phi);
            Rconj = R.Conjugate;
            // The outcoupling stage reads the eye-pupil results by index. Its own results are only
            // written into the array, because no later stage needs them.
            for (int i = 0; i < FOVCoordsMaxWindow.Count; i++)
            {
                if (cancellationTokenSource.IsCancellationRequested == true)
                {
                    return null;
                }
                Vector3D FOVRotated = Rconj * FOVCornerPointsAfterGratingB[i];
                var k_in_gratingframe = new Vector3D(FOVRotated.X + gratingOrder * gratingKGratingVector.X, FOVRotated.Y + gratingOrder * gratingKGratingVector.Y, 0);
                var k_in_originalframe = R * k_in_gratingframe;
                collectedKVectorsAfterEachGratings[0, counter] = k_in_originalframe.X;
                collectedKVectorsAfterEachGratings[1, counter] = k_in_originalframe.Y;
                currentKVectorGratingOrder[counter] = 6;
                counter++;
            }

            // The coordinates are labelled Kx and Ky with the wavenumber property, and the single
            // data channel, named Index, carries the group labels 1–6 set above.
            return new DataArrayGridLess(collectedKVectorsAfterEachGratings, new PhysicalProperty[] { PhysicalProperty.Wavenumber, PhysicalProperty.Wavenumber }, new string[] { "Kx", "Ky" }, new ComplexField1DArray(currentKVectorGratingOrder), new PhysicalProperty[1], new string[] { "Index" });
        }

        /// <summary>
        /// Generates coordinates for an circle around the origin using the radius as an input.
        /// </summary>
        private List<VectorD> generateCoordinatesForCircle(double radius)
        {
            
            int numberOfPoints = (int)(501 * AccuracyFactorVisualization);
            // Dividing by N−1 places the last sample at exactly 2π, repeating the first point so
            // the ring closes. With 501 points the step is 2π/500.
            double deltaPhi = 2 * System.Math.PI / (numberOfPoints - 1);

            var circleCoords = new List<VectorD>();
            for (int i = 0; i < numberOfPoints; i++)
            {
                var phi = i * deltaPhi;
                // Both rings are centred at the origin; the radius passed in is the wavenumber of
                // the corresponding medium.
                var xVal = System.Math.Cos(phi) * radius;
                var yVal = System.Math.Sin(phi) * radius;
                circleCoords.Add(new VectorD(xVal, yVal));
            }

            return circleCoords;
        }

        /// <summary>
        /// Generates coordinates for finding the minimal diffraction angles
        /// </summary>
        private List<VectorD> generateFOVWindow()
        {
            // Angles for FOV
            int numberOfPoints = (int)(51 * AccuracyFactorVisualization);

            List<VectorD> FOVCoords = new List<VectorD>();
            // Field-of-view directions are taken in the surrounding medium, so every sampled unit
            // vector is scaled by its wavenumber.
            var wavenumberSurrounding = 2 * System.Math.PI * SurroundingMedium.GetRealRefractiveIndex(Wavelength) / Wavelength;
            if (DrawFilledAreaForFOVBox)
            {
                // The filled box takes numberOfPoints² samples. The step is extension/(count − 1),
                // as for the outline, so the last sample lies on the upper edge: 51 points over
                // 32° end at +16°.
                double deltaAlpha = FieldOfViewExtension.X / (numberOfPoints - 1);
                double deltaBeta = FieldOfViewExtension.Y / (numberOfPoints - 1);

                // Per axis, the start is half the extension below the centre plus the offset,
                // which is the lower-left corner of the angular box.
                VectorD startValue = new VectorD(-0.5, -0.5) * FieldOfViewExtension + FieldOfViewOffset;

                for (int i = 0; i < numberOfPoints; i++)
                {
                    for (int j = 0; j < numberOfPoints; j++)
                    {
                        double alpha = startValue.X + i * deltaAlpha;
                        double beta = startValue.Y + j * deltaBeta;
                        Vector3D unitVector;
                        // Converts the pair of cartesian angles into a unit direction. After
                        // scaling by the wavenumber, only the transverse x and y components are
                        // kept as the k-space point.
                        DirectionConversion.UnitVectorFromCartesianAngles(alpha, beta, out unitVector);
                        var FOVPoint = unitVector * wavenumberSurrounding;
                        FOVCoords.Add(new VectorD(FOVPoint.X, FOVPoint.Y));
                    }
                }
            }
            else
            {
                // Each of the four edges takes N samples with the same step as the filled box.
                // Each corner therefore appears twice, once at the end of one edge and again at
                // the start of the next, which gives 4N points tracing a closed loop.
                double deltaX = FieldOfViewExtension.X / (numberOfPoints - 1);
                double deltaY = FieldOfViewExtension.Y / (numberOfPoints - 1);

                // Corner down left to corner down right
                var startValue = new VectorD(-0.5, -0.5) * FieldOfViewExtension + FieldOfViewOffset;
                for (int i = 0; i < numberOfPoints; i++)
                {
                    // Bottom edge: x rises from the left corner while y stays at the lower
                    // boundary.
                    double x = startValue.X + i * deltaX;
                    double y = startValue.Y;
                    Vector3D unitVector;
                    DirectionConversion.UnitVectorFromCartesianAngles(x, y, out unitVector);
                    var FOVPoint = unitVector * wavenumberSurrounding;
                    FOVCoords.Add(new VectorD(FOVPoint.X, FOVPoint.Y));
                }

                // Corner down right to corner up right
                startValue = new VectorD(0.5, -0.5) * FieldOfViewExtension + FieldOfViewOffset;
                for (int i = 0; i < numberOfPoints; i++)
                {
                    double x = startValue.X;
                    // Right edge: x is fixed at the right boundary while y rises to the top.
                    double y = startValue.Y + i * deltaY;
                    Vector3D unitVector;
                    DirectionConversion.UnitVectorFromCartesianAngles(x, y, out unitVector);
                    var FOVPoint = unitVector * wavenumberSurrounding;
                    FOVCoords.Add(new VectorD(FOVPoint.X, FOVPoint.Y));
                }

                // Corner up right to corner up left
                startValue = new VectorD(0.5, 0.5) * FieldOfViewExtension + FieldOfViewOffset;
                for (int i = 0; i < numberOfPoints; i++)
                {
                    // Top edge runs right to left, so x decreases from the upper-right corner.
                    double x = startValue.X - i * deltaX;
                    double y = startValue.Y;
                    Vector3D unitVector;
                    DirectionConversion.UnitVectorFromCartesianAngles(x, y, out unitVector);
                    var FOVPoint = unitVector * wavenumberSurrounding;
                    FOVCoords.Add(new VectorD(FOVPoint.X, FOVPoint.Y));
                }

                // Corner up left to corner down left
                startValue = new VectorD(-0.5, 0.5) * FieldOfViewExtension + FieldOfViewOffset;
                for (int i = 0; i < numberOfPoints; i++)
                {
                    double x = startValue.X;
                    // Left edge runs downward, ending back at the starting lower-left corner.
                    double y = startValue.Y - i * deltaY;
                    Vector3D unitVector;
                    DirectionConversion.UnitVectorFromCartesianAngles(x, y, out unitVector);
                    var FOVPoint = unitVector * wavenumberSurrounding;
                    FOVCoords.Add(new VectorD(FOVPoint.X, FOVPoint.Y));
                }
            }

            return FOVCoords;
        }
        
        /// <summary>
        /// Checks the consistency.
        /// </summary>
        public override List<ConsistenyErrorOrWarning> CheckConsistency()
        {
            // The base checks come first; the medium checks below are appended to the same list.
            var retVal = base.CheckConsistency();

            string wavelengthOutOfRangeString = "The wavelength does not lie in the allowed wavelength range ({0}) of the {1} medium.";
            // Check reasonable wavelength
            bool wavelengthInRangeOfMedia = true;
            var wavelengthRangeSurrounding = SurroundingMedium.GetWavelengthRange();
            // The two media are tested independently, so both range errors can be reported in a
            // single pass.
            if (!wavelengthRangeSurrounding.RangeContainsDoubleValue(Wavelength))
            {
                retVal.Add(new ConsistenyErrorOrWarning(true, string.Format(wavelengthOutOfRangeString, wavelengthRangeSurrounding, "surrounding")));
                wavelengthInRangeOfMedia = false;
            }
            var wavelengthRangelightguide = LightGuideMedium.GetWavelengthRange();
            if (!wavelengthRangelightguide.RangeContainsDoubleValue(Wavelength))
            {
                retVal.Add(new ConsistenyErrorOrWarning(true, string.Format(wavelengthOutOfRangeString, wavelengthRangelightguide, "light guide")));
                wavelengthInRangeOfMedia = false;
            }

            // Check reasonable refractive indices relation
            if(wavelengthInRangeOfMedia && LightGuideMedium.GetRealRefractiveIndex(Wavelength) <= SurroundingMedium.GetRealRefractiveIndex(Wavelength))
            {
                // Reached only when the wavelength lies in range for both media, so neither index
                // is queried outside its range. Equal indices also fail this check.
                retVal.Add(new ConsistenyErrorOrWarning(true, "Refractive index of surrounding medium has to be less than the refractive index of light guide medium."));
            }

            return retVal;
        }

        /// <summary>
        /// Calculates the minimal angles to be coupled
        /// </summary>
        public static VectorD CalculateMinMaxPeriodForFOVIncoupling(double wavelength, double refractiveIndexSurrounding, double refractiveIndexSubstrate, VectorD FOV_CartesianAngles, VectorD FOV_Shift)
        {
            // Assumes a first-order grating whose vector lies along x. Each corner gives the
            // period at which its diffracted kx reaches a target circle. With zero field of view,
            // λ = 532 nm, n_s = 1 and n_w = 1.5, the bounds become λ/n_w ≈ 354.7 nm and λ/n_s =
            // 532 nm.
            double wavenumber_Surrounding = (2 * System.Math.PI * refractiveIndexSurrounding / wavelength);
            double wavenumber_Waveguide = (2 * System.Math.PI * refractiveIndexSubstrate / wavelength);

            // Find minimal grating constant that couples all k-vectors into the light guide (the second smallest grating constant overall).

            //Where is k-peak located?
            VectorD CornerLeftDown = new VectorD(-0.5 * FOV_CartesianAngles.X + FOV_Shift.X, 0);
            Vector3D unitVectorCornerLeftDown;
            DirectionConversion.UnitVectorFromCartesianAngles(CornerLeftDown.X, CornerLeftDown.Y, out unitVectorCornerLeftDown);
            var kVectorCornerLeftDown_kOfSur = unitVectorCornerLeftDown * wavenumber_Surrounding;
            // Solves kx + 2π/Λ = √(k_s² − ky²), the period that places the diffracted point
            // exactly on the surrounding ring. Larger periods leave it inside that ring, so this
            // value bounds the period from above. This corner uses the left edge at vertical angle
            // 0.
            double minFirstGratingPeriod = 2 * System.Math.PI / (System.Math.Sqrt(wavenumber_Surrounding * wavenumber_Surrounding - kVectorCornerLeftDown_kOfSur.Y * kVectorCornerLeftDown_kOfSur.Y) - kVectorCornerLeftDown_kOfSur.X);

            //Where is k-peak located?
            VectorD CornerBottomLeft = new VectorD(-0.5 * FOV_CartesianAngles.X + FOV_Shift.X, -0.5 * FOV_CartesianAngles.Y + FOV_Shift.Y);
            Vector3D unitVectorCornerBottomLeft;
            DirectionConversion.UnitVectorFromCartesianAngles(CornerBottomLeft.X, CornerBottomLeft.Y, out unitVectorCornerBottomLeft);
            var kVectorCornerBottomLeft_kOfSur = unitVectorCornerBottomLeft * wavenumber_Surrounding;
            double possiblefirstGratingPeriod = 2 * System.Math.PI / (System.Math.Sqrt(wavenumber_Surrounding * wavenumber_Surrounding - kVectorCornerBottomLeft_kOfSur.Y * kVectorCornerBottomLeft_kOfSur.Y) - kVectorCornerBottomLeft_kOfSur.X);

            //Where is k-peak located?
            VectorD CornerTopRight = new VectorD(0.5 * FOV_CartesianAngles.X + FOV_Shift.X, 0.5 * FOV_CartesianAngles.Y + FOV_Shift.Y);
            Vector3D unitVectorCornerTopRight;
            DirectionConversion.UnitVectorFromCartesianAngles(CornerTopRight.X, CornerTopRight.Y, out unitVectorCornerTopRight);
            var kVectorCornerTopRight_kOfSur = unitVectorCornerTopRight * wavenumber_Surrounding;
            // Third candidate for the upper bound; the smallest of the three is kept, because
            // every corner must leave the surrounding ring.
            double possiblefirstGratingPeriodTopRight = 2 * System.Math.PI / (System.Math.Sqrt(wavenumber_Surrounding * wavenumber_Surrounding - kVectorCornerTopRight_kOfSur.Y * kVectorCornerTopRight_kOfSur.Y) - kVectorCornerTopRight_kOfSur.X);

            // Find maximum diffraction angle at the incouling grating after refraction
            minFirstGratingPeriod = System.Math.Min(System.Math.Min(minFirstGratingPeriod, possiblefirstGratingPeriod), possiblefirstGratingPeriodTopRight);

            // Find maximum diffraction angle at the incouling grating before refraction
            VectorD CornerRightDown = new VectorD(0.5 * FOV_CartesianAngles.X + FOV_Shift.X, 0);
            Vector3D unitVectorCornerRightDown;
            DirectionConversion.UnitVectorFromCartesianAngles(CornerRightDown.X, CornerRightDown.Y, out unitVectorCornerRightDown);
            var kVectorCornerRightDown_kOfSubs = unitVectorCornerRightDown * wavenumber_Surrounding;
            // Same construction as above, but the target is the light-guide ring k_w. Smaller
            // periods push the point beyond that ring, so this value bounds the period from below.
            // The directions are still scaled by the surrounding wavenumber.
            double maxFirstGratingPeriod = 2 * System.Math.PI / (System.Math.Sqrt(wavenumber_Waveguide * wavenumber_Waveguide - kVectorCornerRightDown_kOfSubs.Y * kVectorCornerRightDown_kOfSubs.Y) - kVectorCornerRightDown_kOfSubs.X);

            // The lower-right corner: with the upper-right one below, both right corners bound the
            // period from below.
            VectorD CornerBottomRight = new VectorD(0.5 * FOV_CartesianAngles.X + FOV_Shift.X, -0.5 * FOV_CartesianAngles.Y + FOV_Shift.Y);
            Vector3D unitVectorCornerBottomRight;
            DirectionConversion.UnitVectorFromCartesianAngles(CornerBottomRight.X, CornerBottomRight.Y, out unitVectorCornerBottomRight);
            var kVectorCornerBottomRight_kOfSubs = unitVectorCornerBottomRight * wavenumber_Surrounding;
            double possiblemaxfirstGratingPeriod = 2 * System.Math.PI / (System.Math.Sqrt(wavenumber_Waveguide * wavenumber_Waveguide - kVectorCornerBottomRight_kOfSubs.Y * kVectorCornerBottomRight_kOfSubs.Y) - kVectorCornerBottomRight_kOfSubs.X);

            //Where is k-peak located?
            VectorD CornerTopRight1 = new VectorD(0.5 * FOV_CartesianAngles.X + FOV_Shift.X, 0.5 * FOV_CartesianAngles.Y + FOV_Shift.Y);
            Vector3D unitVector1;
            DirectionConversion.UnitVectorFromCartesianAngles(CornerTopRight1.X, CornerTopRight1.Y, out unitVector1);
            var kVectorCornerup_kOfSubs = unitVector1 * wavenumber_Surrounding;
            double possiblemaxfirstGratingPeriod1 = 2 * System.Math.PI / (System.Math.Sqrt(wavenumber_Waveguide * wavenumber_Waveguide - kVectorCornerup_kOfSubs.Y * kVectorCornerup_kOfSubs.Y) - kVectorCornerup_kOfSubs.X);

            // The largest lower-bound candidate is kept, because every corner must stay within the
            // light-guide ring.
            maxFirstGratingPeriod = System.Math.Max(System.Math.Max(maxFirstGratingPeriod, possiblemaxfirstGratingPeriod), possiblemaxfirstGratingPeriod1);

            // An empty or inverted interval means no single period couples the whole field of
            // view; equality counts as empty here.
            if (maxFirstGratingPeriod >= minFirstGratingPeriod)
            {
                throw new ArgumentException("The specified field of view can not be handled (completely coupled into the substrate) by the current media configuration.");
            }

            // Returned as X = smallest allowed period and Y = largest, despite the variable names.
            return new VectorD(maxFirstGratingPeriod, minFirstGratingPeriod);
        }
        #endregion //Methods
    }

}
