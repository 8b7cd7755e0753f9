using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Reflection;
using System.Runtime.Serialization;
using System.Threading;
using VirtualLab.Design.Core.Lightguide;
using VirtualLabAPI.Core.Common;
using VirtualLabAPI.Core.GeometryDescription;
using VirtualLabAPI.Core.LightPath;
using VirtualLabAPI.Core.Materials;
using VirtualLabAPI.Core.Numerics;
using VirtualLabAPI.Core.Numerics.Region2D;
using VirtualLabAPI.Core.OpticalSystems;
using VirtualLabAPI.Core.VLCopyProtection;
using Xunit;

namespace VirtualLab.Tests
{
    /// <summary>
    /// The lightguide grating design (D3). The licence refuses it, so the tests begin behind the check: the document is
    /// created without its constructor, its inputs are set through its properties, and the design steps that follow
    /// Run's check are called (<see cref="RunBehindCheck"/> does what StartDesign and Run do after their checks).
    /// </summary>
    public class LightguideTests
    {
        const double Wavelength = 532e-9, Period = 400e-9;

        static double Deg(double degree) => degree * Math.PI / 180;

        #region setup and reflection helpers

        static GratingRegion RectRegion(string name, double centerX, double width, double height)
        {
            var region = new GratingRegion { Period = new VectorD(Period, double.PositiveInfinity), PropagatingOrders = PropagatingOrderSelection.SpecifiedOrders };
            region.SetGeometricRegion(new RectangularRegion(new VectorD(centerX, 0), width, height, 0) { Name = name });
            return region;
        }

        /// <summary>
        /// A plane wave (532 nm) 1 mm in front of a 1 mm slab (n = 1.5) whose lower surface carries an incoupling grating
        /// (+1st order in transmission, 50 %), a passive EPE region (0th order reflected) and an outcoupling grating from
        /// 10 mm to 25 mm (0th order reflected, −1st order out; real gratings: a binary grating stack).
        /// </summary>
        public static Lightpath BuildSetup(bool realGratings)
        {
            var setup = new Lightpath(LightPathType.NonSeq);
            var source = new PlaneWaveLightSourceLPE();
            source.LightSourceOPS.Wavelength = Wavelength;
            setup.AddLightPathElement(source, new PointF(80, 100));
            var guide = new WaveGuideComponentLPE();
            guide.SetRelativeTranslationOfInputChannel(new Vector3D(0, 0, 1e-3));
            foreach (var segment in guide.GeometryOfComponent.ListOfBoundarySegments)
                segment.Interface.DefinitionArea.Size = new VectorD(60e-3, 60e-3);
            var incoupling = RectRegion("Incoupling", 0, 2e-3, 2e-3);
            incoupling.GratingChannelsPlusPlus.Add(new Grating1DChannelInformation(new Vector(1, 0), 0.5));
            var epe = RectRegion("EPE", 7.5e-3, 3e-3, 4e-3);
            epe.GratingChannelsMinusPlus.Add(new Grating1DChannelInformation(new Vector(0, 0), 1.0));
            var outcoupling = RectRegion("Outcoupling", 17.5e-3, 15e-3, 6e-3);
            outcoupling.GratingChannelsMinusPlus.Add(new Grating1DChannelInformation(new Vector(0, 0), 0.9));
            outcoupling.GratingChannelsMinusMinus.Add(new Grating1DChannelInformation(new Vector(-1, 0), 0.1));
            if (realGratings)
            {
                outcoupling.EfficiencySpecification = EfficiencySpecificationMode.GratingStack;
                outcoupling.GratingStack = new OpticalStack { Period = new VectorD(Period, double.PositiveInfinity), MediumBefore = new HomogeneousMedium(new StandardMaterial("Glass", 1.5)), MediumAfter = new HomogeneousMedium(new StandardMaterial("Air", 1.0)) };
                outcoupling.GratingStack.Interfaces.Add(new InterfaceMedium(new BinaryGratingInterface(Period, 100e-9, 0.5), new HomogeneousMedium(new StandardMaterial("Air", 1.0)), 0));
            }
            var layout = (guide.GeometryOfComponent.ListOfBoundarySegments[0].Operator as BoundaryOperatorSurfaceWithGratingLayout).SurfaceLayoutOfOperator;
            layout.AddSurfaceRegion(1, incoupling);
            layout.AddSurfaceRegion(2, epe);
            layout.AddSurfaceRegion(3, outcoupling, false);
            setup.AddLightPathElement(guide, new PointF(200, 100));
            return setup;
        }

