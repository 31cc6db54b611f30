// One test a job of ../shared/JOBS.md, played through the scenes that example/ builds, then the rules that the jobs rest on.
// The game's state is static: the tests of this one class run one after another.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

public class GameTests
{
    /// <summary>
    /// Each test starts from the menu with the static flags cleared and every record set to the
    /// empty string; Host.Start runs one frame, so the menu's Start has run before the test body.
    /// </summary>
    public GameTests()
    {
        GameController.isStarted = GameController.isFinished = Engine.quit = false;
        foreach (var difficulty in new[] { "Easy", "Normal", "Hard" })
            PlayerPrefs.SetString(difficulty, "");
        Host.Start();
    }

    /// <summary>
    /// Each command is one frame; a command the host rejects returns its message, which fails the
    /// assertion at once.
    /// </summary>
    static void Play(params string[] commands)
    {
        foreach (var command in commands)
            Assert.Null(Host.Command(command));
    }

    /// <summary>
    /// Read from prefs on each use, so it follows the field of the difficulty loaded.
    /// </summary>
    static int Width => PlayerPrefs.GetInt("countCellRow");
    static Cells Cell(int row, int col) => GameController.cellArray[row * Width + col];
    /// <summary>
    /// Turns an ID back into the "row col" form the host reads: with width 9, ID 11 gives "1 2".
    /// </summary>
    static string At(Cells c) => $"{c.ID / Width} {c.ID % Width}";
    static List<Cells> Mines => GameController.cellWithMines.Cast<Cells>().ToList();

    /// <summary>
    /// Row and column must each differ by at most one, so a corner has 3 neighbours and a cell in
    /// column 8 does not count column 0 of the next row, since |8 - 0| = 8.
    /// </summary>
    static IEnumerable<Cells> Around(Cells c) => GameController.cellArray.Where(n => n != c
        && Math.Abs(n.ID / Width - c.ID / Width) <= 1 && Math.Abs(n.ID % Width - c.ID % Width) <= 1);

    /// <summary>
    /// Each flag is a separate frame, so the game can react to every one.
    /// </summary>
    static void FlagEveryMine() => Mines.ForEach(mine => Play("flag " + At(mine)));

    [Fact]
    public void MenuStartStoresNoRecordAndHidesPanels()
    {
        // Records left empty by the constructor hold these defaults once the menu has started.
        Assert.Equal(new[] { "99:00", "99:10", "99:20" }, new[] { "Easy", "Normal", "Hard" }.Select(PlayerPrefs.GetString));
        Assert.False(Host.menu.Choose.activeSelf || Host.menu.Scores.activeSelf);
    }

    [Fact]
    public void ChooseDifficultyOpensItsPanelAndClosesScores()
    {
        Play("ShowScores", "ChooseDifficulty");
        Assert.True(Host.menu.Choose.activeSelf);
        Assert.False(Host.menu.Scores.activeSelf);
    }

    [Fact]
    public void ShowScoresShowsBestTimesAndBackHidesThem()
    {
        PlayerPrefs.SetString("Normal", "1:5");
        Play("ShowScores");
        // Empty records show the no-record text, while the stored "1:5" is shown as it is.
        Assert.Equal(new[] { "Рекорда нет", "1:5", "Рекорда нет" }, Host.menu.bestTime.Select(t => t.text));
        Play("BackScores");
        Assert.False(Host.menu.Scores.activeSelf);
    }

    [Fact]
    public void UnreadableRecordIsLoggedAndReset()
    {
        var log = new StringWriter();
        // The error is read from stderr, where the stub's Debug.LogError writes, so the stream is
        // swapped before the menu reads the record.
        Console.SetError(log);
        PlayerPrefs.SetString("Hard", "bad");
        Play("ShowScores");
        Assert.Contains("IndexOutOfRangeException", log.ToString());
        Assert.Equal("99:20", PlayerPrefs.GetString("Hard"));
    }

    [Theory]
    [InlineData("EasyGame", 81, 10, 8f)]
    [InlineData("NormalGame", 256, 40, 15f)]
    [InlineData("HardGame", 480, 99, 29f)]
    public void DifficultyLoadsItsFieldAndFrame(string button, int cells, int mines, float cameraX)
    {
        Play("ChooseDifficulty", button);
        // A null menu means the game scene replaced the menu scene.
        Assert.Null(Host.menu);
        Assert.Equal(cells, GameController.cellArray.Length);
        Assert.Equal(mines.ToString(), UIManager.countFlags.text);
        Assert.Equal(cameraX, Camera.main.transform.position.x);
        // Mines are laid only by the first opening, so they are counted after it.
        Play("open 0 0");
        Assert.Equal(mines, GameController.cellArray.Count(c => c.isMine));
    }

