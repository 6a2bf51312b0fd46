/*
 * Asset-based channel with two independent parameterless events, a general one and a heavy-attack
 * one, each raised by its own method.
 */
using UnityEngine;
using UnityEngine.Events;

[CreateAssetMenu(menuName = "Event/VoidEvent")]
public class VoidEvent : ScriptableObject
{
    public UnityAction OnEventRaised;
    public UnityAction OnHeavyAttackEventRaised;

    public void RaisedEvent()
    {
        OnEventRaised.Invoke();
    }

    public void HeavyAttackRaisedEvent()
    {
        OnHeavyAttackEventRaised.Invoke();
    }

}
