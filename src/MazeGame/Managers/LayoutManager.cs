/*
 * Fits a level's tile grid into the on-screen game area and works out how far the view may zoom
 * and whether the whole level fits. Awake must run first: it allocates the size and bounds objects
 * and captures the game rect's original bottom offset. CalculateLevelTileSize drives the rest. It
 * refreshes the playground area through UpdateGameCorners, derives the tile size and zoom limits,
 * then calls CenterLevelPosition to place the level bounds in the middle of the playground.
 */
using UnityEngine;

namespace MazeGame.Managers
{   
	public class LayoutManager : Manager<LayoutManager>
	{
		private const int MINROWSDISPLAYED = 11;
		public class Size
		{
			public float Height { get; set; }
			public float Width { get; set; }
		}
		public class Boundaries
		{
			public float Left { get; set; }
			public float Top { get; set; }
			public float Right { get; set; }
			public float Bottom { get; set; }
		}

		public Size LevelSize { get; private set; }
		public Boundaries LevelBounds { get; private set; }
		public Size Playgroundsize { get; private set; }
		public int RowsDisplayed { get; private set; }
		public int TotalRows { get; private set; }

		[SerializeField]
		public RectTransform _gameRectTransform;

		public Vector3[] _gameCorners;
		public Boundaries PlaygroundBounds;


		[SerializeField]
		public RectTransform _panelLevelNoInventory;

		[SerializeField]
		public RectTransform _panelContainer;
		float _startOffsetMinYGameRect; 
		public float MaximumZoom { get; private set; }
		public bool LevelFitsInScreen { get; private set; }

		void Awake()
		{
			LevelSize = new Size();
			LevelBounds = new Boundaries();
			Playgroundsize = new Size();
			PlaygroundBounds = new Boundaries();
			// Stored once so a later call with the inventory shown can restore the original bottom
			// edge after it was moved.
			_startOffsetMinYGameRect = _gameRectTransform.offsetMin.y;
		}

		public void UpdateGameCorners(bool needToShowInventory)
		{
			_gameCorners = new Vector3[4];

			// Without an inventory, the game rect's bottom offset takes the bottom offset of
			// _panelLevelNoInventory, which changes the playground height measured below.
			if (!needToShowInventory)
				_gameRectTransform.offsetMin = new Vector2(_gameRectTransform.offsetMin.x, _panelLevelNoInventory.offsetMin.y);
            else
				_gameRectTransform.offsetMin = new Vector2(_gameRectTransform.offsetMin.x, _startOffsetMinYGameRect);

			// Unity fills the corners clockwise from bottom-left, so index 0 is bottom-left, 1
			// top-left and 3 bottom-right.
			_gameRectTransform.GetWorldCorners(_gameCorners);

            Playgroundsize.Width = _gameCorners[3].x - _gameCorners[0].x;
			Playgroundsize.Height = _gameCorners[1].y - _gameCorners[0].y;

			PlaygroundBounds.Left = _gameCorners[0].x;
			PlaygroundBounds.Right = _gameCorners[3].x;
			PlaygroundBounds.Top = _gameCorners[1].y;
			PlaygroundBounds.Bottom = _gameCorners[0].y;

		}

		public float CalculateLevelTileSize(int columns, int rows, bool isForcedInScreen, bool needToShowInventory)
		{
			TotalRows = rows;
			Dbug.Log("Size before: Playground Width: " + Playgroundsize.Width);
			Dbug.Log("Size before: Playground Height: " + Playgroundsize.Height);

			UpdateGameCorners(needToShowInventory);

			Dbug.Log("Size after: Playground Width: " + Playgroundsize.Width);
			Dbug.Log("Size after: Playground Height: " + Playgroundsize.Height);

			float tileSizeX = Playgroundsize.Width / columns;
			float tileSizeY = Playgroundsize.Height / rows;
			bool heightIsLimitingFactor = true;
			float tileSize;
			// The smaller of the two sizes wins. For example, a 1000x2000 field with 10 columns
			// and 10 rows gives tileSizeX 100 and tileSizeY 200, so tileSize is 100 and
			// heightIsLimitingFactor is false.
			if (tileSizeY < tileSizeX)
            {
				tileSize = tileSizeY;
				heightIsLimitingFactor = true;
			} else {
				tileSize = tileSizeX;
				heightIsLimitingFactor = false;
			}

			LevelSize.Width = tileSize * columns;
			LevelSize.Height = tileSize * rows;

			float ratio = Playgroundsize.Width / Playgroundsize.Height;
			// Scales the 11-row minimum by the playground's aspect ratio and truncates it. For
			// example, an 800x1600 playground gives a ratio of 0.5, so 5.5 becomes 5.
			int rowsToBeDisplayedWithInventory = (int)(MINROWSDISPLAYED * ratio);
			if (isForcedInScreen)
			{
				MaximumZoom = heightIsLimitingFactor ? (rows * tileSize) : (columns * tileSize);
				LevelFitsInScreen = true;
			}
			else if (columns > rowsToBeDisplayedWithInventory)
			{
				// The playground height is scaled by the level's share of the playground width. A
				// level 800 wide in a 1000x2000 playground gives 1600, and the level fits only if
				// its height is at most 1600.
				MaximumZoom = LevelSize.Width / Playgroundsize.Width * Playgroundsize.Height;
				LevelFitsInScreen = MaximumZoom >= LevelSize.Height;
			} else if (heightIsLimitingFactor) {
				// This branch is taken for 11 or more rows, and the view is capped at 11 rows.
				// LevelFitsInScreen therefore ends up true only when rows is exactly 11.
				if ((rows + 1) > MINROWSDISPLAYED)
				{
					MaximumZoom = MINROWSDISPLAYED * tileSize;
					LevelFitsInScreen = rows <= MINROWSDISPLAYED;
				}
				else {
					MaximumZoom = (rows+1) * tileSize; //show height plus one rows
					LevelFitsInScreen = true;
				}
			} else {
				float maximumWidth = 0;
				// Here columns is at most the truncated count, so the cap applies only when the
				// two are equal. The chosen width is then turned into a height using the
				// playground's aspect ratio.
				if ((columns + 1) > rowsToBeDisplayedWithInventory)
				{
					maximumWidth = rowsToBeDisplayedWithInventory * tileSize;
				} else
				{
					maximumWidth = (columns + 1) * tileSize;
				}
				MaximumZoom = maximumWidth / Playgroundsize.Width * Playgroundsize.Height;
				LevelFitsInScreen = MaximumZoom > LevelSize.Height;
			}
			CenterLevelPosition();

			return tileSize;
		}

		private void CenterLevelPosition()
		{
			// Splits the leftover space equally on each side. With a playground 1000 wide and a
			// level 800 wide, the level starts 100 right of the playground's left edge. It relies
			// on LevelSize and PlaygroundBounds having already been updated.
			Vector2 posFirstTileToCenter = Vector2.zero;
			
				posFirstTileToCenter
					= new Vector2((Playgroundsize.Width - LevelSize.Width) / 2
					, (Playgroundsize.Height - LevelSize.Height) / 2);

			LevelBounds.Left = PlaygroundBounds.Left + posFirstTileToCenter.x;
			LevelBounds.Right = LevelBounds.Left + LevelSize.Width;
			LevelBounds.Bottom = PlaygroundBounds.Bottom + posFirstTileToCenter.y;
			LevelBounds.Top = LevelBounds.Bottom + LevelSize.Height;
        }

    }
}