    [Fact]
    public void FieldLaysCellsInRowsAndCameraEasesTowardEighty()
    {
        Play("ChooseDifficulty", "EasyGame");
        var cell = Cell(1, 2);
        // With width 9, row 1 column 2 is ID 11, and its object is named after that ID.
        Assert.Equal((11, "Cell 11", 4f, -4f), (cell.ID, cell.gameObject.name, cell.transform.position.x, cell.transform.position.z));
        var angles = new List<double>();
        for (int frame = 0; frame < 3; frame++, Engine.Frame())
            angles.Add(2 * Math.Acos(Camera.main.transform.rotation.w) * 180 / Math.PI);
        Assert.True(0 < angles[0] && angles[0] < angles[1] && angles[1] < angles[2] && angles[2] < 80);
    }

    [Fact]
    public void HoverLightsClosedCellUntilPointerLeaves()
    {
        Play("ChooseDifficulty", "EasyGame");
        var hood = Cell(0, 0).hood.GetComponent<Renderer>();
        Engine.pointer = Cell(0, 0).gameObject;
        Engine.Frame();
        // Assert.Same checks that the hood holds the cell's own Light object, not an equal copy.
        Assert.Same(Cell(0, 0).Light, hood.material);
        Engine.pointer = Cell(0, 1).gameObject;
        Engine.Frame();
        Assert.Same(Cell(0, 0).Dark, hood.material);
    }

    [Fact]
    public void FirstClickLaysMinesElsewhereCountsThemAndStartsTimer()
    {
        Play("ChooseDifficulty", "EasyGame", "open 4 4");
        Assert.Equal(10, GameController.cellArray.Count(c => c.isMine));
        Assert.False(Cell(4, 4).isMine);
        Assert.Equal(Cells.Status.opened, Cell(4, 4).status);
        Assert.True(GameController.isStarted);
        // The timer's start must be within ten seconds of now, so it was set by the first click.
        Assert.InRange(DateTime.Now - UIManager.timeOfStart, TimeSpan.Zero, TimeSpan.FromSeconds(10));
        // Every safe cell's count must equal the mines among the neighbours that Around finds.
        Assert.All(GameController.cellArray.Where(c => !c.isMine), c => Assert.Equal(Around(c).Count(n => n.isMine), c.countMinesAround));
    }

    [Theory]
    [InlineData(0, 8, "3")]
    [InlineData(8, 0, "3")]
    public void FirstClickIsNeverAMineAndCountsOnlyItsNeighbours(int row, int col, string count)
    {
        Play("ChooseDifficulty", "EasyGame");
        // Set after the field loads but before the first click, so that click lays 80 mines on
        // every other cell; a corner then has 3 mined neighbours and the game must not end.
        PlayerPrefs.SetInt("countBomb", 80);
        Play($"open {row} {col}");
        Assert.Equal(count, Cell(row, col).mineAroundText.text);
        Assert.False(GameController.isFinished);
    }

    [Fact]
    public void OpeningSpreadsOverEmptyCellsAndStopsAtCounts()
    {
        Play("ChooseDifficulty", "EasyGame", "open 4 4");
        var expected = new SortedSet<int>();
        // Builds the expected opened set by a search from the clicked cell: each reached cell is
        // opened, and only a cell with no mines around passes the search on to its neighbours.
        for (var todo = new Stack<Cells>(new[] { Cell(4, 4) }); todo.Count > 0;)
        {
            var cell = todo.Pop();
            if (expected.Add(cell.ID) && cell.countMinesAround == 0)
                Around(cell).ToList().ForEach(todo.Push);
        }
        Assert.Equal(expected, GameController.cellArray.Where(c => c.status == Cells.Status.opened).Select(c => c.ID));
        Assert.All(expected, id => Assert.True(GameController.cellArray[id].mineAroundText.gameObject.activeInHierarchy));
        // Flagging an opened cell changes nothing: it stays opened and the counter stays at 10.
        Play("flag 4 4");
        Assert.Equal(Cells.Status.opened, Cell(4, 4).status);
        Assert.Equal("10", UIManager.countFlags.text);
    }

    [Fact]
    public void FlaggedCellStaysClosedWhileOpeningSpreads()
    {
        Play("ChooseDifficulty", "EasyGame", "flag 0 1");
        // With no mines, opening 0 0 opens all 81 cells but the flagged one, giving 80, and
        // opening the flagged cell afterwards leaves it flagged.
        PlayerPrefs.SetInt("countBomb", 0);
        Play("open 0 0", "open 0 1");
        Assert.Equal(80, GameController.cellArray.Count(c => c.status == Cells.Status.opened));
        Assert.Equal(Cells.Status.flagged, Cell(0, 1).status);
    }

