/*
 * Loads weighted probability tables from a JSON text resource once and uses them to draw random
 * outcomes. The private constructor runs on first access to Instance and parses the bubbles,
 * big_tsum and coins_multiple arrays into 2D float tables. Bubble and big-tsum lookups pick a row
 * by the key in column 0 and strip that key. For bubbles, a weighted index is then drawn from the
 * remaining columns. The coin lookup draws a row using column 1 as its weight and returns that
 * row's column 0.
 */
using SimpleJSON;
using System.Linq;
using UnityEngine;

public class ProbabilityConfig
{
    #region Singleton
    private static ProbabilityConfig instance;
    #endregion

    #region Propertys
    // 气泡概率
    private float[,] BubblesProbability { get; set; }

    // 大小刑事概率
    private float[,] BigTsumProbability { get; set; }

    // 金币倍率概率
    private float[,] CoinMultipleProbability { get; set; }

    /// <summary>
    /// Created lazily on first access, which is also when the JSON resource is read and parsed.
    /// </summary>
    public static ProbabilityConfig Instance
    {
        get
        {
            if (instance == null)
                instance = new ProbabilityConfig();
            return instance;
        }
    }
    #endregion

    #region Constructor
    private ProbabilityConfig()
    {
        JSONNode jsonNode = JSON.Parse(Resources.Load<TextAsset>("Config/probability_config").text);
        JSONArray jsonArray;

        // 处理气泡
        jsonArray = jsonNode["bubbles"].AsArray;
        // The column count comes from the first row, so every row is stored at that width. In
        // bubbles and big_tsum rows, column 0 holds the key count.
        BubblesProbability = new float[jsonArray.Count, jsonArray[0].Count];

        for (int i = 0; i < jsonArray.Count; i++)
        {
            JSONArray row = jsonArray[i].AsArray;

            for (int j = 0; j < row.Count; j++)
            {
                BubblesProbability[i, j] = row[j];
            }
        }

        // 处理大小刑事
        jsonArray = jsonNode["big_tsum"].AsArray;
        BigTsumProbability = new float[jsonArray.Count, jsonArray[0].Count];

        for (int i = 0; i < jsonArray.Count; i++)
        {
            JSONArray row = jsonArray[i].AsArray;

            for (int j = 0; j < row.Count; j++)
            {
                BigTsumProbability[i, j] = row[j];
            }
        }

        // 处理金币倍率
        jsonArray = jsonNode["coins_multiple"].AsArray;
        // Each coin row holds a multiplier in column 0 and its weight in column 1.
        CoinMultipleProbability = new float[jsonArray.Count, jsonArray[0].Count];

        for (int i = 0; i < jsonArray.Count; i++)
        {
            JSONArray row = jsonArray[i].AsArray;

            for (int j = 0; j < row.Count; j++)
            {
                CoinMultipleProbability[i, j] = row[j];
            }
        }
    }

    /// <summary>
    /// Has no body, so calling it through Instance only forces the constructor to load the tables.
    /// </summary>
    public void Init()
    {
    }
    #endregion

    #region Public Method
    /// <summary>
    /// 获得气泡概率
    /// </summary>
    /// <param name="count"></param>
    /// <returns></returns>
    public ProbabilityTypes GetConnectionProbability(int count)
    {
        float[] probLine = GetTargetProbLine(BubblesProbability, count);
        int bubbleType = RandomBubbleType(probLine);

        // Indices 0 to 4 map to BubbleType values. From 5 on, the drawn column's own weight is
        // returned as BigTsumProbability instead of a bubble type.
        if (bubbleType >= 5)
        {
            return new ProbabilityTypes()
            {
                BigTsumProbability = probLine[bubbleType],
            };
        }
        else
        {
            return new ProbabilityTypes()
            {
                BubbleType = (BubbleType)bubbleType,
            };
        }
    }

    public float GetBigTsumProbability(int count)
    {
        // Index 0 is the first value after the key column in the row chosen for count.
        return GetTargetProbLine(BigTsumProbability, count)[0];
    }

    public float GetCoinMultiple()
    {
        int index = RandomBubbleType(GetCoinMultipleProbability());

        return CoinMultipleProbability[index, 0];
    }
    #endregion

    #region Private Method
    /// <summary>
    /// 获得目标概率线
    /// </summary>
    /// <param name="probs">目标概率线</param>
    /// <param name="count">目标值</param>
    /// <returns></returns>
    private float[] GetTargetProbLine(float[,] probs, int count)
    {
        // Rows must be sorted by ascending key in column 0. An exact match uses that row, a count
        // between keys uses the row before, and a count past the last key selects the last row.
        // With keys 3, 5, 8, a count of 4 gives the row keyed 3.
        int targetIndex = 0;

        for (int i = 0; i < probs.GetLength(0); i++)
        {
            int key = (int)probs[i, 0];

            if (count == key || (i == probs.GetLength(0) - 1 && count > key))
            {
                targetIndex = i;
                break;
            }

            if (count < key)
            {
                // A count below the first key clamps to row 0.
                targetIndex = (i - 1) < 0 ? 0 : (i - 1);
                break;
            }
        }

        return GetProbLine(probs, targetIndex);
    }

    /// <summary>
    /// 获得对应索引的概率线(头一个值对应的需要进行消除的气泡个数)
    /// </summary>
    /// <param name="probs">总概率集</param>
    /// <param name="i">索引</param>
    /// <returns></returns>
    private float[] GetProbLine(float[,] probs, int i)
    {
        int len = probs.GetLength(1);
        // Column 0 holds the key, so the line is one shorter than the row. For the row [4, 10, 20]
        // it returns [10, 20].
        float[] result = new float[len - 1];

        for (int j = 1; j < len; j++)
        {
            result[j - 1] = probs[i, j];
        }

        return result;
    }

    /// <summary>
    /// 游戏气泡类型
    /// </summary>
    /// <param name="probLine"></param>
    /// <returns></returns>
    private int RandomBubbleType(float[] probLine)
    {
        float total = 0;

        foreach (var prob in probLine)
        {
            total += prob;
        }

        // The weights need not sum to 1, because total scales the draw. With weights 1 and 3 the
        // total is 4, and a draw of 2.5 passes 1 and falls below 4, giving index 1.
        float random = Random.Range(0f, total);
        float current = 0;
        // A draw that matches no bucket, as when every weight is 0, leaves this at 0.
        int index = 0;

        for (int i = 0; i < probLine.Length; i++)
        {
            current += probLine[i];

            if (random < current)
            {
                index = i;
                break;
            }
        }

        return index;
    }

    /// <summary>
    /// 获得金币倍率概率
    /// </summary>
    /// <returns></returns>
    private float[] GetCoinMultipleProbability()
    {
        int len = CoinMultipleProbability.GetLength(0);
        float[] probArr = new float[len];

        for (int i = 0; i < len; i++)
        {
            // Weights are read from column 1 in row order, so the drawn index maps straight back
            // to a CoinMultipleProbability row.
            probArr[i] = CoinMultipleProbability[i, 1];
        }

        return probArr;
    }
    #endregion
}
