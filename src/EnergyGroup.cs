/*
 * Shows the player's energy as a number, as up to five icons and as a refill countdown, reading
 * the value from AccountRecord. Start draws the current state before subscribing to the
 * energy-changed and countdown events, and OnDestroy removes both of those listeners. Update also
 * redraws about once a second, so the display catches up even without an event. The add button
 * plays its click animation first and only then opens the energy dialog.
 */
using UnityEngine;
using TMPro;
using UnityEngine.UI;
public class EnergyGroup : MonoBehaviour
{
    [SerializeField] MButton addBtn;
    [SerializeField] private TextMeshProUGUI energyText;
    [SerializeField] private TextMeshProUGUI energyTime;
    [SerializeField] Image[] energys;
    [SerializeField] float changeSpeed = 200f;

    int energyCount;
    /// <summary>
    /// Seconds of frame time since the last polled redraw in Update.
    /// </summary>
    float timeCount;

    private void Start()
    {
        RefreshEnergyCount();
        energyCount = AccountRecord.Instance.Energy;
        energyText.text = energyCount.ToString("N0");
        RefreshEnergy();

        addBtn.onClick.AddListener(OnAddEnergyClicked);
        AccountRecord.Instance.EnergyChangedEvent.AddListener(OnEnergyChanged);
        GameEvents.EnergyCountDownChangeEvent.AddListener(UpdateEnergyCountDown);
    }

    public void OnAddEnergyClicked()
    {
        addBtn.PlayClickAnimation(()=>{
            DialogUtil.ShowDialog("EnergyDialog");
            UserBehavior.Instance.HomeAddLives();
        });
    }

    private void RefreshEnergy()
    {
        // Below the starting energy the countdown replaces the number; at or above it the number
        // shows and the countdown is hidden.
        if (AccountRecord.Instance.Energy < AccountRecord.InitEnergy)
        {
            energyText.gameObject.SetActive(false);
            energyTime.gameObject.SetActive(true);
        }
        else
        {
            energyText.gameObject.SetActive(true);
            energyTime.gameObject.SetActive(false);
        }
        // Counts above five are clamped to the five icons.
        int count = AccountRecord.Instance.Energy;
        if (AccountRecord.Instance.Energy > 5)
        {
            count = 5;
        }
        // One icon is shown per life and the rest are hidden.
        for (int i = 0; i < energys.Length; i++)
        {
            energys[i].gameObject.SetActive(i < count);
        }
    }
    private void OnDestroy()
    {
        AccountRecord.Instance.EnergyChangedEvent.RemoveListener(OnEnergyChanged);
        GameEvents.EnergyCountDownChangeEvent.RemoveListener(UpdateEnergyCountDown);
    }

    private void Update()
    {
        
        timeCount += Time.deltaTime;
        if (timeCount >= 1)
        {
            RefreshEnergyCount();
            // Set to zero rather than reduced by one, so any fraction past a second is dropped,
            // e.g. 1.02 restarts at 0.
            timeCount = 0;
        }
    }

    void OnEnergyChanged(int energy)
    {
        // The event's argument is ignored; the current value is read again from AccountRecord.
        energyText.text = AccountRecord.Instance.Energy.ToString("N0");
        RefreshEnergy();
    }

    void RefreshEnergyCount()
    {
        RefreshEnergy();
        energyText.text = AccountRecord.Instance.Energy.ToString("N0");
    }

    void UpdateEnergyCountDown(int seconds)
    {
        if (seconds > 0)
        {
            // Minutes and seconds with two digits each, e.g. 125 gives "02:05"; zero or less
            // clears the text.
            energyTime.text = string.Format("{0:00}:{1:00}", seconds / 60, seconds % 60);
        }
        else
        {
            energyTime.text = "";
        }
    }
}
