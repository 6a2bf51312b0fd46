/*
 * Keeps one 2D light lit while parry state is true and dark otherwise, starting dark.
 */
using UnityEngine;
using UnityEngine.Rendering.Universal;

public class ParryLight : MonoBehaviour
{
    private bool isEffectActive = false;

    [Header("棍子两端的灯光")]
    public Light2D lightTip;

    // Start is called before the first frame update
    void Start()
    {
        lightTip.enabled = false;
    }

    
    /// <summary>
    /// Can be called every frame: the flag means the light is only written when the requested state
    /// differs from the current one.
    /// </summary>
    public void ActivateParryLight(bool isParry)
    {
        if(isParry == false && isEffectActive)
        {
            lightTip.enabled = false;
            isEffectActive = false;
        }

        if(isEffectActive == false && isParry == true)
        {
            lightTip.enabled = true;
            isEffectActive = true;
        }
    }


}
