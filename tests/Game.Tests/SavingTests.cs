/*
 * Tests drive SavingManager through its keyed SetData, GetDataAs*, Save and Load calls on named
 * files kept as JSON under DataPath. Between steps they rebuild the managers with BootManagers or
 * BootAgain, so a value can only come back by way of the disk. The round-trip test checks the
 * header keys that Save writes, then reads each typed value back. The other tests pin how Load
 * treats foreign, older or malformed files, and how Load drops values that were never saved. They
 * also show how Save merges with the disk file unless SetData started that file empty, and that no
 * call acts before the manager's first frame.
 */
using System.IO;
using Leguar.TotalJSON;
using Torrolin.Works;
using UnityEngine;
using Xunit;

// J51: save files through SavingManager and the start's saving modules.
public class SavingTests : GameTest
{
    static SavingManager Saving => Singleton<SavingManager>.Instance;

    /// <summary>
    /// Each file name maps to DataPath/name.json, so "save" becomes save.json.
    /// </summary>
    string SaveFile(string name) => Path.Combine(DataPath, name + ".json");

    [Fact]
    public void SavedValuesAreReadBackAfterTheManagersAreMadeAgain()
    {
        BootManagers();
        // An int, a string, a float and a bool go into one file, so the read-back checks each
        // GetDataAs* conversion after a JSON round trip.
        Saving.SetData("save", "stats_coins", 120);
        Saving.SetData("save", "options_personal_name", "Ada");
        Saving.SetData("save", "options_volume", 0.75f);
        Saving.SetData("save", "tutorial_done", true);
        Saving.Save("save");

        JSON written = JSON.ParseString(File.ReadAllText(SaveFile("save")));
        // Save writes these header keys next to the data, and Load compares the project key with
        // Boot.Project.
        Assert.Equal(Boot.Project, written.GetString("telrifen_project"));
        Assert.Equal(1, written.GetInt("telrifen_save_version"));

        // BootAgain rebuilds the managers, so nothing held in memory survives and the values below
        // can only come from the file.
        BootAgain();
        Saving.Load("save");
        Assert.Equal(120, Saving.GetDataAsInt("save", "stats_coins", 0));
        Assert.Equal("Ada", Saving.GetDataAsString("save", "options_personal_name", ""));
        Assert.Equal(0.75f, Saving.GetDataAsFloat("save", "options_volume", 0f));
        Assert.True(Saving.GetDataAsBool("save", "tutorial_done", false));
    }

    // Only the project name and an older save version make a readable file incompatible; a file
    // that is not a JSON object counts as corrupted. Each of these loads as an empty file.
    [Theory]
    [InlineData("{\"telrifen_project\":\"raft\",\"telrifen_save_version\":1,\"stats_coins\":5}", true)]
    [InlineData("{\"telrifen_project\":\"raft\",\"telrifen_save_version\":2,\"stats_coins\":5}", true)]
    [InlineData("{\"telrifen_project\":\"squid\",\"telrifen_save_version\":1,\"stats_coins\":5}", false)]
    [InlineData("{\"telrifen_project\":\"raft\",\"telrifen_save_version\":0,\"stats_coins\":5}", false)]
    [InlineData("{\"telrifen_project\":\"raft\",\"stats_co", false)]
    [InlineData("[5]", false)]
    public void AFileLoadsOnlyWhenItIsThisProjectsAndNotOlder(string text, bool loads)
    {
        // The text is written before the managers boot, so the file is already on disk when the
        // manager starts.
        File.WriteAllText(SaveFile("save"), text);
        BootManagers();

        Saving.Load("save");

        // The default of -1 tells a rejected file apart from a stored 5. Version 2 is newer and
        // still loads, while version 0 is older and does not.
        Assert.Equal(loads ? 5 : -1, Saving.GetDataAsInt("save", "stats_coins", -1));
        // In every case the loaded data reports this project's name, so a rejected file comes back
        // as an empty file that already carries the header.
        Assert.Equal(Boot.Project, Saving.GetDataAsString("save", "telrifen_project", ""));
    }

    [Fact]
    public void LoadReplacesWhatWasNotSavedAndAMissingFileLoadsEmpty()
    {
        BootManagers();
        Saving.SetData("options", "options_language", "French");
        Saving.Save("options");
        // Neither change is saved, so the Load below drops both: the language returns to the saved
        // value and fullscreen falls back to its default.
        Saving.SetData("options", "options_language", "German");
        Saving.SetData("options", "options_fullscreen", true);

        Saving.Load("options");
        Assert.Equal("French", Saving.GetDataAsString("options", "options_language", ""));
        Assert.False(Saving.GetDataAsBool("options", "options_fullscreen", false));

        Saving.SetData("achievements", "player_identifier", "76561");
        // No options file exists on disk for this name, so Load clears what SetData held and
        // creates no file.
        Saving.Load("achievements");
        Assert.Equal("", Saving.GetDataAsString("achievements", "player_identifier", ""));
        Assert.False(File.Exists(SaveFile("achievements")));
    }

    // Save reads a file it has never seen before writing it, but SetData on a file not yet read
    // starts it empty, so the next Save replaces what the disk held.
    [Fact]
    public void SaveKeepsTheDiskFileUnlessSetDataStartedItEmpty()
    {
        BootManagers();
        Saving.SetData("slot", "stats_runs", 3);
        Saving.SetData("slot", "stats_kills", 40);
        Saving.Save("slot");

        BootAgain();
        // After a fresh boot, a bare Save still reads the file from disk first, so stats_kills
        // survives the rewrite.
        Saving.Save("slot");
        Assert.Equal(40, JSON.ParseString(File.ReadAllText(SaveFile("slot"))).GetInt("stats_kills"));

        BootAgain();
        // This SetData touches the file before anything has read it, so the file starts empty and
        // stats_kills is gone after the Save.
        Saving.SetData("slot", "stats_runs", 4);
        Saving.Save("slot");
        JSON written = JSON.ParseString(File.ReadAllText(SaveFile("slot")));
        Assert.Equal(4, written.GetInt("stats_runs"));
        Assert.False(written.ContainsKey("stats_kills"));
    }

    [Fact]
    public void NothingIsReadOrWrittenBeforeTheSavingManagerStarts()
    {
        // The file has a valid header, so only the timing decides whether it is read.
        File.WriteAllText(SaveFile("options"), "{\"telrifen_project\":\"raft\",\"telrifen_save_version\":1,\"options_language\":\"French\"}");
        // Boot.Start brings the managers up without stepping a frame, so the SavingManager has not
        // started and the calls below have no effect.
        Boot.Start();

        Saving.Load("options");
        Saving.SetData("slot", "stats_coins", 9);
        Saving.Save("slot");
        Assert.Equal("", Saving.GetDataAsString("options", "options_language", ""));
        Assert.False(File.Exists(SaveFile("slot")));

        // Once one frame has let the manager start, the same Load and Save take effect, and the 9
        // set earlier is still written.
        Frames(1);
        Saving.Load("options");
        Saving.Save("slot");
        Assert.Equal("French", Saving.GetDataAsString("options", "options_language", ""));
        Assert.Equal(9, JSON.ParseString(File.ReadAllText(SaveFile("slot"))).GetInt("stats_coins"));
    }
}
