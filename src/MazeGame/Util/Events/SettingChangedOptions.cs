/*
 * Changed-setting options; the nullable playerHit can be left null when not set.
 */
namespace MazeGame.Util.Events
{
    public class SettingChangedOptions
    {  
        public bool? playerHit { get; set; }
    }
}
