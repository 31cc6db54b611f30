/*
 * Fits the platform and main camera to the board width read from PlayerPrefs, with one fixed
 * placement for each of the row widths 9, 16 and 30. Any other width leaves them as they are in
 * the scene.
 */
using UnityEngine;

public class ChangeFrameSize : MonoBehaviour
{
    public GameObject Platform;
    private int countCellRow;

    void Start()
    {
        countCellRow = PlayerPrefs.GetInt("countCellRow");
        if (countCellRow == 9)
        {
            Platform.transform.position = new Vector3(8f, 1f, -10f);
            Platform.transform.localScale = new Vector3(450, 300, 300);
            Camera.main.transform.position = new Vector3(8f, 22f, -15.5f);
        }
        else if (countCellRow == 16)
        {
            Platform.transform.position = new Vector3(15f, 1f, -17f);
            Platform.transform.localScale = new Vector3(700, 600, 600);
            Camera.main.transform.position = new Vector3(15f, 27f, -23.5f);
        }
        else if (countCellRow == 30)
        {
            Platform.transform.position = new Vector3(29f, 1f, -31f);
            Platform.transform.localScale = new Vector3(1300, 1200, 600);
            Camera.main.transform.position = new Vector3(29f, 43f, -24f);
        }
    }
}
