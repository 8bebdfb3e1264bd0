/*
 * Sets up an orthographic camera where one world unit equals one screen pixel, with the
 * bottom-left corner at the origin.
 */
using System.Collections;using System.Collections.Generic;using UnityEngine;
public class ParticleCamera : MonoBehaviour {
    private void Awake() {
        GetComponent<Camera>().aspect = Camera.main.aspect;    }

    void Start() {
        // With a height of 1081, integer division gives 540, so 0.5 is added to reach 540.5.
        float yFraction = Screen.height % 2 == 0 ? 0 : 0.5f;
        transform.gameObject.GetComponent<Camera>().orthographicSize = Screen.height / 2 + yFraction;
        transform.position = new Vector3(Screen.width / 2, Screen.height / 2 + yFraction, transform.position.z);
    }
}
