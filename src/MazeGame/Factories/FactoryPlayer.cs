/*
 * Spawns the player on its starting floor tile. DeviceInfo's screen size picks the prefab: the
 * low-res one for SMALL screens and the high-res one for any other size. The player is scaled
 * evenly on all three axes and its PlayerMechanic gets the starting floor mechanic and the tile
 * size.
 */
using MazeGame.Core;
using MazeGame.Util.Device;
using UnityEngine;

namespace MazeGame.Factories
{
    public class FactoryPlayer : FactoryBase
    {
        #region Inspectorfields Objects
        [SerializeField]
        private GameObject _playerPrefab = null;
    	[SerializeField]
    	private GameObject _playerLowResPrefab = null;
		[SerializeField]
		private GameObject _playerHiResPrefab = null;
        #endregion
        #region Inspectorfields Tranforms
        [SerializeField]
        private Transform _parent = null;
		#endregion

        public PlayerMechanic CreatePlayer(float size, FloorBaseMechanic parentFloor)
        {
            GameObject go = null;
            if (DeviceInfo.Size == DeviceInfo.ScreenSize.SMALL)
            {
				go = Instantiate(_playerLowResPrefab);
            }
            else
            {
                go = Instantiate(_playerHiResPrefab);
            }


			if (go == null)
			{
				return null;
			}

			go.transform.SetParent(_parent);
			// Only the floor's x/y are copied, so the player sits at z 0.
			go.transform.position = (Vector2)parentFloor.transform.position;
			go.transform.localScale = new Vector3(size, size, size);

			PlayerMechanic player = go.GetComponent<PlayerMechanic>();

			// Takes the FloorBaseMechanic itself, not its transform.
			player.Initialize(parentFloor, size);
			return player;
		}
    }
}
