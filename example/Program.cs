// Plays Unity's part: builds the two scenes as the scripts' fields imply, runs a frame a command
// (a button's method by name, or "open ROW COL" / "flag ROW COL": the pointer on a cell and the left or right button), prints the scene.
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public static class Host
{
    /// <summary>
    /// Build clears both and then sets one, so after a scene loads exactly one is non-null;
    /// Command, Panel and Show pick the scene by which one is set.
    /// </summary>
    public static MenuManager menu;
    public static UIManager ui;

    public static void Main()
    {
        Start();
        Console.WriteLine(Show());
        // Stops once a command's frame has called Application.Quit, or at the end of input; a
        // rejected command prints its message in place of the scene.
        for (string line; !Engine.quit && (line = Console.ReadLine()) != null;)
            Console.WriteLine(Command(line) ?? Show());
    }

    /// <summary>
    /// Registers Build with the engine and asks for scene 0; the scene is only built when Frame
    /// starts, and that same frame sends Awake and Start, so menu is ready before the first prompt
    /// or test.
    /// </summary>
    public static void Start()
    {
        Engine.scenes = Build;
        SceneManager.LoadScene(0);
        Engine.Frame();
    }

    // Runs the command in one frame; gives a message, and runs nothing, for a command it doesn't know.
    public static string Command(string line)
    {
        var words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
        GameObject cell = null;
        // Both coordinates must parse as integers, so "open 2" or "open a b" fall through and are
        // reported as unknown, as is any cell command while the menu is loaded.
        if (ui != null && words.Length == 3 && words[0] is "open" or "flag"
            && int.TryParse(words[1], out var row) && int.TryParse(words[2], out var col))
        {
            // With a width of 9, "open 1 2" gives index 1*9+2 = 11; a column past the width is
            // refused instead of wrapping into the next row, and the last test catches rows past
            // the end.
            int width = PlayerPrefs.GetInt("countCellRow");
            if (row < 0 || col < 0 || col >= width || row * width + col >= GameController.cellArray.Length)
                return "no such cell";
            cell = GameController.cellArray[row * width + col].gameObject;
        }
        else if (words.Length == 1 && Panel(words[0]) is GameObject panel && panel.activeInHierarchy)
            Engine.Send(menu ?? (Component)ui, words[0]);
        else
            return "unknown command: " + line;
        // A cell command points at the cell and presses button 0 to open or 1 to flag; a button
        // command clears the pointer and presses nothing, so a cell hovered before gets
        // OnMouseExit in this frame.
        Engine.pointer = cell;
        Engine.button = cell == null ? -1 : words[0] == "open" ? 0 : 1;
        // A button's method has already run through Send, so a scene it asked for is built at the
        // start of this frame.
        Engine.Frame();
        return null;
    }

    // Where a button lies: it can be pressed only while that is shown.
    static GameObject Panel(string button) => menu != null
        ? button switch
        {
            "ChooseDifficulty" or "ShowScores" or "Quit" => menu.gameObject,
            "EasyGame" or "NormalGame" or "HardGame" => menu.Choose,
            "BackScores" => menu.Scores,
            _ => null
        }
        : button is "Reset" or "MainMenu" ? ui.Panel : null;

    /// <summary>
    /// Renders the loaded scene as text: for the menu, which panels are open and each score label's
    /// name and text; for the game, the counters, a column header and one line per row.
    /// </summary>
    public static string Show()
    {
        if (menu != null)
            return "Menu. Choose: " + (menu.Choose.activeSelf ? "open" : "closed") + ", Scores: " + (menu.Scores.activeSelf
                ? "open. " + string.Join(", ", menu.bestTime.Select(t => t.gameObject.name + " " + t.text)) : "closed");
        int width = PlayerPrefs.GetInt("countCellRow");
        // Cells are stored row by row, so chunks of width marks are the rows, each led by its row
        // number padded to two places; the header gives each column's last digit.
        var field = GameController.cellArray.Select(Mark).Chunk(width).Select((marks, row) => $"{row,2} " + string.Join(" ", marks));
        var text = $"Flags {UIManager.countFlags.text}  Time {ui.seconds.text}\n   "
            + string.Join(" ", Enumerable.Range(0, width).Select(col => col % 10)) + "\n" + string.Join("\n", field);
        // The end panel's title and time are appended only while that panel is shown.
        return ui.Panel.activeSelf ? text + $"\n{UIManager.titleText.text}. {UIManager.timeSpended.text}" : text;
    }

    // # closed, + lit under the pointer, F flagged, * a shown bomb, . opened and empty, else the count.
    static char Mark(Cells c) => c.bomb.activeInHierarchy ? '*' : c.flag.activeInHierarchy ? 'F'
        : c.hood.activeInHierarchy ? (c.hood.GetComponent<Renderer>().material == c.Light ? '+' : '#')
        : c.mineAroundText.text == "" ? '.' : c.mineAroundText.text[0];

    /// <summary>
    /// Every part is a child, so it counts as active only while its parent chain is active and
    /// reaches a root.
    /// </summary>
    static GameObject Part(string name, GameObject parent)
    {
        var part = new GameObject(name);
        part.transform.parent = parent.transform;
        return part;
    }

    static Text Label(string name, GameObject parent, string text = "")
    {
        var label = Part(name, parent).AddComponent<Text>();
        label.text = text;
        return label;
    }

    /// <summary>
    /// Scene 0 is the menu and any other index the game field; objects are made new on each load,
    /// so only static fields and prefs carry over between scenes.
    /// </summary>
    static GameObject[] Build(int scene)
    {
        var canvas = new GameObject("Canvas");
        menu = null;
        ui = null;
        if (scene == 0)
        {
            menu = canvas.AddComponent<MenuManager>();
            menu.Choose = Part("Choose", canvas);
            menu.Scores = Part("Scores", canvas);
            menu.ErrorLog = Part("ErrorLog", menu.Scores);
            menu.ScoresText = Part("ScoresText", menu.Scores);
            // The labels are in the order Easy, Normal, Hard, which Show and the tests read by
            // index.
            menu.bestTime = new[] { "Easy", "Normal", "Hard" }.Select(name => Label(name, menu.Scores)).ToArray();
            return new[] { canvas };
        }
        ui = canvas.AddComponent<UIManager>();
        ui.CountFlags = Label("CountFlags", canvas).gameObject;
        ui.seconds = Label("Seconds", canvas, "0");
        ui.Panel = Part("Panel", canvas);
        ui.Panel.AddComponent<Image>();
        ui.TitleText = Label("TitleText", ui.Panel).gameObject;
        ui.TimeSpended = Label("TimeSpended", ui.Panel).gameObject;

        var prefab = new GameObject("ClosedCell"); // not a root: outside the scene
        var cell = prefab.AddComponent<Cells>();
        cell.Dark = new Material { name = "Dark" };
        cell.Light = new Material { name = "Light" };
        cell.hood = Part("Hood", prefab);
        // The hood starts with Dark; Mark shows '+' only while its material is the Light object
        // itself, compared by reference.
        cell.hood.AddComponent<Renderer>().material = cell.Dark;
        cell.flag = Part("Flag", prefab);
        cell.bomb = Part("Bomb", prefab);
        cell.mineAroundText = Part("Text", prefab).AddComponent<TextMesh>();

        var camera = new GameObject("Main Camera");
        camera.AddComponent<Camera>();
        // This is the only Camera built, so Camera.main finds it.
        camera.AddComponent<GameController>().ClosedCell = prefab;
        var frame = new GameObject("Frame");
        frame.AddComponent<ChangeFrameSize>().Platform = Part("Platform", frame);
        return new[] { camera, frame, canvas };
    }
}
