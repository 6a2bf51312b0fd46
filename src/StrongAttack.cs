/*
 * Shakes the camera each time this object is enabled, not on contact.
 */
using UnityEngine;

/// <summary>
/// 通过事件广播触发重击镜头震动
/// 打击感摇摆
/// </summary>
public class StrongAttack : MonoBehaviour
{
    [Header("事件监听")]
    public VoidEvent cameraShakeEvent;

    private void OnEnable()
    {
        cameraShakeEvent.HeavyAttackRaisedEvent();   //shake
    }
}
