/*
 * Converts one document to RTF by driving an installed Word through NetOffice automation, and
 * reports progress both to a status file named by the caller and to a fixed log file. Convert
 * first logs system details through SystemInfo and checks the registry for the Word ProgID. It
 * then starts Word, opens the source read-only, saves it as RTF and quits Word. At each stage it
 * calls writeStatus with an integer code. The log writer is a field opened when the object is
 * built, and every method writes to it.
 */
using System;

using System.IO;

using Microsoft.Win32; //execution time library, to analyse registry

using NetOffice.WordApi;

using LateBindingApi.Core;

using System.Reflection;

using System.Diagnostics;




namespace MxConv
{
    /// <summary>
    /// Building an instance opens the log through the field initializer and replaces any earlier
    /// log content. If the subfolder of the application-data folder is missing, construction throws
    /// before Convert runs.
    /// </summary>
    class MxConvert
    {
        //use local storage to write log file
        StreamWriter oStreamFile = new StreamWriter(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData) + "\\MAXQDA11\\DocConverterLog.txt");

        /// <summary>
        /// Status codes along the paths: 12 when the ProgID is missing; 0, then 1, then 2 on a full
        /// conversion; 11 when opening, saving or closing fails; 10 when the source file is
        /// missing; 14 for any exception that reaches the outer catch.
        /// </summary>
        public void Convert(String filenameOpen, String filenameWrite, String filenameStatus)
        {
            //flush after write
            oStreamFile.AutoFlush = true;
            // SystemInfo runs before the Word check and outside any try here, so an exception in
            // it ends Convert before any status is written.
            SystemInfo(oStreamFile);
            oStreamFile.WriteLine("");

            oStreamFile.WriteLine("Start Converter");
            // check registry whether microsoft word is installed
            RegistryKey oRegistryKeyWord = Registry.ClassesRoot;
            oStreamFile.WriteLine("Get Registry Key");

            // Only the registered ProgID is checked here; the install path and version found by
            // SystemInfo do not affect this decision.
            if (oRegistryKeyWord.OpenSubKey("Word.Application") == null)
            {
                oStreamFile.WriteLine("No Registry Key found");
                writeStatus(filenameStatus, 12);
                
            }
            else
            {
                Application oApplication = null;
                try
                {
                    oStreamFile.WriteLine("Registry Key found");
                    writeStatus(filenameStatus, 0);
                
                    // Missing.Value fills the optional COM parameters so Word applies its
                    // defaults. The boxed false is passed as SaveAs's fifth argument,
                    // AddToRecentFiles.
                    Object Nothing = System.Reflection.Missing.Value;
                    Object unknownFalse = false;
                    oStreamFile.WriteLine("Start Create Word Application");
                    oApplication = new Application();
                    oStreamFile.WriteLine("Finish Create Word Application");

                    // With alerts switched off, Word raises no dialogs that would block an
                    // unattended session waiting for input.
                    oApplication.DisplayAlerts = NetOffice.WordApi.Enums.WdAlertLevel.wdAlertsNone;
                    oStreamFile.WriteLine("Set Word Application Flags");

                    oStreamFile.WriteLine("Create Word Document ok");


                    oStreamFile.WriteLine("search file: " + filenameOpen);
                    if (File.Exists(filenameOpen))
                    {
                        oStreamFile.WriteLine("File exists: " + filenameOpen);
                        
                        try
                        {
                            oStreamFile.WriteLine("Start open Document:  " + filenameOpen);
                            // The positional flags are ConfirmConversions false, ReadOnly true and
                            // AddToRecentFiles false, so the source opens without a conversion
                            // prompt and is never written back.
                            NetOffice.WordApi.Document oDocument = oApplication.Documents.Open(filenameOpen, false,true,false);
                            // Status 1 is written only after Open returns, so a caller that sees 0
                            // knows Word started but the document did not open.
                            writeStatus(filenameStatus, 1);
                            oStreamFile.WriteLine("Start open Document ok");
                           
                            //write rtf-file
                            Object saveAs = NetOffice.WordApi.Enums.WdSaveFormat.wdFormatRTF;

                            oStreamFile.WriteLine("Start save Document");
                            oDocument.SaveAs(filenameWrite, saveAs, Nothing, Nothing, unknownFalse, Nothing, Nothing, Nothing, Nothing, Nothing, Nothing, Nothing, Nothing, Nothing, Nothing, Nothing);
                            oStreamFile.WriteLine("save Document ok");

                            oDocument.Close();
                            oStreamFile.WriteLine("close Document ok");

                            oApplication.Quit(NetOffice.WordApi.Enums.WdSaveOptions.wdDoNotSaveChanges);
                            oApplication.Dispose();
                            oStreamFile.WriteLine("close Word ok");
                            // Status 2 is written only after Word has quit, so it marks a finished
                            // conversion with Word already released.
                            writeStatus(filenameStatus, 2);
                                
                        }
                        catch
                        {
                            // If Quit or Dispose throws here, control moves to the outer catch,
                            // which then replaces 11 with 14.
                            writeStatus(filenameStatus, 11);
                            oStreamFile.WriteLine("Error");
                            oApplication.Quit(NetOffice.WordApi.Enums.WdSaveOptions.wdDoNotSaveChanges);
                            oApplication.Dispose();
                            oStreamFile.WriteLine("close Word ok");
                        }

                    }
                    else
                    {
                        // Word is started before the file-existence check, so it has to be quit on
                        // this branch too.
                        writeStatus(filenameStatus, 10);
                        oApplication.Quit(NetOffice.WordApi.Enums.WdSaveOptions.wdDoNotSaveChanges);
                        oApplication.Dispose();
                        oStreamFile.WriteLine("close Word ok");

                    }

                }
                catch
                {
                    // Reached when creating or configuring Word fails, or when a Quit or Dispose
                    // in the inner branches throws.
                    writeStatus(filenameStatus, 14);
                    oStreamFile.WriteLine("Error in conversation");
                    // Word may already be created; it is quit if it still answers and disposed.
                    if (oApplication != null)
                    {
                        try
                        {
                            oApplication.Quit(NetOffice.WordApi.Enums.WdSaveOptions.wdDoNotSaveChanges);
                        }
                        catch
                        {
                        }
                        oApplication.Dispose();
                    }
                }

            }

            oStreamFile.WriteLine("Finish Converter");
        }


