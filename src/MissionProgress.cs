/*
 * Tracks a position inside one mission as three numbers: a card index, a target index within that
 * card, and a count toward the current target. All three are stored in KVStorage under keys built
 * from the mission ID. UpdateProgess sets or adds to the count and moves to the next target once
 * it is reached; after a card's last target it moves to the next card. Passing the last card tells
 * MissionManager the mission is done.
 */
using UnityEngine;

public class MissionProgress
{
    public Mission Mission { get; private set; }
    /// <summary>
    /// True once the card index has moved past the last card; CurrentTarget then returns null.
    /// </summary>
    public bool IsCompleted { get { return CurrentCardIndex >= Mission.MissionCards.Length; } }
    public int CurrentCardIndex { get; private set; }
    public int CurrentTargetIndex { get; private set; }
    public int ProgressCount { get; private set; }
    public MissionTarget CurrentTarget
    {
        get
        {
            if (!IsCompleted)
            {
                return Mission.MissionCards[CurrentCardIndex].MissionTargets[CurrentTargetIndex];
            }

            return null;
        }
    }

    public MissionProgress(Mission mission)
    {
        this.Mission = mission;
        this.CurrentCardIndex = KVStorage.GetInt(string.Format("m_{0}_card", this.Mission.ID));
        this.CurrentTargetIndex = KVStorage.GetInt(string.Format("m_{0}_target", this.Mission.ID));
        this.ProgressCount = KVStorage.GetInt(string.Format("m_{0}_progress", this.Mission.ID));
    }

    public void Save()
    {
        KVStorage.SetInt(string.Format("m_{0}_card", this.Mission.ID), this.CurrentCardIndex);
        KVStorage.SetInt(string.Format("m_{0}_target", this.Mission.ID), this.CurrentTargetIndex);
        KVStorage.SetInt(string.Format("m_{0}_progress", this.Mission.ID), this.ProgressCount);
        KVStorage.Flush();
    }

    public void UpdateProgess(MissionTarget target, int countThisPlay)
    {
        // A one-play target counts only this play; a cumulative one sums plays. For example,
        // results of 25 then 30 give 30 for one-play and 55 for cumulative.
        if (target.IsOnePlay)
        {
            this.ProgressCount = countThisPlay;
        }
        else
        {
            this.ProgressCount += countThisPlay;
        }

        if (this.ProgressCount >= target.Count)
        {
            this.CompleteTarget();
        }

        // Save also runs after the mission completes. It stores a card index equal to the card
        // count, so a reloaded progress reports IsCompleted.
        this.Save();
    }

    private void CompleteTarget()
    {
        MissionCard[] cards = this.Mission.MissionCards;
        // The count resets so any excess over the target is not carried into the next one.
        this.ProgressCount = 0;
        this.CurrentTargetIndex += 1;

        if (this.CurrentTargetIndex >= cards[this.CurrentCardIndex].MissionTargets.Length)
        {
            this.CurrentCardIndex += 1;
            this.CurrentTargetIndex = 0;

            if (this.CurrentCardIndex >= cards.Length)
            {
                this.CompleteMission();
            }
        }
    }

    private void CompleteMission()
    {
        MissionManager.Instance.OnMissionComplete(this.Mission);
    }
}
