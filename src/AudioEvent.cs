/*
 * Asset-based channel that hands an AudioClip to whichever handlers are attached to onEventRaised.
 */
using UnityEngine;
using UnityEngine.Events;

[CreateAssetMenu(menuName = "Event/AudioEvent")]
public class AudioEvent : ScriptableObject
{
    public UnityAction<AudioClip> onEventRaised;

    public void RaisedEvent(AudioClip audioClip)
    {
        onEventRaised.Invoke(audioClip);
    }

}
