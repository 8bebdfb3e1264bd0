/*
 * Hides its game object at Start unless the app runs as beta.
 */
using UnityEngine;

public class DisableObjectWhenRunningAsRelease : MonoBehaviour
{
    void Start() {
        if (!AppSettings.IsRunningAsBeta) {
            gameObject.SetActive(false);
        }
    }
}
