// Stands in for Firebase Analytics: every event, user property and screen is printed to stdout.
using System;
using System.Globalization;
using System.Linq;

namespace Firebase.Analytics
{
    public class Parameter
    {
        internal readonly string Name;
        internal readonly object Value;

        public Parameter(string parameterName, string parameterValue) { Name = parameterName; Value = parameterValue; }
        public Parameter(string parameterName, long parameterValue) { Name = parameterName; Value = parameterValue; }
        public Parameter(string parameterName, double parameterValue) { Name = parameterName; Value = parameterValue; }

        public override string ToString()
        {
            return Name + "=" + Convert.ToString(Value, CultureInfo.InvariantCulture);
        }
    }

    public static class FirebaseAnalytics
    {
        public static void LogEvent(string name)
        {
            LogEvent(name, new Parameter[0]);
        }

        public static void LogEvent(string name, string parameterName, string parameterValue)
        {
            LogEvent(name, new Parameter(parameterName, parameterValue));
        }

        public static void LogEvent(string name, string parameterName, long parameterValue)
        {
            LogEvent(name, new Parameter(parameterName, parameterValue));
        }

        public static void LogEvent(string name, string parameterName, double parameterValue)
        {
            LogEvent(name, new Parameter(parameterName, parameterValue));
        }

        /// <summary>
        /// No names are checked here, while Firebase Analytics accepts event names only up to 40
        /// characters of letters, digits and underscores starting with a letter.
        /// </summary>
        public static void LogEvent(string name, params Parameter[] parameters)
        {
            Console.WriteLine(string.Join(" ", new[] { "[Analytics]", name }.Concat(parameters.Select(p => p.ToString()))));
        }

        public static void SetUserProperty(string name, string property)
        {
            Console.WriteLine("[Analytics] user property " + name + "=" + property);
        }

        public static void SetCurrentScreen(string screenName, string screenClass)
        {
            Console.WriteLine("[Analytics] screen " + screenName + " (" + screenClass + ")");
        }
    }
}
