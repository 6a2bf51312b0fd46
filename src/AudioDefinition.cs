/*
 * Raises its AudioEvent with the assigned clip, either on request or automatically each time the
 * object is enabled.
 */
using UnityEngine;

public class AudioDefinition : MonoBehaviour
{
    public AudioEvent audioEvent;
    public AudioClip audioClip;

    public bool playOnEnable;

    private void OnEnable()
    {
        if (playOnEnable)
        {
            PlayAudioClip();
        }
    }

    public void PlayAudioClip()
    {
        audioEvent.RaisedEvent(audioClip);
    }
}
