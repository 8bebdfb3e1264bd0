/*
 * Static logging helpers: a Debug.Log wrapper plus one shared stopwatch that TimerInit restarts
 * and CurrentTimerStatus reads.
 */
using UnityEngine;

public class Dbug : MonoBehaviour
{
    private static float _timer;
    private static int _timesRead;
    private static string _timerName;

    public static void Log(string msg)
    {
        Debug.Log(msg);
    }

    public static void Log(string msg, float msgFloat)
    {
        Debug.Log(string.Format("{0} : {1}",msg,msgFloat));
    }

    public static void TimerInit(string timerName)
    {
        _timer = Time.realtimeSinceStartup;
        _timesRead = 0;
        _timerName = timerName;
    }

    public static void CurrentTimerStatus(string msg)
    {
        _timesRead++;
        // For example, the third read of timer "Load" after 1.5 real seconds logs "3-Load: msg :
        // 1.5".
        Log(string.Format("{0}-{1}: {2}", _timesRead, _timerName, msg), Time.realtimeSinceStartup - _timer);

    }
}
