/*
 * Runs DLL's calls and checks the item states and files they leave behind. Most tests write
 * Items.txt, call Dll_Initialize to load it, and read items back through Item. The constructor
 * makes the folder current before any call, and Dispose uninitializes DLL before leaving the
 * folder and deleting it.
 */
using System;
using System.IO;
using System.Text;
using AsInsWiz_CSharp;
using Xunit;
using ITEM_INFO = AsInsWiz_CSharp.ItemInfo.ITEM_INFO;

// Each test runs DLL against the stand-in built from stubs/AsDriverCD.c, in a temporary folder of
// its own as the current directory. The library's state is one for the whole process, so the
// tests stay in this one class, which xunit runs one test at a time.
public class DLLTests : IDisposable
{
    readonly string dir = Directory.CreateTempSubdirectory().FullName;

    public DLLTests() => Directory.SetCurrentDirectory(dir);

    public void Dispose()
    {
        // Clears the loaded list, so the next test's Dll_Initialize starts from nothing.
        DLL.Dll_UnInitialize();
        // Leaves the folder first, so it is no longer the current directory when it is deleted.
        Directory.SetCurrentDirectory(Path.GetTempPath());
        Directory.Delete(dir, true);
    }

    /// <summary>
    /// Fields are tab-separated in this order: name, version, description, type, install command
    /// and reboot flag, as ReadsTheItemList checks.
    /// </summary>
    static void Items(params string[] lines) => File.WriteAllLines("Items.txt", lines);

    static ITEM_INFO Item(int index)
    {
        var item = new ITEM_INFO();
        DLL.Dll_GetItemInfo(index, ref item);
        return item;
    }

    [Fact]
    public void ReadsTheItemList()
    {
        Items("Chipset\t1.2\tChipset driver\tDriver\tsetup.exe /s\t1", "Audio\t2.0\tSound\tUtility\taudio.exe\t0");
        Assert.True(DLL.Dll_Initialize());
        Assert.Equal(2, DLL.Dll_GetVectorSize());

        var first = Item(0);
        Assert.Equal((0, "Chipset", "1.2", "Chipset driver"), (first.ItemIndex, first.wszDisplayName, first.wszDisplayVersion, first.wszDescription));
        Assert.True(first.bRebootAfterInstall);
        Assert.Equal(("Driver", "setup.exe /s"), (first.wszItemType, first.wszInstallCmd));

        var second = Item(1);
        Assert.Equal((1, "Audio", "Utility", "audio.exe"), (second.ItemIndex, second.wszDisplayName, second.wszItemType, second.wszInstallCmd));
        Assert.False(second.bRebootAfterInstall);
    }

    [Fact]
    public void SelectsAndClearsAnItem()
    {
        // Only selection is tested here, so the install-command field is never run.
        Items("Chipset\t1.2\tChipset driver\tDriver\ttrue\t0");
        DLL.Dll_Initialize();
        DLL.Dll_SetCheckBox(0, true);
        Assert.True(Item(0).bIsSelected);
        DLL.Dll_SetCheckBox(0, false);
        Assert.False(Item(0).bIsSelected);
    }

    [Fact]
    public void InstallsItems()
    {
        // The first command creates a file named installed, and the second exits with code 3.
        Items("Chipset\t1.2\tChipset driver\tDriver\ttouch installed\t1", "Audio\t2.0\tSound\tDriver\texit 3\t0");
        DLL.Dll_Initialize();
        Assert.False(DLL.Dll_GetIsReboot());

        Assert.True(DLL.Dll_InstallItems(0));
        Assert.True(File.Exists("installed"));
        Assert.True(Item(0).bIsInstalled);
        // Installing item 0, whose reboot flag is 1, turns the reboot request on.
        Assert.True(DLL.Dll_GetIsReboot());
        Assert.True(DLL.Dll_GetIsContinue());

        // Exit code 3 makes the install fail: the item is marked failed rather than installed, and
        // the continue flag drops.
        Assert.False(DLL.Dll_InstallItems(1));
        Assert.True(Item(1).bIsInstallFailed);
        Assert.False(Item(1).bIsInstalled);
        Assert.False(DLL.Dll_GetIsContinue());

        // Index 2 is past the two listed items.
        Assert.False(DLL.Dll_InstallItems(2));
    }

    [Fact]
    public void RequestsShutdownAndRestart()
    {
        DLL.Dll_SystemPower(true);
        DLL.Dll_SystemPower(false);
        // Each call appends a line: true asks for shutdown and false for restart.
        Assert.Equal(new[] { "shutdown", "restart" }, File.ReadAllLines("SystemPower.txt"));
    }

    [Fact]
    public void WritesTheLog()
    {
        var path = new StringBuilder(Path.Combine(dir, "install.log"));
        Assert.True(DLL.Dll_WriteLogFileN(path, new StringBuilder("Installing"), new StringBuilder("Install"), false));
        Assert.True(DLL.Dll_WriteLogFileReturnCode(path, new StringBuilder(" returned"), 5, null, false));
        Assert.True(DLL.Dll_WriteLogFileReturnCodeN(path, new StringBuilder("Reboot"), 0, new StringBuilder("Power"), false));
        Assert.True(DLL.Dll_WriteLogFile(path, new StringBuilder(" done")));

        var lines = File.ReadAllLines(path.ToString());
        Assert.Equal("Install: Installing returned 5", lines[0]);
        Assert.Matches(@"^Power: Reboot 0\d{4}-\d\d-\d\d \d\d:\d\d:\d\d  done$", lines[1]);

        // A folder that does not exist makes the write fail.
        Assert.False(DLL.Dll_WriteLogFile(new StringBuilder(Path.Combine(dir, "missing", "install.log")), new StringBuilder("lost")));
    }

    [Fact]
    public void SnapshotsTheDesktop()
    {
        Assert.True(DLL.Dll_SnapshotDesktop(new StringBuilder("desktop.bmp")));
        Assert.Equal("BM", Encoding.ASCII.GetString(File.ReadAllBytes("desktop.bmp"), 0, 2));
    }

    [Fact]
    public void UnInitializeDropsTheList()
    {
        Items("Chipset\t1.2\tChipset driver\tDriver\ttrue\t0");
        DLL.Dll_Initialize();
        Assert.True(DLL.Dll_UnInitialize());
        Assert.Equal(0, DLL.Dll_GetVectorSize());

        File.Delete("Items.txt");
        // With Items.txt gone there is no list to load.
        Assert.False(DLL.Dll_Initialize());
    }
}
