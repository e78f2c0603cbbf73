using System.Collections.Generic;

namespace AiAircraftTweaker
{
    /// <summary>
    /// Sound.cfg class : read, write, and update specific values
    /// </summary>
    public class AiSoundCfg : ConfigFile
    { 
        /// <summary>
        /// Adds nothing to ConfigFile. The type only tells sound files apart from aircraft files.
        /// </summary>
        public AiSoundCfg(int id, string fileName, List<EditableProperty> propertiesToRead) : base(id, fileName, propertiesToRead)
        {

        }
    }
}
