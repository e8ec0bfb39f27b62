using UnityEngine;

public class FriendListDialog : Dialog
{
    [SerializeField] private MButton backBtn;

    public override void Show()
    {
        base.Show();
        // Removing before adding keeps one listener however often Show runs.
        backBtn.onClick.RemoveListener(OnBackClick);
        backBtn.onClick.AddListener(OnBackClick);
    }

    void OnBackClick()
    {
        backBtn.PlayClickAnimation(() =>
        {
            Close();
        });
    }
}
