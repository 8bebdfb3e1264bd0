/*
 * Event arguments that carry a SettingChangedOptions, set once in the constructor.
 */
using System;
using UnityEngine;

namespace MazeGame.Util.Events
{
    public class SettingChangedEventArguments : EventArgs
    {
        public SettingChangedOptions SettingChangedOptions { get; private set; }

        public SettingChangedEventArguments(SettingChangedOptions options)
        {
            SettingChangedOptions = options;
        }
    }
}
