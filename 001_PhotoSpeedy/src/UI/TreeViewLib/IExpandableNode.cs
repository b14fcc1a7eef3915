/*
 * Tree node contract: expansion state plus an observable child collection.
 */
using System.Collections.ObjectModel;

namespace PhotoSpeedy.UI.TreeViewLib;
public interface IExpandableNode<T>
{
    bool IsExpanded { get; set; }
    ObservableCollection<T> Children { get; }
}
