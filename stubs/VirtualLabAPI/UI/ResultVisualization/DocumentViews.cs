// Stand-in for the host program's result views (VirtualLabAPI.UI.ResultVisualization): the view of a field
// document, as parameter run results hold them.
using VirtualLabAPI.Core.FieldRepresentations;

namespace VirtualLabAPI.UI.ResultVisualization
{
    public class ComplexAmplitudeView
    {
        public ComplexAmplitudeView(ComplexAmplitude field) { ComplexAmplitude = field; }
        public ComplexAmplitude ComplexAmplitude { get; }
    }

    public class HarmonicFieldsSetView
    {
        public HarmonicFieldsSetView(HarmonicFieldsSet fields) { HarmonicFieldsSet = fields; }
        public HarmonicFieldsSet HarmonicFieldsSet { get; }
    }
}
