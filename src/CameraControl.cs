/*
 * Drives the Cinemachine virtual camera: it shakes on impulse events, eases the vertical offset
 * and zoom between two presets, and confines the view to the scene's tagged bounds collider.
 * Components are cached in Awake before Start applies the minimum preset and looks up the first
 * bounds; each afterLoadedEvent repeats that lookup for the new scene.
 */
using System.Collections;
using Cinemachine;
using UnityEngine;

public class CameraControl : MonoBehaviour
{
    public CinemachineVirtualCamera virtualCamera;
    private CinemachineConfiner2D confiner2D;
    private CinemachineCameraOffset cameraOffset2D;
    private CinemachineRecomposer recomposer2D;

    public CinemachineImpulseSource impulseSource;
    public CinemachineImpulseSource strongImpulseSource;

    public float zoomDuration;

    [Header("镜头大小设置")]
    public float maxOffsetY;

    public float minOffsetY;
    public float maxZoomScale;
    public float minZoomScale;

    [Header("事件监听")]
    public VoidEvent cameraShakeEvent;

    public VoidEvent afterLoadedEvent;

    private void Awake()
    {
        // The confiner, offset and recomposer extensions must sit on this same object.
        confiner2D = GetComponent<CinemachineConfiner2D>();
        cameraOffset2D = GetComponent<CinemachineCameraOffset>();
        recomposer2D = GetComponent<CinemachineRecomposer>();
    }

    private void OnEnable()
    {
        cameraShakeEvent.OnEventRaised += OnCameraShakeEvent;
        // Both shakes come from one event asset: a normal raise gives the weak impulse, a
        // heavy-attack raise gives the strong one.
        cameraShakeEvent.OnHeavyAttackEventRaised += OnCameraStrongShakeEvent;

        afterLoadedEvent.OnEventRaised += OnAfterLoadedEvent;
    }

    private void OnAfterLoadedEvent()
    {
        GetNewCameraBounds();
    }

    private void OnDisable()
    {
        cameraShakeEvent.OnEventRaised -= OnCameraShakeEvent;
        cameraShakeEvent.OnHeavyAttackEventRaised -= OnCameraStrongShakeEvent;

        afterLoadedEvent.OnEventRaised -= OnAfterLoadedEvent;
    }

    /// <summary>
    /// 强抖动
    /// </summary>
    private void OnCameraStrongShakeEvent()
    {
        strongImpulseSource.GenerateImpulse();
    }

    /// <summary>
    /// 弱抖动
    /// </summary>
    private void OnCameraShakeEvent()
    {
        impulseSource.GenerateImpulse();
    }

    public void CameraZoom(int type)
    {
        StartCoroutine(WaitCameraZoom(type));
    }

    /// <summary>
    /// Type 1 eases toward the max preset, type 2 toward the min preset, and any other value does
    /// nothing. Each move starts from the current values, so a zoom that begins mid-transition
    /// resumes from where the camera is. With zoomDuration 0.5 and 0.25 seconds elapsed, the offset
    /// is halfway between its start and the target.
    /// </summary>
    private IEnumerator WaitCameraZoom(int type)
    {
        float currentOffsetY = cameraOffset2D.m_Offset.y;
        float currentZoomScale = recomposer2D.m_ZoomScale;

        if (type == 1)
        {
            float time = 0f;
            while (time < zoomDuration)
            {
                time += Time.deltaTime;
                cameraOffset2D.m_Offset.y = Mathf.Lerp(currentOffsetY, maxOffsetY, time / zoomDuration);
                recomposer2D.m_ZoomScale = Mathf.Lerp(currentZoomScale, maxZoomScale, time / zoomDuration);
                yield return null;
            }
            // Snaps to the target because the final frame can land short of it; with a zero
            // duration the loop is skipped and only this snap applies.
            cameraOffset2D.m_Offset.y = maxOffsetY;
            recomposer2D.m_ZoomScale = maxZoomScale;
        }

        if (type == 2)
        {
            float time = 0f;
            while (time < zoomDuration)
            {
                time += Time.deltaTime;
                cameraOffset2D.m_Offset.y = Mathf.Lerp(currentOffsetY, minOffsetY, time / zoomDuration);
                recomposer2D.m_ZoomScale = Mathf.Lerp(currentZoomScale, minZoomScale, time / zoomDuration);
                yield return null;
            }
            cameraOffset2D.m_Offset.y = minOffsetY;
            recomposer2D.m_ZoomScale = minZoomScale;
        }
    }
    
    private void Start()
    {
        // 初始化镜头大小
        cameraOffset2D.m_Offset = new Vector3(0, minOffsetY, 0);
        recomposer2D.m_ZoomScale = minZoomScale;

        GetNewCameraBounds();
    }

    private void GetNewCameraBounds()
    {
        // Bounds come from the first object tagged "Bounce"; without one, the previous bounding
        // shape is kept.
        var obj = GameObject.FindGameObjectWithTag("Bounce");
        if (obj==null)
        {
            return;
        }
        confiner2D.m_BoundingShape2D = obj.GetComponent<Collider2D>();
        // The confiner caches its computed shape, so it must be invalidated for the new collider
        // to take effect.
        confiner2D.InvalidateCache();
    }
}
