/*
 * Holds one AddOn.Component element of an add-on XML file. It also carries XmlIgnore fields for
 * the owning package, the sort positions and the active flag, none of which reach the file.
 * Instances sort by index.
 */
using System.Xml.Serialization;
using System;

namespace AiAircraftTweaker
{
    public class AddonComponent : IComparable<AddonComponent>
    {
        // needed for good serialization: Contains part definitions of .xml files in the Addoncomponents directory

        [XmlElement(ElementName = "Category")]
        public string Category;

        [XmlElement(ElementName = "Path")]
        public string Path;

        [XmlElement(ElementName = "Name")]
        public string Name;

        [XmlElement(ElementName = "Type")]
        public string Type;

        [XmlElement(ElementName = "Layer")]
        public string Layer;

        [XmlElement(ElementName = "CommandLine")]
        public string CommandLine;

        [XmlElement(ElementName = "DLLType")]
        public string DLLType;

        [XmlElement(ElementName = "DLLStartName")]
        public string DLLStartName;

        [XmlElement(ElementName = "DLLStopName")]
        public string DLLStopName;

        [XmlElement(ElementName = "NewConsole")]
        public string NewConsole;

        [XmlIgnore]
        public AddonPackage package;
        [XmlIgnore]
        public int index = 0;
        [XmlIgnore]
        public int configIndex = 0;
        [XmlIgnore]
        public bool active = false;

        /// <summary>
        /// Explicit implementation, reachable only through IComparable&lt;AddonComponent&gt;, which
        /// List.Sort uses via the default comparer. Equal indexes compare as 0, as for components
        /// all left at index 0.
        /// </summary>
        int IComparable<AddonComponent>.CompareTo(AddonComponent other)
        {
            return index.CompareTo(other.index);
        }
    }
}
