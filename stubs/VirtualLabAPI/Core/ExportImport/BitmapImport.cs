// Stand-in for the host API's bitmap import (VirtualLabAPI.Core.ExportImport.BitmapImport) with its colour
// mapping (VirtualLabAPI.Core.Numerics.ColorMapping) and import parameters
// (VirtualLabAPI.Core.FieldRepresentations.AdditionalCAImportParams): grey values of an image file become
// the values of a field quantity.
using System;
using System.Drawing;
using VirtualLabAPI.Core.Common;
using VirtualLabAPI.Core.FieldRepresentations;
using VirtualLabAPI.Core.Numerics;

namespace VirtualLabAPI.Core.Numerics
{
    /// <summary>Maps grey values [0, 1] linearly onto [minimum, maximum] of a field quantity.</summary>
    public class ColorMapping
    {
        public FieldQuantity FieldQuantity { get; private set; } = FieldQuantity.Amplitude;
        public double Minimum { get; private set; }
        public double Maximum { get; private set; } = 1;

        public void DefineFieldQuantity(FieldQuantity fieldQuantity, double minimum, double maximum)
        {
            FieldQuantity = fieldQuantity;
            Minimum = minimum;
            Maximum = maximum;
        }

        /// <summary>The complex value of a grey value: amplitude as is, intensity by its root, phase as exp(i·phase).</summary>
        public Complex Map(double grey)
        {
            double value = Minimum + grey * (Maximum - Minimum);
            switch (FieldQuantity)
            {
                case FieldQuantity.Phase_rad: return Complex.Polar(1, value);
                case FieldQuantity.Amplitude:
                case FieldQuantity.Complex: return new Complex(value, 0);
                default: return new Complex(Math.Sqrt(Math.Max(0, value)), 0);
            }
        }
    }
}

namespace VirtualLabAPI.Core.FieldRepresentations
{
    /// <summary>Parameters of a field imported from a bitmap.</summary>
    public class AdditionalCAImportParams
    {
        public ComplexAmplitudeType ComponentType { get; set; } = ComplexAmplitudeType.Harmonic;
        public bool IsComplex { get; set; }
        public double Wavelength { get; set; } = 532e-9;
        public double SamplingDistance { get; set; } = 1e-6;
    }
}

namespace VirtualLabAPI.Core.ExportImport
{
    /// <summary>Import of image files.</summary>
    public static class BitmapImport
    {
        /// <summary>An image document holding the image file's bitmap.</summary>
        public static IDocument ImportBitmapToDocument(string fileName)
        {
            var document = new ImageDocument();
            using (var image = new Bitmap(fileName))
                document.Frames.Add(new Bitmap(image));
            return document;
        }

        /// <summary>
        /// A field with one sample per pixel (x to the right, y upwards); the grey value (mean of R, G, B over 255)
        /// of each pixel is mapped onto the field quantity.
        /// </summary>
        public static ComplexAmplitude ImportMonochromaticBitmap(string fileName, ColorMapping mapping, AdditionalCAImportParams parameters)
        {
            using (var image = new Bitmap(fileName))
            {
                var field = new ComplexField(new Vector(image.Width, image.Height), parameters.IsComplex);
                for (int y = 0; y < image.Height; y++)
                    for (int x = 0; x < image.Width; x++)
                    {
                        Color c = image.GetPixel(x, image.Height - 1 - y);
                        field[x, y] = mapping.Map((c.R + c.G + c.B) / (3 * 255.0));
                    }
                return new ComplexAmplitude(field, false)
                {
                    Wavelength = parameters.Wavelength,
                    SamplingDistance = new VectorD(parameters.SamplingDistance, parameters.SamplingDistance),
                    ComplexAmplitudeType = parameters.ComponentType,
                };
            }
        }
    }
}
