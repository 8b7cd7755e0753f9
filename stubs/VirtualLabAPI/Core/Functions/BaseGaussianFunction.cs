// Stands in for the host API's base class of Gaussian mode functions, VirtualLabAPI.Core.Functions.BaseGaussianFunction.
using System;
using System.Collections.Generic;
using System.Linq;
using VirtualLabAPI.Core.Numerics;

namespace VirtualLabAPI.Core.Functions
{
    /// <summary>A Gaussian mode function: named physical parameters, cached values and the field without and with wavefront.</summary>
    [Serializable]
    public abstract class BaseGaussianFunction : ICloneable
    {
        /// <summary>The parameters by name, in the order they were added.</summary>
        protected Dictionary<string, PhysicalValueBase> _parameters = new Dictionary<string, PhysicalValueBase>();

        readonly Dictionary<string, (double min, double max, bool isWavelength)> _ranges = new Dictionary<string, (double, double, bool)>();

        /// <summary>Adds a parameter; its value must lie in [minimum, maximum].</summary>
        protected void AddParameter(string name, double value, PhysicalProperty physicalProperty, double minimum, double maximum, bool isWavelength)
        {
            if (double.IsNaN(value) || value < minimum || value > maximum)
                throw new ArgumentOutOfRangeException(name, value, "The parameter '" + name + "' must lie in [" + minimum + ", " + maximum + "].");
            _parameters[name] = new PhysicalValue(value, physicalProperty, name);
            _ranges[name] = (minimum, maximum, isWavelength);
        }

        /// <summary>Copies the parameters (values and ranges) of another function.</summary>
        protected void cloneParameters(BaseGaussianFunction functionToCopy)
        {
            _parameters = functionToCopy._parameters.ToDictionary(kv => kv.Key, kv => (PhysicalValueBase)kv.Value.Clone());
            foreach (var kv in functionToCopy._ranges)
                _ranges[kv.Key] = kv.Value;
        }

        /// <summary>The number of parameters of the function.</summary>
        public abstract int NumberOfParameters { get; }

        /// <summary>Sets the caching variables; derived classes compute theirs after calling this.</summary>
        public virtual void SetCachingVariables()
        {
            if (_parameters.Count != NumberOfParameters)
                throw new InvalidOperationException("The function has " + _parameters.Count + " parameters instead of " + NumberOfParameters + ".");
        }

        public abstract Complex GetValueWithoutWavefront(double xPosition, double yPosition);

        public abstract double GetWavefrontPhase(double xPosition, double yPosition);

        public abstract VectorD GetWavefrontPhaseDerivative(VectorD position);

        /// <summary>Equal if the type and all parameter values are equal.</summary>
        public virtual bool Equals(object otherObject, EqualityIntent equalityIntent)
        {
            var other = otherObject as BaseGaussianFunction;
            if (other == null || other.GetType() != GetType() || other._parameters.Count != _parameters.Count)
                return false;
            foreach (var kv in _parameters)
                if (!other._parameters.TryGetValue(kv.Key, out PhysicalValueBase value) || !value.Equals(kv.Value))
                    return false;
            return true;
        }

        public override bool Equals(object obj) => Equals(obj, EqualityIntent.Exact);

        public override int GetHashCode() => GetType().GetHashCode() ^ _parameters.Count;

        public abstract object Clone();
    }
}
