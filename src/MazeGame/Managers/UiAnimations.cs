using DG.Tweening;
using TMPro;
using UnityEngine;

namespace MazeGame.Managers
{
    /// <summary>
    /// Reward animations on the top UI canvas. They are only visual: every caller credits the
    /// economy itself, so nothing here changes a balance.
    /// </summary>
    public class UiAnimations : MonoBehaviour
    {
        public enum RewardItem
        {
            Coins
        }

        #region SerializedFields

        // One flying coin, instantiated under this object.
        [SerializeField] private GameObject _coinPrefab;

        // Where the coins land: the coin icon of the top bar.
        [SerializeField] private RectTransform _coinTarget;

        // The coin amount of the top bar, counted up while the coins land.
        [SerializeField] private TextMeshProUGUI _coinCounterText;

        // The "+ amount" label that rises from the start position.
        [SerializeField] private TextMeshProUGUI _amountTextPrefab;

        #endregion SerializedFields

        #region Fields

        private const float ITEM_INTERVAL = 0.04f;
        private const float POP_DURATION = 0.2f;
        private const float RISE_DURATION = 0.35f;
        private const float FLY_DURATION = 0.5f;
        private const float LABEL_DURATION = 1f;
        private const float STAR_INTERVAL = 0.15f;
        private const float STAR_DURATION = 0.6f;
        private const float PUNCH_DURATION = 0.2f;

        public static UiAnimations instance;

        #endregion Fields

        #region MonoBehaviour Methods

        private void Awake()
        {
            instance = this;
        }

        #endregion MonoBehaviour Methods

        #region Public Methods

        /// <summary>
        /// Shows "+ amount" at the position, then pops up count items that first rise and spread,
        /// then fly one after another to the item's top bar icon. The count is only how many
        /// items fly, e.g. 20 coins for an amount of 150. With countUpCounter the top bar amount
        /// counts up to the balance as the items land, instead of showing the new balance at once.
        /// </summary>
        public void AnimateReceiveItemVertical(Vector3 position, int count, RewardItem item, int amount, bool countUpCounter = false)
        {
            GameObject prefab = null;
            RectTransform target = null;
            TextMeshProUGUI counter = null;
            switch (item)
            {
                case RewardItem.Coins:
                    prefab = _coinPrefab;
                    target = _coinTarget;
                    counter = countUpCounter ? _coinCounterText : null;
                    break;
            }

            ShowAmount(position, amount);
            if (count <= 0 || prefab == null || target == null)
            {
                return;
            }

            int landed = 0;
            int startValue = 0;
            for (int i = 0; i < count; i++)
            {
                GameObject flyingItem = Instantiate(prefab, transform);
                flyingItem.transform.position = position;
                flyingItem.transform.localScale = Vector3.zero;

                float delay = i * ITEM_INTERVAL;
                Vector3 top = position + new Vector3(Random.Range(-0.1f, 0.1f) * Screen.width, Random.Range(0.05f, 0.15f) * Screen.height, 0f);
                flyingItem.transform.DOScale(1f, POP_DURATION).SetDelay(delay).SetEase(Ease.OutBack);
                flyingItem.transform.DOMove(top, RISE_DURATION).SetDelay(delay).SetEase(Ease.OutQuad).OnComplete(() =>
                {
                    flyingItem.transform.DOMove(target.position, FLY_DURATION).SetEase(Ease.OutSine).OnComplete(() =>
                    {
                        landed++;
                        Destroy(flyingItem);
                        PunchTarget(target);

                        if (counter != null)
                        {
                            // The caller credits the coins in the same frame as the call, so by
                            // the first landing the balance already holds the amount.
                            if (landed == 1)
                            {
                                startValue = Mathf.Max(0, UserDataManager.RocoinAmount - amount);
                            }
                            int shown = landed >= count ? UserDataManager.RocoinAmount : startValue + amount * landed / count;
                            counter.text = shown.ToString();
                        }
                    });
                });
            }
        }

        /// <summary>
        /// Moves the earned star holders one after another onto the target, shrinking them, and
        /// hides each on arrival. The holders are re-parented to the target; LevelCompletedScreen
        /// puts them back under their own parent, active and at full scale, before the next run.
        /// </summary>
        public void AnimateStarsReceive(RectTransform[] stars, RectTransform target)
        {
            for (int i = 0; i < stars.Length; i++)
            {
                RectTransform star = stars[i];
                if (star == null)
                {
                    continue;
                }

                float delay = i * STAR_INTERVAL;
                star.SetParent(target, true);
                star.DOScale(0.5f, STAR_DURATION).SetDelay(delay);
                star.DOMove(target.position, STAR_DURATION).SetDelay(delay).SetEase(Ease.InOutBack).OnComplete(() =>
                {
                    star.gameObject.SetActive(false);
                    PunchTarget(target);
                });
            }
        }

        #endregion Public Methods

        #region Private Methods

        private void ShowAmount(Vector3 position, int amount)
        {
            if (_amountTextPrefab == null || amount <= 0)
            {
                return;
            }

            TextMeshProUGUI label = Instantiate(_amountTextPrefab, transform, false);
            label.text = "+ " + amount;
            label.transform.position = position;
            label.transform.DOMoveY(position.y + Screen.height * 0.1f, LABEL_DURATION).SetEase(Ease.OutQuad).OnComplete(() =>
            {
                Destroy(label.gameObject);
            });
        }

        private static void PunchTarget(Transform target)
        {
            // Completing the running punch first brings the icon back to its scale, so quick
            // landings don't make it grow.
            target.DOComplete();
            target.DOPunchScale(Vector3.one * 0.2f, PUNCH_DURATION);
        }

        #endregion Private Methods
    }
}
