using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Base of the home screen pages, holding the page's buttons.
/// </summary>
public class MainPageBase : MonoBehaviour
{
    protected List<MButton> buttons;
}
