using UnityEngine;

namespace LevelEditor.Managers
{
    /// <summary>
    /// Fits and centres the square maze tiles inside the level window, in world space.
    /// </summary>
    public class LayoutManager : Manager<LayoutManager>
    {
        [SerializeField] private RectTransform levelWindowTransform;
        Vector3[] levelWindowCorners;

        float levelWindowWidth;
        float levelWindowHeight;

        const float MARGIN_IN_PERCENTAGE = 0.01f;
        Vector3 margin;

        private void Awake()
        {
            // One percent of the screen on each side; screen size is read once, so later resizes
            // are not reflected.
            margin = new Vector3(Screen.width * MARGIN_IN_PERCENTAGE, Screen.height * MARGIN_IN_PERCENTAGE, 0);
            levelWindowCorners = new Vector3[4];
            levelWindowTransform.GetWorldCorners(levelWindowCorners);
            // GetWorldCorners order is bottom-left, top-left, top-right, bottom-right, so 3 minus
            // 0 is width and 1 minus 0 is height.
            levelWindowWidth = levelWindowCorners[3].x - levelWindowCorners[0].x;
            levelWindowHeight = levelWindowCorners[1].y - levelWindowCorners[0].y;
        }

        /// <summary>
        /// Calculates a global position from which to start the instantiation of the level-creation-tiles,
        /// depending on the number of maze-columns and -rows.
        /// </summary>
        /// <param name="columns">The number of columns in the maze</param>
        /// <param name="rows">The number of rows in the maze</param>
        public Vector3 GetGlobalOffset(int columns, int rows, int size)
        {
            Vector2 mazeSize;
            mazeSize.x = (float)(columns * size);
            mazeSize.y = (float)(rows * size);

            Vector3 mazeLocalOffset;
            // Centres the maze inside the margins: window 1000, maze 800, margin 10 gives
            // (1000-800-20)/2+10 = 100.
            mazeLocalOffset.x = (levelWindowWidth - mazeSize.x - (margin.x * 2)) / 2 + margin.x;
            mazeLocalOffset.y = (levelWindowHeight - mazeSize.y - (margin.y * 2)) / 2 + margin.y;
            mazeLocalOffset.z = 0;

            return levelWindowCorners[0] + mazeLocalOffset;
        }

        /// <summary>
        /// Calculates the size of all new level-objects for later instantiation
        /// </summary>
        public int CalculateLevelObjectSize(int columns, int rows)
        {
            // Integer truncation keeps tiles whole units; zero columns or rows divides by zero.
            int width = (int)((levelWindowWidth - (margin.x * 2)) / columns);
            int height = (int)((levelWindowHeight - (margin.y * 2)) / rows);

            // The smaller side is used so the whole maze fits both ways with square tiles.
            if (width < height)
                return width;

            return height;
        }
    }
}
