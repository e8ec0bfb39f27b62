/*
 * Shows the details of one character and sends its unlock, level-up and skill-up buttons to their
 * dialogs. OnStart wires the handlers once. After that, each Init fills in the picture, text and
 * both sub-panels, and plays a punch on the picture. The buttons act on whatever character and
 * cell Init last stored.
 */
using DG.Tweening;
using System;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class TsumInfoGroup : MonoBehaviour {
    [SerializeField] private Image tsumImg;
    [SerializeField] private TextMeshProUGUI nameTxt;
    [SerializeField] private TextMeshProUGUI describeTxt;
    [SerializeField] private LevelInfoGroup levelInfoGroup;
    [SerializeField] private SkillInfoGroup skillInfoGroup;

    private Character character;
    private TsumCell tsumCell;
    private Tweener tweener;

    public void OnStart()
    {
        levelInfoGroup.onStart(OnLevelCapUpClick,UnLokcClick);
        skillInfoGroup.onStart(OnSkillCapUpClick);
    }

    public void Init(Character character,TsumCell tsumCell)
    {
        this.character = character;
        tsumImg.sprite = character.TsumAssetData.sprite;
        nameTxt.text = character.Name;
        describeTxt.text = character.Description;
        levelInfoGroup.Init(character, true);
        skillInfoGroup.Init(character);
        PlayChangeAnimation(null);
        // A null cell keeps the one from an earlier call, so the unlock callback can still refresh
        // a cell when only the character changes.
        this.tsumCell = tsumCell == null ? this.tsumCell : tsumCell;
    }

    private void UnLokcClick()
    {
        RaiseLevelCapDialog.ShowDialog(character, ()=> 
        {
            tsumCell.Refresh();
        });
        
        //埋點(集卡資訊->解鎖)
        UserBehavior.Instance.CollectionUnlockLevel();
    }

    private void OnLevelCapUpClick()
    {
        LevelTicketDialog.ShowDialog(character, 0, character.IsMaxCharacterLevel);
        //埋點(集卡資訊->角色升級)
        UserBehavior.Instance.CollectionAddLevel();
    }

    private void OnSkillCapUpClick()
    {
        LevelTicketDialog.ShowDialog(character, 1, character.IsMaxSkillLevel);
        //埋點(集卡資訊->技能升級)
        UserBehavior.Instance.CollectionAddSkill();
    }

    public void PlayChangeAnimation(Action onCompleted)
    {
        // A new punch starts only when none is playing, so calls made during one are dropped along
        // with their onCompleted. AutoKill is off, which lets the finished tweener still be
        // queried; it is killed here before being replaced.
        if (tweener == null || !tweener.IsPlaying())
        {
            tweener?.Kill();
            tweener = tsumImg.transform.DOPunchScale(Vector2.one * 0.3f, 0.3f, 20)
            .SetEase(Ease.OutBack)
            .OnComplete(() =>
            {
                onCompleted?.Invoke();
            })
            .SetAutoKill(false);
        }
    }
}
