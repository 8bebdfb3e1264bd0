/*
 * Spawns a tooltip under a level button for the mechanic that level unlocks, giving it the sprite
 * set for that mechanic in the inspector and a fixed display label. Initialize must run first
 * because it builds the sprite lookup from _mechanics. Calling CreateTooltip before that throws
 * NullReferenceException on the null dictionary. A mechanic with no entry in _mechanics throws
 * KeyNotFoundException when its tooltip is created.
 */
using System.Collections.Generic;
using MazeGame.Managers;
using UnityEngine;
using static MazeGame.Managers.WorldLevelDefinitionManager;

namespace MazeGame.UI
{
	public class MechanicTooltipBuilder : MonoBehaviour
	{
		/// <summary>
		/// Inspector pair linking one mechanic value to its icon; Initialize copies each pair into
		/// the lookup.
		/// </summary>
		[System.Serializable]
		public struct MechanicConfig
		{
			public UnlocksMechanic mechanicType;
			public Sprite mechanicIcon;
		}

		[SerializeField] private MechanicConfig[] _mechanics;
		[SerializeField] private GameObject _tooltipPrefab;
		/// <summary>
		/// Keyed by enum value and filled only by FormatMechanicsConfigDictionary; stays null until
		/// Initialize runs.
		/// </summary>
		private Dictionary<UnlocksMechanic, Sprite> _mechanicConfigs;

		public void Initialize()
		{
			FormatMechanicsConfigDictionary();
		}

		public void CreateTooltip(GameObject parent, UnlocksMechanic type)
		{
			// The tooltip is created, parented and centred before the type is checked, so for None
			// or an unhandled value it still appears but is never initialized.
			GameObject tooltip = Instantiate(_tooltipPrefab);
			tooltip.transform.SetParent(parent.transform);
			tooltip.transform.localPosition = Vector3.zero;
			tooltip.transform.localScale = Vector3.one;

			NewMechanicTooltip config = tooltip.GetComponent<NewMechanicTooltip>();
			// Each case pairs the mechanic's sprite with its label. The label does not always echo
			// the enum name: Turret shows "CANNON", Pacman "MULTI-DOOR" and MultipleExit
			// "MULTI-EXIT".
			switch (type)
			{
				case UnlocksMechanic.None:
					Debug.LogWarning("Switch of unlock mechanic, shouldn't be able to come here. There isn't a mechanic set to unlock");
					break;
				case UnlocksMechanic.Door:
					config.Initialize(_mechanicConfigs[type], NAME_ICON_DOOR);
					break;
				case UnlocksMechanic.Key:
					config.Initialize(_mechanicConfigs[type], NAME_ICON_KEY);
					break;
				case UnlocksMechanic.Switch:
					config.Initialize(_mechanicConfigs[type], NAME_ICON_SWITCH);
					break;
				case UnlocksMechanic.Button:
					config.Initialize(_mechanicConfigs[type], NAME_ICON_BUTTON);
					break;
				case UnlocksMechanic.ButtonTimed:
					config.Initialize(_mechanicConfigs[type], NAME_ICON_BUTTONTIMED);
					break;
				case UnlocksMechanic.Drain:
					config.Initialize(_mechanicConfigs[type], NAME_ICON_DRAIN);
					break;
				case UnlocksMechanic.Bridge:
					config.Initialize(_mechanicConfigs[type], NAME_ICON_BRIDGE);
					break;
				case UnlocksMechanic.Battery:
					config.Initialize(_mechanicConfigs[type], NAME_ICON_BATTERY);
					break;
				case UnlocksMechanic.Spike:
					config.Initialize(_mechanicConfigs[type], NAME_ICON_SPIKE);
					break;
				case UnlocksMechanic.Ice:
					config.Initialize(_mechanicConfigs[type], NAME_ICON_ICE);
					break;
				case UnlocksMechanic.Stop:
					config.Initialize(_mechanicConfigs[type], NAME_ICON_STOP);
					break;
				case UnlocksMechanic.MoveBox:
					config.Initialize(_mechanicConfigs[type], NAME_ICON_MOVEBOX);
					break;
				case UnlocksMechanic.PressurePlate:
					config.Initialize(_mechanicConfigs[type], NAME_ICON_PRESSUREPLATE);
					break;
				case UnlocksMechanic.ExplodingBox:
					config.Initialize(_mechanicConfigs[type], NAME_ICON_EXPLOSINGBOX);
					break;
				case UnlocksMechanic.Enemy:
					config.Initialize(_mechanicConfigs[type], NAME_ICON_ENEMY);
					break;
				case UnlocksMechanic.Turret:
					config.Initialize(_mechanicConfigs[type], NAME_ICON_TURRET);
					break;
				case UnlocksMechanic.Number:
					config.Initialize(_mechanicConfigs[type], NAME_ICON_NUMBER);
					break;
				case UnlocksMechanic.Portal:
					config.Initialize(_mechanicConfigs[type], NAME_ICON_PORTAL);
					break;
				case UnlocksMechanic.Rotator:
					config.Initialize(_mechanicConfigs[type], NAME_ICON_ROTATOR);
					break;
				case UnlocksMechanic.Direction:
					config.Initialize(_mechanicConfigs[type], NAME_ICON_DIRECTION);
					break;
				case UnlocksMechanic.Break:
					config.Initialize(_mechanicConfigs[type], NAME_ICON_BREAK);
					break;
				case UnlocksMechanic.Pacman:
					config.Initialize(_mechanicConfigs[type], NAME_ICON_PACMAN);
					break;
				case UnlocksMechanic.Ice2:
					config.Initialize(_mechanicConfigs[type], NAME_ICON_ICE2);
					break;
				case UnlocksMechanic.MultipleExit:
					config.Initialize(_mechanicConfigs[type], NAME_ICON_EXIT2);
					break;

				default:
					Debug.LogWarning("THE MECHANIC ISN'T IMPLEMENTED FOR SPAWNING");
					break;
			}
		}

