/// <summary>
/// Pairs a bubble type with the probability of a big Tsum.
/// </summary>
public class ProbabilityTypes
{
    public BubbleType BubbleType { get; set; } //泡泡类型
    public float BigTsumProbability { get; set; } //大Tsum的概率
}
