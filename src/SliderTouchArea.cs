/*
 * Drives a slider from raw touch input rather than the slider's own drag handling. The first
 * finger that lands inside the slider's rectangle claims it. That finger's down and move events
 * convert its screen position into a slider value, and lifting it releases the claim. Listeners on
 * OnValueChanged hear each real change.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.InputSystem.EnhancedTouch;

[RequireComponent(typeof(Slider))]
public class SliderTouchArea : MonoBehaviour
{
    [Header("Slider Settings")]
    [SerializeField] private float sensitivity = 1f;
    /// <summary>
    /// When false, a touch beyond either end or a sensitivity above 1 gives values below 0 or above
    /// 1, and these reach OnValueChanged as computed.
    /// </summary>
    [SerializeField] private bool clampValue;

    /// <summary>
    /// Index of the finger that owns the slider, or -1 when none does; only this finger moves it.
    /// </summary>
    private int _activeFingerId = -1;
    private Slider _slider;
    private RectTransform _sliderRect;
    private Camera _uiCamera;
    private float _lastValue;

    public UnityEngine.Events.UnityEvent<float> OnValueChanged;

    private void Start()
    {
        _slider = GetComponent<Slider>();
        _sliderRect = _slider.GetComponent<RectTransform>();
        Canvas canvas = GetComponentInParent<Canvas>();
        // Only Screen Space - Camera canvases pass a camera to the conversion; other modes pass
        // null.
        _uiCamera = canvas.renderMode == RenderMode.ScreenSpaceCamera ? canvas.worldCamera : null;
        _lastValue = _slider.value;
    }

    private void OnEnable()
    {
        EnhancedTouchSupport.Enable();
        UnityEngine.InputSystem.EnhancedTouch.Touch.onFingerDown += OnFingerDown;
        UnityEngine.InputSystem.EnhancedTouch.Touch.onFingerMove += OnFingerMove;
        UnityEngine.InputSystem.EnhancedTouch.Touch.onFingerUp += OnFingerUp;
    }

    private void OnDisable()
    {
        EnhancedTouchSupport.Disable();
        UnityEngine.InputSystem.EnhancedTouch.Touch.onFingerDown -= OnFingerDown;
        UnityEngine.InputSystem.EnhancedTouch.Touch.onFingerMove -= OnFingerMove;
        UnityEngine.InputSystem.EnhancedTouch.Touch.onFingerUp -= OnFingerUp;
    }

    private void OnFingerDown(Finger finger)
    {

        // A second finger landing while one is held is ignored, as is any touch outside the
        // rectangle.
        if (_activeFingerId == -1 && IsTouchInSliderArea(finger.screenPosition))
        {
            _activeFingerId = finger.index;
            UpdateSliderValue(finger.screenPosition);
        }
    }

    private void OnFingerMove(Finger finger)
    {
        if (finger.index == _activeFingerId)
        {

            UpdateSliderValue(finger.screenPosition);
        }
    }

    private void OnFingerUp(Finger finger)
    {
        if (finger.index == _activeFingerId)
        {
            _activeFingerId = -1;
        }
    }

    /// <summary>
    /// Worked example with a centred pivot: on a 200-wide slider, a touch 50 units right of the
    /// pivot gives 50 / 200 = 0.25, times sensitivity 1, plus 0.5 = 0.75; a reversed slider gets
    /// 0.25.
    /// </summary>
    private void UpdateSliderValue(Vector2 screenPosition)
    {
        //将屏幕坐标转换为滑块本地坐标
        RectTransformUtility.ScreenPointToLocalPointInRectangle(
            _sliderRect,
            screenPosition,
            _uiCamera,
            out Vector2 localPoint
        );

        // 计算水平位置（横向滑块）
        float normalizedValue = localPoint.x / _sliderRect.rect.width;

        // 应用灵敏度和范围限制

        normalizedValue *= sensitivity;
        // The +0.5 shifts the centred range into 0 to 1; a touch at the exact centre gives 0.5.
        normalizedValue += 0.5f;

        float newValue;
        // Every direction other than LeftToRight, vertical ones included, is handled as reversed.
        if(_slider.direction == Slider.Direction.LeftToRight)
        {
            newValue = clampValue ? Mathf.Clamp01(normalizedValue) : normalizedValue;
        }
        else
        {
            newValue = clampValue ? Mathf.Clamp01(1- normalizedValue) : 1 - normalizedValue;
        }
        

        // 更新滑块值（仅在变化时更新）
        if (!Mathf.Approximately(newValue, _lastValue))
        {
            Debug.Log(newValue);
            _slider.value = newValue;
            OnValueChanged?.Invoke(newValue);
            _lastValue = newValue;
        }
    }

    private bool IsTouchInSliderArea(Vector2 screenPosition)
    {
        RectTransformUtility.ScreenPointToLocalPointInRectangle(
            _sliderRect,
            screenPosition,
            _uiCamera,
            out Vector2 localPoint
        );
        return _sliderRect.rect.Contains(localPoint);
    }
}
