/*
 * Tweens the colour of fadeImage toward the target sent on a FadeEvent, and listens only while
 * enabled.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class FadeCanvas : MonoBehaviour
{
    public Image fadeImage;

    [Header("事件监听")]
    public FadeEvent fadeEvent;

    private void OnEnable()
    {
        fadeEvent.OnEventRaised += OnFadeEvent;
    }

    private void OnDisable()
    {
        fadeEvent.OnEventRaised -= OnFadeEvent;
    }

    private void OnFadeEvent(Color targetColor, float duration, bool fadeIn)
    {
        // DOBlendableColor lets overlapping colour tweens on the image combine instead of
        // overriding one another.
        fadeImage.DOBlendableColor(targetColor, duration);
    }
}
