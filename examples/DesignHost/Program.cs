// Host example of the Design plug-in: plays the host program's part (main window, menus, document display)
// and opens what the host's menus open, chosen by a word on the command line.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using VirtualLab.Design.Core.IFTA;
using VirtualLab.Design.Core.Lightguide;
using VirtualLab.Design.Core.OptiSLang;
using VirtualLab.Design.UI.IFTA;
using VirtualLab.Design.UI.Lightguide;
using VirtualLabAPI.Core.Calculators;
using VirtualLabAPI.Core.VLCopyProtection;
using VirtualLabAPI.UI.BasicUI;
using VirtualLabAPI.Core.Common;
using VirtualLabAPI.Core.FieldRepresentations;
using VirtualLabAPI.Core.LightPath;
using VirtualLabAPI.Core.Numerics;

namespace DesignHost
{
    static class Program
    {
        const string Usage = "usage: DesignHost WORD [run]\n" +
            "  ifta       opens the IFTA document form on a beam splitter design (five spots); 'run' clicks \"Perform IFTA\"\n" +
            "  optislang  \"optimize with optiSLang\" for an optical setup\n" +
            "  lightguide the Light Guide Grating Design form with a new design document\n" +
            "  layout     the Layout Design calculator in a window with a new calculator; 'run' clicks \"Create Result\"\n" +
            "  klayout    the k-Layout Visualization calculator in a window with a new calculator; 'run' clicks \"Create Result\"";

        [STAThread]
        static int Main(string[] args)
        {
            string word = args.Length > 0 ? args[0].ToLowerInvariant() : "";
            bool run = args.Skip(1).Any(a => a.ToLowerInvariant() == "run");
            var words = new Dictionary<string, Func<Form, bool, int>>
            {
                ["ifta"] = openIFTADocument,
                ["optislang"] = (formMain, _) => optimizeWithOptiSLang(),
                ["lightguide"] = (formMain, _) => openLightguideDesign(formMain),
                ["layout"] = (formMain, run) => openCalculator(formMain, run, () => new LayoutDesign(), c => new ControlLayoutDesignCalculator((LayoutDesign)c)),
                ["klayout"] = (formMain, run) => openCalculator(formMain, run, () => new KLayoutDiagramGenerator(), c => new ControlKLayoutDiagramCalculator((KLayoutDiagramGenerator)c)),
            };
            if (!words.ContainsKey(word))
            {
                Console.WriteLine(Usage);
                return word == "" ? 0 : 1;
            }
            Application.EnableVisualStyles();
            // the host's main window
            return words[word](new Form { Text = "Host", Width = 300, Height = 80 }, run);
        }

        /// <summary>Opens FormIFTADocument on a new IFTA document; with <paramref name="run"/> clicks "Perform IFTA" once shown, then closes.</summary>
        static int openIFTADocument(Form formMain, bool run)
        {
            IFTADocument document = BeamSplitterDesign(64, 0.2e-6, 532e-9, 30);
            var form = new FormIFTADocument(document, false, "", formMain);
            if (run)
                form.Shown += (s, e) =>
                {
                    Button perform = form.Controls.OfType<Button>().First(b => b.Text == "Perform IFTA");
                    perform.PerformClick();
                    report(document);
                    form.Close();
                };
            Application.Run(form);
            return document.ResultingField != null || !run ? 0 : 1;
        }

        /// <summary>
        /// An IFTA document set up as a user would: a plane wave of n x n samples (spacing dx), a desired far field of five
        /// spots (a cross), a random initial phase as a data array on the field's grid, the FFT propagation operator and
        /// one high NA beam splitter constraint of the given iterations.
        /// </summary>
        public static IFTADocument BeamSplitterDesign(int n, double dx, double wavelength, int iterations)
        {
            var input = new ComplexAmplitude(new ComplexField(new Vector(n, n), true, PrecisionMode.Double, Complex.One), false)
            {
                SamplingDistance = new VectorD(dx, dx),
                Wavelength = wavelength,
            };
            // the spectrum of the field: spots at the spatial frequencies (i - n/2)/(n·dx)
            var spots = new ComplexField(new Vector(n, n), true);
            int c = n / 2, step = n / 8;
            foreach (var (i, j) in new[] { (0, 0), (step, 0), (-step, 0), (0, step), (0, -step) })
                spots[c + i, c + j] = Complex.One;
            var desired = new ComplexAmplitude(spots, true)
            {
                SamplingDistance = new VectorD(1 / (n * dx), 1 / (n * dx)),
                Wavelength = wavelength,
            };
            var random = new Random(1);
            var phase = new ComplexField(new Vector(n, n), false);
            for (int k = 0; k < n * n; k++)
                phase[k] = 2 * Math.PI * random.NextDouble();
            var initialPhase = new DataArray2D(new ComplexFieldArray(phase), new[] { PhysicalProperty.Angle }, new[] { "Initial Phase" },
                dx, -(n / 2) * dx, PhysicalProperty.Length, "x", dx, -(n / 2) * dx, PhysicalProperty.Length, "y");
            double maximumWaveNumber = 2 * Math.PI / wavelength; // light diffracted into air
            var constraints = new List<ConstraintBase> { new HighNABeamSplitterConstraint(iterations, maximumWaveNumber, 0.9, 0.05) };
            return new IFTADocument(input, new Transmission { UnwrappedPhase = initialPhase }, new DesiredOutputField(desired),
                new FFTPropagationOperator(), constraints);
        }

