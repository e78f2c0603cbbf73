/*
 * Holds one section name and key name pair, set once through the constructor.
 */
namespace AiAircraftTweaker
{
    public class EditableProperty
    {
        public string section;
        public string key;

        public EditableProperty(string section, string key)
        {
            this.section = section;
            this.key = key;
        }
    }
}
