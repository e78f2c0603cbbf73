/*
 * Holds one bracketed section of a cfg file: its header, the index of that header in the file's
 * lines, the lines handed to it, and a ConfigProperty for each non-blank line.
 * ConfigFile.ParseCfgSections feeds it lines until AddLine rejects a header, and WriteClean writes
 * the section in normalized form.
 */
using System.Collections.Generic;
using System.IO;

namespace AiAircraftTweaker
{
    public class CfgSection
    {
        public string title;
        /// <summary>
        /// Index of the header line in ConfigFile's body and cleaned; InsertLine moves it.
        /// </summary>
        public int lineNumber;
        public List<string> body = new List<string>();                 // raw (not stripped) of comments
        public List<ConfigProperty> properties = new List<ConfigProperty>();

        public CfgSection(int lineNumber, string line)
        {
            // A null line leaves the section with no title and no body.
            if (line != null)
            {
                this.lineNumber = lineNumber;
                title = line;
                body.Add(line);
            }
        }

        public bool AddLine(int lineNumber, string line)
        {
            // Any '[' in a non-comment line ends the section, not only one at the start, e.g.
            // "model=a[1]".
            if (line == null || (!line.Trim().StartsWith("//") && line.Contains("[")))
            {
                return false;
            }
            body.Add(line);
            if (line.Trim().Length > 0)
            {
                // A line without '=' also becomes a property, with the whole line as its key.
                properties.Add(new ConfigProperty(lineNumber, line));
            }
            return true;
        }

        public ConfigProperty GetProperty(string key)
        {
            foreach (ConfigProperty prop in properties)
            {
                // Case-insensitive; the first match wins.
                if (prop.key.ToLower().Equals(key.ToLower()))
                {
                    return prop;
                }
            }
            return null;
        }

        public void WriteClean(StreamWriter writer)
        {
            writer.WriteLine(title);
            foreach (ConfigProperty cprop in properties)
            {
                if (cprop.key != null && cprop.key.Length > 0)
                {
                    // StringValue reformats numbers, so "mass=5" is written as "mass = 5.000".
                    writer.WriteLine(cprop.key + " = " + cprop.StringValue);
                }
            }
            writer.WriteLine();
        }
    }
}
