/*
 * Offers two ways to show the loading dialog: ShowDialog opens one that closes itself after a
 * delay and then runs a callback, while StartLoading and EndLoading manage a single shared
 * instance held in loadingPanel.
 */
using System;
using System.Collections;
using UnityEngine.SceneManagement;

public class LoadingDialog2 : Dialog
{
    private static LoadingDialog2 loadingPanel;

    /// <summary>
    /// The instance opened here is not stored in loadingPanel, so EndLoading does not affect it.
    /// </summary>
    public static void ShowDialog(float dismissTime, Action dismissCallback)
    {
        ((LoadingDialog2)DialogUtil.ShowDialog("LoadingDialog"))
            .StartAutoDismiss(dismissTime, dismissCallback);
    }

    public static void StartLoading()
    {
        // A second StartLoading while one is open does nothing, so the calls do not nest.
        if (loadingPanel != null)
        {
            return;
        }

        loadingPanel = (LoadingDialog2)DialogUtil.ShowDialog("LoadingDialog");
    }

    public static void EndLoading(bool atOnce = false)
    {
        if (loadingPanel != null)
        {
            // atOnce destroys the object at once instead of calling Close; either way the field is
            // cleared so StartLoading can open a new one.
            if (atOnce)
            {
                UnityEngine.Object.Destroy(loadingPanel.gameObject);
                loadingPanel = null;
            }
            else
            {
                loadingPanel.Close();
                loadingPanel = null;
            }
        }
    }

    protected override bool HandleBackEvent()
    {
        return true;
    }

    private void StartAutoDismiss(float dismissTime, Action dismissCallback)
    {
        StartCoroutine(AutoDismiss(dismissTime, dismissCallback));
    }

    IEnumerator AutoDismiss(float dismissTime, Action dismissCallback)
    {
        yield return new UnityEngine.WaitForSeconds(dismissTime);
        Close();
        dismissCallback?.Invoke();
    }
}
