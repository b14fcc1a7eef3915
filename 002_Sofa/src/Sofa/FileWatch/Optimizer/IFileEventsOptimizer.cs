/*
 * Contract for rewriting the pending event list in place before settled events are released.
 */
using System.Collections.Generic;

namespace Sofa.FileWatch.Optimizer
{
    public interface IFileEventsOptimizer
    {
        void Optimize( List<ChangedFileEvent> fileEvents );
    }
}
