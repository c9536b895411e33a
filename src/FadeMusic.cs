/*
 * Fades this object's AudioSource volume linearly over fadeDuration seconds inside a coroutine.
 * Start records the volume set on the source as the full level, and FadeIn and FadeOut fade
 * between silence and that level, so Start must run before either is called.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class FadeMusic : MonoBehaviour
{
    public float fadeDuration = 3f;
    
    private AudioSource audio;

    public bool fadeOnStart;

    private float volumeOut;

    // Start is called before the first frame update
    void Start()
    {
        audio = GetComponent<AudioSource>();
        volumeOut = audio.volume;
        if (fadeOnStart)
        {
            FadeIn();
        }
    }
    public IEnumerator FadeMusicRoutine(float volumeIn, float volumeOut)
    {
        float timer = 0;

        while (timer <= fadeDuration)
        {
            // Inside the routine volumeOut is the parameter, which hides the field of the same
            // name; with fadeDuration 3, after 1.5 s the volume is halfway between the two values.
            audio.volume = Mathf.Lerp(volumeIn, volumeOut, timer / fadeDuration);
            timer += Time.deltaTime;
            yield return null;
        }

        // The loop exits once the timer has passed fadeDuration, so this sets the exact end value
        // that the last lerp step may have skipped.
        audio.volume = volumeOut;
    }

    public void Fade(float volumeIn, float volumeOut)
    {
        // A new fade does not stop one already running, so two running fades would both write the
        // volume each frame.
        StartCoroutine(FadeMusicRoutine(volumeIn, volumeOut));
    }
    public void FadeOut()
    {
        Fade(volumeOut, 0f);
    }
    public void FadeIn()
    {
        Fade(0f, volumeOut);
    }
}
