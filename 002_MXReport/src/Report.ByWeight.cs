/*
 * Renders the CODESYSTEM tree of an XML export into Word documents through NetOffice automation,
 * one .doc file per child of CODESYSTEM, with each block of codings listed by weight, highest
 * first. Rep_weight_dec first empties a user-chosen Word template of its bookmarked and page
 * content, saves what remains as pfadXML\dot\doc.dot, and checks that the twelve MQ_ styles exist
 * in it. Each child of CODESYSTEM then gets a fresh document made from that saved copy. The method
 * fills it by walking nested CODE elements down nine heading levels and the CODINGS blocks beneath
 * them, writing everything through the one shared Word Selection. Progress and errors go to the
 * caller's log writer, and the integer result is either a failure code or the next unused file
 * number.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Reflection;
using System.Security;
using System.Security.Permissions;
using System.Windows.Forms;
using System.Xml;
using System.IO;
using NetOffice.WordApi;
using NetOffice.WordApi.Enums;

namespace MXReport {
	partial class Report{
		
		/// <summary>
		/// Returns -2 when the template cannot be opened or lacks an MQ_ style, -3 when the XML has
		/// no /MAXQDA/CODESYSTEM element, and -1 when anything throws while the pages are built.
		/// Otherwise it returns filenr, which is one above the number of saved files: two children
		/// of CODESYSTEM give doc1.doc and doc2.doc and a result of 3. pfadXML is joined to file
		/// names without a separator, so it must end in a backslash. xml is the path of the
		/// exported XML file, and its folder anchors all image lookups.
		/// </summary>
		public int Rep_weight_dec(ProgressBar Progressbar, XmlDocument xmlDoc, String Paragraph, String xml, bool documentBool, bool quote, bool source, bool timestamp, bool author, bool weight, bool variables, int ScoreMin, int ScoreMax, String MessageBoxStringPleaseWait, String Codings, List<string> list, string Reportname, string pfadXML, string pathTemplate, StreamWriter oStreamFile ){
			// Each stage writes a marker line to oStreamFile, so the log shows how far a run got
			// before it returned.
			oStreamFile.WriteLine("");
			oStreamFile.WriteLine("Rep start");
	        String quotes = "";
	        // Missing.Value is passed for every optional COM argument that should keep Word's
	        // default, as in the GoTo and SaveAs calls below.
	        Object missing = Missing.Value;
	        // -1 is Word's WdGoToItem value for a bookmark, so each GoTo below jumps to the
	        // bookmark whose name is given as the fourth argument.
	        Object goToBookmark = -1;

	        // Destination of the emptied template, from which every per-code document is later
	        // created. With pfadXML "out\" it becomes "out\dot\doc.dot", which is why the dot
	        // folder is created before the save.
	        Object template = pfadXML + "dot\\doc.dot";
	        // Numbers the saved files doc1.doc, doc2.doc and so on. It doubles as the success
	        // result, unless the final catch sets it to -1.
	        int filenr = 1;
	        Object addToRecentFiles = false;
			
			oStreamFile.WriteLine("Create Word Application");
			// With alerts off, Word raises no prompts during the saves and closes below.
			// CheckLanguage false stops it from detecting the language of the typed text.
			NetOffice.WordApi.Application oWord = new NetOffice.WordApi.Application();
			oWord.DisplayAlerts = WdAlertLevel.wdAlertsNone;
			oWord.CheckLanguage = false;
			oStreamFile.WriteLine("Create Word Application ok");			
			
	        // The output folder and its dot subfolder must both exist before the template copy and
	        // the report files are saved into them. Folders that already exist are left as they
	        // are.
	        if (System.IO.Directory.Exists(pfadXML)) 
			{
				oStreamFile.WriteLine("pfadXML exists");
	        }
	        else
	        {
				oStreamFile.WriteLine("pfadXML create");
	            System.IO.Directory.CreateDirectory(pfadXML);
	        }

	        if (System.IO.Directory.Exists(pfadXML + "dot"))
	        {
				oStreamFile.WriteLine("pfadXML+dot exists");
			}
	        else
	        {
				oStreamFile.WriteLine("pfadXML+dot create");
	            System.IO.Directory.CreateDirectory(pfadXML + "dot");
	        }
		

			oStreamFile.WriteLine("get Codesytsem-tag");
	        // The element is read here, but a null result is only acted on after the template has
	        // been prepared. A broken template therefore reports -2 even when the XML also lacks
	        // the element.
	        XmlNode MainNode = xmlDoc.SelectSingleNode("/MAXQDA/CODESYSTEM");

	        // When quote is set, every text passage and every media placeholder is wrapped in
	        // straight double quotes. Otherwise quotes stays empty and adds nothing.
	        if (quote) 
			{
	            quotes = "\"";
	        }

			
			oStreamFile.WriteLine("Create Word document");
	        Document oDoc = null;

	        // Code access security check: a permission set holding only write access to
	        // pathTemplate must be a subset of the current AppDomain's grant. If it is not, the
	        // template is rejected without Word being asked to open it.
	        PermissionSet ps = new PermissionSet(PermissionState.None);
			
			FileIOPermission writePermission = new FileIOPermission(FileIOPermissionAccess.Write, pathTemplate);
	        ps.AddPermission(writePermission);
			
	        if (ps.IsSubsetOf(AppDomain.CurrentDomain.PermissionSet)) {
				try {
					// Documents.Add opens a new document based on the chosen template and makes it
					// active, so oWord.Selection now points into it.
					oDoc = oWord.Documents.Add(pathTemplate);
				}
				catch {
					// Any failure from Word while opening the template shows its path to the user,
					// shuts Word down and returns -2.
					string errorText = "Can't open Word template. Please choose another one. \n\n" + pathTemplate; 
					System.Windows.Forms.MessageBox.Show(errorText);
					oStreamFile.WriteLine("no Permission for Template Path_");
					oWord.Quit(WdSaveOptions.wdDoNotSaveChanges);
					oWord.Dispose();
					return -2;
				}
				
	        }
	        else {
				// Same message and -2 result as a Word failure. The log line lacks the trailing
				// underscore, so the two causes can be told apart in the log.
				string errorText = "Can't open Word template. Please choose another one. \n\n" + pathTemplate;
				System.Windows.Forms.MessageBox.Show(errorText);
	            oStreamFile.WriteLine("no Permission for Template Path");
				oWord.Quit(WdSaveOptions.wdDoNotSaveChanges);
				oWord.Dispose();
				return -2;
	        }
			
			
			// Covers Documents.Add returning no document; the result is the same -2 as for the
			// template failures above.
			if(oDoc == null){
				return -2;
			}


			// Each named bookmark's range is jumped to and deleted in its own try block, because
			// GoTo throws when the template lacks that bookmark. A missing bookmark is simply
			// skipped and the remaining deletions still run.
			try
			{
				oWord.Selection.Range.GoTo(goToBookmark, missing, missing, "Date").Delete();
			}
			catch
			{}	
			
			try
			{
				oWord.Selection.Range.GoTo(goToBookmark, missing, missing, "Title").Delete();
			}
			catch
			{}	
			
			try
			{
				oWord.Selection.Range.GoTo(goToBookmark, missing, missing, "Subtitle").Delete();
			}
			catch
			{}	
			
			try
			{
				oWord.Selection.Range.GoTo(goToBookmark, missing, missing, "Image1").Delete();
			}
			catch
			{}	
			
			try
			{
				oWord.Selection.Range.GoTo(goToBookmark, missing, missing, "Image2").Delete();
			}
			catch
			{}	
			
			try
			{
				oWord.Selection.Range.GoTo(goToBookmark, missing, missing, "ContentTable").Delete();
			}
			catch
			{}	
			
			try
			{
				oWord.Selection.Range.GoTo(goToBookmark, missing, missing, "DocumentList").Delete();
			}
			catch
			{}	
			
			try
			{
				oWord.Selection.Range.GoTo(goToBookmark, missing, missing, "Documents").Delete();
			}
			catch
			{}	
			
			try
			{
				oWord.Selection.Range.GoTo(goToBookmark, missing, missing, "Table").Delete();
			}
			catch
			{}	

			try
			{
				oWord.Selection.Range.GoTo(goToBookmark, missing, missing, "Codings").Delete();
			}
			catch
			{}	
			
			
			oStreamFile.WriteLine("deleting template ranges ok");

			

	        // \Page is Word's predefined bookmark for the page that holds the selection. Deleting
	        // it once per counted page empties the template body page by page, so a three-page
	        // template gets three deletions. The page count is taken once, before any deletion.
	        int pages = oDoc.ComputeStatistics(WdStatistic.wdStatisticPages, missing);
	        for (int i = 0; i < pages; i++) {
	            oWord.Selection.Range.GoTo(goToBookmark, missing, missing, @"\Page").Delete();
	        }
	        

			oStreamFile.WriteLine("saving new template path");
			// The emptied document is saved over pfadXML\dot\doc.dot. From here on this file, not
			// pathTemplate, is the base of every report document, so each one starts with the
			// template's styles and none of its removed content.
			oDoc.SaveAs(template, missing, missing, missing, addToRecentFiles, missing, missing, missing, missing, missing, missing, missing, missing, missing, missing, missing);
			oStreamFile.WriteLine("saving new template path ok");

	        try {

				oStreamFile.WriteLine("get all fonts");
				
				// Assigning each MQ_ style in turn is a probe. Word throws on a style name the
				// document does not define, and the catch below turns that into -2. All twelve
				// styles are used later, so a missing one would otherwise fail halfway through
				// writing.
				oWord.Selection.Range.Style = "MQ_Header1";
				oWord.Selection.Range.Style = "MQ_Header2";
				oWord.Selection.Range.Style = "MQ_Header3";
				oWord.Selection.Range.Style = "MQ_Header4";
				oWord.Selection.Range.Style = "MQ_Header5";
				oWord.Selection.Range.Style = "MQ_Header6";
				oWord.Selection.Range.Style = "MQ_Header7";
				oWord.Selection.Range.Style = "MQ_Header8";
				oWord.Selection.Range.Style = "MQ_Header9";
				oWord.Selection.Range.Style = "MQ_Numbering";
				oWord.Selection.Range.Style = "MQ_Standard";
				oWord.Selection.Range.Style = "MQ_Source";
	        }
	        catch {
				oStreamFile.WriteLine("get all fonts error");
				oWord.Quit(WdSaveOptions.wdDoNotSaveChanges);
				oWord.Dispose();
				return -2;
	        }
			
			
			oStreamFile.WriteLine("get all fonts ok");

	        try {
	            // The preparation document is closed here because it is already saved. Each child
	            // of CODESYSTEM below opens its own document from the saved copy.
	            oDoc.Close();
	            oDoc = null;

	            // Without a CODESYSTEM element there is nothing to report, so Word is shut down
	            // and -3 is returned.
	            if (MainNode == null) {
	                oWord.Quit(WdSaveOptions.wdDoNotSaveChanges);
	                oWord.Dispose();
	                return -3;
	            }

	            //Codesystem Tag wird bestimmt
				oStreamFile.WriteLine("get CODESYSTEM -tag");
				
	            // The same XPath is selected again and yields the node that was already checked
	            // for null above.
	            MainNode = xmlDoc.SelectSingleNode("/MAXQDA/CODESYSTEM");

	            // Each direct child of CODESYSTEM becomes one output file. Every child needs a
	            // numeric id attribute and a name attribute. A missing attribute or a non-numeric
	            // id throws, ends the loop in the catch at the bottom and gives -1, while files
	            // saved earlier stay in place.
	            foreach (XmlNode Node in MainNode.ChildNodes){
					
					// Creating the new document moves the shared Selection into it. Every
					// TypeText, style and picture call from here until this document is saved
					// writes into this file.
					Document oDocCode = oWord.Documents.Add(template);
					
					// Ids above 900000000 get a picture before the heading. The PNG named after
					// the id is looked up beside the XML file, and a space then separates it from
					// the name. The space is typed even when the image file is absent.
					if (System.Convert.ToInt32(Node.Attributes["id"].Value) > 900000000) {
						oWord.Selection.Range.Style = "MQ_Header1";
						// The folder of xml is everything up to and including its last backslash.
						// For example, xml proj\export.xml with id 900000005 gives
						// proj\Img\emocodes\900000005.png. An xml path with no backslash gives
						// index 0 and a path relative to the working folder.
						String path1 = xml.Substring(0, xml.LastIndexOf(@"\") + 1) + "Img\\emocodes\\" + Node.Attributes["id"].Value + ".png";
						if (File.Exists(path1)) {
							oWord.Selection.InlineShapes.AddPicture(path1, false, true);
						}
						oWord.Selection.TypeText(" ");
					}
					// The heading style is set again after the picture and space, so the code name
					// is typed as an MQ_Header1 paragraph, which TypeParagraph then ends.
					oWord.Selection.Range.Style = "MQ_Header1";
					oWord.Selection.TypeText(Node.Attributes["name"].Value);
					oWord.Selection.TypeParagraph();
					
					// A code's children are handled by element name. CODINGS blocks list the
					// code's own segments, and CODE elements become subheadings one level down;
					// any other name is ignored. The list is created for every child but only
					// filled for CODINGS.
					foreach(XmlNode node in Node.ChildNodes){
						List<CodingSort> all_codings = new List<CodingSort>();

						if(node.Name == "CODINGS"){
							// Item numbers restart at 1 in each CODINGS block, so two blocks under
							// the same code are numbered independently.
							Int32 ii0 = 1;
							
							//sortieren der Codings nach Score
							//erstellen der Liste: ID + Score
							foreach(XmlNode code in node.ChildNodes){
								// One CodingSort per coding records its id and its weight text. An
								// empty weight is stored as "0" so the sort can convert it.
								CodingSort temp = new CodingSort();
								temp.id=code.Attributes["id"].Value;
								temp.score=code.Attributes["weight"].Value == "" ? "0" : code.Attributes["weight"].Value;
								all_codings.Add(temp);
							}
							
							//Listensortierung
							bool sorted;
							// Bubble sort by weight, highest first, repeating full passes until
							// one pass makes no swap. It swaps only on a strict less-than, so
							// equal weights keep their XML order. For example, weights 2, 5,
							// empty, 5 become 5, 5, 2, 0, with the earlier 5 first. A weight that
							// is not an integer makes Convert.ToInt32 throw, which ends the whole
							// run with -1.
							do{
								sorted= true;
								for(int i=0;i<all_codings.Count-1;i++){
									if(System.Convert.ToInt32(all_codings[i].score)<System.Convert.ToInt32(all_codings[i+1].score)){
										CodingSort s = all_codings[i];
										all_codings[i]=all_codings[i+1];
										all_codings[i+1]=s;
										sorted=false;
									}
								}
							}while(!sorted);
							
							// For each entry in sorted order, the block is scanned again for the
							// coding with that id. Output therefore follows weight order while
							// each coding's data is read from its XML node. Ids must be unique
							// within a block, because an id used twice matches both codings for
							// each of its two entries.
							for(int i = 0; i < all_codings.Count; i++){
								foreach(XmlNode sample in node.ChildNodes){
									if(all_codings[i].id==sample.Attributes["id"].Value){
										
										// The weight is parsed again from the node itself, with
										// empty counting as 0, so it can be tested against the
										// requested range.
										int codingWeight;
										if(sample.Attributes["weight"].Value == ""){
											codingWeight = 0;
										}else{
											codingWeight = Int32.Parse(sample.Attributes["weight"].Value);
										}
										
										// Both bounds are inclusive: with ScoreMin 0 and ScoreMax
										// 100, weights 0 and 100 are written and 101 is skipped. A
										// coding with an empty weight takes part as 0.
										if(ScoreMin<=codingWeight && codingWeight<=ScoreMax){
											
											// A non-empty date must be exactly 14 digits, in year,
											// month, day, hour, minute, second order, or
											// ParseExact throws. It is then shown with the current
											// culture's short date and short time, joined by two
											// spaces. An empty date stays empty and is passed on
											// as it is.
											String dateString = sample.Attributes["date"].Value;
											if(dateString != ""){
												DateTime enteredDate = DateTime.ParseExact(dateString, "yyyyMMddHHmmss", System.Globalization.CultureInfo.InvariantCulture);
												dateString = enteredDate.ToShortDateString() + "  " + enteredDate.ToShortTimeString();
											}
											
											// Type 1 is a text segment. It is written as a
											// numbering paragraph "n.   ", then the trimmed text
											// in MQ_Standard with the optional quotes, then a
											// source line in MQ_Source. Each style is set on the
											// selection before its text is typed, so the new
											// paragraph takes that style.
											if (sample.Attributes["type"].Value == "1") {
												oWord.Selection.Range.Style = "MQ_Numbering";
												oWord.Selection.TypeText(ii0 + ".   ");
												oWord.Selection.TypeParagraph();
												oWord.Selection.Range.Style = "MQ_Standard";
												// Leading and trailing whitespace is removed from
												// the segment text, so the optional quotes sit
												// directly against it.
												String paragraphText = sample.InnerText.TrimEnd();
												paragraphText = paragraphText.TrimStart();
												oWord.Selection.TypeText(quotes + paragraphText + quotes);
												oWord.Selection.TypeParagraph();
												oWord.Selection.Range.Style = "MQ_Source";
												// The source line comes from optionalParameter,
												// which receives the display flags, the formatted
												// date, the document id, the author, the raw weight,
												// and para1 and para2 as the segment's position.
												oWord.Selection.TypeText(optionalParameter(xmlDoc, dateString, sample.Attributes["doc_id"].Value, sample.Attributes["para1"].Value, sample.Attributes["para2"].Value, sample.Attributes["author"].Value, sample.Attributes["weight"].Value, documentBool, source, timestamp, weight, author, variables, list));
												oWord.Selection.TypeParagraph();
												// One progress step is taken per written entry. A
												// WinForms ProgressBar throws when Value would
												// exceed Maximum, so the caller must size the bar
												// for every entry that can be written, or the run
												// ends with -1.
												Progressbar.Value = Progressbar.Value + 1;
											}

											if(sample.Attributes["type"].Value == "0")
											{
												// Type 0 is an image. The first two characters of
												// the element text are dropped and the rest is
												// appended to the folder of xml, so text abImg\p.png
												// with xml proj\e.xml gives proj\Img\p.png. Text
												// shorter than two characters makes Substring throw.
												String path1 = xml.Substring(0, xml.LastIndexOf(@"\") + 1) + sample.InnerText.Substring(2);
												// If the image file is absent, nothing is written
												// for this coding and no progress step is taken.
												if (File.Exists(path1)) {
													oWord.Selection.Range.Style = "MQ_Numbering";
													oWord.Selection.TypeText(ii0 + ".   ");
													oWord.Selection.TypeParagraph();
													oWord.Selection.Range.Style = "MQ_Standard";
													// The paragraph that receives the picture is centred
													// before the picture is inserted at the selection.
													oWord.Selection.Range.ParagraphFormat.Alignment = WdParagraphAlignment.wdAlignParagraphCenter;
													oWord.Selection.InlineShapes.AddPicture(path1, false, true);
													oWord.Selection.TypeParagraph();
													oWord.Selection.Range.Style = "MQ_Source";
													oWord.Selection.TypeText(optionalParameter(xmlDoc, dateString, sample.Attributes["doc_id"].Value, sample.Attributes["para1"].Value, sample.Attributes["para2"].Value, sample.Attributes["author"].Value, sample.Attributes["weight"].Value, documentBool, source, timestamp, weight, author, variables, list));
													oWord.Selection.TypeParagraph();
													Progressbar.Value = Progressbar.Value + 1;
												}
											}
											
											// Type 3 stands for a media segment. The literal
											// <MEDIA> is written in place of content, and its
											// source line uses pos11 and pos21 where text and
											// image segments use para1 and para2.
											if(sample.Attributes["type"].Value == "3")
											{
												oWord.Selection.Range.Style = "MQ_Numbering";
												oWord.Selection.TypeText(ii0 + ".   ");
												oWord.Selection.TypeParagraph();
												oWord.Selection.Range.Style = "MQ_Standard";
												String runde = "<MEDIA>";
												oWord.Selection.TypeText(quotes + runde + quotes);
												oWord.Selection.TypeParagraph();
												oWord.Selection.Range.Style = "MQ_Source";
												oWord.Selection.TypeText(optionalParameter(xmlDoc, dateString, sample.Attributes["doc_id"].Value, sample.Attributes["pos11"].Value, sample.Attributes["pos21"].Value, sample.Attributes["author"].Value, sample.Attributes["weight"].Value, documentBool, source, timestamp, weight, author, variables, list));
												oWord.Selection.TypeParagraph();
												Progressbar.Value = Progressbar.Value + 1;
											}
											// The number advances for every coding inside the
											// weight range, even when nothing was written, such as
											// a type 0 whose file is absent or a type other than
											// 0, 1 or 3. The visible numbering can then skip
											// values.
											ii0++;
										}
									}
								}
							}
						}

						// A CODE child is a second-level subcode. It gets the same optional id
						// picture and an MQ_Header2 heading, and its own children are then handled
						// as at the first level.
						if (node.Name == "CODE"){
							
							// The id rule is the same as for top-level codes: only ids above
							// 900000000 look for a PNG, and the id must convert to an int or the
							// run ends with -1.
							if (System.Convert.ToInt32(node.Attributes["id"].Value) > 900000000) {
								oWord.Selection.Range.Style = "MQ_Header2";
								String path1 = xml.Substring(0, xml.LastIndexOf(@"\") + 1) + "Img\\emocodes\\" + node.Attributes["id"].Value + ".png";
								if (File.Exists(path1)) {
									oWord.Selection.InlineShapes.AddPicture(path1, false, true);
								}
								oWord.Selection.TypeText(" ");
							}	
							oWord.Selection.Range.Style = "MQ_Header2";
							oWord.Selection.TypeText(node.Attributes["name"].Value);
							oWord.Selection.TypeParagraph();
							
							// Loops over a second-level code's children, again separating CODINGS
							// blocks from deeper CODE elements.
							foreach (XmlNode codings in node.ChildNodes) {
								List<CodingSort> all_codings1 = new List<CodingSort>();
								
								if(codings.Name == "CODINGS"){
									// ii numbers the codings of this second-level block and starts
									// again at 1 in each block.
									Int32 ii = 1;
									
									//erstellen der Liste: ID + Score
									foreach(XmlNode code in codings.ChildNodes){
										CodingSort temp = new CodingSort();
										temp.id=code.Attributes["id"].Value;
										temp.score=code.Attributes["weight"].Value == "" ? "0" : code.Attributes["weight"].Value;
										all_codings1.Add(temp);
									}
									
									//Listensortierung
									bool sorted;
									// Same descending bubble sort as at the first level, stable
									// for equal weights. With n codings it makes at most n passes,
									// the last of them without swaps.
									do{
										sorted= true;
										for(int i=0;i<all_codings1.Count-1;i++){
											if(System.Convert.ToInt32(all_codings1[i].score)<System.Convert.ToInt32(all_codings1[i+1].score)){
												CodingSort s = all_codings1[i];
												all_codings1[i]=all_codings1[i+1];
												all_codings1[i+1]=s;
												sorted=false;
											}
										}
									}while(!sorted);
									
									// Sorted output for second-level codings works like the first
									// level: id lookup, inclusive range test, then the type 1, 0
									// or 3 layout. Only the counter variable differs.
									for(int i = 0; i < all_codings1.Count; i++){
										foreach(XmlNode sample in codings.ChildNodes){
											if(all_codings1[i].id==sample.Attributes["id"].Value){
									
												int codingWeight;
												if(sample.Attributes["weight"].Value == ""){
													codingWeight = 0;
												}else{
													codingWeight = Int32.Parse(sample.Attributes["weight"].Value);
												}
										
												if(ScoreMin<=codingWeight && codingWeight<=ScoreMax){
											
													String dateString = sample.Attributes["date"].Value;
													if(dateString != ""){
														// Parsing uses the invariant culture, so the stored
														// stamp reads the same on any machine. Only the
														// displayed date and time follow the current
														// culture's short patterns.
														DateTime enteredDate = DateTime.ParseExact(dateString, "yyyyMMddHHmmss", System.Globalization.CultureInfo.InvariantCulture);
														dateString = enteredDate.ToShortDateString() + "  " + enteredDate.ToShortTimeString();
													}
			
													if (sample.Attributes["type"].Value == "1") {
														oWord.Selection.Range.Style = "MQ_Numbering";
														oWord.Selection.TypeText(ii + ".   ");
														oWord.Selection.TypeParagraph();
														oWord.Selection.Range.Style = "MQ_Standard";
														String paragraphText = sample.InnerText.TrimEnd();
														paragraphText = paragraphText.TrimStart();
														oWord.Selection.TypeText(quotes + paragraphText + quotes);
														oWord.Selection.TypeParagraph();
														oWord.Selection.Range.Style = "MQ_Source";
														oWord.Selection.TypeText(optionalParameter(xmlDoc, dateString, sample.Attributes["doc_id"].Value, sample.Attributes["para1"].Value, sample.Attributes["para2"].Value, sample.Attributes["author"].Value, sample.Attributes["weight"].Value, documentBool, source, timestamp, weight, author, variables, list));
														oWord.Selection.TypeParagraph();
														Progressbar.Value = Progressbar.Value + 1;
													}

													if(sample.Attributes["type"].Value == "0")
													{
														// The image path is built exactly as at the first
														// level, relative to the folder of xml after
														// dropping two leading characters from the element
														// text.
														String path1 = xml.Substring(0, xml.LastIndexOf(@"\") + 1) + sample.InnerText.Substring(2);
														if (File.Exists(path1)) {
															oWord.Selection.Range.Style = "MQ_Numbering";
															oWord.Selection.TypeText(ii + ".   ");
															oWord.Selection.TypeParagraph();
															oWord.Selection.Range.Style = "MQ_Standard";
															oWord.Selection.Range.ParagraphFormat.Alignment = WdParagraphAlignment.wdAlignParagraphCenter;
															oWord.Selection.InlineShapes.AddPicture(path1, false, true);
															oWord.Selection.TypeParagraph();
															oWord.Selection.Range.Style = "MQ_Source";
															oWord.Selection.TypeText(optionalParameter(xmlDoc, dateString, sample.Attributes["doc_id"].Value, sample.Attributes["para1"].Value, sample.Attributes["para2"].Value, sample.Attributes["author"].Value, sample.Attributes["weight"].Value, documentBool, source, timestamp, weight, author, variables, list));
															oWord.Selection.TypeParagraph();
															Progressbar.Value = Progressbar.Value + 1;
														}
													}
											
													if(sample.Attributes["type"].Value == "3")
													{
														oWord.Selection.Range.Style = "MQ_Numbering";
														oWord.Selection.TypeText(ii + ".   ");
														oWord.Selection.TypeParagraph();
														oWord.Selection.Range.Style = "MQ_Standard";
														String runde = "<MEDIA>";
														oWord.Selection.TypeText(quotes + runde + quotes);
														oWord.Selection.TypeParagraph();
														oWord.Selection.Range.Style = "MQ_Source";
														// Media entries pass pos11 and pos21 as the position
														// pair, in the same argument slots that text and
														// image entries fill with para1 and para2.
														oWord.Selection.TypeText(optionalParameter(xmlDoc, dateString, sample.Attributes["doc_id"].Value, sample.Attributes["pos11"].Value, sample.Attributes["pos21"].Value, sample.Attributes["author"].Value, sample.Attributes["weight"].Value, documentBool, source, timestamp, weight, author, variables, list));
														oWord.Selection.TypeParagraph();
														Progressbar.Value = Progressbar.Value + 1;
													}
													// The counter moves on for every in-range coding at
													// this level too, including those that produced no
													// output.
													ii++;
												}
											}
										}
									}
								}

								// Third level: a CODE inside a second-level code gets an
								// MQ_Header3 heading. The same block structure repeats below, and
								// each deeper level uses the next header style.
								if (codings.Name == "CODE"){
									
									if (System.Convert.ToInt32(codings.Attributes["id"].Value) > 900000000) {
										oWord.Selection.Range.Style = "MQ_Header3";
										String path1 = xml.Substring(0, xml.LastIndexOf(@"\") + 1) + "Img\\emocodes\\" + codings.Attributes["id"].Value + ".png";
										if (File.Exists(path1)) {
											oWord.Selection.InlineShapes.AddPicture(path1, false, true);
										}
										oWord.Selection.TypeText(" ");
									}	
									oWord.Selection.Range.Style = "MQ_Header3";
									oWord.Selection.TypeText(codings.Attributes["name"].Value);
									oWord.Selection.TypeParagraph();
								
									// Third-level children; CODINGS blocks here are numbered with
									// ii1.
									foreach(XmlNode codings1 in codings.ChildNodes){
										List<CodingSort> all_codings2 = new List<CodingSort>();
										if(codings1.Name == "CODINGS"){
											Int32 ii1 = 1;
											//erstellen der Liste: ID + Score
											foreach(XmlNode code in codings1.ChildNodes){
												CodingSort temp = new CodingSort();
												temp.id=code.Attributes["id"].Value;
												temp.score=code.Attributes["weight"].Value == "" ? "0" : code.Attributes["weight"].Value;
												all_codings2.Add(temp);
											}
											
											//Listensortierung
											bool sorted;
											// Weight sort for third-level codings. For example,
											// weights 1 and -3 stay as 1, -3 because -3 is lower,
											// and empty weights rank as 0, above negative ones.
											do{
												sorted= true;
												for(int i=0;i<all_codings2.Count-1;i++){
													if(System.Convert.ToInt32(all_codings2[i].score)<System.Convert.ToInt32(all_codings2[i+1].score)){
														CodingSort s = all_codings2[i];
														all_codings2[i]=all_codings2[i+1];
														all_codings2[i+1]=s;
														sorted=false;
													}
												}
											}while(!sorted);
											
											for(int i = 0; i < all_codings2.Count; i++){
												foreach(XmlNode sample in codings1.ChildNodes){
													// Id comparison is plain string equality, so ids
													// must match exactly, including case and any padding
													// in the attribute text.
													if(all_codings2[i].id==sample.Attributes["id"].Value){
											
														int codingWeight;
														if(sample.Attributes["weight"].Value == ""){
															codingWeight = 0;
														}else{
															codingWeight = Int32.Parse(sample.Attributes["weight"].Value);
														}
												
														// The range filter for third-level codings is
														// inclusive at both ends. When ScoreMin exceeds
														// ScoreMax, no coding passes, but the headings above
														// are still written.
														if(ScoreMin<=codingWeight && codingWeight<=ScoreMax){
													
															String dateString = sample.Attributes["date"].Value;
															if(dateString != ""){
																DateTime enteredDate = DateTime.ParseExact(dateString, "yyyyMMddHHmmss", System.Globalization.CultureInfo.InvariantCulture);
																dateString = enteredDate.ToShortDateString() + "  " + enteredDate.ToShortTimeString();
															}
					
															if (sample.Attributes["type"].Value == "1") {
																oWord.Selection.Range.Style = "MQ_Numbering";
																oWord.Selection.TypeText(ii1 + ".   ");
																oWord.Selection.TypeParagraph();
																oWord.Selection.Range.Style = "MQ_Standard";
																String paragraphText = sample.InnerText.TrimEnd();
																paragraphText = paragraphText.TrimStart();
																oWord.Selection.TypeText(quotes + paragraphText + quotes);
																oWord.Selection.TypeParagraph();
																oWord.Selection.Range.Style = "MQ_Source";
																oWord.Selection.TypeText(optionalParameter(xmlDoc, dateString, sample.Attributes["doc_id"].Value, sample.Attributes["para1"].Value, sample.Attributes["para2"].Value, sample.Attributes["author"].Value, sample.Attributes["weight"].Value, documentBool, source, timestamp, weight, author, variables, list));
																oWord.Selection.TypeParagraph();
																Progressbar.Value = Progressbar.Value + 1;
															}

															if(sample.Attributes["type"].Value == "0")
															{
																// The image path is again the folder of xml plus the
																// element text without its first two characters. The
																// entry appears only if that file exists.
																String path1 = xml.Substring(0, xml.LastIndexOf(@"\") + 1) + sample.InnerText.Substring(2);
																if (File.Exists(path1)) {
																	oWord.Selection.Range.Style = "MQ_Numbering";
																	oWord.Selection.TypeText(ii1 + ".   ");
																	oWord.Selection.TypeParagraph();
																	oWord.Selection.Range.Style = "MQ_Standard";
																	oWord.Selection.Range.ParagraphFormat.Alignment = WdParagraphAlignment.wdAlignParagraphCenter;
																	oWord.Selection.InlineShapes.AddPicture(path1, false, true);
																	oWord.Selection.TypeParagraph();
																	oWord.Selection.Range.Style = "MQ_Source";
																	oWord.Selection.TypeText(optionalParameter(xmlDoc, dateString, sample.Attributes["doc_id"].Value, sample.Attributes["para1"].Value, sample.Attributes["para2"].Value, sample.Attributes["author"].Value, sample.Attributes["weight"].Value, documentBool, source, timestamp, weight, author, variables, list));
																	oWord.Selection.TypeParagraph();
																	Progressbar.Value = Progressbar.Value + 1;
																}
															}
													
															// The media placeholder for third-level codings uses
															// the pos11 and pos21 attributes, which must exist
															// on the node or the attribute lookup throws.
															if(sample.Attributes["type"].Value == "3")
															{
																oWord.Selection.Range.Style = "MQ_Numbering";
																oWord.Selection.TypeText(ii1 + ".   ");
																oWord.Selection.TypeParagraph();
																oWord.Selection.Range.Style = "MQ_Standard";
																String runde = "<MEDIA>";
																oWord.Selection.TypeText(quotes + runde + quotes);
																oWord.Selection.TypeParagraph();
																oWord.Selection.Range.Style = "MQ_Source";
																oWord.Selection.TypeText(optionalParameter(xmlDoc, dateString, sample.Attributes["doc_id"].Value, sample.Attributes["pos11"].Value, sample.Attributes["pos21"].Value, sample.Attributes["author"].Value, sample.Attributes["weight"].Value, documentBool, source, timestamp, weight, author, variables, list));
																oWord.Selection.TypeParagraph();
																Progressbar.Value = Progressbar.Value + 1;
															}
															// ii1 advances once per coding that passed the
															// weight filter, whatever its type.
															ii1++;
														}
													}
												}
											}
										}

										// Fourth level: a CODE child here is written with
										// MQ_Header4, after the optional id picture.
										if (codings1.Name == "CODE"){
											
											// An id outside the int range makes Convert.ToInt32
											// throw an OverflowException, which ends the run with
											// -1 like any other error in the loop.
											if (System.Convert.ToInt32(codings1.Attributes["id"].Value) > 900000000) {
												oWord.Selection.Range.Style = "MQ_Header4";
												String path1 = xml.Substring(0, xml.LastIndexOf(@"\") + 1) + "Img\\emocodes\\" + codings1.Attributes["id"].Value + ".png";
												if (File.Exists(path1)) {
													oWord.Selection.InlineShapes.AddPicture(path1, false, true);
												}
												oWord.Selection.TypeText(" ");
											}	
											oWord.Selection.Range.Style = "MQ_Header4";
											oWord.Selection.TypeText(codings1.Attributes["name"].Value);
											oWord.Selection.TypeParagraph();
										
											foreach(XmlNode codings2 in codings1.ChildNodes){
												List<CodingSort> all_codings3 = new List<CodingSort>();
												if(codings2.Name == "CODINGS"){
													// ii2 numbers fourth-level codings and restarts at 1
													// for each CODINGS block.
													Int32 ii2 = 1;
													//erstellen der Liste: ID + Score
													foreach(XmlNode code in codings2.ChildNodes){
														CodingSort temp = new CodingSort();
														temp.id=code.Attributes["id"].Value;
														temp.score=code.Attributes["weight"].Value == "" ? "0" : code.Attributes["weight"].Value;
														all_codings3.Add(temp);
													}
													
													//Listensortierung
													bool sorted;
													do{
														sorted= true;
														for(int i=0;i<all_codings3.Count-1;i++){
															// Equal weights are never swapped, so codings with
															// the same weight appear in the order they have in
															// the XML.
															if(System.Convert.ToInt32(all_codings3[i].score)<System.Convert.ToInt32(all_codings3[i+1].score)){
																CodingSort s = all_codings3[i];
																all_codings3[i]=all_codings3[i+1];
																all_codings3[i+1]=s;
																sorted=false;
															}
														}
													}while(!sorted);
													
													for(int i = 0; i < all_codings3.Count; i++){
														foreach(XmlNode sample in codings2.ChildNodes){
															// Each sorted entry causes a full scan of the block,
															// so a block of n codings takes n times n
															// comparisons. The output is identical to a direct
															// walk in sorted order as long as ids are unique.
															if(all_codings3[i].id==sample.Attributes["id"].Value){
													
																int codingWeight;
																if(sample.Attributes["weight"].Value == ""){
																	codingWeight = 0;
																}else{
																	codingWeight = Int32.Parse(sample.Attributes["weight"].Value);
																}
														
																// For example, with ScoreMin and ScoreMax both 50,
																// only codings weighted exactly 50 are written, and
																// the counter advances only for them.
																if(ScoreMin<=codingWeight && codingWeight<=ScoreMax){
															
																	String dateString = sample.Attributes["date"].Value;
																	if(dateString != ""){
																		// Dates at this depth are formatted the same way. A
																		// malformed stamp throws and stops all remaining
																		// output for this run.
																		DateTime enteredDate = DateTime.ParseExact(dateString, "yyyyMMddHHmmss", System.Globalization.CultureInfo.InvariantCulture);
																		dateString = enteredDate.ToShortDateString() + "  " + enteredDate.ToShortTimeString();
																	}
							
																	if (sample.Attributes["type"].Value == "1") {
																		oWord.Selection.Range.Style = "MQ_Numbering";
																		oWord.Selection.TypeText(ii2 + ".   ");
																		oWord.Selection.TypeParagraph();
																		oWord.Selection.Range.Style = "MQ_Standard";
																		String paragraphText = sample.InnerText.TrimEnd();
																		paragraphText = paragraphText.TrimStart();
																		oWord.Selection.TypeText(quotes + paragraphText + quotes);
																		oWord.Selection.TypeParagraph();
																		oWord.Selection.Range.Style = "MQ_Source";
																		oWord.Selection.TypeText(optionalParameter(xmlDoc, dateString, sample.Attributes["doc_id"].Value, sample.Attributes["para1"].Value, sample.Attributes["para2"].Value, sample.Attributes["author"].Value, sample.Attributes["weight"].Value, documentBool, source, timestamp, weight, author, variables, list));
																		oWord.Selection.TypeParagraph();
																		Progressbar.Value = Progressbar.Value + 1;
																	}

																	if(sample.Attributes["type"].Value == "0")
																	{
																		// An image element whose file is missing leaves no
																		// numbering paragraph, no picture and no source
																		// line, but its number is still consumed.
																		String path1 = xml.Substring(0, xml.LastIndexOf(@"\") + 1) + sample.InnerText.Substring(2);
																		if (File.Exists(path1)) {
																			oWord.Selection.Range.Style = "MQ_Numbering";
																			oWord.Selection.TypeText(ii2 + ".   ");
																			oWord.Selection.TypeParagraph();
																			oWord.Selection.Range.Style = "MQ_Standard";
																			oWord.Selection.Range.ParagraphFormat.Alignment = WdParagraphAlignment.wdAlignParagraphCenter;
																			oWord.Selection.InlineShapes.AddPicture(path1, false, true);
																			oWord.Selection.TypeParagraph();
																			oWord.Selection.Range.Style = "MQ_Source";
																			oWord.Selection.TypeText(optionalParameter(xmlDoc, dateString, sample.Attributes["doc_id"].Value, sample.Attributes["para1"].Value, sample.Attributes["para2"].Value, sample.Attributes["author"].Value, sample.Attributes["weight"].Value, documentBool, source, timestamp, weight, author, variables, list));
																			oWord.Selection.TypeParagraph();
																			Progressbar.Value = Progressbar.Value + 1;
																		}
																	}
															
																	// Type 3 writes <MEDIA> in MQ_Standard between the
																	// numbering paragraph and the MQ_Source line, with
																	// the optional quotes around it.
																	if(sample.Attributes["type"].Value == "3")
																	{
																		oWord.Selection.Range.Style = "MQ_Numbering";
																		oWord.Selection.TypeText(ii2 + ".   ");
																		oWord.Selection.TypeParagraph();
																		oWord.Selection.Range.Style = "MQ_Standard";
																		String runde = "<MEDIA>";
																		oWord.Selection.TypeText(quotes + runde + quotes);
																		oWord.Selection.TypeParagraph();
																		oWord.Selection.Range.Style = "MQ_Source";
																		oWord.Selection.TypeText(optionalParameter(xmlDoc, dateString, sample.Attributes["doc_id"].Value, sample.Attributes["pos11"].Value, sample.Attributes["pos21"].Value, sample.Attributes["author"].Value, sample.Attributes["weight"].Value, documentBool, source, timestamp, weight, author, variables, list));
																		oWord.Selection.TypeParagraph();
																		Progressbar.Value = Progressbar.Value + 1;
																	}
																	ii2++;
																}
															}
														}
													}
												}

												// Fifth level, written with MQ_Header5, with the
												// same optional id picture before the name.
												if (codings2.Name == "CODE"){
													
													if (System.Convert.ToInt32(codings2.Attributes["id"].Value) > 900000000) {
														oWord.Selection.Range.Style = "MQ_Header5";
														String path1 = xml.Substring(0, xml.LastIndexOf(@"\") + 1) + "Img\\emocodes\\" + codings2.Attributes["id"].Value + ".png";
														if (File.Exists(path1)) {
															oWord.Selection.InlineShapes.AddPicture(path1, false, true);
														}
														oWord.Selection.TypeText(" ");
													}	
													oWord.Selection.Range.Style = "MQ_Header5";
													oWord.Selection.TypeText(codings2.Attributes["name"].Value);
													oWord.Selection.TypeParagraph();
													
													foreach(XmlNode codings3 in codings2.ChildNodes){
														List<CodingSort> all_codings4 = new List<CodingSort>();
														if(codings3.Name == "CODINGS"){
															// ii3 numbers the fifth-level codings of one block.
															Int32 ii3 = 1;
															//erstellen der Liste: ID + Score
															foreach(XmlNode code in codings3.ChildNodes){
																CodingSort temp = new CodingSort();
																temp.id=code.Attributes["id"].Value;
																temp.score=code.Attributes["weight"].Value == "" ? "0" : code.Attributes["weight"].Value;
																all_codings4.Add(temp);
															}
															
															//Listensortierung
															bool sorted;
															// The fifth-level sort uses the same descending,
															// stable bubble sort as all other levels.
															do{
																sorted= true;
																for(int i=0;i<all_codings4.Count-1;i++){
																	if(System.Convert.ToInt32(all_codings4[i].score)<System.Convert.ToInt32(all_codings4[i+1].score)){
																		CodingSort s = all_codings4[i];
																		all_codings4[i]=all_codings4[i+1];
																		all_codings4[i+1]=s;
																		sorted=false;
																	}
																}
															}while(!sorted);
															
															for(int i = 0; i < all_codings4.Count; i++){
																foreach(XmlNode sample in codings3.ChildNodes){
																	if(all_codings4[i].id==sample.Attributes["id"].Value){
															
																		int codingWeight;
																		if(sample.Attributes["weight"].Value == ""){
																			codingWeight = 0;
																		}else{
																			codingWeight = Int32.Parse(sample.Attributes["weight"].Value);
																		}
																
																		// The fifth-level range test is inclusive. Codings
																		// outside the range are left out of both the output
																		// and the numbering.
																		if(ScoreMin<=codingWeight && codingWeight<=ScoreMax){
																	
																			String dateString = sample.Attributes["date"].Value;
																			if(dateString != ""){
																				DateTime enteredDate = DateTime.ParseExact(dateString, "yyyyMMddHHmmss", System.Globalization.CultureInfo.InvariantCulture);
																				dateString = enteredDate.ToShortDateString() + "  " + enteredDate.ToShortTimeString();
																			}
									
																			if (sample.Attributes["type"].Value == "1") {
																				oWord.Selection.Range.Style = "MQ_Numbering";
																				oWord.Selection.TypeText(ii3 + ".   ");
																				oWord.Selection.TypeParagraph();
																				oWord.Selection.Range.Style = "MQ_Standard";
																				String paragraphText = sample.InnerText.TrimEnd();
																				paragraphText = paragraphText.TrimStart();
																				oWord.Selection.TypeText(quotes + paragraphText + quotes);
																				oWord.Selection.TypeParagraph();
																				oWord.Selection.Range.Style = "MQ_Source";
																				oWord.Selection.TypeText(optionalParameter(xmlDoc, dateString, sample.Attributes["doc_id"].Value, sample.Attributes["para1"].Value, sample.Attributes["para2"].Value, sample.Attributes["author"].Value, sample.Attributes["weight"].Value, documentBool, source, timestamp, weight, author, variables, list));
																				oWord.Selection.TypeParagraph();
																				Progressbar.Value = Progressbar.Value + 1;
																			}

																			if(sample.Attributes["type"].Value == "0")
																			{
																				// The image path is derived as at every level, from
																				// the folder of xml and the element text minus its
																				// first two characters.
																				String path1 = xml.Substring(0, xml.LastIndexOf(@"\") + 1) + sample.InnerText.Substring(2);
																				if (File.Exists(path1)) {
																					oWord.Selection.Range.Style = "MQ_Numbering";
																					oWord.Selection.TypeText(ii3 + ".   ");
																					oWord.Selection.TypeParagraph();
																					oWord.Selection.Range.Style = "MQ_Standard";
																					oWord.Selection.Range.ParagraphFormat.Alignment = WdParagraphAlignment.wdAlignParagraphCenter;
																					oWord.Selection.InlineShapes.AddPicture(path1, false, true);
																					oWord.Selection.TypeParagraph();
																					oWord.Selection.Range.Style = "MQ_Source";
																					oWord.Selection.TypeText(optionalParameter(xmlDoc, dateString, sample.Attributes["doc_id"].Value, sample.Attributes["para1"].Value, sample.Attributes["para2"].Value, sample.Attributes["author"].Value, sample.Attributes["weight"].Value, documentBool, source, timestamp, weight, author, variables, list));
																					oWord.Selection.TypeParagraph();
																					Progressbar.Value = Progressbar.Value + 1;
																				}
																			}
																	
																			// Media codings at the fifth level write the
																			// placeholder and a source line positioned by pos11
																			// and pos21.
																			if(sample.Attributes["type"].Value == "3")
																			{
																				oWord.Selection.Range.Style = "MQ_Numbering";
																				oWord.Selection.TypeText(ii3 + ".   ");
																				oWord.Selection.TypeParagraph();
																				oWord.Selection.Range.Style = "MQ_Standard";
																				String runde = "<MEDIA>";
																				oWord.Selection.TypeText(quotes + runde + quotes);
																				oWord.Selection.TypeParagraph();
																				oWord.Selection.Range.Style = "MQ_Source";
																				oWord.Selection.TypeText(optionalParameter(xmlDoc, dateString, sample.Attributes["doc_id"].Value, sample.Attributes["pos11"].Value, sample.Attributes["pos21"].Value, sample.Attributes["author"].Value, sample.Attributes["weight"].Value, documentBool, source, timestamp, weight, author, variables, list));
																				oWord.Selection.TypeParagraph();
																				Progressbar.Value = Progressbar.Value + 1;
																			}
																			ii3++;
																		}
																	}
																}
															}
														}

														// Sixth level, written with MQ_Header6.
														if (codings3.Name == "CODE"){
															
															if (System.Convert.ToInt32(codings3.Attributes["id"].Value) > 900000000) {
																oWord.Selection.Range.Style = "MQ_Header6";
																String path1 = xml.Substring(0, xml.LastIndexOf(@"\") + 1) + "Img\\emocodes\\" + codings3.Attributes["id"].Value + ".png";
																if (File.Exists(path1)) {
																	oWord.Selection.InlineShapes.AddPicture(path1, false, true);
																}
																oWord.Selection.TypeText(" ");
															}	
															oWord.Selection.Range.Style = "MQ_Header6";
															oWord.Selection.TypeText(codings3.Attributes["name"].Value);
															oWord.Selection.TypeParagraph();
															
															foreach (XmlNode codings4 in codings3.ChildNodes) {
																List<CodingSort> all_codings5 = new List<CodingSort>();
																if(codings4.Name == "CODINGS"){
																	// ii4 numbers sixth-level codings.
																	Int32 ii4 = 1;
																	//erstellen der Liste: ID + Score
																	foreach(XmlNode code in codings4.ChildNodes){
																		CodingSort temp = new CodingSort();
																		temp.id=code.Attributes["id"].Value;
																		temp.score=code.Attributes["weight"].Value == "" ? "0" : code.Attributes["weight"].Value;
																		all_codings5.Add(temp);
																	}
																	
																	//Listensortierung
																	bool sorted;
																	do{
																		sorted= true;
																		for(int i=0;i<all_codings5.Count-1;i++){
																			// Convert.ToInt32 here works on the weight text
																			// saved in the list, with empty already replaced by
																			// "0". The filter below reparses the same text from
																			// the node with Int32.Parse.
																			if(System.Convert.ToInt32(all_codings5[i].score)<System.Convert.ToInt32(all_codings5[i+1].score)){
																				CodingSort s = all_codings5[i];
																				all_codings5[i]=all_codings5[i+1];
																				all_codings5[i+1]=s;
																				sorted=false;
																			}
																		}
																	}while(!sorted);
																	
																	for(int i = 0; i < all_codings5.Count; i++){
																		foreach(XmlNode sample in codings4.ChildNodes){
																			if(all_codings5[i].id==sample.Attributes["id"].Value){
																	
																				int codingWeight;
																				if(sample.Attributes["weight"].Value == ""){
																					codingWeight = 0;
																				}else{
																					codingWeight = Int32.Parse(sample.Attributes["weight"].Value);
																				}
																		
																				// Inclusive range test for sixth-level codings.
																				if(ScoreMin<=codingWeight && codingWeight<=ScoreMax){
																			
																					String dateString = sample.Attributes["date"].Value;
																					if(dateString != ""){
																						DateTime enteredDate = DateTime.ParseExact(dateString, "yyyyMMddHHmmss", System.Globalization.CultureInfo.InvariantCulture);
																						dateString = enteredDate.ToShortDateString() + "  " + enteredDate.ToShortTimeString();
																					}
											
																					if (sample.Attributes["type"].Value == "1") {
																						oWord.Selection.Range.Style = "MQ_Numbering";
																						oWord.Selection.TypeText(ii4 + ".   ");
																						oWord.Selection.TypeParagraph();
																						oWord.Selection.Range.Style = "MQ_Standard";
																						String paragraphText = sample.InnerText.TrimEnd();
																						paragraphText = paragraphText.TrimStart();
																						oWord.Selection.TypeText(quotes + paragraphText + quotes);
																						oWord.Selection.TypeParagraph();
																						oWord.Selection.Range.Style = "MQ_Source";
																						oWord.Selection.TypeText(optionalParameter(xmlDoc, dateString, sample.Attributes["doc_id"].Value, sample.Attributes["para1"].Value, sample.Attributes["para2"].Value, sample.Attributes["author"].Value, sample.Attributes["weight"].Value, documentBool, source, timestamp, weight, author, variables, list));
																						oWord.Selection.TypeParagraph();
																						Progressbar.Value = Progressbar.Value + 1;
																					}

																					if(sample.Attributes["type"].Value == "0")
																					{
																						// As at every level, a type 0 coding needs an
																						// existing image file to produce any output.
																						String path1 = xml.Substring(0, xml.LastIndexOf(@"\") + 1) + sample.InnerText.Substring(2);
																						if (File.Exists(path1)) {
																							oWord.Selection.Range.Style = "MQ_Numbering";
																							oWord.Selection.TypeText(ii4 + ".   ");
																							oWord.Selection.TypeParagraph();
																							oWord.Selection.Range.Style = "MQ_Standard";
																							oWord.Selection.Range.ParagraphFormat.Alignment = WdParagraphAlignment.wdAlignParagraphCenter;
																							oWord.Selection.InlineShapes.AddPicture(path1, false, true);
																							oWord.Selection.TypeParagraph();
																							oWord.Selection.Range.Style = "MQ_Source";
																							oWord.Selection.TypeText(optionalParameter(xmlDoc, dateString, sample.Attributes["doc_id"].Value, sample.Attributes["para1"].Value, sample.Attributes["para2"].Value, sample.Attributes["author"].Value, sample.Attributes["weight"].Value, documentBool, source, timestamp, weight, author, variables, list));
																							oWord.Selection.TypeParagraph();
																							Progressbar.Value = Progressbar.Value + 1;
																						}
																					}
																			
																					if(sample.Attributes["type"].Value == "3")
																					{
																						oWord.Selection.Range.Style = "MQ_Numbering";
																						oWord.Selection.TypeText(ii4 + ".   ");
																						oWord.Selection.TypeParagraph();
																						oWord.Selection.Range.Style = "MQ_Standard";
																						String runde = "<MEDIA>";
																						oWord.Selection.TypeText(quotes + runde + quotes);
																						oWord.Selection.TypeParagraph();
																						oWord.Selection.Range.Style = "MQ_Source";
																						oWord.Selection.TypeText(optionalParameter(xmlDoc, dateString, sample.Attributes["doc_id"].Value, sample.Attributes["pos11"].Value, sample.Attributes["pos21"].Value, sample.Attributes["author"].Value, sample.Attributes["weight"].Value, documentBool, source, timestamp, weight, author, variables, list));
																						oWord.Selection.TypeParagraph();
																						Progressbar.Value = Progressbar.Value + 1;
																					}
																					// ii4 is incremented for each coding in range, so
																					// the numbering can skip values as at the higher
																					// levels.
																					ii4++;
																				}
																			}
																		}
																	}
																}

																// Seventh level, written with MQ_Header7.
																if (codings4.Name == "CODE"){
																	
																	if (System.Convert.ToInt32(codings4.Attributes["id"].Value) > 900000000) {
																		oWord.Selection.Range.Style = "MQ_Header7";
																		String path1 = xml.Substring(0, xml.LastIndexOf(@"\") + 1) + "Img\\emocodes\\" + codings4.Attributes["id"].Value + ".png";
																		if (File.Exists(path1)) {
																			oWord.Selection.InlineShapes.AddPicture(path1, false, true);
																		}
																		oWord.Selection.TypeText(" ");
																	}	
																	oWord.Selection.Range.Style = "MQ_Header7";
																	oWord.Selection.TypeText(codings4.Attributes["name"].Value);
																	oWord.Selection.TypeParagraph();
																	
																	foreach (XmlNode codings5 in codings4.ChildNodes) {
																		List<CodingSort> all_codings6 = new List<CodingSort>();
																		if(codings5.Name == "CODINGS"){
																			// ii5 numbers seventh-level codings within one
																			// block.
																			Int32 ii5 = 1;
																			//erstellen der Liste: ID + Score
																			foreach(XmlNode code in codings5.ChildNodes){
																				CodingSort temp = new CodingSort();
																				temp.id=code.Attributes["id"].Value;
																				temp.score=code.Attributes["weight"].Value == "" ? "0" : code.Attributes["weight"].Value;
																				all_codings6.Add(temp);
																			}
																			
																			//Listensortierung
																			bool sorted;
																			do{
																				sorted= true;
																				// The seventh-level sort uses the same stable,
																				// descending order by weight as the other levels.
																				for(int i=0;i<all_codings6.Count-1;i++){
																					if(System.Convert.ToInt32(all_codings6[i].score)<System.Convert.ToInt32(all_codings6[i+1].score)){
																						CodingSort s = all_codings6[i];
																						all_codings6[i]=all_codings6[i+1];
																						all_codings6[i+1]=s;
																						sorted=false;
																					}
																				}
																			}while(!sorted);
																			
																			for(int i = 0; i < all_codings6.Count; i++){
																				foreach(XmlNode sample in codings5.ChildNodes){
																					if(all_codings6[i].id==sample.Attributes["id"].Value){
																			
																						int codingWeight;
																						if(sample.Attributes["weight"].Value == ""){
																							codingWeight = 0;
																						}else{
																							codingWeight = Int32.Parse(sample.Attributes["weight"].Value);
																						}
																				
																						// Inclusive weight range test for seventh-level
																						// codings.
																						if(ScoreMin<=codingWeight && codingWeight<=ScoreMax){
																					
																							String dateString = sample.Attributes["date"].Value;
																							if(dateString != ""){
																								// The date has to be a 14-digit stamp or be empty;
																								// anything else aborts the run with -1.
																								DateTime enteredDate = DateTime.ParseExact(dateString, "yyyyMMddHHmmss", System.Globalization.CultureInfo.InvariantCulture);
																								dateString = enteredDate.ToShortDateString() + "  " + enteredDate.ToShortTimeString();
																							}
													
																							if (sample.Attributes["type"].Value == "1") {
																								oWord.Selection.Range.Style = "MQ_Numbering";
																								oWord.Selection.TypeText(ii5 + ".   ");
																								oWord.Selection.TypeParagraph();
																								oWord.Selection.Range.Style = "MQ_Standard";
																								String paragraphText = sample.InnerText.TrimEnd();
																								paragraphText = paragraphText.TrimStart();
																								oWord.Selection.TypeText(quotes + paragraphText + quotes);
																								oWord.Selection.TypeParagraph();
																								oWord.Selection.Range.Style = "MQ_Source";
																								oWord.Selection.TypeText(optionalParameter(xmlDoc, dateString, sample.Attributes["doc_id"].Value, sample.Attributes["para1"].Value, sample.Attributes["para2"].Value, sample.Attributes["author"].Value, sample.Attributes["weight"].Value, documentBool, source, timestamp, weight, author, variables, list));
																								oWord.Selection.TypeParagraph();
																								Progressbar.Value = Progressbar.Value + 1;
																							}

																							if(sample.Attributes["type"].Value == "0")
																							{
																								String path1 = xml.Substring(0, xml.LastIndexOf(@"\") + 1) + sample.InnerText.Substring(2);
																								if (File.Exists(path1)) {
																									oWord.Selection.Range.Style = "MQ_Numbering";
																									oWord.Selection.TypeText(ii5 + ".   ");
																									oWord.Selection.TypeParagraph();
																									oWord.Selection.Range.Style = "MQ_Standard";
																									oWord.Selection.Range.ParagraphFormat.Alignment = WdParagraphAlignment.wdAlignParagraphCenter;
																									oWord.Selection.InlineShapes.AddPicture(path1, false, true);
																									oWord.Selection.TypeParagraph();
																									oWord.Selection.Range.Style = "MQ_Source";
																									oWord.Selection.TypeText(optionalParameter(xmlDoc, dateString, sample.Attributes["doc_id"].Value, sample.Attributes["para1"].Value, sample.Attributes["para2"].Value, sample.Attributes["author"].Value, sample.Attributes["weight"].Value, documentBool, source, timestamp, weight, author, variables, list));
																									oWord.Selection.TypeParagraph();
																									Progressbar.Value = Progressbar.Value + 1;
																								}
																							}
																					
																							if(sample.Attributes["type"].Value == "3")
																							{
																								oWord.Selection.Range.Style = "MQ_Numbering";
																								oWord.Selection.TypeText(ii5 + ".   ");
																								oWord.Selection.TypeParagraph();
																								oWord.Selection.Range.Style = "MQ_Standard";
																								String runde = "<MEDIA>";
																								oWord.Selection.TypeText(quotes + runde + quotes);
																								oWord.Selection.TypeParagraph();
																								oWord.Selection.Range.Style = "MQ_Source";
																								oWord.Selection.TypeText(optionalParameter(xmlDoc, dateString, sample.Attributes["doc_id"].Value, sample.Attributes["pos11"].Value, sample.Attributes["pos21"].Value, sample.Attributes["author"].Value, sample.Attributes["weight"].Value, documentBool, source, timestamp, weight, author, variables, list));
																								oWord.Selection.TypeParagraph();
																								Progressbar.Value = Progressbar.Value + 1;
																							}
																							// The counter advances after each in-range coding at
																							// the seventh level.
																							ii5++;
																						}
																					}
																				}
																			}
																		}

																		// Eighth level, written with MQ_Header8.
																		if (codings5.Name == "CODE"){
																			
																			if (System.Convert.ToInt32(codings5.Attributes["id"].Value) > 900000000) {
																				oWord.Selection.Range.Style = "MQ_Header8";
																				String path1 = xml.Substring(0, xml.LastIndexOf(@"\") + 1) + "Img\\emocodes\\" + codings5.Attributes["id"].Value + ".png";
																				if (File.Exists(path1)) {
																					oWord.Selection.InlineShapes.AddPicture(path1, false, true);
																				}
																				oWord.Selection.TypeText(" ");
																			}	
																			oWord.Selection.Range.Style = "MQ_Header8";
																			oWord.Selection.TypeText(codings5.Attributes["name"].Value);
																			oWord.Selection.TypeParagraph();
																			
																			foreach (XmlNode codings6 in codings5.ChildNodes) {
																				List<CodingSort> all_codings7 = new List<CodingSort>();
																				if(codings6.Name == "CODINGS"){
																					// ii6 numbers eighth-level codings.
																					Int32 ii6 = 1;
																					//erstellen der Liste: ID + Score
																					foreach(XmlNode code in codings6.ChildNodes){
																						CodingSort temp = new CodingSort();
																						temp.id=code.Attributes["id"].Value;
																						temp.score=code.Attributes["weight"].Value == "" ? "0" : code.Attributes["weight"].Value;
																						all_codings7.Add(temp);
																					}
																					
																					//Listensortierung
																					bool sorted;
																					do{
																						sorted= true;
																						// Eighth-level weight sort, highest first, keeping
																						// the XML order among equal weights.
																						for(int i=0;i<all_codings7.Count-1;i++){
																							if(System.Convert.ToInt32(all_codings7[i].score)<System.Convert.ToInt32(all_codings7[i+1].score)){
																								CodingSort s = all_codings7[i];
																								all_codings7[i]=all_codings7[i+1];
																								all_codings7[i+1]=s;
																								sorted=false;
																							}
																						}
																					}while(!sorted);
																					
																					for(int i = 0; i < all_codings7.Count; i++){
																						foreach(XmlNode sample in codings6.ChildNodes){
																							if(all_codings7[i].id==sample.Attributes["id"].Value){
																					
																								int codingWeight;
																								if(sample.Attributes["weight"].Value == ""){
																									codingWeight = 0;
																								}else{
																									codingWeight = Int32.Parse(sample.Attributes["weight"].Value);
																								}
																						
																								// Inclusive range test for eighth-level codings.
																								if(ScoreMin<=codingWeight && codingWeight<=ScoreMax){
																							
																									String dateString = sample.Attributes["date"].Value;
																									if(dateString != ""){
																										DateTime enteredDate = DateTime.ParseExact(dateString, "yyyyMMddHHmmss", System.Globalization.CultureInfo.InvariantCulture);
																										dateString = enteredDate.ToShortDateString() + "  " + enteredDate.ToShortTimeString();
																									}
															
																									if (sample.Attributes["type"].Value == "1") {
																										oWord.Selection.Range.Style = "MQ_Numbering";
																										oWord.Selection.TypeText(ii6 + ".   ");
																										oWord.Selection.TypeParagraph();
																										oWord.Selection.Range.Style = "MQ_Standard";
																										String paragraphText = sample.InnerText.TrimEnd();
																										paragraphText = paragraphText.TrimStart();
																										oWord.Selection.TypeText(quotes + paragraphText + quotes);
																										oWord.Selection.TypeParagraph();
																										oWord.Selection.Range.Style = "MQ_Source";
																										oWord.Selection.TypeText(optionalParameter(xmlDoc, dateString, sample.Attributes["doc_id"].Value, sample.Attributes["para1"].Value, sample.Attributes["para2"].Value, sample.Attributes["author"].Value, sample.Attributes["weight"].Value, documentBool, source, timestamp, weight, author, variables, list));
																										oWord.Selection.TypeParagraph();
																										Progressbar.Value = Progressbar.Value + 1;
																									}

																									if(sample.Attributes["type"].Value == "0")
																									{
																										// The image path for eighth-level codings is
																										// resolved relative to the folder of xml, like all
																										// the others.
																										String path1 = xml.Substring(0, xml.LastIndexOf(@"\") + 1) + sample.InnerText.Substring(2);
																										if (File.Exists(path1)) {
																											oWord.Selection.Range.Style = "MQ_Numbering";
																											oWord.Selection.TypeText(ii6 + ".   ");
																											oWord.Selection.TypeParagraph();
																											oWord.Selection.Range.Style = "MQ_Standard";
																											oWord.Selection.Range.ParagraphFormat.Alignment = WdParagraphAlignment.wdAlignParagraphCenter;
																											oWord.Selection.InlineShapes.AddPicture(path1, false, true);
																											oWord.Selection.TypeParagraph();
																											oWord.Selection.Range.Style = "MQ_Source";
																											oWord.Selection.TypeText(optionalParameter(xmlDoc, dateString, sample.Attributes["doc_id"].Value, sample.Attributes["para1"].Value, sample.Attributes["para2"].Value, sample.Attributes["author"].Value, sample.Attributes["weight"].Value, documentBool, source, timestamp, weight, author, variables, list));
																											oWord.Selection.TypeParagraph();
																											Progressbar.Value = Progressbar.Value + 1;
																										}
																									}
																							
																									if(sample.Attributes["type"].Value == "3")
																									{
																										oWord.Selection.Range.Style = "MQ_Numbering";
																										oWord.Selection.TypeText(ii6 + ".   ");
																										oWord.Selection.TypeParagraph();
																										oWord.Selection.Range.Style = "MQ_Standard";
																										String runde = "<MEDIA>";
																										oWord.Selection.TypeText(quotes + runde + quotes);
																										oWord.Selection.TypeParagraph();
																										oWord.Selection.Range.Style = "MQ_Source";
																										oWord.Selection.TypeText(optionalParameter(xmlDoc, dateString, sample.Attributes["doc_id"].Value, sample.Attributes["pos11"].Value, sample.Attributes["pos21"].Value, sample.Attributes["author"].Value, sample.Attributes["weight"].Value, documentBool, source, timestamp, weight, author, variables, list));
																										oWord.Selection.TypeParagraph();
																										Progressbar.Value = Progressbar.Value + 1;
																									}
																									// ii6 advances per in-range coding at this level.
																									ii6++;
																								}
																							}
																						}
																					}
																				}

																				// Ninth and deepest level handled, written with
																				// MQ_Header9.
																				if (codings6.Name == "CODE"){
																					
																					if (System.Convert.ToInt32(codings6.Attributes["id"].Value) > 900000000) {
																						oWord.Selection.Range.Style = "MQ_Header9";
																						String path1 = xml.Substring(0, xml.LastIndexOf(@"\") + 1) + "Img\\emocodes\\" + codings6.Attributes["id"].Value + ".png";
																						if (File.Exists(path1)) {
																							oWord.Selection.InlineShapes.AddPicture(path1, false, true);
																						}
																						oWord.Selection.TypeText(" ");
																					}	
																					oWord.Selection.Range.Style = "MQ_Header9";
																					oWord.Selection.TypeText(codings6.Attributes["name"].Value);
																					oWord.Selection.TypeParagraph();
																					
																					// At the ninth level only CODINGS children are
																					// handled. A CODE nested below a ninth-level code
																					// gets no heading, and none of its codings appear.
																					foreach (XmlNode codings7 in codings6.ChildNodes) {
																						List<CodingSort> all_codings8 = new List<CodingSort>();
																						if(codings7.Name == "CODINGS"){
																							// ii7 numbers ninth-level codings.
																							Int32 ii7 = 1;
																							//erstellen der Liste: ID + Score
																							foreach(XmlNode code in codings7.ChildNodes){
																								CodingSort temp = new CodingSort();
																								temp.id=code.Attributes["id"].Value;
																								temp.score=code.Attributes["weight"].Value == "" ? "0" : code.Attributes["weight"].Value;
																								all_codings8.Add(temp);
																							}
																							
																							//Listensortierung
																							bool sorted;
																							do{
																								sorted= true;
																								for(int i=0;i<all_codings8.Count-1;i++){
																									// The ninth-level sort compares weights as integers,
																									// so 10 ranks above 9 even though "10" sorts before
																									// "9" as text.
																									if(System.Convert.ToInt32(all_codings8[i].score)<System.Convert.ToInt32(all_codings8[i+1].score)){
																										CodingSort s = all_codings8[i];
																										all_codings8[i]=all_codings8[i+1];
																										all_codings8[i+1]=s;
																										sorted=false;
																									}
																								}
																							}while(!sorted);
																							
																							for(int i = 0; i < all_codings8.Count; i++){
																								foreach(XmlNode sample in codings7.ChildNodes){
																									if(all_codings8[i].id==sample.Attributes["id"].Value){
																							
																										int codingWeight;
																										if(sample.Attributes["weight"].Value == ""){
																											codingWeight = 0;
																										}else{
																											codingWeight = Int32.Parse(sample.Attributes["weight"].Value);
																										}
																								
																										// Inclusive range test for ninth-level codings.
																										if(ScoreMin<=codingWeight && codingWeight<=ScoreMax){
																									
																											String dateString = sample.Attributes["date"].Value;
																											if(dateString != ""){
																												DateTime enteredDate = DateTime.ParseExact(dateString, "yyyyMMddHHmmss", System.Globalization.CultureInfo.InvariantCulture);
																												dateString = enteredDate.ToShortDateString() + "  " + enteredDate.ToShortTimeString();
																											}
																	
																											if (sample.Attributes["type"].Value == "1") {
																												oWord.Selection.Range.Style = "MQ_Numbering";
																												oWord.Selection.TypeText(ii7 + ".   ");
																												oWord.Selection.TypeParagraph();
																												oWord.Selection.Range.Style = "MQ_Standard";
																												String paragraphText = sample.InnerText.TrimEnd();
																												paragraphText = paragraphText.TrimStart();
																												oWord.Selection.TypeText(quotes + paragraphText + quotes);
																												oWord.Selection.TypeParagraph();
																												oWord.Selection.Range.Style = "MQ_Source";
																												oWord.Selection.TypeText(optionalParameter(xmlDoc, dateString, sample.Attributes["doc_id"].Value, sample.Attributes["para1"].Value, sample.Attributes["para2"].Value, sample.Attributes["author"].Value, sample.Attributes["weight"].Value, documentBool, source, timestamp, weight, author, variables, list));
																												oWord.Selection.TypeParagraph();
																												Progressbar.Value = Progressbar.Value + 1;
																											}

																											if(sample.Attributes["type"].Value == "0")
																											{
																												// The ninth-level image lookup follows the same path
																												// rule, and a missing file writes nothing for that
																												// coding.
																												String path1 = xml.Substring(0, xml.LastIndexOf(@"\") + 1) + sample.InnerText.Substring(2);
																												if (File.Exists(path1)) {
																													oWord.Selection.Range.Style = "MQ_Numbering";
																													oWord.Selection.TypeText(ii7 + ".   ");
																													oWord.Selection.TypeParagraph();
																													oWord.Selection.Range.Style = "MQ_Standard";
																													oWord.Selection.Range.ParagraphFormat.Alignment = WdParagraphAlignment.wdAlignParagraphCenter;
																													oWord.Selection.InlineShapes.AddPicture(path1, false, true);
																													oWord.Selection.TypeParagraph();
																													oWord.Selection.Range.Style = "MQ_Source";
																													oWord.Selection.TypeText(optionalParameter(xmlDoc, dateString, sample.Attributes["doc_id"].Value, sample.Attributes["para1"].Value, sample.Attributes["para2"].Value, sample.Attributes["author"].Value, sample.Attributes["weight"].Value, documentBool, source, timestamp, weight, author, variables, list));
																													oWord.Selection.TypeParagraph();
																													Progressbar.Value = Progressbar.Value + 1;
																												}
																											}
																									
																											if(sample.Attributes["type"].Value == "3")
																											{
																												oWord.Selection.Range.Style = "MQ_Numbering";
																												oWord.Selection.TypeText(ii7 + ".   ");
																												oWord.Selection.TypeParagraph();
																												oWord.Selection.Range.Style = "MQ_Standard";
																												// The ninth-level media placeholder is written like
																												// those above and uses pos11 and pos21 for its
																												// source line.
																												String runde = "<MEDIA>";
																												oWord.Selection.TypeText(quotes + runde + quotes);
																												oWord.Selection.TypeParagraph();
																												oWord.Selection.Range.Style = "MQ_Source";
																												oWord.Selection.TypeText(optionalParameter(xmlDoc, dateString, sample.Attributes["doc_id"].Value, sample.Attributes["pos11"].Value, sample.Attributes["pos21"].Value, sample.Attributes["author"].Value, sample.Attributes["weight"].Value, documentBool, source, timestamp, weight, author, variables, list));
																												oWord.Selection.TypeParagraph();
																												Progressbar.Value = Progressbar.Value + 1;
																											}
																											// ii7 advances per in-range ninth-level coding.
																											ii7++;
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
										}
									}
								}
							}
						}
					}
					
					
					//SaveAsWord Start
					String path12 = pfadXML + "doc" + filenr + ".doc";
					// Each child of CODESYSTEM is saved as pfadXML + "doc" + filenr + ".doc" in
					// Word's binary document format. With pfadXML "out\", the second child lands
					// in out\doc2.doc.
					object fileFormat = WdSaveFormat.wdFormatDocument;
					oStreamFile.WriteLine("saving CodePage: "+path12);
					oDocCode.SaveAs(path12, fileFormat, missing, missing, addToRecentFiles, missing, missing, missing, missing, missing, missing, missing, missing, missing, missing, missing);
					
					// The number is raised only after a successful save, so on success filenr ends
					// one above the number of files written.
					filenr++;
					// The report document is closed right after saving, so only one report
					// document is open at a time.
					oDocCode.Close();
					oDocCode = null;
					// A full garbage collection runs after each report document is closed.
					System.GC.Collect();
					oStreamFile.WriteLine("saving CodePage ok");
					//SaveAsWord END
				}
				// Reached only after every child of CODESYSTEM has been written and saved.
				oStreamFile.WriteLine("finished create pages");


	        }catch (Exception e) {
				// Any exception in the page loop, whether from XML attributes, number or date
				// parsing, the progress bar or Word, stops further files and is logged with its
				// message. Files saved before it stay on disk.
				oStreamFile.WriteLine("create pages error: " + e.Message);
				// The result then becomes -1 and no longer carries the count of saved files.
				filenr = -1;
	        }

	        // Quitting without saving also discards a document left open by an exception, and the
	        // Word instance is released afterwards.
	        oWord.Quit(WdSaveOptions.wdDoNotSaveChanges);
			oWord.Dispose();
			
			
			oStreamFile.WriteLine("Rep finish");
			oStreamFile.WriteLine("");
	        // For example, a CODESYSTEM with three children and no errors returns 4, and one with
	        // no children returns 1.
	        return filenr;
		}
	}
}
