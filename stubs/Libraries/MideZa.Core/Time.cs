// Stand-in for MideZa.Core.Time (an outside library of the launcher), written from its callers: the launcher only registers it.
namespace MideZa.Core.Time
{
    public interface ITimeService
    {
    }

    public class UtcTimeService : ITimeService
    {
    }
}
