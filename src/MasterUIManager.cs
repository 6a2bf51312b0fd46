/*
 * Opens and closes the settings panel, and moves the volume slider when a synced volume value
 * arrives.
 */
using UnityEngine;
using UnityEngine.UI;

public class MasterUIManager : MonoBehaviour
{
    public GameObject settingPanel;
    public Slider volumeSlider;

    [Header("事件监听")]
    public FloatEventSO syncVolumeEvent;
       
    private void OnEnable()
    {
        syncVolumeEvent.OnEventRaised += OnSyncVolumeEvent;
    }

    private void OnSyncVolumeEvent(float amount)
    {
        // Reverses amount*100-80: -80 becomes 0, and 0 becomes 0.8.
        volumeSlider.value = (amount + 80) / 100;  
    }

    private void OnDisable()
    {
        syncVolumeEvent.OnEventRaised -= OnSyncVolumeEvent;
    }

    public void OpenSetting()
    {
        settingPanel.SetActive(true);
    }

    public void CloseSetting()
    {
        settingPanel.SetActive(false);
    }
}
