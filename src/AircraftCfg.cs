/*
 * Extends ConfigFile for an aircraft.cfg. After the base constructor parses the file, it works out
 * the category and whether [Radios] and [Exits] are present or disabled. It also checks whether
 * Panel\panel.cfg exists beside the file and builds one Livery per [fltsim.N] section. The
 * GenericMods methods change the raw lines by appending or inserting them, register new values in
 * customprops so that Write(false) puts them out, and set changed. The lines they add reach
 * sections and cleaned only after ReadData.
 */
using System;
using System.Collections.Generic;

namespace AiAircraftTweaker
{
    /// <summary>
    /// Aircraft.cfg class : read, write, and update specific values
    /// </summary>
    public class AircraftCfg : ConfigFile
    {
        /// <summary>
        /// True when Panel\panel.cfg exists next to the file; set once, in the constructor.
        /// </summary>
        public bool isPilotable = false;
        /// <summary>
        /// Only AIRPLANE is recognised; any other General category stays OTHER.
        /// </summary>
        public enum CATEGORY { OTHER, AIRPLANE };

        public CATEGORY category = CATEGORY.OTHER;
        public string categoryDir = "";
        public bool HasRadios = false;
        /// <summary>
        /// HasExits is set when [Exits] has number_of_exits. HasDisabledExits is set when the
        /// section exists without it, which is how the section parses once RemoveExits has
        /// commented its lines out and the file is read again.
        /// </summary>
        public bool HasExits = false;
        public bool HasDisabledExits = false;

        public List<Livery> liveryData;
        public System.IO.DirectoryInfo aircraftdir;

        public AircraftCfg(int id, string fileName, List<EditableProperty> propertiesToRead) : base(id, fileName, propertiesToRead)
        {
            liveryData = new List<Livery>();

            // When the file is missing, the base leaves sections null, so all of this is skipped
            // and the lists and flags keep their defaults.
            if (Exists)
            {
                //determine directory in which these aircraft are located
                System.IO.FileInfo fi = new System.IO.FileInfo(fileName);
                aircraftdir = fi.Directory;
                // The folder above the aircraft folder, e.g. ...\Airplanes for
                // ...\Airplanes\Foo\aircraft.cfg.
                categoryDir = aircraftdir.Parent.FullName;

                //determine category (aircraft, helicopter, ...)
                CfgSection generalSection = GetSection("General");
                if (generalSection != null)
                {
                    ConfigProperty prop = generalSection.GetProperty("Category");
                    // Spaces are removed and case is ignored, so "Air plane" and "AIRPLANE" both
                    // match.
                    if (prop != null && prop.StringValue.ToLower().Replace(" ", "").Equals("airplane".ToLower()))
                    {
                        category = CATEGORY.AIRPLANE;
                    }
                }

                //Are there [Radios] ?
                if (GetSection("Radios") != null)
                {
                    HasRadios = true;
                }

                //Exits ?
                CfgSection exitsSection = GetSection("Exits");
                if (exitsSection != null)
                {
                    // GetProperty ignores case, so "Number_Of_Exits" also counts.
                    if (exitsSection.GetProperty("number_of_exits") != null)
                    {
                        HasExits = true;
                    }
                    else
                    {
                        HasDisabledExits = true;
                    }
                }

                string panelCfgFilePath = System.IO.Path.Combine(System.IO.Path.Combine(aircraftdir.FullName, "Panel"), "panel.cfg");
                System.IO.FileInfo panelCfg = new System.IO.FileInfo(panelCfgFilePath);

                if (panelCfg.Exists)
                {
                    isPilotable = true;
                }
                else
                {
                    isPilotable = false;
                }

                // One livery per [fltsim.N], from the raw text after '=' (StringValue would turn
                // texture=1 into "1.000").
                foreach (CfgSection section in sections)
                {
                    // Section titles come from the comment-stripped text and are lowercased here,
                    // so "[FLTSIM.0]" matches.
                    if (section.title.ToLower().StartsWith("[fltsim."))
                    {
                        Livery livery = new Livery(aircraftdir, FileName);
                        // section.body starts with the header itself, which has no '=' and is
                        // skipped below. Its lines are already trimmed and cut at "//" or ";".
                        foreach (string line in section.body)
                        {
                            // Only the text between the first and second '=' is kept, and keys are
                            // compared in lowercase, so "Texture = 1" sets textureName to "1".
                            string[] parts = line.Split('=');
                            if (parts.Length < 2)
                            {
                                continue;
                            }
                            string value = parts[1].Trim();
                            switch (parts[0].Trim().ToLower())
                            {
                                case "title": livery.title = value; break;
                                case "ui_variation": livery.uiVariation = value; break;
                                case "model": livery.modelName = value; break;
                                case "texture": livery.textureName = value; break;
                                case "panel": livery.panelName = value; break;
                            }
                        }
                        livery.DetermineModelType();
                        liveryData.Add(livery);
                    }
                }
            }
        }

        //Radios
        #region GenericMods

        public void AddRadios()
        {
            // HasRadios is the guard because the appended lines are not parsed into a section
            // until the file is read again, so GetSection("Radios") would still return null.
            if (!HasRadios)
            {
                // AddLine appends past the last line, so the block lands at the end of the file
                // after a blank separator line.
                AddLine("");
                AddLine("[Radios]");
                AddLine("// Radio Type = availiable, standby frequency, has glide slope");
                AddLine("Audio.1       = 1");
                AddLine("Com.1         = 1, 1");
                AddLine("Com.2         = 1, 1");
                AddLine("Nav.1         = 1, 1, 1");
                AddLine("Nav.2         = 1, 1, 0");
                AddLine("Adf.1         = 1");
                AddLine("Transponder.1 = 1");
                AddLine("Marker.1      = 1");

                HasRadios = true;
                changed = true;
            }
        }