        /// <summary>What the host's document windows would show after the run: the efficiency and uniformity per iteration.</summary>
        static void report(IFTADocument document)
        {
            foreach (string name in new[] { "Conversion Efficiency", "Uniformity" })
            {
                var entry = Globals.ActiveDocumentHistory.Entries((DocumentFilter)(-1)).FirstOrDefault(e => e.Name == name);
                if (entry.Document is DataArray1D values)
                {
                    var list = Enumerable.Range(0, values.NoOfDataPoints).Select(i => values.Data[0][i].Re).ToList();
                    Console.WriteLine(name + ": first " + list.First().ToString("F4") + ", last " + list.Last().ToString("F4") +
                        ", per iteration " + string.Join(" ", list.Select(v => v.ToString("F3"))));
                }
            }
            // the share of the resulting far field's power that falls on the desired spots
            ComplexAmplitude result = document.ResultingField, desired = document.DesiredOutput.GetSpectralField();
            double total = 0, inSpots = 0;
            for (int y = 0; y < result.SamplingPoints.Y; y++)
                for (int x = 0; x < result.SamplingPoints.X; x++)
                {
                    total += result[x, y].Norm();
                    if (desired[x, y].Norm() > 0)
                        inSpots += result[x, y].Norm();
                }
            Console.WriteLine("Resulting field: " + result.SamplingPoints.X + " x " + result.SamplingPoints.Y + (result.IsSpectral ? " (spectral)" : "") +
                ", " + (inSpots / total).ToString("P1") + " of its power on the desired spots");
        }

        /// <summary>
        /// Opens FormLightGuideDesign on a new LightGuideDesignDocument, as the host's menu does; when the licence refuses
        /// the document, the host shows the refusal and opens nothing.
        /// </summary>
        static int openLightguideDesign(Form formMain)
        {
            LightGuideDesignDocument document;
            try { document = new LightGuideDesignDocument(); }
            catch (VirtualLabLicenseException e)
            {
                Globals.DataDisplay.LogError(e.Message);
                return 2;
            }
            Application.Run(new FormLightGuideDesign(document, formMain, "", false));
            return 0;
        }

        /// <summary>The host's "optimize with optiSLang" on an optical setup: a plane wave source linked to a camera detector.</summary>
        static int optimizeWithOptiSLang()
        {
            var setup = new Lightpath();
            setup.AddLightPathElement(new PlaneWaveLightSourceLPE(), new PointF(0, 0));
            setup.AddLightPathElement(new CameraDetector(), new PointF(100, 0));
            setup.AddLinkage(new LPELinkage(), 0, 1);
            OptiSLangSupport.OptimizeWithOptiSLang_GUI(setup);
            var shown = Globals.ActiveDocumentHistory.GetLastDocument() as OptiSLangOptimization;
            if (shown == null)
                return 1;
            Console.WriteLine("Shown: " + OptiSLangOptimization.DefaultDocumentName + " (" + shown.TypeOfDocument + ", *." + shown.FileExtension +
                ") for a setup of " + setup.NumberOfElements + " elements");
            return 0;
        }

        /// <summary>
        /// Opens a calculator's control in a window on a new calculator, as the host's menu does; a calculator the licence
        /// refuses is not opened, and the host shows the refusal. With <paramref name="run"/> clicks "Create Result" once
        /// shown and closes the window when the calculation has ended.
        /// </summary>
        static int openCalculator(Form formMain, bool run, Func<CalculatorBase> newCalculator, Func<CalculatorBase, Control> newControl)
        {
            CalculatorBase calculator;
            try { calculator = newCalculator(); }
            catch (VirtualLabLicenseException e)
            {
                Globals.DataDisplay.LogError(e.Message);
                return 2;
            }
            Control control = newControl(calculator);
            var form = new Form { Text = calculator.CalculatorName, ClientSize = new Size(control.Width, control.Height) };
            control.Dock = DockStyle.Fill;
            form.Controls.Add(control);
            if (run)
                form.Shown += (s, e) =>
                {
                    ButtonStartStop button = control.Controls.OfType<ButtonStartStop>().First();
                    button.PerformClick();
                    var timer = new Timer { Interval = 100 };
                    timer.Tick += (t, a) => { if (!button.IsRunning) { timer.Stop(); form.Close(); } };
                    timer.Start();
                };
            Application.Run(form);
            return 0;
        }
    }
}
