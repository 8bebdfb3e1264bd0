/*
 * Base MonoBehaviour whose helper sizes a new object and places it at a parent's origin.
 */
namespace MazeGame.Factories
{
    using UnityEngine;

    public class FactoryBase : MonoBehaviour
    {
        protected void SetTransform(GameObject go, Transform parent, float sizeX, float sizeY)
        {
            go.transform.localScale = new Vector2(sizeX, sizeY);
            // SetParent keeps the world transform, so the scale set above is kept in world space.
            go.transform.SetParent(parent);
            go.transform.localPosition = Vector3.zero;
            go.transform.localRotation = Quaternion.Euler(Vector3.zero);
        }
    }
}
