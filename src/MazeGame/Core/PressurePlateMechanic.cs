/*
 * Tracks which objects stand on a pressure plate and switches its linked mechanics. The first
 * occupant swaps in the activated sprite and calls ExecuteMechanic on each linked object. Further
 * occupants only join the list. When the last tracked Player, Enemy or MoveBox leaves, the plate
 * restores its starting sprite and calls ExecuteMechanic on the links again. Exits are ignored
 * once the level is finished or lost.
 */
using System.Collections.Generic;
using UnityEngine;
using MazeGame.Managers;

namespace MazeGame.Core
{
    public class PressurePlateMechanic : MonoBehaviour, IInteractableInterface
    {
        [SerializeField] private Sprite _activatedSprite;
        private List<ILinkedMechanicInterface> _linkedObjects;
        private Sprite _nonActivatedSprite;
        private const float HIGHLIGHTTIME = 2f;
        private int _amountOccupied;
        /// <summary>
        /// Objects currently on the plate; the plate counts as pressed while this list is not
        /// empty.
        /// </summary>
        private List<GameObject> _currentOccupied = new List<GameObject>();

        private void Start()
        {
            // The sprite the renderer starts with is kept as the released look that ExitPlate
            // restores.
            _nonActivatedSprite = GetComponent<SpriteRenderer>().sprite;
        }

        /// <summary>
        /// Must be called before the plate is used or released, since both loop over this list.
        /// </summary>
        public void Initialize(List<ILinkedMechanicInterface> linkedObjects)
        {
            _linkedObjects = linkedObjects;
        }
        
        /// <summary>
        /// Straight-line distance from the plate's centre to the given point.
        /// </summary>
        public float Distance(Vector2 fromPosition)
        {
            return Vector2.Distance(transform.position, fromPosition);
        }
        
        public void UseItem(bool fromPlayer)
        {
        }

        private void OnTriggerEnter2D(Collider2D collision)
        {
            if(Manager<LevelManager>.Instance.CurrentActiveLevel.LevelIsFinished)
            {
                return;
            }
            
            General.Extensions.Tags tag = General.Util.Utility.ParseEnum(collision.tag, General.Extensions.Tags.None);
        }

        private void OnTriggerExit2D(Collider2D collision)
        {
            if (Manager<LevelManager>.Instance.CurrentActiveLevel.LevelIsFinished ||
                Manager<LevelManager>.Instance.CurrentActiveLevel.GameOver)
            {
                return;
            }
            General.Extensions.Tags tag = General.Util.Utility.ParseEnum(collision.tag, General.Extensions.Tags.None);
            // Only these three tags are tracked. An object that was never added through UsePlate
            // is ignored here, so it cannot release the plate.
            if (tag == General.Extensions.Tags.Player || tag == General.Extensions.Tags.Enemy ||
                tag == General.Extensions.Tags.MoveBox)
            {
                if (_currentOccupied.Contains(collision.gameObject))
                {
                    _currentOccupied.Remove(collision.gameObject);
                    if (_currentOccupied.Count == 0)
                    {
                        ExitPlate();
                    }
                }
            }
        }

        /// <summary>
        /// Adding the same object twice is ignored. Only the first occupant triggers the links: a
        /// box followed by the player triggers once, and both must leave before the plate releases.
        /// </summary>
        public void UsePlate(GameObject objectOnTop)
        {

            Debug.Log("cur occupied: " + _currentOccupied.Count);
            if (_currentOccupied.Contains(objectOnTop))
            {
                return;
            }
            
            _currentOccupied.Add(objectOnTop);

            if (_currentOccupied.Count > 1)
            {
                return;
            }
            
            GetComponent<SpriteRenderer>().sprite = _activatedSprite;
            foreach (var linkedObj in _linkedObjects)
            {
                // A destroyed linked object is skipped, so pieces later in the list are still
                // triggered.
                if (linkedObj.Equals(null))
                {
                    continue;
                }
                linkedObj.ExecuteMechanic(false, 0f);
            }
        }
        
        /// <summary>
        /// Calls ExecuteMechanic a second time on every live linked object; for toggling mechanics
        /// this switches them back.
        /// </summary>
        public void ExitPlate()
        {
            GetComponent<SpriteRenderer>().sprite = _nonActivatedSprite;

            foreach (var linkedObj in _linkedObjects)
            {
                if (linkedObj.Equals(null))
                {
                    continue;
                }

                linkedObj.ExecuteMechanic(false, 0f);
            }
        }
    }
}
