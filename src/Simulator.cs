/*
 * Collects the folders that hold sim objects for one simulator install. GetSimObjectsPaths picks
 * the version's add-on and object config files from the user's roaming and the machine-wide
 * application data folders, stores them in shared fields, and appends paths to the caller's list
 * in this order: local folders, the main config's numbered SimObjectPaths entries, then the
 * object, discovered and installed add-on files. Package-type add-ons are followed into their
 * add-on.xml, whose components are linked back to their package. GetEncoding checks the byte order
 * mark so config text is read with the matching encoding.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Xml.Serialization;

namespace AiAircraftTweaker {
    /// <summary>
    /// The kinds of simulator install that Simulator knows how to search.
    /// </summary>
    public enum SIMULATOR { P3DV1, P3DV2, P3DV3, P3DV4, FSW }

    public class Simulator {
        /// <summary>
        /// Selects which config files GetSimObjectsPaths loads; it is fixed at construction.
        /// </summary>
        private SIMULATOR type;
        /// <summary>
        /// Base folder for resolving relative paths from the main config, from Entry packages and
        /// from AddLocalSimObjectsPath.
        /// </summary>
        public String SimDirectory;
        public ConfigFile simConfigFile; // This is the config file for the simulator.
        /// <summary>
        /// Set by GetSimObjectsPaths only for the P3DV1 to P3DV4 values; it stays null for FSW, and
        /// AddPathsFromAddonCfg skips a null config.
        /// </summary>
        public AddOnConfig  objectsConfigFile;
        /// <summary>
        /// discoveredAddons comes from the roaming folder and installedAddons from the machine-wide
        /// folder; both are set alongside objectsConfigFile.
        /// </summary>
        public AddOnConfig discoveredAddons, installedAddons;
        /// <summary>
        /// Filled by AddLocalSimObjectsPath. It is emptied at the start of every GetSimObjectsPaths
        /// call, so only paths added during that call reach its result.
        /// </summary>
        private List<String> localPaths = new List<String>();

        /// <summary>
        /// The main config is wrapped here but not checked; AddPathsFromConfigFile tests that the
        /// file exists before reading it.
        /// </summary>
        public Simulator(SIMULATOR type, String installPath, String configFile) {
            SimDirectory = installPath;
            simConfigFile = new ConfigFile(-1, configFile);
            this.type = type;
        }

        /// <summary>
        /// Appends to retList without clearing it, and removes no duplicates between sources. The
        /// four versioned branches differ only in the version folder name: roaming add-ons.cfg
        /// becomes discoveredAddons, and the machine-wide add-ons.cfg and simobjects.cfg become
        /// installedAddons and objectsConfigFile.
        /// </summary>
        public void GetSimObjectsPaths(List<String> retList) {
            localPaths.Clear();

            // Discover the path to the appropriate config files based on the type of sim we have.
            // 1) The discovered add ons (obvious)
            // 2) The Global simobjects.cfg file
            // 3) The Global installed add on file
            if (type == SIMULATOR.P3DV1) {
                String file = 
                    Path.Combine(
                        Path.Combine(
                            Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData),
                                "Lockheed Martin"),
                            "Prepar3D v1"),
                        "add-ons.cfg");
                discoveredAddons = new AddOnConfig(file, GetEncoding(file));
                String programData = Path.Combine(
                                        Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData),
                                            "Lockheed Martin"),
                                        "Prepar3D v1");
                file = Path.Combine(programData,"add-ons.cfg");
                installedAddons = new AddOnConfig(file, GetEncoding(file));
                file = Path.Combine(programData, "simobjects.cfg");
                objectsConfigFile = new AddOnConfig(file, GetEncoding(file));
            }
            if (type == SIMULATOR.P3DV2) {
                String file = Path.Combine(
                                    Path.Combine(
                                        Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData),
                                            "Lockheed Martin"),
                                        "Prepar3D v2"),
                                    "add-ons.cfg");
                discoveredAddons = new AddOnConfig(file, GetEncoding(file));
                String programData = Path.Combine(
                                        Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData),
                                            "Lockheed Martin"),
                                        "Prepar3D v2");
                file = Path.Combine(programData, "add-ons.cfg");
                installedAddons = new AddOnConfig(file, GetEncoding(file));
                file = Path.Combine(programData, "simobjects.cfg");
                objectsConfigFile = new AddOnConfig(file, GetEncoding(file));
            }
            if (type == SIMULATOR.P3DV3) {
                String file = Path.Combine(
                                    Path.Combine(
                                        Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData),
                                            "Lockheed Martin"),
                                        "Prepar3D v3"),
                                    "add-ons.cfg");
                discoveredAddons = new AddOnConfig(file, GetEncoding(file));
                String programData = Path.Combine(
                                        Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData),
                                            "Lockheed Martin"),
                                        "Prepar3D v3");
                file = Path.Combine(programData, "add-ons.cfg");
                installedAddons = new AddOnConfig(file, GetEncoding(file));
                file = Path.Combine(programData, "simobjects.cfg");
                objectsConfigFile = new AddOnConfig(file, GetEncoding(file));
            }
            if (type == SIMULATOR.P3DV4) {
                String file = Path.Combine(
                                    Path.Combine(
                                        Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData),
                                            "Lockheed Martin"),
                                        "Prepar3D v4"),
                                    "add-ons.cfg");
                discoveredAddons = new AddOnConfig(file, GetEncoding(file));
                String programData = Path.Combine(
                                        Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData),
                                            "Lockheed Martin"),
                                        "Prepar3D v4");
                file = Path.Combine(programData, "add-ons.cfg");
                installedAddons = new AddOnConfig(file, GetEncoding(file));
                file = Path.Combine(programData, "simobjects.cfg");
                objectsConfigFile = new AddOnConfig(file, GetEncoding(file));
            }
            // FSW loads no add-on files. Its only local folder is SimObjects under SimDirectory,
            // and only if that folder exists.
            if (type == SIMULATOR.FSW) {
                AddLocalSimObjectsPath("SimObjects");
            }

            // All three add-on calls run for every type; for FSW the fields are null and nothing
            // is added.
            retList.AddRange(localPaths);
            AddPathsFromConfigFile(retList);
            AddPathsFromAddonCfg(objectsConfigFile, retList);
            AddPathsFromAddonCfg(discoveredAddons, retList);
            AddPathsFromAddonCfg(installedAddons, retList);
        }

        /// <summary>
        /// A relative subdir is resolved against SimDirectory, and null becomes the empty string,
        /// which resolves to SimDirectory itself. For example, SimDirectory C:\Sim with subdir
        /// SimObjects keeps C:\Sim\SimObjects only if that folder exists.
        /// </summary>
        public void AddLocalSimObjectsPath(String subdir) {
            String localDir = (subdir == null) ? "" : subdir;
            if (!Path.IsPathRooted(localDir)) {
                localDir = Path.Combine(SimDirectory, localDir);
            }

            if (Directory.Exists(localDir)) {
                localPaths.Add(localDir);
            }
        }
        
        /// <summary>
        /// Reads SimObjectPaths.0, SimObjectPaths.1 and so on from the Main section and stops at
        /// the first missing index, so with indexes 0, 1 and 3 the value at 3 is never read.
        /// Relative values are resolved against SimDirectory, and only folders that exist are
        /// added.
        /// </summary>
        private void AddPathsFromConfigFile(List<String> retList) {
            if ((simConfigFile != null) && (simConfigFile.FileName != null) && (File.Exists(simConfigFile.FileName))) {
                // Pull the Simobject.cfg file that has paths to the default sim objects.
                CfgSection mainSection = simConfigFile.GetSection("Main");
                if (mainSection != null) {
                    for (int i = 0; i > -1; i++) {
                        ConfigProperty simObjProp = mainSection.GetProperty("SimObjectPaths." + i);
                        if (simObjProp == null) {
                            break;
                        }
                        String dir = simObjProp.StringValue;
                        if (!Path.IsPathRooted(dir)) {
                            dir = Path.Combine(SimDirectory, dir);
                        }
                        if (Directory.Exists(dir)) {
                            retList.Add(dir);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Inactive packages are skipped. The two kinds are tested independently as
        /// case-insensitive substrings of the type, so a type containing both words takes both
        /// branches. Entry paths are added without an existence check, unlike paths from the main
        /// config.
        /// </summary>
        private void AddPathsFromAddonCfg(AddOnConfig addcfg, List<String> retList) {
            if ((addcfg != null) && (addcfg.filename != null) && (File.Exists(addcfg.filename))) {
                addcfg.ReadData();
                foreach (AddonPackage package in addcfg.packages) {
                    if (package.Active) {
                        string dir = null;
                        // A relative Entry path is resolved against SimDirectory, so
                        // SimObjects\Extra becomes <SimDirectory>\SimObjects\Extra.
                        if (package.type.ToLower().Contains("Entry".ToLower())) {
                            dir = package.Path;

                            // Handle relative paths
                            if (!Path.IsPathRooted(dir)) {
                                dir = Path.Combine(SimDirectory, dir);
                            }
                            retList.Add(dir);
                        }

                        // P3Dv3 addon packages add dynamic local paths
                        if (package.type.ToLower().Contains("Package".ToLower())) {
                            // A package without add-on.xml adds nothing. package.Path is used as
                            // given and is not resolved against SimDirectory.
                            String fName = Path.Combine(package.Path, "add-on.xml");
                            if (File.Exists(fName)) {
                                // Read the add-on.xml and add each simobject path
                                // This adds ALL simobject paths but doesn't break anything.
                                XmlSerializer xmlReadr = new XmlSerializer(typeof(AddOnXml));
                                // If the XML is malformed, the XmlSerializer exception propagates
                                // to the caller after the using block closes the reader.
                                using (StreamReader fReadr = new StreamReader(fName)) {
                                    AddOnXml xmlConfig = (AddOnXml) xmlReadr.Deserialize(fReadr);
                                    // These back-references let the deserialized object and each
                                    // component reach the file path and the owning package.
                                    xmlConfig.path = fName;
                                    xmlConfig.package = package;
                                    package.addonXml = xmlConfig;
                                    // Disabled components get their package link, but their active
                                    // flag is left as deserialized and their paths are never
                                    // added.
                                    foreach (AddonComponent addon in xmlConfig.disabledComponents) {
                                        addon.package = package;
                                    }
                                    // Every listed component is marked active. A component adds a
                                    // path only when its Category equals simobjects, ignoring
                                    // case, and a relative path is resolved against the package
                                    // folder, so Aircraft under C:\Pkg becomes C:\Pkg\Aircraft.
                                    foreach (AddonComponent addon in xmlConfig.components) {
                                        addon.package = package;
                                        addon.active = true;
                                        if (addon.Category.ToLower().Equals("simobjects")) {
                                            dir = addon.Path;
                                            // Handle relative paths
                                            if (!Path.IsPathRooted(dir)) {
                                                dir = Path.Combine(package.Path, dir);
                                            }
                                            retList.Add(dir);
                                        }
                                    }
                                }
                            }
                        }

                    }
                }
            }
        }
        /// <summary>
        /// Compares the first four bytes against byte order marks in the order shown below. A
        /// missing file, or a file without a recognized mark, gets Encoding.Default. For example, a
        /// file starting EF BB BF gets UTF8.
        /// </summary>
        public static Encoding GetEncoding(String filename) {
            if (!File.Exists(filename)) {
                return Encoding.Default;
            }

            byte[] startBytes = new byte[4];
            using (System.IO.FileStream fs =
                               new System.IO.FileStream(filename,
                                                        System.IO.FileMode.Open,
                                                        System.IO.FileAccess.Read)) {
                // A file shorter than four bytes fills fewer slots, and the unfilled slots keep
                // their initial zero.
                fs.Read(startBytes, 0, 4);
            }

            // Analyze the byte order mark to get the encoding.
            if (startBytes[0] == 0x2b && startBytes[1] == 0x2f && startBytes[2] == 0x76) {
                return Encoding.UTF7;
            } else {
                if (startBytes[0] == 0xef && startBytes[1] == 0xbb && startBytes[2] == 0xbf) {
                    return Encoding.UTF8;
                } else {
                    if (startBytes[0] == 0xff && startBytes[1] == 0xfe) {
                        return Encoding.Unicode; //UTF-16LE
                    } else {
                        if (startBytes[0] == 0xfe && startBytes[1] == 0xff) {
                            return Encoding.BigEndianUnicode; //UTF-16BE
                        } else {
                            // This is the UTF-32 big-endian mark; the FF FE check above also
                            // catches the little-endian UTF-32 mark first.
                            if (startBytes[0] == 0 && startBytes[1] == 0 && startBytes[2] == 0xfe && startBytes[3] == 0xff) {
                                return new UTF32Encoding(true, true);
                            } else {
                                // A file without a mark is read with the default encoding, even if
                                // its content is UTF-8.
                                return Encoding.Default;
                            }
                        }
                    }
                }
            }
        }

    }
}
