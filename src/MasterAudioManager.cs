/*
 * Connects events to audio. Volume events set the mixer's MasterVolume, a settings event reads
 * that value back and rebroadcasts it, and UI effect events play a clip on one shared source.
 */
using UnityEngine;
using UnityEngine.Audio;

public class MasterAudioManager : MonoBehaviour
{
    public AudioSource UIFXSource;
    public AudioMixer mixer;

    [Header("广播")]
    public FloatEventSO syncVolumeEvent;

    [Header("事件监听")]
    public VoidEvent settingEvent;
    public FloatEventSO volumeEvent;
    public AudioEvent UIFXEvent;

    private void OnEnable()
    {
        UIFXEvent.onEventRaised += OnUIFXEvent;
        volumeEvent.OnEventRaised += OnVolumeEvent;
        settingEvent.OnEventRaised += OnSettingEvent;
    }

    private void OnVolumeEvent(float amount)
    {
        // Maps the 0 to 1 range onto -80 to 20: 0 gives -80, 0.8 gives 0 and 1 gives 20.
        mixer.SetFloat("MasterVolume", amount * 100 - 80);
    }

    private void OnSettingEvent()
    {
        float amount;
        mixer.GetFloat("MasterVolume", out amount);
        // Broadcasts the raw mixer value, not the 0 to 1 amount.
        syncVolumeEvent.RaisedEvent(amount);
    }

    private void OnDisable()
    {
        UIFXEvent.onEventRaised -= OnUIFXEvent;
        volumeEvent.OnEventRaised -= OnVolumeEvent;
        settingEvent.OnEventRaised -= OnSettingEvent;
    }

    private void OnUIFXEvent(AudioClip clip)
    {
        // A new clip replaces and restarts whatever the shared source was playing.
        UIFXSource.clip = clip;
        UIFXSource.Play();
    }
}
