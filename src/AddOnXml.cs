using System.Collections.Generic;
using System.Xml.Serialization;

namespace AiAircraftTweaker
{
    /// <summary>
    /// Root element of an add-on XML file. The attribute values here are defaults that stay when
    /// the file does not carry them.
    /// </summary>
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

        /// <summary>
        /// Repeated AddOn.Component elements map straight into this list, with no wrapper element.
        /// </summary>
        [XmlElement(ElementName = "AddOn.Component")]
        public List<AddonComponent> components;

        /// <summary>
        /// Components under this element are read into a list of their own, apart from the active
        /// ones.
        /// </summary>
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
    }
}
