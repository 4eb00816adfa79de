/*
 * Builds a Word report from an XML export without asking the user anything. Silent loads the
 * export named by xml, then reads defaults from MXReport_Init.xml beside the executable. It
 * overrides those defaults with the export's STRINGS and PARAMS entries, shows a wait window and
 * calls Execute. Execute opens Word on the template, checks the bookmarks and fills the title
 * page, footer and header, then hands the selection to DocumentList and Report. It updates the
 * table of contents, saves next to the export under a free name, and writes the values it used
 * back to the init file. All steps share the private fields and xmlDoc, so ReadInit must run
 * before ReadXml for export values to win.
 */
using ComponentFactory.Krypton.Toolkit;
using LateBindingApi.Core;

using NetOffice.OfficeApi;
using NetOffice.OfficeApi.Tools;
using NetOffice.OfficeApi.Tools.Utils;
using NetOffice.WordApi;
using NetOffice.WordApi.Enums;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Windows.Forms;
using System.Xml;
using Application = NetOffice.WordApi.Application;

namespace MXReport
{
    class SilentMode
    {
        /// <summary>
        /// Title-page values: empty at first, then set by ReadInit, then by the export's PARAMS.
        /// Execute types them at bookmarks and WriteInit saves them as the next run's defaults.
        /// </summary>
        private String Title = "";
        private String Subtitle = "";
        private String pathLogo = "";
        private String pathPicture = "";

        /// <summary>
        /// pathOutput is a base file name with no folder; Execute adds the export's folder and the
        /// extension. Both stay empty if the init file has no Files section.
        /// </summary>
        private String pathTemplate = "";
        private String pathOutput = "";

        /// <summary>
        /// Interface texts with English defaults; ReadXml replaces each with the STRINGS entry
        /// whose id matches.
        /// </summary>
        private String MessageBoxStringWrongTemplate = "Wrong Template";
        private String Page = "Page";
        private String of = "of";
        private String ContentListString = "Table of Contents";
        private String DocumentsString = "Documents";
        private String ReportString = "Report";
        private String MessageBoxStringPleaseWait = "Please Wait!";

        /// <summary>
        /// Path of the export file; it must be set before Silent. Execute also takes the output
        /// folder from it.
        /// </summary>
        public String xml;

        /// <summary>
        /// Loaded once in Silent and then read by ReadXml, Execute, DocumentList and Report.
        /// </summary>
        private XmlDocument xmlDoc;


        /// <summary>
        /// Entry point. It does nothing beyond a message box when the export file is missing, so
        /// Word is started only for an existing export.
        /// </summary>
        public void Silent() {

            xmlDoc = new XmlDocument();

            if (File.Exists(xml))
            {
                xmlDoc.Load(xml);
                // ReadInit sets defaults and ReadXml then overwrites them, so this order lets
                // export values take precedence over the init file.
                ReadInit();
                ReadXml();
                // The wait window is opened with Show, which does not block, so Execute runs at
                // once on the same thread while the window is displayed.
                Form form = new Form();
                Label label = new Label();
                PictureBox pictureBox = new PictureBox();
                // Image.FromFile throws if MAXQDA.jpg is absent from the startup folder, which
                // ends the run before Word starts.
                pictureBox.Image = System.Drawing.Image.FromFile(Path.Combine(System.Windows.Forms.Application.StartupPath, "MAXQDA.jpg"));
                pictureBox.SetBounds(175, 10, 50, 43);
                // Uses the wait text after ReadXml, so a translated STRINGS entry is what appears.
                label.Text = MessageBoxStringPleaseWait;
                form.BackColor = Color.White;
                label.Font = new System.Drawing.Font("Arial", 24);
                label.SetBounds(120, 70, 300,60);
                form.ClientSize = new Size(400, 150);
                form.Controls.AddRange(new Control [] {label, pictureBox });
                form.FormBorderStyle = FormBorderStyle.FixedDialog;
                form.StartPosition = FormStartPosition.CenterScreen;
                form.MinimizeBox = false;
                form.MaximizeBox = false;
                form.Show();

                Execute();
            }
            else
            {
                MessageBox.Show("Wrong XML");
            }
        }

