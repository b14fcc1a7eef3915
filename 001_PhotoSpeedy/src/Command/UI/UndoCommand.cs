/*
 * Undo button and Ctrl+Z binding. It is enabled exactly when CommandOp reports
 * UndoCommandAvailable, and Execute calls CommandOp.UndoAsync.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using PhotoSpeedy.Coordination;
using PhotoSpeedy.UI;
using System.Threading;

namespace PhotoSpeedy.Command.UI;
public class UndoCommand : CommandBase
{
    private readonly CommandOp commandOp;

    public UndoCommand(CommandOp commandOp) : base(false, false)
    {
        this.commandOp = commandOp;
        // Only changes to UndoCommandAvailable re-check CanExecute. Other CommandOp property
        // changes are ignored.
        commandOp.PropertyChanged += (sender, e) =>
        {
            if (e.PropertyName == nameof(commandOp.UndoCommandAvailable))
            {
                this.NotifyCanExecuteChanged();
            }
        };
    }
    public string Tooltip => TooltipHelper.Join(Properties.Resources.UndoButtonTooltip, new KeyGesture(Key.Z, ModifierKeys.Control));


    public override bool CanExecute(object? parameter)
    {
        return commandOp.UndoCommandAvailable;
    }

    public override async Task ExecuteAsync(object? parameter, CancellationToken cancellationToken)
    {
        await commandOp.UndoAsync(cancellationToken);
    }

}
