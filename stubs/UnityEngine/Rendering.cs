// Stand-in for UnityEngine's renderers and particle systems: plain components that keep their values; nothing is drawn.
namespace UnityEngine
{
    /// <summary>
    /// In Unity, Renderer.material copies the shared material the first time it is read; this stub
    /// has no shared material and makes a blank new one instead.
    /// </summary>
    public class Renderer : Component
    {
        private Material _material;

        public bool enabled { get; set; } = true;
        public int sortingOrder { get; set; }

        // Like Unity, the renderer gets its own material on first use.
        public Material material
        {
            get => _material ??= new Material();
            set => _material = value;
        }
    }

    public class SpriteRenderer : Renderer
    {
        public Sprite sprite { get; set; }
        public Color color { get; set; } = Color.white;

        // World-space box of the sprite (zero size without one) under the transform's scale and rotation.
        public Bounds bounds
        {
            get
            {
                Bounds local = sprite != null ? sprite.bounds : new Bounds(Vector3.zero, Vector3.zero);
                Vector3 s = transform.lossyScale;
                Quaternion r = transform.rotation;
                Vector3 ax = r * new Vector3(local.extents.x * s.x, 0, 0), ay = r * new Vector3(0, local.extents.y * s.y, 0);
                Vector3 ext = new Vector3(System.Math.Abs(ax.x) + System.Math.Abs(ay.x), System.Math.Abs(ax.y) + System.Math.Abs(ay.y), 0);
                return new Bounds(transform.position + r * Vector3.Scale(local.center, s), ext * 2f);
            }
        }
    }

    public class TrailRenderer : Renderer
    {
        public float widthMultiplier { get; set; } = 1f;
    }

    public class ParticleSystem : Component
    {
        private Color _startColor = Color.white;
        private float _startSize = 1f;

        public bool isPlaying { get; private set; }
        public MainModule main => new MainModule(this);

        public void Play(bool withChildren = true) => Each(withChildren, p => p.isPlaying = true);
        public void Stop(bool withChildren = true) => Each(withChildren, p => p.isPlaying = false);

        private void Each(bool withChildren, System.Action<ParticleSystem> act)
        {
            if (!withChildren)
            {
                act(this);
                return;
            }
            foreach (ParticleSystem p in GetComponentsInChildren<ParticleSystem>(true))
            {
                act(p);
            }
        }

        /// <summary>
        /// Only a constant is kept here. Unity's MinMaxCurve can also hold curves and random ranges
        /// between two values or two curves.
        /// </summary>
        public struct MinMaxCurve
        {
            public float constant;

            public static implicit operator MinMaxCurve(float value) => new MinMaxCurve { constant = value };
        }

        /// <summary>
        /// Only a single colour is kept here. Unity's MinMaxGradient can also hold gradients and
        /// random choices between two colours or two gradients.
        /// </summary>
        public struct MinMaxGradient
        {
            public Color color;

            public static implicit operator MinMaxGradient(Color value) => new MinMaxGradient { color = value };
        }

        // Like Unity's, a view that writes through to its particle system.
        public struct MainModule
        {
            private readonly ParticleSystem _system;

            internal MainModule(ParticleSystem system)
            {
                _system = system;
            }

            public MinMaxGradient startColor
            {
                get => _system._startColor;
                set => _system._startColor = value.color;
            }

            public MinMaxCurve startSize
            {
                get => _system._startSize;
                set => _system._startSize = value.constant;
            }
        }
    }
}
