using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using VirtualLab.Design.Core.Lightguide;
using VirtualLabAPI.Core.ExportImport.Zemax;
using Xunit;

namespace VirtualLab.Tests
{
    /// <summary>The converter program, started through its own Main.</summary>
    public class ConverterTests : IDisposable
    {
        /// <summary>
        /// xUnit creates a new instance for every test, so each test gets its own folder, and
        /// Dispose removes it with everything in it.
        /// </summary>
        readonly string _folder = Path.Combine(Path.GetTempPath(), "converter-tests-" + Guid.NewGuid().ToString("N"));

        public ConverterTests() { Directory.CreateDirectory(_folder); }

        public void Dispose() { Directory.Delete(_folder, true); }

        static int RunMain(out string output, params string[] args)
        {
            // Main is static and non-public, so it is reached by reflection. The args array is
            // wrapped in an object array because it is Main's single parameter.
            MethodInfo main = Assembly.Load("VirtualLabConverterNet48").GetType("VirtualLab.Converter.Net48.Program")
                .GetMethod("Main", BindingFlags.Static | BindingFlags.NonPublic);
            int exitCode = 0;
            // The exit code is set inside the lambda, so it is read only after CaptureConsole has
            // run it.
            output = PropagationTests.CaptureConsole(() => exitCode = (int)main.Invoke(null, new object[] { args }));
            return exitCode;
        }

        [Fact]
        public void ConvertModeWritesEachDocumentAsXml()
        {
            string document = Path.Combine(_folder, "values.bin");
            using (var stream = File.Create(document))
                new BinaryFormatter().Serialize(stream, new List<double> { 1.5, 2.5 });

            // The converter is expected to write its result next to the input, as the input path
            // plus ".xml".
            int exitCode = RunMain(out string output, "-convert", document);

            Assert.Equal(0, exitCode);
            string xml = File.ReadAllText(document + ".xml");
            Assert.Contains("<double>1.5</double><double>2.5</double>", xml);
            Assert.Contains("Converted " + document, output);
        }

        [Fact]
        public void ConvertModeRefusesALicenceGatedDocument()
        {
            string document = Path.Combine(_folder, "layout.bin");
            using (var stream = File.Create(document))
                new BinaryFormatter().Serialize(stream, FormatterServices.GetUninitializedObject(typeof(LayoutDesign)));

            // A document that fails to convert still gives exit code 0. The failure shows only in
            // the output and in the missing xml file.
            Assert.Equal(0, RunMain(out string output, "-convert", document));
            Assert.False(File.Exists(document + ".xml"));
            Assert.Contains("Could not convert " + document + ": No valid licence", output);
        }

        [Fact]
        public void ZmxImportSavesTheSurfacesItFound()
        {
            string zmx = Path.Combine(_folder, "lens.zmx");
            File.Copy(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Data", "lens.zmx"), zmx);

            int exitCode = RunMain(out string output, "-zmx", zmx);

            Assert.Equal((int)ZemaxExitCode.Success, exitCode);
            // For a zmx import, the output file takes the input's name with its extension
            // replaced.
            string xml = File.ReadAllText(Path.Combine(_folder, "lens.xml"));
            Assert.Contains("<Curvature>0.02</Curvature><Glass>N-BK7</Glass><Thickness>5</Thickness>", xml);
            Assert.Contains("Imported 4 surfaces", output);
        }

        [Fact]
        public void ZmxImportFailureIsLoggedAsUnknownErrorAndNoModeExitsZero()
        {
            string malformed = Path.Combine(_folder, "bad.zmx");
            // "abc" is not a number, so the curvature cannot be read.
            File.WriteAllText(malformed, "SURF 0\n  CURV abc\n");

            Assert.Equal((int)ZemaxExitCode.UnkownExportError, RunMain(out string output, "-zmx", malformed));
            Assert.Contains("A problem occurred: ", output);
            // Running with no arguments at all must also exit with 0.
            Assert.Equal(0, RunMain(out _));
        }
    }
}