    [Fact]
    public void RightClickSetsAndTakesOffFlagsWhileCounterAllows()
    {
        Play("ChooseDifficulty", "EasyGame", "flag 0 0");
        Assert.True(Cell(0, 0).flag.activeSelf);
        Assert.Equal("9", UIManager.countFlags.text);
        Play("flag 0 0");
        Assert.False(Cell(0, 0).flag.activeSelf);
        Assert.Equal("10", UIManager.countFlags.text);
        // Flags cells 0 0 to 0 8, 1 0 and 1 1; the first ten bring the counter to 0, so the
        // eleventh, at 1 1, is refused.
        Play(Enumerable.Range(0, 11).Select(i => $"flag {i / 9} {i % 9}").ToArray());
        Assert.Equal(Cells.Status.closed, Cell(1, 1).status);
        Assert.Equal("0", UIManager.countFlags.text);
    }

    [Fact]
    public void FlaggingEveryMineWinsAndTheRecordShowsInScores()
    {
        Play("ChooseDifficulty", "EasyGame", "open 4 4");
        // Moving the start 65 seconds back makes the win time 1 minute 5 seconds, written "1:5"
        // without padding.
        UIManager.timeOfStart = DateTime.Now.AddSeconds(-65);
        FlagEveryMine();
        Assert.True(Host.ui.Panel.activeSelf);
        Assert.Equal(("Вы выиграли", "Время: 1:5"), (UIManager.titleText.text, UIManager.timeSpended.text));
        Play("MainMenu", "ShowScores");
        Assert.Equal("1:5", Host.menu.bestTime[0].text);
    }

    [Theory]
    [InlineData("1:30", "1:30")]
    [InlineData("2:30", "2:0")]
    public void RecordIsKeptOnlyWhenTheTimeBeatsIt(string stored, string kept)
    {
        Play("ChooseDifficulty", "EasyGame", "open 4 4");
        // Stored after the field loads, and the start moved 120 seconds back, so the win time is
        // "2:0": it replaces 2:30 but leaves 1:30.
        PlayerPrefs.SetString("Easy", stored);
        UIManager.timeOfStart = DateTime.Now.AddSeconds(-120);
        FlagEveryMine();
        Assert.Equal(kept, PlayerPrefs.GetString("Easy"));
    }

    [Fact]
    public void OpeningAMineLosesShowsEveryMineAndEndsClicks()
    {
        Play("ChooseDifficulty", "EasyGame", "open 4 4");
        Play("flag " + At(Mines[1]), "open " + At(Mines[0]));
        Assert.Equal("Вы проиграли", UIManager.titleText.text);
        // Every mine shows its bomb and no flag, including Mines[1], which was flagged before the
        // loss.
        Assert.All(Mines, mine => Assert.True(mine.bomb.activeInHierarchy && !mine.flag.activeInHierarchy));
        var closed = GameController.cellArray.First(c => c.status == Cells.Status.closed);
        // After a loss a closed cell ignores both buttons.
        Play("open " + At(closed), "flag " + At(closed));
        Assert.Equal(Cells.Status.closed, closed.status);
    }

    [Fact]
    public void TimerShowsSecondsAndLosesAtAThousand()
    {
        Play("ChooseDifficulty", "EasyGame", "open 4 4");
        // At 999.5 seconds the display shows whole seconds, 999, and the game goes on; at 1000 it
        // is lost.
        UIManager.timeOfStart = DateTime.Now.AddSeconds(-999.5);
        Engine.Frame();
        Assert.Equal("999", Host.ui.seconds.text);
        Assert.False(Host.ui.Panel.activeSelf);
        UIManager.timeOfStart = DateTime.Now.AddSeconds(-1000);
        Engine.Frame();
        Assert.Equal("Вы проиграли", UIManager.titleText.text);
        Assert.True(Host.ui.Panel.activeSelf);
    }

    [Fact]
    public void ResetStartsANewGameOnTheSameField()
    {
        // Normal is used so the check can tell a reset on the same 256-cell field apart from a
        // fall back to Easy.
        Play("ChooseDifficulty", "NormalGame", "open 4 4");
        Play("open " + At(Mines[0]), "Reset");
        Assert.Equal(256, GameController.cellArray.Length);
        Assert.All(GameController.cellArray, c => Assert.Equal(Cells.Status.closed, c.status));
        Assert.False(GameController.isStarted || GameController.isFinished || Host.ui.Panel.activeSelf);
        Assert.Equal("40", UIManager.countFlags.text);
    }

    [Fact]
    public void QuitEndsTheProgram()
    {
        // In the stub, Quit only sets Engine.quit.
        Play("Quit");
        Assert.True(Engine.quit);
    }
}
