using System;
using System.Collections.Generic;
using System.Drawing;
using System.Runtime.Serialization;

using VirtualLabAPI.Core.Calculators;
using VirtualLabAPI.Core.Common;
using VirtualLabAPI.Core.GeometryDescription;
using VirtualLabAPI.Core.LightPath;
using VirtualLabAPI.Core.Numerics;
using VirtualLabAPI.Core.Numerics.Region2D;
using VirtualLabAPI.Core.OpticalSystems;
using VirtualLabAPI.Core.OpticalSystems.BasicParameter;
using VirtualLabAPI.Core.Propagation;
using VirtualLabAPI.Core.SupportFunctions;
using VirtualLabAPI.Core.VLCopyProtection;

using VirtualLabAPI.UI.BasicUI;
using VirtualLabAPI.UI.LightPath;

namespace VirtualLab.Design.Core.Lightguide
{
    /// <summary>
    /// The LayoutDesign is a helpful tool to create surface layout for a given geometry.
    /// </summary>
    [Serializable()]
    public class LayoutDesign : CalculatorBase
    {
        /// <summary>
        /// Default constructor for serialization
        /// </summary>
        public LayoutDesign()
        {
            // The license check runs in both constructors, so deserialization is also blocked
            // without the toolbox.
            VirtualLabLicenseInformation.CheckToolBox(ToolBoxes.LightGuideOptics);
        }

        /// <summary>
        /// Default constructor for serialization/deserialization on .NET Framework 3.5
        /// </summary>
        /// <param name="info">Serialization information that is needed for re-building this instance.</param>
        /// <param name="context">Streaming context that is needed for re-building this instance.</param>
        public LayoutDesign(SerializationInfo info, StreamingContext context):base(info,context)
        {
            VirtualLabLicenseInformation.CheckToolBox(ToolBoxes.LightGuideOptics);
        }

        /// <summary>
        /// Override of the CalculatorName:
        /// <para>
        /// Returns the name to be used in the user interface.
        /// </para>
        /// </summary>
        public override string CalculatorName
        {
            get { return "Layout Design"; }
        }

        #region properties

        private double _wavelength = 532e-9;
        /// <summary>
        /// Wavelength that will be used for calculation of grating periods. All calculations are done for a
        /// monochromatic wavelength
        /// </summary>
        public double Wavelength
        {
            get { return _wavelength; }
            set { _wavelength = value; }
        }

        /// <summary>
        /// The default field of view is 32° × 18°, stored in radians.
        /// </summary>
        private VectorD _fieldOfViewExtension = new VectorD(MathFunctions.DegreeToRadian(32), MathFunctions.DegreeToRadian(18));
        /// <summary>
        /// Extension of the field of view incoupled into light guide.
        /// </summary>
        public VectorD FieldOfViewExtension
        {
            get { return _fieldOfViewExtension; }
            set { _fieldOfViewExtension = value; }
        }

        private VectorD _fieldOfViewOffset = new VectorD(0, 0);
        /// <summary>
        /// Offset of the central incoupled field otherwise defined by FieldOfViewExtension.
        /// By default the field of view is symmetric with respect to the z-axis and entering the light guide.
        /// With the offset the symmetry with respect to the z-axis is destroyed.
        /// </summary>
        public VectorD FieldOfViewOffset
        {
            get { return _fieldOfViewOffset; }
            set { _fieldOfViewOffset = value; }
        }

        /// <summary>
        /// Rotation of the incoupling grating around the z-axis in radians. The rotation is counted counter
        /// clockwise.
        /// </summary>
        private double _incouplingGratingOrientation = MathFunctions.DegreeToRadian(0);
        /// <summary>
        /// Rotation of the incoupled grating around the z-axis in radians. The rotation is counted counter
        ///  clockwise.
        /// </summary>
        public double IncouplingGratingOrientation
        {
            get { return _incouplingGratingOrientation; }
            set { _incouplingGratingOrientation = value; }
        }
        
        private double _eyePupilGratingPeriod =  268.7e-9;
        /// <summary>
        /// Period of the eye pupil expander in meter
        /// </summary>
        public double EyePupilGratingPeriod
        {
            get { return _eyePupilGratingPeriod; }
            set { _eyePupilGratingPeriod = value; }
        }

        private double _eyePupilGratingOrientation = MathFunctions.DegreeToRadian(-45);
        /// <summary>
        /// Rotation of the grating of the pupil expander around the z-axis in radians. The rotation is
        /// counted counter clockwise.
        /// </summary>
        public double EyePupilGratingOrientation
        {
            get { return _eyePupilGratingOrientation; }
            set { _eyePupilGratingOrientation = value; }
        }
        
        private double _outcouplingGratingPeriod = 380e-9;
        /// <summary>
        /// Period of the outcoupling grating in meter.
        /// </summary>
        public double OutcouplingGratingPeriod
        {
            get { return _outcouplingGratingPeriod; }
            set { _outcouplingGratingPeriod = value; }
        }

        private double _outcouplingGratingOrientation = MathFunctions.DegreeToRadian(-90);
        /// <summary>
        /// Rotation of the grating of the outcoupling grating around the z-axis in radians. The rotation is
        /// counted counter clockwise.
        /// </summary>
        public double OutcouplingGratingOrientation
        {
            get { return _outcouplingGratingOrientation; }
            set { _outcouplingGratingOrientation = value; }
        }

        private HomogeneousMedium _surroundingMedium = PublicResources.Medium_StandardAir;
        /// <summary>
        /// Surrounding medium.
        /// </summary>
        public HomogeneousMedium SurroundingMedium
        {
            get { return _surroundingMedium; }
            set { _surroundingMedium = value; }
        }

        private HomogeneousMedium _lightGuideMedium = PublicResources.Medium_S_LAH79;
        /// <summary>
        /// Medium of the light guide.
        /// </summary>
        public HomogeneousMedium LightGuideMedium
        {
            get { return _lightGuideMedium; }
            set { _lightGuideMedium = value; }
        }

        private bool _designForReflection = false;
        /// <summary>
        /// If true, the design for a reflection light path LPE is generated, otherwise a transmission light path
        /// LPE is created
        /// </summary>
        public bool DesignForReflection
        {
            get { return _designForReflection; }
            set { _designForReflection = value; }
        }