		/// <summary>
		/// Display text handed to the tooltip. Changing a label alters only what is shown, since
		/// the sprite lookup is keyed by enum value.
		/// </summary>
		private const string NAME_ICON_KEY = "KEY";
		private const string NAME_ICON_DOOR = "DOOR";
		private const string NAME_ICON_SWITCH = "SWITCH";
		private const string NAME_ICON_BUTTON = "BUTTON";
		private const string NAME_ICON_BUTTONTIMED = "TIMED BUTTON";
		private const string NAME_ICON_DRAIN = "DRAIN FLOOR";
		private const string NAME_ICON_BRIDGE = "BRIDGE";
		private const string NAME_ICON_BATTERY = "BATTERY";
		private const string NAME_ICON_SPIKE = "SPIKES";
		private const string NAME_ICON_ICE = "ICE";
		private const string NAME_ICON_STOP = "STOP";
		private const string NAME_ICON_MOVEBOX = "MOVE BOX";
		private const string NAME_ICON_PRESSUREPLATE = "PRESSURE PLATE";
		private const string NAME_ICON_EXPLOSINGBOX = "EXPLODING BOX";
		private const string NAME_ICON_ENEMY = "ENEMY";
		private const string NAME_ICON_TURRET = "CANNON";
		private const string NAME_ICON_NUMBER = "NUMBER FLOOR";
		private const string NAME_ICON_PORTAL = "PORTAL";
		private const string NAME_ICON_ROTATOR = "ROTATOR";
		private const string NAME_ICON_DIRECTION = "DIRECTION";
		private const string NAME_ICON_BREAK = "BREAKABLE FLOOR";
		private const string NAME_ICON_PACMAN = "MULTI-DOOR";
		private const string NAME_ICON_ICE2 = "ICE MARKII";
		private const string NAME_ICON_EXIT2 = "MULTI-EXIT";

		private void FormatMechanicsConfigDictionary()
		{
			// A new dictionary is built on each call, so calling Initialize again rebuilds the
			// lookup instead of adding to it.
			_mechanicConfigs = new Dictionary<UnlocksMechanic, Sprite>();
			for (int i = 0; i < _mechanics.Length; i++)
			{
				MechanicConfig mechanicConfig = _mechanics[i];
				// Each mechanic may appear only once in _mechanics, because Dictionary.Add throws
				// ArgumentException on a duplicate key.
				_mechanicConfigs.Add(mechanicConfig.mechanicType, mechanicConfig.mechanicIcon);
			}
		}
	}
}
