/*
 * Drains a concurrent queue, running the action on each item; items enqueued during the loop are
 * also handled before it returns.
 */
using System;
using System.Collections.Concurrent;
using System.Linq;

namespace Sofa.FileWatch.Util
{
    static class QueueExtensions
    {
        public static void DequeueAndDo<T>( this ConcurrentQueue<T> queue, Action<T> action )
        {
            while ( queue.Any() )
                if ( queue.TryDequeue( out var item ) )
                    action( item );
        }
    }
}
