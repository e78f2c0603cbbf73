using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace AiAircraftTweaker
{
    public class AddOnConfig
    {
        public string filename;
        public List<AddonPackage> packages;
        public List<DiscoveryPath> discoveryPaths;
        public Encoding fileEncoding;

        public AddOnConfig(string filename, Encoding fileEncoding)
        {
            this.filename = filename;
            this.fileEncoding = fileEncoding;
            packages = new List<AddonPackage>();
            discoveryPaths = new List<DiscoveryPath>();
        }

        /// <summary>
        /// Reads the file as blocks that each start at a line beginning with '['. Each block
        /// becomes an AddonPackage whose name is the last folder of its Path.
        /// </summary>
        public void ReadData()
        {
            using (StreamReader sr = new StreamReader(filename, fileEncoding, true))
            {
                string line = sr.ReadLine();
                while (line != null)
                {
                    // Set false when the inner loop stops on the next header. That header line is
                    // then handled on the next pass instead of being read past.
                    bool linerequest = true;
                    if (line != null && line.Trim().StartsWith("["))
                    {
                        AddonPackage addonPackage = new AddonPackage(line.Trim());
                        while ((line = sr.ReadLine()) != null)
                        {
                            if (!addonPackage.AddLine(line))
                            {
                                DirectoryInfo d = new DirectoryInfo(addonPackage.Path);
                                addonPackage.name = d.Name;
                                packages.Add(addonPackage);
                                linerequest = false;
                                break;
                            }
                        }
                        // End of file was reached inside a block. No header closed the last
                        // package, so it is added here.
                        if (line == null)
                        {
                            DirectoryInfo d = new DirectoryInfo(addonPackage.Path);
                            addonPackage.name = d.Name;
                            packages.Add(addonPackage);
                        }
                    }
                    if (linerequest)
                    {
                        line = sr.ReadLine();
                    }
                }
            }
        }
    }
}
