/*
 * Asset-based channel that passes one float to its subscribers; raising with none attached does
 * nothing.
 */
using UnityEngine;
using UnityEngine.Events;

[CreateAssetMenu(menuName = "Event/FloatEventSO")]
public class FloatEventSO : ScriptableObject
{
    public UnityAction<float> OnEventRaised;

    public void RaisedEvent(float amount)
    {
        OnEventRaised?.Invoke(amount); 
    }
}
