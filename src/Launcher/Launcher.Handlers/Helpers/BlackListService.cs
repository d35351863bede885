/*
 * Keeps a list of values behind a lock so that Add and Remove can be called from several threads.
 * The list keeps duplicates, and Remove takes out one occurrence and reports whether it found one.
 */
using System.Collections.Generic;

namespace Launcher.Handlers.Helpers
{
    public class BlackListService<T> : IBlackListService<T>
    {
        #region Private Fields
        
        private readonly List<T> _blackList = new List<T>();
        
        #endregion
        
        #region IBlackListService<T> Implementation

        public void Add(T value)
        {
            lock (this._blackList)
            {
                this._blackList.Add(value);
            }
        }
        
        public bool Remove(T value)
        {
            lock (this._blackList)
            {
                return this._blackList.Remove(value);
            }
        }
        
        #endregion
    }
}
