/*
 * Builds Word report files from the CODESYSTEM node of an XML export, using Word through
 * NetOffice. It first copies the user's template, strips its bookmarked and page content, and
 * saves the result as dot\doc.dot under pfadXML. It then creates one docN.doc file for each child
 * of the code system. Rep walks the code tree with hand-nested loops: code names become headings
 * whose MQ_HeaderN style matches their depth, and each coding in a CODINGS element becomes a
 * numbered entry with its text, picture or media placeholder followed by a source line. All output
 * goes through the single Word Selection, so the order of style assignment, TypeText and
 * TypeParagraph calls decides the layout, while progress and log lines go to the caller's
 * ProgressBar and StreamWriter.
 */
using System;
using System.IO;
using System.Globalization;
using System.Xml;
using System.Collections.Generic;
using System.Windows.Forms;
using ComponentFactory.Krypton.Toolkit;
using NetOffice;
using NetOffice.WordApi;
using NetOffice.WordApi.Enums;
using Application = NetOffice.WordApi.Application;
namespace MXReport
{
    partial class Report
    {
        /// <summary>
        /// Returns -2 when the template cannot be opened, lacks a required style or Add yields no
        /// document. Returns -3 when the XML has no CODESYSTEM node, and -1 when any exception
        /// escapes the page-building loop. Otherwise it returns filenr, which starts at 1 and grows
        /// by one per saved file, so three top-level codes give doc1.doc to doc3.doc and a result
        /// of 4. Only the folder part of xml is used, to locate pictures; pfadXML is the output
        /// folder prefix and pathTemplate the chosen Word template. documentBool, source,
        /// timestamp, weight, author, variables and list go straight to optionalParameter for every
        /// source line.
        /// </summary>
        public Int32 Rep(ProgressBar Progressbar,
                         XmlDocument xmlDoc,
                         String Paragraph,
                         String xml,
                         Boolean documentBool,
                         Boolean quote,
                         Boolean source,
                         Boolean timestamp,
                         Boolean author,
                         Boolean weight,
                         Boolean variables,
                         Int32 ScoreMin,
                         Int32 ScoreMax,
                         String MessageBoxStringPleaseWait,
                         String Codings,
                         List<String> list,
                         String Reportname,
                         String pfadXML,
                         String pathTemplate,
                         StreamWriter oStreamFile)
        {
            // A blank line separates this run from earlier ones in the same log. The writer
            // belongs to the caller: it must already be open, it is written to throughout, and it
            // is never closed here.
            oStreamFile.WriteLine("");
            oStreamFile.WriteLine("Rep start");
            String quotes = "";
            // oMissing fills Word's optional COM arguments. goToBookmark holds -1, Word's
            // wdGoToBookmark value, so each GoTo below looks up a bookmark by the name passed as
            // its fourth argument.
            Object oMissing = System.Reflection.Missing.Value;
            Object goToBookmark = -1;
            // pfadXML is joined by plain concatenation, so it must end with a backslash. With
            // C:\out\ the cleaned template goes to C:\out\dot\doc.dot; with C:\out it would become
            // C:\outdot\doc.dot, outside the folders created below.
            String templatePath = pfadXML + "dot\\doc.dot";

            // Passed to every SaveAs so that neither the template copy nor the report files are
            // added to Word's recent-files list.
            Object addToRecentFiles = false;
            oStreamFile.WriteLine("Create Word Application");
            // One Word instance serves the whole run and is quit and disposed on the failure
            // returns and at the end. Alerts are switched off so that saving and closing run
            // without Word's own prompts. CheckLanguage is switched off so Word does not detect
            // the language of the typed text.
            Application wa = new Application();
            wa.DisplayAlerts = WdAlertLevel.wdAlertsNone;
            wa.CheckLanguage = false;
            oStreamFile.WriteLine("Create Word Application ok");
            // Both folders must exist before SaveAs writes dot\doc.dot and the docN.doc files.
            // Directory.CreateDirectory also creates any missing parent folders, and it is
            // harmless when the folder already exists; the else branch only logs.
            if (Directory.Exists(pfadXML) == false)
            {
                oStreamFile.WriteLine("pfadXML create");
                Directory.CreateDirectory(pfadXML);
            }
            else
            {
                oStreamFile.WriteLine("pfadXML exists");
            }
            // The dot subfolder receives the cleaned template, which every report document is
            // later created from.
            if (Directory.Exists(pfadXML + "dot") == false)
            {
                oStreamFile.WriteLine("pfadXML+dot create");
                Directory.CreateDirectory(pfadXML + "dot");
            }
            else
            {
                oStreamFile.WriteLine("pfadXML+dot exists");
            }

            // nr numbers the codings in top-level CODINGS blocks and is reset to 1 after each
            // block. filenr names the output files doc1.doc, doc2.doc and so on, and it becomes
            // the return value on success.
            Int32 nr = 1;
            Int32 filenr = 1;

        oStreamFile.WriteLine("get Codesytsem-tag");
            // ***** Codesystem 'XXX' - Codings 'XXX' *****
            XmlNode xmlNodeSet1 = xmlDoc.SelectSingleNode("/MAXQDA/CODESYSTEM");

            oStreamFile.WriteLine("Create Word document");
            Document doc = null;
            // Builds a permission set holding only write access to the template path. The template
            // is opened only if the current AppDomain's grants include that set; otherwise the
            // user sees the path in a message box and the method returns -2.
            System.Security.PermissionSet set = new System.Security.PermissionSet(System.Security.Permissions.PermissionState.None);
            System.Security.Permissions.FileIOPermission writePermission = new System.Security.Permissions.FileIOPermission(System.Security.Permissions.FileIOPermissionAccess.Write, pathTemplate);
            set.AddPermission(writePermission);
            if (set.IsSubsetOf(System.AppDomain.CurrentDomain.PermissionSet))
            {
                try
                {
                    // Documents.Add creates a new, unsaved document based on the template and
                    // makes it the active document. wa.Selection works on that document in all the
                    // cleaning steps that follow.
                    doc = wa.Documents.Add(pathTemplate);
                }
                catch
                {
                    // Any failure to open the template, such as a missing or unreadable file,
                    // shows the path to the user, quits Word without saving and returns -2, so the
                    // user can choose another template.
                    MessageBox.Show("Can't open Word template. Please choose another one. " + "\n\n" + pathTemplate);
                    oStreamFile.WriteLine("no Permission for Template Path_");
                    wa.Quit(WdSaveOptions.wdDoNotSaveChanges);
                    wa.Dispose();
                    return -2;
                }

            }
            else
            {
                // Reached when the permission check fails; the outcome matches a failed open,
                // except that the log line has no trailing underscore, which tells the two cases
                // apart.
                MessageBox.Show("Can't open Word template. Please choose another one. " + "\n\n" + pathTemplate);
                oStreamFile.WriteLine("no Permission for Template Path");
                wa.Quit(WdSaveOptions.wdDoNotSaveChanges);
                wa.Dispose();
                return -2;
            }

            // Both failure paths above have already returned, so doc can only be null here if Add
            // returned null without throwing.
            if (doc == null)
            {
                return -2;
            }
            try
            {
                // Each template bookmark has its content removed inside its own try block, so a
                // template lacking any of these names only skips that one deletion. GoTo returns
                // the bookmark's range, and Delete clears the text and inline objects it spans.
                wa.Selection.Range.GoTo(goToBookmark, oMissing, oMissing, "Date").Delete();
            }
            catch{}
            try
            {
                wa.Selection.Range.GoTo(goToBookmark, oMissing, oMissing, "Title").Delete();
            }
            catch { }
            try
            {
                wa.Selection.Range.GoTo(goToBookmark, oMissing, oMissing, "Subtitle").Delete();
            }
            catch { }
            try
            {
                // Image1 and Image2 are cleared the same way as the text bookmarks; any inline
                // picture inside the bookmarked range is removed with it.
                wa.Selection.Range.GoTo(goToBookmark, oMissing, oMissing, "Image1").Delete();
            }
            catch { }
            try
            {
                wa.Selection.Range.GoTo(goToBookmark, oMissing, oMissing, "Image2").Delete();
            }
            catch { }
            try
            {
                wa.Selection.Range.GoTo(goToBookmark, oMissing, oMissing, "ContentTable").Delete();
            }
            catch { }
            try
            {
                wa.Selection.Range.GoTo(goToBookmark, oMissing, oMissing, "DocumentList").Delete();
            }
            catch { }
            try
            {
                wa.Selection.Range.GoTo(goToBookmark, oMissing, oMissing, "Documents").Delete();
            }
            catch { }
            try
            {
                wa.Selection.Range.GoTo(goToBookmark, oMissing, oMissing, "Table").Delete();
            }
            catch { }
            try
            {
                wa.Selection.Range.GoTo(goToBookmark, oMissing, oMissing, "Codings").Delete();
            }
            catch { }
            // By this point every one of the ten bookmark names has been tried, and failures have
            // been ignored silently; the loop below then removes the template's remaining page
            // content.
            oStreamFile.WriteLine("deleting template ranges ok");
            // The page count is taken once, before any deletion, so the loop runs exactly that
            // many times even though each deletion shrinks the document; a two-page template gives
            // two deletions.
            Int32 allpages = doc.ComputeStatistics(WdStatistic.wdStatisticPages, oMissing);
            for (Int32 cache = 0; cache < allpages; cache++)
            {
                // \Page is one of Word's predefined bookmarks and denotes the page holding the
                // insertion point. Unlike the named bookmarks above, this call has no try block,
                // so an error here is not caught inside Rep and leaves the method.
                wa.Selection.Range.GoTo(goToBookmark, oMissing, oMissing, "\\Page").Delete();
            }

            oStreamFile.WriteLine("saving new template path");
            // Saving as dot\doc.dot gives the cleaned template a fixed path that each report
            // document is created from. Its styles remain because they belong to the document, not
            // to the deleted text.
            doc.SaveAs(templatePath, oMissing, oMissing, oMissing, addToRecentFiles, oMissing, oMissing, oMissing, oMissing, oMissing, oMissing, oMissing, oMissing, oMissing, oMissing, oMissing);
            oStreamFile.WriteLine("saving new template path ok");

            // With quote set, text codings and the media placeholder are wrapped in straight
            // double quotes; otherwise quotes stays empty and adds nothing around the text.
            if (quote)
            { quotes = "\""; }

            try
            {
                oStreamFile.WriteLine("get all fonts");
                // Assigning a style the template lacks throws, so these twelve assignments check
                // up front that all nine header styles and the numbering, standard and source
                // styles exist, before any report file is created. The styles land on the template
                // document's current paragraph, and that document is closed right after.
                wa.Selection.Range.Style = "MQ_Header1";
                wa.Selection.Range.Style = "MQ_Header2";
                wa.Selection.Range.Style = "MQ_Header3";
                wa.Selection.Range.Style = "MQ_Header4";
                wa.Selection.Range.Style = "MQ_Header5";
                wa.Selection.Range.Style = "MQ_Header6";
                wa.Selection.Range.Style = "MQ_Header7";
                wa.Selection.Range.Style = "MQ_Header8";
                wa.Selection.Range.Style = "MQ_Header9";
                wa.Selection.Range.Style = "MQ_Numbering";
                wa.Selection.Range.Style = "MQ_Standard";
                wa.Selection.Range.Style = "MQ_Source";
             }
            catch {
                // A missing style ends the run with -2, the same code as an unusable template,
                // after the document and Word have been closed.
                oStreamFile.WriteLine("get all fonts error");
                doc.Close();
                wa.Quit(WdSaveOptions.wdDoNotSaveChanges);
                wa.Dispose();
                return -2;
            }
            oStreamFile.WriteLine("get all fonts ok");

            // Holds the report document for the current top-level code; each pass of the loop
            // creates, saves and closes its own.
            Document doc_var;
            try
            {
                // The template document is no longer needed once its cleaned copy is on disk,
                // because each report file is created from dot\doc.dot instead.
                doc.Close();
                doc = null;

                // Without a CODESYSTEM node there is nothing to report, so Word is shut down and
                // -3 is returned, a code distinct from the template failures.
                if (xmlNodeSet1 == null)
                {
                    wa.Quit(WdSaveOptions.wdDoNotSaveChanges);
                    wa.Dispose();
                    return -3;
                }

                oStreamFile.WriteLine("get CODESYSTEM -tag");

                // ***** Codesystem 'XXX' - Codings 'XXX' *****
                xmlNodeSet1 = xmlDoc.SelectSingleNode("/MAXQDA/CODESYSTEM");

                // Each child of the code system produces its own output file, whatever its element
                // name. Below it, a CODE child at depth two gets MQ_Header2, at depth three
                // MQ_Header3, and so on up to MQ_Header9. Each CODINGS child lists the codings of
                // the code that contains it.
                foreach (XmlNode xmlNode1 in xmlNodeSet1.ChildNodes)
                {
                    // Creating the document from the saved template makes it the active document,
                    // so every Selection call in this pass types into it, starting at its
                    // beginning.
                    doc_var = wa.Documents.Add(templatePath);
                    // A top-level code whose numeric id is strictly greater than 900000000 gets a
                    // picture in front of its heading. The id goes through Convert.ToInt32, so a
                    // non-numeric id, or one outside the Int32 range, throws and ends the run
                    // through the outer catch with -1.
                    if (Convert.ToInt32(xmlNode1.Attributes.GetNamedItem("id").Value) > 900000000)
                    {
                        wa.Selection.Range.Style = "MQ_Header1";
                        // The picture path is the XML file's folder plus Img\emocodes\ plus the id
                        // and .png. For xml C:\p\proj.xml and id 900000005 it is
                        // C:\p\Img\emocodes\900000005.png. If xml contains no backslash,
                        // LastIndexOf gives -1, the prefix is empty, and the path is relative to
                        // the working directory.
                        String imgUrl = xml.Substring(0, xml.LastIndexOf(@"\") + 1) + @"Img\emocodes\" + xmlNode1.Attributes.GetNamedItem("id").Value + ".png";
                        if (File.Exists(imgUrl))
                        {
                            // AddPicture with LinkToFile false and SaveWithDocument true embeds a
                            // copy of the image, so the saved .doc does not depend on the PNG
                            // afterwards. A missing PNG is simply skipped.
                            wa.Selection.InlineShapes.AddPicture(imgUrl, false, true);
                        }
                        // The space separates the icon from the code name typed next, in the same
                        // heading paragraph. It is typed even when no picture was found, so such
                        // headings start with a space.
                        wa.Selection.TypeText(" ");
                    }
                    // ***** Codesystem NAME-OF-CODE: "XXX" *****
                    wa.Selection.Range.Style = "MQ_Header1";
                    // The heading style is set again here because codes without an icon skip the
                    // block above. The name attribute is required: GetNamedItem returns null for a
                    // missing attribute, and reading Value then throws into the outer catch.
                    wa.Selection.TypeText(xmlNode1.Attributes.GetNamedItem("name").Value);
                    // Ending the heading paragraph lets the next style assignment apply to a fresh
                    // paragraph instead of restyling the heading just written.
                    wa.Selection.TypeParagraph();
                    // Children are matched by element name. CODINGS lists this code's own codings,
                    // and CODE opens a subcode one heading level lower; any other child produces
                    // nothing. Children are handled in document order, so codings and subcodes
                    // appear in the report in the order the XML gives them.
                    foreach (XmlNode xmlNode2 in xmlNode1.ChildNodes)
                    {
                        if (xmlNode2.Name == "CODINGS")
                        {
                            // Each child of CODINGS is one coding. Every coding must carry weight,
                            // date and type attributes. Rendered codings also need doc_id and
                            // author, plus para1 and para2 for types 0 and 1, or pos11 and pos21
                            // for type 3.
                            foreach (XmlNode xmlNode3 in xmlNode2.ChildNodes)
                            {

                                // WEIGHT

                                Int32 zahl;
                                // An empty weight counts as 0. Any other value must parse as an
                                // Int32, so text such as 2.5 throws and the outer catch returns
                                // -1.
                                if (xmlNode3.Attributes.GetNamedItem("weight").Value == "")
                                {
                                    zahl = 0;
                                }
                                else
                                {
                                    zahl = Int32.Parse(xmlNode3.Attributes.GetNamedItem("weight").Value);
                                }
                                // Codings outside the inclusive range are skipped entirely. With
                                // ScoreMin 0 and ScoreMax 100, a weight of 100 is shown, 101 is
                                // not, and an empty weight, read as 0, is shown. A skipped coding
                                // does not advance the number either.
                                if (ScoreMin <= zahl && zahl <= ScoreMax)
                                {
                                    // The date attribute may be empty, in which case the empty
                                    // string is passed to the source line unchanged.
                                    String Date = xmlNode3.Attributes.GetNamedItem("date").Value;
                                    if (Date != "")
                                    {
                                        // The stored form must be exactly fourteen digits, from
                                        // year down to second, with no separators. Anything else
                                        // makes ParseExact throw, which ends the run with -1.
                                        DateTime lt = System.DateTime.ParseExact(Date, "yyyyMMddHHmmss", CultureInfo.InvariantCulture);


                                        // The displayed date and time follow the current culture's
                                        // short patterns, joined by two spaces, so the same XML
                                        // can give differently formatted source lines on
                                        // differently configured machines.
                                        Date = lt.ToShortDateString() + "  " + lt.ToShortTimeString();
                                    }
                                    // Type 1 is rendered as text taken from the coding element's
                                    // own content. The three type checks are separate ifs, but a
                                    // type string can equal only one of 0, 1 and 3, so at most one
                                    // branch runs.
                                    if (xmlNode3.Attributes.GetNamedItem("type").Value == "1")
                                    {
                                        wa.Selection.Range.Style = "MQ_Numbering";
                                        // The number paragraph holds the counter, a period and
                                        // three spaces, for example "3.   ", in its own
                                        // MQ_Numbering paragraph above the content.
                                        wa.Selection.TypeText(nr + ".   ");
                                        wa.Selection.TypeParagraph();

                                        // ***** Codesystem NAME-OF-CODE: "XXX" - coding 1-XXX *****

                                        wa.Selection.Range.Style = "MQ_Standard";
                                        // White space, including line breaks, is removed from both
                                        // ends while inner spacing is kept. Content padded with
                                        // spaces on both sides is typed without them, wrapped in
                                        // double quotes when quote is set.
                                        String Zeichenfolge1 = xmlNode3.InnerText.TrimEnd();
                                        Zeichenfolge1 = Zeichenfolge1.TrimStart();
                                        wa.Selection.TypeText(quotes + Zeichenfolge1 + quotes);
                                        wa.Selection.TypeParagraph();

                                        wa.Selection.Range.Style = "MQ_Source";
                                        // The source line is the string optionalParameter builds
                                        // from the formatted date, doc_id, the para1 and para2
                                        // attributes, author and the raw weight text, together
                                        // with the caller's display flags and list. xmlDoc is
                                        // passed along as well.
                                        wa.Selection.TypeText(optionalParameter(xmlDoc, Date, xmlNode3.Attributes.GetNamedItem("doc_id").Value, xmlNode3.Attributes.GetNamedItem("para1").Value, xmlNode3.Attributes.GetNamedItem("para2").Value, xmlNode3.Attributes.GetNamedItem("author").Value, xmlNode3.Attributes.GetNamedItem("weight").Value,
                                            documentBool,
                                            source,
                                            timestamp,
                                            weight,
                                            author,
                                            variables,
                                            list));
                                        wa.Selection.TypeParagraph();
                                        // One progress step per rendered coding. The caller must
                                        // set Maximum to at least the number of codings that will
                                        // render, because a Value above Maximum makes the
                                        // ProgressBar throw, which the outer catch turns into -1.
                                        Progressbar.Value += 1;


                                    }
                                    // Type 0 is a picture whose path relative to the XML file's
                                    // folder is stored in the element text.
                                    if (xmlNode3.Attributes.GetNamedItem("type").Value == "0")
                                    {
                                        // The first two characters of the element text are dropped
                                        // and the rest is appended to the XML file's folder. With
                                        // xml C:\p\proj.xml and text XYimg\a.png the result is
                                        // C:\p\img\a.png. Text shorter than two characters makes
                                        // Substring throw, ending the run with -1.
                                        string url11 = xml.Substring(0, xml.LastIndexOf(@"\") + 1) + xmlNode3.InnerText.Substring(2);
                                        // When the picture file does not exist, nothing is written
                                        // for this coding, not even its number. The counter still
                                        // advances below, so if coding 2 of 3 is such a picture,
                                        // the list shows 1 and 3.
                                        if (File.Exists(url11))
                                        {
                                            wa.Selection.Range.Style = "MQ_Numbering";
                                            wa.Selection.TypeText(nr + ".   ");
                                            wa.Selection.TypeParagraph();

                                            // ***** Codesystem NAME-OF-CODE: "XXX" - coding 1-XXX *****

                                            wa.Selection.Range.Style = "MQ_Standard";
                                            // The picture paragraph is centred as direct
                                            // formatting on top of MQ_Standard, so the image sits
                                            // in the middle of the line.
                                            wa.Selection.Range.ParagraphFormat.Alignment = NetOffice.WordApi.Enums.WdParagraphAlignment.wdAlignParagraphCenter;
                                            // The image is embedded rather than linked, as for the
                                            // code icons, so the report keeps it if the source
                                            // folder moves.
                                            wa.Selection.InlineShapes.AddPicture(url11, false, true);

                                            wa.Selection.TypeParagraph();
                                            wa.Selection.Range.Style = "MQ_Source";
                                            wa.Selection.TypeText(optionalParameter(xmlDoc, Date, xmlNode3.Attributes.GetNamedItem("doc_id").Value, xmlNode3.Attributes.GetNamedItem("para1").Value, xmlNode3.Attributes.GetNamedItem("para2").Value, xmlNode3.Attributes.GetNamedItem("author").Value, xmlNode3.Attributes.GetNamedItem("weight").Value,
                                            documentBool,
                                            source,
                                            timestamp,
                                            weight,
                                            author,
                                            variables,
                                            list));
                                            wa.Selection.TypeParagraph();
                                            Progressbar.Value += 1;

                                        }

                                    }
                                    // Type 3 codings have no inline content in this report; a
                                    // fixed <MEDIA> placeholder, quoted like text when quote is
                                    // set, stands in for them.
                                    if (xmlNode3.Attributes.GetNamedItem("type").Value == "3")
                                    {
                                        wa.Selection.Range.Style = "MQ_Numbering";
                                        wa.Selection.TypeText(nr + ".   ");
                                        wa.Selection.TypeParagraph();

                                        // ***** Codesystem NAME-OF-CODE: "XXX" - coding 1-XXX *****

                                        wa.Selection.Range.Style = "MQ_Standard";

                                        // TrimStart leaves the literal unchanged, since it has no
                                        // leading white space.
                                        String Zeichenfolge1 = "<MEDIA>";
                                        Zeichenfolge1 = Zeichenfolge1.TrimStart();
                                        wa.Selection.TypeText(quotes + Zeichenfolge1 + quotes);
                                        wa.Selection.TypeParagraph();

                                        wa.Selection.Range.Style = "MQ_Source";
                                        // For media codings, the position passed to
                                        // optionalParameter comes from pos11 and pos21 instead of
                                        // para1 and para2, so those two attributes must be present
                                        // on every in-range type 3 coding.
                                        wa.Selection.TypeText(optionalParameter(xmlDoc, Date, xmlNode3.Attributes.GetNamedItem("doc_id").Value, xmlNode3.Attributes.GetNamedItem("pos11").Value, xmlNode3.Attributes.GetNamedItem("pos21").Value, xmlNode3.Attributes.GetNamedItem("author").Value, xmlNode3.Attributes.GetNamedItem("weight").Value,
                                            documentBool,
                                            source,
                                            timestamp,
                                            weight,
                                            author,
                                            variables,
                                            list));
                                        wa.Selection.TypeParagraph();
                                        Progressbar.Value += 1;


                                    }

                                    // The counter advances for every coding inside the weight
                                    // range, whatever its type, and stays put for codings outside
                                    // it. With weights 5, 200 and 7 and a range of 0 to 100, the
                                    // two shown entries are numbered 1 and 2.
                                    nr++;
                                }
                            }
                            // A forced full garbage collection runs after each top-level CODINGS
                            // block; it has no effect on the document content.
                            GC.Collect();

                            // nr is shared across the whole method, so without this reset a second
                            // CODINGS block under the same or a later top-level code would
                            // continue numbering from where the first stopped.
                            nr = 1;
                        }

                        // A CODE child one level down becomes an MQ_Header2 heading, and its own
                        // codings and subcodes are handled the same way one level deeper.
                        if (xmlNode2.Name == "CODE")
                        {
                            // The icon rule repeats at each depth with that depth's heading style;
                            // only the style name and the node being read change.
                            if (Convert.ToInt32(xmlNode2.Attributes.GetNamedItem("id").Value) > 900000000)
                            {
                                wa.Selection.Range.Style = "MQ_Header2";
                                String imgUrl = xml.Substring(0, xml.LastIndexOf(@"\") + 1) + @"Img\emocodes\" + xmlNode2.Attributes.GetNamedItem("id").Value + ".png";
                                if (File.Exists(imgUrl))
                                {
                                    wa.Selection.InlineShapes.AddPicture(imgUrl, false, true);
                                }
                                wa.Selection.TypeText(" ");
                            }
                            // ***** Codesystem NAME-OF-CODE: "XXX" *****
                            wa.Selection.Range.Style = "MQ_Header2";
                            // Subcode headings follow their parent's heading, and follow the
                            // parent's codings only when the CODINGS element comes before the CODE
                            // element in the XML.
                            wa.Selection.TypeText(xmlNode2.Attributes.GetNamedItem("name").Value);
                            wa.Selection.TypeParagraph();
                            // Same dispatch on CODINGS and CODE as at the top level, now for the
                            // children of a depth-two code.
                            foreach (XmlNode xmlNode4 in xmlNode2.ChildNodes)
                            {
                                if (xmlNode4.Name == "CODINGS")
                                {
                                    // From this depth down, each CODINGS block declares its own
                                    // local counter, so every block starts at 1 without relying on
                                    // the shared nr.
                                    Int32 nr4 = 1;
                                    foreach (XmlNode xmlNode5 in xmlNode4.ChildNodes)
                                    {
                                        // WEIGHT

                                        Int32 zahl;
                                        // Weight handling matches the top level: an empty
                                        // attribute means 0, and any other text must be a whole
                                        // Int32.
                                        if (xmlNode5.Attributes.GetNamedItem("weight").Value == "")
                                        {
                                            zahl = 0;
                                        }
                                        else
                                        {
                                            zahl = Int32.Parse(xmlNode5.Attributes.GetNamedItem("weight").Value);
                                        }
                                        // The same inclusive ScoreMin to ScoreMax filter applies
                                        // at every depth, so a narrow range can leave a heading
                                        // with no entries beneath it.
                                        if (ScoreMin <= zahl && zahl <= ScoreMax)
                                        {
                                            String Date = xmlNode5.Attributes.GetNamedItem("date").Value;
                                            if (Date != "")
                                            {
                                                // A date with the wrong length or with separators
                                                // fails ParseExact here too. The exception leaves
                                                // all the loops, so the document for the current
                                                // top-level code is never saved.
                                                DateTime lt = System.DateTime.ParseExact(Date, "yyyyMMddHHmmss", CultureInfo.InvariantCulture);


                                                Date = lt.ToShortDateString() + "  " + lt.ToShortTimeString();
                                            }
                                            // Text coding at depth two: numbered with nr4, with
                                            // content trimmed and optionally quoted, as at the top
                                            // level.
                                            if (xmlNode5.Attributes.GetNamedItem("type").Value == "1")
                                            {
                                                wa.Selection.Range.Style = "MQ_Numbering";
                                                // nr4 + ".   " is string concatenation, so the Int32
                                                // is written with its default formatting; a counter
                                                // of 12 becomes "12.   ".
                                                wa.Selection.TypeText(nr4 + ".   ");
                                                wa.Selection.TypeParagraph();

                                                // ***** Codesystem NAME-OF-CODE: "XXX" - coding 1-XXX *****

                                                wa.Selection.Range.Style = "MQ_Standard";

                                                String Zeichenfolge1 = xmlNode5.InnerText.TrimEnd();
                                                Zeichenfolge1 = Zeichenfolge1.TrimStart();
                                                wa.Selection.TypeText(quotes + Zeichenfolge1 + quotes);
                                                wa.Selection.TypeParagraph();

                                                wa.Selection.Range.Style = "MQ_Source";
                                                // Same source-line arguments as at the top level;
                                                // only the coding node they are read from differs.
                                                wa.Selection.TypeText(optionalParameter(xmlDoc, Date, xmlNode5.Attributes.GetNamedItem("doc_id").Value, xmlNode5.Attributes.GetNamedItem("para1").Value, xmlNode5.Attributes.GetNamedItem("para2").Value, xmlNode5.Attributes.GetNamedItem("author").Value, xmlNode5.Attributes.GetNamedItem("weight").Value,
                                                    documentBool,
                                                    source,
                                                    timestamp,
                                                    weight,
                                                    author,
                                                    variables,
                                                    list));
                                                wa.Selection.TypeParagraph();
                                                Progressbar.Value += 1;


                                            }
                                            // Picture coding at depth two. As above, a missing
                                            // file produces no output but still uses up a number.
                                            if (xmlNode5.Attributes.GetNamedItem("type").Value == "0")
                                            {
                                                string url11 = xml.Substring(0, xml.LastIndexOf(@"\") + 1) + xmlNode5.InnerText.Substring(2);
                                                if (File.Exists(url11))
                                                {
                                                    wa.Selection.Range.Style = "MQ_Numbering";
                                                    wa.Selection.TypeText(nr4 + ".   ");
                                                    wa.Selection.TypeParagraph();

                                                    // ***** Codesystem NAME-OF-CODE: "XXX" - coding 1-XXX *****

                                                    wa.Selection.Range.Style = "MQ_Standard";
                                                    wa.Selection.Range.ParagraphFormat.Alignment = NetOffice.WordApi.Enums.WdParagraphAlignment.wdAlignParagraphCenter;
                                                    wa.Selection.InlineShapes.AddPicture(url11, false, true);

                                                    wa.Selection.TypeParagraph();

                                                    wa.Selection.Range.Style = "MQ_Source";
                                                    wa.Selection.TypeText(optionalParameter(xmlDoc, Date, xmlNode5.Attributes.GetNamedItem("doc_id").Value, xmlNode5.Attributes.GetNamedItem("para1").Value, xmlNode5.Attributes.GetNamedItem("para2").Value, xmlNode5.Attributes.GetNamedItem("author").Value, xmlNode5.Attributes.GetNamedItem("weight").Value,
                                                    documentBool,
                                                    source,
                                                    timestamp,
                                                    weight,
                                                    author,
                                                    variables,
                                                    list));
                                                    wa.Selection.TypeParagraph();
                                                    Progressbar.Value += 1;

                                                }

                                            }
                                            // Media coding at depth two, rendered as the <MEDIA>
                                            // placeholder.
                                            if (xmlNode5.Attributes.GetNamedItem("type").Value == "3")
                                            {
                                                wa.Selection.Range.Style = "MQ_Numbering";
                                                wa.Selection.TypeText(nr4 + ".   ");
                                                wa.Selection.TypeParagraph();

                                                // ***** Codesystem NAME-OF-CODE: "XXX" - coding 1-XXX *****

                                                wa.Selection.Range.Style = "MQ_Standard";

                                                // Here the placeholder is used without TrimStart;
                                                // the typed result is identical to the top level's.
                                                String Zeichenfolge1 = "<MEDIA>";
                                                wa.Selection.TypeText(quotes + Zeichenfolge1 + quotes);
                                                wa.Selection.TypeParagraph();

                                                wa.Selection.Range.Style = "MQ_Source";
                                                // pos11 and pos21 again replace para1 and para2 for
                                                // the source line of a media coding.
                                                wa.Selection.TypeText(optionalParameter(xmlDoc, Date, xmlNode5.Attributes.GetNamedItem("doc_id").Value, xmlNode5.Attributes.GetNamedItem("pos11").Value, xmlNode5.Attributes.GetNamedItem("pos21").Value, xmlNode5.Attributes.GetNamedItem("author").Value, xmlNode5.Attributes.GetNamedItem("weight").Value,
                                                    documentBool,
                                                    source,
                                                    timestamp,
                                                    weight,
                                                    author,
                                                    variables,
                                                    list));
                                                wa.Selection.TypeParagraph();
                                                Progressbar.Value += 1;


                                            }
                                            // Advances for every in-range coding, exactly as nr
                                            // does at the top level.
                                            nr4++;
                                        }
                                    }
                                    // A forced full collection also runs after each depth-two
                                    // CODINGS block.
                                    GC.Collect();

                                    nr4 = 1;
                                }

                                // Depth three: a CODE under a depth-two code is headed with
                                // MQ_Header3.
                                if (xmlNode4.Name == "CODE")
                                {
                                    // Tracing one path through the tree, CODESYSTEM > A > B > C
                                    // puts A in MQ_Header1, B in MQ_Header2 and C in MQ_Header3,
                                    // each preceded by its icon when its id is above the
                                    // threshold.
                                    if (Convert.ToInt32(xmlNode4.Attributes.GetNamedItem("id").Value) > 900000000)
                                    {
                                        wa.Selection.Range.Style = "MQ_Header3";
                                        String imgUrl = xml.Substring(0, xml.LastIndexOf(@"\") + 1) + @"Img\emocodes\" + xmlNode4.Attributes.GetNamedItem("id").Value + ".png";
                                        if (File.Exists(imgUrl))
                                        {
                                            wa.Selection.InlineShapes.AddPicture(imgUrl, false, true);
                                        }
                                        wa.Selection.TypeText(" ");
                                    }

                                    // ***** Codesystem 'XXX' *****
                                    wa.Selection.Range.Style = "MQ_Header3";
                                    wa.Selection.TypeText(xmlNode4.Attributes.GetNamedItem("name").Value);
                                    wa.Selection.TypeParagraph();

                                    // Children of a depth-three code. CODINGS entries are numbered
                                    // with nr4L4, and CODE children become MQ_Header4 headings.
                                    foreach (XmlNode xmlNode4L4 in xmlNode4.ChildNodes)
                                    {
                                        if (xmlNode4L4.Name == "CODINGS")
                                        {
                                            // nr4L4 counts this block only; the codings of a
                                            // deeper code start again at 1 in their own block.
                                            Int32 nr4L4 = 1;
                                            foreach (XmlNode xmlNode5L4 in xmlNode4L4.ChildNodes)
                                            {
                                                // WEIGHT

                                                Int32 zahl;
                                                if (xmlNode5L4.Attributes.GetNamedItem("weight").Value == "")
                                                {
                                                    zahl = 0;
                                                }
                                                else
                                                {
                                                    zahl = Int32.Parse(xmlNode5L4.Attributes.GetNamedItem("weight").Value);
                                                }
                                                // A filtering example at this depth: with ScoreMin 3
                                                // and ScoreMax 3, only codings of weight 3 are
                                                // listed, and an empty weight, read as 0, is left
                                                // out.
                                                if (ScoreMin <= zahl && zahl <= ScoreMax)
                                                {
                                                    String Date = xmlNode5L4.Attributes.GetNamedItem("date").Value;
                                                    if (Date != "")
                                                    {
                                                        DateTime lt = System.DateTime.ParseExact(Date, "yyyyMMddHHmmss", CultureInfo.InvariantCulture);


                                                        Date = lt.ToShortDateString() + "  " + lt.ToShortTimeString();
                                                    }
                                                    // Text coding at depth three.
                                                    if (xmlNode5L4.Attributes.GetNamedItem("type").Value == "1")
                                                    {
                                                        wa.Selection.Range.Style = "MQ_Numbering";
                                                        wa.Selection.TypeText(nr4L4 + ".   ");
                                                        wa.Selection.TypeParagraph();

                                                        // ***** Codesystem NAME-OF-CODE: "XXX" - coding 1-XXX *****

                                                        wa.Selection.Range.Style = "MQ_Standard";

                                                        // TrimEnd followed by TrimStart has the same effect
                                                        // as Trim: leading and trailing white space is
                                                        // removed and inner spacing is kept.
                                                        String Zeichenfolge1 = xmlNode5L4.InnerText.TrimEnd();
                                                        Zeichenfolge1 = Zeichenfolge1.TrimStart();
                                                        wa.Selection.TypeText(quotes + Zeichenfolge1 + quotes);
                                                        wa.Selection.TypeParagraph();

                                                        wa.Selection.Range.Style = "MQ_Source";
                                                        wa.Selection.TypeText(optionalParameter(xmlDoc, Date, xmlNode5L4.Attributes.GetNamedItem("doc_id").Value, xmlNode5L4.Attributes.GetNamedItem("para1").Value, xmlNode5L4.Attributes.GetNamedItem("para2").Value, xmlNode5L4.Attributes.GetNamedItem("author").Value, xmlNode5L4.Attributes.GetNamedItem("weight").Value,
                                                            documentBool,
                                                            source,
                                                            timestamp,
                                                            weight,
                                                            author,
                                                            variables,
                                                            list));
                                                        wa.Selection.TypeParagraph();
                                                        Progressbar.Value += 1;


                                                    }
                                                    // Picture coding at depth three.
                                                    if (xmlNode5L4.Attributes.GetNamedItem("type").Value == "0")
                                                    {
                                                        // Only the last backslash in xml matters: for D:\My
                                                        // Data\x.xml and text XYfig\b.jpg the path becomes
                                                        // D:\My Data\fig\b.jpg, spaces included.
                                                        string url11 = xml.Substring(0, xml.LastIndexOf(@"\") + 1) + xmlNode5L4.InnerText.Substring(2);
                                                        if (File.Exists(url11))
                                                        {
                                                            wa.Selection.Range.Style = "MQ_Numbering";
                                                            wa.Selection.TypeText(nr4L4 + ".   ");
                                                            wa.Selection.TypeParagraph();

                                                            // ***** Codesystem NAME-OF-CODE: "XXX" - coding 1-XXX *****

                                                            wa.Selection.Range.Style = "MQ_Standard";
                                                            wa.Selection.Range.ParagraphFormat.Alignment = NetOffice.WordApi.Enums.WdParagraphAlignment.wdAlignParagraphCenter;
                                                            wa.Selection.InlineShapes.AddPicture(url11, false, true);

                                                            wa.Selection.TypeParagraph();

                                                            wa.Selection.Range.Style = "MQ_Source";
                                                            wa.Selection.TypeText(optionalParameter(xmlDoc, Date, xmlNode5L4.Attributes.GetNamedItem("doc_id").Value, xmlNode5L4.Attributes.GetNamedItem("para1").Value, xmlNode5L4.Attributes.GetNamedItem("para2").Value, xmlNode5L4.Attributes.GetNamedItem("author").Value, xmlNode5L4.Attributes.GetNamedItem("weight").Value,
                                                            documentBool,
                                                            source,
                                                            timestamp,
                                                            weight,
                                                            author,
                                                            variables,
                                                            list));
                                                            wa.Selection.TypeParagraph();
                                                            Progressbar.Value += 1;
                                                        }

                                                    }
                                                    // Media coding at depth three. No picture or text is
                                                    // read from the element; only its attributes feed
                                                    // the source line.
                                                    if (xmlNode5L4.Attributes.GetNamedItem("type").Value == "3")
                                                    {
                                                        wa.Selection.Range.Style = "MQ_Numbering";
                                                        wa.Selection.TypeText(nr4L4 + ".   ");
                                                        wa.Selection.TypeParagraph();

                                                        // ***** Codesystem NAME-OF-CODE: "XXX" - coding 1-XXX *****

                                                        wa.Selection.Range.Style = "MQ_Standard";

                                                        String Zeichenfolge1 = "<MEDIA>";
                                                        wa.Selection.TypeText(quotes + Zeichenfolge1 + quotes);
                                                        wa.Selection.TypeParagraph();
                                                        

                                                        wa.Selection.Range.Style = "MQ_Source";

                                                        wa.Selection.TypeText(optionalParameter(xmlDoc, Date, xmlNode5L4.Attributes.GetNamedItem("doc_id").Value, xmlNode5L4.Attributes.GetNamedItem("pos11").Value, xmlNode5L4.Attributes.GetNamedItem("pos21").Value, xmlNode5L4.Attributes.GetNamedItem("author").Value, xmlNode5L4.Attributes.GetNamedItem("weight").Value,
                                                            documentBool,
                                                            source,
                                                            timestamp,
                                                            weight,
                                                            author,
                                                            variables,
                                                            list));
                                                        wa.Selection.TypeParagraph();
                                                        Progressbar.Value += 1;


                                                    }

                                                    // Also advances for in-range codings whose type is
                                                    // none of 0, 1 and 3. Those write nothing, so their
                                                    // numbers do not appear in the list.
                                                    nr4L4++;
                                                }
                                            }

                                            nr4L4 = 1;
                                        }
                                        // Depth four, MQ_Header4. The deeper levels repeat this
                                        // exact structure with the next heading style and new loop
                                        // variables.
                                        if (xmlNode4L4.Name == "CODE")
                                        {
                                            // An id of exactly 900000000 does not qualify, because
                                            // the comparison is strictly greater than.
                                            if (Convert.ToInt32(xmlNode4L4.Attributes.GetNamedItem("id").Value) > 900000000)
                                            {
                                                wa.Selection.Range.Style = "MQ_Header4";
                                                String imgUrl = xml.Substring(0, xml.LastIndexOf(@"\") + 1) + @"Img\emocodes\" + xmlNode4L4.Attributes.GetNamedItem("id").Value + ".png";
                                                if (File.Exists(imgUrl))
                                                {
                                                    wa.Selection.InlineShapes.AddPicture(imgUrl, false, true);
                                                }
                                                wa.Selection.TypeText(" ");
                                            }

                                            // ***** Codesystem 'XXX' *****
                                            wa.Selection.Range.Style = "MQ_Header4";
                                            // A code with an empty name attribute still gets a
                                            // heading paragraph, either empty or holding only its
                                            // icon and the space.
                                            wa.Selection.TypeText(xmlNode4L4.Attributes.GetNamedItem("name").Value);
                                            wa.Selection.TypeParagraph();

                                            // Children of a depth-four code.
                                            foreach (XmlNode xmlNode4L5 in xmlNode4L4.ChildNodes)
                                            {
                                                if (xmlNode4L5.Name == "CODINGS")
                                                {
                                                    // nr4L5 numbers the codings of a depth-four code.
                                                    Int32 nr4L5 = 1;
                                                    foreach (XmlNode xmlNode5L5 in xmlNode4L5.ChildNodes)
                                                    {
                                                        // WEIGHT

                                                        Int32 zahl;
                                                        // A weight of only spaces is not empty, so it goes
                                                        // to Int32.Parse. That call accepts leading and
                                                        // trailing white space around digits but throws on
                                                        // an all-blank string.
                                                        if (xmlNode5L5.Attributes.GetNamedItem("weight").Value == "")
                                                        {
                                                            zahl = 0;
                                                        }
                                                        else
                                                        {
                                                            zahl = Int32.Parse(xmlNode5L5.Attributes.GetNamedItem("weight").Value);
                                                        }
                                                        if (ScoreMin <= zahl && zahl <= ScoreMax)
                                                        {
                                                            String Date = xmlNode5L5.Attributes.GetNamedItem("date").Value;
                                                            if (Date != "")
                                                            {
                                                                DateTime lt = System.DateTime.ParseExact(Date, "yyyyMMddHHmmss", CultureInfo.InvariantCulture);


                                                                Date = lt.ToShortDateString() + "  " + lt.ToShortTimeString();
                                                            }
                                                            // Text coding at depth four.
                                                            if (xmlNode5L5.Attributes.GetNamedItem("type").Value == "1")
                                                            {
                                                                wa.Selection.Range.Style = "MQ_Numbering";
                                                                wa.Selection.TypeText(nr4L5 + ".   ");
                                                                wa.Selection.TypeParagraph();

                                                                // ***** Codesystem NAME-OF-CODE: "XXX" - coding 1-XXX *****

                                                                wa.Selection.Range.Style = "MQ_Standard";
                                                                // Content that is only white space trims to an empty
                                                                // string, so the entry shows just the quotes, or
                                                                // nothing, between its number and its source line.
                                                                String Zeichenfolge1 = xmlNode5L5.InnerText.TrimEnd();
                                                                Zeichenfolge1 = Zeichenfolge1.TrimStart();
                                                                wa.Selection.TypeText(quotes + Zeichenfolge1 + quotes);
                                                                wa.Selection.TypeParagraph();
                                                                wa.Selection.Range.Style = "MQ_Source";
                                                                wa.Selection.TypeText(optionalParameter(xmlDoc, Date, xmlNode5L5.Attributes.GetNamedItem("doc_id").Value, xmlNode5L5.Attributes.GetNamedItem("para1").Value, xmlNode5L5.Attributes.GetNamedItem("para2").Value, xmlNode5L5.Attributes.GetNamedItem("author").Value, xmlNode5L5.Attributes.GetNamedItem("weight").Value,
                                                                    documentBool,
                                                                    source,
                                                                    timestamp,
                                                                    weight,
                                                                    author,
                                                                    variables,
                                                                    list));
                                                                wa.Selection.TypeParagraph();
                                                                Progressbar.Value += 1;


                                                            }
                                                            // Picture coding at depth four.
                                                            if (xmlNode5L5.Attributes.GetNamedItem("type").Value == "0")
                                                            {
                                                                string url11 = xml.Substring(0, xml.LastIndexOf(@"\") + 1) + xmlNode5L5.InnerText.Substring(2);
                                                                // File.Exists returns false rather than throwing for
                                                                // a path string that is not valid, so such text
                                                                // simply skips the entry.
                                                                if (File.Exists(url11))
                                                                {
                                                                    wa.Selection.Range.Style = "MQ_Numbering";
                                                                    wa.Selection.TypeText(nr4L5 + ".   ");
                                                                    wa.Selection.TypeParagraph();

                                                                    // ***** Codesystem NAME-OF-CODE: "XXX" - coding 1-XXX *****

                                                                    wa.Selection.Range.Style = "MQ_Standard";
                                                                    wa.Selection.Range.ParagraphFormat.Alignment = NetOffice.WordApi.Enums.WdParagraphAlignment.wdAlignParagraphCenter;
                                                                    wa.Selection.InlineShapes.AddPicture(url11, false, true);


                                                                    wa.Selection.TypeParagraph();

                                                                    wa.Selection.Range.Style = "MQ_Source";
                                                                    wa.Selection.TypeText(optionalParameter(xmlDoc, Date, xmlNode5L5.Attributes.GetNamedItem("doc_id").Value, xmlNode5L5.Attributes.GetNamedItem("para1").Value, xmlNode5L5.Attributes.GetNamedItem("para2").Value, xmlNode5L5.Attributes.GetNamedItem("author").Value, xmlNode5L5.Attributes.GetNamedItem("weight").Value,
                                                                    documentBool,
                                                                    source,
                                                                    timestamp,
                                                                    weight,
                                                                    author,
                                                                    variables,
                                                                    list));
                                                                    wa.Selection.TypeParagraph();
                                                                    Progressbar.Value += 1;
                                                                }

                                                            }
                                                            // Media coding at depth four.
                                                            if (xmlNode5L5.Attributes.GetNamedItem("type").Value == "3")
                                                            {
                                                                wa.Selection.Range.Style = "MQ_Numbering";
                                                                wa.Selection.TypeText(nr4L5 + ".   ");
                                                                wa.Selection.TypeParagraph();

                                                                // ***** Codesystem NAME-OF-CODE: "XXX" - coding 1-XXX *****

                                                                wa.Selection.Range.Style = "MQ_Standard";

                                                                String Zeichenfolge1 = "<MEDIA>";
                                                                wa.Selection.TypeText(quotes + Zeichenfolge1 + quotes);
                                                                wa.Selection.TypeParagraph();

                                                                wa.Selection.Range.Style = "MQ_Source";
                                                                wa.Selection.TypeText(optionalParameter(xmlDoc, Date, xmlNode5L5.Attributes.GetNamedItem("doc_id").Value, xmlNode5L5.Attributes.GetNamedItem("pos11").Value, xmlNode5L5.Attributes.GetNamedItem("pos21").Value, xmlNode5L5.Attributes.GetNamedItem("author").Value, xmlNode5L5.Attributes.GetNamedItem("weight").Value,
                                                                    documentBool,
                                                                    source,
                                                                    timestamp,
                                                                    weight,
                                                                    author,
                                                                    variables,
                                                                    list));
                                                                wa.Selection.TypeParagraph();
                                                                Progressbar.Value += 1;


                                                            }

                                                            nr4L5++;
                                                        }
                                                    }

                                                    nr4L5 = 1;
                                                }
                                                // Depth five, MQ_Header5.
                                                if (xmlNode4L5.Name == "CODE")
                                                {
                                                    // Convert.ToInt32 on the id text accepts a leading
                                                    // sign, so an id of -5 parses without error and gets
                                                    // no icon.
                                                    if (Convert.ToInt32(xmlNode4L5.Attributes.GetNamedItem("id").Value) > 900000000)
                                                    {
                                                        wa.Selection.Range.Style = "MQ_Header5";
                                                        // Icon file names use the id text exactly as stored,
                                                        // so id 900000123 maps to 900000123.png in the
                                                        // Img\emocodes folder beside the XML.
                                                        String imgUrl = xml.Substring(0, xml.LastIndexOf(@"\") + 1) + @"Img\emocodes\" + xmlNode4L5.Attributes.GetNamedItem("id").Value + ".png";
                                                        if (File.Exists(imgUrl))
                                                        {
                                                            wa.Selection.InlineShapes.AddPicture(imgUrl, false, true);
                                                        }
                                                        wa.Selection.TypeText(" ");
                                                    }


                                                    // ***** Codesystem 'XXX' *****
                                                    wa.Selection.Range.Style = "MQ_Header5";
                                                    wa.Selection.TypeText(xmlNode4L5.Attributes.GetNamedItem("name").Value);
                                                    wa.Selection.TypeParagraph();

                                                    // Children of a depth-five code.
                                                    foreach (XmlNode xmlNode4L6 in xmlNode4L5.ChildNodes)
                                                    {
                                                        if (xmlNode4L6.Name == "CODINGS")
                                                        {
                                                            // nr4L6 numbers the codings of a depth-five code.
                                                            Int32 nr4L6 = 1;
                                                            foreach (XmlNode xmlNode5L6 in xmlNode4L6.ChildNodes)
                                                            {
                                                                // WEIGHT

                                                                Int32 zahl;
                                                                if (xmlNode5L6.Attributes.GetNamedItem("weight").Value == "")
                                                                {
                                                                    zahl = 0;
                                                                }
                                                                else
                                                                {
                                                                    zahl = Int32.Parse(xmlNode5L6.Attributes.GetNamedItem("weight").Value);
                                                                }
                                                                // Negative bounds work like positive ones: ScoreMin
                                                                // -10 and ScoreMax 0 admit weights from -10 to 0,
                                                                // empty weights included.
                                                                if (ScoreMin <= zahl && zahl <= ScoreMax)
                                                                {
                                                                    String Date = xmlNode5L6.Attributes.GetNamedItem("date").Value;
                                                                    if (Date != "")
                                                                    {
                                                                        // The hour is parsed in 24-hour form, so 14 in the
                                                                        // hour position means two in the afternoon, and an
                                                                        // hour of 24 is rejected.
                                                                        DateTime lt = System.DateTime.ParseExact(Date, "yyyyMMddHHmmss", CultureInfo.InvariantCulture);


                                                                        Date = lt.ToShortDateString() + "  " + lt.ToShortTimeString();
                                                                    }
                                                                    // Text coding at depth five.
                                                                    if (xmlNode5L6.Attributes.GetNamedItem("type").Value == "1")
                                                                    {
                                                                        wa.Selection.Range.Style = "MQ_Numbering";
                                                                        wa.Selection.TypeText(nr4L6 + ".   ");
                                                                        wa.Selection.TypeParagraph();

                                                                        // ***** Codesystem NAME-OF-CODE: "XXX" - coding 1-XXX *****

                                                                        wa.Selection.Range.Style = "MQ_Standard";
                                                                        String Zeichenfolge1 = xmlNode5L6.InnerText.TrimEnd();
                                                                        Zeichenfolge1 = Zeichenfolge1.TrimStart();
                                                                        wa.Selection.TypeText(quotes + Zeichenfolge1 + quotes);
                                                                        wa.Selection.TypeParagraph();

                                                                        wa.Selection.Range.Style = "MQ_Source";
                                                                        wa.Selection.TypeText(optionalParameter(xmlDoc, Date, xmlNode5L6.Attributes.GetNamedItem("doc_id").Value, xmlNode5L6.Attributes.GetNamedItem("para1").Value, xmlNode5L6.Attributes.GetNamedItem("para2").Value, xmlNode5L6.Attributes.GetNamedItem("author").Value, xmlNode5L6.Attributes.GetNamedItem("weight").Value,
                                                                            documentBool,
                                                                            source,
                                                                            timestamp,
                                                                            weight,
                                                                            author,
                                                                            variables,
                                                                            list));
                                                                        wa.Selection.TypeParagraph();
                                                                        Progressbar.Value += 1;


                                                                    }
                                                                    // Picture coding at depth five.
                                                                    if (xmlNode5L6.Attributes.GetNamedItem("type").Value == "0")
                                                                    {
                                                                        string url11 = xml.Substring(0, xml.LastIndexOf(@"\") + 1) + xmlNode5L6.InnerText.Substring(2);
                                                                        if (File.Exists(url11))
                                                                        {
                                                                            wa.Selection.Range.Style = "MQ_Numbering";
                                                                            wa.Selection.TypeText(nr4L6 + ".   ");
                                                                            wa.Selection.TypeParagraph();

                                                                            // ***** Codesystem NAME-OF-CODE: "XXX" - coding 1-XXX *****

                                                                            wa.Selection.Range.Style = "MQ_Standard";
                                                                            wa.Selection.Range.ParagraphFormat.Alignment = NetOffice.WordApi.Enums.WdParagraphAlignment.wdAlignParagraphCenter;
                                                                            wa.Selection.InlineShapes.AddPicture(url11, false, true);

                                                                            wa.Selection.TypeParagraph();

                                                                            wa.Selection.Range.Style = "MQ_Source";
                                                                            wa.Selection.TypeText(optionalParameter(xmlDoc, Date, xmlNode5L6.Attributes.GetNamedItem("doc_id").Value, xmlNode5L6.Attributes.GetNamedItem("para1").Value, xmlNode5L6.Attributes.GetNamedItem("para2").Value, xmlNode5L6.Attributes.GetNamedItem("author").Value, xmlNode5L6.Attributes.GetNamedItem("weight").Value,
                                                                            documentBool,
                                                                            source,
                                                                            timestamp,
                                                                            weight,
                                                                            author,
                                                                            variables,
                                                                            list));
                                                                            wa.Selection.TypeParagraph();
                                                                            Progressbar.Value += 1;
                                                                        }

                                                                    }
                                                                    // Media coding at depth five.
                                                                    if (xmlNode5L6.Attributes.GetNamedItem("type").Value == "3")
                                                                    {
                                                                        wa.Selection.Range.Style = "MQ_Numbering";
                                                                        wa.Selection.TypeText(nr4L6 + ".   ");
                                                                        wa.Selection.TypeParagraph();

                                                                        // ***** Codesystem NAME-OF-CODE: "XXX" - coding 1-XXX *****

                                                                        wa.Selection.Range.Style = "MQ_Standard";

                                                                        String Zeichenfolge1 = "<MEDIA>";
                                                                        wa.Selection.TypeText(quotes + Zeichenfolge1 + quotes);
                                                                        wa.Selection.TypeParagraph();

                                                                        wa.Selection.Range.Style = "MQ_Source";
                                                                        wa.Selection.TypeText(optionalParameter(xmlDoc, Date, xmlNode5L6.Attributes.GetNamedItem("doc_id").Value, xmlNode5L6.Attributes.GetNamedItem("pos11").Value, xmlNode5L6.Attributes.GetNamedItem("pos21").Value, xmlNode5L6.Attributes.GetNamedItem("author").Value, xmlNode5L6.Attributes.GetNamedItem("weight").Value,
                                                                            documentBool,
                                                                            source,
                                                                            timestamp,
                                                                            weight,
                                                                            author,
                                                                            variables,
                                                                            list));
                                                                        wa.Selection.TypeParagraph();
                                                                        Progressbar.Value += 1;


                                                                    }

                                                                    nr4L6++;
                                                                }
                                                            }

                                                            nr4L6 = 1;
                                                        }
                                                        // Depth six, MQ_Header6.
                                                        if (xmlNode4L6.Name == "CODE")
                                                        {
                                                            if (Convert.ToInt32(xmlNode4L6.Attributes.GetNamedItem("id").Value) > 900000000)
                                                            {
                                                                wa.Selection.Range.Style = "MQ_Header6";
                                                                String imgUrl = xml.Substring(0, xml.LastIndexOf(@"\") + 1) + @"Img\emocodes\" + xmlNode4L6.Attributes.GetNamedItem("id").Value + ".png";
                                                                if (File.Exists(imgUrl))
                                                                {
                                                                    wa.Selection.InlineShapes.AddPicture(imgUrl, false, true);
                                                                }
                                                                wa.Selection.TypeText(" ");
                                                            }


                                                            // ***** Codesystem 'XXX' *****
                                                            wa.Selection.Range.Style = "MQ_Header6";
                                                            wa.Selection.TypeText(xmlNode4L6.Attributes.GetNamedItem("name").Value);
                                                            wa.Selection.TypeParagraph();

                                                            // Children of a depth-six code.
                                                            foreach (XmlNode xmlNode4L7 in xmlNode4L6.ChildNodes)
                                                            {
                                                                if (xmlNode4L7.Name == "CODINGS")
                                                                {
                                                                    // nr4L7 numbers the codings of a depth-six code.
                                                                    Int32 nr4L7 = 1;
                                                                    foreach (XmlNode xmlNode5L7 in xmlNode4L7.ChildNodes)
                                                                    {
                                                                        // WEIGHT

                                                                        Int32 zahl;
                                                                        if (xmlNode5L7.Attributes.GetNamedItem("weight").Value == "")
                                                                        {
                                                                            zahl = 0;
                                                                        }
                                                                        else
                                                                        {
                                                                            zahl = Int32.Parse(xmlNode5L7.Attributes.GetNamedItem("weight").Value);
                                                                        }
                                                                        if (ScoreMin <= zahl && zahl <= ScoreMax)
                                                                        {
                                                                            // The seconds digits are parsed, but short time
                                                                            // patterns such as the en-US one omit them from the
                                                                            // displayed text.
                                                                            String Date = xmlNode5L7.Attributes.GetNamedItem("date").Value;
                                                                            if (Date != "")
                                                                            {
                                                                                DateTime lt = System.DateTime.ParseExact(Date, "yyyyMMddHHmmss", CultureInfo.InvariantCulture);


                                                                                Date = lt.ToShortDateString() + "  " + lt.ToShortTimeString();
                                                                            }
                                                                            // Text coding at depth six.
                                                                            if (xmlNode5L7.Attributes.GetNamedItem("type").Value == "1")
                                                                            {
                                                                                wa.Selection.Range.Style = "MQ_Numbering";
                                                                                wa.Selection.TypeText(nr4L7 + ".   ");
                                                                                wa.Selection.TypeParagraph();

                                                                                // ***** Codesystem NAME-OF-CODE: "XXX" - coding 1-XXX *****

                                                                                wa.Selection.Range.Style = "MQ_Standard";
                                                                                String Zeichenfolge1 = xmlNode5L7.InnerText.TrimEnd();
                                                                                Zeichenfolge1 = Zeichenfolge1.TrimStart();
                                                                                wa.Selection.TypeText(quotes + Zeichenfolge1 + quotes);
                                                                                wa.Selection.TypeParagraph();

                                                                                wa.Selection.Range.Style = "MQ_Source";
                                                                                wa.Selection.TypeText(optionalParameter(xmlDoc, Date, xmlNode5L7.Attributes.GetNamedItem("doc_id").Value, xmlNode5L7.Attributes.GetNamedItem("para1").Value, xmlNode5L7.Attributes.GetNamedItem("para2").Value, xmlNode5L7.Attributes.GetNamedItem("author").Value, xmlNode5L7.Attributes.GetNamedItem("weight").Value,
                                                                                    documentBool,
                                                                                    source,
                                                                                    timestamp,
                                                                                    weight,
                                                                                    author,
                                                                                    variables,
                                                                                    list));
                                                                                wa.Selection.TypeParagraph();
                                                                                Progressbar.Value += 1;


                                                                            }
                                                                            // Picture coding at depth six.
                                                                            if (xmlNode5L7.Attributes.GetNamedItem("type").Value == "0")
                                                                            {
                                                                                string url11 = xml.Substring(0, xml.LastIndexOf(@"\") + 1) + xmlNode5L7.InnerText.Substring(2);
                                                                                if (File.Exists(url11))
                                                                                {
                                                                                    wa.Selection.Range.Style = "MQ_Numbering";
                                                                                    wa.Selection.TypeText(nr4L7 + ".   ");
                                                                                    wa.Selection.TypeParagraph();

                                                                                    // ***** Codesystem NAME-OF-CODE: "XXX" - coding 1-XXX *****

                                                                                    wa.Selection.Range.Style = "MQ_Standard";
                                                                                    wa.Selection.Range.ParagraphFormat.Alignment = NetOffice.WordApi.Enums.WdParagraphAlignment.wdAlignParagraphCenter;
                                                                                    wa.Selection.InlineShapes.AddPicture(url11, false, true);

                                                                                    wa.Selection.TypeParagraph();

                                                                                    wa.Selection.Range.Style = "MQ_Source";
                                                                                    wa.Selection.TypeText(optionalParameter(xmlDoc, Date, xmlNode5L7.Attributes.GetNamedItem("doc_id").Value, xmlNode5L7.Attributes.GetNamedItem("para1").Value, xmlNode5L7.Attributes.GetNamedItem("para2").Value, xmlNode5L7.Attributes.GetNamedItem("author").Value, xmlNode5L7.Attributes.GetNamedItem("weight").Value,
                                                                                    documentBool,
                                                                                    source,
                                                                                    timestamp,
                                                                                    weight,
                                                                                    author,
                                                                                    variables,
                                                                                    list));
                                                                                    wa.Selection.TypeParagraph();
                                                                                    Progressbar.Value += 1;
                                                                                }

                                                                            }
                                                                            // Media coding at depth six.
                                                                            if (xmlNode5L7.Attributes.GetNamedItem("type").Value == "3")
                                                                            {
                                                                                wa.Selection.Range.Style = "MQ_Numbering";
                                                                                wa.Selection.TypeText(nr4L7 + ".   ");
                                                                                wa.Selection.TypeParagraph();

                                                                                // ***** Codesystem NAME-OF-CODE: "XXX" - coding 1-XXX *****

                                                                                wa.Selection.Range.Style = "MQ_Standard";

                                                                                String Zeichenfolge1 = "<MEDIA>";
                                                                                wa.Selection.TypeText(quotes + Zeichenfolge1 + quotes);
                                                                                wa.Selection.TypeParagraph();

                                                                                wa.Selection.Range.Style = "MQ_Source";
                                                                                wa.Selection.TypeText(optionalParameter(xmlDoc, Date, xmlNode5L7.Attributes.GetNamedItem("doc_id").Value, xmlNode5L7.Attributes.GetNamedItem("pos11").Value, xmlNode5L7.Attributes.GetNamedItem("pos21").Value, xmlNode5L7.Attributes.GetNamedItem("author").Value, xmlNode5L7.Attributes.GetNamedItem("weight").Value,
                                                                                    documentBool,
                                                                                    source,
                                                                                    timestamp,
                                                                                    weight,
                                                                                    author,
                                                                                    variables,
                                                                                    list));
                                                                                wa.Selection.TypeParagraph();
                                                                                Progressbar.Value += 1;


                                                                            }

                                                                            nr4L7++;
                                                                        }
                                                                    }

                                                                    nr4L7 = 1;
                                                                }
                                                                // Depth seven, MQ_Header7.
                                                                if (xmlNode4L7.Name == "CODE")
                                                                {
                                                                    if (Convert.ToInt32(xmlNode4L7.Attributes.GetNamedItem("id").Value) > 900000000)
                                                                    {
                                                                        wa.Selection.Range.Style = "MQ_Header7";
                                                                        String imgUrl = xml.Substring(0, xml.LastIndexOf(@"\") + 1) + @"Img\emocodes\" + xmlNode4L7.Attributes.GetNamedItem("id").Value + ".png";
                                                                        if (File.Exists(imgUrl))
                                                                        {
                                                                            wa.Selection.InlineShapes.AddPicture(imgUrl, false, true);
                                                                        }
                                                                        wa.Selection.TypeText(" ");
                                                                    }

                                                                    // ***** Codesystem 'XXX' *****
                                                                    wa.Selection.Range.Style = "MQ_Header7";
                                                                    wa.Selection.TypeText(xmlNode4L7.Attributes.GetNamedItem("name").Value);
                                                                    wa.Selection.TypeParagraph();

                                                                    // Children of a depth-seven code.
                                                                    foreach (XmlNode xmlNode4L8 in xmlNode4L7.ChildNodes)
                                                                    {
                                                                        if (xmlNode4L8.Name == "CODINGS")
                                                                        {
                                                                            // nr4L8 numbers the codings of a depth-seven code.
                                                                            Int32 nr4L8 = 1;
                                                                            foreach (XmlNode xmlNode5L8 in xmlNode4L8.ChildNodes)
                                                                            {
                                                                                // WEIGHT

                                                                                Int32 zahl;
                                                                                if (xmlNode5L8.Attributes.GetNamedItem("weight").Value == "")
                                                                                {
                                                                                    zahl = 0;
                                                                                }
                                                                                else
                                                                                {
                                                                                    zahl = Int32.Parse(xmlNode5L8.Attributes.GetNamedItem("weight").Value);
                                                                                }
                                                                                if (ScoreMin <= zahl && zahl <= ScoreMax)
                                                                                {
                                                                                    String Date = xmlNode5L8.Attributes.GetNamedItem("date").Value;
                                                                                    if (Date != "")
                                                                                    {
                                                                                        DateTime lt = System.DateTime.ParseExact(Date, "yyyyMMddHHmmss", CultureInfo.InvariantCulture);


                                                                                        Date = lt.ToShortDateString() + "  " + lt.ToShortTimeString();
                                                                                    }
                                                                                    // Text coding at depth seven.
                                                                                    if (xmlNode5L8.Attributes.GetNamedItem("type").Value == "1")
                                                                                    {
                                                                                        wa.Selection.Range.Style = "MQ_Numbering";
                                                                                        wa.Selection.TypeText(nr4L8 + ".   ");
                                                                                        wa.Selection.TypeParagraph();

                                                                                        // ***** Codesystem NAME-OF-CODE: "XXX" - coding 1-XXX *****

                                                                                        wa.Selection.Range.Style = "MQ_Standard";
                                                                                        String Zeichenfolge1 = xmlNode5L8.InnerText.TrimEnd();
                                                                                        Zeichenfolge1 = Zeichenfolge1.TrimStart();
                                                                                        wa.Selection.TypeText(quotes + Zeichenfolge1 + quotes);
                                                                                        wa.Selection.TypeParagraph();

                                                                                        wa.Selection.Range.Style = "MQ_Source";
                                                                                        wa.Selection.TypeText(optionalParameter(xmlDoc, Date, xmlNode5L8.Attributes.GetNamedItem("doc_id").Value, xmlNode5L8.Attributes.GetNamedItem("para1").Value, xmlNode5L8.Attributes.GetNamedItem("para2").Value, xmlNode5L8.Attributes.GetNamedItem("author").Value, xmlNode5L8.Attributes.GetNamedItem("weight").Value,
                                                                                            documentBool,
                                                                                            source,
                                                                                            timestamp,
                                                                                            weight,
                                                                                            author,
                                                                                            variables,
                                                                                            list));
                                                                                        wa.Selection.TypeParagraph();
                                                                                        Progressbar.Value += 1;


                                                                                    }
                                                                                    // Picture coding at depth seven.
                                                                                    if (xmlNode5L8.Attributes.GetNamedItem("type").Value == "0")
                                                                                    {
                                                                                        string url11 = xml.Substring(0, xml.LastIndexOf(@"\") + 1) + xmlNode5L8.InnerText.Substring(2);
                                                                                        if (File.Exists(url11))
                                                                                        {
                                                                                            wa.Selection.Range.Style = "MQ_Numbering";
                                                                                            wa.Selection.TypeText(nr4L8 + ".   ");
                                                                                            wa.Selection.TypeParagraph();

                                                                                            // ***** Codesystem NAME-OF-CODE: "XXX" - coding 1-XXX *****

                                                                                            wa.Selection.Range.Style = "MQ_Standard";
                                                                                            wa.Selection.Range.ParagraphFormat.Alignment = NetOffice.WordApi.Enums.WdParagraphAlignment.wdAlignParagraphCenter;
                                                                                            wa.Selection.InlineShapes.AddPicture(url11, false, true);

                                                                                            wa.Selection.TypeParagraph();

                                                                                            wa.Selection.Range.Style = "MQ_Source";
                                                                                            wa.Selection.TypeText(optionalParameter(xmlDoc, Date, xmlNode5L8.Attributes.GetNamedItem("doc_id").Value, xmlNode5L8.Attributes.GetNamedItem("para1").Value, xmlNode5L8.Attributes.GetNamedItem("para2").Value, xmlNode5L8.Attributes.GetNamedItem("author").Value, xmlNode5L8.Attributes.GetNamedItem("weight").Value,
                                                                                            documentBool,
                                                                                            source,
                                                                                            timestamp,
                                                                                            weight,
                                                                                            author,
                                                                                            variables,
                                                                                            list));
                                                                                            wa.Selection.TypeParagraph();
                                                                                            Progressbar.Value += 1;
                                                                                        }

                                                                                    }
                                                                                    // Media coding at depth seven.
                                                                                    if (xmlNode5L8.Attributes.GetNamedItem("type").Value == "3")
                                                                                    {
                                                                                        wa.Selection.Range.Style = "MQ_Numbering";
                                                                                        wa.Selection.TypeText(nr4L8 + ".   ");
                                                                                        wa.Selection.TypeParagraph();

                                                                                        // ***** Codesystem NAME-OF-CODE: "XXX" - coding 1-XXX *****

                                                                                        wa.Selection.Range.Style = "MQ_Standard";

                                                                                        String Zeichenfolge1 = "<MEDIA>";
                                                                                        wa.Selection.TypeText(quotes + Zeichenfolge1 + quotes);
                                                                                        wa.Selection.TypeParagraph();

                                                                                        wa.Selection.Range.Style = "MQ_Source";
                                                                                        wa.Selection.TypeText(optionalParameter(xmlDoc, Date, xmlNode5L8.Attributes.GetNamedItem("doc_id").Value, xmlNode5L8.Attributes.GetNamedItem("pos11").Value, xmlNode5L8.Attributes.GetNamedItem("pos21").Value, xmlNode5L8.Attributes.GetNamedItem("author").Value, xmlNode5L8.Attributes.GetNamedItem("weight").Value,
                                                                                            documentBool,
                                                                                            source,
                                                                                            timestamp,
                                                                                            weight,
                                                                                            author,
                                                                                            variables,
                                                                                            list));
                                                                                        wa.Selection.TypeParagraph();
                                                                                        Progressbar.Value += 1;


                                                                                    }

                                                                                    nr4L8++;
                                                                                }
                                                                            }

                                                                            nr4L8 = 1;
                                                                        }
                                                                        // Depth eight, MQ_Header8.
                                                                        if (xmlNode4L8.Name == "CODE")
                                                                        {
                                                                            if (Convert.ToInt32(xmlNode4L8.Attributes.GetNamedItem("id").Value) > 900000000)
                                                                            {
                                                                                wa.Selection.Range.Style = "MQ_Header8";
                                                                                String imgUrl = xml.Substring(0, xml.LastIndexOf(@"\") + 1) + @"Img\emocodes\" + xmlNode4L8.Attributes.GetNamedItem("id").Value + ".png";
                                                                                if (File.Exists(imgUrl))
                                                                                {
                                                                                    wa.Selection.InlineShapes.AddPicture(imgUrl, false, true);
                                                                                }
                                                                                wa.Selection.TypeText(" ");
                                                                            }

                                                                            // ***** Codesystem 'XXX' *****
                                                                            wa.Selection.Range.Style = "MQ_Header8";
                                                                            wa.Selection.TypeText(xmlNode4L8.Attributes.GetNamedItem("name").Value);
                                                                            wa.Selection.TypeParagraph();

                                                                            // Children of a depth-eight code.
                                                                            foreach (XmlNode xmlNode4L9 in xmlNode4L8.ChildNodes)
                                                                            {
                                                                                if (xmlNode4L9.Name == "CODINGS")
                                                                                {

                                                                                    // nr4L9 numbers the codings of a depth-eight code.
                                                                                    Int32 nr4L9 = 1;
                                                                                    foreach (XmlNode xmlNode5L9 in xmlNode4L9.ChildNodes)
                                                                                    {
                                                                                        // WEIGHT

                                                                                        Int32 zahl;
                                                                                        if (xmlNode5L9.Attributes.GetNamedItem("weight").Value == "")
                                                                                        {
                                                                                            zahl = 0;
                                                                                        }
                                                                                        else
                                                                                        {
                                                                                            zahl = Int32.Parse(xmlNode5L9.Attributes.GetNamedItem("weight").Value);
                                                                                        }
                                                                                        if (ScoreMin <= zahl && zahl <= ScoreMax)
                                                                                        {
                                                                                            String Date = xmlNode5L9.Attributes.GetNamedItem("date").Value;
                                                                                            if (Date != "")
                                                                                            {
                                                                                                DateTime lt = System.DateTime.ParseExact(Date, "yyyyMMddHHmmss", CultureInfo.InvariantCulture);


                                                                                                Date = lt.ToShortDateString() + "  " + lt.ToShortTimeString();
                                                                                            }
                                                                                            // Text coding at depth eight.
                                                                                            if (xmlNode5L9.Attributes.GetNamedItem("type").Value == "1")
                                                                                            {
                                                                                                wa.Selection.Range.Style = "MQ_Numbering";
                                                                                                wa.Selection.TypeText(nr4L9 + ".   ");
                                                                                                wa.Selection.TypeParagraph();

                                                                                                // ***** Codesystem NAME-OF-CODE: "XXX" - coding 1-XXX *****

                                                                                                wa.Selection.Range.Style = "MQ_Standard";
                                                                                                String Zeichenfolge1 = xmlNode5L9.InnerText.TrimEnd();
                                                                                                Zeichenfolge1 = Zeichenfolge1.TrimStart();
                                                                                                wa.Selection.TypeText(quotes + Zeichenfolge1 + quotes);
                                                                                                wa.Selection.TypeParagraph();

                                                                                                wa.Selection.Range.Style = "MQ_Source";
                                                                                                wa.Selection.TypeText(optionalParameter(xmlDoc, Date, xmlNode5L9.Attributes.GetNamedItem("doc_id").Value, xmlNode5L9.Attributes.GetNamedItem("para1").Value, xmlNode5L9.Attributes.GetNamedItem("para2").Value, xmlNode5L9.Attributes.GetNamedItem("author").Value, xmlNode5L9.Attributes.GetNamedItem("weight").Value,
                                                                                                    documentBool,
                                                                                                    source,
                                                                                                    timestamp,
                                                                                                    weight,
                                                                                                    author,
                                                                                                    variables,
                                                                                                    list));
                                                                                                wa.Selection.TypeParagraph();
                                                                                                Progressbar.Value += 1;


                                                                                            }
                                                                                            // Picture coding at depth eight.
                                                                                            if (xmlNode5L9.Attributes.GetNamedItem("type").Value == "0")
                                                                                            {
                                                                                                string url11 = xml.Substring(0, xml.LastIndexOf(@"\") + 1) + xmlNode5L9.InnerText.Substring(2);
                                                                                                if (File.Exists(url11))
                                                                                                {
                                                                                                    wa.Selection.Range.Style = "MQ_Numbering";
                                                                                                    wa.Selection.TypeText(nr4L9 + ".   ");
                                                                                                    wa.Selection.TypeParagraph();

                                                                                                    // ***** Codesystem NAME-OF-CODE: "XXX" - coding 1-XXX *****

                                                                                                    wa.Selection.Range.Style = "MQ_Standard";
                                                                                                    wa.Selection.Range.ParagraphFormat.Alignment = NetOffice.WordApi.Enums.WdParagraphAlignment.wdAlignParagraphCenter;
                                                                                                    wa.Selection.InlineShapes.AddPicture(url11, false, true);

                                                                                                    wa.Selection.TypeParagraph();

                                                                                                    wa.Selection.Range.Style = "MQ_Source";
                                                                                                    wa.Selection.TypeText(optionalParameter(xmlDoc, Date, xmlNode5L9.Attributes.GetNamedItem("doc_id").Value, xmlNode5L9.Attributes.GetNamedItem("para1").Value, xmlNode5L9.Attributes.GetNamedItem("para2").Value, xmlNode5L9.Attributes.GetNamedItem("author").Value, xmlNode5L9.Attributes.GetNamedItem("weight").Value,
                                                                                                    documentBool,
                                                                                                    source,
                                                                                                    timestamp,
                                                                                                    weight,
                                                                                                    author,
                                                                                                    variables,
                                                                                                    list));
                                                                                                    wa.Selection.TypeParagraph();
                                                                                                    Progressbar.Value += 1;
                                                                                                }

                                                                                            }
                                                                                            // Media coding at depth eight.
                                                                                            if (xmlNode5L9.Attributes.GetNamedItem("type").Value == "3")
                                                                                            {
                                                                                                wa.Selection.Range.Style = "MQ_Numbering";
                                                                                                wa.Selection.TypeText(nr4L9 + ".   ");
                                                                                                wa.Selection.TypeParagraph();

                                                                                                // ***** Codesystem NAME-OF-CODE: "XXX" - coding 1-XXX *****

                                                                                                wa.Selection.Range.Style = "MQ_Standard";

                                                                                                String Zeichenfolge1 = "<MEDIA>";
                                                                                                wa.Selection.TypeText(quotes + Zeichenfolge1 + quotes);
                                                                                                wa.Selection.TypeParagraph();

                                                                                                wa.Selection.Range.Style = "MQ_Source";
                                                                                                wa.Selection.TypeText(optionalParameter(xmlDoc, Date, xmlNode5L9.Attributes.GetNamedItem("doc_id").Value, xmlNode5L9.Attributes.GetNamedItem("pos11").Value, xmlNode5L9.Attributes.GetNamedItem("pos21").Value, xmlNode5L9.Attributes.GetNamedItem("author").Value, xmlNode5L9.Attributes.GetNamedItem("weight").Value,
                                                                                                    documentBool,
                                                                                                    source,
                                                                                                    timestamp,
                                                                                                    weight,
                                                                                                    author,
                                                                                                    variables,
                                                                                                    list));
                                                                                                wa.Selection.TypeParagraph();
                                                                                                Progressbar.Value += 1;


                                                                                            }

                                                                                            nr4L9++;
                                                                                        }
                                                                                    }

                                                                                    nr4L9 = 1;
                                                                                }
                                                                                // Depth nine, MQ_Header9, the deepest heading style
                                                                                // the template is checked for.
                                                                                if (xmlNode4L9.Name == "CODE")
                                                                                {
                                                                                    if (Convert.ToInt32(xmlNode4L9.Attributes.GetNamedItem("id").Value) > 900000000)
                                                                                    {
                                                                                        wa.Selection.Range.Style = "MQ_Header9";
                                                                                        String imgUrl = xml.Substring(0, xml.LastIndexOf(@"\") + 1) + @"Img\emocodes\" + xmlNode4L9.Attributes.GetNamedItem("id").Value + ".png";
                                                                                        if (File.Exists(imgUrl))
                                                                                        {
                                                                                            wa.Selection.InlineShapes.AddPicture(imgUrl, false, true);
                                                                                        }
                                                                                        wa.Selection.TypeText(" ");
                                                                                    }

                                                                                    // ***** Codesystem 'XXX' *****
                                                                                    wa.Selection.Range.Style = "MQ_Header9";
                                                                                    wa.Selection.TypeText(xmlNode4L9.Attributes.GetNamedItem("name").Value);
                                                                                    wa.Selection.TypeParagraph();

                                                                                    // Only CODINGS is handled among the children of a
                                                                                    // depth-nine code. CODE elements nested below this
                                                                                    // depth, and everything inside them, are left out of
                                                                                    // the report.
                                                                                    foreach (XmlNode xmlNode4L10 in xmlNode4L9.ChildNodes)
                                                                                    {
                                                                                        if (xmlNode4L10.Name == "CODINGS")
                                                                                        {
                                                                                            // nr4L10 numbers the codings of a depth-nine code.
                                                                                            Int32 nr4L10 = 1;
                                                                                            foreach (XmlNode xmlNode5L10 in xmlNode4L10.ChildNodes)
                                                                                            {
                                                                                                // WEIGHT

                                                                                                Int32 zahl;
                                                                                                if (xmlNode5L10.Attributes.GetNamedItem("weight").Value == "")
                                                                                                {
                                                                                                    zahl = 0;
                                                                                                }
                                                                                                else
                                                                                                {
                                                                                                    zahl = Int32.Parse(xmlNode5L10.Attributes.GetNamedItem("weight").Value);
                                                                                                }
                                                                                                if (ScoreMin <= zahl && zahl <= ScoreMax)
                                                                                                {
                                                                                                    String Date = xmlNode5L10.Attributes.GetNamedItem("date").Value;
                                                                                                    if (Date != "")
                                                                                                    {
                                                                                                        DateTime lt = System.DateTime.ParseExact(Date, "yyyyMMddHHmmss", CultureInfo.InvariantCulture);


                                                                                                        Date = lt.ToShortDateString() + "  " + lt.ToShortTimeString();
                                                                                                    }
                                                                                                    // Text coding at depth nine.
                                                                                                    if (xmlNode5L10.Attributes.GetNamedItem("type").Value == "1")
                                                                                                    {
                                                                                                        wa.Selection.Range.Style = "MQ_Numbering";
                                                                                                        wa.Selection.TypeText(nr4L10 + ".   ");
                                                                                                        wa.Selection.TypeParagraph();

                                                                                                        // ***** Codesystem NAME-OF-CODE: "XXX" - coding 1-XXX *****

                                                                                                        wa.Selection.Range.Style = "MQ_Standard";
                                                                                                        String Zeichenfolge1 = xmlNode5L10.InnerText.TrimEnd();
                                                                                                        Zeichenfolge1 = Zeichenfolge1.TrimStart();
                                                                                                        wa.Selection.TypeText(quotes + Zeichenfolge1 + quotes);
                                                                                                        wa.Selection.TypeParagraph();

                                                                                                        wa.Selection.Range.Style = "MQ_Source";
                                                                                                        wa.Selection.TypeText(optionalParameter(xmlDoc, Date, xmlNode5L10.Attributes.GetNamedItem("doc_id").Value, xmlNode5L10.Attributes.GetNamedItem("para1").Value, xmlNode5L10.Attributes.GetNamedItem("para2").Value, xmlNode5L10.Attributes.GetNamedItem("author").Value, xmlNode5L10.Attributes.GetNamedItem("weight").Value,
                                                                                                            documentBool,
                                                                                                            source,
                                                                                                            timestamp,
                                                                                                            weight,
                                                                                                            author,
                                                                                                            variables,
                                                                                                            list));
                                                                                                        wa.Selection.TypeParagraph();
                                                                                                        Progressbar.Value += 1;
                                                                                                    }
                                                                                                    // Picture coding at depth nine.
                                                                                                    if (xmlNode5L10.Attributes.GetNamedItem("type").Value == "0")
                                                                                                    {
                                                                                                        string url11 = xml.Substring(0, xml.LastIndexOf(@"\") + 1) + xmlNode5L10.InnerText.Substring(2);
                                                                                                        if (File.Exists(url11))
                                                                                                        {
                                                                                                            wa.Selection.Range.Style = "MQ_Numbering";
                                                                                                            wa.Selection.TypeText(nr4L10 + ".   ");
                                                                                                            wa.Selection.TypeParagraph();

                                                                                                            // ***** Codesystem NAME-OF-CODE: "XXX" - coding 1-XXX *****

                                                                                                            wa.Selection.Range.Style = "MQ_Standard";
                                                                                                            wa.Selection.Range.ParagraphFormat.Alignment = NetOffice.WordApi.Enums.WdParagraphAlignment.wdAlignParagraphCenter;
                                                                                                            wa.Selection.InlineShapes.AddPicture(url11, false, true);

                                                                                                            wa.Selection.TypeParagraph();

                                                                                                            wa.Selection.Range.Style = "MQ_Source";
                                                                                                            wa.Selection.TypeText(optionalParameter(xmlDoc, Date, xmlNode5L10.Attributes.GetNamedItem("doc_id").Value, xmlNode5L10.Attributes.GetNamedItem("para1").Value, xmlNode5L10.Attributes.GetNamedItem("para2").Value, xmlNode5L10.Attributes.GetNamedItem("author").Value, xmlNode5L10.Attributes.GetNamedItem("weight").Value,
                                                                                                            documentBool,
                                                                                                            source,
                                                                                                            timestamp,
                                                                                                            weight,
                                                                                                            author,
                                                                                                            variables,
                                                                                                            list));
                                                                                                            wa.Selection.TypeParagraph();
                                                                                                            Progressbar.Value += 1;
                                                                                                        }

                                                                                                    }
                                                                                                    // Media coding at depth nine.
                                                                                                    if (xmlNode5L10.Attributes.GetNamedItem("type").Value == "3")
                                                                                                    {
                                                                                                        wa.Selection.Range.Style = "MQ_Numbering";
                                                                                                        wa.Selection.TypeText(nr4L10 + ".   ");
                                                                                                        wa.Selection.TypeParagraph();

                                                                                                        // ***** Codesystem NAME-OF-CODE: "XXX" - coding 1-XXX *****

                                                                                                        wa.Selection.Range.Style = "MQ_Standard";

                                                                                                        String Zeichenfolge1 = "<MEDIA>";
                                                                                                        wa.Selection.TypeText(quotes + Zeichenfolge1 + quotes);
                                                                                                        wa.Selection.TypeParagraph();

                                                                                                        wa.Selection.Range.Style = "MQ_Source";
                                                                                                        wa.Selection.TypeText(optionalParameter(xmlDoc, Date, xmlNode5L10.Attributes.GetNamedItem("doc_id").Value, xmlNode5L10.Attributes.GetNamedItem("pos11").Value, xmlNode5L10.Attributes.GetNamedItem("pos21").Value, xmlNode5L10.Attributes.GetNamedItem("author").Value, xmlNode5L10.Attributes.GetNamedItem("weight").Value,
                                                                                                            documentBool,
                                                                                                            source,
                                                                                                            timestamp,
                                                                                                            weight,
                                                                                                            author,
                                                                                                            variables,
                                                                                                            list));
                                                                                                        wa.Selection.TypeParagraph();
                                                                                                        Progressbar.Value += 1;
                                                                                                    }

                                                                                                    nr4L10++;
                                                                                                }
                                                                                            }

                                                                                            nr4L10 = 1;
                                                                                        }
                                                                                    }
                                                                                }
                                                                            }
                                                                        }
                                                                    }
                                                                }
                                                            }
                                                        }
                                                    }
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                            // A forced full collection runs after each depth-two code and its
                            // whole subtree have been written.
                            GC.Collect();
                        }
                    }

                    // One more collection runs before the finished document is saved.
                    GC.Collect();
                    // The output name comes from filenr: with pfadXML C:\out\, the first top-level
                    // code is saved as C:\out\doc1.doc and the second as C:\out\doc2.doc.
                    Object pagepath1 = pfadXML + "doc" + filenr + ".doc";
                    // wdFormatDocument saves in Word's binary .doc format, which matches the
                    // extension in the path above.
                    Object format = WdSaveFormat.wdFormatDocument;
                    oStreamFile.WriteLine("saving CodePage: " + pagepath1);
                    doc_var.SaveAs(pagepath1, format, oMissing, oMissing, addToRecentFiles, oMissing, oMissing, oMissing, oMissing, oMissing, oMissing, oMissing, oMissing, oMissing, oMissing, oMissing);
                    // filenr grows only after a successful save, so after the loop it is one more
                    // than the number of files written.
                    filenr++;
                    // Each file is closed before the next top-level code creates a new document
                    // from the template, so only one report document is open at a time.
                    doc_var.Close();
                    doc_var = null;

                    GC.Collect();
                    oStreamFile.WriteLine("saving CodePage ok");
                }
                // Reached only when every top-level code was written and saved without an
                // exception.
                oStreamFile.WriteLine("finished create pages");
            }
            catch (Exception e)
            {
                // Any exception from the tree walk, such as a missing attribute, a failed parse, a
                // ProgressBar overflow or a Word error, is logged with its message. Files saved
                // earlier stay on disk.
                oStreamFile.WriteLine("create pages error: " + e.Message);
                // -1 signals the failure in place of the file count; the document being built at
                // that moment was never saved.
                filenr = -1;
            }



            // Quitting without saving discards any document still open, which after a failure is
            // the half-built report document.
            wa.Quit(WdSaveOptions.wdDoNotSaveChanges);

            // Dispose releases the NetOffice proxy objects for the Word application once Word has
            // been told to quit.
            wa.Dispose();
            oStreamFile.WriteLine("Rep finish");
            oStreamFile.WriteLine("");
            // The result is either -1 or one more than the number of files written; the earlier
            // returns give -2 and -3.
            return filenr;
        }
    }
}