        /// <summary>A design document behind the licence check, set up through its properties.</summary>
        public static LightGuideDesignDocument NewDocument(Lightpath setup, params Vector3D[] anglesAndEfficiencies)
        {
            var doc = (LightGuideDesignDocument)FormatterServices.GetUninitializedObject(typeof(LightGuideDesignDocument));
            doc.ListDesignFOVAnglesAndDesiredEfficiencies = anglesAndEfficiencies.ToList();
            doc.SetOpticalSetup(setup);
            doc.OptimizeOutcouplingGrating = true;
            doc.UseCaching = false;
            doc.PathForCaching = "";
            doc.ShowIntermediateSetups = false;
            return doc;
        }

        static object Get(object o, string name) => o.GetType().GetField(name, BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.Instance)?.GetValue(o)
            ?? o.GetType().GetProperty(name, BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.Instance)?.GetValue(o);

        static void Set(object o, string name, object value) => o.GetType().GetField(name, BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.Instance).SetValue(o, value);

        static object Call(object o, string name, params object[] args)
        {
            try { return o.GetType().GetMethod(name, BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.Instance).Invoke(o, args); }
            catch (TargetInvocationException e) { throw e.InnerException; }
        }

        /// <summary>
        /// What StartDesign does after its check (copy the document's choices into a WaveguideDesign) and what Run does
        /// after its check (select the regions, design each direction, build the final setup). Returns the design.
        /// </summary>
        public static WaveguideDesign RunBehindCheck(LightGuideDesignDocument doc, List<string> log, out Lightpath final, Action<WaveguideDesign> adjust = null)
        {
            var design = new WaveguideDesign();
            var regionIndices = (Vector[])Get(doc, "_availableRegionIndices");
            design.IndexWaveGuideComponent = doc.AvailableComponentIndices[doc.LightGuideComponentIndex];
            design.PerformOptimizationOfEPEGrating = doc.OptimizeEPEGrating;
            design.PerformOptimizationOfOutcouplingRegion = doc.OptimizeOutcouplingGrating;
            design.SurfaceAndRegionIndexIncoupling = regionIndices[doc.IndexSelectedRegionIncoupling];
            design.SurfaceAndRegionIndexEPE = regionIndices[doc.IndexSelectedRegionEPE];
            design.SurfaceAndRegionIndexOutcoupling = regionIndices[doc.IndexSelectedRegionOutcoupling];
            if (doc.OptimizeOutcouplingGrating && doc.RegionOutcoupleGrating.UseRealGratings)
            {
                var varied = doc.ListStackParameterOutcoupling.Where(p => p.Vary).ToList();
                design.OptimizeOnlyOneParameterForGratings_Out = varied.Count == 1;
                Set(doc, "_parameter1_OutcouplingToBeOptimized_Fullname", varied[0].ParameterInfo.FullName);
                design.NumberStepsGratingParameterVariationParameter1_Out = varied[0].Steps;
                design.MinMaxGratingParameter1_Out = new VectorD(varied[0].MinValue, varied[0].MaxValue);
                design.NameOfModifiedParameter1_Out = varied[0].ParameterInfo.Name;
                design.PropertyModifiedParameter1_Out = varied[0].ParameterInfo.PhysicalProperty;
                design.DelegateForStackModificationParameter1_Out = (UpdateStackForParameter)Delegate.CreateDelegate(typeof(UpdateStackForParameter), doc, "updateStackForSpecificParameterConfigurationParameter1_Out");
            }
            design.ListDesignDirections = doc.ListDesignFOVAnglesAndDesiredEfficiencies.Select(v => new VectorD(v.X * 180 / Math.PI, v.Y * 180 / Math.PI)).ToArray();
            design.DesiredOutcouplingEfficiency = doc.ListDesignFOVAnglesAndDesiredEfficiencies.Select(v => v.Z).ToArray();
            design.ShowDesignedLPDs = doc.ShowIntermediateSetups;
            design.DesiredEPEEfficiency = doc.DesiredEPEEfficiency;
            design.AllowedStraylightInsideEPE = doc.AllowedStraylightWithinEPERegion;
            design.CachingPathForRayleighMatrices = doc.UseCaching ? doc.PathForCaching : "";
            design.NewLoggingMessage += (s, e) => log.Add(s.ToString());
            design.NewLoggingMessage += (EventHandler)Delegate.CreateDelegate(typeof(EventHandler), doc, "Design_NewLoggingMessage");
            adjust?.Invoke(design);
            if (design.PathForIntermediateDataStorage != "")
                System.IO.Directory.CreateDirectory(design.PathForIntermediateDataStorage);

            // Run, after its licence check:
            Set(design, "_cancellationTokenSource", new CancellationTokenSource());
            var lpd = (Lightpath)doc.OpticalSetupForOptimization.Clone();
            Set(design, "_lpdBaseForDesign", lpd);
            var guide = (WaveGuideComponentLPE)lpd[design.IndexWaveGuideComponent];
            GratingRegion RegionAt(Vector index) => ((BoundaryOperatorSurfaceWithGratingLayout)guide.GeometryOfComponent.ListOfBoundarySegments[index.X - 1].Operator).SurfaceLayoutOfOperator.SurfaceRegions[index.Y] as GratingRegion;
            Set(design, "_regionIncoupling", RegionAt(design.SurfaceAndRegionIndexIncoupling));
            var outSegment = guide.GeometryOfComponent.ListOfBoundarySegments[design.SurfaceAndRegionIndexOutcoupling.X - 1];
            var regionOut = RegionAt(design.SurfaceAndRegionIndexOutcoupling);
            Set(design, "_regionOutcoupling", regionOut);
            Set(design, "_coordinateSystemSurfaceOutcoupling", new CartesianCoordinateSystem(outSegment.CoordinateSystem));
            if (regionOut.UseRealGratings)
            {
                var modified = new BoundarySegmentOfOpticalInterface(outSegment);
                var op = new BoundaryOperatorSurfaceWithGratingLayout((BoundaryOperatorSurfaceWithGratingLayout)outSegment.Operator);
                foreach (int key in op.SurfaceLayoutOfOperator.SurfaceRegions.Keys.Where(k => k != design.SurfaceAndRegionIndexOutcoupling.Y).ToList())
                    op.SurfaceLayoutOfOperator.RemoveSurfaceRegion(key);
                var tmp = (GratingRegion)op.SurfaceLayoutOfOperator.SurfaceRegions[design.SurfaceAndRegionIndexOutcoupling.Y];
                tmp.SetGeometricRegion(new RectangularRegion(new VectorD(0, 0), modified.Interface.DefinitionArea_Size_X, modified.Interface.DefinitionArea_Size_Y, 0, flagIterCoordinates: false));
                tmp.EfficiencySpecification = EfficiencySpecificationMode.ANALYTICAL;
                modified.Operator = op;
                Set(design, "_boundarySegmentOutcouplingModified", modified);
                Set(design, "_mediumBeforeOperatorForOutcoupling", guide.GeometryOfComponent.MediaList[outSegment.MediumInFront]);
                Set(design, "_mediumAfterOperatorForOutcoupling", guide.GeometryOfComponent.MediaList[outSegment.MediumBehind]);
            }
            if (!design.Design1DEPE && design.PerformOptimizationOfEPEGrating)
            {
                Set(design, "_regionEPE", RegionAt(design.SurfaceAndRegionIndexEPE));
                Set(design, "_coordinateSystemSurfaceEPE", new CartesianCoordinateSystem(guide.GeometryOfComponent.ListOfBoundarySegments[design.SurfaceAndRegionIndexEPE.X - 1].CoordinateSystem));
            }
            Set(design, "_initialAnalyticEfficienciesIncoupling", new double[,] { { 0 }, { 0 }, { 1 } });
            Set(design, "_initialAnalyticEfficienciesOutcoupling", new double[,] { { 0 }, { 0 }, { 1 }, { 1 } });
            Set(design, "_initialAnalyticEfficienciesEPE", new double[,] { { 0 }, { 0 }, { 1 }, { 1 } });
            List<double[]> allOut = new List<double[]>(), allEPE = new List<double[]>();
            Set(design, "_positionsAndEfficiencyDistributionOutcouplingAll", allOut);
            Set(design, "_positionsAndEfficiencyDistributionEPEAll", allEPE);
            for (int i = 0; i < design.ListDesignDirections.Length; i++)
            {
                Set(design, "_currentTargetEfficiency", design.DesiredOutcouplingEfficiency[i]);
                var args = new object[] { design.ListDesignDirections[i], null, null };
                Call(design, "designWaveguideForGivenIncidentCartesianAngles", args);
                allOut.AddRange((List<double[]>)args[1]);
                if (args[2] != null)
                    allEPE.AddRange((List<double[]>)args[2]);
            }
            final = lpd;
            if (design.ShowEquidistantDistributionOfEfficienciesOrGratingParameter)
                Globals.DataDisplay.ShowDocument(Call(design, "generateVoronoiDiagramEfficiencyDistribution", allOut, TypeOfGratingRegion.OutcouplingRegion), "Efficiency Distribution (Outcoupling)");
            var updateArgs = new object[] { allOut, final, TypeOfGratingRegion.OutcouplingRegion };
            Call(design, "updateLPDWithSelectedSegments", updateArgs);
            if (allEPE.Count > 0)
                Call(design, "updateLPDWithSelectedSegments", allEPE, final, TypeOfGratingRegion.EPERegion);
            VirtualLabAPI.UI.LightPath.LightPathTools_GUISupport.RemoveAllLookupTablesFromWaveguideSystem(final);
            Globals.DataDisplay.ShowDocument(final, "Final Optimization Setup");
            return design;
        }

