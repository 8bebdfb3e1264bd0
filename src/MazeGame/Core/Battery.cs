using DG.Tweening;
using MazeGame.Animations;
using MazeGame.Managers;
using MazeGame.UI;
using UnityEngine;
using UnityEngine.UI;

namespace MazeGame.Core
{
    /// <summary>
    /// HUD battery of the level being played. Every tile the player enters costs one unit of
    /// energy; hits and battery pickups change it in percent of the level's total. The star
    /// thresholds count spent energy (moves), as the level editor writes them: three stars while
    /// no more than threeStar is spent, two while no more than twoStar, otherwise one.
    /// </summary>
    public class Battery : MonoBehaviour
    {
        #region Events
        public delegate void BatteryDataChanged(int stars);

        public delegate void BatteryEnergyLevelPercentageChanged(float percentage);

        /// <summary>
        /// Raised with the new star amount whenever it changes.
        /// </summary>
        public event BatteryDataChanged OnChangeBatteryData;

        /// <summary>
        /// Raised with the energy left as a fraction of the total (0 to 1) after every change.
        /// </summary>
        public event BatteryEnergyLevelPercentageChanged OnBatteryEnergyLevelPercentageChanged;
        #endregion

        #region Inspectorfields Objects
        /// <summary>
        /// Filled image of the battery meter; its fill amount shows the energy left.
        /// </summary>
        [SerializeField]
        private Image _fillImage = null;
        #endregion

        private const float EMPTYTIME = 0.1f;
        private const float TUTORIALFILLTIME = 1f;

        private float _totalEnergy;
        private float _threeStarEnergy;
        private float _twoStarEnergy;
        private float _currentEnergy;
        private int _currentStars;
        private bool _isEmpty;

        public float EnergyPercentage => _totalEnergy > 0 ? _currentEnergy / _totalEnergy : 0;

        #region Public methods
        public void StartNewLevel(float total, float threeStar, float twoStar)
        {
            _totalEnergy = total;
            _threeStarEnergy = threeStar;
            _twoStarEnergy = twoStar;
            _currentEnergy = total;
            _isEmpty = false;
            _currentStars = CurrentStarAmount();

            _fillImage.DOKill();
            _fillImage.fillAmount = 1;
            OnBatteryEnergyLevelPercentageChanged?.Invoke(EnergyPercentage);
        }

        public int CurrentStarAmount()
        {
            float spentEnergy = _totalEnergy - _currentEnergy;
            if (spentEnergy <= _threeStarEnergy)
            {
                return 3;
            }
            if (spentEnergy <= _twoStarEnergy)
            {
                return 2;
            }
            return 1;
        }

        /// <param name="amount">Units of energy, or percent of the total when isPercentage.</param>
        /// <param name="duration">Time the meter takes to show the change.</param>
        public void DecreaseEnergy(float amount, bool isPercentage, float duration)
        {
            if (_isEmpty)
            {
                return;
            }

            // Energy may reach zero; the level is lost only when a step or hit finds nothing
            // left, so a level can still be finished with its last unit of energy. The player
            // then stops and spins, and the revive pop-up counts down to the failed screen.
            if (_currentEnergy <= 0)
            {
                _isEmpty = true;
                ActiveLevel level = Manager<LevelManager>.Instance.CurrentActiveLevel;
                if (!level.LevelIsFinished)
                {
                    level.GameOver = true;
                    level.Properties.Player.StopMoving(level.Properties.Player.transform.position);
                    level.Properties.Player.MoveIsNotAllowed = true;
                    level.Properties.Player.GetComponent<PlayerAnimation>().PlayReviveAnimation();
                }
                return;
            }

            SetEnergy(_currentEnergy - ToEnergy(amount, isPercentage), duration);
        }

        /// <param name="source">Name of what gave the energy, shown on the beta debug panel.</param>
        public void IncreaseEnergy(float amount, bool isPercentage, string source, float duration)
        {
            if (_isEmpty)
            {
                return;
            }

            SetEnergy(_currentEnergy + ToEnergy(amount, isPercentage), duration);

            if (AppSettings.IsRunningAsBeta)
            {
                Manager<DebugGameplayPanel>.Instance.UpdateEnergyEvent(source, isPercentage, amount);
            }
        }

        /// <summary>
        /// Drains the battery at once. The caller ends the level itself (PlayerMechanic's deadly
        /// hits), so no run-out is raised from here.
        /// </summary>
        public void SetEmptyBattery()
        {
            _isEmpty = true;
            SetEnergy(0, EMPTYTIME);
        }

        /// <summary>
        /// Fills the battery up again after a revive, so the level goes on.
        /// </summary>
        public void RefillBattery()
        {
            _isEmpty = false;
            SetEnergy(_totalEnergy, TUTORIALFILLTIME);
        }

        /// <summary>
        /// Shows an empty meter without changing the energy, ahead of AnimateTutorialBattery.
        /// </summary>
        public void AnimateToEmpty()
        {
            _fillImage.DOKill();
            _fillImage.DOFillAmount(0, EMPTYTIME).SetEase(Ease.Linear);
        }

        /// <summary>
        /// Fills the meter up to the energy left, so the tutorial can show the battery charging.
        /// </summary>
        public void AnimateTutorialBattery()
        {
            _fillImage.DOKill();
            _fillImage.DOFillAmount(EnergyPercentage, TUTORIALFILLTIME).SetEase(Ease.Linear);
        }
        #endregion

        #region Private methods
        private float ToEnergy(float amount, bool isPercentage)
        {
            return isPercentage ? _totalEnergy * amount / 100f : amount;
        }

        private void SetEnergy(float energy, float duration)
        {
            _currentEnergy = Mathf.Clamp(energy, 0, _totalEnergy);

            _fillImage.DOKill();
            _fillImage.DOFillAmount(EnergyPercentage, duration).SetEase(Ease.Linear);
            OnBatteryEnergyLevelPercentageChanged?.Invoke(EnergyPercentage);

            int stars = CurrentStarAmount();
            if (stars != _currentStars)
            {
                _currentStars = stars;
                OnChangeBatteryData?.Invoke(stars);
            }
        }
        #endregion
    }
}
