/*
 * Tests ImageIterator on a fresh folder of empty files. Each test builds an iterator, logs every
 * PropertyChanged as the property name plus the current file's name, and then checks the listed
 * names, the current picture and exactly which changes were announced. Between them they cover
 * stepping past either end, Move to a listed or unlisted file, an empty folder, created, changed
 * and deleted file events, and RefreshImages.
 */
using PhotoSpeedy.Img;
using Xunit;

namespace PhotoSpeedy.Tests.Img;

public class ImageIteratorTests
{
    readonly DirectoryInfo folder = TestFiles.NewFolder();
    readonly List<string?> shown = [];

    ImageIterator NewIterator(params string[] names)
    {
        foreach (var name in names)
        {
            File.WriteAllText(Path.Combine(folder.FullName, name), "");
        }
        var iterator = new ImageIterator(folder);
        // The handler is attached after construction, so anything the constructor announces is not
        // logged; Current is read at the moment each event fires.
        iterator.PropertyChanged += (_, e) => shown.Add(e.PropertyName + " " + iterator.Current?.File.Name);
        return iterator;
    }

    FileInfo FileOf(string name) => new(Path.Combine(folder.FullName, name));

    static string[] Names(ImageIterator iterator) => iterator.ImageFiles.Select(file => file.File.Name).ToArray();

    [Fact]
    public void Stepping_StopsAtTheEnds_MoveFindsAPath()
    {
        // notes.txt is left out and a.JPG is kept despite its upper-case extension; the first
        // sorted name becomes current.
        var iterator = NewIterator("c.jpg", "notes.txt", "a.JPG", "b.png");

        Assert.Equal(["a.JPG", "b.png", "c.jpg"], Names(iterator));
        Assert.Equal(0, iterator.CurrentIndex);
        Assert.Null(iterator.Previous);
        Assert.Equal("b.png", iterator.Next!.File.Name);

        // At the first picture MovePrevious does nothing, MoveNext goes to b.png, MoveLast goes to
        // c.jpg, and the MoveNext at the end raises nothing.
        iterator.MovePrevious();
        iterator.MoveNext();
        iterator.MoveLast();
        iterator.MoveNext();
        Assert.Equal("c.jpg", iterator.Current!.File.Name);
        Assert.Null(iterator.Next);

        // Move matches a newly made ImageFile by its path; gone.jpg is not listed, so the second
        // Move leaves index 1 and logs nothing.
        iterator.Move(new ImageFile(FileOf("b.png")));
        iterator.Move(new ImageFile(FileOf("gone.jpg")));
        Assert.Equal(1, iterator.CurrentIndex);
        iterator.MoveFirst();

        Assert.Equal(["Current b.png", "Current c.jpg", "Current b.png", "Current a.JPG"], shown);
    }

    [Fact]
    public void EmptyFolder_HasNoCurrent()
    {
        var iterator = NewIterator("notes.txt");

        iterator.MoveNext();

        Assert.Null(iterator.Current);
        Assert.Equal(-1, iterator.CurrentIndex);
        Assert.Empty(shown);
    }

    [Fact]
    public void FileEvents_KeepTheOrderAndTheCurrentPicture()
    {
        var iterator = NewIterator("b.jpg", "d.jpg");
        iterator.MoveLast();
        shown.Clear();

        iterator.FileCreated(FileOf("a.jpg"));
        iterator.FileCreated(FileOf("c.jpg"));
        iterator.FileCreated(FileOf("e.txt"));
        Assert.Equal(["a.jpg", "b.jpg", "c.jpg", "d.jpg"], Names(iterator));
        Assert.Equal("d.jpg", iterator.Current!.File.Name);
        Assert.Empty(shown);

        iterator.FileChanged(FileOf("b.jpg"));
        iterator.FileChanged(FileOf("d.jpg"));
        // Deleting a.jpg, which lies before the current d.jpg, moves d.jpg from index 3 to 2
        // without an event; the later deletes of the current picture move to a neighbour and are
        // announced.
        iterator.FileDeleted(FileOf("a.jpg"));
        Assert.Equal(2, iterator.CurrentIndex);
        iterator.FileDeleted(FileOf("d.jpg"));
        iterator.MoveFirst();
        iterator.FileDeleted(FileOf("b.jpg"));

        Assert.Equal(["Current d.jpg", "Current c.jpg", "Current b.jpg", "Current c.jpg"], shown);
        Assert.Equal(["c.jpg"], Names(iterator));
    }

    [Fact]
    public void RefreshImages_KeepsMarksAndCurrent()
    {
        var iterator = NewIterator("a.jpg", "b.jpg", "c.jpg");
        iterator.MoveNext();
        iterator.ImageFiles[2].IsSelected = true;
        shown.Clear();

        File.WriteAllText(Path.Combine(folder.FullName, "0.jpg"), "");
        File.Delete(Path.Combine(folder.FullName, "a.jpg"));
        iterator.RefreshImages();

        Assert.Equal(["0.jpg", "b.jpg", "c.jpg"], Names(iterator));
        Assert.Equal("b.jpg", iterator.Current!.File.Name);
        Assert.True(iterator.ImageFiles[2].IsSelected);
        Assert.Empty(shown);

        // With the current b.jpg gone, the refresh moves to the picture that followed it and
        // announces that once.
        File.Delete(Path.Combine(folder.FullName, "b.jpg"));
        iterator.RefreshImages();

        Assert.Equal("c.jpg", iterator.Current!.File.Name);
        Assert.Equal(["Current c.jpg"], shown);
    }
}
