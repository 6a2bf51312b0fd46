/*
 * Turns touches on one UI rectangle into battle input events while TouchStatus allows battle
 * touch. A finger that lands inside raises touchEvent once and is tracked by index. Each frame
 * performEvent fires once per tracked finger, and lifting a tracked finger raises
 * canceltouchEvent. Fingers that land outside, or while battle touch is off, are never tracked.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.InputSystem.EnhancedTouch;
using UnityEngine.Events;

[RequireComponent(typeof(RectTransform))]
public class TouchAreaController : MonoBehaviour
{

    /// <summary>
    /// Keys are finger indices; membership decides which lifts raise canceltouchEvent.
    /// </summary>
    private Dictionary<int, Vector2> _activeFingers = new();
    private RectTransform _touchAreaRect;
    private Camera _uiCamera;
    bool isPerform = false;

    public UnityEvent touchEvent;
    public UnityEvent performEvent;
    public UnityEvent canceltouchEvent;

    void Start()
    {
        _touchAreaRect = GetComponent<RectTransform>();
        Canvas canvas = GetComponentInParent<Canvas>();
        // Overlay canvases need a null camera for the screen-to-local conversion.
        _uiCamera = canvas.renderMode == RenderMode.ScreenSpaceCamera ? canvas.worldCamera : null;
    }

    void OnEnable()
    {
        EnhancedTouchSupport.Enable();
        UnityEngine.InputSystem.EnhancedTouch.Touch.onFingerDown += OnFingerDown;
        UnityEngine.InputSystem.EnhancedTouch.Touch.onFingerUp += OnFingerUp;
    }

    void OnDisable()
    {
        EnhancedTouchSupport.Disable();
        UnityEngine.InputSystem.EnhancedTouch.Touch.onFingerDown -= OnFingerDown;
        UnityEngine.InputSystem.EnhancedTouch.Touch.onFingerUp -= OnFingerUp;
    }

    void OnFingerDown(Finger finger)
    {
        // Needs TouchStatus.Instance to exist; the gate is read only on landing, so a finger
        // already held keeps firing after battle touch turns off.
        if (IsTouchInImageArea(finger.screenPosition) && TouchStatus.Instance.battleCanTouch)
        {// 核心逻辑：只在Image区域内触发

            Debug.Log("触摸在Image区域内！触发逻辑");
            InvokeTouchEvent();
            // 记录手指位置
            _activeFingers[finger.index] = finger.screenPosition;

            isPerform = true;
        }
        
    }

    void OnFingerUp(Finger finger)
    {
        if (_activeFingers.ContainsKey(finger.index))
        {
            _activeFingers.Remove(finger.index);
            Debug.Log($"手指 {finger.index} 抬起，停止移动");
            canceltouchEvent.Invoke();
        }
        // Repeat events go on while any finger that started in this area is still held.
        isPerform = _activeFingers.Count > 0;
    }

    void Update()
    {
        if (isPerform)
        {
            foreach (var fingerIndex in _activeFingers.Keys)
            {
                // Two held fingers give two performEvent calls per frame.
                performEvent.Invoke();
            }
        }
    }

    bool IsTouchInImageArea(Vector2 screenPosition)
    {
        RectTransformUtility.ScreenPointToLocalPointInRectangle(
            _touchAreaRect,
            screenPosition,
            _uiCamera,
            out var localPoint);
        return _touchAreaRect.rect.Contains(localPoint);
    }

    void InvokeTouchEvent()
    {
        Debug.Log("执行核心逻辑");
        touchEvent.Invoke();
    }
}
