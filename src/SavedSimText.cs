/*
 * Reads a plain-text .FLT saved flight line by line and fills the Scenario fields from four
 * sections. Aircraft comes from [Sim.0]; title, description and versions from [Main]; Resources
 * from [ResourcePath]; and Objectfile from [ObjectFile]. Each section is read by its own inner
 * loop, which runs until the next header. The line that ends one inner loop is handed on to the
 * next section check. Category and Path come from the file's location.
 */
using System.IO;
using System.Text;

namespace AiAircraftTweaker
{
    /// <summary> Reads the product and title values from a .FLT file with textformat ... </summary>
    public class SavedSimText : Scenario
    {
        public SavedSimText(string filename)
        {
            this.fileName = filename;

            // A byte order mark overrides the ANSI default encoding.
            using (StreamReader sr = new StreamReader(filename, Encoding.Default, true))
            {
                // The name of the folder two levels up, e.g. "Flights" for
                // ...\Flights\saved\a.flt.
                Category = new FileInfo(filename).Directory.Parent.Name;
                // The folder that holds the file.
                Path = new FileInfo(filename).Directory.FullName;

                string line;
                while ((line = sr.ReadLine()) != null)
                {
                    // Only whole-line "//" and ";" comments are skipped. Trailing "//" comments
                    // are cut, but trailing ";" text stays.
                    if (!line.Trim().StartsWith("//") && !line.Trim().StartsWith(";"))
                    {
                        if (line.Contains("//"))
                        {
                            line = line.Substring(0, line.IndexOf("//"));
                        }

                        // Header tests use case-insensitive Contains, so "[SIM.0]" and "  [Sim.0]"
                        // both match.
                        if (line.ToLower().Contains("[sim.0".ToLower()))
                        {
                            // When an inner loop stops, line still holds the header it stopped at
                            // (or null at the end of the file), and the checks below test that
                            // same line. A section that directly
                            // follows in the order Sim.0, Main, ResourcePath, ObjectFile is
                            // therefore read too. A header reached out of that order, or after
                            // [ObjectFile], is passed when the outer loop reads the next line.
                            while ((line = sr.ReadLine()) != null)
                            {
                                if (!line.Trim().StartsWith("//") && !line.Trim().StartsWith(";"))
                                {
                                    if (line.Contains("//"))
                                    {
                                        line = line.Substring(0, line.IndexOf("//"));
                                    }
                                    // Checked before the keys, so any '[' ends the section, and
                                    // line keeps that header for the checks below.
                                    if (line.Contains("["))
                                    {
                                        break;
                                    }
                                    // The key must be followed directly by '=': "Sim=Foo" sets
                                    // Aircraft to "Foo", but "Sim = Foo" is not matched.
                                    if (line.ToLower().Contains("sim="))
                                    {
                                        Aircraft = GetSplitValue(line);
                                    }
                                }
                            }
                        }

                        if (line != null && line.ToLower().Contains("[Main".ToLower()))
                        {
                            while ((line = sr.ReadLine()) != null)
                            {
                                if (!line.Trim().StartsWith("//") && !line.Trim().StartsWith(";"))
                                {
                                    if (line.Contains("//"))
                                    {
                                        line = line.Substring(0, line.IndexOf("//"));
                                    }
                                    if (line.Contains("["))
                                    {
                                        break;
                                    }
                                    // Keys here match anywhere in the line, ignoring case;
                                    // FlightVersion fills ScenarioVersion.
                                    if (line.ToLower().Contains("Title".ToLower()))
                                    {
                                        Title = GetSplitValue(line);
                                    }
                                    if (line.ToLower().Contains("Description".ToLower()))
                                    {
                                        Description = GetSplitValue(line);
                                    }
                                    if (line.ToLower().Contains("AppVersion".ToLower()))
                                    {
                                        AppVersion = GetSplitValue(line);
                                    }
                                    if (line.ToLower().Contains("FlightVersion".ToLower()))
                                    {
                                        ScenarioVersion = GetSplitValue(line);
                                    }
                                }
                            }
                        }

                        if (line != null && line.ToLower().Contains("[ResourcePath".ToLower()))
                        {
                            while ((line = sr.ReadLine()) != null)
                            {
                                if (!line.Trim().StartsWith("//") && !line.Trim().StartsWith(";"))
                                {
                                    if (line.Contains("//"))
                                    {
                                        line = line.Substring(0, line.IndexOf("//"));
                                    }
                                    if (line.Contains("["))
                                    {
                                        break;
                                    }
                                    // Any line containing "path", in any case, sets Resources.
                                    if (line.ToLower().Contains("Path".ToLower()))
                                    {
                                        Resources = GetSplitValue(line);
                                    }
                                }
                            }
                        }

                        if (line != null && line.ToLower().Contains("[ObjectFile".ToLower()))
                        {
                            while ((line = sr.ReadLine()) != null)
                            {
                                if (!line.Trim().StartsWith("//") && !line.Trim().StartsWith(";"))
                                {
                                    if (line.Contains("//"))
                                    {
                                        line = line.Substring(0, line.IndexOf("//"));
                                    }
                                    if (line.Contains("["))
                                    {
                                        break;
                                    }
                                    // Any line containing "file", in any case, sets Objectfile.
                                    if (line.ToLower().Contains("File".ToLower()))
                                    {
                                        Objectfile = GetSplitValue(line);
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Returns the trimmed text between the first and second '=', or "" when there is no '='.
        /// Example: "Title = A=B" gives "A".
        /// </summary>
        private string GetSplitValue(string line)
        {
            string[] parts = line.Split('=');
            if (parts.Length > 1)
            {
                return parts[1].Trim();
            }
            return "";
        }
    }
}