        static List<double[]> OutcouplingRows(WaveguideDesign design) => (List<double[]>)Get(design, "_positionsAndEfficiencyDistributionOutcouplingAll");

        #endregion

        /// <summary>Clicks a button whose click opens a modal dialog of type T, and lets <paramref name="answer"/> fill and close it.</summary>
        static void ClickAndAnswer<T>(System.Windows.Forms.Button button, Action<T> answer) where T : System.Windows.Forms.Form
        {
            var timer = new System.Windows.Forms.Timer { Interval = 50 };
            timer.Tick += (s, e) =>
            {
                T dialog = System.Windows.Forms.Application.OpenForms.OfType<T>().FirstOrDefault(f => f.Visible);
                if (dialog == null)
                    return;
                timer.Stop();
                answer(dialog);
            };
            timer.Start();
            button.PerformClick();
            timer.Stop();
        }

        static void AddAngle(VirtualLab.Design.UI.Lightguide.FormLightGuideDesign form, string buttonName, Vector3D value) =>
            ClickAndAnswer<VirtualLab.Design.UI.Lightguide.FormEditAddAngle>((System.Windows.Forms.Button)Get(form, buttonName), d => { d.AngleAndDesiredEfficiency = value; d.DialogResult = System.Windows.Forms.DialogResult.OK; });

