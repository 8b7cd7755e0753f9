/*
 * Holds an optiSLang optimization document that pairs an optical setup with an optimization type
 * and an OPF file name, and takes part in the document framework through DocumentBase by reporting
 * its file extension and document type. The public extension and default name constants are
 * combined into the file dialog filter. Calculate checks that an OPX file name has been set before
 * going further.
 */
using VirtualLabAPI.Core.BasicFunctions;
using VirtualLabAPI.Core.Common;
using VirtualLabAPI.Core.LightPath;
using System.Runtime.Serialization;
using System.IO;
using System;


namespace VirtualLab.Design.Core.OptiSLang
{
    /// <summary>
    /// Represents a optiSLang Optimization.
    /// </summary>
    [Serializable()]
    public class OptiSLangOptimization : DocumentBase

    {
        public const string FileExtensionString = "oso";

        public const string DefaultDocumentName = "optiSLang Optimization";

        /// <summary>
        /// Format item {1} is used twice, so the filter reads "optiSLang Optimizations (*.oso) |
        /// *.oso": the label gets a plural "s" and the pattern matches only the "oso" extension.
        /// </summary>
        public static readonly string OpenFileDialogFilterString = string.Format("{0}s (*.{1}) | *.{1}",DefaultDocumentName,FileExtensionString);

        private OptimizationType _typeOfOptimization;
        private string _opfFileName;
        private VirtualLabAPI.Core.LightPath.Lightpath _opticalSetup;
        private string _opxFileName;

        /// <summary>
        /// Constructor 
        /// </summary>
        /// <param name="opticalSetup"></param>
        public OptiSLangOptimization(Lightpath opticalSetup)
        {
            // The setup is stored as given. TypeOfOptimization starts at the enum's default value,
            // and both file names stay null until they are set.
            _opticalSetup = opticalSetup;
        }

        /// <summary>
        /// Deserialization constructor; it hands info and context only to the base class and sets
        /// no fields of its own.
        /// </summary>
        public OptiSLangOptimization(SerializationInfo info, StreamingContext context) : base(info, context)
        {

        }

        public override string FileExtension
        {
            get { return FileExtensionString; }
        }

        public override DocumentType TypeOfDocument
        {
            get
            {
                return DocumentType.OptiSLangOptimization;
            }
        }

        public OptimizationType TypeOfOptimization
        {
            get { return _typeOfOptimization; }
            set { _typeOfOptimization = value; }
        }

        public string OpfFileName
        {
            get { return _opfFileName; }
            set { _opfFileName = value; }
        }

        private string generateOpxFile()
        {
            switch (TypeOfOptimization)
            {
                case OptimizationType.Evolutionary:
                    throw new NotImplementedException();

                case OptimizationType.Sensitive:
                    return @"D:\OptiSlang_\opx_Beispiele\Sensitivitaet\oSL_Sensitivity.opx";
                                        
            }

            throw new NotImplementedException();
        }

        private string generateOpfFile(string opfFileName)
        {
            // When the requested OPF file already exists, a date and time are appended to the name
            // and a warning names both files, so the existing file is not overwritten.
            if (File.Exists(opfFileName))
            {
                string newFileName = FileHandlingSupport.AppendDateTimeToFileName(opfFileName);
                Globals.DataDisplay.LogWarning(@"“" + opfFileName + @"” already exists. " + "Data is saved to " + @"“" + newFileName + @"”.");
                opfFileName = newFileName;
            }



            throw new NotImplementedException();

        }

        internal void Calculate()
        {
            // Calculate requires an OPX file name, and a null or empty name throws
            // ArgumentException.
            if(string.IsNullOrEmpty(_opxFileName))
            {
                throw new ArgumentException("Opx file not found.");
            }

            


            throw new NotImplementedException();
        }
    }
}
