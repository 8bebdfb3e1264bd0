using MazeGame.Managers;
using UnityEngine;

namespace MazeGame.UI
{
    /// <summary>
    /// The contact-us popup, opened from the settings popup's support button and from the
    /// feedback banner, which finds it by this component so it is not opened twice.
    /// </summary>
    public class PopContactUs : MonoBehaviour
    {
        #region Button_Logic

        /// <summary>
        /// Steps back in the popup sequence, so opened from the settings it returns there.
        /// </summary>
        public void BtnClosePopUp()
        {
            Manager<AudioManager>.Instance.PlayEffect(Manager<AudioManager>.Instance.sfxUiButtonClick);
            Manager<MenuManager>.Instance.GoBackInScreenFlow();
        }

        #endregion
    }
}
