/*
 * Builds the board at scene start from PlayerPrefs, holds the cells and game flags in static
 * fields shared with Cells and UIManager, and places mines on the first click.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;

public class GameController : MonoBehaviour
{
    Quaternion cameraRotation;

    public GameObject ClosedCell;
    Vector3 coord;
    Random rand;

    public static bool isStarted;
    public static bool isFinished;
    public static Cells[] cellArray;
    public static ArrayList cellWithMines;
    public static ArrayList cellWithoutMines;
   
    void Start()
    {
        coord = new Vector3(0f, 0, 0f);
        cameraRotation = Quaternion.Euler(80, 0, 0);
        GameField(PlayerPrefs.GetInt("countCellAll"), PlayerPrefs.GetInt("countCellRow"));
    }

    void Update()
    {
        Camera.main.transform.rotation = Quaternion.Slerp(transform.rotation, cameraRotation, 0.06f);
    }
    
    public void GameField(int countCellAll, int countCellRow)
    {
        cellArray = new Cells[countCellAll];
        // Rows start where i is a multiple of countCellRow: z drops by 2 and x resets, so with
        // rows of 9, cell 9 sits at z -4. Array index equals ID, which the neighbour lookups rely
        // on.
        for (int i = 0; i < countCellAll; i++)
        {
            if (i%countCellRow == 0)
            {
                coord.z -= 2f;
                coord.x = 0f;
            }
            GameObject ClosedCellTmp = Instantiate(ClosedCell, coord, ClosedCell.transform.rotation);
            cellArray[i] = ClosedCellTmp.GetComponent<Cells>();
            cellArray[i].ID = i;
            coord.x += 2f;
        }
    }
    
    public static void RandomMines(int ID)
    {
        cellWithoutMines = new ArrayList(cellArray);
        // Index ID is the clicked cell; removing each pick keeps mines from repeating.
        cellWithoutMines.RemoveAt(ID);
        cellWithMines = new ArrayList();
        var countBomb = PlayerPrefs.GetInt("countBomb");

        for (int i = 0; i < countBomb; i++)
        {
            Cells cell = (Cells)cellWithoutMines[Random.Range(0, cellWithoutMines.Count)];
            cell.isMine = true;
            cellWithMines.Add(cell);
            cellWithoutMines.Remove(cell);
        }
    }
}