        /// <summary>The wizard on its document: pages, setup button, regions, angles through the dialog, caching, Go!, log, Stop.</summary>
        [Fact]
        public void Form_WizardRunsOnItsDocument()
        {
            var doc = (LightGuideDesignDocument)FormatterServices.GetUninitializedObject(typeof(LightGuideDesignDocument));
            doc.ListDesignFOVAnglesAndDesiredEfficiencies = new List<Vector3D>();
            doc.PathForCaching = "";
            using (var form = new VirtualLab.Design.UI.Lightguide.FormLightGuideDesign(doc, null, "", false))
            {
                form.Show();
                var next = (System.Windows.Forms.Button)Get(form, "buttonNext");
                var tabs = (System.Windows.Forms.TabControl)Get(form, "tabControlMain");
                Assert.False(next.Enabled);
                var setup = BuildSetup(false);
                Globals.DataDisplay.ShowDocument(setup, "Lightguide Setup");
                ClickAndAnswer<FormSelectDocument>((System.Windows.Forms.Button)Get(form, "buttonSetDataObject"), d => { d.ListDocuments.SelectedIndex = d.ListDocuments.Items.Cast<object>().ToList().FindIndex(i => i.ToString().StartsWith("Lightguide Setup")); d.DialogResult = System.Windows.Forms.DialogResult.OK; });
                Assert.Same(setup, doc.OpticalSetupForOptimization);
                Assert.Equal(2, doc.IndexSelectedRegionOutcoupling);
                ((System.Windows.Forms.ComboBox)Get(form, "comboBoxSelectEPEGrating")).SelectedIndex = 2;
                Assert.False(next.Enabled);
                ((System.Windows.Forms.ComboBox)Get(form, "comboBoxSelectEPEGrating")).SelectedIndex = 1;
                Assert.True(next.Enabled);
                next.PerformClick();
                Assert.Equal(1, tabs.SelectedIndex);
                ((System.Windows.Forms.CheckBox)Get(form, "checkBoxOptimizeOutcouplingGrating")).Checked = true;
                Assert.True(doc.OptimizeOutcouplingGrating);
                next.PerformClick();
                Assert.False(next.Enabled);
                AddAngle(form, "buttonAdd", new Vector3D(Deg(2), 0, 0.04));
                AddAngle(form, "buttonAdd", new Vector3D(Deg(-2), 0, 0.2));
                AddAngle(form, "buttonAdd", new Vector3D(Deg(-2), 0, 0.3));
                Assert.Equal(2, doc.ListDesignFOVAnglesAndDesiredEfficiencies.Count);
                var grid = (C1.Win.C1FlexGrid.C1FlexGrid)Get(form, "flexGridFOVAngles");
                grid.RowSel = 1;
                AddAngle(form, "buttonEdit", new Vector3D(Deg(2), 0, 0.05));
                Assert.Equal(0.05, doc.ListDesignFOVAnglesAndDesiredEfficiencies[0].Z, 12);
                grid.RowSel = 2;
                ((System.Windows.Forms.Button)Get(form, "buttonRemove")).PerformClick();
                Assert.Single(doc.ListDesignFOVAnglesAndDesiredEfficiencies);
                Assert.Equal(2, grid.Rows.Count);
                Assert.Equal("1", grid.Rows[1]["Index"]);
                ((System.Windows.Forms.CheckBox)Get(form, "checkBoxUseCache")).Checked = true;
                ((VirtualLabAPI.UI.BasicUI.ControlDefineFolder)Get(form, "controlDefineCachingFolder")).Folder = System.IO.Path.GetTempPath();
                Assert.True(doc.UseCaching);
                Assert.Equal(System.IO.Path.GetTempPath(), doc.PathForCaching);
                next.PerformClick();
                Assert.Equal(3, tabs.SelectedIndex);
                ((System.Windows.Forms.Button)Get(form, "buttonBack")).PerformClick();
                Assert.Equal(2, tabs.SelectedIndex);
                next.PerformClick();
                // Go!: StartDesign runs until Run's licence check refuses; behind the check the design's log reaches the form.
                var go = (VirtualLabAPI.UI.BasicUI.ButtonStartStop)Get(form, "buttonStartStop");
                SynchronizationContext context = SynchronizationContext.Current;
                SynchronizationContext.SetSynchronizationContext(new LayoutTests.ControlThreadContext(form));
                go.PerformClick();
                for (int i = 0; i < 6000 && go.IsRunning; i++) { System.Windows.Forms.Application.DoEvents(); Thread.Sleep(10); }
                SynchronizationContext.SetSynchronizationContext(context);
                Assert.False(go.IsRunning);
                doc.UseCaching = false;
                RunBehindCheck(doc, new List<string>(), out _);
                var logBox = (System.Windows.Forms.RichTextBox)Get(form, "richTextBoxLogging");
                Assert.Contains("Step #3 of 3", logBox.Text);
                Assert.Contains("Design for current direction finished", logBox.Text);
                // Stop, while a design runs (the button shows "Stop"), cancels it.
                go.IsRunning = true;
                go.PerformClick();
                Assert.True(((CancellationTokenSource)Get(form, "_cancellationTokenSource")).IsCancellationRequested);
                Assert.Contains("DESIGN ABORTED BY USER", logBox.Text);
            }
        }

