/*
 * Shows one character's name, description, skill level and skill-progress bar, and can animate
 * that bar toward a new value before redrawing the card. Init picks which panel is visible and
 * fills the card. UpdateCharacter stores the new character and a target value. Update then raises
 * currentProgress each frame until it reaches the target, and finally calls SetContent with the
 * stored character.
 */
using UnityEngine;
using UnityEngine.UI;

public class CharacterSpec : MonoBehaviour
{
    [SerializeField] private GameObject skillGroup;

    [SerializeField] private Text name;

    [SerializeField] private Text spec;

    [SerializeField] private Text skillText;

    [SerializeField] private Text numberTxt;

    [SerializeField] private Text skillProTxt;

    [SerializeField] private RectTransform skillPro;

    /// <summary>
    /// 36 progress points per second (2400 / 100 * 1.5), so a sweep from 0 to 100 takes about 2.8
    /// seconds.
    /// </summary>
    private float progressSpeed = 2400 / 100f * 1.5f;

    private bool isNewCharacter;
    private bool isUpdateProgress;
    private int targetProgress;
    private float currentProgress;
    private Character newCharacter;

    private void Update()
    {
        if (isUpdateProgress)
        {
            if (targetProgress > currentProgress)
            {
                currentProgress += Time.deltaTime * progressSpeed;
                SetSkillProgress((int) currentProgress);
            }
            else
            {
                isUpdateProgress = false;
                SetContent(newCharacter);
            }
        }
    }

    public void Init(bool isNewCharacter, Character character)
    {
        spec.gameObject.SetActive(isNewCharacter);
        skillGroup.gameObject.SetActive(!isNewCharacter);
        
        SetContent(character);
    }

    public void UpdateCharacter(Character character)
    {
        newCharacter = character;

        // The target is the current bar position plus the gain per box, capped at 100; for example
        // 80 + 30 gives 110, which is clamped to 100.
        targetProgress = (int) currentProgress + character.SkillProgressPerBox;
        if (targetProgress > 100)
        {
            targetProgress = 100;
        }

        isUpdateProgress = true;
    }

    public void SetContent(Character character)
    {
        name.text = character.Name;
        spec.text = character.Description;
        skillText.text = character.SkillLevel + "/" + character.MaxSkillLevel;
        numberTxt.text = character.SkillDetail;

        skillProTxt.text = character.SkillProgress + "%";

        // Keeps the animation's starting point in step with the value shown, so the next
        // UpdateCharacter adds to it.
        currentProgress = character.SkillProgress;
        SetSkillProgress(character.SkillProgress);

        CheckSkillIsFull(character);
    }

    /// <summary>
    /// 判断是否最大等级
    /// </summary>
    private void CheckSkillIsFull(Character character)
    {
        if (character.IsMaxSkillLevel)
        {
            // Replaces the percentage text that SetContent wrote just before.
            skillProTxt.text = "Max";
        }
    }

    public void SetSkillProgress(int progress)
    {
        // Slides the bar right by the given percentage of its own width; 50 moves it half its
        // width.
        skillPro.anchoredPosition = new Vector2(skillPro.sizeDelta.x * (progress / 100f), skillPro.anchoredPosition.y);
    }
}
