/*
 * Holds one board cell's state and reactions to the mouse, with cells linked through
 * GameController's static array and neighbours found by index arithmetic on the row width from
 * PlayerPrefs. The first left click places mines away from the clicked cell, has every cell
 * compute its neighbours and mine count, and then opens that cell. Later left clicks open cells,
 * flood-filling from cells with no adjacent mines. Right clicks toggle flags and track unflagged
 * mines in PlayerPrefs, so flagging the last one wins.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using System.Collections.Generic;

public class Cells : MonoBehaviour
{
    public bool isMine;
    public TextMesh mineAroundText;
    public Material Dark;
    public Material Light;
    public int ID;
    public int countMinesAround = 0;
    public GameObject flag;
    public GameObject bomb;
    public GameObject hood;
    private Renderer rend;
    /// <summary>
    /// Goes from closed to flagged and back by right click, and to opened by left click, which is
    /// final.
    /// </summary>
    public Status status;

    /// <summary>
    /// Filled once per game by AroundCells; stays empty for mine cells.
    /// </summary>
    public List<Cells> cellsAround = new List<Cells>();
    public Cells cellTop;
    public Cells cellBot;
    public Cells cellLeft;
    public Cells cellRight;
    public Cells cellTopLeft;
    public Cells cellTopRight;
    public Cells cellBotLeft;
    public Cells cellBotRight;

    private int countCellRow;

    public enum Status 
    { 
        closed,
        flagged,
        opened
    }
    
    bool isInRange(int length, int id)
    {
        if(id < 0 || id >= length) return false;  
        return true;  
    }

    void Awake()
    {
        flag.SetActive(false);
        mineAroundText.gameObject.SetActive(false);
        bomb.SetActive(false);
    }
    
    void Start()
    {
    	status = Status.closed;
        rend = hood.GetComponent<Renderer>();
        countCellRow = PlayerPrefs.GetInt("countCellRow");
        gameObject.name = "Cell "+ID;
    }
    
    /// <summary>
    /// Neighbours are found by index: top and bottom are ID minus or plus countCellRow, left-side
    /// ones are skipped when ID % countCellRow is 0, and right-side ones when (ID+1) % countCellRow
    /// is 0. With rows of 9, cell 9 starts row two and gets top 0, bottom 18, right 10 and
    /// diagonals 1 and 19.
    /// </summary>
    void AroundCells()
    {
        if(!isMine)
        {
            #region
            int len = GameController.cellArray.Length;
            if(isInRange(len, ID-countCellRow))
            {
                cellTop = GameController.cellArray[ID-countCellRow];
                cellsAround.Add(cellTop);
            }
                
            if(isInRange(len, ID+countCellRow))
            {
                cellBot = GameController.cellArray[ID+countCellRow];
                cellsAround.Add(cellBot);
            }

            if(isInRange(len, ID+1) && (ID+1) % countCellRow != 0)
            {
                cellRight = GameController.cellArray[ID+1];
                cellsAround.Add(cellRight); 
            }

            if(isInRange(len, ID-1) && (ID) % countCellRow != 0)
            {
                cellLeft = GameController.cellArray[ID-1];
                cellsAround.Add(cellLeft);
            }

            if(isInRange(len, ID-countCellRow-1) && (ID) % countCellRow != 0)
            {
                cellTopLeft = GameController.cellArray[ID-countCellRow-1];
                cellsAround.Add(cellTopLeft);
            }

            if(isInRange(len, ID+countCellRow-1) && (ID) % countCellRow != 0)
            {
                cellBotLeft = GameController.cellArray[ID+countCellRow-1];
                cellsAround.Add(cellBotLeft);
            }

            if(isInRange(len, ID-countCellRow+1) && (ID+1) % countCellRow != 0)
            {
                cellTopRight = GameController.cellArray[ID-countCellRow+1];
                cellsAround.Add(cellTopRight);
            }

            if(isInRange(len, ID+countCellRow+1) && (ID+1) % countCellRow != 0)
            {
                cellBotRight = GameController.cellArray[ID+countCellRow+1];
                cellsAround.Add(cellBotRight); 
            }
            #endregion
            
            foreach (var cell in cellsAround)
            {
                if(cell.isMine)
                    countMinesAround++;
            }
            // A zero count leaves the text empty, which Opened reads as the signal to open the
            // neighbours too.
            mineAroundText.text = countMinesAround.ToString();
            if(countMinesAround <= 0)
                mineAroundText.text = string.Empty;
            
        }
        else mineAroundText.text = "b";
    }
    
    /// <summary>
    /// Only unopened cells react while the game runs; GetMouseButtonDown is true just in the frame
    /// of the press, so each click acts once.
    /// </summary>
    public void OnMouseOver()
    {
        if(status != Status.opened && GameController.isFinished == false)
        {
            rend.material = Light;

            if (Input.GetMouseButtonDown(1))
                Flagged();

            if (Input.GetMouseButtonDown(0))
                Opened();
        }
    }
    
    private void OnMouseExit()
    {
        if(status != Status.opened && GameController.isFinished == false)
            rend.material = Dark;
    }
    
    void Flagged()
    {
        if(status == Status.closed)
        {
            // TakeFlag refuses at zero, so placed flags never outnumber mines.
            if(UIManager.TakeFlag())
            {
                status = Status.flagged;
                flag.SetActive(true);
                if (isMine)
                {
                    int unmarkedBomb = PlayerPrefs.GetInt("unmarkedBomb");
                    unmarkedBomb--;
                    PlayerPrefs.SetInt("unmarkedBomb", unmarkedBomb);
                    // Only flags on mines lower the count, so zero means every mine is flagged and
                    // the game is won.
                    if (unmarkedBomb == 0)
                    {
                        GameController.isFinished = true;
                        UIManager.GameOver(true);
                    }
                }
            }
        }
        else if(status == Status.flagged)
        {
            UIManager.countFlags.text = (int.Parse(UIManager.countFlags.text)+1).ToString();
            status = Status.closed;
            if(isMine)
            {
                int unmarkedBomb = PlayerPrefs.GetInt("unmarkedBomb");
                unmarkedBomb++;
                PlayerPrefs.SetInt("unmarkedBomb", unmarkedBomb);
            }
            flag.SetActive(false);
        }
    }
    
    /// <summary>
    /// Status is set before recursing, so neighbours cannot reopen this cell and the flood fill
    /// ends; flagged cells are left shut.
    /// </summary>
    void Opened()
    {
        if(GameController.isStarted == true)
        {
            if(status == Status.closed){
                status = Status.opened;
                if(!isMine)
                {
                    Destroy(hood);
                    mineAroundText.gameObject.SetActive(true);
                    if(mineAroundText.text == string.Empty)
                    {
                        foreach (var cell in cellsAround)
                        {
                            cell.Opened();
                        }
                    }
                }
                else
                {
                    Destroy(hood);
                    bomb.SetActive(true);
                    GameController.isFinished = true;
                    UIManager.GameOver(false);
                    // A loss reveals every mine and removes its flag.
                    foreach (var cell in GameController.cellWithMines)
                    {
                        Cells cellWithMine = (Cells)cell;
                        Destroy(cellWithMine.flag);
                        Destroy(cellWithMine.hood);
                        cellWithMine.bomb.SetActive(true);
                    }
                }
            }
        }
        else
        {
            // On the first click the clicked cell is kept free of mines and neighbours are counted
            // once mines exist. The repeat call then takes the normal branch, because isStarted is
            // now true.
            GameController.RandomMines(ID);
            foreach(var cell in GameController.cellArray)
            {
                cell.AroundCells();
            }
            GameController.isStarted = true;
            UIManager.timeOfStart = DateTime.Now;
            Opened();
        }
    }
}
