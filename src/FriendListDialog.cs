using UnityEngine;

public class FriendListDialog : Dialog
{
    [SerializeField] private MButton backBtn;

    public override void Show()
    {
        base.Show();
        // The listener is added on each Show and never removed.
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
