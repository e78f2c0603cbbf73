/*
 * Parses and writes one [Entry.N] block of a simobjects.cfg, keeping Title, Path, Active and
 * Required. AddOnConfig.ReadData feeds it the same lines as the AddonPackage it makes for that
 * block. Entries sort by their header text.
 */
using System;
using System.Collections.Generic;
using System.IO;

namespace AiAircraftTweaker
{
    public class SimObjectElement : IComparable<SimObjectElement>
    {
        /// <summary>
        /// The header line as read, e.g. "[Entry.3]".
        /// </summary>
        public string Package;
        public string Title;
        public string Path;
        public bool Active;
        public bool Required;
        public AddonPackage packageRef;
        public AddonComponent componentRef;

        /// <summary>
        /// Every accepted line is kept here, but WriteToSimObjectsCfg writes only the four parsed
        /// fields.
        /// </summary>
        private List<string> body = new List<string>();

        public SimObjectElement(string package)
        {
            Package = package;
        }

        public bool AddLine(string line)
        {
            // An unindented '[' line ends the block and is not stored.
            if (line == null || (!line.Trim().StartsWith("//") && line.StartsWith("[")))
            {
                return false;
            }
            body.Add(line);
            // Keys match by case-insensitive prefix of the untrimmed line; the value is the text
            // between the first and second '='.
            if (line.ToLower().StartsWith("Title".ToLower()))
            {
                Title = line.Split('=')[1].Trim();
            }
            if (line.ToLower().StartsWith("Path".ToLower()))
            {
                Path = line.Split('=')[1].Trim();
            }
            if (line.ToLower().StartsWith("Active".ToLower()))
            {
                string value = line.Split('=')[1].Trim();
                // Values beginning with "true" in any case set the flag; anything else clears it.
                if (value != null && value.ToLower().StartsWith("true"))
                    Active = true;
                else
                    Active = false;
            }
            if (line.ToLower().StartsWith("Required".ToLower()))
            {
                string value = line.Split('=')[1].Trim();
                if (value != null && value.ToLower().StartsWith("true"))
                    Required = true;
                else
                    Required = false;
            }
            return true;
        }

        int IComparable<SimObjectElement>.CompareTo(SimObjectElement other)
        {
            // Compares the header strings, so "[Entry.10]" sorts before "[Entry.2]".
            return this.Package.CompareTo(other.Package);
        }

        public void WriteToSimObjectsCfg(StreamWriter writer, int index)
        {
            writer.WriteLine("[Entry." + index + "]");
            // Title and Path are written even when null, as "Title=" and "Path=".
            writer.WriteLine("Title=" + this.Title);
            writer.WriteLine("Path=" + this.Path);
            writer.WriteLine("Active=" + (Active ? "TRUE" : "FALSE"));
            writer.WriteLine("Required=" + (Required ? "TRUE" : "FALSE"));
        }
    }
}
