/*
 * Draws a random character ID for a box from weighted drop rates in the Config/characters_store
 * JSON resource, loaded when the static instance is created. Each rate row holds a character ID
 * and its weight. Characters whose skill is at the maximum, as reported by CharacterCollection,
 * are left out of both the weight total and the pick.
 */
using SimpleJSON;
using System.Collections.Generic;
using UnityEngine;

public class CharacterStoreDatabase
{
    #region 单例类设置
    /// <summary>
    ///用于单例模式访问内部实例
    /// </summary>
    public static CharacterStoreDatabase Instance { get { return instance; } }
    #endregion


    private float[,] NormalBoxRates { get; set; }//每个角色开出来的几率


    private CharacterStoreDatabase()
    {
        LoadConfig();
    }

    private void LoadConfig()
    {
        var boxNode = JSON.Parse(Resources.Load<TextAsset>("Config/characters_store").text)["normal_box"];
        var dropRates = boxNode["drop_rates"].AsArray;
        // The column count comes from the first row; column 0 holds the character ID and column 1
        // its weight.
        NormalBoxRates = new float[dropRates.Count, dropRates[0].Count];
        for (int i = 0; i < dropRates.Count; i++)
        {
            var row = dropRates[i].AsArray;
            for (int j = 0; j < row.Count; j++)
            {
                NormalBoxRates[i, j] = row[j];
            }
        }
    }

    public int GetRandomCharacter(BoxType boxType)
    {
        var skillsMaxCharacters = CharacterCollection.Instance.GetSkillsMaxCharacters();
        switch (boxType)
        {
        case BoxType.Normal:
            return RandomOneCharacter(NormalBoxRates, skillsMaxCharacters);
        default:
            // Other box types give 0.
            return 0;
        }
    }

    private int RandomOneCharacter(float[,] charactersRates, List<Character> skillsMaxCharacters)
    {
        var notAcquisitionCharacter = ConvertCharactersToIds(skillsMaxCharacters);//技能已满级的角色IDs

        //计算概率总和
        float probabilitySum = 0;
        for (int i = 0; i < charactersRates.GetLength(0); i++)
        {
            //过滤技能已满级的角色
            if (!notAcquisitionCharacter.Contains((int)charactersRates[i, 0]))
            {
                probabilitySum += charactersRates[i, 1];
            }
        }
        //获取一个随机的概率数值
        float randomNum = Random.Range(0, probabilitySum);
        //计算出掉落的Index
        float sum = 0;
        int index = 0;
        // Example: rows (1, 50), (2, 30) and (3, 20) with character 2 excluded give a sum of 70; a
        // draw of 55 passes row 1 at 50 and stops at row 3 at 70, returning 3.
        for (int i = 0; i < charactersRates.GetLength(0); i++)
        {
            //过滤技能已满级的角色
            if (!notAcquisitionCharacter.Contains((int)charactersRates[i, 0]))
            {
                sum += charactersRates[i, 1];
                // Index tracks the last eligible row, so a draw equal to the sum, which
                // Random.Range with float bounds can return, still lands on that row. If every row
                // is excluded, index stays 0 and row 0's ID is returned.
                index = i;
                if (randomNum < sum)
                {
                    break;
                }

            }
        }
        return (int)charactersRates[index, 0];
    }

    private List<int> ConvertCharactersToIds(List<Character> skillsMaxCharacters)
    {
        var IDs = new List<int>();
        foreach (var c in skillsMaxCharacters)
        {
            IDs.Add(c.ID);
        }
        return IDs;
    }


    private static CharacterStoreDatabase instance = new CharacterStoreDatabase();


}
