/*
 * Builds the bracketed line of optional details for one report entry from a MAXQDA XML export.
 * optionalParameter takes label texts from /MAXQDA/STRINGS and turns each supplied value into a
 * segment ending in ";". It reads the selected variable values of the document from
 * /MAXQDA/DOCUMENTS and joins the enabled segments in a fixed order: document name, source,
 * variables, author, timestamp, weight. DocumentName is the helper it calls for the document name
 * segment.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using System.Windows.Forms;
using ComponentFactory.Krypton.Toolkit;
using System.Xml.XPath;

namespace MXReport
{
    partial class Report
    {
        /// <summary>
        /// Returns the name of the first DOCUMENT child whose id equals nummer, followed by ";" so
        /// it fits the segment format of optionalParameter. It returns an empty string when the
        /// DOCUMENTS node is missing or no id matches.
        /// </summary>
        private string DocumentName(XmlDocument xmlDoc, string nummer)
        {
            string name = "";

            XmlNode eleDocuments = xmlDoc.SelectSingleNode("/MAXQDA/DOCUMENTS");

            if(eleDocuments!=null)
            {
                foreach(XmlNode node in eleDocuments.ChildNodes)
                {
                    // Every DOCUMENT child is expected to carry an id attribute, because the
                    // attribute is read without a null check.
                    if(node.Name=="DOCUMENT"&& node.Attributes["id"].Value==nummer)
                    {
                        name +=node.Attributes["name"].Value+";";
                        return name;
                    }
                }
            }

             return name;
        }

        private string optionalParameter(XmlDocument xmlDoc,string date, string docID,string pos1,string pos2,string author,string weight,bool documentBool,bool source,bool timestamp,bool weightscore,bool authorbool,bool variables,List<string> list)
        {
            XmlNode eleStrings = xmlDoc.SelectSingleNode("/MAXQDA/STRINGS");

            XmlNode nodedocuments, eledocument;

            bool firstEntry;

            string optional = "";
            string paragraph = "Paragraph";
            string authorText = "Author";
            string weightText = "Weight score";

            string sourceLine = "";
            string variablesLine = "";            

            // STRINGS entries with these ids replace the default labels set above. Any other entry
            // is ignored.
            foreach (XmlNode node in eleStrings.ChildNodes)
            {
                if (node.Attributes["id"].Value == "102427")
                {
                    paragraph = node.InnerText;
                }
                else if (node.Attributes["id"].Value == "102430")
                {
                    authorText = node.InnerText;
                }
                else if (node.Attributes["id"].Value == "102431")
                {
                    weightText = node.InnerText;
                }
            }

            // Each value that is present becomes a segment ending in ";". Empty values stay empty,
            // so an enabled flag with no data adds nothing but the separating space.
            if (date != "")
            {
                date += ";";
            }

            if (author != "")
            {
                author = authorText+": " + author+ ";";
            }

            if (weight != "")
            {
                weight = weightText + ": " + weight + ";";
            }

            if (pos1 != "" && pos2 != "")
            {
                // Both positions are needed. With only one of them, sourceLine stays empty.
                sourceLine = paragraph + ": " + pos1 + "-" + pos2 + ";";
            }

            if (list.Count != 0)
            {
                // The two leading spaces act as a placeholder for the later Substring(…, Length -
                // 2). For example, matches "x" and "y" give "  x, y, ", then "  x, y", then "  x,
                // y;".
                variablesLine = "  ";
            }

            nodedocuments = xmlDoc.SelectSingleNode("/MAXQDA/DOCUMENTS");

            if (nodedocuments != null)
            {
                foreach (XmlNode eleNodedocuments in nodedocuments.ChildNodes)
                {
                    if (eleNodedocuments.Name == "DOCUMENT" && eleNodedocuments.Attributes["id"].Value == docID)
                    {
                        eledocument = eleNodedocuments.FirstChild;

                        // A matching document with no child nodes drops the variables segment
                        // entirely.
                        if (eledocument==null)
                        {
                            variablesLine = "";
                        }
                        else
                        {
                            // Only a VARS node that is the first child is searched. Each variable
                            // is appended once for every equal id in list, in the order the VARS
                            // children appear.
                            if (eledocument.Name=="VARS")
                            {
                                foreach (XmlNode eleVar in eledocument.ChildNodes)
                                {
                                    for (int i = 0; i < list.Count; i++)
                                    {
                                        if (list[i] == eleVar.Attributes["id"].Value)
                                        {                                        
                                            variablesLine = variablesLine + eleVar.InnerText + ", ";                                        
                                        }
                                    }
                                }
                            }
                            // When no variable matched, this reduces "  " to "" and the segment
                            // becomes a lone ";".
                            if (list.Count != 0)
                            {
                                variablesLine = variablesLine.Substring(0, variablesLine.Length - 2);
                                variablesLine += ";";
                            }
                        }
                    }
                }
            }

            firstEntry = true;
            // firstEntry decides whether a separating space goes before the next enabled segment,
            // so the first segment follows "[" directly.
            optional = "[";

            if (documentBool)
            {
                    optional += DocumentName(xmlDoc,docID);
                    firstEntry = false;                
            }
            if (source)
            {
                if (firstEntry)
                {
                    optional += sourceLine;
                    firstEntry = false;
                }
                else
                {
                    optional += " ";
                    optional += sourceLine;
                }
            }
            if (variables)
            {
                if (firstEntry)
                {
                    optional += variablesLine;
                    firstEntry = false;
                }
                else
                {
                    optional += " ";
                    optional += variablesLine;
                }
            }
            if (authorbool)
            {
                if (firstEntry)
                {
                    optional += author;
                    firstEntry = false;
                }
                else
                {
                    optional += " ";
                    optional += author;
                }
            }
            if (timestamp)
            {
                if (firstEntry)
                {
                    optional += date;
                    firstEntry = false;
                }
                else
                {
                    optional += " ";
                    optional += date;
                }
            }
            if (weightscore)
            {
                if (firstEntry)
                {
                    optional += weight;
                    firstEntry = false;
                }
                else
                {
                    optional += " ";
                    optional += weight;
                }
            }
            // Removes the last character, which is normally the ";" of the last segment. For
            // example, name "A" and positions 3 and 5 give "[A; Paragraph: 3-5;", which becomes
            // "[A; Paragraph: 3-5]". With no flag set, only "[" is removed and the result is "".
            optional = optional.Substring(0, optional.Length-1);
            if (source||authorbool||timestamp|| weightscore|| documentBool|| variables)
            {
                optional += "]";
            }
            
            // Forces a full garbage collection on every call before returning.
            GC.Collect();
            
            return optional;
        }
    }
}
