// Stand-in for the host API's complex-valued function of x and y (VirtualLabAPI.Core.BasicMath.ComplexFunction).
using System;
using VirtualLabAPI.Core.Numerics;

namespace VirtualLabAPI.Core.BasicMath
{
    [Serializable]
    public class ComplexFunction
    {
        readonly Func<double, double, Complex> _function;

        public ComplexFunction(Func<double, double, Complex> function) { _function = function; }

        public Complex GetValue(double x, double y) { return _function(x, y); }
    }
}
