/*
 * Scrolls the renderer's main texture each frame by USpeed and VSpeed per second, wrapping each
 * offset with modulo 1 so it stays between -1 and 1.
 */
using UnityEngine;using System.Collections;
public class UVAnimator : MonoBehaviour {
    public float USpeed;    public float VSpeed;
    void Start() {
    }
    void Update() {
        Vector2 offset = GetComponent<Renderer>().material.mainTextureOffset + new Vector2(USpeed * Time.deltaTime, VSpeed * Time.deltaTime);     offset.x %= 1; offset.y %= 1;
        GetComponent<Renderer>().material.mainTextureOffset = offset;
    }
}
