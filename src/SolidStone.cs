/*
 * Turns every child SpriteRenderer black briefly, then white, through per-renderer
 * MaterialPropertyBlocks so shared materials are left untouched. StartChange only raises a flag;
 * Update then starts the darkening coroutine on each frame the flag holds. After 0.9 s the first
 * of those coroutines calls EndChange, which clears the flag, stops all of this component's
 * coroutines and sets the renderers to white.
 */
using System.Collections;
using UnityEngine;

public class SolidStone : MonoBehaviour
{
    private SpriteRenderer[] characterRenderers;
    private MaterialPropertyBlock[] propBlocks;

    private void Awake()
    {
        // Collected once, so renderers added later are not affected.
        characterRenderers = GetComponentsInChildren<SpriteRenderer>();
        InitializeMaterialBlocks();
    }

    private void InitializeMaterialBlocks()
    {
        // Blocks line up by index with characterRenderers.
        propBlocks = new MaterialPropertyBlock[characterRenderers.Length];
        for (int i = 0; i < characterRenderers.Length; i++)
        {
            propBlocks[i] = new MaterialPropertyBlock();
            characterRenderers[i].GetPropertyBlock(propBlocks[i]);
        }
    }

    public bool changeColor;
    private void Start()
    {
        changeColor = false;
    }

    private void Update()
    {
        if (changeColor)
        {
            // A new coroutine starts on every frame the flag is set.
            StartCoroutine(StartChangeColor());
        }
    }

    public void StartChange()
    {
        changeColor = true;
    }

    public void EndChange()
    {

        changeColor = false;
        StopAllCoroutines();
        StartCoroutine(EndChangeColor());
    }

    IEnumerator StartChangeColor()
    {

        for (int i = 0; i < characterRenderers.Length; i++)
        {
            SetRendererColor(characterRenderers[i], 0f, i);
        }

        yield return new WaitForSeconds(0.9f);

        EndChange();
    }

    IEnumerator EndChangeColor()
    {
        for (int i = 0; i < characterRenderers.Length; i++)
        {
            SetRendererColor(characterRenderers[i], 1f, i);
        }

        yield return new WaitForSecondsRealtime(0.1f);
    }

    private void SetRendererColor(SpriteRenderer renderer, float color, int index)
    {
        // Reading the renderer's current block first keeps any other properties already set on it.
        renderer.GetPropertyBlock(propBlocks[index]);
        // Greyscale value with full alpha: 0 gives black, 1 gives white.
        propBlocks[index].SetColor("_Color", new Color(color, color, color, 1f));
        renderer.SetPropertyBlock(propBlocks[index]);
    }
}
