/*
 * Gives an LED sprite a random colour from _ledColors at Start. Once EnableLight is called, the
 * LED toggles between visible and invisible at random intervals through a coroutine that restarts
 * itself. _toggleCoroutine holds the newest handle and also serves as the running flag for
 * EnableLight, DisableLight and OnEnable.
 */
using System.Collections;
using System.Collections.Generic;
using System;
using UnityEngine;
using DG.Tweening;

namespace MazeGame.Core
{
    public class LedLightMechanic : MonoBehaviour
    {
        [SerializeField] private List<Color> _ledColors;

        private SpriteRenderer _spriteRenderer;
        private Coroutine _toggleCoroutine;

        private const float MAXWAITTIME = 0.7f;
        private const float MINWAITTIME = 0.1f;
        private const float FADETIMESPRITE = 0.1f;

        // Start is called before the first frame update
        public void Start()
        {
            _spriteRenderer = GetComponent<SpriteRenderer>();
            // The integer Random.Range excludes its upper bound, so every index in the list can be
            // chosen, but the list must not be empty.
            _spriteRenderer.color = _ledColors[UnityEngine.Random.Range(0, _ledColors.Count)];
        }

        public void EnableLight()
        {
            // The guard stops a second toggle chain from starting while one is running.
            if (_toggleCoroutine == null)
            {
                _toggleCoroutine = StartCoroutine(ToggleLight(UnityEngine.Random.Range(MINWAITTIME, MAXWAITTIME)));
            }
        }
        private IEnumerator ToggleLight(float waitTime)
        {
            yield return new WaitForSeconds(waitTime);
            // if color is clear
            if (_spriteRenderer.color.a <= 0.000001f)
            {
                _spriteRenderer.DOFade(1, FADETIMESPRITE);
            }
            else
            {
                _spriteRenderer.DOFade(0, FADETIMESPRITE);
            }
            // Each step starts the next one and stores its handle, so DisableLight stops the
            // pending step.
            _toggleCoroutine = StartCoroutine(ToggleLight(UnityEngine.Random.Range(MINWAITTIME, MAXWAITTIME)));
        }

        public void DisableLight()
        {
            StopCoroutine(_toggleCoroutine);
            _toggleCoroutine = null;
            _spriteRenderer.DOFade(0, FADETIMESPRITE);
        }

        public void OnEnable()
        {
            // Unity stops a behaviour's coroutines when its object is disabled. If a chain was
            // running, it restarts after a random delay of 0 to 0.7 seconds.
            if (_toggleCoroutine != null)
            {
                _toggleCoroutine = StartCoroutine(ToggleLight(UnityEngine.Random.Range(0f, MAXWAITTIME)));
            }
        }
    }
}
