/*
 * Reads an add-ons.cfg or simobjects.cfg style file into three lists and writes it back with the
 * blocks renumbered. ReadData walks the lines once. It hands each bracketed block to a
 * DiscoveryPath, to an AddonPackage, or, for [Entry.N] blocks, to both an AddonPackage and a
 * SimObjectElement, and each of these parses its own key=value lines. The header line that ends a
 * block is not skipped: the outer loop examines it again. Write picks the output shape from the
 * lists: entries alone, or packages followed by discovery paths.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace AiAircraftTweaker
{
    public class AddOnConfig
    {
        /// <summary>
        /// Used both to read the file and to overwrite it in Write.
        /// </summary>
        public string filename;
        public List<AddonPackage> packages;
        public List<DiscoveryPath> discoveryPaths;
        public List<SimObjectElement> entries;
        /// <summary>
        /// Passed to both the reader and the writer; when reading, a byte order mark in the file
        /// takes precedence over it.
        /// </summary>
        public Encoding fileEncoding;

        /// <summary>
        /// Only stores the name and encoding and creates empty lists; nothing is read until
        /// ReadData runs.
        /// </summary>
        public AddOnConfig(string filename, Encoding fileEncoding)
        {
            this.filename = filename;
            this.fileEncoding = fileEncoding;
            packages = new List<AddonPackage>();
            discoveryPaths = new List<DiscoveryPath>();
            entries = new List<SimObjectElement>();
        }

        /// <summary>
        /// Reads the file as blocks that each start at a line beginning with '['. A [DiscoveryPath.N]
        /// block becomes a DiscoveryPath; every other block becomes an AddonPackage whose name is
        /// the last folder of its Path, and an [Entry.N] block a SimObjectElement as well.
        /// </summary>
        public void ReadData()
        {
            // The lists are appended to and never cleared here, so calling ReadData twice holds
            // every block twice.
            using (StreamReader sr = new StreamReader(filename, fileEncoding, true))
            {
                string line = sr.ReadLine();
                while (line != null)
                {
                    // linerequest is set to false when line already holds the next unprocessed
                    // line (the header that ended a block), so the bottom of the loop must not
                    // read another.
                    bool linerequest = true;
                    // The header test uses the trimmed, lowercased line. Lines outside any block,
                    // such as text before the first header, fall through to the bottom and are
                    // skipped.
                    if (line.Trim().ToLower().StartsWith("[discoverypath"))
                    {
                        DiscoveryPath discoveryPath = new DiscoveryPath();
                        // Stops at end of file or when AddLine rejects a header line; the path is
                        // kept in both cases.
                        while ((line = sr.ReadLine()) != null && discoveryPath.AddLine(line))
                        {
                        }
                        discoveryPaths.Add(discoveryPath);
                        linerequest = false;
                    }
                    else if (line != null && line.Trim().StartsWith("["))
                    {
                        // The whole header, e.g. "[Package.4]", is stored as the package type.
                        AddonPackage addonPackage = new AddonPackage(line.Trim());
                        SimObjectElement entry = null;
                        if (line.Trim().ToLower().StartsWith("[entry"))
                        {
                            entry = new SimObjectElement(line.Trim());
                            entries.Add(entry);
                        }
                        while ((line = sr.ReadLine()) != null)
                        {
                            // The entry sees each line first and rejects the same header lines as
                            // the package, so both end on the same line.
                            if (entry != null)
                            {
                                entry.AddLine(line);
                            }
                            if (!addonPackage.AddLine(line))
                            {
                                DirectoryInfo d = new DirectoryInfo(addonPackage.Path);
                                addonPackage.name = d.Name;
                                packages.Add(addonPackage);
                                linerequest = false;
                                break;
                            }
                        }
                        // A block that runs to end of file is added here, since the break path
                        // above was not taken.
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

        /// <summary>
        /// Writes the file back in its encoding: a simobjects.cfg as its entries, an add-ons.cfg as
        /// its packages, then its discovery paths, each numbered from 0 in order.
        /// </summary>
        public void Write()
        {
            using (StreamWriter writer = new StreamWriter(filename, false, fileEncoding))
            {
                for (int i = 0; i < entries.Count; i++)
                {
                    entries[i].WriteToSimObjectsCfg(writer, i);
                }
                // Packages are written only when there are no entries, so the packages built from
                // [Entry.N] blocks are not written out a second time as [Package.N]. Example: two
                // entries and two packages produce only [Entry.0] and [Entry.1].
                if (entries.Count == 0)
                {
                    for (int i = 0; i < packages.Count; i++)
                    {
                        packages[i].WriteToAddonsCfg(writer, i);
                    }
                    for (int j = 0; j < discoveryPaths.Count; j++)
                    {
                        discoveryPaths[j].WriteToAddonsCfg(writer, j);
                    }
                }
            }
        }
    }
}
