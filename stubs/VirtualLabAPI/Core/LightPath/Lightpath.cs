// Stand-in for the host program's optical setup (VirtualLabAPI.Core.LightPath.Lightpath): a list of light path
// elements with the simulation settings the lightguide design reads and sets.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Runtime.Serialization.Formatters.Binary;
using VirtualLabAPI.Core.GeometryDescription;
using VirtualLabAPI.Core.Numerics;
using VirtualLabAPI.Core.OpticalSystems;
using VirtualLabAPI.Core.ParameterExtraction;

namespace VirtualLabAPI.Core.LightPath
{
    /// <summary>Kinds of light paths.</summary>
    public enum LightPathType
    {
        NonSeq
    }

    /// <summary>An element of a light path (source, component, detector).</summary>
    [Serializable]
    public abstract class LightPathElement
    {
        /// <summary>Index of the element within its light path.</summary>
        public int Index { get; set; }
        public string DisplayTitleExtended { get; set; } = "";
        /// <summary>Translation of the element against the preceding element (the input channel).</summary>
        public Vector3D RelativeTranslationOfInputChannel { get; private set; }
        /// <summary>The element's geometry (null for elements without one).</summary>
        public virtual Geometry GeometryOfElement { get { return null; } }
        public HomogeneousMedium EmbeddingMedium { get; private set; }

        public void SetRelativeTranslationOfInputChannel(Vector3D translation) { RelativeTranslationOfInputChannel = translation; }

        public void SetEmbeddingMedia(string channel, HomogeneousMedium medium) { EmbeddingMedium = medium; }

        /// <summary>The first output channel of the kind: its key and kind.</summary>
        public KeyValuePair<string, ChannelType> GetFirstOutputChannelOfCertainType(ChannelType type)
        {
            return new KeyValuePair<string, ChannelType>(type + " #1", type);
        }

        public override string ToString() { return DisplayTitleExtended; }
    }

    /// <summary>An optical setup: its elements and simulation settings.</summary>
    [Serializable]
    public class Lightpath : ICloneable
    {
        readonly List<LightPathElement> _elements = new List<LightPathElement>();

        public Lightpath() : this(LightPathType.NonSeq) { }

        public Lightpath(LightPathType type) { Type = type; }

        public LightPathType Type { get; private set; }
        public double SamplingAccuracy { get; set; } = 1;
        public double ChannelResolutionAccuracyForNonSequentialPathDetection { get; set; } = 1;
        public double EnergyThresholdNonSequential { get; set; } = 1e-10;
        public ParameterVariationType UsedParameterVariation { get; set; } = ParameterVariationType.All;
        public int NumberOfElements { get { return _elements.Count; } }

        public LightPathElement this[int index] { get { return _elements[index]; } }

        public void AddLightPathElement(LightPathElement element, PointF position)
        {
            element.Index = _elements.Count;
            _elements.Add(element);
        }

        readonly List<LPELinkage> _linkages = new List<LPELinkage>();

        /// <summary>The links between the elements.</summary>
        public IList<LPELinkage> Linkages { get { return _linkages.AsReadOnly(); } }

        /// <summary>The index the next added element of the kind gets.</summary>
        public int NextIndexForLPE(ElementType type) { return _elements.Count; }

        public LightPathElement GetLPEForGivenIndex(int index) { return _elements[index]; }

        /// <summary>Links the (transmitted) output of one element to the input of another.</summary>
        public void AddLinkage(LPELinkage linkage, int fromIndex, int toIndex)
        {
            AddDetectorLinkage(linkage, fromIndex, _elements[fromIndex].GetFirstOutputChannelOfCertainType(ChannelType.TrOut).Key, toIndex);
        }

        /// <summary>Links the named output channel of an element to a detector.</summary>
        public void AddDetectorLinkage(LPELinkage linkage, int fromIndex, string fromChannel, int toIndex)
        {
            linkage.FromIndex = fromIndex;
            linkage.FromChannel = fromChannel;
            linkage.ToIndex = toIndex;
            _linkages.Add(linkage);
        }

        /// <summary>
        /// Passes the media along the links: an element without a geometry takes the medium around the element it
        /// is linked from; a component takes the embedding medium of a source linked to it as its outer medium.
        /// </summary>
        public void RefreshAllEmbeddingMedia()
        {
            foreach (LPELinkage link in _linkages)
            {
                LightPathElement from = _elements[link.FromIndex], to = _elements[link.ToIndex];
                if (to.GeometryOfElement != null && from.EmbeddingMedium != null)
                    to.GeometryOfElement.MediaList[0] = from.EmbeddingMedium;
                else if (to.GeometryOfElement == null)
                    to.SetEmbeddingMedia("-", from.EmbeddingMedium ?? from.GeometryOfElement?.MediaList[0] as HomogeneousMedium);
            }
        }

        /// <summary>Indices of the elements of the given type (or derived, when <paramref name="includeDerived"/>).</summary>
        public int[] GetLPEsForGivenType(Type type, bool includeDerived)
        {
            return Enumerable.Range(0, _elements.Count)
                .Where(i => includeDerived ? type.IsInstanceOfType(_elements[i]) : _elements[i].GetType() == type).ToArray();
        }

        /// <summary>A deep copy (by serialization).</summary>
        public object Clone()
        {
            using (MemoryStream stream = new MemoryStream())
            {
                BinaryFormatter formatter = new BinaryFormatter();
                formatter.Serialize(stream, this);
                stream.Position = 0;
                return formatter.Deserialize(stream);
            }
        }

        public override string ToString() { return "Optical setup with " + _elements.Count + " element(s)"; }
    }
}
