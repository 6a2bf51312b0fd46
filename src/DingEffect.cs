/*
 * Hides its object on start, then shows it at an owner's position plus Offset until HideDing hides
 * it again.
 */
using UnityEngine;

public class DingEffect : MonoBehaviour
{
    public Vector3 Offset;
    private void Start()
    {
        gameObject.SetActive(false);
    }
    public void ShowDing(Transform owner)
    {
        gameObject.SetActive(true);
        // The position is set once per call, so the effect does not follow the owner afterwards.
        transform.position = owner.position+Offset;
    }

    public void HideDing()
    {
        gameObject.SetActive(false);
    }
}