        /// <summary>
        /// Load throws if MXReport_Init.xml is absent from the startup folder. Children are matched
        /// by element name, so their order does not matter, and a repeated element overwrites the
        /// earlier one.
        /// </summary>
        private void ReadInit()
        {
            XmlDocument tempDoc = new XmlDocument();
            tempDoc.Load(System.Windows.Forms.Application.StartupPath + "//MXReport_Init.xml");

            //Title-Page
            XmlNode titlePage = tempDoc.SelectSingleNode("/Init/Title_Page");
            // Returning here also skips the Files section, so a file without Title_Page leaves the
            // template and output paths empty.
            if (titlePage == null)
            {
                return;
            }

            foreach (XmlNode node in titlePage.ChildNodes)
            {
                if (node.Name == "Title")
                {
                    Title = node.InnerText;
                }
                if (node.Name == "SubTitle")
                {
                    Subtitle = node.InnerText;
                }
                if (node.Name == "Logo")
                {
                    pathLogo = node.InnerText;
                }
                if (node.Name == "Picture")
                {
                    pathPicture = node.InnerText;
                }
            }

            //Files
            XmlNode files = tempDoc.SelectSingleNode("/Init/Files");
            // With no Files section the paths stay empty, and Execute later rejects the empty
            // template path.
            if (files == null)
            {
                return;
            }

            foreach (XmlNode node in files.ChildNodes)
            {
                if (node.Name == "OutputSilent")
                {

                    pathOutput = node.InnerText;
                    
                }
                if (node.Name == "Template")
                {
                    // A template path that no longer exists falls back to MXReport.dot in the
                    // startup folder, so a stale init file still yields a usable default.
                    if (File.Exists(node.InnerText))
                    {
                        pathTemplate = node.InnerText;
                    }
                    else
                    {
                        pathTemplate = System.Windows.Forms.Application.StartupPath + "//MXReport.dot";
                    }
                        
                }
            }
        }

        /// <summary>
        /// Rewrites MXReport_Init.xml with the layout ReadInit expects, Init with Title_Page and
        /// Files, so this run's values become the next run's defaults.
        /// </summary>
        private void WriteInit()
        {
            XmlTextWriter xtw = new XmlTextWriter(System.Windows.Forms.Application.StartupPath + "//MXReport_Init.xml", System.Text.Encoding.UTF8);

            // XML-Dokument formatieren
            xtw.Formatting = Formatting.Indented;
            // XML-Header schreiben
            xtw.WriteStartDocument(false);
            // Kommentar schreiben
            xtw.WriteComment("Init File for MQ-Report");

            xtw.WriteStartElement("Init");

            xtw.WriteStartElement("Title_Page");

            xtw.WriteElementString("Title", Title);
            xtw.WriteElementString("SubTitle", Subtitle);
            xtw.WriteElementString("Logo", pathLogo);
            xtw.WriteElementString("Picture", pathPicture);

            // Closes Title_Page. Its four children match the names ReadInit looks for.
            xtw.WriteEndElement();

            xtw.WriteStartElement("Files");

            xtw.WriteElementString("Template", pathTemplate);
            // Order within Files is free, because ReadInit matches children by name.
            xtw.WriteElementString("OutputSilent", pathOutput);

            xtw.WriteEndElement();

            // Closes Init; Flush and Close then finish and release the file.
            xtw.WriteEndElement();

            xtw.Flush();
            xtw.Close();
        }

