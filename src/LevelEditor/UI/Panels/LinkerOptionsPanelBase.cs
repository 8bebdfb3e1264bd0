/*
 * Manages a list of level objects linked to another object, which the user picks while the editor
 * is in link mode. ToggleSetLinkedObjects is the entry point: the first press enters link mode
 * with empty lists, and the second press returns to normal, logs the collected ids and deselects
 * the picked objects. Subclasses must fill LinkedObjectsIds and LinkedObjects and set
 * _levelCreationManager before any toggle, because every method here reads them without a null
 * check.
 */
using System.Collections.Generic;
using UnityEngine;

namespace LevelEditor.UI.Panels
{
    using Core.LevelObjects;
    using Managers;
    using TMPro;
    using Util.Extensions;

    public class LinkerOptionsPanelBase : MonoBehaviour
    {
        [SerializeField] private TextMeshProUGUI LinkButtonText;

        protected LevelCreationManager _levelCreationManager;
        protected PanelManager         _panelManager;

        public List<string>           LinkedObjectsIds { get; set; }
        public List<SelectableSettingsBase> LinkedObjects    { get; set; }

        private void Start()
        {

        }

        /// <summary>
        /// Entering link mode always starts from fresh empty lists, so re-linking replaces any
        /// earlier picks instead of adding to them.
        /// </summary>
        public void ToggleSetLinkedObjects()
        {
            if (_levelCreationManager.State == State.SetLinkedObjects)
            {
                _levelCreationManager.State = State.None;
                LinkButtonText.text      = "Link Objects";
                ReadLinkedObjectsIds();
                DeselectLinkedObjects();
            }
            else
            {
                _levelCreationManager.State = State.SetLinkedObjects;
                LinkButtonText.text      = "Confirm linked objects";
                ResetLinkedObjects();
            }
        }

        public void DeselectLinkedObjects()
        {
            foreach (var LinkedObject in LinkedObjects) LinkedObject.Deselect();
        }

        public void ResetLinkedObjects()
        {
            DeselectLinkedObjects();
            LinkedObjectsIds = new List<string>();
            LinkedObjects    = new List<SelectableSettingsBase>();
        }

        /// <summary>
        /// Joins the ids with no separator, so ["a","b"] logs "2, linked elements are: ab".
        /// </summary>
        public void ReadLinkedObjectsIds()
        {
            var Ids = "";
            foreach (var LinkedObjectsId in LinkedObjectsIds) Ids += LinkedObjectsId;

            Debug.Log(LinkedObjectsIds.Count + ", linked elements are: " + Ids);
        }
    }
}
