/*
 * Holds background sprites, materials and colors for each region, filled in the inspector. It
 * derives from Manager. Each getter indexes its own array by region, so the four arrays may differ
 * in length. A region at or past an array's length gives null, or opaque white for colors. The two
 * count getters report only the sprite array and the level-selection material array.
 */
using MazeGame.Managers;
using UnityEngine;

namespace MazeGame.UI
{
    public class BackgroundDefinitions : Manager<BackgroundDefinitions>
    {
        [SerializeField] private Sprite[] _backgroundSprites;
        [SerializeField] private Material[] _backgroundLevelSelectionMaterials;
        [SerializeField] private Material[] _backgroundLevelMaterials;
        [SerializeField] private Color32[] _backgroundLevelColors;

        public Sprite GetSpriteBasedOnRegion(int region)
        {
            if (_backgroundSprites.Length <= region)
            {
                return null;
            }

            return _backgroundSprites[region];
        }

        public Material GetLevelSelectionMaterialBasedOnRegion(int region)
        {
            if (_backgroundLevelSelectionMaterials.Length <= region)
            {
                return null;
            }

            return _backgroundLevelSelectionMaterials[region];
        }

        public Material GetLevelMaterialBasedOnRegion(int region)
        {
            if (_backgroundLevelMaterials.Length <= region)
            {
                return null;
            }

            return _backgroundLevelMaterials[region];
        }

        /// <summary>
        /// Color32 is a struct and cannot be null, so a missing entry falls back to opaque white.
        /// For example, three colors and region 3 gives (255, 255, 255, 255).
        /// </summary>
        public Color32 GetLevelColorBasedOnRegion(int region)
        {
            if (_backgroundLevelColors.Length <= region)
            {
                return new Color32(255, 255, 255, 255);
            }

            return _backgroundLevelColors[region];
        }

        public int GetAmountOfPossibleBackground()
        {
            return _backgroundSprites.Length;
        }

        public int GetAmountOfPossibleMaterials()
        {
            return _backgroundLevelSelectionMaterials.Length;
        }
    }
}
