/*
 * Drives the in-game interface. Start copies the inspector objects into static Text and Image
 * fields so that static methods called from Cells can update them, and sets the flag counter and
 * the unflagged-mine count to the mine total. Update runs the timer once the game has started.
 * GameOver shows the result panel and stores best times per difficulty, and Reset clears state
 * before reloading the board scene.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using System;

public class UIManager : MonoBehaviour
{

    public GameObject TitleText;
    public GameObject TimeSpended;
    public GameObject CountFlags;
    public GameObject Panel;

    public static Text titleText;
    public static Text timeSpended;
    /// <summary>
    /// Its text is the remaining-flag count itself; TakeFlag and Cells parse and rewrite it.
    /// </summary>
    public static Text countFlags;

    public static Image panel;

    public Text seconds;
    public static DateTime timeOfStart;
    public static TimeSpan timeTimer;
    private string timeString;
    private int timeSeconds;

    private int countBomb;

    void Start()
    {
        Panel.SetActive(false);
        titleText = TitleText.GetComponent<Text>();
        timeSpended = TimeSpended.GetComponent<Text>();
        countFlags = CountFlags.GetComponent<Text>();
        panel = Panel.GetComponent<Image>();
        countBomb = PlayerPrefs.GetInt("countBomb");
        PlayerPrefs.SetInt("unmarkedBomb", countBomb);
        countFlags.text = countBomb.ToString();
    }

    void Update()
    {
        if (!GameController.isFinished && GameController.isStarted)
        {
            timeTimer = DateTime.Now - timeOfStart;
            // Whole seconds since the first click; at 1000 the game ends as a loss.
            timeSeconds = (timeTimer.Minutes * 60 + timeTimer.Seconds);
            if(timeSeconds < 1000) seconds.text = timeSeconds.ToString();
            else
            {
                GameController.isFinished = true;
                GameOver(false);
            }
        }
    }
    
    public static bool TakeFlag()//вычитает флажок
    {
        int flags = int.Parse(countFlags.text);
        if (flags == 0) return false;
        flags--;
        countFlags.text = flags.ToString();
        return true;
    }
    public void Reset()// перезагрузка уровня и сброс статусов
    {
        // Static fields keep their values across scene loads, so isStarted and isFinished must be
        // cleared here, or the next board would start finished.
        foreach (var cell in GameController.cellArray)
        {
            cell.status = Cells.Status.closed;
            cell.isMine = false;
        }
        GameController.isFinished = false;
        GameController.isStarted = false;
        PlayerPrefs.SetInt("unmarkedBomb", countBomb);
        SceneManager.LoadScene(1);
    }

    public void MainMenu()// перезагрузка на главное меню
    {
        Reset();
        SceneManager.LoadScene(0);
    }
    
    public static void GameOver(bool areYouWin) // окончание игры
    {
        if (areYouWin)
        {
            titleText.text = "Вы выиграли";
            timeSpended.text = string.Format("Время: {0}:{1}", timeTimer.Minutes, timeTimer.Seconds);
            var countCellRow = PlayerPrefs.GetInt("countCellRow");
            // The board width selects the difficulty key under which the best time is kept.
            if (countCellRow == 9)  SaveIfBest("Easy");
            else if (countCellRow == 16)  SaveIfBest("Normal");
            else if (countCellRow == 30)  SaveIfBest("Hard");
        }
        else
        {
            titleText.text = "Вы проиграли";
        }
        panel.gameObject.SetActive(true);
    }

    private static void SaveIfBest(string Diff)
    {
        try
        {
            // Stored times are minutes:seconds, and a new time replaces the stored one on fewer
            // minutes, or on equal minutes and fewer seconds. For example, 2:5 beats 2:10 but not
            // 1:59.
            string[] bestScore = PlayerPrefs.GetString(Diff).Split(new char[] { ':' });

            int minutes = int.Parse(bestScore[0]);
            int seconds = int.Parse(bestScore[1]);

            if (timeTimer.Minutes < minutes)
                PlayerPrefs.SetString(Diff, string.Format("{0}:{1}", timeTimer.Minutes, timeTimer.Seconds));
            else
            {
                if(timeTimer.Minutes == minutes && timeTimer.Seconds < seconds)
                   PlayerPrefs.SetString(Diff, string.Format("{0}:{1}", timeTimer.Minutes, timeTimer.Seconds));
            }     
        }
        catch (Exception exc)
        {
            Debug.LogError(exc);
        }
    }
}
