/*
 * Asset-based channel passing a Data instance to its handlers; OnHealthChange is its raise method.
 */
using UnityEngine;
using UnityEngine.Events;

[CreateAssetMenu(menuName = "Event/DataEvent")]
public class DataEvent : ScriptableObject
{
    public UnityAction<Data> onEventRaised;

    public void OnHealthChange(Data data)
    {
        onEventRaised.Invoke(data);
    }

}
