/*
 * Builds a three-tab Windows Forms window over one simulator install and keeps the in-memory model
 * that the window edits. Scan fills the aircraft list and the sound map from the folders the
 * Simulator reports, gathers their liveries for the livery list, and lists the add-on files and
 * the flight files found under the install folder. Edits on the aircraft tab change AircraftCfg
 * and AiSoundCfg objects only. Save writes the changed files, replaces each written object with a
 * fresh read and rebuilds the liveries, so any object held from before a save no longer matches
 * the lists. Add-on checkboxes change the add-on objects in memory until SaveAddons writes them.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Windows.Forms;

namespace AiAircraftTweaker
{
    /// <summary>
    /// The main window: scans a simulator install, lists its liveries, tweaks the aircraft of the
    /// selected one, switches Prepar3D add-ons on and off and lists missions and saved flights.
    /// </summary>
    public class MainDialog : Form
    {
        /// <summary>
        /// The aircraft.cfg values that AircraftCfg reads back through GetCustomProperty.
        /// </summary>
        public static readonly List<EditableProperty> aircraftProperties = new List<EditableProperty>
        {
            new EditableProperty("brakes", "toe_brakes_scale"),
            new EditableProperty("GeneralEngineData", "min_throttle_limit")
        };

        /// <summary>
        /// Null until the first Scan; every later Scan replaces it, and ShowAddons and SaveAddons
        /// work on the one made last.
        /// </summary>
        public Simulator simulator;
        public List<AircraftCfg> aircraft = new List<AircraftCfg>();
        /// <summary>
        /// Keyed by the full path of the aircraft folder. A folder whose sound subfolder held no
        /// sound file has no entry, which SoundOf turns into null.
        /// </summary>
        public Dictionary<string, AiSoundCfg> sounds = new Dictionary<string, AiSoundCfg>(); // by aircraft folder
        /// <summary>
        /// Holds every livery of every aircraft and is rebuilt as a new list by CollectLiveries;
        /// the livery list shows only those that pass the filter.
        /// </summary>
        public List<Livery> liveries = new List<Livery>();
        public List<Scenario> scenarios = new List<Scenario>();

        public ComboBox simulatorBox = new ComboBox();
        public TextBox installFolderBox = new TextBox();
        public TextBox configFileBox = new TextBox();
        public TextBox filterBox = new TextBox();
        /// <summary>
        /// Each row's Tag holds its Livery. The columns after Model show yes/no flags, and the last
        /// one is empty, "on" or "disabled" for the AI sound.
        /// </summary>
        public ListView liveryList = NewList("Title", "Variation", "Aircraft", "Category", "Model", "Texture", "Panel", "Radios", "Exits", "Pilotable", "Disabled", "AI sound");
        public PictureBox thumbnailBox = new PictureBox();
        public ListView propertyList = NewList("Key", "Value");
        public TextBox valueBox = new TextBox();
        public CheckBox cleanBox = new CheckBox();
        /// <summary>
        /// Each row is tagged with the SimObjectElement, AddonPackage or AddonComponent it shows,
        /// and that object is what SetActive receives when the box is ticked.
        /// </summary>
        public ListView addonList = NewList("File", "Title", "Category", "Path");
        public ListView scenarioList = NewList("Category", "Title", "Aircraft");

        public MainDialog()
        {
            Text = "AI Aircraft Tweaker";
            Size = new Size(1200, 700);
            simulatorBox.DropDownStyle = ComboBoxStyle.DropDownList;
            foreach (SIMULATOR type in Enum.GetValues(typeof(SIMULATOR)))
            {
                simulatorBox.Items.Add(type);
            }
            // Selecting the first type here means the Scan button's cast of SelectedItem never
            // unboxes a null.
            simulatorBox.SelectedIndex = 0;
            installFolderBox.Width = 250;
            configFileBox.Width = 250;
            // The list is filtered again on every keystroke; the selected livery stays selected as
            // long as it still passes.
            filterBox.TextChanged += (s, e) => ShowLiveries();
            FlowLayoutPanel top = Row(DockStyle.Top, NewLabel("Simulator"), simulatorBox, NewLabel("Install folder"), installFolderBox,
                NewLabel("Config file"), configFileBox,
                NewButton("Scan", () => Scan((SIMULATOR)simulatorBox.SelectedItem, installFolderBox.Text, configFileBox.Text)),
                NewLabel("Filter"), filterBox);

            liveryList.SelectedIndexChanged += (s, e) => ShowSelected();
            thumbnailBox.Dock = DockStyle.Top;
            thumbnailBox.Height = 160;
            thumbnailBox.SizeMode = PictureBoxSizeMode.Zoom;
            cleanBox.Text = "Clean";
            cleanBox.AutoSize = true;
            Panel side = new Panel();
            side.Dock = DockStyle.Right;
            side.Width = 260;
            // Docked controls are laid out from the last added to the first, so the Fill list goes
            // in first and takes only the space that the thumbnail above and the value row below
            // leave.
            side.Controls.Add(propertyList);
            side.Controls.Add(thumbnailBox);
            side.Controls.Add(Row(DockStyle.Bottom, valueBox, NewButton("Set value", () =>
            {
                // The value goes to the aircraft of the selected livery and to the property row
                // picked; ShowSelected then redraws the rows so the new value shows.
                AircraftCfg cfg = AircraftOf(SelectedLivery);
                if (cfg != null && propertyList.SelectedItems.Count > 0)
                {
                    SetValue(cfg, (ConfigProperty)propertyList.SelectedItems[0].Tag, valueBox.Text);
                    ShowSelected();
                }
            })));
            TabPage aircraftPage = new TabPage("Aircraft");
            aircraftPage.Controls.Add(liveryList);
            aircraftPage.Controls.Add(side);
            // Every button acts on the aircraft of the selected livery through Tweak. The sound
            // toggle passes null for an aircraft without a sound file, and Toggle skips it.
            // Changes stay in memory until Save.
            aircraftPage.Controls.Add(Row(DockStyle.Bottom,
                NewButton("Add radios", () => Tweak(a => a.AddRadios())),
                NewButton("Add toe brakes", () => Tweak(a => a.AddToeBrakes())),
                NewButton("Add min throttle", () => Tweak(a => a.AddMinThrottle())),
                NewButton("Remove exits", () => Tweak(a => a.RemoveExits())),
                NewButton("Reactivate exits", () => Tweak(a => a.ReactivateExits())),
                NewButton("Disable/enable aircraft", () => Tweak(a => Toggle(a))),
                NewButton("Disable/enable AI sound", () => Tweak(a => Toggle(SoundOf(a)))),
                NewButton("Restore original", () => Tweak(a => Restore(a))),
                cleanBox,
                NewButton("Save", () => Save(cleanBox.Checked))));

            TabPage addonPage = new TabPage("Add-ons");
            addonList.CheckBoxes = true;
            // Ticking a box only changes the object in the row's Tag; "Save add-ons" writes it.
            addonList.ItemChecked += (s, e) => SetActive(e.Item.Tag, e.Item.Checked);
            addonPage.Controls.Add(addonList);
            addonPage.Controls.Add(Row(DockStyle.Bottom, NewButton("Save add-ons", () => SaveAddons())));

            TabPage scenarioPage = new TabPage("Missions and flights");
            // This tab only lists; each Scan refills it.
            scenarioPage.Controls.Add(scenarioList);

            TabControl tabs = new TabControl();
            tabs.Dock = DockStyle.Fill;
            tabs.TabPages.Add(aircraftPage);
            tabs.TabPages.Add(addonPage);
            tabs.TabPages.Add(scenarioPage);
            // The tabs are added before the top row for the same docking reason, so the top row
            // docks first and the tabs fill the rest.
            Controls.Add(tabs);
            Controls.Add(top);
        }

        /// <summary>
        /// Reads the aircraft, their AI sound files, the Prepar3D add-on files and the missions and
        /// saved flights of an install, and shows them.
        /// </summary>
        public void Scan(SIMULATOR type, string installFolder, string configFile)
        {
            // A new Simulator is made for each scan, so the add-on lists shown afterwards come
            // from this install.
            simulator = new Simulator(type, installFolder, configFile);
            List<string> paths = new List<string>();
            // The paths can nest inside one another, so one aircraft.cfg can be reached from two
            // of them.
            simulator.GetSimObjectsPaths(paths);
            aircraft.Clear();
            sounds.Clear();
            // Holds the full paths already read. Add returns false on a second sighting, so a file
            // found under two overlapping folders becomes only one AircraftCfg.
            HashSet<string> loaded = new HashSet<string>();
            foreach (string path in paths)
            {
                // Add-on paths are not checked by the Simulator.
                if (!Directory.Exists(path))
                {
                    continue;
                }
                LiveryWorkerObject worker = new LiveryWorkerObject();
                worker.directory = new DirectoryInfo(path);
                worker.aircraft = new List<AircraftCfg>();
                // The whole tree under each path is searched. Names are compared in lower case, so
                // AIRCRAFT.CFG matches too, and a .disabled file is read so that a disabled
                // aircraft is still listed.
                foreach (FileInfo file in worker.directory.GetFiles("*", SearchOption.AllDirectories))
                {
                    string name = file.Name.ToLower();
                    if ((name == "aircraft.cfg" || name == "aircraft.cfg.disabled") && loaded.Add(file.FullName))
                    {
                        // The id is the aircraft's index across the whole scan. For example, with
                        // 2 aircraft from earlier paths and 1 already found here, the next file
                        // gets id 3, which is its position in aircraft once AddRange runs.
                        worker.aircraft.Add(new AircraftCfg(aircraft.Count + worker.aircraft.Count, file.FullName, aircraftProperties));
                    }
                }
                aircraft.AddRange(worker.aircraft);
            }
            foreach (AircraftCfg cfg in aircraft)
            {
                // sound.cfg is tried before sound.cfg.disabled, so if both exist the disabled one
                // is kept for the folder. Aircraft that share a folder share one entry, which is
                // made with the id of the last of them.
                foreach (string name in new string[] { "sound.cfg", "sound.cfg.disabled" })
                {
                    string soundFile = Path.Combine(Path.Combine(cfg.aircraftdir.FullName, "sound"), name);
                    if (File.Exists(soundFile))
                    {
                        sounds[cfg.aircraftdir.FullName] = new AiSoundCfg(cfg.id, soundFile, new List<EditableProperty>());
                    }
                }
            }
            CollectLiveries();

            scenarios.Clear();
            // Missions and flights are searched for across the whole install tree, not only in the
            // SimObjects paths.
            foreach (string file in Directory.GetFiles(installFolder, "*", SearchOption.AllDirectories))
            {
                string extension = Path.GetExtension(file).ToLower();
                if (extension == ".flt" || extension == ".fxml")
                {
                    // Each file is read whole to choose its reader: text that starts with '<'
                    // after leading white space goes to the XML reader, and anything else goes to
                    // the text reader.
                    if (File.ReadAllText(file).TrimStart().StartsWith("<"))
                    {
                        scenarios.Add(new SavedSimXml(file));
                    }
                    else
                    {
                        scenarios.Add(new SavedSimText(file));
                    }
                }
            }
            // The order comes from Scenario's own comparison, and the rows are added in that
            // order.
            scenarios.Sort();
            scenarioList.Items.Clear();
            foreach (Scenario scenario in scenarios)
            {
                scenarioList.Items.Add(new ListViewItem(new string[] { scenario.Category, scenario.Title, scenario.Aircraft }));
            }
            // The add-on list is rebuilt last, from the Simulator made above.
            ShowAddons();
        }

        /// <summary>
        /// Gathers a new liveries list from the current aircraft objects, sorts it with Livery's
        /// comparison and redraws the list. Scan, Save and Restore call it after they change
        /// aircraft.
        /// </summary>
        private void CollectLiveries()
        {
            liveries = new List<Livery>();
            foreach (AircraftCfg cfg in aircraft)
            {
                liveries.AddRange(cfg.liveryData);
            }
            liveries.Sort();
            ShowLiveries();
        }

        /// <summary>
        /// Fills the livery list with the liveries that pass the filter box.
        /// </summary>
        public void ShowLiveries()
        {
            // Read before the list is cleared, because clearing drops the selection; the same
            // Livery object is selected again below.
            Livery selected = SelectedLivery;
            // BeginUpdate and EndUpdate hold off redrawing until all the rows are in.
            liveryList.BeginUpdate();
            liveryList.Items.Clear();
            foreach (Livery livery in liveries)
            {
                // The filter text is lowered here, so typing "RED" finds a livery titled with
                // "Red".
                if (livery.ApplyFilter(filterBox.Text.ToLower()))
                {
                    // Each livery came from an aircraft in aircraft, so cfg is found. sound is
                    // null when Scan found no sound file in that aircraft's folder.
                    AircraftCfg cfg = AircraftOf(livery);
                    ConfigFile sound = SoundOf(cfg);
                    ListViewItem item = new ListViewItem(new string[] { livery.title, livery.uiVariation, livery.aircraftdir.Name,
                        livery.categoryDir, livery.modelType, YesNo(livery.hasTextureDirectory()), YesNo(livery.hasPanel()),
                        YesNo(cfg.HasRadios), YesNo(cfg.HasExits), YesNo(cfg.isPilotable), YesNo(cfg.IsDisabled),
                        sound == null ? "" : (sound.IsDisabled ? "disabled" : "on") });
                    item.Tag = livery;
                    liveryList.Items.Add(item);
                    item.Selected = livery == selected;
                }
            }
            liveryList.EndUpdate();
        }

        /// <summary>
        /// Shows the thumbnail and the custom properties of the selected livery's aircraft. With no
        /// selection the image is cleared and no rows are added. Each row keeps its ConfigProperty
        /// in Tag for the "Set value" button.
        /// </summary>
        private void ShowSelected()
        {
            Livery livery = SelectedLivery;
            thumbnailBox.Image = (livery != null && livery.hasThumbnailFile()) ? Image.FromFile(livery.getThumbnailFile()) : null;
            propertyList.Items.Clear();
            AircraftCfg cfg = AircraftOf(livery);
            if (cfg != null)
            {
                foreach (ConfigProperty prop in cfg.customprops)
                {
                    ListViewItem item = propertyList.Items.Add(prop.key);
                    item.SubItems.Add(prop.StringValue);
                    item.Tag = prop;
                }
            }
        }

        /// <summary>
        /// The list allows at most one selection, so the first selected row is the selection; the
        /// result is null when no row is selected.
        /// </summary>
        public Livery SelectedLivery
        {
            get
            {
                return liveryList.SelectedItems.Count > 0 ? (Livery)liveryList.SelectedItems[0].Tag : null;
            }
        }

        /// <summary>
        /// Returns the first aircraft whose liveryData contains the livery, or null when none does.
        /// ShowLiveries calls it once per shown livery.
        /// </summary>
        public AircraftCfg AircraftOf(Livery livery)
        {
            return aircraft.Find(a => a.liveryData.Contains(livery));
        }

        /// <summary>
        /// cfg must not be null. The result is null when Scan found no sound file in that
        /// aircraft's folder.
        /// </summary>
        public AiSoundCfg SoundOf(AircraftCfg cfg)
        {
            AiSoundCfg sound;
            sounds.TryGetValue(cfg.aircraftdir.FullName, out sound);
            return sound;
        }

        /// <summary>
        /// Runs one change on the selected livery's aircraft and redraws the rows so the flags show
        /// the change before anything is saved; with no selection nothing runs.
        /// </summary>
        private void Tweak(Action<AircraftCfg> tweak)
        {
            AircraftCfg cfg = AircraftOf(SelectedLivery);
            if (cfg != null)
            {
                tweak(cfg);
                ShowLiveries();
            }
        }

        /// <summary>
        /// Disables an enabled aircraft.cfg or sound.cfg, or enables a disabled one; Save renames it.
        /// </summary>
        public void Toggle(ConfigFile file)
        {
            // A null file stands for an aircraft with no sound file and is skipped.
            if (file == null)
            {
                return;
            }
            if (file.IsDisabled)
            {
                file.Enable();
            }
            else
            {
                file.Disable();
            }
        }

        /// <summary>
        /// Takes a number in en-US form, as ConfigProperty parses it; other text is ignored.
        /// </summary>
        public void SetValue(ConfigFile file, ConfigProperty prop, string text)
        {
            double value;
            // The text is parsed with the property's own culture. Only on success are the value
            // and the file's changed flag set, and Save looks for that flag. For example, "-0.5"
            // sets -0.5, while "not a number" leaves both as they were.
            if (double.TryParse(text, NumberStyles.Float, prop.culture, out value))
            {
                prop.DoubleValue = value;
                file.changed = true;
            }
        }

        /// <summary>
        /// Writes every changed aircraft.cfg and sound.cfg, then reads each saved file again.
        /// </summary>
        public void Save(bool clean)
        {
            // An index loop is used because each written entry is replaced in place. The fresh
            // AircraftCfg keeps the same id, file name and aircraftProperties, so ids still match
            // list positions.
            for (int i = 0; i < aircraft.Count; i++)
            {
                // Files with no change are not written at all, so they get no backup.
                if (aircraft[i].changed)
                {
                    Write(aircraft[i], clean);
                    aircraft[i] = new AircraftCfg(aircraft[i].id, aircraft[i].FileName, aircraftProperties);
                }
            }
            // The keys are copied first, because assigning to the dictionary while enumerating its
            // Keys would throw.
            foreach (string dir in new List<string>(sounds.Keys))
            {
                if (sounds[dir].changed)
                {
                    Write(sounds[dir], clean);
                    // Sound files are read back with no editable properties, as in Scan.
                    sounds[dir] = new AiSoundCfg(sounds[dir].id, sounds[dir].FileName, new List<EditableProperty>());
                }
            }
            // Liveries are gathered from the new objects, so the list shows what was read back.
            CollectLiveries();
        }

        /// <summary>
        /// A clean write rebuilds the file from its sections, which the tweaks leave alone: the
        /// tweaked lines are written and read back first.
        /// </summary>
        private static void Write(ConfigFile file, bool clean)
        {
            if (clean)
            {
                file.Write(false);
                file.ReadData();
            }
            // For a plain save this is the only write.
            file.Write(clean);
        }

        /// <summary>
        /// Puts the original file back through RestoreOriginalConfig, then replaces this aircraft
        /// in its list slot with a fresh read; the sound entry is left as it was.
        /// </summary>
        public void Restore(AircraftCfg cfg)
        {
            cfg.RestoreOriginalConfig();
            aircraft[aircraft.IndexOf(cfg)] = new AircraftCfg(cfg.id, cfg.FileName, aircraftProperties);
            CollectLiveries();
        }

        /// <summary>
        /// Lists the simobjects.cfg entries, add-ons.cfg packages and add-on.xml components that
        /// Scan read for a Prepar3D install.
        /// </summary>
        public void ShowAddons()
        {
            addonList.Items.Clear();
            // With no simobjects.cfg read, the list stays empty and the add-ons.cfg packages are
            // not shown either.
            if (simulator.objectsConfigFile == null)
            {
                return;
            }
            foreach (SimObjectElement entry in simulator.objectsConfigFile.entries)
            {
                AddAddonRow(entry, entry.Active, "simobjects.cfg", entry.Title, "", entry.Path);
            }
            foreach (AddOnConfig config in new AddOnConfig[] { simulator.discoveredAddons, simulator.installedAddons })
            {
                foreach (AddonPackage package in config.packages)
                {
                    // Packages from both add-ons.cfg sets follow the simobjects.cfg entries; a
                    // package without a title shows its name. Only components fill the Category
                    // column.
                    AddAddonRow(package, package.Active, "add-ons.cfg", package.Title ?? package.name, "", package.Path);
                    if (package.addonXml != null)
                    {
                        // Disabled components are included, so a switched-off component stays
                        // listed with its box unticked.
                        foreach (AddonComponent component in AllComponents(package.addonXml))
                        {
                            AddAddonRow(component, component.active, "add-on.xml", component.Name, component.Category, component.Path);
                        }
                    }
                }
            }
        }

        private void AddAddonRow(object element, bool active, params string[] columns)
        {
            ListViewItem item = new ListViewItem(columns);
            item.Tag = element;
            item.Checked = active;
            addonList.Items.Add(item);
        }

        /// <summary>
        /// Copies the list before adding to it, so the add-on.xml's own components list is not
        /// extended; enabled components come first.
        /// </summary>
        private static List<AddonComponent> AllComponents(AddOnXml xml)
        {
            List<AddonComponent> all = new List<AddonComponent>(xml.components);
            all.AddRange(xml.disabledComponents);
            return all;
        }

        /// <summary>
        /// Switches a simobjects.cfg entry, an add-ons.cfg package or an add-on.xml component.
        /// </summary>
        public void SetActive(object element, bool active)
        {
            // Only the object in memory changes, and other element types are ignored; nothing is
            // written until SaveAddons.
            if (element is SimObjectElement)
            {
                ((SimObjectElement)element).Active = active;
            }
            if (element is AddonPackage)
            {
                ((AddonPackage)element).Active = active;
            }
            if (element is AddonComponent)
            {
                ((AddonComponent)element).active = active;
            }
        }

        /// <summary>
        /// Writes back simobjects.cfg, both add-ons.cfg files and the add-on.xml files whose
        /// components were switched.
        /// </summary>
        public void SaveAddons()
        {
            if (simulator == null)
            {
                return;
            }
            // simobjects.cfg is written through the same AddOnConfig type as the add-ons.cfg
            // files. A set whose file does not exist is skipped, along with its packages'
            // add-on.xml files.
            foreach (AddOnConfig config in new AddOnConfig[] { simulator.objectsConfigFile, simulator.discoveredAddons, simulator.installedAddons })
            {
                if (config != null && File.Exists(config.filename))
                {
                    config.Write();
                    foreach (AddonPackage package in config.packages)
                    {
                        // Each package that has an add-on.xml gets it written, whether or not a
                        // component changed.
                        if (package.addonXml != null)
                        {
                            package.addonXml.Write();
                        }
                    }
                }
            }
        }

        private static string YesNo(bool value)
        {
            return value ? "yes" : "no";
        }

        /// <summary>
        /// Makes single-select detail lists with 120-pixel columns. HideSelection is off so the
        /// picked row stays marked while a button has focus, since the buttons act on that row.
        /// </summary>
        private static ListView NewList(params string[] columns)
        {
            ListView list = new ListView();
            list.View = View.Details;
            list.FullRowSelect = true;
            list.HideSelection = false;
            list.MultiSelect = false;
            list.Dock = DockStyle.Fill;
            foreach (string column in columns)
            {
                list.Columns.Add(column, 120);
            }
            return list;
        }

        private static Label NewLabel(string text)
        {
            Label label = new Label();
            label.Text = text;
            label.AutoSize = true;
            label.Anchor = AnchorStyles.Left;
            return label;
        }

        private static Button NewButton(string text, Action click)
        {
            Button button = new Button();
            button.Text = text;
            button.AutoSize = true;
            button.Click += (s, e) => click();
            return button;
        }

        /// <summary>
        /// AutoSize lets a docked row take the height its controls need.
        /// </summary>
        private static FlowLayoutPanel Row(DockStyle dock, params Control[] controls)
        {
            FlowLayoutPanel row = new FlowLayoutPanel();
            row.Dock = dock;
            row.AutoSize = true;
            row.Controls.AddRange(controls);
            return row;
        }
    }
}
