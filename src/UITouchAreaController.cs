/*
 * Turns touches on one UI rectangle into menu input events, taking new fingers only while
 * TouchStatus reports UI touch enabled. A finger that lands inside raises touchEvent, is tracked
 * by index and drives one performEvent per frame while held. Lifting it raises canceltouchEvent.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.InputSystem.EnhancedTouch;
using UnityEngine.Events;

[RequireComponent(typeof(RectTransform))]
public class UITouchAreaController : MonoBehaviour
{
    /// <summary>
    /// Finger indices that started inside while UI touch was on; only these can end with
    /// canceltouchEvent.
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
        // Screen Space - Camera canvases use their world camera; overlay canvases pass null.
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
        // The UICanTouch gate applies only when a finger lands; a held finger keeps firing if the
        // panels close.
        if (IsTouchInImageArea(finger.screenPosition) && TouchStatus.Instance.UICanTouch)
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
                // performEvent fires once per held finger each frame, so two fingers double the
                // rate.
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
