using CommunityToolkit.Mvvm.Input;
using System;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;

namespace PhotoSpeedy.Command.UI {
	/// <summary>
	/// An asynchronous command that updates <see cref="System.Windows.Input.ICommand.CanExecute"/> state via a Task's status transitions.
	/// </summary>
	public abstract class CommandBase : IAsyncRelayCommand, IDisposable {
		private readonly bool _allowMultipleExecutions;
		private readonly bool _cancelPreviousOnStart;

		private CancellationTokenSource? _cts;
		private Task _executionTask;
		private int _isRunning; // 0/1 (via Volatile)
		private bool _disposed;

		public abstract bool CanExecute(object? parameter);

		public abstract Task ExecuteAsync(object? parameter, CancellationToken token);

		protected CommandBase(bool allowMultipleExecutions = false, bool cancelPreviousOnStart = false) {
			_allowMultipleExecutions = allowMultipleExecutions;
			_cancelPreviousOnStart = cancelPreviousOnStart;
			_cts = new CancellationTokenSource();
			_executionTask = Task.CompletedTask;
		}

		public Task ExecutionTask {
			get => _executionTask;
			private set {
				if (!ReferenceEquals(_executionTask, value)) {
					// Null falls back to a completed task, so ExecutionTask is never null.
					_executionTask = value ?? Task.CompletedTask;
					OnPropertyChanged(nameof(ExecutionTask));
				}
			}
		}

		/// <summary>
		/// Indicates whether the command supports cancellation.
		/// </summary>
		public virtual bool CanBeCanceled => true;

		/// <summary>
		/// Indicates whether cancellation has been requested for the current execution.
		/// </summary>
		public bool IsCancellationRequested => _cts!.IsCancellationRequested;

		/// <summary>
		/// Indicates whether the command is currently running. Reads and writes are volatile.
		/// </summary>
		public bool IsRunning {
			get => Volatile.Read(ref _isRunning) == 1;
			private set {
				// Only a real transition writes and raises events.
				if (value == IsRunning) return;
				Volatile.Write(ref _isRunning, value ? 1 : 0);
				OnPropertyChanged(nameof(IsRunning));
				RaiseCanExecuteChanged();
			}
		}

		// ICommand
		public event EventHandler? CanExecuteChanged;

		~CommandBase() {
			Dispose(disposing: false);
		}

		public void Cancel() {
			if (!_cts!.IsCancellationRequested) {
				_cts.Cancel();
				OnPropertyChanged(nameof(IsCancellationRequested));
			}
		}

		// Synchronous entry (not the main path)
		public void Execute(object? parameter) => ExecuteAsync(parameter);

		public async Task ExecuteAsync(object? parameter) {
			// Unless multiple executions are allowed, a call while running is dropped, not queued.
			if (!_allowMultipleExecutions && IsRunning)
				return;

			//CancelPreviousOnStart
			if (_cancelPreviousOnStart) Cancel();

			// Create a new token source for this execution.
			CancellationTokenSource cts = new();
			// Dispose the previously created CTS and swap in the new one
			Interlocked.Exchange(ref _cts, cts)?.Dispose();
			// IsCancellationRequested now reads the new token source, so listeners are told it has
			// reset.
			OnPropertyChanged(nameof(IsCancellationRequested));
			IsRunning = true;
			ExecutionTask = RunInternalAsync(parameter, cts.Token);
			try {
				// ConfigureAwait(false) lets the finally block run on a pool thread;
				// RaiseCanExecuteChanged marshals its event to the dispatcher.
				await ExecutionTask.ConfigureAwait(false);
			} finally {
				IsRunning = false;
				// Let CanExecute re-evaluate since status is now Completed / Faulted / Canceled
				OnPropertyChanged(nameof(IsCancellationRequested));
			}
		}

		public void NotifyCanExecuteChanged() => RaiseCanExecuteChanged();

		private async Task RunInternalAsync(object? parameter, CancellationToken token) {
			try {
				await ExecuteAsync(parameter, token).ConfigureAwait(false);
			}
			finally {
				// Raised when the work ends so bindings re-read the task's final status.
				OnPropertyChanged(nameof(ExecutionTask));
				OnPropertyChanged(nameof(IsCancellationRequested));
				RaiseCanExecuteChanged();
			}
		}

		#region INotifyPropertyChanged
		public event System.ComponentModel.PropertyChangedEventHandler? PropertyChanged;

		protected void OnPropertyChanged(string propertyName) {
			PropertyChanged?.Invoke(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
		}
		#endregion
		#region "CanExcute" events

		/// <summary>
		/// Notifies the UI that <see cref="System.Windows.Input.ICommand.CanExecute"/> may have changed.
		/// Dispatch-safe.
		/// </summary>
		private void RaiseCanExecuteChanged() {
			// Copied once so an unsubscribe between the null check and the call cannot leave a
			// null handler.
			EventHandler? handler = CanExecuteChanged;
			if (handler is null) return;

			// Without an application dispatcher, or on the UI thread, the handler runs inline;
			// otherwise Invoke blocks until the UI thread has run it.
			System.Windows.Threading.Dispatcher? dispatcher = Application.Current?.Dispatcher;
			if (dispatcher is null || dispatcher.CheckAccess()) {
				handler(this, EventArgs.Empty);
			}
			else {
				dispatcher.Invoke(() => handler(this, EventArgs.Empty));
			}
		}
		#endregion
		#region IDisposable
		public void Dispose() {
			Dispose(disposing: true);
			GC.SuppressFinalize(this);
		}

		protected virtual void Dispose(bool disposing) {
			if (_disposed) return;
			// Set first so a repeated Dispose returns at once.
			_disposed = true;

			// The finalizer path skips this and leaves the managed token source alone.
			if (disposing)
			{
				try {
					Cancel();
				}
				catch { }
				_cts!.Dispose();
			}
		}
		#endregion
	}
}