        /// <summary>
        /// Copies translated strings and report parameters from the export into the fields. Each
        /// child of STRINGS and PARAMS must carry an id attribute, because reading Value from a
        /// missing attribute throws. Ids that match nothing are ignored, and a repeated id
        /// overwrites the earlier value.
        /// </summary>
        private void ReadXml()
        {
            //Strins
            XmlNode strings = xmlDoc.SelectSingleNode("/MAXQDA/STRINGS");
            if (strings != null)
            {
                foreach (XmlNode node in strings.ChildNodes)
                {
                    if (node.Attributes["id"].Value == "200135")
                    {
                        MessageBoxStringWrongTemplate = node.InnerText;
                    }
                    if (node.Attributes["id"].Value == "200139")
                    {
                        Page = node.InnerText;
                    }
                    if (node.Attributes["id"].Value == "200140")
                    {
                        of = node.InnerText;
                    }
                    if (node.Attributes["id"].Value == "200141")
                    {
                        ContentListString = node.InnerText;
                    }
                    if (node.Attributes["id"].Value == "200142")
                    {
                        DocumentsString = node.InnerText;
                    }
                    if (node.Attributes["id"].Value == "200143")
                    {
                        ReportString = node.InnerText;
                    }
                    if (node.Attributes["id"].Value == "200133")
                    {
                        MessageBoxStringPleaseWait = node.InnerText;
                    }
                }
            }

            // PARAMS overrides the values read from the init file. Title and subtitle are taken as
            // they are, even when empty.
            XmlNode parameter = xmlDoc.SelectSingleNode("/MAXQDA/PARAMS");
            if (parameter != null)
            {
                foreach (XmlNode node in parameter.ChildNodes)
                {
                    if (node.Attributes["id"].Value == "title")
                    {
                        Title = node.InnerText;
                    }
                    if (node.Attributes["id"].Value == "subtitel")
                    {
                        Subtitle = node.InnerText;
                    }
                    // A logo path that does not exist clears pathLogo, even if the init file had
                    // set one, so Execute types a space instead of a picture.
                    if (node.Attributes["id"].Value == "frontpagelogo")
                    {
                        if (File.Exists(node.InnerText))
                        {
                            pathLogo = node.InnerText;
                        }
                        else
                        {
                            pathLogo = "";
                        }
                    }
                    if (node.Attributes["id"].Value == "picture")
                    {
                        if (File.Exists(node.InnerText))
                        {
                            pathPicture = node.InnerText;
                        }
                        else
                        {
                            pathPicture = "";
                        }
                    }
                    // A template path that does not exist is ignored, so the value from ReadInit,
                    // or its MXReport.dot fallback, stays.
                    if (node.Attributes["id"].Value == "template")
                    {
                        if (File.Exists(node.InnerText)) 
                            pathTemplate = node.InnerText;
                    }
                    // An empty output entry keeps the init value instead of blanking the name.
                    if (node.Attributes["id"].Value == "output")
                    {
                        if (node.InnerText != "")
                            pathOutput = node.InnerText;
                    }
                }
            }
        }

        /// <summary>
        /// Parses Word's version string with the invariant culture, so the decimal point is read
        /// the same way on any system locale. For example, "14.0" gives 14, which is 12 or more, so
        /// the result is ".docx"; "11.0" gives ".doc".
        /// </summary>
        private static string GetDefaultExtension(Application application)
        {
            double version = Convert.ToDouble(application.Version, System.Globalization.CultureInfo.InvariantCulture);
            if (version >= 12)
                return ".docx";
            else
                return ".doc";
        }

