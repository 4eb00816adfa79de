/*
 * Drives Word through NetOffice, either to let a user edit a document until it closes or to export
 * a document to PDF or XPS. It also provides XML string serialization and registry checks for the
 * installed Word version and the Office bitness. Both Word paths open the file through
 * OpenWordDocument, which fills the COM optional arguments with the shared boxed Missing, true and
 * false objects. IsOffice64Bit depends on WordVersionMajor to build its registry path.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Runtime.InteropServices;
using System.Threading;
using System.Xml;
using System.Xml.Serialization;

using Microsoft.Win32;

using NetOffice.WordApi;
using NetOffice.WordApi.Enums;

using WordApi = NetOffice.WordApi;

namespace ZenviNix.FileFormat.Office
{
    public static class Utils
    {
        /// <summary>
        /// Brings the Word window to the front after activation so the user sees it.
        /// </summary>
        [DllImport("user32.dll")]
        private static extern bool SetForegroundWindow(IntPtr hWnd);

        /// <summary>
        /// Missing.Value makes Word use its default for each optional parameter left out; the
        /// booleans are boxed once for the object-typed COM arguments.
        /// </summary>
        private static readonly object objMissing = System.Reflection.Missing.Value;

        private static readonly object objFalse = false;

        private static readonly object objTrue = true;

        /// <summary>
        /// Stays null until a registry read succeeds.
        /// </summary>
        private static bool? _IsOffice64Bit = null;

        /// <summary>
        /// Open and show a Word document - wait to close until the Word No longer shows in the IsObjectOpen call.
        /// The caller needs to watch the contents of the file and wait until this method completes
        /// before parsing back the text to edit back to Outlook.
        /// </summary>
        /// <param name="fileName">The file to edit in Word</param>
        public static void OpenWordDocumentForEditingAndWaitForClose(string fileName)
        {
            using (var word = new Application())
            {
                // The editing instance has to be visible, and the document opens read-write so
                // changes can be saved.
                word.Visible = true;

                using (var document = OpenWordDocument(word, fileName, false))
                {
                    document.Activate();
                    word.Activate();

                    //https://msdn.microsoft.com/en-us/library/windows/desktop/ms633539(v=vs.85).aspx
                    SetForegroundWindow(new IntPtr(document.ActiveWindow.Hwnd));

                    try
                    {
                        // Polls once a second. When the user closes the document, IsObjectValid
                        // turns false; when Word itself is gone, the call throws COMException.
                        // Either one ends the wait.
                        while (word.Application.IsObjectValid(document))
                        {
                            Thread.Sleep(1000);
                        }
                    }
                    catch (COMException)
                    {
                        //Should be RPC_E_SERVER_UNAVAILABLE and the way to check if the document is no-longer around.
                        //https://msdn.microsoft.com/en-us/library/windows/desktop/ms687375(v=vs.85).aspx
                    }
                }
            }
        }

        /// <summary>
        /// With pdfFormat false, the default, the export is XPS. The document opens read-only and
        /// is closed without saving after the export, and Word is quit in the finally block even
        /// when opening or exporting throws.
        /// </summary>
        public static void ConvertDocumentToPdfOrXps(string fileName, string resultFile, bool pdfFormat = false)
        {
            using (var word = new Application())
            {
                try
                {
                    using (var document = OpenWordDocument(word, fileName, true))
                    {
                        //http://msdn.microsoft.com/en-us/library/aa224091(v=office.11).aspx
                        document.ExportAsFixedFormat(
                            resultFile,
                            pdfFormat
                                ? WdExportFormat.wdExportFormatPDF
                                : WdExportFormat.wdExportFormatXPS,
                            false,
                            WdExportOptimizeFor.wdExportOptimizeForPrint,
                            WdExportRange.wdExportAllDocument,
                            1,
                            1,
                            WdExportItem.wdExportDocumentContent,
                            true,
                            true,
                            WdExportCreateBookmarks.wdExportCreateNoBookmarks,
                            true,
                            true,
                            false);

                        CloseDocument(document);
                    }
                }
                finally
                {
                    CloseWord(word);
                }
            }
        }

        private static Document OpenWordDocument(Application word, string fileName, bool readOnly)
        {
            // These are positional Documents.Open arguments: the third is ReadOnly and the tenth
            // is Format. Format is set to web pages for any extension starting with ".mht" in any
            // case, such as ".mhtml", so those files are parsed as web pages.
            return word.Documents.Open(
                fileName,
                objMissing,
                readOnly ? objTrue : objFalse,
                objMissing,
                objMissing,
                objMissing,
                objMissing,
                objMissing,
                objMissing,
                System.IO.Path.GetExtension(fileName).StartsWith(".mht", StringComparison.CurrentCultureIgnoreCase)
                    ? (object)WdOpenFormat.wdOpenFormatWebPages
                    : objMissing,
                objMissing,
                objMissing);
        }

        private static void CloseDocument(Document document)
        {
            try
            {
                // Closes without saving; any error is ignored so cleanup never throws.
                document.Close(objFalse, objMissing, objMissing);
            }
            catch
            {
            }
        }

        private static void CloseWord(Application word)
        {
            // Quits without saving changes; errors are ignored so the finally block never raises a
            // new exception.
            try
            {
                //https://msdn.microsoft.com/en-us/library/office/ff198074(v=office.15).aspx
                word.Quit(objFalse, objFalse, objFalse);
            }
            catch
            {
            }
        }

        /// <summary>
        /// Null gives an empty string, which DeserializeValue turns back into null, so null
        /// round-trips. The XML is written through a StringWriter, whose UTF-16 encoding is the one
        /// the XML declaration names.
        /// </summary>
        public static string SerializeValue(object objectToSerialize)
        {
            if (objectToSerialize == null)
            {
                return string.Empty;
            }

            var serializer = new XmlSerializer(objectToSerialize.GetType());
            using (StringWriter stringWriter = new StringWriter())
            {
                using (var xmlWriter = new XmlTextWriter(stringWriter))
                {
                    serializer.Serialize(xmlWriter, objectToSerialize);
                    return stringWriter.GetStringBuilder().ToString();
                }
            }
        }

        public static T DeserializeValue<T>(string serializeData)
        {
            return (T)DeserializeValue(typeof(T), serializeData);
        }

        public static object DeserializeValue(Type objectType, string serializeData)
        {
            // The type must match the one that was serialized; null or empty input returns null
            // without creating a serializer.
            if (string.IsNullOrEmpty(serializeData))
            {
                return null;
            }

            var serializer = new XmlSerializer(objectType);
            using (StringReader stringWriter = new StringReader(serializeData))
            {
                using (var xmlReader = new XmlTextReader(stringWriter))
                {
                    return serializer.Deserialize(xmlReader);
                }
            }
        }

        /// <summary>
        /// Reads Word's executable path from the App Paths default value and returns that file's
        /// major version, such as 16. It returns 0 when the key or the file is missing.
        /// </summary>
        public static int WordVersionMajor()
        {
            using (var key = Registry.LocalMachine.OpenSubKey(@"SOFTWARE\Microsoft\Windows\CurrentVersion\App Paths\Winword.exe"))
            {
                if (key == null)
                {
                    return 0;
                }

                var path = (string)key.GetValue(null); //Retrieve the Default string value
                if (!File.Exists(path))
                {
                    return 0;
                }

                var versionInfo = FileVersionInfo.GetVersionInfo(path);
                return versionInfo.FileMajorPart;
            }
        }

        public static bool IsOffice64Bit
        {
            get
            {
                if (!_IsOffice64Bit.HasValue)
                {
                    var version = WordVersionMajor();

                    // The Outlook key is found under the Word major version, so version 16 reads
                    // "SOFTWARE\Microsoft\Office\16.0\Outlook". A Bitness value of "x64" means
                    // true, and any other value means false.
                    using (var localKey = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry64))
                    using (var registryKey = localKey.OpenSubKey(@"SOFTWARE\Microsoft\Office\" + version + ".0" + @"\Outlook", false))
                    {
                        if (registryKey == null)
                        {
                            // A missing key returns false without caching it, so the registry is
                            // read again on the next access.
                            return false;
                        }

                        var value = registryKey.GetValue("Bitness")?.ToString();
                        _IsOffice64Bit = value == "x64";
                    }
                }

                return _IsOffice64Bit.Value;
            }
        }
    }
}
