/*
 * Sizes this object's UI Image against a referenced loading RectTransform once at Start. A texture
 * shorter than the reference height is stretched to that height at its own aspect ratio; otherwise
 * the image takes the reference width and keeps the texture's pixel height.
 */
using UnityEngine;
using UnityEngine.UI;

public class BackgroundCropping : MonoBehaviour
{
    [SerializeField]
	private Transform _loadingTransform;

	private Texture _background;

	// Use this for initialization
	void Start()
	{
		SetBackgroundImage();
	}
	
	void SetBackgroundImage()
	{
		var imageRenderer = GetComponent<Image>();
		float imageAspectRatio = (float)imageRenderer.mainTexture.width / imageRenderer.mainTexture.height;
		int imageWidth = imageRenderer.mainTexture.width;
		int imageHeight = imageRenderer.mainTexture.height;

		// The cast needs _loadingTransform to be a RectTransform, or an InvalidCastException is
		// thrown.
		var transformForScaling = (RectTransform)_loadingTransform;

		float width = transformForScaling.sizeDelta.x;
        float height = transformForScaling.sizeDelta.y;

		Debug.Log("Transform Width: " + width);
		Debug.Log("Transform Height: " + height);

		Debug.Log("ImageHeight:" + imageHeight);
		Debug.Log("ImageWidth:" + imageWidth);

        var rectTransform = (RectTransform)transform;

        // E.g. target height 2000 with a 1080x1920 texture (ratio 0.5625) gives a width of about
        // 1125.
        if (imageHeight < height)
		{
			Debug.Log("1");
			rectTransform.sizeDelta =
			  new Vector2(height * imageAspectRatio, height);

		}
		else
		{
			Debug.Log("2");
			rectTransform.sizeDelta =
			  new Vector2(width, imageHeight);
		}
	}
}
