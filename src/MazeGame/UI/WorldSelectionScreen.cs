/*
 * World selection screen that rebuilds its button grid on each enable and switches to the level
 * selection or shop screen through the menu manager. Choosing a world sets it on the level manager
 * before level selection is shown.
 */
using MazeGame.Managers;
using MazeGame.Util.Extensions;
using UnityEngine;
using UnityEngine.UI;

namespace MazeGame.UI
{
    public class WorldSelectionScreen : ScreenBase
    {
        private const string BTN_TEXT_COMINGSOON = "Coming soon!";

        [SerializeField]
        private Button _worldButtonPrefab;

        [SerializeField]
        private Transform _contentGridTransform = default;
        
        private void OnEnable()
        {
            // Clearing first keeps buttons from stacking up across enables.
            DestroyAllWorldButtons();
            LoadWorldButtons();
        }

        private void DestroyAllWorldButtons()
        {
            while (_contentGridTransform.childCount > 0)
            {
                Transform child = _contentGridTransform.GetChild(0);

                child.SetParent(null); // If we just delete the child this function will not work since the list child count will not decrease
                Destroy(child.gameObject);
            }
        }

        public void BtnUpgradeOpenShop()
        {
            OpenBoosterShop();
        }

        private void BtnWorldGoToLevelSelectionScreen(int world)
        {
            this.GoToLevelSelection(world);
        }

        public void LoadWorldButtons()
        {
        }

        private void GoToLevelSelection(int world)
        {
            // The world is set before the switch, so the level selection screen already has it
            // when it is shown.
            Manager<LevelManager>.Instance.SetWorld(world);
            Manager<MenuManager>.Instance.ShowScreen(ScreenType.LevelSelection);
        }

        private void OpenBoosterShop()
        {
            Manager<MenuManager>.Instance.ShowScreen(ScreenType.Shop);
        }
    }
}
