/*
 * Persists the utility's window position, tray behaviour, two hot keys, several flags and usage
 * counters as an XML file kept in one of two places: beside the executable or under the user's
 * local application data folder. The constructor picks a file to read, loads it with Load, settles
 * the write target from the requested LOCATION and the loaded SaveSettingsInProgramFolder flag,
 * then writes straight back with Save. Load and Save both act on whatever the private filename
 * field names at the time, so it must be set before either runs. ChangeSaveLocation later moves
 * that target and rewrites the file.
 */
using System;
using System.Text;
using System.IO;
using System.Xml;

namespace Monitor_Off
{
    class Settings
    {
        /// <summary>
        /// Load returns NOFILE, CORRUPT or OK. Save returns OK or NOWRITEPERMISSION, the latter for
        /// any exception while writing, not only access errors.
        /// </summary>
        public enum IO_ERROR
        {
            NOFILE,           //Config file doesn't exist
            CORRUPT,          //Config file exists but corrupt. Settings have been reset to defaults
            OK,               //Config file exists and loaded correctly
            NOWRITEPERMISSION //Save Config failed. No write permission. (If save settings in programs folder is not enabled this error can be ignored)
        };

        /// <summary>
        /// Passed to the constructor. AUTO keeps the place named by the loaded
        /// SaveSettingsInProgramFolder flag; the other two values go through ChangeSaveLocation.
        /// </summary>
        public enum LOCATION
        {
            AUTO,            //Load/Save from/to file chosen by the user
            FORCE_APPDATA,   //Forced to load/save from/to Local Application Data folder
            FORCE_APPFOLDER  //Same, but forced to load/save from Application folder
        };

        //Public variables to be stored in file
        internal int iPosX = 50, iPosY = 50;

        internal bool bRunConfigOnTrayClick = true;
        internal bool bCloseToTray;

        internal int iDelayToOff = 10;
        internal bool bRunInTray = true;
        internal bool bMinimizeOnStartup;
        
        internal bool bHotKeyEnabled;
        /// <summary>
        /// Modifiers and letter are stored and restored exactly as given; -1 and a space are only
        /// the reset values.
        /// </summary>
        internal int HotKeyMod1 = -1;
        internal int HotKeyMod2 = -1;
        internal char HotKeyLetter = ' ';

        internal bool bLockWorkstation = false;

        internal bool bSSHotKeyEnabled;
        internal int SSHotKeyMod1 = -1;
        internal int SSHotKeyMod2 = -1;
        internal char SSHotKeyLetter = ' ';

        internal bool EULA = false;
        internal bool bAutomaticallyCheckForUpdates;        
        internal bool bSaveSettingsInProgramFolder;

        /// <summary>
        /// Usage counters, written and read like every other setting and zeroed by ResetToDefaults.
        /// </summary>
        internal int iStats_MonitorOff = 0;
        internal int iStats_LockSystem = 0;
        internal int iStats_StartScreenSaver = 0;



        /// <summary>
        /// filename is the current read/write target for Load and Save; the other two paths are the
        /// fixed candidates it switches between.
        /// </summary>
        private string filename, startfolder, startuppathsettingsfile, localsettingsfile;

