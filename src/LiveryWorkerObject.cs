/*
 * Bundles a list of AircraftCfg objects with one directory as fields.
 */
using System.Collections.Generic;
using System.IO;

namespace AiAircraftTweaker {
    public class LiveryWorkerObject {
        public List<AircraftCfg> aircraft;

        public DirectoryInfo directory;
    }
}
