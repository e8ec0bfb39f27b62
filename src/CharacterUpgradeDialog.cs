/*
 * After a game, shows one collect item for each session character with the score that game earned
 * it, and records those scores in the collection. After 1 second it refreshes each item, and after
 * 3 seconds it closes and runs the caller's completion callback. The context carries the score
 * info and the callback from ShowDialog to LoadTsumItems.
 */
using System.Collections.Generic;
using UnityEngine;

public class CharacterUpgradeDialogContext : DialogContext
{
    public ScoreInfo scoreInfo;
    public System.Action completeEvent;

    public CharacterUpgradeDialogContext() : base(null)
    {
    }
}

public class CharacterUpgradeDialog : Dialog<CharacterUpgradeDialogContext>
{
    [SerializeField] private CollectTsumItem collectTsumPrefab;

    public static void ShowDialog(ScoreInfo scoreInfo, System.Action completeEvent)
    {
        DialogUtil.ShowDialogWithContext("CharacterUpgradeDialog", new CharacterUpgradeDialogContext()
        {
            scoreInfo = scoreInfo,
            completeEvent = completeEvent
        });
    }

    public override void Show()
    {
        base.Show();
        LoadTsumItems();
    }

    private void LoadTsumItems()
    {
        List<CollectTsumItem> items = new List<CollectTsumItem>();
        var characters = GameSession.CurrentSession.Characters;
        var characterAndScore = dialogContext.scoreInfo.characters;

        int score = 0;
        for (int i = 0; i < characters.Count; i++)
        {
            // When the score map is null, score keeps its initial 0 for every item.
            if (characterAndScore != null)
            {
                characterAndScore.TryGetValue(characters[i].ID, out score);
            }

            var item = Instantiate(collectTsumPrefab, panel.transform);
            // The second argument grows by 0.1 per position: 0.1, 0.2, 0.3 and so on.
            item.Init(characters[i], (i + 1) * 0.1f, score);
            items.Add(item);
        }

        CharacterCollection.Instance.CollectTsums(characterAndScore);

        // Both timers are tied to this dialog, and the items are refreshed only after the
        // collection has been updated above.
        Timer.Schedule(1, () =>
        {
            items.ForEach(x => { x.UpdateData(); });
        }, this);

        Timer.Schedule(3, () => { Close(() => { dialogContext.completeEvent?.Invoke(); }); }, this);
    }
    
    protected override bool HandleBackEvent()
    {
        return true;
    }
}
