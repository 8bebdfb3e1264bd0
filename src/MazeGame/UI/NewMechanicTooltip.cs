/*
 * Fills a tooltip with a mechanic's description and icon, sizes the icon to the sprite's native
 * pixel size and lets the text container grow to fit.
 */
using I2.Loc;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace MazeGame.UI
{
    public class NewMechanicTooltip : MonoBehaviour
    {
        #region SERIALIZED FIELDS

        [Header("Objects")]
        [SerializeField] private TextMeshProUGUI _descriptionText;

        [SerializeField] private Image _mechanicIcon;

        #endregion

        public void Initialize(Sprite icon, string description)
        {
            _descriptionText.text = description;
            
            // Set Mechanic Icons
            _mechanicIcon.sprite = icon;
            _mechanicIcon.SetNativeSize();
            
            // Set after the text is assigned, so the container fits the new description.
            _descriptionText.autoSizeTextContainer = true;
        }
    }
}
