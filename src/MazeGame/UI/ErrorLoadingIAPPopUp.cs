/*
 * Shown while in-app purchases fail to load: it spins a loading indicator and closes back to the
 * previous screen.
 */
using DG.Tweening;
using MazeGame.Managers;
using UnityEngine;


namespace MazeGame.UI
{
    public class ErrorLoadingIAPPopUp : MonoBehaviour
    {
        [SerializeField]
        private RectTransform _spinner;

        #region Button_Logic

        public void BtnClosePopUp()
        {
            Manager<AudioManager>.Instance.PlayEffect(Manager<AudioManager>.Instance.sfxUiButtonClick);
            _spinner.transform.DOKill();
            Manager<MenuManager>.Instance.GoBackInScreenFlow();
        }

        public void OnEnable()
        {
            // One full turn per second, looped forever (-1) until killed.
            _spinner.transform.DORotate(new Vector3(0f, 0f, 360f), 1f, RotateMode.FastBeyond360)
                .SetLoops(-1);
        }        
        /// <summary>
        /// Kills the spin when the popup is hidden so no tween keeps running on an inactive object.
        /// </summary>
        public void OnDisable()
        {
            _spinner.transform.DOKill();
        }


        #endregion

    }
}
