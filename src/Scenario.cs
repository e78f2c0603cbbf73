/*
 * Holds the fields shared by the saved-flight readers and orders them by Category and Title joined
 * into one string.
 */
using System;

namespace AiAircraftTweaker
{
    /// <summary> Parent class for SavedSimXml and SavedSimText </summary>
    public abstract class Scenario : IComparable<Scenario>
    {
        public string fileName;
        public string Path;
        public string Category;
        public string Aircraft;
        public string Title;
        public string Description;
        public string Resources;
        public string Objectfile;
        public string AppVersion;
        public string ScenarioVersion;

        public int CompareTo(Scenario other)
        {
            // Compares the joined strings, so null parts act as empty, and ("A","Z") compares
            // equal to ("AZ","").
            return (Category + Title).CompareTo(other.Category + other.Title);
        }
    }
}
