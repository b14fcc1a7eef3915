using System.ComponentModel;

namespace PhotoSpeedy.Img;

/// <summary>
/// The pictures of one folder, in name order, and the current one among them. The folder is read
/// on first use, not when the iterator is made. Called from the UI thread and from the watchers'
/// timer thread; PropertyChanged is raised outside the lock.
/// </summary>
public class ImageIterator : INotifyPropertyChanged
{
    private static readonly HashSet<string> imageExtensions = new(StringComparer.OrdinalIgnoreCase)
    {
        ".jpg", ".jpeg", ".png", ".bmp", ".gif", ".tif", ".tiff", ".webp", ".heic"
    };

    private readonly DirectoryInfo directory;
    private readonly object monitor = new();
    private List<ImageFile>? imageFiles;
    private int currentIndex;

    public ImageIterator(DirectoryInfo directory)
    {
        this.directory = directory;
    }

    public event PropertyChangedEventHandler? PropertyChanged;

    public ImageFile[] ImageFiles
    {
        get { lock (monitor) { return Files.ToArray(); } }
    }

    /// <summary>
    /// -1 in a folder without pictures.
    /// </summary>
    public int CurrentIndex
    {
        get { lock (monitor) { return Files.Count == 0 ? -1 : currentIndex; } }
    }

    public ImageFile? Current => At(0);

    public ImageFile? Next => At(1);

    public ImageFile? Previous => At(-1);

    public void MoveNext() => MoveTo(index => index + 1);

    public void MovePrevious() => MoveTo(index => index - 1);

    public void MoveFirst() => MoveTo(_ => 0);

    public void MoveLast() => MoveTo(_ => int.MaxValue);

    /// <summary>
    /// Makes the picture of that path the current one; a path not in the folder changes nothing.
    /// </summary>
    public void Move(ImageFile imageFile) => MoveTo(index => Files.IndexOf(imageFile) is var found and >= 0 ? found : index);

    /// <summary>
    /// Shows the current picture again, e.g. after it was rotated or marked.
    /// </summary>
    public void RefreshImage() => OnCurrentChanged();

    /// <summary>
    /// Reads the folder again. The files still there keep their ImageFile, and so their mark;
    /// Current stays on its file where that still exists.
    /// </summary>
    public void RefreshImages()
    {
        ImageFile? before, after;
        lock (monitor)
        {
            before = Current;
            var known = (imageFiles ?? []).ToDictionary(file => file, file => file);
            imageFiles = ReadImageFiles().Select(file => known.GetValueOrDefault(file, file)).ToList();
            var index = before is null ? -1 : imageFiles.IndexOf(before);
            currentIndex = Clamp(index >= 0 ? index : currentIndex);
            after = Current;
        }
        if (!ReferenceEquals(before, after))
        {
            OnCurrentChanged();
        }
    }

    public void FileCreated(FileInfo file)
    {
        if (!IsImage(file))
        {
            return;
        }

        bool currentChanged;
        lock (monitor)
        {
            var imageFile = new ImageFile(file);
            if (imageFiles is null || imageFiles.Contains(imageFile))
            {
                return; // read on first use anyway, or already known
            }

            var index = imageFiles.FindIndex(other => Compare(other, imageFile) > 0);
            index = index < 0 ? imageFiles.Count : index;
            imageFiles.Insert(index, imageFile);
            currentChanged = imageFiles.Count == 1;
            if (!currentChanged && index <= currentIndex)
            {
                currentIndex++;
            }
        }
        if (currentChanged)
        {
            OnCurrentChanged();
        }
    }

    /// <summary>
    /// A deleted current picture gives way to the one after it, or before it at the end.
    /// </summary>
    public void FileDeleted(FileInfo file)
    {
        bool currentChanged;
        lock (monitor)
        {
            var index = imageFiles?.IndexOf(new ImageFile(file)) ?? -1;
            if (index < 0)
            {
                return;
            }

            imageFiles!.RemoveAt(index);
            currentChanged = index == currentIndex;
            if (index < currentIndex)
            {
                currentIndex--;
            }
            currentIndex = Clamp(currentIndex);
        }
        if (currentChanged)
        {
            OnCurrentChanged();
        }
    }

    public void FileChanged(FileInfo file)
    {
        if (IsImage(file) && new ImageFile(file).Equals(Current))
        {
            OnCurrentChanged();
        }
    }

    public override string ToString() => directory.FullName;

    private List<ImageFile> Files => imageFiles ??= ReadImageFiles();

    private List<ImageFile> ReadImageFiles()
    {
        try
        {
            return directory.EnumerateFiles().Where(IsImage).Select(file => new ImageFile(file))
                .Order(Comparer<ImageFile>.Create(Compare)).ToList();
        }
        catch (Exception exc) when (exc is IOException or UnauthorizedAccessException)
        {
            return [];
        }
    }

    private static int Compare(ImageFile a, ImageFile b) => StringComparer.OrdinalIgnoreCase.Compare(a.File.Name, b.File.Name);

    private static bool IsImage(FileInfo file) => imageExtensions.Contains(file.Extension);

    private ImageFile? At(int offset)
    {
        lock (monitor)
        {
            var index = currentIndex + offset;
            return index >= 0 && index < Files.Count ? Files[index] : null;
        }
    }

    private int Clamp(int index) => Math.Max(0, Math.Min(index, Files.Count - 1));

    private void MoveTo(Func<int, int> newIndex)
    {
        lock (monitor)
        {
            var index = Clamp(newIndex(currentIndex));
            if (index == currentIndex || Files.Count == 0)
            {
                return;
            }
            currentIndex = index;
        }
        OnCurrentChanged();
    }

    private void OnCurrentChanged() => PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(Current)));
}
