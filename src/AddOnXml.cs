/*
 * Maps an add-on's XML descriptor to an object through XmlSerializer, keeping enabled components
 * under AddOn.Component and disabled ones under AddOn.Component.Disabled. Write moves components
 * between the two lists according to each one's active flag, then overwrites path.
 */
using System.Collections.Generic;
using System.IO;
using System.Xml.Serialization;

namespace AiAircraftTweaker
{
    [XmlRootAttribute("SimBase.Document")]
    public class AddOnXml
    {
        // needed for good serialization: Reading .xml files in the Addoncomponents directory

        [XmlAttribute("Type")]
        public string type = "AddOnXml";
        [XmlAttribute("version")]
        public string version = "4,0";
        [XmlAttribute("id")]
        public string id = "add-on";
        [XmlElement(ElementName = "AddOn.Name")]
        public string addonName;

        [XmlElement(ElementName = "AddOn.Description")]
        public string addOnDescription;

        [XmlElement(ElementName = "AddOn.Component")]
        public List<AddonComponent> components;

        [XmlElement(ElementName = "AddOn.Component.Disabled")]
        public List<AddonComponent> disabledComponents;

        [XmlIgnore]
        public string path;

        [XmlIgnore]
        public AddonPackage package;

        public override string ToString()
        {
            return addonName;
        }

        /// <summary>
        /// Writes the file back to path when a component was switched: active ones under
        /// AddOn.Component, the others under AddOn.Component.Disabled.
        /// </summary>
        public void Write()
        {
            // Nothing is written when every component already sits in the list that matches its
            // flag. Because active is not serialized, it reads false after loading until it is
            // set, and until then Write treats every enabled component as switched off.
            if (!components.Exists(c => !c.active) && !disabledComponents.Exists(c => c.active))
            {
                return;
            }
            // Enabled components come first in the merged list, and FindAll keeps each group's
            // order. Example: enabled A,B and disabled C, with B switched off, give components A
            // and disabled B,C.
            List<AddonComponent> all = new List<AddonComponent>(components);
            all.AddRange(disabledComponents);
            components = all.FindAll(c => c.active);
            disabledComponents = all.FindAll(c => !c.active);
            // This StreamWriter constructor writes UTF-8 and replaces the file.
            using (StreamWriter writer = new StreamWriter(path))
            {
                new XmlSerializer(typeof(AddOnXml)).Serialize(writer, this);
            }
        }
    }
}
