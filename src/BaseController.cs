/*
 * On each Escape press an open dialog is closed first; only when none closes does the subclass's
 * HandleBackEvent run, and its return value is ignored here.
 */
using UnityEngine;

public class BaseController : MonoBehaviour
{
    // Update is called once per frame
    protected virtual void Update()
    {
        if (Input.GetKeyDown(KeyCode.Escape))
        {
            OnBackPressed();
        }
    }
    
    private void OnBackPressed()
    {
        if (Dialog.TryCloseDialog())
        {
            return;
        }

        HandleBackEvent();
    }

    /// <summary>
    /// 处理返回事件
    /// </summary>
    protected virtual bool HandleBackEvent()
    {
        return false;
    }
}
