/*
 * Manages a group of TsumCells for one character array. Init stores the data, and LoadCells
 * creates one cell per character through createEvent under this transform. Refresh re-initialises
 * existing cells by index against data.characters, so it expects the list and the array to line
 * up. Recycle passes each cell to recycleTsumEvent and empties the list. Init must come before
 * LoadCells.
 */
using System;
using System.Collections.Generic;
using DG.Tweening;
using GameEnums;
using UnityEngine;

public class TsumCellFrameData
{
    public Character[] characters;
    public Func<Transform, TsumCell> createEvent;
    public Action<TsumCell, Character> selectTsumEvent;
    public Action<TsumCell> recycleTsumEvent;
}
public class TsumCellFrame : MonoBehaviour
{
    private List<TsumCell> tsumCells = new List<TsumCell>();

    private TsumCellFrameData data;
    public void Init(TsumCellFrameData tsumCellFrameData)
    {
        data = tsumCellFrameData;
    }

    /// <summary>
    /// 載入項目
    /// </summary>
    public void LoadCells()
    {
        for (int i = 0; i < data.characters.Length; i++)
        {
            var tsumCell = data.createEvent(this.transform);
            tsumCell.Init(data.characters[i], data.selectTsumEvent); 
            tsumCells.Add(tsumCell);
        }
    }

    public void Refresh()
    {
        for(int i = 0; i < tsumCells.Count; i++)
        {
            tsumCells[i].Init(data.characters[i], data.selectTsumEvent);
        }
    }


    /// <summary>
    /// 回收項目
    /// </summary>
    public void Recycle()
    {
        // The list is cleared after handing cells back, so a later LoadCells starts with no cells.
        tsumCells.ForEach(x => { data.recycleTsumEvent?.Invoke(x); });
        tsumCells.Clear();
    }
}
