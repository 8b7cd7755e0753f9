// Stand-in for the host program's sampling helper (VirtualLabAPI.Core.BasicFunctions.AdjustSampling): number of
// sampling points for a window and a sampling distance.
using System;

namespace VirtualLabAPI.Core.BasicFunctions
{
    public static class AdjustSampling
    {
        /// <summary>
        /// Points needed to cover <paramref name="diameter"/> with <paramref name="samplingDistance"/> (rounded up when
        /// considerOversampling, to the nearest otherwise; at least 1), made a power of two or odd when asked.
        /// </summary>
        public static int SamplingPointsFromSamplingDistance(double samplingDistance, double diameter, bool powerOfTwo, bool considerOversampling, bool odd)
        {
            double ratio = diameter / samplingDistance;
            int n = Math.Max(1, considerOversampling ? (int)Math.Ceiling(ratio - 1e-9) : (int)Math.Round(ratio));
            if (powerOfTwo)
            {
                int p = 1;
                while (p < n) p *= 2;
                n = p;
            }
            if (odd && n % 2 == 0) n++;
            return n;
        }
    }
}