        private VectorD _sizeOfEyeBox = new VectorD(9e-3, 9e-3);
        /// <summary>
        /// Lateral size of eyebox. For example, the eyebox can be thought of as a detector in a light
        /// path planned by Light Path and Light Path View. Therefore, at this position of the lightpath,
        /// the Field of View shall be analyzed.
        /// </summary>
        public VectorD SizeOfEyeBox
        {
            get { return _sizeOfEyeBox; }
            set { _sizeOfEyeBox = value; }
        }

        private double _distanceLightGuideToEye = 0;
        /// <summary>
        /// The distance between the outcoupling grating and the eyebox along the z-axis in meters.
        /// </summary>
        public double DistanceLightGuideToEye
        {
            get { return _distanceLightGuideToEye; }
            set { _distanceLightGuideToEye = value; }
        }

        private double _distanceSourceToLightGuide = 0;
        /// <summary>
        /// The distance between the Image Light Source and the incouple grating of the planned LPE.
        /// </summary>
        public double DistanceSourceToLightGuide
        {
            get { return _distanceSourceToLightGuide; }
            set { _distanceSourceToLightGuide = value; }
        }

        private VectorD _absolutePositionIncoupling = new VectorD(-10e-3, -10e-3);
        /// <summary>
        /// Absolute position of incoupling grating. Defined as lower left corner of the grating.
        /// </summary>
        public VectorD AbsolutePositionIncoupling
        {
            get { return _absolutePositionIncoupling; }
            set { _absolutePositionIncoupling = value; }
        }

        private double _thicknessOfLightGuide = 0.5e-3;
        /// <summary>
        /// Thickness of the light guide in meter.
        /// </summary>
        public double ThicknessOfLightGuide
        {
            get { return _thicknessOfLightGuide; }
            set { _thicknessOfLightGuide = value; }
        }

        /// <summary>
        /// This offset is measured from the incoupling centre. The sign of Y sets the mirror
        /// direction of the EPE and outcoupling orientations.
        /// </summary>
        private VectorD _relativePositionIncouplingToOutcoupling = new VectorD(11e-3, 14e-3);
        /// <summary>
        /// Position of the outcoupling grating with respect to the incoupling position
        /// </summary>
        public VectorD RelativePositionIncouplingToOutcoupling
        {
            get { return _relativePositionIncouplingToOutcoupling; }
            set { _relativePositionIncouplingToOutcoupling = value; }
        }

        private VectorD beamSize = new VectorD(1e-3, 1e-3);
        /// <summary>
        /// Collimated incoming beam that is described as Image Light Source in the planned light path.
        /// </summary>
        public VectorD BeamSize
        {
            get { return beamSize; }
            set { beamSize = value; }
        }

        private bool _fixedIncouplingPeriod = true;
        /// <summary>
        /// If false, incoupling grating period is chosen in such way, that incoupled fields are present at
        /// incoupling and outcoupling grating only.
        /// </summary>
        public bool FixedIncouplingPeriod
        {
            get { return _fixedIncouplingPeriod; }
            set { _fixedIncouplingPeriod = value; }
        }

        private double _incouplingGratingPeriod = 380e-9;
        /// <summary>
        /// Period of the incoupling grating [meter].
        /// </summary>
        public double IncouplingGratingPeriod
        {
            get { return _incouplingGratingPeriod; }
            set { _incouplingGratingPeriod = value; }
        }

        private double _desiredModeDensity = 0.005;
        /// <summary>
        /// Mode density on vertical edge of the light guide. The closer the value to zero the closer to the total
        /// internal reflection regar is the fan angle.
        /// </summary>
        public double DesiredModeDensity
        {
            get{ return _desiredModeDensity; }
            set { _desiredModeDensity = value; }
        }

        private double _eyePupilGratingDeflectionAngle = MathFunctions.DegreeToRadian(90);
        /// <summary>
        /// The vectorial difference between the grating vectors of the incoupling and the outcoupling
        /// grating are summed up and changed in orientation. Afterwards the result is multiplied by 0.5.
        /// By this way, a grating vector of the expansion grating of the pupil is determined and the grating
        /// is rotated by that vector.
        /// </summary>
        public double EyePupilGratingDeflectionAngle
        {
            get { return _eyePupilGratingDeflectionAngle; }
            set { _eyePupilGratingDeflectionAngle = value; }
        }

        /// <summary>
        /// Shift of field at incoupling grating to create tilted incident field
        /// </summary>
        private VectorD _additionalShiftByTiltedIllumination_In = new VectorD(0, 0);
        /// <summary>
        /// Shift of field at outcoupling grating to create tilted incident field
        /// </summary>
        private VectorD _additionalShiftByTiltedIllumination_Out = new VectorD(0, 0);
        #endregion

        #region variables for internal calculations
        /// <summary>
        /// Variables that are needed to share intermediate results between functions of the class.
        /// </summary>
        private double _k0n_surrounding;
        /// <summary>
        /// These fields are set by GenerateLightPathBySurfaceLayout and read by the helper methods.
        /// They are valid only during and after that call.
        /// </summary>
        private double _k0n_lightguide;
        private VectorD _sizeIncoupling;
        private VectorD _sizeOutcoupling;
        private VectorD[] _verticesEPE;
        private Quaternion _rotationQuaternionIntoIncoupleGratingCS_Inverse;
        private Quaternion _rotationQuaternionIntoIncoupleGratingCS;
        private double _gratingVectorIncoupling;
        private Quaternion _rotationQuaternionIntoOutcoupleGratingCS_Inverse;
        private Quaternion _rotationQuaternionIntoOutcoupleGratingCS;
        private double _gratingVectorOutcoupling;
        private Quaternion _rotationQuaternionIntoEPEGratingCS_Inverse;
        private Quaternion _rotationQuaternionIntoEPEGratingCS;
        private double _gratingVectorEPE;
        #endregion

