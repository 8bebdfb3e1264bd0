/*
 * Runs the finish marker: it starts four ring animations one second apart, marks the floor tile
 * beneath it as the finish tile, reports whether a blockable sits on it, and spawns a particle
 * effect when the finish is reached.
 */
using System.Collections;
using DG.Tweening;
using General.Extensions;
using General.Util;
using UnityEngine;
using MazeGame.Managers;

namespace MazeGame.Core
{
    public class FinishMechanic : FloorPuzzleElementBaseMechanic
    {
        [SerializeField]
        private FinishRingMechanic[] _rings;

        [SerializeField]
        private LayerMask _blockableLayer;

        [SerializeField]
        private LayerMask _floorLayer;
        /// <summary>
        /// Ring 0 starts in Start, so the coroutine begins with ring 1.
        /// </summary>
        private int _currentIndexRing = 1;

        [SerializeField]
        private GameObject _finishParticle;


        private void Start()
        {
            _rings[0].AnimateRing();
            StartCoroutine(WaitForNextScale());

            SetFloorToFinishTile();
        }

        private void SetFloorToFinishTile()
        {
            // The zero direction turns the cast into a test of the point at the finish position.
            RaycastHit2D hit = Physics2D.Raycast(transform.position, Vector2.zero, 0.1f, _floorLayer);
            if (hit.collider != null)
            {
                hit.collider.GetComponent<FloorBaseMechanic>().IsFinishTile = true;
            }
        }

        private IEnumerator WaitForNextScale()
        {
            yield return new WaitForSeconds(1);
            _rings[_currentIndexRing].AnimateRing();
            _currentIndexRing++;

            // Stops after ring 3, so _rings needs at least four entries; rings 1, 2 and 3 start at
            // 1 s, 2 s and 3 s.
            if (_currentIndexRing < 4)
            {
                StartCoroutine(WaitForNextScale());
            }
        }

        public bool IsThereAMechanicOnMe()
        {
            RaycastHit2D hitBlockable = Physics2D.Raycast(transform.position, Vector2.zero,
              Manager<LevelManager>.Instance.CurrentActiveLevel.Properties.TileSize / 4, _blockableLayer);

            if (hitBlockable.collider != null)
            {
                return true;
            }
            return false;

        }

        public void FinishReached()
        {
            // Without an assigned particle, nothing is spawned.
            if (_finishParticle == null)
            {
                return;
            }
            GameObject particle = Instantiate(_finishParticle);
            particle.transform.SetParent(transform);
            particle.transform.localScale = Vector3.one;
            particle.transform.localPosition = Vector3.zero;
        }

    }
}
