/*
 * Channel carrying fade requests with a duration and direction flag: FadeIn targets opaque black,
 * FadeOut fully transparent.
 */
using UnityEngine;
using UnityEngine.Events;

[CreateAssetMenu(menuName = "Event/FadeEvent")]
public class FadeEvent : ScriptableObject
{
    public UnityAction<Color, float, bool> OnEventRaised;

    
    public void FadeIn(float duration)
    {
        RaisedEvent(Color.black, duration, true);
    }

    public void FadeOut(float duration)
    {
        RaisedEvent(Color.clear, duration, false);
    }

    public void RaisedEvent(Color targetColor, float duration, bool fadeIn)
    {
        // Null-conditional, so raising with no subscribers does nothing.
        OnEventRaised?.Invoke(targetColor, duration, fadeIn);
    }
}