        /// <summary>
        /// Generation of a light path that corresponds to the design.
        /// This light path can be checked in Light Path and Light Path View regarding given requirements on
        /// in-couple efficiency, efficiency at outcoupling surface, in-eye-box efficiency and ghost signals.
        /// <para/>
        /// Besides the k-Layout Diagram of the whole surface layout is plotted. This diagram can be analyzed
        /// to find avoidable ghost signals by hand. But this requires knowledge about the function and generation of k-Layout
        /// diagrams.
        /// </summary>
        /// <returns>light path that corresponds to the design.</returns>
        public Lightpath GenerateLightPathBySurfaceLayout()
        {
            //check rotation of incoupling grating
            if (Math.Abs(IncouplingGratingOrientation) > MathFunctions.DegreeToRadian(20))
                throw new ArgumentException("Rotation of incoupling grating larger than 20° is not supported by current implementation.");
            
            //calculation of size and grating period of incoupling grating
            double n_out = SurroundingMedium.GetRealRefractiveIndex(Wavelength);
            double n_lg = LightGuideMedium.GetRealRefractiveIndex(Wavelength);
            // Wave numbers in each medium, k0·n. calculateEdgePointForEPE reads these fields, so
            // they must be set before any edge point is computed.
            _k0n_surrounding = 2 * Math.PI * n_out / Wavelength;
            _k0n_lightguide  = 2 * Math.PI * n_lg  / Wavelength;
            //calculation of size of incoupling grating from field of view and distance from Image Light Source to light guide
            double x1 = MathFunctions.Tan(-.5 * FieldOfViewExtension.X + FieldOfViewOffset.X) * DistanceSourceToLightGuide;
            // These are the lateral offsets of the field-of-view edges at the incoupling plane.
            // With DistanceSourceToLightGuide = 0 they all vanish, and the size is then set by the
            // beam alone.
            double x2 = MathFunctions.Tan(.5 * FieldOfViewExtension.X + FieldOfViewOffset.X) * DistanceSourceToLightGuide;
            double y1 = MathFunctions.Tan(-.5 * FieldOfViewExtension.Y + FieldOfViewOffset.Y)  * DistanceSourceToLightGuide;
            double y2 = MathFunctions.Tan(.5 * FieldOfViewExtension.Y + FieldOfViewOffset.Y) * DistanceSourceToLightGuide;
            // The tilted beam footprint BeamSize/cos(angle) is added to the spread. With defaults:
            // 1 mm / cos 16° ≈ 1.040 mm, then ×1.02 ≈ 1.061 mm.
            _sizeIncoupling = new VectorD(
                (x2 - x1) + BeamSize.X / MathFunctions.Cos(0.5 * FieldOfViewExtension.X + FieldOfViewOffset.X),
                (y2 - y1) + BeamSize.Y / MathFunctions.Cos(0.5 * FieldOfViewExtension.Y + FieldOfViewOffset.Y));
            
            //increase size to be sure that desired field of view is incoupled
            _sizeIncoupling *= 1.02;
            
            //possible additional shift
            _additionalShiftByTiltedIllumination_In = new VectorD(MathFunctions.Tan(FieldOfViewOffset.X) * DistanceSourceToLightGuide,
                MathFunctions.Tan(FieldOfViewOffset.Y) * DistanceSourceToLightGuide);
            
            //create incoupling grating in dependency of incident extension of field of view
            double incouplingGratingPeriod = IncouplingGratingPeriod;
            if (!FixedIncouplingPeriod)
            {
                //create grating period to incouple angle = (0.5 * FieldOfViewExtension.X + FieldOfViewOffset.X, 0.5 * FieldOfViewExtension.Y + FieldOfViewOffset.Y)
                //and totatl reflect angle at second surface of light guide
                VectorD angleCorner = new VectorD(0.5 * FieldOfViewExtension.X + FieldOfViewOffset.X, 0.5 * FieldOfViewExtension.Y + FieldOfViewOffset.Y);
                // Only the upper-right corner of the field of view is used to size the period.
                // Orientation is limited to ±20°, so the grating vector is treated as lying along
                // x.
                Vector3D incRay2 = new Vector3D(); DirectionConversion.UnitVectorFromCartesianAngles(angleCorner.X, angleCorner.Y, ref incRay2);
                incRay2 *= _k0n_surrounding;
                // The guided direction tilts from the normal by 90° minus atan2(thickness, half
                // the mode density). With the defaults, 0.5e-3 / 0.0025 = 0.2 and atan(0.2) ≈
                // 11.31°, so the tilt is about 78.69°. A smaller mode density pushes the tilt
                // toward grazing, closer to the total-internal-reflection limit.
                Vector3D outRay2 = new Vector3D(); DirectionConversion.UnitVectorFromCartesianAngles(0.5 * Math.PI - Math.Atan2(ThicknessOfLightGuide, 0.5 * DesiredModeDensity), 0, ref outRay2);
                outRay2 *= _k0n_lightguide;
                // The grating adds its vector along x only, so the target in-plane x component is
                // the guided magnitude outRay2.X minus the incident y part, less the incident x
                // part. Example: incident k0n_out·(0.3, 0.1) and guided magnitude k0n_lg·0.9 give
                // a grating vector of sqrt(0.81−0.01)·k − 0.3·k.
                incouplingGratingPeriod = 2 * Math.PI / (Math.Sqrt(outRay2.X * outRay2.X - incRay2.Y * incRay2.Y) - incRay2.X);

            }
            //check calculated incoupling grating period against minimal and maximal possible periods for complete FOV
            VectorD calculatedMinMaxPeriod = KLayoutDiagramGenerator.CalculateMinMaxPeriodForFOVIncoupling(Wavelength,
                n_out, n_lg, FieldOfViewExtension, FieldOfViewOffset);

            // This check also covers a user-fixed period. The allowed range comes from
            // KLayoutDiagramGenerator for the full field of view.
            if (incouplingGratingPeriod < calculatedMinMaxPeriod.X || incouplingGratingPeriod > calculatedMinMaxPeriod.Y)
                throw new ArgumentException("With given parameters no grating period to couple complete Field of View into light guide could be found.");

            double x1_out, x2_out, y1_out, y2_out;
            x1_out = MathFunctions.Tan(-.5 * FieldOfViewExtension.X + FieldOfViewOffset.X) * DistanceLightGuideToEye;
            x2_out = MathFunctions.Tan(.5 * FieldOfViewExtension.X + FieldOfViewOffset.X) * DistanceLightGuideToEye;
            y1_out = MathFunctions.Tan(-.5 * FieldOfViewExtension.Y + FieldOfViewOffset.Y) * DistanceLightGuideToEye;
            y2_out = MathFunctions.Tan(.5 * FieldOfViewExtension.Y + FieldOfViewOffset.Y) * DistanceLightGuideToEye;
            // The outcoupling area is the field-of-view spread at the eye distance plus the eye
            // box. With defaults (distance 0) this is 9 mm × 1.02 = 9.18 mm per side.
            _sizeOutcoupling = new VectorD(x2_out - x1_out + SizeOfEyeBox.X, y2_out - y1_out + SizeOfEyeBox.Y);
            
            //increase size to be sure that desired field of view is incoupled
            _sizeOutcoupling *= 1.02;
            
            //possible additional shift
            _additionalShiftByTiltedIllumination_Out = new VectorD(MathFunctions.Tan(FieldOfViewOffset.X) * DistanceLightGuideToEye,
                MathFunctions.Tan(FieldOfViewOffset.Y) * DistanceLightGuideToEye);
            
            //calculation of grating periods
            OutcouplingGratingPeriod = incouplingGratingPeriod;
            // This overwrites the OutcouplingGratingOrientation property. With Y = 14 mm (sign +1)
            // and a 90° deflection it gives π − 90° + 0 = 90°; a negative Y gives −90°. When Y is
            // exactly 0, Math.Sign returns 0 and the orientation equals the incoupling
            // orientation.
            OutcouplingGratingOrientation = Math.Sign(RelativePositionIncouplingToOutcoupling.Y) * (Math.PI - EyePupilGratingDeflectionAngle) + IncouplingGratingOrientation;
            _rotationQuaternionIntoIncoupleGratingCS_Inverse = new Quaternion(new Vector3D(0, 0, 1),
                                                                        IncouplingGratingOrientation);
            // The inverse quaternion rotates from grating coordinates into global coordinates, and
            // its conjugate rotates back. Both are kept in fields because calculateEdgePointForEPE
            // needs them.
            _rotationQuaternionIntoIncoupleGratingCS = _rotationQuaternionIntoIncoupleGratingCS_Inverse.Conjugate;

            _rotationQuaternionIntoOutcoupleGratingCS_Inverse = new Quaternion(new Vector3D(0, 0, 1),
                                                                              OutcouplingGratingOrientation);
            _rotationQuaternionIntoOutcoupleGratingCS = _rotationQuaternionIntoOutcoupleGratingCS_Inverse.Conjugate;

            _gratingVectorIncoupling = 2 * Math.PI / incouplingGratingPeriod;
            // This is the incoupling grating vector in global coordinates: magnitude 2π/period
            // along the grating's local x axis, rotated by its orientation.
            Vector3D incouplingVector = _rotationQuaternionIntoIncoupleGratingCS_Inverse * new Vector3D(_gratingVectorIncoupling, 0, 0);

            _gratingVectorOutcoupling = 2 * Math.PI / OutcouplingGratingPeriod;
            Vector3D outcouplingVector = _rotationQuaternionIntoOutcoupleGratingCS_Inverse * new Vector3D(_gratingVectorOutcoupling, 0, 0);
            // This overwrites EyePupilGratingOrientation with half the deflection angle, mirrored
            // by the sign of the Y offset. The defaults give −45°. The sign is again 0 when Y is
            // 0.
            EyePupilGratingOrientation = -1 * (Math.Sign(RelativePositionIncouplingToOutcoupling.Y) * 0.5 * EyePupilGratingDeflectionAngle) 
                                                        + IncouplingGratingOrientation;
            _rotationQuaternionIntoEPEGratingCS_Inverse = new Quaternion(new Vector3D(0, 0, 1),
                                                                                      EyePupilGratingOrientation);
            _rotationQuaternionIntoEPEGratingCS = _rotationQuaternionIntoEPEGratingCS_Inverse.Conjugate;
            Vector3D epeVector = incouplingVector - outcouplingVector;
            // The EPE period comes from the difference of the incoupling and outcoupling grating
            // vectors. With the defaults, both periods are 380 nm and they are rotated 90° apart,
            // so |Kin − Kout| = √2·K and the period is 380 nm / √2 ≈ 268.7 nm.
            EyePupilGratingPeriod = 2 * Math.PI / epeVector.Abs();
            // This equals |epeVector| again. It is stored so calculateEdgePointForEPE can subtract
            // it in EPE grating coordinates.
            _gratingVectorEPE = 2 * Math.PI / EyePupilGratingPeriod;

            //Calculation of size and positions of surragates for the gratings
            VectorD pos_incoupling = new VectorD(AbsolutePositionIncoupling.X - 0.5 * _sizeIncoupling.X, AbsolutePositionIncoupling.Y - 0.5 * _sizeIncoupling.Y);
            // The outcoupling grating is centred on incoupling plus relative offset, minus the
            // tilt shift.
            VectorD pos_outcoupling = new VectorD(RelativePositionIncouplingToOutcoupling.X + AbsolutePositionIncoupling.X - _additionalShiftByTiltedIllumination_Out.X - 0.5 * _sizeOutcoupling.X,
                                                         RelativePositionIncouplingToOutcoupling.Y + AbsolutePositionIncoupling.Y - _additionalShiftByTiltedIllumination_Out.Y - 0.5 * _sizeOutcoupling.Y);
            // Each EPE vertex comes from a corner ray of the field of view that starts at a
            // matching incoupling corner. Each ray is intersected with lines from the two
            // outcoupling corners on the far side. Vertex order 0..3 defines the polygon winding
            // used by SimplePolygon.
            _verticesEPE = new VectorD[4];

            VectorD angle = new VectorD(0.5 * FieldOfViewExtension.X + FieldOfViewOffset.X, 0.5 * FieldOfViewExtension.Y + FieldOfViewOffset.Y);
            Vector3D incouplePosition = new Vector3D(pos_incoupling.X + _sizeIncoupling.X, pos_incoupling.Y + _sizeIncoupling.Y, 0);
            // The upper-right field corner is traced from the upper-right incoupling corner toward
            // the left outcoupling edge.
            Position edgePoint = calculateEdgePointForEPE(angle, incouplePosition, new Vector3D(pos_outcoupling.X, pos_outcoupling.Y + _sizeOutcoupling.Y, 0));
            Position edgePoint2 = calculateEdgePointForEPE(angle, incouplePosition, new Vector3D(pos_outcoupling.X, pos_outcoupling.Y, 0));
            // A null result means the two lines do not intersect within the tolerance. Each pair is
            // checked before its distances are taken.
            if (edgePoint == null || edgePoint2 == null)
                throw new ArgumentException("Edges of Eye Pupil Expander could not be determined. Possibly the desired mode density is too small.");
            double dist1 = (edgePoint.Coordinates - incouplePosition).Abs();
            double dist2 = (edgePoint2.Coordinates - incouplePosition).Abs();
            // Vertices 0 and 1 take the nearer intersection, while vertices 2 and 3 below take the
            // farther one.
            if (dist1 < dist2)
                _verticesEPE[0] = new VectorD(edgePoint.Coordinates.X, edgePoint.Coordinates.Y);
            else
                _verticesEPE[0] = new VectorD(edgePoint2.Coordinates.X, edgePoint2.Coordinates.Y);

            // The lower-right field corner is traced from the lower-right incoupling corner.
            VectorD angle1 = new VectorD(0.5 * FieldOfViewExtension.X + FieldOfViewOffset.X, -0.5 * FieldOfViewExtension.Y + FieldOfViewOffset.Y);
            incouplePosition = new Vector3D(pos_incoupling.X + _sizeIncoupling.X, pos_incoupling.Y, 0);
            edgePoint = calculateEdgePointForEPE(angle1, incouplePosition, new Vector3D(pos_outcoupling.X, pos_outcoupling.Y + _sizeOutcoupling.Y, 0));
            edgePoint2 = calculateEdgePointForEPE(angle1, incouplePosition, new Vector3D(pos_outcoupling.X, pos_outcoupling.Y, 0));
            if (edgePoint == null || edgePoint2 == null)
                throw new ArgumentException("Edges of Eye Pupil Expander could not be determined. Possibly the desired mode density is too small.");
            dist1 = (edgePoint.Coordinates - incouplePosition).Abs();
            dist2 = (edgePoint2.Coordinates - incouplePosition).Abs();
            if (dist1 < dist2)
                _verticesEPE[1] = new VectorD(edgePoint.Coordinates.X, edgePoint.Coordinates.Y);
            else
                _verticesEPE[1] = new VectorD(edgePoint2.Coordinates.X, edgePoint2.Coordinates.Y);

            // The lower-left field corner is traced from the lower-left incoupling corner toward
            // the right outcoupling edge.
            VectorD angle2 = new VectorD(-0.5 * FieldOfViewExtension.X + FieldOfViewOffset.X, -0.5 * FieldOfViewExtension.Y + FieldOfViewOffset.Y);
            incouplePosition = new Vector3D(pos_incoupling.X, pos_incoupling.Y, 0);
            edgePoint = calculateEdgePointForEPE(angle2, incouplePosition, new Vector3D(pos_outcoupling.X + _sizeOutcoupling.X, pos_outcoupling.Y + _sizeOutcoupling.Y, 0));
            edgePoint2 = calculateEdgePointForEPE(angle2, incouplePosition, new Vector3D(pos_outcoupling.X + _sizeOutcoupling.X, pos_outcoupling.Y, 0));
            if (edgePoint == null || edgePoint2 == null)
                throw new ArgumentException("Edges of Eye Pupil Expander could not be determined. Possibly the desired mode density is too small.");
            dist1 = (edgePoint.Coordinates - incouplePosition).Abs();
            dist2 = (edgePoint2.Coordinates - incouplePosition).Abs();
            if (dist1 < dist2)
                _verticesEPE[2] = new VectorD(edgePoint2.Coordinates.X, edgePoint2.Coordinates.Y);
            else
                _verticesEPE[2] = new VectorD(edgePoint.Coordinates.X, edgePoint.Coordinates.Y);

            // The upper-left field corner is traced from the upper-left incoupling corner.
            VectorD angle3 = new VectorD(-0.5 * FieldOfViewExtension.X + FieldOfViewOffset.X, 0.5 * FieldOfViewExtension.Y + FieldOfViewOffset.Y);
            incouplePosition = new Vector3D(pos_incoupling.X, pos_incoupling.Y + _sizeIncoupling.Y, 0);
            edgePoint = calculateEdgePointForEPE(angle3, incouplePosition, new Vector3D(pos_outcoupling.X + _sizeOutcoupling.X, pos_outcoupling.Y + _sizeOutcoupling.Y, 0));
            edgePoint2 = calculateEdgePointForEPE(angle3, incouplePosition, new Vector3D(pos_outcoupling.X + _sizeOutcoupling.X, pos_outcoupling.Y, 0));
            if (edgePoint == null || edgePoint2 == null)
                throw new ArgumentException("Edges of Eye Pupil Expander could not be determined. Possibly the desired mode density is too small.");
            dist1 = (edgePoint.Coordinates - incouplePosition).Abs();
            dist2 = (edgePoint2.Coordinates - incouplePosition).Abs();
            if (dist1 < dist2)
                _verticesEPE[3] = new VectorD(edgePoint2.Coordinates.X, edgePoint2.Coordinates.Y);
            else
                _verticesEPE[3] = new VectorD(edgePoint.Coordinates.X, edgePoint.Coordinates.Y);
            
            //Plot k-Layout diagram
            KLayoutDiagramGenerator generator = new KLayoutDiagramGenerator
            {
                Wavelength = Wavelength,
                SurroundingMedium = SurroundingMedium,
                LightGuideMedium = LightGuideMedium,
                FieldOfViewExtension = FieldOfViewExtension,
                FieldOfViewOffset = FieldOfViewOffset,
                IncouplingGratingPeriod = incouplingGratingPeriod,
                IncouplingGratingOrientation = IncouplingGratingOrientation,
                IncouplingGratingOrder = 1,
                EyePupilGratingPeriod = EyePupilGratingPeriod,
                EyePupilGratingOrientation = EyePupilGratingOrientation,
                EyePupilGratingOrder = -1,
                OutcouplingGratingPeriod = OutcouplingGratingPeriod,
                OutcouplingGratingOrientation = OutcouplingGratingOrientation,
                OutcouplingGratingOrder = -1,
                AccuracyFactorVisualization = 1,
                DrawFilledAreaForFOVBox = true
            };
            // The k-layout diagram is shown as a side document. The light path is built only after
            // it is displayed.
            DataArrayGridLess densityFinalized = generator.GenerateKLayoutDiagram(null);

            Globals.DataDisplay.ShowDocument(densityFinalized, "k-Layout Visualization");

            return generateLightPath();
        }