        /// <summary>
        /// startuppath is joined with a backslash and the file name, so it should have no trailing
        /// separator.
        /// </summary>
        public Settings(LOCATION location, string startuppath)
        {
            //Load values from file
            startfolder = startuppath;
            startuppathsettingsfile = startfolder+"\\monoff.cfg";
            localsettingsfile = Environment.GetFolderPath(System.Environment.SpecialFolder.LocalApplicationData)+"\\Alsalio\\Monitor Off Utility\\monoff.cfg";

            // A read-only program-folder file is never used as a source; reading falls through to
            // the local file or to defaults.
            if (File.Exists(startuppathsettingsfile) && (File.GetAttributes(startuppathsettingsfile) & FileAttributes.ReadOnly) != FileAttributes.ReadOnly)
            {
                filename = startuppathsettingsfile;
                Load();
                // The local file then overrides what was just read. If it is missing, Load returns
                // NOFILE without resetting, so the program-folder values stay in effect.
                if (bSaveSettingsInProgramFolder == false)
                {
                    filename = localsettingsfile;
                    Load();
                }
            }
            else if (File.Exists(localsettingsfile))
            {
                filename = localsettingsfile;
                Load();
                // Save always writes False for this element into the local file, so this branch is
                // taken only for a local file written some other way.
                if (bSaveSettingsInProgramFolder) 
                {
                    filename = startuppathsettingsfile;
                }
            }
            else
            {
                // No readable file in either place: start from defaults, which leaves the flag
                // false and so selects the local file under AUTO.
                ResetToDefaults();
            }
            if (location == LOCATION.AUTO)
            {
                if (bSaveSettingsInProgramFolder == false)
                {
                    filename = localsettingsfile;
                    // The two nested folders are created only here, when the local file is
                    // missing, because the Save below cannot create them.
                    if (!File.Exists(filename))
                    {
                        string dir = Environment.GetFolderPath(System.Environment.SpecialFolder.LocalApplicationData) + "\\Alsalio";
                        if (!Directory.Exists(dir))
                        {
                            Directory.CreateDirectory(dir);
                        }
                        dir += "\\Monitor Off Utility";
                        if (!Directory.Exists(dir))
                        {
                            Directory.CreateDirectory(dir);
                        }
                    }
                }
                else
                {
                    filename = startuppathsettingsfile;
                }
            }
            else if (location == LOCATION.FORCE_APPDATA)
            {
                ChangeSaveLocation(false);
            }
            else
            {
                ChangeSaveLocation(true);
            }
            // Writes the chosen file at once, so a first run leaves a file behind; the returned
            // status is ignored.
            Save();
        }
        /// <summary>
        /// Returns false if the new location cannot be written or its folders cannot be created.
        /// A failed probe write or folder leaves everything as it was; a failed last Save comes
        /// after the switch.
        /// </summary>
        public bool ChangeSaveLocation(bool SaveInStartupFolder) //False=local user AppDatacfolder, true = program executable folder
        {
            if (SaveInStartupFolder == true)
            {
                try
                {
                    // Probe write to a scratch file beside the real one; any failure to create,
                    // write or delete it means the program folder cannot hold settings.
                    TextWriter tw = File.CreateText(startuppathsettingsfile + ".test");
                    tw.WriteLine("Test");
                    tw.Flush();
                    tw.Close();
                    File.Delete(startuppathsettingsfile + ".test");
                }
                catch (Exception) { return false; }
                // Set only after the probe succeeded, so a failed probe changes neither the flag
                // nor the target.
                bSaveSettingsInProgramFolder = true;
                filename = startuppathsettingsfile;
            }
            else
            {
                // The folders are created only when the local file is missing.
                if (!File.Exists(localsettingsfile))
                {
                    try
                    {
                        //Check folders
                        string dir = Environment.GetFolderPath(System.Environment.SpecialFolder.LocalApplicationData) + "\\Alsalio";
                        if (!Directory.Exists(dir))
                        {
                            Directory.CreateDirectory(dir);
                        }
                        dir += "\\Monitor Off Utility";
                        if (!Directory.Exists(dir))
                        {
                            Directory.CreateDirectory(dir);
                        }
                    }
                    catch (Exception) { return false; }
                }
                bSaveSettingsInProgramFolder = false;
                // Saves once more to the old target with the flag now false. If that target is the
                // program-folder file, it records False there, so the next constructor follows the
                // branch that moves on to the local file.
                Save();
                filename = localsettingsfile;
            }

            // In the local case this is the second Save, now written to the local file; in the
            // program-folder case it is the only one.
            return Save() == IO_ERROR.OK;
        }
        internal string GetSettingsFolder()
        {
            // Cuts at the last backslash: a filename of C:\App\monoff.cfg gives C:\App.
            return filename.Substring(0, filename.LastIndexOf('\\'));
        }

        /// <summary>
        /// Used by the constructor when no file exists and by Load when a file fails to parse; the
        /// values match the field initializers.
        /// </summary>
        internal void ResetToDefaults()
        {
            bCloseToTray = false;
            iPosX = iPosY = 50;    //Absolute origin for no reason ;)
            bRunConfigOnTrayClick = true; // Obvious
            iDelayToOff = 10;
            bRunInTray = true;
            bMinimizeOnStartup = false;
            bHotKeyEnabled = false;
            HotKeyMod1 = HotKeyMod2 = -1;
            HotKeyLetter = ' ';
            bLockWorkstation = false;
            bSSHotKeyEnabled = false;
            SSHotKeyMod1 = SSHotKeyMod2 = -1;
            SSHotKeyLetter = ' ';
            EULA = false;
            bAutomaticallyCheckForUpdates = false;
            bSaveSettingsInProgramFolder = false;
            iStats_MonitorOff = 0;
            iStats_LockSystem = 0;
            iStats_StartScreenSaver = 0;           
        }
        
