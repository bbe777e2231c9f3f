/*
 * Fades the alpha of three optional target lists (WidgetAlpha components, tk2dSprite colors and
 * renderer material colors) from fromValue toward toValue, one step per frame, in a coroutine that
 * StartEffect launches. Sprites and renderers also get the "Custom/Unlit - AlphaFade" shader on
 * the first frame when Shader.Find returns it.
 */
using UnityEngine;
using System.Collections;

public class AlphaEffect: MonoBehaviour
{
    public float fromValue = 1;
    public float toValue;
    public WidgetAlpha[] widgetAlphas;
    public tk2dSprite[] sprites;
    public Renderer[] renderers;

    public void StartEffect(float duration)
    {
        StartCoroutine(_Play(duration));
    }

    private IEnumerator _Play(float duration)
    {
        // A zero duration ends at once and leaves every target untouched; a negative one does too,
        // because the while test below already fails at timeCounter 0.
        if (duration == 0)
        {
            yield break;
        }
        bool checkWidgetAlphas = this.widgetAlphas != null && this.widgetAlphas.Length > 0;
        bool checkSprites = this.sprites != null && this.sprites.Length > 0;
        bool checkRenderers = this.renderers != null && this.renderers.Length > 0;
        // sz becomes the length of the longest of the three arrays, so one loop walks all of them
        // and each array guards its own index.
        int sz = 0;
        float diff = this.toValue - this.fromValue;
        float timeCounter = 0;
        float alpha = this.fromValue;
        int i;
        Shader fadeShader = Shader.Find("Custom/Unlit - AlphaFade");
        if (checkSprites)
        {
            sz = this.sprites.Length;
        }
        if (checkWidgetAlphas)
        {
            sz = Mathf.Max(sz, widgetAlphas.Length);
        }
        if (checkRenderers)
        {
            sz = Mathf.Max(sz, renderers.Length);
        }
        while (timeCounter < duration)
        {
            // Linear step: with fromValue 1, toValue 0 and duration 2, a timeCounter of 0.5 gives
            // 1 + (-1)(0.5)/2 = 0.75.
            alpha = this.fromValue + diff * timeCounter / duration;
            for (i = 0; i < sz; i++)
            {
                if (checkSprites && i < this.sprites.Length)
                {
                    // The shader swap only happens while timeCounter is still exactly 0, that is
                    // on the first frame.
                    if (fadeShader != null && timeCounter == 0f)
                    {
                        this.sprites[i].renderer.material.shader = fadeShader;
                    }
                    Color c = this.sprites[i].color;
                    c.a = alpha;
                    this.sprites[i].color = c;
                }
                if (checkWidgetAlphas && i < widgetAlphas.Length)
                {
                    widgetAlphas[i].alpha = alpha;
                }
                if (checkRenderers && i < renderers.Length)
                {
                    if (fadeShader != null && timeCounter == 0)
                    {
                        renderers[i].material.shader = fadeShader;
                    }
                    Color c = renderers[i].material.color;
                    c.a = alpha;
                    renderers[i].material.color = c;
                }
            }
            timeCounter += Time.deltaTime;
            yield return null;
        }
    }
}
