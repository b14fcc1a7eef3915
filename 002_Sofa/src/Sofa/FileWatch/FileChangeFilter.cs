namespace Sofa.FileWatch;

using System;

/// <summary>Information for filtering out specific <see cref="ChangedFileEvent"/>s.</summary>
public class FileChangeFilter : EventArgs
{
	/// <summary>
	/// Event that may or may not be filtered out by a filter function. CAUTION: full paths may not actually exist in
	/// the local filesystem (e.g. they're just a description of a remote folder).
	/// </summary>
	public ChangedFileEvent ChangedFileEvent { get; }

	/// <summary>
	/// Controls whether a (potential) <see cref="ChangedFileEvent" /> actually gets passed to the
	/// <see cref="SettledFileWatcher">.
	/// </summary>
	/// <remarks>
	/// If <code>false</code>, the event is discarded and the hanndler will never know about it.
	/// </remarks>
	public bool Process { get; set; } = true;

	/// <summary>Creates a new instance of <see cref="FileChangeFilter" />.</summary>
	/// <param name="changedFileEvent">See <see cref="ChangedFileEvent" />.</param>
	public FileChangeFilter( ChangedFileEvent changedFileEvent ) => ChangedFileEvent = changedFileEvent;
}
