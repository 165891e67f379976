/*
 * Empty EventArgs subtype holding a private CachedData string.
 */
using System;

namespace SelteRix
{
    class CacheEventArgs : EventArgs
    {
        private String CachedData;

        public CacheEventArgs()
        {
            
        }
    }
}
