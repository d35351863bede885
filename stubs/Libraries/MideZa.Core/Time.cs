// Stand-in for MideZa.Core.Time (an outside library of the launcher), written from its callers.
using System;

namespace MideZa.Core.Time
{
    public interface ITimeService
    {
        DateTime Now { get; }
    }

    public class UtcTimeService : ITimeService
    {
        public DateTime Now => DateTime.UtcNow;
    }
}