        [Fact]
        public void StartedNormally_TheLicenceRefusesTheDocument()
        {
            Assert.Throws<VirtualLabLicenseException>(() => new LightGuideDesignDocument());
        }

        /// <summary>D3: ideal gratings, two field-of-view directions; each outcoupling position gets target / arriving light.</summary>
        [Fact]
        public void D3_IdealGratings_TwoDirections_CascadeOfFirstOrderEfficiencies()
        {
            var doc = NewDocument(BuildSetup(false), new Vector3D(Deg(2), 0, 0.05), new Vector3D(Deg(-2), 0, 0.2));
            var docLog = new List<string>();
            doc.NewLoggingMessage += (s, e) => docLog.Add(s.ToString());
            var log = new List<string>();
            var design = RunBehindCheck(doc, log, out Lightpath final);
            var rows = OutcouplingRows(design);
            Assert.Equal(3 + 5, rows.Count);
            // First direction: 0.5 of the source arrives at the first position (50 % incoupling), then what the cascade leaves.
            double arriving = 0.5;
            foreach (var row in rows.Take(3))
            {
                Assert.Equal(Math.Min(0.05 / arriving, 1), row[3], 9);
                Assert.Equal(1 - row[3], row[2], 12);
                arriving *= row[2];
            }
            Assert.True(rows[1][3] > rows[0][3] && rows[2][3] > rows[1][3]);
            // Second direction: 0.2 per position exhausts the light; the third position needs more than 100 % and is clamped.
            Assert.Equal(0.4, rows[3][3], 9);
            Assert.Equal(0.2 / 0.3, rows[4][3], 9);
            Assert.Equal(1.0, rows[5][3], 12);
            Assert.Contains(log, l => l.Contains("WARNING: Ideal grating efficiency of over 100"));
            Assert.Contains(log, l => l.StartsWith("Design for current direction finished"));
            Assert.Equal(log, docLog);
            var finalLayout = ((BoundaryOperatorSurfaceWithGratingLayout)((WaveGuideComponentLPE)final[1]).GeometryOfComponent.ListOfBoundarySegments[0].Operator).SurfaceLayoutOfOperator;
            Assert.Equal(2 + rows.Count, finalLayout.NumberOfRegions);
        }

