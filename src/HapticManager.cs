/*
 * Static helpers vibrate the Touch controllers through OVRInput, mapping LeftHand to LTouch and
 * any other value to RTouch. The IEnumerator methods are coroutines and do nothing unless passed
 * to StartCoroutine. They start the vibration, wait duration seconds, then set frequency and
 * amplitude to zero.
 */
using System.Collections.Generic;
using UnityEngine;

public static class HapticManager
{
    /// <summary>
    /// For example, HandController's grab passes 0.25, 0.6, 0.6 for a quarter-second pulse.
    /// </summary>
    public static System.Collections.IEnumerator PlayVibration(HandType handcontroller, float duration, float frequency, float amplitude)
    {
        //start vibration
        if (handcontroller == HandType.LeftHand)
            OVRInput.SetControllerVibration(frequency, amplitude, OVRInput.Controller.LTouch);
        else
            OVRInput.SetControllerVibration(frequency, amplitude, OVRInput.Controller.RTouch);

        //wait (seconds)
        yield return new WaitForSeconds(duration);

        //Stop vibration
        if (handcontroller == HandType.LeftHand)
            OVRInput.SetControllerVibration(0, 0, OVRInput.Controller.LTouch);
        else
            OVRInput.SetControllerVibration(0, 0, OVRInput.Controller.RTouch);

        // This extra yield ends the coroutine one frame after the vibration stops.
        yield return null;
    }

    /// <summary>
    /// Vibration stays on after this returns; pair it with StopVibration for the same hand.
    /// </summary>
    public static void StartVibration(HandType handcontroller, float frequency, float amplitude)
    {
        if (handcontroller == HandType.LeftHand)
            OVRInput.SetControllerVibration(frequency, amplitude, OVRInput.Controller.LTouch);
        else
            OVRInput.SetControllerVibration(frequency, amplitude, OVRInput.Controller.RTouch);
           
    }

    public static void StopVibration(HandType handcontroller)
    {
        if (handcontroller == HandType.LeftHand)
            OVRInput.SetControllerVibration(0, 0, OVRInput.Controller.LTouch);
        else
            OVRInput.SetControllerVibration(0, 0, OVRInput.Controller.RTouch);
    }

    /// <summary>
    /// Both controllers start and stop together, and unlike PlayVibration there is no trailing
    /// yield.
    /// </summary>
    public static System.Collections.IEnumerator PlayVibrationBothHands(float duration, float frequency, float amplitude)
    {
        //start vibration
        OVRInput.SetControllerVibration(frequency, amplitude, OVRInput.Controller.LTouch);
        OVRInput.SetControllerVibration(frequency, amplitude, OVRInput.Controller.RTouch);

        //wait (seconds)
        yield return new WaitForSeconds(duration);

        //Stop vibration
        OVRInput.SetControllerVibration(0, 0, OVRInput.Controller.LTouch);
        OVRInput.SetControllerVibration(0, 0, OVRInput.Controller.RTouch);
    }
}
