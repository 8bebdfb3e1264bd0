/*
 * Pairs a screen GameObject with its ScreenType, both fixed at construction.
 */
using UnityEngine;

namespace MazeGame.Util.Extensions
{
    public class ScreenInfo
    {
        public GameObject Screen { get; private set; }
        public ScreenType Type { get; private set; }

        public ScreenInfo(GameObject screen, ScreenType type)
        {
            Screen = screen;
            Type = type;
        }
    }
}
