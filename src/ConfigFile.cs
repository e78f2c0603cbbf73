/*
 * Loads a cfg file into numbered raw lines (body) and a comment-stripped copy (cleaned), groups
 * the stripped lines into CfgSections, and copies the properties named by an EditableProperty list
 * into customprops. Those property objects are the ones the sections hold, so a value changed
 * through either is what Write sees. Write(false) rewrites the raw lines, substituting customprops
 * by line number; Write(true) writes only the sections in normalized form. Both keep a one-time
 * "_orig" copy and a "_AITWXBAK" copy of the previous file, and add or drop a ".disabled" suffix
 * to match IsDisabled.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace AiAircraftTweaker
{
    /// <summary>
    /// Configuration file generic class for use AiAircraftTweaker keys reads and write
    /// </summary>
    public class ConfigFile
    {
        public int id;
        public bool Exists;                         // original config file exists
        public bool IsDisabled;                     // when true: file is disabled, so ".disabled" should be appended to the filename.
        protected FileInfo configFile;
        protected List<CfgSection> sections;
        protected Dictionary<int, string> body;     // the 'raw' original copy of the file (and its lines)
        /// <summary>
        /// Keyed like body, but lines starting with "//" or ";" have no entry. The rest are cut at
        /// the first "//", then at ";", and trimmed, e.g. "  mass = 5 // kg" becomes "mass = 5".
        /// </summary>
        protected Dictionary<int, string> cleaned;  // stripped cleaned
        public List<ConfigProperty> customprops;      // can be a custom defintion with every property we need, or a default value
        /// <summary>
        /// Set by the methods that change the file; neither Write nor ReadData reads or clears it.
        /// </summary>
        public bool changed;                        // when changes are done, so no changes will be stored unnecesary

        public ConfigFile(int id, string fileName)
        {
            this.id = id;
            configFile = new FileInfo(fileName);
            Exists = configFile.Exists;
            // When the file is missing, nothing is allocated: body, cleaned, sections and
            // customprops stay null.
            if (Exists)
            {
                if (fileName.EndsWith(".disabled"))
                {
                    IsDisabled = true;
                }
                body = new Dictionary<int, string>();
                cleaned = new Dictionary<int, string>();
                customprops = new List<ConfigProperty>();
                sections = new List<CfgSection>();
                ReadData();
            }
        }

        /// <summary>
        /// Same as the constructor above, then keeps only the listed properties in customprops.
        /// </summary>
        public ConfigFile(int id, string fileName, List<EditableProperty> propertiesToRead)
        {
            this.id = id;
            configFile = new FileInfo(fileName);
            Exists = configFile.Exists;
            if (Exists)
            {
                if (fileName.EndsWith(".disabled"))
                {
                    IsDisabled = true;
                }
                body = new Dictionary<int, string>();
                cleaned = new Dictionary<int, string>();
                customprops = new List<ConfigProperty>();
                sections = new List<CfgSection>();
                ReadData();
                ParseProperties(propertiesToRead);
            }
        }

        public void ReadData()
        {
            // customprops is cleared too, so after a later ReadData, ParseProperties must run
            // again to refill it.
            body.Clear();
            cleaned.Clear();
            sections.Clear();
            customprops.Clear();
            // Read in the ANSI code page that Write uses; a byte order mark still selects UTF-8 or
            // UTF-16.
            using (StreamReader sr = new StreamReader(configFile.FullName, System.Text.Encoding.Default, true))
            {
                string line;
                int b = 0;
                while ((line = sr.ReadLine()) != null)
                {
                    // Every line is stored under consecutive keys from 0, which Write's loop and
                    // AddLine rely on.
                    body.Add(b, line);
                    if (!line.Trim().StartsWith("//") && !line.Trim().StartsWith(";"))
                    {
                        // "//" is cut before ";", so "a=1 ; b // c" gives "a=1".
                        if (line.Trim().Contains("//"))
                        {
                            line = line.Substring(0, line.IndexOf("//"));
                        }
                        if (line.Trim().Contains(";"))
                        {
                            line = line.Substring(0, line.IndexOf(";"));
                        }
                        cleaned.Add(b, line.Trim());
                    }
                    b++;
                }
            }
            ParseCfgSections();
        }

        //Write to disk
        public void Write(bool clean)
        {
            if (clean)
                WriteClean();
            else
                Write();
        }

        private void Write()
        {
            // Each write first deletes the previous _AITWXBAK. Only when there is none, and no
            // _orig either, is the current file copied to _orig, so _orig holds the file as it was
            // before the first write. Example: the first write creates _orig and _AITWXBAK; later
            // writes replace only _AITWXBAK.
            if (System.IO.File.Exists(configFile.FullName + "_AITWXBAK"))
            {
                System.IO.File.Delete(configFile.FullName + "_AITWXBAK");
            }
            else if (!System.IO.File.Exists(configFile.FullName + "_orig"))
            {
                System.IO.File.Copy(configFile.FullName, configFile.FullName + "_orig");
            }
            System.IO.File.Move(configFile.FullName, configFile.FullName + "_AITWXBAK");
            string fileName = configFile.FullName;
            // A changed IsDisabled shows up as a new path: "aircraft.cfg" with IsDisabled true is
            // written to "aircraft.cfg.disabled", while its backup stays "aircraft.cfg_AITWXBAK".
            if (IsDisabled && !fileName.EndsWith(".disabled"))
            {
                fileName = fileName + ".disabled";
            }
            if (!IsDisabled && fileName.EndsWith(".disabled"))
            {
                fileName = fileName.Substring(0, fileName.Length - ".disabled".Length);
            }
            using (StreamWriter sw = new StreamWriter(fileName, false, System.Text.Encoding.Default))
            {
                // Relies on body's keys running from 0 to Count - 1 without gaps.
                for (int i = 0; i < body.Count; i++)
                {
                    string line = body[i];
                    bool hit = false;
                    foreach (ConfigProperty cprop in customprops)
                    {
                        // check if we need to store a changed value
                        if (i == cprop.lineNumber)
                        {
                            // A replaced line loses its spacing and trailing comment: "mass = 5 //
                            // kg" comes out as "mass=5.000".
                            sw.WriteLine(cprop.key + "=" + cprop.StringValue);
                            hit = true;
                            break;
                        }
                    }
                    if (!hit)
                    {
                        // store the original line
                        sw.WriteLine(line);
                    }
                }
            }
            // configFile follows the new name, so FileName and later writes use it.
            configFile = new FileInfo(fileName);
        }

        private void WriteClean()
        {
            if (System.IO.File.Exists(configFile.FullName + "_AITWXBAK"))
            {
                System.IO.File.Delete(configFile.FullName + "_AITWXBAK");
            }
            else if (!System.IO.File.Exists(configFile.FullName + "_orig"))
            {
                System.IO.File.Copy(configFile.FullName, configFile.FullName + "_orig");
            }
            System.IO.File.Move(configFile.FullName, configFile.FullName + "_AITWXBAK");
            string fileName = configFile.FullName;
            if (IsDisabled && !fileName.EndsWith(".disabled"))
            {
                fileName = fileName + ".disabled";
            }
            if (!IsDisabled && fileName.EndsWith(".disabled"))
            {
                fileName = fileName.Substring(0, fileName.Length - ".disabled".Length);
            }
            using (StreamWriter sw = new StreamWriter(fileName, false, System.Text.Encoding.Default))
            {
                // Only sections are written, so lines before the first header and all comments are
                // dropped. Lines added with AddLine or InsertLine that are not section properties
                // do not appear.
                foreach (CfgSection section in sections)
                {
                    section.WriteClean(sw);
                }
            }
            configFile = new FileInfo(fileName);
        }

        public void RestoreOriginalConfig()
        {
            //Aircraft.cfg : check if there is a backup of original
            if (System.IO.File.Exists(configFile.FullName + "_orig"))
            {
                // Store current aircraft.cfg
                if (System.IO.File.Exists(configFile.FullName + "_AITWXBAK"))
                {
                    System.IO.File.Delete(configFile.FullName + "_AITWXBAK");
                }
                System.IO.File.Move(configFile.FullName, configFile.FullName + "_AITWXBAK");

                // Restore original aircraft.cfg
                System.IO.File.Copy(configFile.FullName + "_orig", configFile.FullName, true);

            }
        }

        /*
        * Parse any '[' '...' ']' sections of the file in a list
        */
        public void ParseCfgSections()
        {
            for (int i = 0; i < body.Count; i++)
            {
                bool storeAsProperty = true;
                string line = null;
                // Lines with no cleaned entry, which are the comment lines, are skipped both here
                // and in the section loop below.
                if (cleaned.TryGetValue(i, out line))
                {
                    if (line != null && line.StartsWith("["))
                    {
                        CfgSection section = new CfgSection(i, line);
                        i++;
                        // Each following line goes to the section until AddLine rejects one, which
                        // happens only at a header; the section is then stored, and i still points
                        // at that header.
                        for ( ; i < body.Count; i++)
                        {
                            line = null;
                            if (cleaned.TryGetValue(i, out line) && !section.AddLine(i, line))
                            {
                                sections.Add(section);
                                storeAsProperty = false;
                                break;
                            }
                        }

                        // A section that reaches end of file is stored here. After a break, line
                        // holds the header and i is below body.Count, so the section is not stored
                        // twice.
                        if (line == null || i == body.Count)
                        {
                            sections.Add(section);
                        }
                    }
                    if(!storeAsProperty)
                    {
                        // Stepping back makes the outer i++ land on the header that ended the
                        // section. Example: with "[a]","x=1","[b]", [a] ends at i=2 and i becomes
                        // 1. The outer loop then moves to 2 and opens [b], which reaches end of
                        // file and is stored above.
                        --i;
                    }
                }
            }
        }

        /*
         * Only read properties needed for execution of this app
         */
        public void ParseProperties(List<EditableProperty> propertiesToRead)
        {
            foreach (EditableProperty prop in propertiesToRead)
            {
                // Pairs missing from the file are skipped, so customprops can hold fewer entries
                // than propertiesToRead. The object added is the section's own, not a copy.
                CfgSection section = GetSection(prop.section);
                if (section != null)
                {
                    ConfigProperty configProp = section.GetProperty(prop.key);
                    if (configProp != null)
                    {
                        customprops.Add(configProp);
                    }
                }
            }
        }

        /*
         * editable properties read from the configfile, so the user can change them
         */
        public ConfigProperty GetCustomProperty(string key)
        {
            // Exact, case-sensitive match; keys parsed from key=value lines are lowercase, e.g.
            // "toe_brakes_scale".
            foreach (ConfigProperty prop in customprops)
            {
                if (prop.key.Equals(key))
                {
                    return prop;
                }
            }
            return null;
        }

        public CfgSection GetSection(string title)
        {
            foreach (CfgSection sec in sections)
            {
                // The title must equal "[name]" apart from case, so "[ General ]" does not match
                // "General".
                if (sec.title.ToLower().Equals("[" + title.ToLower() + "]"))
                {
                    return sec;
                }
            }
            return null;
        }

        public List<string> Body
        {
            get
            {
                // Returns the cleaned lines in file order, without comment lines. Lines added
                // after reading are not in cleaned, so this shows the file as last read.
                List<string> Stripped_ConfigString = new List<string>();
                for (int i = 0; i < body.Count; i++)  // now look at each line
                {
                    string line = "";
                    if (cleaned.TryGetValue(i, out line))
                    {
                        Stripped_ConfigString.Add(line);
                    }
                }
                return Stripped_ConfigString;
            }
        }

        public string FileName
        {
            get
            {
                return configFile.FullName;
            }
        }

        public void AddLine(string line)
        {
            // Only body grows; cleaned, sections and customprops are not updated.
            body.Add(body.Count, line);
        }

        /// <summary>
        /// Grows body by repeating its last line, then shifts every line from index on down by one;
        /// body must not be empty. Example: lines A,B,C with InsertLine(1, X) give A,X,B,C.
        /// Sections and properties at or below index move down with their lines.
        /// </summary>
        public void InsertLine(int index, string line)
        {
            AddLine(body[body.Count - 1]);
            for (int i = body.Count - 1; i > index; i--)
            {
                body[i] = body[i - 1];
            }
            body[index] = line;
            // The HashSet makes each property shift only once, since ParseProperties puts the same
            // object in both customprops and its section.
            HashSet<ConfigProperty> props = new HashSet<ConfigProperty>(customprops);
            foreach (CfgSection section in sections)
            {
                if (section.lineNumber >= index)
                {
                    section.lineNumber++;
                }
                props.UnionWith(section.properties);
            }
            foreach (ConfigProperty prop in props)
            {
                if (prop.lineNumber >= index)
                {
                    prop.lineNumber++;
                }
            }
        }

        public void ReplaceLine(int index, string line)
        {
            // Changes body only; cleaned and the properties keep the old text.
            body[index] = line;
        }

        private KeyValuePair<int, string> getEntry(int key)
        {
            string txt = "";
            if (body.TryGetValue(key, out txt))
            {
                return new KeyValuePair<int, string>(key, txt);
            }
            // A missing key gives (-1, "").
            return new KeyValuePair<int, string>(-1, "");
        }

        public void Enable()
        {
            // Enable and Disable change only the flag; the next Write renames the file.
            if (IsDisabled)
            {
                changed = true;
                IsDisabled = false;
            }
        }

        public void Disable()
        {
            if (!IsDisabled)
            {
                changed = true;
                IsDisabled = true;
            }
        }
    }
}
