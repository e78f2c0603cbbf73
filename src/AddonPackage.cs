/*
 * Parses and writes one [Package.N]-style block of an add-ons.cfg, keeping Path, Title, Type,
 * Active and Required from the lines AddOnConfig feeds it. AddLine tells the caller when the block
 * ends, and WriteToAddonsCfg emits the block under a new number. Packages sort by index.
 */
using System;
using System.IO;

namespace AiAircraftTweaker
{
    public class AddonPackage : IComparable<AddonPackage>
    {
        /// <summary>
        /// The block's header line as read, e.g. "[Entry.2]"; it is separate from Type, which comes
        /// from a Type= line.
        /// </summary>
        public string type;
        /// <summary>
        /// Filled by AddOnConfig.ReadData with the last folder of Path.
        /// </summary>
        public string name;
        public int index;

        public string Title;
        public string Path;
        public string Type;
        public bool Active;
        public bool Required;

        public AddOnXml addonXml;

        public AddonPackage(string type)
        {
            this.type = type;
        }

        public bool AddLine(string line)
        {
            // Only a line starting with '[' in its first column ends the block; an indented header
            // is taken as a body line.
            if (line == null || (!line.Trim().StartsWith("//") && line.StartsWith("[")))
            {
                return false;
            }
            // Keys match by case-insensitive prefix of the untrimmed line, and the value is the
            // text between the first and second '='. Example: "path = a\b" gives "a\b", while "
            // Path=x" is ignored.
            if (line.ToLower().StartsWith("Path".ToLower()))
            {
                Path = line.Split('=')[1].Trim();
            }
            if (line.ToLower().StartsWith("Active".ToLower()))
            {
                string value = line.Split('=')[1].Trim();
                // Any value beginning with "true" in any case sets the flag, e.g. "TRUE" or
                // "True"; any other value, such as "yes", clears it.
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
            if (line.ToLower().StartsWith("Title".ToLower()))
            {
                Title = line.Split('=')[1].Trim();
            }
            if (line.ToLower().StartsWith("Type".ToLower()))
            {
                Type = line.Split('=')[1].Trim();
            }
            return true;
        }

        public void WriteToAddonsCfg(StreamWriter writer, int index)
        {
            // The header is always [Package.N], whatever the block was read as, and Active and
            // Required are always written as TRUE or FALSE.
            writer.WriteLine("[Package." + index + "]");
            writer.WriteLine("Path=" + Path);
            if (Title != null && Title.Length > 0)
            {
                writer.WriteLine("Title=" + Title);
            }
            if (Type != null && Type.Length > 0)
            {
                writer.WriteLine("Type=" + Type);
            }
            writer.WriteLine("Active=" + (Active ? "TRUE" : "FALSE"));
            writer.WriteLine("Required=" + (Required ? "TRUE" : "FALSE"));
        }

        int IComparable<AddonPackage>.CompareTo(AddonPackage other)
        {
            return index.CompareTo(other.index);
        }
    }
}
