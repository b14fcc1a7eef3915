/*
 * Keeps a WatcherService in step with a changing set of directory nodes. RefreshAsync runs through
 * a 200 ms SettlingTimer. It compares the current contents of _nodesToWatch with watchedNodes,
 * stops watching nodes that dropped out and starts watching new ones. Then it replaces
 * watchedNodes with a fresh copy.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using PhotoSpeedy.FileSystem;
using PhotoSpeedy.UI.TreeViewLib;
using PhotoSpeedy.Util;

namespace PhotoSpeedy.FileSystem;

public class WatchersHelper
{
    WatcherService _watchers;
    /// <summary>
    /// Enumerated again on each refresh, so changes to the underlying collection are picked up.
    /// </summary>
    IEnumerable<DirectoryNode> _nodesToWatch;
    readonly SettlingTimer refreshTimer;
    static readonly TimeSpan settlingTime = TimeSpan.FromMilliseconds(200);
    HashSet<DirectoryNode> watchedNodes;


    public WatchersHelper(WatcherService watchers, IEnumerable<DirectoryNode> nodesToWatch)
    {
        _watchers = watchers;
        _nodesToWatch = nodesToWatch;
        refreshTimer = new SettlingTimer(settlingTime);
        watchedNodes = new();
    }


    /*
     * Refresh the watchers so they watch the nodes we're displaying.
     */
    public async Task RefreshAsync()
    {
        await refreshTimer.DoWhenSettledAsync(() =>
        {
            // Both queries are lazy. They run in the loops below, before watchedNodes is replaced,
            // so they compare against the previous set.
            var toWatch = _nodesToWatch.Where(node => !watchedNodes.Contains(node));
            var toStopWatching = watchedNodes.Where(node => !_nodesToWatch.Contains(node));

            foreach (var node in toStopWatching)
            {
                _watchers.StopWatching(node.Directory);
            }
            foreach (var node in toWatch)
            {
                _watchers.StartWatching(node.Directory);
            }

            HashSet<DirectoryNode> newWatchedNodes = new();
            foreach (var node in _nodesToWatch)
            {
                newWatchedNodes.Add(node);
            }
            this.watchedNodes = newWatchedNodes;

            return Task.CompletedTask;
        });

    }


}
