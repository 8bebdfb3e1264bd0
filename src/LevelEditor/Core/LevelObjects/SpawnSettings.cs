using UnityEngine;

namespace LevelEditor.Core.LevelObjects
{
	public class SpawnSettings : MonoBehaviour
	{
		/// <summary>
		/// Level object Id. Any object or element.
		/// </summary>
		public string Id { get; set; }
	}
}
