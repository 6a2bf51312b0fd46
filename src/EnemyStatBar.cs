/*
 * Drives a two-layer enemy health bar: the front fill jumps to the new fraction, while the delayed
 * fill drains one unit per second until it catches up.
 */
using UnityEngine;
using UnityEngine.UI;

public class EnemyStatBar : MonoBehaviour
{
    public Image healthImage;
    public Image healthDelayImage;

    private void Update()
    {
        // Only drains, so a rise in health leaves the trailing fill below the front.
        if (healthDelayImage.fillAmount > healthImage.fillAmount)
        {
            healthDelayImage.fillAmount -= Time.deltaTime;
        }
    }

    public void OnHealthChange(float percentage)
    {
        healthImage.fillAmount = percentage;
    }
}
