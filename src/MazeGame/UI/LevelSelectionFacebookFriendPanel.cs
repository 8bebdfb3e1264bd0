using TMPro;
using UnityEngine;

namespace MazeGame.UI
{
    /// <summary>
    /// Marker of a Facebook friend on the level button of the level they reached; created from
    /// the prefab Prefabs/MazeGamePrefabs/UI/LevelSelection/facebookFriend.
    /// </summary>
    public class LevelSelectionFacebookFriendPanel : MonoBehaviour
    {
        [SerializeField]
        private TextMeshProUGUI _txtName;

        public FacebookPerson Friend { get; private set; }

        public void SetInformation(FacebookPerson friend)
        {
            Friend = friend;
            _txtName.text = friend.Name;
        }
    }
}