        /// <summary>
        /// This function calculates the edge point of the eye pupil expander.
        /// </summary>
        /// <param name="angle">Angle in x and y direction, that should be reflected/guided by the eye pupil expander.</param>
        /// <param name="incouplePosition">Position of the light coupling position.</param>
        /// <param name="outcouplePosition">Position of the light outcopling position.</param>
        /// <returns></returns>
        private Position calculateEdgePointForEPE(VectorD angle, Vector3D incouplePosition, Vector3D outcouplePosition)
        {
            //Diffractions at incupupling
            Vector3D waveVector = new Vector3D(); DirectionConversion.UnitVectorFromCartesianAngles(angle.X, angle.Y, ref waveVector);
            // The in-plane incident wave vector is rotated into grating coordinates, where the
            // grating adds +1·K along x. The result is then rotated back.
            waveVector *= _k0n_surrounding;
            Vector3D waveVectorInGratingCS = _rotationQuaternionIntoIncoupleGratingCS * new Vector3D(waveVector.X, waveVector.Y, 0);
            Vector3D diffractedInGratingCS = new Vector3D(waveVectorInGratingCS.X + 1 * _gratingVectorIncoupling, waveVectorInGratingCS.Y, 0);

            waveVector = _rotationQuaternionIntoIncoupleGratingCS_Inverse * diffractedInGratingCS;
            // The line needs a unit direction. waveVector itself stays unnormalized for
            // the next diffraction.
            Vector3D direction = waveVector; direction.Normalize();
            PositionedLine riseLine1 = new PositionedLine(new Position(incouplePosition), direction);

            // The −1 order of the EPE is applied to the guided wave vector. The resulting
            // direction is anchored at the outcoupling corner, not at the incoupling corner.
            waveVectorInGratingCS = _rotationQuaternionIntoEPEGratingCS * new Vector3D(waveVector.X, waveVector.Y, 0);
            diffractedInGratingCS = new Vector3D(waveVectorInGratingCS.X + -1 * _gratingVectorEPE, waveVectorInGratingCS.Y, 0);

            waveVector = _rotationQuaternionIntoEPEGratingCS_Inverse * diffractedInGratingCS;
            direction = waveVector; direction.Normalize();
            PositionedLine riseLine2 = new PositionedLine(new Position(outcouplePosition), direction);
            
            
            PositionRelationOfGeometricalObjects position = default(PositionRelationOfGeometricalObjects);
            // The tolerance is 0. The result is null when the lines do not meet, and the caller
            // must handle that.
            return AnalyticalGeometryOfSpace.IntersectionOfTwoLines_withTolerance(riseLine1, riseLine2, 0, ref position);
        }

