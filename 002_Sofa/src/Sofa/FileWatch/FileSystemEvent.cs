namespace Sofa.FileWatch;

using System;
using System.IO;

/// <summary>Class for storing events from File System Watcher.</summary>
public class FileSystemEvent
{
	/// <summary>Timestamp at which these arguments were created (usually an FSW event was triggered).</summary>
	public DateTime CreationTime { get; } = DateTime.Now;

	/// <summary>File paths and filesystem event type.</summary>
	public FileSystemEventArgs Args { get; }

	/// <summary>Creates a new instance of <see cref="FileSystemEvent" />.</summary>
	/// <param name="args">see <see cref="Args" />.</param>
	public FileSystemEvent( FileSystemEventArgs args ) => Args = args;

	/// <summary>Converts this instance of <see cref="FileSystemEvent" /> to a human-readable string.</summary>
	public override string ToString() => $"created: {CreationTime:HH:mm:ss.fff}, {Args.ChangeType}, {Args.FullPath}";
}
