namespace Sofa.FileWatch;

using System;
using System.Collections.Generic;
using System.Threading;

/// <summary>Allows to handle settled files of one or more watchers.</summary>
public class SettleTimer
{
	/// <summary>
	/// Default settle time of 500 ms gives a timer interval of 100 ms.
	/// </summary>
	int settleTimeMs = 500;
	readonly List<Action> actions = new();

	/// <summary>Changes the gitven settle time.</summary>
	/// <param name="settleTimeMs">Settle time in milliseconds can be set to 0 if the handler is registered.</param>
	public SettleTimer SetSettleTime( int settleTimeMs )
	{
		this.settleTimeMs = settleTimeMs;
		return this; // Supports chaining
	}

	/// <summary>
	/// The interval is always a fifth of the settle time: setting an interval of 100 ms sets the
	/// settle time to 500 ms.
	/// </summary>
	double IntervalMs { get => settleTimeMs / 5.0; set => settleTimeMs = (int)( 5 * value ); }

	/// <summary>Changes the current interval to the given value.</summary>
	/// <param name="intervalMs">Interval in millisecond can be set to 0 if the timer is running.</param>
	public SettleTimer SetInterval( int intervalMs )
	{
		IntervalMs = intervalMs;
		return this; // Supports chaining.
	}

	/// <summary>Enables this timer to process some <see cref="SettledFileWatcher" />.</summary>
	/// <param name="watcher"><inheritdoc /></param>
	public SettleTimer PeriodicallyProcess( SettledFileWatcher watcher )
		=> PeriodicallyProcess( () => watcher.HandleSettledFiles( settleTimeMs ) );

	/// <summary>Enables this timer to process some <see cref="SettledFileWatcher" />.</summary>
	/// <param name="watchers"><inheritdoc /></param>
	public SettleTimer PeriodicallyProcess( IEnumerable<SettledFileWatcher> watchers )
	{
		// Enumerates the given collection on every tick, so watchers added to it later are
		// included.
		void action()
		{
			foreach ( SettledFileWatcher watcher in watchers ) watcher.HandleSettledFiles( settleTimeMs );
		}

		PeriodicallyProcess( action );
		return this;
	}

	/// <summary>Register the given action to be executed periodically.</summary>
	/// <param name="action">Action to be executed periodically.</param>
	public SettleTimer PeriodicallyProcess( Action action )
	{
		actions.Add( action );
		return this; // Supports chaining.
	}

	/// <summary>
	/// Starts this timer and execute the registered <see cref="Action">s along the way. The timer runs until cancelled
	/// using the given <code>cancellationToken</code>.
	/// </summary>
	/// <param name="cancellationToken">Token enabling the caller to terminate the timer.</param>
	public void Run( CancellationToken cancellationToken )
	{
		// The interval is read once here, so changing the settle time after Run starts does not
		// change the tick rate, although later ticks do use the new settle time.
		var timer = new System.Timers.Timer { Interval = IntervalMs };
		foreach ( Action action in actions )
			timer.Elapsed += ( sender, e ) =>
			{
				// Cancellation is checked only on a tick, so the timer stops at the first tick
				// after the token is cancelled.
				if ( cancellationToken.IsCancellationRequested )
					timer.Close();
				else
					action();
			};
		timer.Enabled = true;
	}
}