        [Fact]
        public void CancelledDirection_RestoresTheDefaultOrderEfficiency()
        {
            var doc = NewDocument(BuildSetup(false), new Vector3D(Deg(2), 0, 0.05));
            Assert.Throws<OperationCanceledException>(() => RunBehindCheck(doc, new List<string>(), out _, d => d.NewLoggingMessage += (s, e) =>
            {
                if (s.ToString().Contains("Design of outcoupling grating started"))
                    ((CancellationTokenSource)Get(d, "_cancellationTokenSource")).Cancel();
            }));
            Assert.Equal(0.1, GratingRegion.DefaultOrderEfficiencyRealGratings1DGratings);
        }

        [Fact]
        public void RealGratings_OneParameter_RegionSplitIntoOneCellPerPosition_EachWithASweptValue()
        {
            var doc = NewDocument(BuildSetup(true), new Vector3D(Deg(-2), 0, 0.05));
            var height = doc.ListStackParameterOutcoupling.Single(p => p.ParameterInfo.Name == "Interface #1 | Height");
            height.Vary = true; height.MinValue = 0; height.MaxValue = 400e-9; height.Steps = 41;
            var log = new List<string>();
            string folder = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "LightguideTests_" + Guid.NewGuid().ToString("N"));
            var design = RunBehindCheck(doc, log, out _, d => d.PathForIntermediateDataStorage = folder);
            var rows = OutcouplingRows(design);
            Assert.Equal(5, rows.Count);
            // The intermediate table logs, per position, the efficiency of the light arriving there (as the log does).
            var lines = System.IO.File.ReadAllLines(System.IO.Directory.GetFiles(folder, "*.csv").Single());
            var table = lines.Where(l => l.StartsWith("Outcoupling #")).ToList();
            Assert.All(table, l => Assert.Equal(lines[0].Split(';').Length, l.Split(';').Length));
            var logged = log.Where(l => l.Contains("Efficiency of Incident Wave: ")).Select(l => l.Split(new[] { "Efficiency of Incident Wave: " }, StringSplitOptions.None)[1].Split('@')[0].Trim()).ToList();
            Assert.Equal(5, table.Count);
            Assert.Equal(logged, table.Select(l => l.Split(';')[4].Replace(",", ".")).ToList());
            var sweep = Enumerable.Range(0, 41).Select(i => i * 10e-9).ToList();
            Assert.All(rows, r => Assert.Contains(sweep, v => Math.Abs(v - r[2]) < 1e-15));
            var progress = (Lightpath)Get(design, "_lpdForDesignProgress");
            var layout = ((BoundaryOperatorSurfaceWithGratingLayout)((WaveGuideComponentLPE)progress[1]).GeometryOfComponent.ListOfBoundarySegments[0].Operator).SurfaceLayoutOfOperator;
            var cells = layout.SurfaceRegions.Values.OfType<GratingRegion>().Where(r => r.GeometricRegion.Name.StartsWith("Outcoupling Grating #")).ToList();
            Assert.Equal(5, cells.Count);
            foreach (var row in rows)
            {
                var cell = cells.Single(c => c.IsInsideSurfaceRegion(new VectorD(row[0], row[1])));
                Assert.Equal(EfficiencySpecificationMode.RigorousGeometrical, cell.EfficiencySpecification);
                Assert.Equal(row[2], ((BinaryGratingInterface)cell.GratingStack.Interfaces[0].Interface).Height, 15);
            }
            Assert.Contains(log, l => l.Contains("Optimized Interface #1 | Height"));
        }

