/*
 * Holds per-id sprites and skill animations set in the inspector, and serves them by id from a
 * dictionary that Awake builds. TryGetValue can be used only after Awake has run, because the
 * dictionary is null until then.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Serializable so the tsumAssetDatas entries appear and save in the inspector.
/// </summary>
[System.Serializable]
public class TsumAssetData
{
    public int id;
    public Sprite sprite;
    public Sprite halo;
    public Sprite outline;
    public Sprite shape;
    public Sprite bigSprite;    
    public TsumSkillAnimation tsumSkillAnimation;
}

public class TsumAssetManager : MonoSingleton<TsumAssetManager>
{
    [SerializeField] private TsumAssetData[] tsumAssetDatas;

    private Dictionary<int, TsumAssetData> tsumAssetDictionary;

    public bool TryGetValue(int id, out TsumAssetData tsumAssetData)
    {
        return tsumAssetDictionary.TryGetValue(id, out tsumAssetData);
    }

    protected override void Awake()
    {
        base.Awake();
        tsumAssetDictionary = new Dictionary<int, TsumAssetData>();
        LoadToDictionary();
    }

    private void LoadToDictionary()
    {
        for (int i = 0; i < tsumAssetDatas.Length; i++)
        {
            // Dictionary.Add throws on a repeated key, so each id in tsumAssetDatas must be
            // unique.
            tsumAssetDictionary.Add(tsumAssetDatas[i].id, tsumAssetDatas[i]);
        }
    }
}
