using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using System;

public class MenuManager : MonoBehaviour
{
    public GameObject Choose;
    public GameObject Scores;
    public GameObject ErrorLog;
    public GameObject ScoresText;
    public Text[] bestTime;

    /// <summary>
    /// Records are stored as "minutes:seconds" strings, one per difficulty. A missing or unreadable
    /// record resets all three to placeholders.
    /// </summary>
    void Start()
    {
        try
        {
            string Easy = PlayerPrefs.GetString("Easy");
            string Normal = PlayerPrefs.GetString("Normal");
            string Hard = PlayerPrefs.GetString("Hard");
            if (Easy == string.Empty || Normal == string.Empty || Hard == string.Empty)
                RecordNotSupported();
        }
        catch{
            RecordNotSupported();
        }
        Choose.SetActive(false);
        Scores.SetActive(false);
    }

    public void ChooseDifficulty()
    {
        Scores.SetActive(false);
        Choose.SetActive(true);
    }

    public void ShowScores() // нажатие на кнопку "Рекорды"
    {
        Choose.SetActive(false);
        ErrorLog.SetActive(false);
        Score();
        Scores.SetActive(true);
    }

    public void BackScores() // нажатие на кнопку "Назад"
    {
        Scores.SetActive(false);
    }

    /// <summary>
    /// Settings reach scene 1 through PlayerPrefs: total cells, row width and mine count. Here 9 x
    /// 9 = 81.
    /// </summary>
    public void EasyGame() // нажатие на кнопку Лёгкий
    {
        PlayerPrefs.SetInt("countCellAll", 81);
        PlayerPrefs.SetInt("countCellRow", 9);
        PlayerPrefs.SetInt("countBomb", 10);
        SceneManager.LoadScene(1);
    }

    public void NormalGame() // нажатие на кнопку Средний
    {
        PlayerPrefs.SetInt("countCellAll", 256);
        PlayerPrefs.SetInt("countCellRow", 16);
        PlayerPrefs.SetInt("countBomb", 40);
        SceneManager.LoadScene(1);
    }

    public void HardGame() // нажатие на кнопку Тяжёлый
    {
        PlayerPrefs.SetInt("countCellAll", 480);
        PlayerPrefs.SetInt("countCellRow", 30);
        PlayerPrefs.SetInt("countBomb", 99);
        SceneManager.LoadScene(1);
    }

    void Quit() // нажатие на кнопку Выход в главном меню
    {
        Application.Quit();
    }

    /// <summary>
    /// A minute value of "99" marks a placeholder, shown as no record. Any failure while reading
    /// logs the error and resets all records.
    /// </summary>
    public void Score()
    {
        try
        {
            string[] bestScore = PlayerPrefs.GetString("Easy").Split(new char[] { ':' });
            if(bestScore[0] == "99")
                bestTime[0].text = "Рекорда нет";
            else
                bestTime[0].text = string.Format("{0}:{1}", bestScore[0], bestScore[1]);

            bestScore = PlayerPrefs.GetString("Normal").Split(new char[] { ':' });
            if (bestScore[0] == "99")
                bestTime[1].text = "Рекорда нет";
            else
                bestTime[1].text = string.Format("{0}:{1}", bestScore[0], bestScore[1]);

            bestScore = PlayerPrefs.GetString("Hard").Split(new char[] { ':' });
            if (bestScore[0] == "99")
                bestTime[2].text = "Рекорда нет";
            else
                bestTime[2].text = string.Format("{0}:{1}", bestScore[0], bestScore[1]);
        }
        catch (Exception exc)
        {
            Debug.LogError(exc);
            RecordNotSupported();
        }
    }

    /// <summary>
    /// Placeholder records use 99 minutes. SaveIfBest compares minutes first, so any win under 99
    /// minutes replaces them.
    /// </summary>
    public static void RecordNotSupported()
    {
        PlayerPrefs.SetString("Easy", "99:00");
        PlayerPrefs.SetString("Normal", "99:10");
        PlayerPrefs.SetString("Hard", "99:20");
    }

}