        /// <summary>The segmentation replaces the outcoupling region by one region per position: its cell within the region's rectangle.</summary>
        [Fact]
        public void Segmentation_ReplacesTheRegionByOneCellPerPosition()
        {
            Lightpath lpd = BuildSetup(false);
            var layout = ((BoundaryOperatorSurfaceWithGratingLayout)((WaveGuideComponentLPE)lpd[1]).GeometryOfComponent.ListOfBoundarySegments[0].Operator).SurfaceLayoutOfOperator;
            var region = (GratingRegion)layout.SurfaceRegions[3];
            var design = new WaveguideDesign { IndexWaveGuideComponent = 1, SurfaceAndRegionIndexOutcoupling = new Vector(1, 3) };
            Set(design, "_regionOutcoupling", region);
            // two rows of positions inside the region (x 10 to 25 mm, y −3 to 3 mm)
            var positions = new List<List<Vector3D>> { new List<Vector3D> { new Vector3D(12e-3, 1e-3, 0), new Vector3D(18e-3, 1e-3, 0) }, new List<Vector3D> { new Vector3D(22e-3, -2e-3, 0) } };
            Call(design, "performSegmentationOfRegion", positions, lpd, TypeOfGratingRegion.OutcouplingRegion);

            Assert.DoesNotContain(region, layout.SurfaceRegions.Values);
            Assert.Equal(new[] { 1, 2, 3, 4, 5 }, layout.SurfaceRegions.Keys);
            var cells = Enumerable.Range(3, 3).Select(k => (GratingRegion)layout.SurfaceRegions[k]).ToList();
            Assert.Equal(new[] { "Outcoupling Grating #1", "Outcoupling Grating #2", "Outcoupling Grating #3" }, cells.Select(c => c.GeometricRegion.Name));
            Assert.Equal(15e-3 * 6e-3, cells.Sum(c => ((SimplePolygon)c.GeometricRegion).Area), 12);
            foreach (Vector3D p in positions.SelectMany(row => row))
                Assert.Single(cells, c => c.IsInsideSurfaceRegion(new VectorD(p.X, p.Y)));
            Assert.All(cells, c => Assert.Equal(region.Period, c.Period));

            // the only region on its surface: its cells take the keys from 1 on
            lpd = BuildSetup(false);
            layout = ((BoundaryOperatorSurfaceWithGratingLayout)((WaveGuideComponentLPE)lpd[1]).GeometryOfComponent.ListOfBoundarySegments[0].Operator).SurfaceLayoutOfOperator;
            region = (GratingRegion)layout.SurfaceRegions[3];
            layout.RemoveSurfaceRegion(1);
            layout.RemoveSurfaceRegion(2);
            Set(design, "_regionOutcoupling", region);
            Call(design, "performSegmentationOfRegion", positions, lpd, TypeOfGratingRegion.OutcouplingRegion);
            Assert.Equal(new[] { 1, 2, 3 }, layout.SurfaceRegions.Keys);

            // no designed position: no cells, and the region stays
            lpd = BuildSetup(false);
            layout = ((BoundaryOperatorSurfaceWithGratingLayout)((WaveGuideComponentLPE)lpd[1]).GeometryOfComponent.ListOfBoundarySegments[0].Operator).SurfaceLayoutOfOperator;
            region = (GratingRegion)layout.SurfaceRegions[3];
            Set(design, "_regionOutcoupling", region);
            var error = Assert.Throws<ArgumentException>(() => Call(design, "updateLPDWithSelectedSegments", new List<double[]>(), lpd, TypeOfGratingRegion.OutcouplingRegion));
            Assert.Equal("Generation of Voronoi Cells failed", error.Message);
            Assert.Same(region, layout.SurfaceRegions[3]);
        }