        /// <summary>
        /// Drives the whole Word session. It probes the bookmarks, fills them in order, delegates
        /// the document list and codings, refreshes the contents and saves. Every early exit quits
        /// Word and disposes it.
        /// </summary>
        private void Execute()
        {
            // The LateBindingApi factory is initialised before the first Word object is created.
            LateBindingApi.Core.Factory.Initialize();

            Application wordApplication = new Application();
            // Turning off alerts keeps Word dialogs from stopping the unattended run.
            wordApplication.DisplayAlerts = WdAlertLevel.wdAlertsNone;
            Document wordDoc;
            // A missing template closes Word before any document exists, so no empty Word process
            // is left behind.
            if (File.Exists(pathTemplate))
            {
                wordDoc = wordApplication.Documents.Add(pathTemplate);
            }
            else
            {
                MessageBox.Show(MessageBoxStringWrongTemplate);
                wordApplication.Quit();
                wordApplication.Dispose();
                return;
            }
            // Missing.Value fills Word's optional COM parameters that are not used.
            object missing = System.Reflection.Missing.Value;

            // -1 is Word's wdGoToBookmark, so the name passed as GoTo's fourth argument is looked
            // up as a bookmark.
            object goToBookmark = -1;
            // The date uses the current culture's short date format.
            String findDate = System.DateTime.Now.ToShortDateString();
            // Probe pass: GoTo throws on a missing bookmark. A template lacking any of these nine,
            // or Codings when the export has a code system, is rejected and Word is closed before
            // any text is typed.
            try
            {
                wordApplication.Selection.GoTo(goToBookmark, missing, missing, "Date");
                wordApplication.Selection.GoTo(goToBookmark, missing, missing, "Title");
                wordApplication.Selection.GoTo(goToBookmark, missing, missing, "Subtitle");
                wordApplication.Selection.GoTo(goToBookmark, missing, missing, "FrontPageLogo");
                wordApplication.Selection.GoTo(goToBookmark, missing, missing, "picture");
                wordApplication.Selection.GoTo(goToBookmark, missing, missing, "ContentTable");
                wordApplication.Selection.GoTo(goToBookmark, missing, missing, "DocumentList");
                wordApplication.Selection.GoTo(goToBookmark, missing, missing, "Documents");
                wordApplication.Selection.GoTo(goToBookmark, missing, missing, "Report");
                if (xmlDoc.SelectSingleNode("/MAXQDA/CODESYSTEM") != null)
                    wordApplication.Selection.GoTo(goToBookmark, missing, missing, "Codings");

            }
            catch
            {
                MessageBox.Show(MessageBoxStringWrongTemplate);
                wordApplication.Quit();
                wordApplication.Dispose();
                return;
            }


            // Fill pass: each text bookmark receives its value, or a single space when the value
            // is empty.
            wordApplication.Selection.GoTo(goToBookmark, missing, missing, "Date");
            if (findDate != "")
            {
                wordApplication.Selection.TypeText(findDate);
            }
            else
            {
                wordApplication.Selection.TypeText(" ");
            }

            wordApplication.Selection.GoTo(goToBookmark, missing, missing, "Title");
            if (Title != "")
            {
                wordApplication.Selection.TypeText(Title);
            }
            else
            {
                wordApplication.Selection.TypeText(" ");
            }

            wordApplication.Selection.GoTo(goToBookmark, missing, missing, "Subtitle");
            if (Subtitle != "")
            {
                wordApplication.Selection.TypeText(Subtitle);
            }
            else
            {
                wordApplication.Selection.TypeText(" ");
            }

            wordApplication.Selection.GoTo(goToBookmark, missing, missing, "FrontPageLogo");
            // A picture is inserted only when the path is set and the file exists at this moment;
            // otherwise a space is typed.
            if (pathLogo != "")
            {
                if (File.Exists(pathLogo))
                {
                    wordApplication.Selection.InlineShapes.AddPicture(pathLogo);
                }
                else
                {
                    wordApplication.Selection.TypeText(" ");
                }
            }
            else
            {
                wordApplication.Selection.TypeText(" ");
            }

            wordApplication.Selection.GoTo(goToBookmark, missing, missing, "picture");
            if (pathPicture != "")
            {
                if (File.Exists(pathPicture))
                {
                    wordApplication.Selection.InlineShapes.AddPicture(pathPicture);
                }
                else
                {
                    wordApplication.Selection.TypeText(" ");
                }
            }
            else
            {
                wordApplication.Selection.TypeText(" ");
            }

            // The contents heading is typed at its bookmark. The table itself is refreshed only
            // after all headings exist.
            wordApplication.Selection.GoTo(goToBookmark, missing, missing, "ContentTable");
            wordApplication.Selection.TypeText(ContentListString);
            // Moving the view into the footer also moves the selection there. It receives a new
            // paragraph, two tabs and "Page X of Y", built from PAGE and NUMPAGES fields, for
            // example "\t\t Page 3 of 12".
            wordApplication.ActiveWindow.ActivePane.View.SeekView = WdSeekView.wdSeekCurrentPageFooter;
            wordApplication.Selection.TypeParagraph();
            wordApplication.ActiveWindow.Selection.TypeText("\t\t " + Page + " ");
            object pageField = WdFieldType.wdFieldPage;
            wordApplication.ActiveWindow.Selection.Fields.Add(wordApplication.Selection.Range, pageField, missing, missing);
            wordApplication.ActiveWindow.Selection.TypeText(" " + of + " ");
            object numPagesField = WdFieldType.wdFieldNumPages;
            wordApplication.Selection.Fields.Add(wordApplication.Selection.Range, numPagesField, missing, missing);

            // The header gets a tab followed by the subtitle, even when the subtitle is empty.
            wordApplication.ActiveWindow.ActivePane.View.SeekView = WdSeekView.wdSeekCurrentPageHeader;
            wordApplication.Selection.TypeParagraph();
            wordApplication.ActiveWindow.Selection.TypeText("\t" + Subtitle);
            // The view must return to the main document before the next bookmark GoTo and typing
            // act on the body.
            wordApplication.ActiveWindow.ActivePane.View.SeekView = WdSeekView.wdSeekMainDocument;

            wordApplication.Selection.GoTo(goToBookmark, missing, missing, "DocumentList");
            wordApplication.Selection.TypeText(DocumentsString);

            // DocumentList must run before Report; each moves the selection to its own bookmarks.
            DocumentList(wordApplication);

            Report(wordApplication);
            
            // Needs at least one table of contents in the template, otherwise index 1 throws. It
            // is updated after all MQ headings are typed so entries and page numbers match the
            // content.
            wordDoc.TablesOfContents[1].Update();
            wordDoc.TablesOfContents[1].UpdatePageNumbers();

            // For example, pathOutput "Report" with Word 2010 gives "Report.docx".
            String tempName = pathOutput+GetDefaultExtension(wordApplication);
            int tempcounter = 1;
            Boolean saved = false;
            // Keeps the export's folder up to and including the last backslash. For example,
            // "C:\data\export.xml" gives "C:\data\". With no backslash, LastIndexOf returns -1 and
            // the folder becomes "", so the name is relative.
            String tempfilepath = xml.Substring(0, xml.LastIndexOf("\\") + 1);

            // A SaveAs failure on a name that is taken moves on to a numbered name:
            // "C:\data\Report.docx", then "Report1.docx", then "Report2.docx". Any other failure
            // closes Word and ends the run with the error.
            while (!saved)
            {
                try
                {
                    wordDoc.SaveAs(tempfilepath + tempName, missing, missing, missing, missing, missing, missing, missing, missing, missing, missing, missing, missing, missing, missing, missing);
                    saved = true;
                }
                catch
                {
                    // If the target still does not exist, the failure was not a taken name. Word
                    // is closed and the original exception is rethrown to the caller.
                    if (!File.Exists(tempfilepath + tempName))
                    {
                        wordApplication.Quit();
                        wordApplication.Dispose();
                        throw;
                    }
                    // tempcounter starts at 1, so the first fallback is pathOutput followed by 1.
                    tempName = pathOutput + tempcounter + GetDefaultExtension(wordApplication);
                    tempcounter++;
                }
            }

            // The init file is rewritten only after a successful save, so a failed run leaves the
            // previous defaults in place.
            WriteInit();
            // Word is made visible instead of quit, so the saved report stays open for the user.
            wordApplication.Visible = true;
            wordApplication.Dispose();

        }

