/*
 * Plays sounds and music raised through event channels, one AudioSource per channel, and drives
 * the mixer's MasterVolume. Handlers are subscribed in OnEnable and removed in OnDisable, so
 * events raised while this component is disabled go unheard.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.Audio;

public class AudioManager : MonoBehaviour
{
    [Header("事件监听")]
    public AudioEvent PlayerFXEvent;
    public AudioEvent EnemyFXEvent;
    public AudioEvent UIFXEvent;
    public AudioEvent BGMEvent;

    public FloatEventSO volumeEvent;
    public VoidEvent pauseEvent;

    [Header("广播")]
    public FloatEventSO syncVolumeEvent;

    [Header("组件")]
    public AudioSource BGMSource;

    public AudioSource PlayerFXSource;
    public AudioSource EnemyFXSource;
    public AudioSource UIFXSource;

    public AudioMixer mixer;

    private void OnEnable()
    {
        PlayerFXEvent.onEventRaised += OnPlayerFXEvent;
        EnemyFXEvent.onEventRaised += OnEnemyFXEvent;
        UIFXEvent.onEventRaised += OnUIFXEvent;
        BGMEvent.onEventRaised += OnBGMEvent;
        volumeEvent.OnEventRaised += OnVolumeEvent;
        pauseEvent.OnEventRaised += OnPauseEvent;
    }

    private void OnPauseEvent()
    {
        float amount;

        // Broadcasts the raw mixer value, in the same units OnVolumeEvent writes, without
        // converting it back to the 0–1 range.
        mixer.GetFloat("MasterVolume", out amount);
        syncVolumeEvent.RaisedEvent(amount);
    }

    private void OnVolumeEvent(float amount)
    {
        // Maps a 0–1 slider value onto the mixer scale: 0 gives -80, 0.8 gives 0 and 1 gives 20.
        mixer.SetFloat("MasterVolume", amount * 100 - 80);
    }

    private void OnDisable()
    {
        PlayerFXEvent.onEventRaised -= OnPlayerFXEvent;

        EnemyFXEvent.onEventRaised -= OnEnemyFXEvent;

        UIFXEvent.onEventRaised -= OnUIFXEvent;

        BGMEvent.onEventRaised -= OnBGMEvent;

        volumeEvent.OnEventRaised -= OnVolumeEvent;
        pauseEvent.OnEventRaised -= OnPauseEvent;
    }

    /// <summary>
    /// Player-triggered stops fade over 2 seconds; enemy-triggered stops cut out within 0.1
    /// seconds.
    /// </summary>
    public void PlayerStopBGM()
    {
        StartCoroutine(FadeOutMusic(2f));
    }

    public void EnemyStopBGM()
    {
        StartCoroutine(FadeOutMusic(0.1f));
    }

    private IEnumerator FadeOutMusic(float fadeDuration)
    {
        float timer = 0f;

        // Fades from whatever volume the source has now, so a partly faded track continues down
        // from its current level.
        float startVolume = BGMSource.volume;

        while (timer < fadeDuration)
        {
            // 使用 unscaledDeltaTime 以确保在冻结时间下正常工作
            timer += Time.unscaledDeltaTime;
            BGMSource.volume = Mathf.Lerp(startVolume, 0f, timer / fadeDuration);
            yield return null;
        }

        // 停止播放音乐
        BGMSource.Stop();
    }

    private void OnBGMEvent(AudioClip clip)
    {
        BGMSource.clip = clip;
        BGMSource.Play();
        // Playback starts first, and the fade then raises the volume from 0.1 to 0.5.
        StartCoroutine(FadeInMusic(0.3f));
    }

    private IEnumerator FadeInMusic(float fadeDuration)
    {
        float timer = 0f;
        float startVolume = 0.1f;

        while (timer < fadeDuration)
        {
            // Unlike the fade-out, this runs on scaled time and so stalls while time is frozen.
            timer += Time.deltaTime;
            BGMSource.volume = Mathf.Lerp(startVolume, 0.5f, timer / fadeDuration);
            yield return null;
        }

        // Snaps to the exact target, because the last lerp step can stop short of 0.5.
        BGMSource.volume = 0.5f;
    }

    private void OnPlayerFXEvent(AudioClip clip)
    {
        // Assigning the clip and calling Play restarts the source, so a new effect cuts off the
        // previous one on the same channel.
        PlayerFXSource.clip = clip;
        PlayerFXSource.Play();
    }

    private void OnEnemyFXEvent(AudioClip clip)
    {
        EnemyFXSource.clip = clip;
        EnemyFXSource.Play();
    }

    private void OnUIFXEvent(AudioClip clip)
    {
        UIFXSource.clip = clip;
        UIFXSource.Play();
    }
}
