// Stand-in for the host program's infrastructure library (Wyrowski.Infrastructure.Interfaces):
// the same logging interface under the library's other name.
namespace Wyrowski.Infrastructure.Interfaces
{
    /// <summary>Receives log lines; the same interface as Talletro's.</summary>
    public interface ILogMessages : Talletro.Infrastructure.Interfaces.ILogMessages
    {
    }
}
