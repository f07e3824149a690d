/*
 * Boots on a new save folder, checks that playerdata.txt holds the puzzle level only in encrypted
 * form, then saves level 3 and score 700 and reboots to read them back.
 */
using System.IO;
using Xunit;

public class StartTests
{
    [Fact]
    public void BootReachesTheMenuAndKeepsEncryptedProgressBetweenRuns()
    {
        var saves = Play.Boot();
        var xml = File.ReadAllText(Path.Combine(saves, "playerdata.txt"));
        Assert.Contains("<encryptPuzzle>", xml);
        Assert.DoesNotContain("puzzleLevel", xml);
        Assert.DoesNotContain("<encryptPuzzle>1<", xml);
        App.i.localData.puzzleLevel = 3;
        App.i.localData.bestScore = 700;
        App.i.localData.Save();
        Play.Boot(saves);
        Assert.Equal((3, 700), (App.i.localData.puzzleLevel, App.i.localData.bestScore));
    }
}
