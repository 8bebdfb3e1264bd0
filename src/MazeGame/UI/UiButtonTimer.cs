namespace MazeGame.UI
{
    using DG.Tweening;
    using UnityEngine;
    using UnityEngine.UI;

    /// <summary>
    /// Drains a fill image over a set time and removes its own object when the countdown ends or is
    /// killed.
    /// </summary>
    public class UiButtonTimer : MonoBehaviour
    {
        [SerializeField] 
        private GameObject _fillImage;

        /// <summary>
        /// Starts the timer and destroys it on complete
        /// </summary>
        /// <param name="time"></param>
        public void StartTimer(float time)
        {
            // Destroy is hooked to both kill and complete, so the object goes away whether the
            // countdown finishes or is stopped early.
            _fillImage.GetComponent<Image>().DOFillAmount(0f, time).SetEase(Ease.Linear).OnKill(delegate { Destroy(gameObject); }).OnComplete(delegate { Destroy(gameObject); });
        }

        /// <summary>
        /// if this gameobject gets destroyed for whatever reason kill the tweener
        /// </summary>
        private void OnDestroy()
        {
            // Stops the fill tween so it does not keep touching the image after this object is
            // gone.
            _fillImage.GetComponent<Image>().DOKill();
        }
    }
}
