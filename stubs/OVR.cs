// Stand-in for the headset SDK parts that src/ calls: OVRInput (controller axes, buttons and
// vibration), OVRPlayerController (movement flags) and OVRScreenFade (the fade to black).
// The host sets the input values and reads back the vibration and the fade.
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public static class OVRInput
{
    public enum Axis1D
    {
        PrimaryIndexTrigger,
        PrimaryHandTrigger,
        SecondaryIndexTrigger,
        SecondaryHandTrigger
    }

    public enum Button
    {
        One,
        Three
    }

    public enum Controller
    {
        LTouch,
        RTouch
    }

    static readonly Dictionary<Axis1D, float> axes = new Dictionary<Axis1D, float>();
    static readonly HashSet<Button> pressed = new HashSet<Button>();
    static readonly Dictionary<Controller, (float frequency, float amplitude)> vibrations = new Dictionary<Controller, (float, float)>();

    public static float Get(Axis1D axis) => axes.TryGetValue(axis, out float value) ? value : 0f;
    public static bool Get(Button button) => pressed.Contains(button);

    public static void SetControllerVibration(float frequency, float amplitude, Controller controller)
    {
        vibrations[controller] = (frequency, amplitude);
    }

    // The host's side: input values in, the last vibration of each controller out.
    public static void Set(Axis1D axis, float value) => axes[axis] = value;

    public static void Set(Button button, bool down)
    {
        if (down)
        {
            pressed.Add(button);
        }
        else
        {
            pressed.Remove(button);
        }
    }

    public static (float frequency, float amplitude) GetControllerVibration(Controller controller)
    {
        return vibrations.TryGetValue(controller, out var v) ? v : (0f, 0f);
    }

    internal static void Reset()
    {
        axes.Clear();
        pressed.Clear();
        vibrations.Clear();
    }
}

public class OVRPlayerController : MonoBehaviour
{
    public bool EnableLinearMovement = true;
    public bool EnableRotation = true;
}

// The fade runs over fadeTime; currentAlpha is 0 when clear and 1 when black.
public class OVRScreenFade : MonoBehaviour
{
    public float fadeTime = 2.0f;
    public float currentAlpha;

    public void FadeIn() => StartCoroutine(Fade(currentAlpha, 0f));
    public void FadeOut() => StartCoroutine(Fade(currentAlpha, 1f));

    IEnumerator Fade(float from, float to)
    {
        float elapsed = 0f;
        while (elapsed < fadeTime)
        {
            yield return null;
            elapsed += Time.deltaTime;
            currentAlpha = Mathf.Lerp(from, to, elapsed / fadeTime);
        }
    }
}
