/*
 * Base for editable level objects; its Edit does nothing until a subclass overrides it.
 */
using UnityEngine;

namespace LevelEditor.Core.LevelObjects
{
	public class BaseSettings : MonoBehaviour
	{
		public virtual void Edit()
        {
        }
	}
}
