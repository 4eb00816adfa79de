/*
 * Runs a report over an XML export in one of two ways. With only the export path, it hands
 * everything to SilentMode. With more arguments, it loads the export, shows the distinct variable
 * ids in a Variablen dialog, and calls one report method of Report by reflection while a small
 * progress window is open. Option words from the sixth argument on switch report parts on, and the
 * method's result goes to standard output.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows.Forms;
using System.Xml;

namespace MXReport
{
    static class Program
    {
        /// <summary>
        /// MXReport.exe &lt;export.xml&gt; makes the silent report; MXReport.exe &lt;export.xml&gt; &lt;template&gt; &lt;output folder\&gt;
        /// &lt;ScoreMin&gt; &lt;ScoreMax&gt; [byweight] [document] [quote] [source] [timestamp] [author] [weight] [variables]
        /// makes one document per top-level code with the variables chosen in the Variablen dialog.
        /// </summary>
        [STAThread]
        static void Main(string[] args)
        {
            Application.EnableVisualStyles();
            if (args.Length == 1)
            {
                new SilentMode { xml = args[0] }.Silent();
                return;
            }
            // Arguments from index 5 on are option words, and their order doesn't matter because
            // they are only tested with Contains. With two to four arguments, GetRange gets a
            // negative count and throws.
            var options = new List<string>(args).GetRange(5, args.Length - 5);
            var xmlDoc = new XmlDocument();
            xmlDoc.Load(args[0]);
            var list = new List<string>();
            var ids = new HashSet<string>();
            using (var variablen = new Variablen())
            {
                // The HashSet makes sure each variable id goes to setVar only once, even when many
                // documents carry the same variable.
                foreach (XmlNode var in xmlDoc.SelectNodes("/MAXQDA/DOCUMENTS/DOCUMENT/VARS/VAR/@id"))
                    if (ids.Add(var.Value)) variablen.setVar(var.Value);
                variablen.ShowDialog();
                variablen.getSelectedVar(list);
            }
            var form = new Form { Text = "MXReport", ClientSize = new System.Drawing.Size(400, 40) };
            // The maximum counts every child element of any CODINGS node anywhere under
            // CODESYSTEM.
            var progressBar = new ProgressBar { Dock = DockStyle.Fill, Maximum = xmlDoc.SelectNodes("/MAXQDA/CODESYSTEM//CODINGS/*").Count };
            form.Controls.Add(progressBar);
            form.Show();
            var log = new StreamWriter(Console.OpenStandardError()) { AutoFlush = true };
            // The byweight option picks Rep_weight_dec; otherwise Rep is used. Both receive the
            // same argument array below, so both must accept exactly that parameter list.
            var job = typeof(Report).GetMethod(options.Contains("byweight") ? "Rep_weight_dec" : "Rep");
            // args[1] is the template, args[2] is the output folder made absolute, and args[3] and
            // args[4] are the score bounds. int.Parse throws if a bound is not a number.
            object count = job.Invoke(new Report(), new object[] { progressBar, xmlDoc, "Paragraph", args[0], options.Contains("document"), options.Contains("quote"), options.Contains("source"), options.Contains("timestamp"), options.Contains("author"), options.Contains("weight"), options.Contains("variables"), int.Parse(args[3]), int.Parse(args[4]), "Please Wait!", "Codings", list, "Report", Path.GetFullPath(args[2]), args[1], log });
            form.Close();
            // Invoke returns the method's result boxed. A void method gives null, which prints as
            // an empty line.
            Console.WriteLine(count);
        }
    }
}
