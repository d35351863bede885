/*
 * Gives each key its own one-slot semaphore, so callers using the same key run one at a time while
 * different keys proceed independently. Enter creates the semaphore on first use and counts its
 * callers. Exit releases it and discards the entry once no caller holds or waits for it. Each
 * Enter must be paired with one Exit for the same key.
 */
using System;
using System.Collections.Generic;
using System.Threading;

namespace Launcher.Handlers.Helpers
{
    public class AsyncMonitor<T> : IAsyncMonitor<T>
    {
        #region Private Fields
        
        /// <summary>
        /// One semaphore per key, each allowing a single holder.
        /// </summary>
        private readonly Dictionary<T, SemaphoreSlim> _semaphores = new Dictionary<T, SemaphoreSlim>();

        // How many callers hold or wait for each semaphore: it is removed once the last one exits.
        private readonly Dictionary<T, int> _callers = new Dictionary<T, int>();
         
        #endregion

        #region Public Methods

        public void Enter(T value)
        {
            SemaphoreSlim semaphore;
            // The monitor instance guards both dictionaries, so the lookup, the creation and the
            // count change happen together.
            lock (this)
            {
                if (!this._semaphores.TryGetValue(value, out semaphore))
                {
                    semaphore = new SemaphoreSlim(1, 1);
                    this._semaphores[value] = semaphore;
                }

                // The caller is counted before it waits, so a waiting caller keeps the semaphore
                // from being removed by another caller's Exit.
                this._callers[value] = this._callers.GetValueOrDefault(value) + 1;
            }
            // Waits outside the lock so that other keys are not blocked. After ten minutes the
            // caller gives up, is uncounted and gets a TimeoutException.
            if (!semaphore.Wait(600000)) //Wait 10 minutes.
            {
                lock (this)
                {
                    this._callers[value]--;
                }

                throw new TimeoutException();
            }
        }

        public void Exit(T value)
        {
            SemaphoreSlim semaphore;
            lock (this)
            {
                // The count is decremented only for a known key. At zero nobody else holds or
                // waits, so the entry can be dropped.
                if (this._semaphores.TryGetValue(value, out semaphore) && --this._callers[value] == 0)
                {
                    this._semaphores.Remove(value);
                    this._callers.Remove(value);
                }
            }

            // Released after leaving the lock. The semaphore is null for a key with no entry, and
            // then nothing is released.
            semaphore?.Release();
        }

        #endregion
        
    }
}
