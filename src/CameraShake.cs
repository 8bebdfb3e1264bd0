using UnityEngine;
using DG.Tweening;

public class CameraShake : MonoBehaviour
{
    public static void CameraShakeHit()
    {
        // Completing any running tween first keeps shakes from stacking on top of each other.
        Camera.main.transform.DOComplete(false);
        //In case you're wondering: the various arguments in DOShakePosition are: duration, strength, vibrato, randomness, fadeOut, and snapping
        Camera.main.transform.DOShakePosition(0.2f, 20, 10, 90, false, true);
    }
}