        //Brakes
        public void AddToeBrakes()
        {
            // The guard looks only in customprops, which holds the properties requested through
            // the constructor plus those added here. GetCustomProperty matches the lowercase key
            // exactly.
            if (GetCustomProperty("toe_brakes_scale") == null)
            {
                changed = true;
                CfgSection brakes = GetSection("brakes");
                if (brakes != null)
                {
                    // InsertLine shifts every later body line, section and property down by one.
                    InsertLine(brakes.lineNumber + 1, "toe_brakes_scale=0.5");
                    // brakes.lineNumber is above the insertion point, so InsertLine leaves it
                    // unchanged and lineNumber + 1 is the new line. Write(false) replaces that
                    // line with key + "=" + StringValue, giving "toe_brakes_scale=0.500".
                    customprops.Add(new ConfigProperty(brakes.lineNumber + 1, "toe_brakes_scale=0.5"));
                }
                else
                {
                    AddLine("");
                    AddLine("[brakes]");
                    AddLine("toe_brakes_scale=0.5");
                    // The property points at the last appended line, body.Count - 1, which
                    // Write(false) writes as "toe_brakes_scale=0.500".
                    customprops.Add(new ConfigProperty(body.Count - 1, "toe_brakes_scale=0.5"));
                }
            }
        }

        //Engine minimum throttle
        public void AddMinThrottle()
        {
            if (GetCustomProperty("min_throttle_limit") == null)
            {
                changed = true;
                CfgSection generalenginedata = GetSection("generalenginedata");
                if (generalenginedata != null)
                {
                    // Same insertion as in AddToeBrakes; the value is written back as
                    // "min_throttle_limit=-0.250".
                    InsertLine(generalenginedata.lineNumber + 1, "min_throttle_limit=-0.25");
                    customprops.Add(new ConfigProperty(generalenginedata.lineNumber + 1, "min_throttle_limit=-0.25"));
                }
                else
                {
                    AddLine("");
                    AddLine("[generalenginedata]");
                    AddLine("min_throttle_limit=-0.25");
                    customprops.Add(new ConfigProperty(body.Count - 1, "min_throttle_limit=-0.25"));
                }
            }
        }

        //Exits
        public void ReactivateExits()
        {
            CfgSection exitsSection = GetSection("exits");
            // Runs only when [exits] has no live properties, as RemoveExits leaves it. Each line
            // from the header on that starts with '//' or '--' and holds a key=value loses those two
            // characters and is registered again, e.g. "// number_of_exits = 1" becomes
            // "number_of_exits = 1". Other comment lines stay comments.
            if (exitsSection != null && exitsSection.properties.Count == 0)
            {
                changed = true;
                // The scan starts below the header and reads body, which still holds the commented
                // lines that cleaned and section.body leave out.
                for (int i = exitsSection.lineNumber + 1; i < body.Count; i++)
                {
                    string line = body[i];
                    if ((line.Trim().StartsWith("//") || line.Trim().StartsWith("--")) && line.Contains("="))
                    {
                        body[i] = line.Trim().Substring(2).Trim();
                        // The property gets the body index i, so later InsertLine calls shift it
                        // along with its line.
                        exitsSection.properties.Add(new ConfigProperty(i, body[i]));
                    }
                    // The header test runs after the uncomment step, on the original text. A plain
                    // "[...]" line has no leading marker, so it is left untouched and ends the
                    // scan.
                    if (line.Trim().StartsWith("["))
                    {
                        break;
                    }
                }
                // HasExits follows the restored properties and stays false when no number_of_exits
                // line was among them.
                HasExits = false;
                if (exitsSection.GetProperty("number_of_exits") != null)
                {
                    HasExits = true;
                }
            }
        }

        /// <summary>
        /// Comments out every non-empty line of [exits] that is not already commented. It then
        /// clears the properties so that ReactivateExits sees the section as disabled.
        /// </summary>
        public void RemoveExits()
        {
            CfgSection exitsSection = GetSection("exits");
            if (exitsSection != null)
            {
                // changed is set even when every line was already commented.
                changed = true;
                // section.body leaves out whole-line comments, so the loop runs from one line below
                // the header up to the next header.
                for (int i = exitsSection.lineNumber + 1; i < body.Count && !body[i].Trim().StartsWith("["); i++)
                {
                    string line = body[i];
                    // Lines already starting with "//" or "--" stay as they are, so a second
                    // RemoveExits adds no second marker, and empty lines stay empty. Example:
                    // "number_of_exits = 1" becomes "// number_of_exits = 1".
                    if (!line.Trim().StartsWith("//") && !line.Trim().StartsWith("--") && line.Length > 0)
                    {
                        body[i] = "// " + line;
                    }
                }
                // With properties empty, GetProperty("number_of_exits") returns null, and
                // ReactivateExits accepts the section without the file being read again.
                exitsSection.properties.Clear();
                HasExits = false;
            }
        }
        #endregion GenericMods
        /// <summary>
        /// Gives object's default text, the type name, since ConfigFile has no ToString override.
        /// </summary>
        public override string ToString()
        {
            return base.ToString();
        }
    }
}
