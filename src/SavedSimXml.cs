using System.IO;
using System.Threading;
using System.Text;
using System.Xml;

namespace AiAircraftTweaker
{
    /// <summary>
    /// Reads the product and title values from a .FLT file with XML format ...
    /// </summary>
    public class SavedSimXml : Scenario
    {
        XmlDocument fltdoc;

        /// <summary>
        /// Category here is the file's own folder name. The text format uses the folder above
        /// instead.
        /// </summary>
        public SavedSimXml(string filename)
        {
            base.fileName = filename;

            // Up to five attempts, 250 ms apart, since the sim may hold the file open. Errors from
            // each attempt are swallowed, but when the file could not be opened at all, the last
            // error is thrown. A file that opens but does not parse gives empty values.
            int retryCtr = 0;
            while (retryCtr < 5)
            {
                retryCtr++;
                try
                {

                    // in order to read the .FLT file even if the sim has it 
                    // open for write
                    using (FileStream fs = new FileStream(filename, FileMode.Open, FileAccess.Read,
                        FileShare.ReadWrite))
                    {
                        using (StreamReader sr = new StreamReader(fs, Encoding.UTF8, true))
                        {
                            Category = new FileInfo(filename).Directory.Name;
                            Path = new FileInfo(filename).Directory.FullName;
                            fltdoc = new XmlDocument();
                            // With no resolver, external DTDs and entities are not fetched while
                            // loading.
                            fltdoc.XmlResolver = null;
                            fltdoc.Load(sr);
                        }
                    }
                    break;
                }

                catch
                {
                    if (retryCtr == 5 && fltdoc == null)
                    {
                        throw;
                    }
                    Thread.Sleep(250);
                }
            }

            // Only Section elements directly under Flight.Sections are read. Names compare
            // case-sensitively, and later matching properties overwrite earlier ones.
            foreach (XmlElement elem in fltdoc.SelectNodes("/SimBase.Document/Flight.Sections/Section"))
            {
                if (elem.GetAttribute("Name").Equals("Sim.0"))
                {
                    foreach (XmlElement e in elem.SelectNodes("Property"))
                    {
                        if (e.GetAttribute("Name").Equals("Sim"))
                        {
                            // Aircraft and the two path values keep their raw text. The Main
                            // fields are trimmed.
                            Aircraft = e.GetAttribute("Value");
                        }
                    }
                }

                if (elem.GetAttribute("Name").Equals("Main"))
                {
                    foreach (XmlElement e in elem.SelectNodes("Property"))
                    {
                        if (e.GetAttribute("Name").Equals("Title"))
                        {
                            Title = e.GetAttribute("Value").Trim();
                        }

                        if (e.GetAttribute("Name").Equals("Description"))
                        {
                            Description = e.GetAttribute("Value").Trim();
                        }

                        if (e.GetAttribute("Name").Equals("AppVersion"))
                        {
                            AppVersion = e.GetAttribute("Value").Trim();
                        }
                        if (e.GetAttribute("Name").Equals("ScenarioVersion"))
                        {
                            ScenarioVersion = e.GetAttribute("Value").Trim();
                        }

                    }
                }

                if (elem.GetAttribute("Name").Equals("ResourcePath"))
                {
                    foreach (XmlElement e in elem.SelectNodes("Property"))
                    {
                        if (e.GetAttribute("Name").Equals("Path"))
                        {
                            Resources = e.GetAttribute("Value");
                        }
                    }
                }

                if (elem.GetAttribute("Name").Equals("ObjectFile"))
                {
                    foreach (XmlElement e in elem.SelectNodes("Property"))
                    {
                        if (e.GetAttribute("Name").Equals("File"))
                        {
                            Objectfile = e.GetAttribute("Value");
                        }
                    }
                }
            }
        }
    }
}
