/*
 * Resets a level-start banner: on Awake it puts the moved element back at its start anchor and
 * picks a localization term based on whether the active level is a tutorial. Each time the banner
 * is enabled, it also asks the menu manager to close all open popups.
 */
using DG.Tweening;
using I2.Loc;
using MazeGame.Managers;
using TMPro;
using UnityEngine;

namespace MazeGame.UI
{
    public class StartLevelBannerPopUp : MonoBehaviour
    {
        [SerializeField] Localize _localize;
        [SerializeField] RectTransform _startPosition;
        [SerializeField] RectTransform _toGoPosition;
        [SerializeField] RectTransform _objectToMove;
        [SerializeField] TextMeshProUGUI _textGo;


        void Awake()
        {
            ResetToDefaultValues();
        }

        void OnEnable()
        {
            //Account for abnomral situation.
            Manager<MenuManager>.Instance.CloseAllPopupsInSequence();
        }

        public void ResetToDefaultValues()
        {
            _objectToMove.position = _startPosition.position;
            if (Manager<LevelManager>.Instance.CurrentActiveLevel.Properties.IsTutorial)
            {
                _localize.Term = "txtTutorial";
            } else
            {
                _localize.Term = "txtGoForIt";
            }
            // The term is stored, but Localize is disabled and the label cleared, so the banner
            // starts with blank text.
            _localize.enabled = false;
            _textGo.text = "";

        }
    }
}
