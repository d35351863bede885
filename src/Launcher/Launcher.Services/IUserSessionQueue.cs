/*
 * Contract for a queue that takes asynchronous work as task factories and is set going by Start.
 */
using System;
using System.Threading.Tasks;

namespace Launcher.Services
{
    public interface IUserSessionQueue
    {
        void Enqueue(Func<Task> work);
        void Start();
    }
}
