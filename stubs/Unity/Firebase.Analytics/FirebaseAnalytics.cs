// Stand-in for Firebase Analytics: each event is recorded and printed, nothing is sent.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Firebase.Analytics
{
    public class Parameter
    {
        public readonly string Name;
        public readonly object Value;
        public Parameter(string name, string value) { Name = name; Value = value; }
        public Parameter(string name, long value) { Name = name; Value = value; }
        public Parameter(string name, double value) { Name = name; Value = value; }
    }

    public static class FirebaseAnalytics
    {
        /// <summary>The events logged so far, for tests.</summary>
        public static readonly List<(string name, Parameter[] parameters)> Logged = new List<(string, Parameter[])>();

        public static void LogEvent(string name, params Parameter[] parameters)
        {
            Logged.Add((name, parameters));
            Console.WriteLine($"Analytics {name} {string.Join(" ", parameters.Select(p => p.Name + "=" + p.Value))}".TrimEnd());
        }
    }
}