        /// <summary>
        /// Helps to create a Light Path with the needed LPE to analyze the planned light path.
        /// </summary>
        /// <returns>analyzing light path</returns>
        private Lightpath generateLightPath()
        {
            //define coordinates of LPE on canvas
            const float xIS = 80;
            const float xIL = 200;
            const float xIL_back = 320;
            float yStart = FormLightPathView.LPE_Position_Start.Y;

            //create Light Path
            Lightpath planned_LP = new Lightpath(LightPathType.NonSeq);

            //create Image Light Source
            PlaneWaveLightSourceLPE planewave = new PlaneWaveLightSourceLPE();
            planewave.LightSourceOPS.Wavelength = Wavelength;
            // The aperture is divided by (1 + 2·RelativeEdgeWidth) so that it, grown by the edge
            // width on both sides, matches BeamSize. Example: an edge width of 0.1 gives 1 mm /
            // 1.2 ≈ 0.833 mm.
            planewave.LightSourceOPS.BasicParameter.ApertureSize = BeamSize / (1 + 2 * Globals.Defaults.RelativeEdgeWidth);
            (planewave.LightSourceOPS as PlaneWaveGenerator).AchromaticValue = FieldOfViewOffset;
            
            planewave.SetEmbeddingMedia("-",SurroundingMedium.Clone() as HomogeneousMedium);
            // The index is taken before adding the element so it can be used for the linkage
            // below.
            int indexNextImageLS = planned_LP.NextIndexForLPE(ElementType.LightSource);
            planned_LP.AddLightPathElement(planewave, new PointF(xIS, yStart));
            
            // The scanning source is added to the path but not linked. Only the plane wave feeds
            // the light guide.
            ScanningSourceLPE scan = new ScanningSourceLPE();
            scan.SetEmbeddingMedia("-",SurroundingMedium.Clone() as HomogeneousMedium);
            scan.WavelengthUserDefined = Wavelength;
            scan.ModeAperture.Size = BeamSize / (1 + 2 * Globals.Defaults.RelativeEdgeWidth);
            scan.ModeAperture.Shape = eApertureShape.Square;
            
            // Three samples per axis with an increment of half the field of view give the
            // directions −FOV/2, 0 and +FOV/2 around the central direction, for example −16°, 0°
            // and 16° in x.
            scan.SamplingPointsUserDefined = new Vector(3,3);
            scan.IncrementPerImagePoint = FieldOfViewExtension / new VectorD(2, 2);
            scan.CentralDirection = FieldOfViewOffset;
            scan.DefineFieldOfView = true;
            scan.FieldOfView = FieldOfViewExtension;
            planned_LP.AddLightPathElement(scan, new PointF(xIS, yStart + 100));

            //Calculate surface layout
            VectorD sizeSurface = new VectorD();
            SurfaceLayout surfaceLayout = generateSurfaceLayout(out sizeSurface);

            //create a iSurface and piece together the gratings of incoupling, EPE and outcoupling grating.
            WaveGuideComponentLPE iSurface = new WaveGuideComponentLPE();
            iSurface.DisplayTitleExtended = "Light Guide (After Surface Layout)";
            // The medium behind the first boundary becomes the light guide glass, and the grating
            // layout sits on that first boundary.
            iSurface.GeometryOfComponent.MediaList[iSurface.GeometryOfComponent.ListOfBoundarySegments[0].MediumBehind] = 
                LightGuideMedium.Clone() as HomogeneousMedium;
            (iSurface.GeometryOfComponent.ListOfBoundarySegments[0].Operator as BoundaryOperatorSurfaceWithGratingLayout).SurfaceLayoutOfOperator = surfaceLayout;
            iSurface.GeometryOfComponent.ListOfBoundarySegments[0].Interface.DefinitionArea.Size = sizeSurface;
            iSurface.GeometryOfComponent.ListOfBoundarySegments[1].Interface.DefinitionArea.Size = sizeSurface;
            //move plane surface behind
            iSurface.GeometryOfComponent.ListOfBoundarySegments[1].CoordinateSystem.Origin.Coordinates = new Vector3D(0, 0, ThicknessOfLightGuide);
            
            int indexNextIS = planned_LP.NextIndexForLPE(ElementType.Component);
            planned_LP.AddLightPathElement(iSurface, new PointF(xIL, yStart));

            //define linkage
            LPELinkage linkage = new LPELinkage();
            planned_LP.AddLinkage(linkage, indexNextImageLS, indexNextIS);
            
            //move along the z-axis to set distance between incouple grating and source.
            iSurface.SetRelativeTranslationOfInputChannel(new Vector3D(-1 * AbsolutePositionIncoupling.X + _additionalShiftByTiltedIllumination_In.X,
                        -1 * AbsolutePositionIncoupling.Y + _additionalShiftByTiltedIllumination_In.Y, DistanceSourceToLightGuide));
            
            //add camera detector
            if (DesignForReflection)
            {
                CameraDetector camera = new CameraDetector();
                camera.OverwriteFourierTransformationSelection = true;
                camera.FourierTransformationSelection = FourierTransformationSelection.OnlyHomeomorphicFourierTransformations();
                camera.Interpolation = InterpolationMethod.Bicubic;
                camera.WindowSize = SizeOfEyeBox;
                camera.ScaleWindowSize = false;
                int indexNextCamera = planned_LP.NextIndexForLPE(ElementType.Detector);
                planned_LP.AddLightPathElement(camera, new PointF(xIL_back, yStart));
                
                LPELinkage linkageRise2 = new LPELinkage();
                // In reflection mode the camera takes the first reflected output channel; in
                // transmission mode it takes the transmitted one.
                planned_LP.AddDetectorLinkage(linkageRise2, indexNextIS, planned_LP.GetLPEForGivenIndex(indexNextIS).
                    GetFirstOutputChannelOfCertainType(ChannelType.ReOut).Key, indexNextCamera);
                // In this branch the x translation is negated, unlike in the transmission branch.
                camera.SetRelativeTranslationOfInputChannel(new Vector3D(-1 * (RelativePositionIncouplingToOutcoupling.X + AbsolutePositionIncoupling.X),
                    (RelativePositionIncouplingToOutcoupling.Y + AbsolutePositionIncoupling.Y), DistanceLightGuideToEye));
            }
            else
            {
                CameraDetector camera = new CameraDetector();
                camera.OverwriteFourierTransformationSelection = true;
                camera.FourierTransformationSelection = FourierTransformationSelection.OnlyHomeomorphicFourierTransformations();
                camera.Interpolation = InterpolationMethod.Bicubic;
                camera.WindowSize = SizeOfEyeBox;
                camera.ScaleWindowSize = false;
                int indexNextCamera = planned_LP.NextIndexForLPE(ElementType.Detector);
                planned_LP.AddLightPathElement(camera, new PointF(xIL_back, yStart));
                
                LPELinkage linkageRise2 = new LPELinkage();
                planned_LP.AddDetectorLinkage(linkageRise2, indexNextIS, planned_LP.GetLPEForGivenIndex(indexNextIS).
                    GetFirstOutputChannelOfCertainType(ChannelType.TrOut).Key, indexNextCamera);
                camera.SetRelativeTranslationOfInputChannel(new Vector3D((RelativePositionIncouplingToOutcoupling.X + AbsolutePositionIncoupling.X),
                    (RelativePositionIncouplingToOutcoupling.Y + AbsolutePositionIncoupling.Y), DistanceLightGuideToEye));
            }
            // Embedding media are refreshed after all elements and linkages exist, so that every
            // element sees its neighbours' media.
            planned_LP.RefreshAllEmbeddingMedia();
            planned_LP.AddLightPathElement(new GratingRangeAnalyzer(), new PointF(xIS, 300));

            return planned_LP;
        }

