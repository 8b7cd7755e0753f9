// Stand-in for the host program's infrastructure library (Talletro.Infrastructure.Interfaces):
// the logging interface that the host's message display implements.
namespace Talletro.Infrastructure.Interfaces
{
    /// <summary>Receives log lines of the three levels.</summary>
    public interface ILogMessages
    {
        void LogWarning(string message);
        void LogError(string message);
    }
}
