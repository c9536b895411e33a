/*
 * Fades a screen object by changing only the alpha of its renderer's material color, which is
 * fadeColor. A coroutine lerps alpha over fadeScreenDuration seconds; FadeIn goes from opaque to
 * clear and FadeOut from clear to opaque.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class FadeScreenManager : MonoBehaviour
{
    public Color fadeColor;
    public float fadeScreenDuration = 3f;
    private Renderer fadeScreen;
    public bool FadeOnStart;


    void Start()
    {
        fadeScreen = GetComponent<Renderer>();
        if (FadeOnStart)
        {
            FadeIn();
        }        
    }

    public IEnumerator FadeRoutine(float alphaIn, float alphaOut)
    {
        float timer = 0;
        
        while (timer <= fadeScreenDuration)
        {
            Color newColor = fadeColor;
            // Mathf.Lerp clamps its fraction to 0..1, so a timer slightly past the duration cannot
            // overshoot alphaOut.
            newColor.a = Mathf.Lerp(alphaIn, alphaOut, timer / fadeScreenDuration);

            // Renderer.material gives this renderer its own material instance, so other objects
            // sharing the material keep their color.
            fadeScreen.material.color = newColor;
           
            timer += Time.deltaTime;
            yield return null;
        }

        // The loop may stop just short of the target, so the final alpha is set exactly once the
        // time is up.
        Color updatedColor = fadeColor;
        updatedColor.a = alphaOut;

        fadeScreen.material.color = updatedColor;

    }

    public void Fade(float alphaIn, float alphaOut)
    {
        StartCoroutine(FadeRoutine(alphaIn, alphaOut));
    }

    public void FadeIn()
    {
        Fade(1, 0);
    }

    public void FadeOut()
    {
        Fade(0, 1);
    }
}
