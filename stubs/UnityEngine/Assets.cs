// Stand-in for UnityEngine's asset types (Texture, Sprite, Material): plain objects that keep their values.
namespace UnityEngine
{
    public class Texture : Object
    {
        public int width { get; set; }
        public int height { get; set; }
    }

    public class Sprite : Object
    {
        public Texture texture;
        public Rect rect;
        public float pixelsPerUnit = 100f;

        // Local bounds around a centred pivot, in world units.
        public Bounds bounds => new Bounds(Vector3.zero, rect.size / pixelsPerUnit);
    }

    public class Material : Object
    {
        public Vector2 mainTextureOffset;
    }
}
