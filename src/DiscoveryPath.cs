/*
 * Parses and writes one [DiscoveryPath.N] block of an add-ons.cfg. AddLine matches keys the same
 * way AddonPackage does, and WriteToAddonsCfg writes the block under a new number.
 */
using System.IO;

namespace AiAircraftTweaker
{
    public class DiscoveryPath
    {
        public string Title;
        public string Path;
        public string Type;
        /// <summary>
        /// Kept as raw text rather than a bool, so the value is written back exactly as read.
        /// </summary>
        public string Active;

        public bool AddLine(string line)
        {
            // Returning false on an unindented '[' line tells AddOnConfig.ReadData that the block
            // has ended.
            if (line == null || (!line.Trim().StartsWith("//") && line.StartsWith("[")))
            {
                return false;
            }
            if (line.ToLower().StartsWith("Path".ToLower()))
            {
                Path = line.Split('=')[1].Trim();
            }
            if (line.ToLower().StartsWith("Active".ToLower()))
            {
                Active = line.Split('=')[1].Trim();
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
            writer.WriteLine("[DiscoveryPath." + index + "]");
            writer.WriteLine("Path=" + Path);
            if (Title != null && Title.Length > 0)
            {
                writer.WriteLine("Title=" + Title);
            }
            if (Type != null && Type.Length > 0)
            {
                writer.WriteLine("Type=" + Type);
            }
            // Active is left out when the block had no Active line, while Path is always written,
            // as "Path=" when missing.
            if (Active != null)
            {
                writer.WriteLine("Active=" + Active);
            }
        }
    }
}