        /// <summary>
        /// Types the DOCUMENTS tree at the Documents bookmark. Each document's name attribute goes
        /// on its own line after one tab, and each child's name attribute goes on a line after two
        /// tabs. For example, document "A" with children "Age" and "Sex" gives "\tA", "\t\tAge",
        /// "\t\tSex". Every node read needs a name attribute.
        /// </summary>
        private void DocumentList(Application wordApplication)
        {
            object missing = System.Reflection.Missing.Value;
            object goToBookmark = -1;

            wordApplication.Selection.GoTo(goToBookmark, missing, missing, "Documents");
            XmlNode node = xmlDoc.SelectSingleNode("/MAXQDA/DOCUMENTS");
            // Without DOCUMENTS only the heading typed by Execute remains.
            if (node == null)
                return;
            foreach (XmlNode node1 in node.ChildNodes)
            {
                //Document
                wordApplication.Selection.TypeText("\t" + node1.Attributes["name"].InnerText);
                wordApplication.Selection.TypeParagraph();
                //Variables
                foreach (XmlNode node2 in node1.ChildNodes)
                {
                    wordApplication.Selection.TypeText("\t\t" + node2.Attributes["name"].InnerText);
                    wordApplication.Selection.TypeParagraph();
                }
            }
        }

        /// <summary>
        /// Types the code system at the Codings bookmark. Top-level codes use MQ_Header1, subgroups
        /// MQ_Header2 and entries MQ_Standard, so those styles must exist in the template.
        /// </summary>
        private void Report(Application wordApplication)
        {
            object missing = System.Reflection.Missing.Value;
            object goToBookmark = -1;

            // The Report heading is typed even when the export has no code system.
            wordApplication.Selection.GoTo(goToBookmark, missing, missing, "Report");
            wordApplication.Selection.TypeText(ReportString);

            XmlNode node = xmlDoc.SelectSingleNode("/MAXQDA/CODESYSTEM");
            int counter = 1;

            if (node == null)
                return;

            // Execute probes this bookmark only when CODESYSTEM exists, which matches the only
            // case that reaches this line.
            wordApplication.Selection.GoTo(goToBookmark, missing, missing, "Codings");

            foreach (XmlNode node1 in node.ChildNodes)
            {
                
                // The style is set on the selection before typing, so the text typed next takes
                // it.
                wordApplication.Selection.Range.Style = "MQ_Header1";
                wordApplication.Selection.TypeText(node1.Attributes["name"].InnerText);
                wordApplication.Selection.TypeParagraph();


                foreach (XmlNode node2 in node1.ChildNodes)
                {
                    
                    // Under a CODINGS child, numbering runs across all of its groups and restarts
                    // only after it ends. Under any other child, a named MQ_Header2 heading is
                    // written and numbering restarts for each group.
                    if (node2.Name == "CODINGS")
                    {
                        foreach (XmlNode node3 in node2.ChildNodes)
                        {
                            foreach (XmlNode node4 in node3.ChildNodes)
                            {
                                wordApplication.Selection.Range.Style = "MQ_Standard";
                                // An entry whose text is an existing file path is inserted as a
                                // picture after a tab and shows no number. Any other entry is
                                // typed as its number, a line break ("\v") and the text.
                                if (File.Exists(node4.InnerText))
                                {
                                    wordApplication.Selection.TypeText("\t");
                                    wordApplication.Selection.InlineShapes.AddPicture(node4.InnerText);
                                }
                                else
                                {
                                    
                                    wordApplication.Selection.TypeText(counter+".\v");
                                    wordApplication.Selection.TypeText(node4.InnerText);
                                }
                                wordApplication.Selection.TypeText("\v");
                                wordApplication.Selection.TypeParagraph();
                                // The counter also advances after a picture. So entries text,
                                // picture, text are shown as "1.", the picture, then "3.".
                                counter++;
                                
                            }
                        }
                        counter = 1;
                    }
                    else
                    {
                        wordApplication.Selection.Range.Style = "MQ_Header2";
                        wordApplication.Selection.TypeText(node2.Attributes["name"].InnerText);
                        wordApplication.Selection.TypeParagraph();
                        foreach (XmlNode node3 in node2.ChildNodes)
                        {
                            foreach (XmlNode node4 in node3.ChildNodes)
                            {
                                wordApplication.Selection.Range.Style = "MQ_Standard";
                                if (File.Exists(node4.InnerText))
                                {
                                    wordApplication.Selection.TypeText("\t");
                                    wordApplication.Selection.InlineShapes.AddPicture(node4.InnerText);
                                }
                                else
                                {
                                    
                                    wordApplication.Selection.TypeText(counter + ".\v");
                                    wordApplication.Selection.TypeText(node4.InnerText);
                                }
                                wordApplication.Selection.TypeText("\v");
                                wordApplication.Selection.TypeParagraph();
                                counter++;
                            }
                            // Reset per group inside a subgroup. The CODINGS branch resets only
                            // once, after all its groups.
                            counter = 1;
                        }
                    }
                }
                // Numbering restarts for each top-level code.
                counter = 1;
            }


            // Selects the document's last paragraph and cuts it to the clipboard, which removes it
            // from the report.
            wordApplication.Selection.Paragraphs.Last.Range.Select();
            wordApplication.ActiveWindow.Selection.Cut();

        }

    }

}
