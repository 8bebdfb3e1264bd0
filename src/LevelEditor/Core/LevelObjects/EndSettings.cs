/*
 * Holds only an Id string for an end point, with no behaviour.
 */
using UnityEngine;

namespace LevelEditor.Core.LevelObjects
{
	public class EndSettings : MonoBehaviour
	{
		public string Id { get; set; }
	}
}
