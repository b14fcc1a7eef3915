using PhotoSpeedy.Command.UI;
using System.Collections.Generic;
using System.ComponentModel;
using System.Threading;
using System.Threading.Tasks;

namespace PhotoSpeedy.Command {
	public class CommandOp : INotifyPropertyChanged {
		private readonly Stack<ICommand> lastCommands = [];

		public bool UndoCommandAvailable { get => lastCommands.Count > 0; }

		public event PropertyChangedEventHandler? PropertyChanged;

		private void OnPropertyChanged(string propertyName) {
			PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
		}

		public async Task DoAsync(ICommand command, CancellationToken cancellationToken) {
			// The command is pushed and announced before it runs, so undo is offered while it is
			// still in progress. A command that fails leaves nothing to undo and is taken off again.
			lastCommands.Push(command);
			OnPropertyChanged(nameof(UndoCommandAvailable));
			try {
				await command.DoAsync(cancellationToken);
			}
			catch {
				if (lastCommands.TryPeek(out var last) && last == command) {
					lastCommands.Pop();
					OnPropertyChanged(nameof(UndoCommandAvailable));
				}
				throw;
			}
		}

		public async Task UndoAsync(CancellationToken cancellationToken) {
			// With an empty history, undo does nothing.
			if (UndoCommandAvailable) {
				ICommand cmd = lastCommands.Pop();
				OnPropertyChanged(nameof(UndoCommandAvailable));
				await cmd.UndoAsync(cancellationToken);
			}

		}
	}
}
