/*
 * Fades every child SpriteRenderer toward minAlpha and then back to opaque, writing alpha through
 * per-renderer MaterialPropertyBlocks so renderer.color itself stays unchanged. StartFade only
 * raises canFade; the next Update clears it and starts one fade coroutine, which pauses 0.4
 * seconds of real time and then calls EndFade to run the restore.
 */
using System.Collections;
using UnityEngine;


public class AlphaController : MonoBehaviour
{
    [Header("透明度设置")]
    public float fadeDuration; // 渐变所需的时间
    /// <summary>
    /// Measured in unscaled seconds, whereas fadeDuration runs on scaled time.
    /// </summary>
    public float RestoreFadeDuration;
    public float minAlpha; // 最小透明度
    public bool canFade;

    private SpriteRenderer[] characterRenderers; // 存储多个 SpriteRenderer 的数组
    /// <summary>
    /// Indexed in step with characterRenderers; SetRendererAlpha uses the same index for both.
    /// </summary>
    private MaterialPropertyBlock[] propBlocks;  // 每个 SpriteRenderer 的材质属性块
    private void Awake()
    {
        characterRenderers = GetComponentsInChildren<SpriteRenderer>();
        InitializeMaterialBlocks();
    }
    private void Start()
    {
        // Overrides any inspector value so no fade starts on the first frame.
        canFade = false;
    }

    private void Update()
    {
        if (canFade)
        {
            // One fade coroutine per request; it runs the fade and the restore on its own.
            canFade = false;
            StartCoroutine(StartFadeAlpha());
        }
    }

    // 初始化每个 SpriteRenderer 的材质属性块
    private void InitializeMaterialBlocks()
    {
        propBlocks = new MaterialPropertyBlock[characterRenderers.Length];
        for (int i = 0; i < characterRenderers.Length; i++)
        {
            propBlocks[i] = new MaterialPropertyBlock();
            characterRenderers[i].GetPropertyBlock(propBlocks[i]);
        }
    }

    public void StartFade()
    {
        canFade = true; // 启动透明度渐变
    }

    public void EndFade()
    {
        canFade = false; // 停止透明度渐变
        // This also stops the fade coroutine that calls EndFade at its end, leaving only the
        // restore running.
        StopAllCoroutines();
        StartCoroutine(EndFadeAlpha());
    }

    // 当前透明度渐变协程
    private IEnumerator StartFadeAlpha()
    {
        float time = 0;

        // 在指定的渐变时间内逐渐改变透明度，回到最小值
        while (time < fadeDuration)
        {
            time += Time.deltaTime;
            float t = Mathf.Clamp01(time / fadeDuration);
            for (int i = 0; i < characterRenderers.Length; i++)
            {
                // The property block leaves renderer.color alone, so each frame lerps from the
                // original alpha: alpha 1, minAlpha 0.3 and t 0.5 give 0.65.
                float alpha = Mathf.Lerp(characterRenderers[i].color.a, minAlpha, t);
                SetRendererAlpha(characterRenderers[i], alpha, i);
            }

            yield return null;
        }
        yield return new WaitForSecondsRealtime(0.4f);
        EndFade();
    }
    private IEnumerator EndFadeAlpha()
    {
        float time = 0;
        // 在指定的渐变时间内逐渐恢复透明度，回到完全不透明
        while (time < RestoreFadeDuration)
        {
            time += Time.unscaledDeltaTime;
            // Restores from a fixed 0.3, not from minAlpha.
            float alpha = Mathf.Lerp(0.3f, 1, time / RestoreFadeDuration);
            for (int i = 0; i < characterRenderers.Length; i++)
            {
                SetRendererAlpha(characterRenderers[i], alpha, i);
            }

            yield return null;
        }
    }

    // 设置指定的 SpriteRenderer 透明度
    public void SetRendererAlpha(SpriteRenderer renderer, float alpha, int index)
    {
        // Reading the block first keeps its other properties; only _Color is replaced, with the
        // renderer's own RGB.
        renderer.GetPropertyBlock(propBlocks[index]);
        propBlocks[index].SetColor("_Color", new Color(renderer.color.r, renderer.color.g, renderer.color.b, alpha));
        renderer.SetPropertyBlock(propBlocks[index]);
    }
}
