/*
 * Delegate for setting-change events, taking the sender and a SettingChangedEventArguments
 * imported from MazeGame.Util.Events.
 */
using MazeGame.Util.Events;

namespace MazeGame.Util.Extensions
{
    public delegate void SettingChangedEventHandler(object sender, SettingChangedEventArguments e);
}
