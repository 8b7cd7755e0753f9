// Stand-in for the host API's base of field representations (VirtualLabAPI.Core.FieldRepresentations):
// the common base of ComplexAmplitude and HarmonicFieldsSet that operators accept.
using System;

namespace VirtualLabAPI.Core.FieldRepresentations
{
    [Serializable]
    public abstract class FieldRepresentationObject : ICloneable
    {
        public abstract object Clone();
    }
}
