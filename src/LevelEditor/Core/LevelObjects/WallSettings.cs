using UnityEngine;

namespace LevelEditor.Core.LevelObjects
{
	/// <summary>
	/// Base for walls; it holds only the id.
	/// </summary>
	public class WallSettings : MonoBehaviour
	{
		/// <summary>
		/// Wall id.
		/// </summary>
		public string Id { get; set; }
	}
}
