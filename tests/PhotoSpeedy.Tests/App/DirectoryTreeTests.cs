/*
 * Tests DirectoryNode objects from DirectoryService against real folders made by
 * TestFiles.NewFolder. Subfolders load only once a node is expanded. Renaming goes through
 * IsEditing, EditName and CommitEdit or CancelEdit, and moves the folder on disk.
 */
using Microsoft.Extensions.Logging.Abstractions;
using PhotoSpeedy.FileSystem;
using Xunit;

namespace PhotoSpeedy.Tests.App;

public class DirectoryTreeTests
{
    readonly DirectoryService directoryService = new(NullLogger<DirectoryService>.Instance);

    [Fact]
    public void ExpandingANode_LoadsItsSubfoldersButHiddenOnes()
    {
        var folder = TestFiles.NewFolder();
        folder.CreateSubdirectory("b");
        // "b" is made before "a", and the assertion sorts with Order(), so the load order does not
        // matter.
        folder.CreateSubdirectory("a");
        folder.CreateSubdirectory(".hidden");
        var node = directoryService.CreateDirectoryNode(folder);

        Assert.False(node.ChildrenLoaded);
        node.IsExpanded = true;

        // ".hidden" is expected to be missing: a folder whose name starts with a dot is left out.
        Assert.Equal(["a", "b"], node.Children.Select(child => child.Name).Order());
    }

    [Fact]
    public void Rename_MovesTheFolderWithItsSubfoldersAndCurrentPicture_CancelOrATakenNameKeepsIt()
    {
        var parent = TestFiles.NewFolder().FullName;
        var folder = Path.Combine(parent, "Urlaub");
        Directory.CreateDirectory(folder);
        File.WriteAllText(Path.Combine(folder, "1.jpg"), "");
        File.WriteAllText(Path.Combine(folder, "2.jpg"), "");
        Directory.CreateDirectory(Path.Combine(folder, "Tag 1"));
        Directory.CreateDirectory(Path.Combine(parent, "Taken"));
        var node = directoryService.CreateDirectoryNode(new DirectoryInfo(folder));
        // Sets a current picture, so the test can check that the iterator follows the rename to
        // the new path.
        node.ImageIterator.MoveNext();
        // Loads the "Tag 1" child, whose path must change with its parent's rename.
        node.IsExpanded = true;

        node.IsEditing = true;
        node.EditName = "Urlaub 2024";
        node.CommitEdit();

        var renamed = Path.Combine(parent, "Urlaub 2024");
        Assert.False(node.IsEditing);
        Assert.False(Directory.Exists(folder));
        Assert.True(File.Exists(Path.Combine(renamed, "2.jpg")));
        Assert.Equal("Urlaub 2024", node.Name);
        Assert.Equal(Path.Combine(renamed, "2.jpg"), node.ImageIterator.Current!.FullName);
        Assert.Equal(Path.Combine(renamed, "Tag 1"), node.Children.Single().DirectoryFullName);

        node.IsEditing = true;
        node.EditName = "Other";
        node.CancelEdit();

        // Cancelling puts back the current name and leaves the folder on disk as it was.
        Assert.Equal("Urlaub 2024", node.EditName);
        Assert.True(Directory.Exists(renamed));

        // A name another folder already has moves nothing.
        node.IsEditing = true;
        node.EditName = "Taken";
        node.CommitEdit();

        // The failed commit leaves the node on the renamed folder.
        Assert.Equal(renamed, node.DirectoryFullName);
        Assert.True(Directory.Exists(renamed));
    }
}