        /// <summary>
        /// Generates surface layout for incoupling grating, EPE and outcoupling grating.
        /// </summary>
        /// <param name="sizeSurface"></param>
        /// <returns></returns>
        private SurfaceLayout generateSurfaceLayout(out VectorD sizeSurface)
        {
            // The bounds start at opposite extremes, so the first region's bounding box sets them.
            double left = Double.MaxValue;
            double right = Double.MinValue;
            double bottom = Double.MaxValue;
            double top = Double.MinValue;

            GratingRegion incouplingRegion = new GratingRegion();
            RectangularRegion region = new RectangularRegion(AbsolutePositionIncoupling, _sizeIncoupling.X, _sizeIncoupling.Y, 0, false, true, PhysicalProperty.Length, PhysicalProperty.Length);
            region.Name = "Incoupling Grating";
            RectanglePhysical rectNew = region.AxisAlignedBoundingBox;
            left = Math.Min(left, rectNew.Left);
            bottom = Math.Min(bottom, rectNew.Bottom);
            right = Math.Max(right, rectNew.Right);
            top = Math.Max(top, rectNew.Top);
            incouplingRegion.SetGeometricRegion(region);

            // The infinite y period makes this a 1D grating along the oriented x axis. Its period is
            // the one the design computed (2π/_gratingVectorIncoupling), which the EPE and outcoupling
            // periods follow; the IncouplingGratingPeriod property would differ from it when
            // FixedIncouplingPeriod is false.
            incouplingRegion.Period = new VectorD(2 * Math.PI / _gratingVectorIncoupling, Double.PositiveInfinity);
            incouplingRegion.OrientationAngle = IncouplingGratingOrientation;
            incouplingRegion.OverallTransmission = 0.5;
            // The energy is split evenly between the +1 order and the 0 order in the open
            // channels.
            incouplingRegion.GratingChannelsPlusPlus.Add(new Grating1DChannelInformation(new Vector(1, 0), 0.5));
            incouplingRegion.GratingChannelsMinusPlus.Add(new Grating1DChannelInformation(new Vector(0, 0), 0.5));
            incouplingRegion.SChannelMinusMinusIsOpen = false;
            incouplingRegion.SChannelPlusMinusIsOpen = false;
            incouplingRegion.SChannelPlusPlusIsOpen = true;
            incouplingRegion.SChannelMinusPlusIsOpen = true;
            incouplingRegion.PropagatingOrders = PropagatingOrderSelection.NoBandLimitation;
          
            GratingRegion epeRegion = new GratingRegion();
            SimplePolygon region2 = new SimplePolygon(_verticesEPE);
            region2.Name = "Expansion Grating";
            epeRegion.SetGeometricRegion(region2);
            RectanglePhysical rectNew2 = region2.AxisAlignedBoundingBox;
            left = Math.Min(left, rectNew2.Left);
            bottom = Math.Min(bottom, rectNew2.Bottom);
            right = Math.Max(right, rectNew2.Right);
            top = Math.Max(top, rectNew2.Top);
            epeRegion.Period = new VectorD(EyePupilGratingPeriod, Double.PositiveInfinity);
            epeRegion.OrientationAngle = _eyePupilGratingOrientation;
            epeRegion.OverallTransmission = 0;
            // The EPE diverts 10 % into −1 and passes 90 % in 0, only in the one open channel.
            epeRegion.GratingChannelsMinusPlus.Add(new Grating1DChannelInformation(new Vector(-1, 0), 0.1));
            epeRegion.GratingChannelsMinusPlus.Add(new Grating1DChannelInformation(new Vector(0, 0), 0.9));
            epeRegion.SChannelMinusMinusIsOpen = false;
            epeRegion.SChannelPlusMinusIsOpen = false;
            epeRegion.SChannelPlusPlusIsOpen = false;
            epeRegion.SChannelMinusPlusIsOpen = true;
            epeRegion.PropagatingOrders = PropagatingOrderSelection.NoBandLimitation;
            
            GratingRegion outcouplingRegion = new GratingRegion();
            RectangularRegion region3 = new RectangularRegion(RelativePositionIncouplingToOutcoupling + AbsolutePositionIncoupling - _additionalShiftByTiltedIllumination_Out,
                                                                    _sizeOutcoupling.X, _sizeOutcoupling.Y, 0, false, true, PhysicalProperty.Length, PhysicalProperty.Length);
            region3.Name = "Outcoupling Grating";
            outcouplingRegion.SetGeometricRegion(region3);
            RectanglePhysical rectNew3 = region3.AxisAlignedBoundingBox;
            left = Math.Min(left, rectNew3.Left);
            bottom = Math.Min(bottom, rectNew3.Bottom);
            right = Math.Max(right, rectNew3.Right);
            top = Math.Max(top, rectNew3.Top);
            outcouplingRegion.Period = new VectorD(OutcouplingGratingPeriod, Double.PositiveInfinity);
            outcouplingRegion.OrientationAngle = OutcouplingGratingOrientation;
            // Reflection mode opens the −− channel and sends the −1 order there. Transmission mode
            // puts it in −+.
            outcouplingRegion.OverallTransmission = DesignForReflection ? 0.1 : 0;
            if(DesignForReflection)
                outcouplingRegion.GratingChannelsMinusMinus.Add(new Grating1DChannelInformation(new Vector(-1, 0), 0.1));
            else
                 outcouplingRegion.GratingChannelsMinusPlus.Add(new Grating1DChannelInformation(new Vector(-1, 0), 0.1));
            outcouplingRegion.GratingChannelsMinusPlus.Add(new Grating1DChannelInformation(new Vector(0, 0), 0.9));
            
            outcouplingRegion.SChannelMinusMinusIsOpen = DesignForReflection ? true : false;
            outcouplingRegion.SChannelMinusPlusIsOpen = true;
            outcouplingRegion.SChannelPlusMinusIsOpen = false;
            outcouplingRegion.SChannelPlusPlusIsOpen = false;
            outcouplingRegion.PropagatingOrders = PropagatingOrderSelection.NoBandLimitation;

            SurfaceLayout structure = new SurfaceLayout(false);
            // Region indices 1 to 3 identify incoupling, EPE and outcoupling in the layout.
            structure.AddSurfaceRegion(1, incouplingRegion, false);
            structure.AddSurfaceRegion(2, epeRegion, false);
            structure.AddSurfaceRegion(3, outcouplingRegion, false);
            // The surface is symmetric about the origin with a 5 % margin: 2.1 × the largest
            // extent. Example: extents reaching 12 mm give 25.2 mm.
            sizeSurface = new VectorD(2.1 * Math.Max(Math.Abs(left), Math.Abs(right)), 2.1 * Math.Max(Math.Abs(bottom), Math.Abs(top)));
            return structure;
        }
        
