using System;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// The host's scene with a fresh data folder, driven by the host's typed commands. What the
/// stand-ins print is kept in output; the engine's errors fail the test at Dispose.
/// </summary>
public class Play : IDisposable
{
    public string data = Path.Combine(Path.GetTempPath(), "game-tests", Guid.NewGuid().ToString("N"));
    public StringWriter output = new StringWriter();
    public ErrorLog log = new ErrorLog(TextWriter.Null);
    public GameServer server;
    bool testMode;

    public Play(bool withServer = false, bool testMode = false)
    {
        this.testMode = testMode;
        if (withServer)
        {
            server = new GameServer();
            server.Rng = new System.Random(1);
            server.Start();
        }
        Restart();
    }

    /// <summary>
    /// Starts the program again on the same data folder.
    /// </summary>
    public void Restart()
    {
        Engine.output = output;
        Program.Start(server == null ? null : server.Url, data, testMode, log);
        UnityEngine.Random.InitState(1);
    }

    /// <summary>
    /// Runs the commands, one a line, and returns what they print.
    /// </summary>
    public string Run(string commands)
    {
        return string.Concat(commands.Split('\n').Select(Commands.Run));
    }

    /// <summary>
    /// From the start to the main menu, the due daily reward collected.
    /// </summary>
    public void ToMainMenu()
    {
        Run("wait 3\ntap ScreenDailyRewards.ButtonCollect\nwait 2");
        Assert.Same(ScreenManager.Instance.screenMainMenu, ScreenManager.Instance.currentScreen);
    }

    /// <summary>
    /// A swipe a letter of a solution (u, d, l, r), each left to finish its slide.
    /// </summary>
    public string Swipes(string solution)
    {
        return Run(string.Join("\n", solution.Select(c => "swipe " + new[] { "up", "down", "left", "right" }["udlr".IndexOf(c)] + "\nwait 1.2")));
    }

    /// <summary>
    /// From the main menu into a stage of an open chapter, both counted from one.
    /// </summary>
    public void OpenStage(int chapter, int stage)
    {
        Run("tap ScreenMainMenu.ButtonPlay\nwait 1\ncenter Chapter " + chapter + "\ntap ScreenChapterSelect.ButtonChapter Chapter " + chapter + "\nwait 1\ntap ScreenStageSelect.ButtonStage " + (stage - 1).ToString("00") + "\nwait 2");
        Assert.Same(ScreenManager.Instance.screenIngame, ScreenManager.Instance.currentScreen);
    }

    public void Dispose()
    {
        if (server != null)
        {
            server.Stop();
        }
        Directory.Delete(data, true);
        Assert.Empty(log.errors);
    }
}
