// Stand-in for UnityEngine.UI graphics (Graphic, MaskableGraphic, Image, RectMask2D): they keep the values set, nothing is drawn.
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public abstract class Graphic : UIBehaviour
    {
        [SerializeField] private Color m_Color = Color.white;
        [SerializeField] private Material m_Material;

        public virtual Color color
        {
            get { return m_Color; }
            set { m_Color = value; }
        }

        public virtual Material material
        {
            get { return m_Material; }
            set { m_Material = value; }
        }

        public RectTransform rectTransform
        {
            get { return transform as RectTransform; }
        }

        public virtual Texture mainTexture
        {
            get { return s_WhiteTexture; }
        }

        // Unity's fallback texture (4 x 4 white) for graphics with no texture of their own.
        protected static readonly Texture s_WhiteTexture = new Texture { width = 4, height = 4 };
    }

    public abstract class MaskableGraphic : Graphic
    {
    }

    public class Image : MaskableGraphic
    {
        [SerializeField] private Sprite m_Sprite;
        [SerializeField] private float m_FillAmount = 1f;

        public Sprite sprite
        {
            get { return m_Sprite; }
            set { m_Sprite = value; }
        }

        public float fillAmount
        {
            get { return m_FillAmount; }
            set { m_FillAmount = System.Math.Clamp(value, 0f, 1f); }
        }

        public override Texture mainTexture
        {
            get { return m_Sprite != null && m_Sprite.texture != null ? m_Sprite.texture : s_WhiteTexture; }
        }

        // The rect takes the sprite's pixel size (canvas reference of 100 pixels per unit).
        public void SetNativeSize()
        {
            if (m_Sprite == null || rectTransform == null)
            {
                return;
            }
            float scale = 100f / m_Sprite.pixelsPerUnit;
            rectTransform.anchorMax = rectTransform.anchorMin;
            rectTransform.sizeDelta = new Vector2(m_Sprite.rect.width * scale, m_Sprite.rect.height * scale);
        }
    }

    public class RectMask2D : UIBehaviour
    {
    }
}