        /// <summary>
        /// Override of the function <c>CheckConsistency</c>:
        /// <para>
        /// Checks whether the parameters in this instance are consistent.<br/>
        /// If a property is inconsistent, an instance of the class <see cref="ConsistenyErrorOrWarning"/> is returned.
        /// </para>
        /// </summary>
        /// <returns>
        /// List of <see cref="ConsistenyErrorOrWarning"/> objects (zero in case of no detected errors or warnings.)
        /// </returns>
        public override List<ConsistenyErrorOrWarning> CheckConsistency()
        {
            // get all warnings and errors that are automatically detected
            List<ConsistenyErrorOrWarning> retList = base.CheckConsistency();
            // add self-coded ones
            string message = "The wavelength does not lie in the allowed wavelength range ({0}) of the {1} medium.";
            
            bool wavelengthRangeInPlaceForMedia = true;
            
            var wavelengthRange = SurroundingMedium.GetWavelengthRange();
            if (!wavelengthRange.RangeContainsDoubleValue(Wavelength))
            {
                retList.Add(new ConsistenyErrorOrWarning(true, String.Format(message, wavelengthRange, "surrounding")));
                wavelengthRangeInPlaceForMedia = false;
            }

            wavelengthRange = LightGuideMedium.GetWavelengthRange();
            if (!wavelengthRange.RangeContainsDoubleValue(Wavelength))
            {
                retList.Add(new ConsistenyErrorOrWarning(true, String.Format(message, wavelengthRange, "light guide")));
                wavelengthRangeInPlaceForMedia = false;
            }

            // The indices are compared only when both media cover the wavelength, because querying
            // an index outside the range would not be meaningful.
            if (wavelengthRangeInPlaceForMedia &&
                LightGuideMedium.GetRealRefractiveIndex(Wavelength) <= SurroundingMedium.GetRealRefractiveIndex(Wavelength))
            {
                retList.Add(new ConsistenyErrorOrWarning(true, "Refractive index of surrounding medium has to be " +
                    "less than the refractive index of light guide medium."));
            }

            return retList;
        }
    }
}