        /// <summary>
        /// Reads every known element into its field and returns OK; a missing file returns NOFILE
        /// and leaves all fields as they were.
        /// </summary>
        internal Settings.IO_ERROR Load()
        {
            XmlTextReader tr = null;
            if (!File.Exists(filename))
            {
                return IO_ERROR.NOFILE; //Fail because the settings file it's not there
            }

            try
            {
                tr = new XmlTextReader(filename);
                // Each matched case reads the element content and moves the reader past its end
                // tag, so only unmatched nodes need an explicit Read to advance.
                while (!tr.EOF)
                {
                    if (tr.NodeType == XmlNodeType.Element)
                    {
                        switch (tr.Name)
                        {
                            case "CloseToTray":
                                // Convert.ToBoolean accepts True or False in any letter case; any
                                // other text throws and the whole load becomes CORRUPT.
                                bCloseToTray = Convert.ToBoolean(tr.ReadElementContentAsString());
                                break;
                            case "PosX":
                                iPosX = tr.ReadElementContentAsInt();
                                break;
                            case "PosY":
                                iPosY = tr.ReadElementContentAsInt();
                                break;
                            case "RunConfigOnTrayClick":
                                bRunConfigOnTrayClick = Convert.ToBoolean(tr.ReadElementContentAsString());
                                break;
                            case "DelayToOff":
                                iDelayToOff = tr.ReadElementContentAsInt();
                                break;
                            case "RunInTray":
                                bRunInTray = Convert.ToBoolean(tr.ReadElementContentAsString());
                                break;
                            case "MinimizeOnStartup":
                                bMinimizeOnStartup = Convert.ToBoolean(tr.ReadElementContentAsString());
                                break;
                            case "HotKeyEnabled":
                                bHotKeyEnabled = Convert.ToBoolean(tr.ReadElementContentAsString());
                                break;
                            case "HotKeyMod1":
                                HotKeyMod1 = tr.ReadElementContentAsInt();
                                break;
                            case "HotKeyMod2":
                                HotKeyMod2 = tr.ReadElementContentAsInt();
                                break;
                            case "HotKeyLetter":
                                // Only the first character is kept. Empty content throws an index
                                // error, which also ends in CORRUPT.
                                HotKeyLetter = tr.ReadElementContentAsString().ToCharArray()[0];
                                break;
                            case "LockWorkstation":
                                bLockWorkstation = Convert.ToBoolean(tr.ReadElementContentAsString());
                                break;
                            case "SSHotKeyEnabled":
                                bSSHotKeyEnabled = Convert.ToBoolean(tr.ReadElementContentAsString());
                                break;
                            case "SSHotKeyMod1":
                                SSHotKeyMod1 = tr.ReadElementContentAsInt();
                                break;
                            case "SSHotKeyMod2":
                                SSHotKeyMod2 = tr.ReadElementContentAsInt();
                                break;
                            case "SSHotKeyLetter":
                                SSHotKeyLetter = tr.ReadElementContentAsString().ToCharArray()[0];
                                break;
                            case "EULA":
                                EULA = Convert.ToBoolean(tr.ReadElementContentAsString());
                                break;
                            case "AutomaticallyCheckForUpdates":
                                bAutomaticallyCheckForUpdates = Convert.ToBoolean(tr.ReadElementContentAsString());
                                break;
                            case "SaveSettingsInProgramFolder":
                                bSaveSettingsInProgramFolder = Convert.ToBoolean(tr.ReadElementContentAsString());
                                break;
                            case "StatsMonitorOff":
                                iStats_MonitorOff = tr.ReadElementContentAsInt();
                                break;
                            case "StatsLockSystem":
                                iStats_LockSystem = tr.ReadElementContentAsInt();
                                break;
                            case "StatsStartScreenSaver":
                                iStats_StartScreenSaver = tr.ReadElementContentAsInt();
                                break;
                            default:
                                // Unknown elements, including the two wrapper elements, advance by
                                // one node, so the reader steps into them and the settings inside
                                // are matched by name at any depth.
                                tr.Read();
                                break;
                        }
                    }
                    else tr.Read();
                }
                tr.Close();
            }
            catch (Exception) //Oops, couldn't read the file. Corrupt?
            {
                // Closing here releases the file handle before the reset.
                if (tr != null) tr.Close();
                // Values read before the failure are discarded too, since every field is reset,
                // not only the bad one.
                ResetToDefaults();
                return IO_ERROR.CORRUPT; //Fail because the settings file was corrupt and had to be reset to default values
            }

            return IO_ERROR.OK;
        }
        /// <summary>
        /// Writes all fields under two nested wrapper elements and returns OK; any exception yields
        /// NOWRITEPERMISSION.
        /// </summary>
        internal IO_ERROR Save()
        {
            XmlWriter txtw = null;
            try
            {
                XmlWriterSettings set = new XmlWriterSettings();
                set.Encoding = Encoding.UTF8;
                set.Indent = true;
                set.ConformanceLevel = ConformanceLevel.Auto;
                set.IndentChars = "\t";
                set.NewLineChars = "\r\n";
                // CloseOutput makes closing the writer also close the underlying file.
                set.CloseOutput = true;
                set.CheckCharacters = true;
                // Create replaces any existing file at the target path.
                txtw = XmlWriter.Create(filename, set);
                txtw.WriteStartDocument();
                txtw.WriteStartElement("Alsalio");
                txtw.WriteStartElement("Monitor_Off_Utility_Settings");
                txtw.WriteElementString("CloseToTray", bCloseToTray.ToString());
                txtw.WriteElementString("PosX", iPosX.ToString());
                txtw.WriteElementString("PosY", iPosY.ToString());
                txtw.WriteElementString("RunConfigOnTrayClick", bRunConfigOnTrayClick.ToString());
                txtw.WriteElementString("DelayToOff", iDelayToOff.ToString());
                txtw.WriteElementString("RunInTray", bRunInTray.ToString());
                txtw.WriteElementString("MinimizeOnStartup", bMinimizeOnStartup.ToString());
                txtw.WriteElementString("HotKeyEnabled", bHotKeyEnabled.ToString());
                txtw.WriteElementString("HotKeyMod1", HotKeyMod1.ToString());
                txtw.WriteElementString("HotKeyMod2", HotKeyMod2.ToString());
                txtw.WriteElementString("HotKeyLetter", HotKeyLetter.ToString());
                txtw.WriteElementString("LockWorkstation", bLockWorkstation.ToString());
                txtw.WriteElementString("SSHotKeyEnabled",bSSHotKeyEnabled.ToString());
                txtw.WriteElementString("SSHotKeyMod1", SSHotKeyMod1.ToString());
                txtw.WriteElementString("SSHotKeyMod2", SSHotKeyMod2.ToString());
                txtw.WriteElementString("SSHotKeyLetter", SSHotKeyLetter.ToString());
                txtw.WriteElementString("EULA", EULA.ToString());
                txtw.WriteElementString("AutomaticallyCheckForUpdates", bAutomaticallyCheckForUpdates.ToString());
                txtw.WriteElementString("StatsMonitorOff", iStats_MonitorOff.ToString());
                txtw.WriteElementString("StatsLockSystem", iStats_LockSystem.ToString());
                txtw.WriteElementString("StatsStartScreenSaver", iStats_StartScreenSaver.ToString());

                // The local file always gets False. For example, with the flag true but filename
                // equal to the local path, False is written, so a later Load of that file alone
                // never selects the program folder.
                if (filename == localsettingsfile) txtw.WriteElementString("SaveSettingsInProgramFolder", "False");
                else txtw.WriteElementString("SaveSettingsInProgramFolder", bSaveSettingsInProgramFolder.ToString());
                // Closes Monitor_Off_Utility_Settings, then the Alsalio root. Load does not check
                // this nesting.
                txtw.WriteEndElement();
                txtw.WriteEndElement();
               
                txtw.WriteEndDocument();
                txtw.Flush();
                txtw.Close();
            }
            catch (Exception) //Oops, couldn't write the file.
            {
                // Closing on failure frees the file so a later Save or Load can open it.
                if (txtw != null) txtw.Close();
                return IO_ERROR.NOWRITEPERMISSION;
            }
            return IO_ERROR.OK;
        }
    }
}