        [Fact]
        public void Cascade_EPEIdealGratings_EachDeflectingModeTakesTheSameShare()
        {
            var design = new WaveguideDesign { DesiredEPEEfficiency = 0.6, AllowedStraylightInsideEPE = 0.05, SurfaceAndRegionIndexEPE = new Vector(1, 2) };
            var lpd = BuildSetup(false);
            Set(design, "_lpdBaseForDesign", lpd);
            Set(design, "_waveguideLPEForDesignProgress", lpd[1]);
            var region = (GratingRegion)((BoundaryOperatorSurfaceWithGratingLayout)((WaveGuideComponentLPE)lpd[1]).GeometryOfComponent.ListOfBoundarySegments[0].Operator).SurfaceLayoutOfOperator.SurfaceRegions[2];
            region.SnippetProgrammableEfficiencies = new VirtualLabAPI.Core.Modules.SnippetWithSourceCode(VirtualLabAPI.Core.Modules.SnippetType.G1DC, "");
            region.SnippetProgrammableEfficiencies.GeneralParameters.Add(new VirtualLabAPI.Core.Modules.GlobalParameterInternal(new double[4, 1], VirtualLabAPI.Core.Typing.SupportedDataTypes.Real64Array2D, "EfficiencyValues"));
            Set(design, "_listEPEDeflectionFlag", new List<bool> { true, true, true, true });
            Set(design, "_loggingStringIntermediateInformation", "");
            var positions = new List<List<Vector3D>> { new List<Vector3D> { new Vector3D(6e-3, 0, 0), new Vector3D(7e-3, 0, 0), new Vector3D(8e-3, 0, 0) }, new List<Vector3D> { new Vector3D(7e-3, -1e-3, 0) } };
            var args = new object[] { positions, new List<List<int>> { new List<int> { 0, 1, 2 }, new List<int> { 3 } }, null };
            Call(design, "performDesignForEPERegion", args);
            var rows = (List<double[]>)args[2];
            Assert.Equal(0.2, rows[0][3], 12);
            Assert.Equal(0.25, rows[1][3], 12);
            Assert.Equal(1.0 / 3, rows[2][3], 12);
            Assert.Equal(0.05, rows[3][3], 12);
            var table = (double[,])region.SnippetProgrammableEfficiencies.GeneralParameters[0].Value;
            Assert.Equal(4, table.GetLength(1));
            Assert.Equal(0.25, table[3, 1], 12);
        }

        [Fact]
        public void CandidateWindow_IsSizedFromTheRangeOfTheRegionsOwnParameter()
        {
            var design = new WaveguideDesign { GratingParameterRestrictionValue = 0.5, ReferenceDistanceForRestrictionValue = 10, MinMaxGratingParameter1_Out = new VectorD(0, 200), MinMaxGratingParameter1_EPE = new VectorD(0, 40) };
            Set(design, "_positionsAndEfficiencyDistributionOutcouplingAll", new List<double[]> { new[] { 0.0, 0, 100 } });
            Set(design, "_positionsAndEfficiencyDistributionEPEAll", new List<double[]> { new[] { 0.0, 0, 20 } });
            var efficiencies = new DataArray1D(Enumerable.Range(0, 201).Select(i => 0.0).ToArray(), PhysicalProperty.Efficiency, "Efficiency", 1, 0, PhysicalProperty.Length, "Parameter", null, InterpolationMethod.Linear);
            // Distance 2 of reference 10, restriction 0.5: half-width 0.1 of the parameter's own range.
            var outWindow = (Vector[])Call(design, "getSamplingCandidatesForEfficiencySelection", efficiencies, new VectorD(2, 0), new List<double[]>(), TypeOfGratingRegion.OutcouplingRegion);
            Assert.Equal(new Vector(80, 120), outWindow[0]);
            var epeWindow = (Vector[])Call(design, "getSamplingCandidatesForEfficiencySelection", efficiencies, new VectorD(2, 0), new List<double[]>(), TypeOfGratingRegion.EPERegion);
            Assert.Equal(new Vector(16, 24), epeWindow[0]);
            // A position of the current optimization that lies closer wins over the stored one.
            var nearer = (Vector[])Call(design, "getSamplingCandidatesForEfficiencySelection", efficiencies, new VectorD(2, 0), new List<double[]> { new[] { 1.0, 0, 150 } }, TypeOfGratingRegion.OutcouplingRegion);
            Assert.Equal(new Vector(140, 160), nearer[0]);
        }

        [Fact]
        public void EquidistantDistribution_EachSampleHoldsTheValueOfTheNearestPositionToItsCoordinate()
        {
            var design = new WaveguideDesign { SamplingPointsEquidistiantDistributionEffOrGrating = new Vector(4, 2) };
            var region = new GratingRegion();
            region.SetGeometricRegion(new RectangularRegion(new VectorD(5, 0), 10, 2, 0));
            Set(design, "_regionOutcoupling", region);
            var rows = new List<double[]> { new[] { 2.5, 0, 0.9, 0.1 }, new[] { 7.5, 0, 0.8, 0.2 } };
            var map = (DataArray2D)Call(design, "generateVoronoiDiagramEfficiencyDistribution", rows, TypeOfGratingRegion.OutcouplingRegion);
            for (int ix = 0; ix < map.NoOfDataPoints_X; ix++)
            {
                double x = map.CoordinateOfDataPointIndex_X(ix).Value;
                if (Math.Abs(x - 5) < 1e-9)
                    continue;
                Assert.Equal(x < 5 ? 0.1 : 0.2, map.Data[1][ix, map.NoOfDataPoints_Y / 2].Re, 12);
            }
        }
    }
}
