/*
 * Unity component that holds a TextMeshPro text reference assigned in the Inspector.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using Helpers.Localization;

public class LevelButton : MonoBehaviour
{
    [SerializeField]
    private TextMeshProUGUI playText;

    private void Start()
    {

    }
}