        /// <summary>
        /// Writes the status as a four-byte little-endian integer at the start of the file.
        /// OpenOrCreate does not truncate, so each call overwrites only those first four bytes and
        /// the file holds the latest code. Errors such as a locked path are logged and swallowed,
        /// so Convert carries on.
        /// </summary>
        private void writeStatus(String filename, int status)
        {
            try
            {
                oStreamFile.WriteLine("Write Status -" + status + "- to file:" + filename);

                BinaryWriter oWriter = new BinaryWriter(File.Open(filename, FileMode.OpenOrCreate));
                oStreamFile.WriteLine("open status-Document ok");

                oWriter.Write(status);
                oStreamFile.WriteLine("write status ok");

                oWriter.Close();
                oStreamFile.WriteLine("close status-Document");

            }
            catch (Exception ex)
            {
                oStreamFile.WriteLine("Error: " + ex.Message);
            }
        }


        /// <summary>
        /// Logs the time, the .NET Framework setup subkeys and the Word version found through the
        /// App Paths registry entry. The Framework lookup is not wrapped in a try; each Word lookup
        /// catches its own errors.
        /// </summary>
        private void SystemInfo(StreamWriter oStreamFile)
        {
            //Date and Time
            oStreamFile.WriteLine("Date/Time: " + System.DateTime.Now.ToString("yyyy.MM.dd HH:mm:ss"));

            //.Net Framework Information
            String sNetFrameworkRoot = @"SOFTWARE\Microsoft\NET Framework Setup\NDP";
            RegistryKey oRegistry_NetFrameworkRoot = Registry.LocalMachine.OpenSubKey(sNetFrameworkRoot);
            String[] asNetFrameworkVer = oRegistry_NetFrameworkRoot.GetSubKeyNames();

            // The loop starts at index 1, so the first subkey name returned is not logged. Each
            // later entry is logged with its SP value, which comes out blank when that value is
            // absent.
            for (int i = 1; i <= asNetFrameworkVer.Length - 1; i++)
            {
                oStreamFile.WriteLine("Microsoft .NET Framework " + asNetFrameworkVer[i] + "  SP" + oRegistry_NetFrameworkRoot.OpenSubKey(asNetFrameworkVer[i]).GetValue("SP"));
            };

            //Find Microsoft Word installation
            String wordPath = String.Empty;
            String exeName = "winword.exe";
            RegistryKey appPathRegistryKey = Registry.CurrentUser; //HKEY_CURRENT_USER

            try
            {
                // The unnamed default value of the App Paths key holds the full executable path.
                // If that value is absent, ToString on null throws and the catch leaves wordPath
                // empty.
                appPathRegistryKey = appPathRegistryKey.OpenSubKey("Software\\Microsoft\\Windows\\CurrentVersion\\App Paths\\" + exeName, false);
                if (appPathRegistryKey != null)
                {
                    wordPath = appPathRegistryKey.GetValue(String.Empty).ToString();
                }
            }
            catch
            {
                // error
            }

            if (appPathRegistryKey != null)
            {
                appPathRegistryKey.Close();
            }

            appPathRegistryKey = Registry.LocalMachine; //HKEY_LOCAL_MACHINE

            // The per-machine key is read only when the per-user entry gave no path, so a per-user
            // registration takes precedence.
            if (String.IsNullOrEmpty(wordPath))
            {
                try
                {
                    appPathRegistryKey = appPathRegistryKey.OpenSubKey("Software\\Microsoft\\Windows\\CurrentVersion\\App Paths\\" + exeName, false);
                    if (appPathRegistryKey != null)
                    {
                        wordPath = appPathRegistryKey.GetValue(String.Empty).ToString();
                    }
                }
                catch
                {
                    // error
                }
            }

            if (appPathRegistryKey != null)
            {
                appPathRegistryKey.Close();
            }

            // Find Microsoft Word version
            int iWordVersion = 0;
            // If the registry path does not exist on disk, iWordVersion stays 0 and the switch
            // below reports "different".
            if (File.Exists(wordPath))
            {
                try
                {
                    FileVersionInfo oFileVersionInfo = FileVersionInfo.GetVersionInfo(wordPath);
                    iWordVersion = oFileVersionInfo.FileMajorPart;
                }
                catch
                {

                }

            }


            if (!String.IsNullOrEmpty(wordPath))
            {
                string oStrWordVersion;
                // Example: a FileMajorPart of 15 logs "Word 2013"; 13, which has no case, and 16
                // or higher fall to "different".
                switch (iWordVersion.ToString())
                {
                    case "7":
                        oStrWordVersion = "95";
                        break;
                    case "8":
                        oStrWordVersion = "97";
                        break;
                    case "9":
                        oStrWordVersion = "2000";
                        break;
                    case "10":
                        oStrWordVersion = "2002";
                        break;
                    case "11":
                        oStrWordVersion = "2003";
                        break;
                    case "12":
                        oStrWordVersion = "2007";
                        break;
                    case "14":
                        oStrWordVersion = "2010";
                        break;
                    case "15":
                        oStrWordVersion = "2013";
                        break;
                    default:
                        oStrWordVersion = "different";
                        break;
                };

                oStreamFile.WriteLine("Word " + oStrWordVersion);
                return;
            }
            oStreamFile.WriteLine("No Word installed");

        }

        /// <summary>
        /// Returns true when any subkey under the machine Uninstall key has a DisplayName
        /// containing ProgramName, compared case-insensitively by lowercasing both sides. For
        /// example, "word" matches a display name containing "Word". An empty name returns false
        /// without reading the registry.
        /// </summary>
        private bool IsInstalled(string ProgramName)
        {
            //check registry for installed programs
            if (ProgramName != "")
            {
                string oStrUnInstallKey = @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall";
                RegistryKey oRegistryRootLM = Registry.LocalMachine;

                foreach (string sSubKeyName in oRegistryRootLM.OpenSubKey(oStrUnInstallKey).GetSubKeyNames())
                {
                    object displayName = oRegistryRootLM.OpenSubKey(oStrUnInstallKey + "\\" + sSubKeyName).GetValue("DisplayName");

                    // Subkeys that have no DisplayName value are skipped.
                    if ((displayName != null) && (displayName.ToString().ToLower().Contains(ProgramName.ToLower())))
                    {
                        return true;
                    }
                }
            }

            return false;
        }


    }
}
