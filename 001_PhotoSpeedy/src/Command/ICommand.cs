/*
 * Contract for an undoable action: DoAsync performs it, UndoAsync reverses it.
 */
using System.Threading;
using System.Threading.Tasks;

namespace PhotoSpeedy.Command;
public interface ICommand
{
    Task DoAsync(CancellationToken cancellationToken);
    Task UndoAsync(CancellationToken cancellationToken);
}
