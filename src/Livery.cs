/*
 * Describes one aircraft livery in an aircraft folder and derives its file paths beneath
 * aircraftdir from name fields the caller sets after construction: texture folder, thumbnail,
 * panel config and model config. The texture and thumbnail getters cache their first result, so
 * textureName and thumbnailName must be set before the first call to getTextureDirectory or
 * getThumbnailFile. Liveries sort by category folder, aircraft folder, title and variation.
 * DetermineModelType reads the model config, then the head of the model file it names, to fill
 * modelType.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace AiAircraftTweaker {
    /// <summary>
    /// Sorting uses CompareTo, but Equals and GetHashCode keep reference identity, so two liveries
    /// that sort as equal stay distinct in a set or dictionary.
    /// </summary>
    public class Livery : IComparable<Livery> {
        public String uiVariation = "";
        public List<String> acdata;
        public DirectoryInfo aircraftdir;
        public String aircraftConfig;
        public String title;
        public String modelName;
        public String modelType;
        public String textureName;
        public String panelName;
        public String thumbnailName;
        public String categoryDir = "";
        /// <summary>
        /// Cache for getTextureDirectory; it is fixed after the first call even if textureName
        /// changes later.
        /// </summary>
        private String textureDirectory;
        public String thumbFile;

        /// <summary>
        /// aircraftdir must have a parent folder, because categoryDir reads Parent.Name and a drive
        /// root has none.
        /// </summary>
        public Livery(DirectoryInfo aircraftdir, String aircraftCfg) {
            title = "";
            this.aircraftdir = aircraftdir;

            acdata = new List<String>();
            textureName = null;
            panelName = null;
            thumbnailName = null;
            categoryDir = aircraftdir.Parent.Name;

            aircraftConfig = aircraftCfg;
            modelName = null;
        }

        /// <summary>
        /// True only when panel.&lt;panelName&gt;\panel.cfg exists under aircraftdir; for example,
        /// panelName main checks panel.main\panel.cfg.
        /// </summary>
        public Boolean hasPanel() {
            if (panelName == null)
                return false;
            if (!File.Exists(aircraftdir.FullName + Path.DirectorySeparatorChar + "panel." + panelName +
                Path.DirectorySeparatorChar + "panel.cfg")) {
                return false;
            }

            return true;
        }

        /// <summary>
        /// A null textureName returns false even though getTextureDirectory maps it to the plain
        /// texture folder; an empty name does check that plain folder.
        /// </summary>
        public Boolean hasTextureDirectory() {
            if (textureName == null) {
                return false;
            }

            return Directory.Exists(getTextureDirectory());
        }

        public Boolean hasThumbnailFile() {
            return File.Exists(getThumbnailFile());
        }
        
        /// <summary>
        /// A non-empty thumbnailName is resolved against aircraftdir and normalized, so ..\t.jpg
        /// points outside the folder. Otherwise the path is thumbnail.jpg in the texture folder,
        /// e.g. texture.red\thumbnail.jpg when textureName is red.
        /// </summary>
        public String getThumbnailFile() {
            if (thumbFile == null) {
                if ((thumbnailName != null) && (thumbnailName.Length > 0)) {
                    thumbFile = Path.GetFullPath(aircraftdir.FullName + Path.DirectorySeparatorChar + thumbnailName);
                } else {
                    thumbFile = getTextureDirectory() + Path.DirectorySeparatorChar + "thumbnail.jpg";
                }
            }
            return thumbFile;
        }

        public String getTextureDirectory() {
            if (textureDirectory == null) {
                textureDirectory = aircraftdir.FullName +
                  Path.DirectorySeparatorChar +
                  "texture";
                // An empty or missing textureName gives the plain "texture" folder.
                if (textureName != null && textureName.Length > 0)
                    textureDirectory += "." + textureName;
            }

            return textureDirectory;
        }

        /// <summary>
        /// Only the livery fields are lowercased, not filter, so a filter containing uppercase
        /// letters cannot match. categoryDir is not searched.
        /// </summary>
        public Boolean ApplyFilter(String filter) {
            if (filter == null || filter.Length == 0)
                return true;

            if (title.ToLower().Contains(filter))
                return true;

            if (uiVariation.ToLower().Contains(filter))
                return true;

            if (aircraftdir.Name.ToLower().Contains(filter))
                return true;

            return false;
        }

        /// <summary>
        /// base.Equals is object's reference comparison, so only the same instance is equal, which
        /// matches the inherited GetHashCode.
        /// </summary>
        public override bool Equals(object obj)
        {
            // If parameter cannot be cast to Livery return false.
            Livery l = obj as Livery;

            if (l == null)
            {
                return false;
            }

            return base.Equals(l);
        }

        public override int GetHashCode()
        {
            return base.GetHashCode();
        }

        /// <summary>
        /// Keys are compared in order with culture-sensitive String.CompareTo, and a later key is
        /// checked only when all earlier keys tie.
        /// </summary>
        public int CompareTo(Livery compareLivery)
        {
            // A null value means that this object is greater.
            if (compareLivery == null)
                return 1;
            else
            {
                int compareResult = categoryDir.CompareTo(compareLivery.categoryDir);
                if (compareResult == 0)
                {
                    compareResult = aircraftdir.Name.CompareTo(compareLivery.aircraftdir.Name);
                }
                if (compareResult == 0)
                {
                    compareResult = title.CompareTo(compareLivery.title);
                }
                if (compareResult == 0)
                {
                    compareResult = uiVariation.CompareTo(compareLivery.uiVariation);
                }

                return compareResult;

            }
        }

        /// <summary>
        /// modelType stays Unknown unless model.cfg, its normal entry and the named .mdl file all
        /// exist. A .mdl shorter than sixteen bytes throws EndOfStreamException out of this method.
        /// </summary>
        public void DetermineModelType()
        {
            modelType = "Unknown";
            String modelDir = "model";
            if (modelName != null && modelName.Length > 0)
            {
                modelDir = "model." + modelName;
            }

            FileInfo modelCfg = new FileInfo(aircraftdir.FullName + Path.DirectorySeparatorChar + modelDir + Path.DirectorySeparatorChar + "model.cfg");
            if (modelCfg.Exists)
            {
                // We want to keep it all, so no need for the complicated stuff.
                String[] content = File.ReadAllLines(modelCfg.FullName, Simulator.GetEncoding(modelCfg.FullName));
                String modelPath = null;
                // Find the path/filename of the model.
                foreach (String line in content)
                {
                    // Skip blank lines (quickly)
                    if (line.Trim().Length == 0)
                        continue;
                    // This is a case-insensitive prefix test. The first matching line wins, and
                    // the prefix also matches longer keys that begin with normal.
                    if (line.ToLower().StartsWith("normal"))
                    {
                        // The text after the first equals sign, with quotes removed and trimmed,
                        // is joined to the model.cfg folder, so normal="Plane" gives
                        // <modelDir>\Plane. A line without an equals sign uses the whole line.
                        modelPath = Path.Combine(modelCfg.DirectoryName, line.Substring(line.IndexOf("=") + 1).Replace("\"", "").Trim());
                        if (modelPath.ToLower().EndsWith(".mdl"))
                        {
                            break;
                        }
                        else
                        {
                            // A name without the .mdl extension gets it appended, so Plane becomes
                            // Plane.mdl.
                            modelPath = modelPath + ".mdl";
                            break;
                        }
                    }
                }
                // The four ASCII characters at offsets 8 to 11 of this sixteen-byte header become
                // modelType.
                if (modelPath != null && File.Exists(modelPath))
                {

                    // Pull the start of the .mdl file.  It will have the model type at byte 8.
                    byte[] testBlock = new byte[16];
                    using (System.IO.FileStream fs =
                        new System.IO.FileStream(modelPath, System.IO.FileMode.Open, System.IO.FileAccess.Read))
                    {
                        // Read may return fewer bytes than requested, so the loop continues until
                        // all sixteen arrive. A zero return means the file ended early.
                        int startRead = 0;
                        int bytesLeft = testBlock.Length;
                        while (bytesLeft > 0)
                        {
                            int bytesRead = fs.Read(testBlock, startRead, bytesLeft);
                            if (bytesRead <= 0)
                            {
                                throw new EndOfStreamException
                                    (String.Format("End of stream reached with {0} bytes left to read", bytesLeft));
                            }
                            bytesLeft -= bytesRead;
                            startRead += bytesRead;
                        }
                    }

                    // Now, we have the block of data, extract the String
                    String rawModelData = System.Text.Encoding.ASCII.GetString(testBlock);
                    // And pull out the model type.
                    modelType = rawModelData.Substring(8, 4);
                }
            }
        }
    }
}
