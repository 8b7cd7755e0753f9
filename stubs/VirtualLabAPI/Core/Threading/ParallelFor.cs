// Stand-in for the host API's parallel loop helper (VirtualLabAPI.Core.Threading.ParallelFor).
using System;
using System.Threading.Tasks;

namespace VirtualLabAPI.Core.Threading
{
    /// <summary>How a parallel loop is run.</summary>
    public enum ParallelizationType { StartNewTasks }

    /// <summary>Runs a loop body for the indices 0 … count-1 in parallel.</summary>
    public static class ParallelFor
    {
        public static void Start(Action<int> body, int count, ParallelizationType parallelization)
        {
            Parallel.For(0, count, body);
        }
    }
}
