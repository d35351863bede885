using System.Collections.Generic;
using System.Threading;

namespace Launcher.Handlers.Helpers
{
    public class AsyncMonitor<T> : IAsyncMonitor<T>
    {
        #region Private Fields
        
        private readonly Dictionary<T, SemaphoreSlim> _semaphores = new Dictionary<T, SemaphoreSlim>();
         
        #endregion

        #region Public Methods

        public void Enter(T value)
        {
            SemaphoreSlim semaphore;
            lock (this)
            {
                if (!this._semaphores.TryGetValue(value, out semaphore))
                {
                    semaphore = new SemaphoreSlim(1, 1);
                    this._semaphores[value] = semaphore;
                }
            }
            semaphore.Wait(600000); //Wait 10 minutes.
        }

        public void Exit(T value)
        {
            SemaphoreSlim semaphore;
            lock (this)
            {
                this._semaphores.TryGetValue(value, out semaphore);
                this._semaphores.Remove(value);
            }

            semaphore?.Release();
        }

        #endregion
        
    }
}
