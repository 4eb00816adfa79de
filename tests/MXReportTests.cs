/*
 * Tests the MXReport program in two ways. Silent jobs run as separate Mono processes through
 * Machine. Dialog jobs run MXReport.exe's entry point inside this process on an STA thread, where
 * a WinForms timer records and closes message boxes and passes the Variablen dialog to a choose
 * callback. Report points the working directory at the machine root, captures console output to
 * compare with the count the program prints, and reads each out/doc*.doc back as text through Open
 * XML. Every run saves MXReport_Init.xml beside the test binaries and writes it back afterwards,
 * because a silent run rewrites it with the export's title, as the first test checks.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using DocumentFormat.OpenXml.Packaging;
using Xunit;

namespace Tests
{
    public class MXReportTests
    {
        static readonly string Bin = AppDomain.CurrentDomain.BaseDirectory;
        /// <summary>
        /// Climbs four folders up from the bin folder to reach 002_MXReport/example/export.xml;
        /// tests copy this export or write altered text of it into the machine folder, and never
        /// change the file itself.
        /// </summary>
        static readonly string Example = Path.Combine(Bin, "..", "..", "..", "..", "002_MXReport", "example", "export.xml");

        /// <summary>
        /// Joins the inner text of every body paragraph with newlines, so tests can compare where
        /// headings and quotes sit with IndexOf.
        /// </summary>
        static string Text(string file)
        {
            using (var doc = WordprocessingDocument.Open(file, false))
                return string.Join("\n", doc.MainDocumentPart.Document.Body.Descendants<DocumentFormat.OpenXml.Wordprocessing.Paragraph>().Select(p => p.InnerText));
        }

        /// <summary>Runs the program's Main on an STA thread, hands the Variablen dialog to <paramref name="choose"/> and closes
        /// each message box, returning the messages shown.</summary>
        static List<string> Main(Action<Form> choose, params string[] args)
        {
            var messages = new List<string>();
            Exception error = null;
            var thread = new Thread(() =>
            {
                // The timer is created on the STA thread that runs the program, since a WinForms
                // timer ticks on the message loop of the thread that started it; every 200 ms it
                // walks a copy of the open forms, because closing a form changes OpenForms.
                var timer = new System.Windows.Forms.Timer { Interval = 200 };
                timer.Tick += (s, e) =>
                {
                    foreach (Form form in Application.OpenForms.Cast<Form>().ToList())
                    {
                        // A form with a private msgbox_text field counts as a message box, so its
                        // text is recorded and it is closed; the Variablen dialog is handled only
                        // once it is visible, and it is closed after choose has clicked through
                        // it.
                        var text = form.GetType().GetField("msgbox_text", BindingFlags.NonPublic | BindingFlags.Instance);
                        if (text != null) { messages.Add((string)text.GetValue(form)); form.Close(); }
                        else if (form is MXReport.Variablen && form.Visible) { choose(form); form.Close(); }
                    }
                };
                timer.Start();
                // The settings file is read before the program runs, and the finally block writes
                // it back even when the program throws.
                string init = File.ReadAllText(Path.Combine(Bin, "MXReport_Init.xml"));
                // ExecuteAssembly runs MXReport.exe's Main in this AppDomain with the given
                // arguments, so the timer above can reach its forms; an exception is stored and
                // rethrown after Join, so it fails the test rather than the worker thread.
                try { AppDomain.CurrentDomain.ExecuteAssembly(Path.Combine(Bin, "MXReport.exe"), args); }
                catch (Exception e) { error = e; }
                finally { File.WriteAllText(Path.Combine(Bin, "MXReport_Init.xml"), init); timer.Dispose(); }
            });
            thread.SetApartmentState(ApartmentState.STA);
            thread.Start();
            thread.Join();
            if (error != null) throw error;
            return messages;
        }

        /// <summary>Starts the silent job and tells whether it still waits on a message after five seconds.</summary>
        static bool Stopped(Machine machine, string export)
        {
            // Runs the job with the export as its only argument and no dialog handling. An exit
            // within 5000 ms gives false. Otherwise the process is killed and true is returned,
            // which the tests read as a message box that is still waiting.
            using (var process = machine.Start("MXReport.exe", export))
            {
                if (process.WaitForExit(5000)) return false;
                process.Kill();
                return true;
            }
        }

        /// <summary>
        /// Reads the private field kryptonButton plus the number and clicks it; the Variablen test
        /// shows button 3 moving every variable right, button 2 moving the selection left, and
        /// button 4 emptying the right list.
        /// </summary>
        static void Click(Form form, int button) =>
            ((Button)form.GetType().GetField("kryptonButton" + button, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(form)).PerformClick();

        /// <summary>
        /// listBox1 holds the variables still to choose and listBox2 the chosen ones.
        /// </summary>
        static ListBox List(Form form, int list) =>
            (ListBox)form.GetType().GetField("listBox" + list, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(form);

        /// <summary>Moves the variable to the right list with the dialog's first button.</summary>
        static void Choose(Form form, string variable)
        {
            // A variable the left list lacks gives IndexOf -1, which SetSelected rejects with an
            // exception, so a misspelt variable fails the test.
            List(form, 1).SetSelected(List(form, 1).Items.IndexOf(variable), true);
            Click(form, 1);
        }

        static void ChooseAge(Form form) => Choose(form, "age");

        /// <summary>Runs a report job from the machine's folder into its relative folder out/, checks the count it prints and returns the documents' text.</summary>
        static string[] Report(Machine machine, Action<Form> choose, string export, string options, string count = "3")
        {
            // Output is captured to check the printed count; the console and the current directory
            // are restored in finally even if the run fails.
            var console = Console.Out;
            var printed = new StringWriter();
            Console.SetOut(printed);
            string current = Environment.CurrentDirectory;
            Environment.CurrentDirectory = machine.Root;
            // The arguments are the export, the template, out/ (relative to the machine root), 10
            // and 100, followed by the options split on spaces; "byweight author weight", for
            // example, adds three more. Assert.Empty requires that no message box appeared.
            try { Assert.Empty(Main(choose, new[] { export, Path.Combine(Bin, "MXReport.dot"), "out/", "10", "100" }.Concat(options.Split(' ')).ToArray())); }
            finally { Console.SetOut(console); Environment.CurrentDirectory = current; }
            // The whole trimmed output must equal the count: "3" by default, and "-1" or "-3" in
            // the error tests.
            Assert.Equal(count, printed.ToString().Trim());
            // Sorting by name makes docs[0] the first document in out.
            return Directory.GetFiles(machine.Path_("out"), "doc*.doc").OrderBy(f => f).Select(Text).ToArray();
        }

        [Fact]
        public void SilentReportIsSavedBesideTheExport()
        {
            // false skips Setup.exe, so this job runs on an empty registry.
            using (var machine = new Machine(false))
            {
                string init = File.ReadAllText(Path.Combine(Bin, "MXReport_Init.xml"));
                File.Copy(Example, machine.Path_("export.xml"));
                try
                {
                    machine.Run("MXReport.exe", machine.Path_("export.xml"));
                    Assert.Contains("<Title>Interview study</Title>", File.ReadAllText(Path.Combine(Bin, "MXReport_Init.xml")));
                }
                finally { File.WriteAllText(Path.Combine(Bin, "MXReport_Init.xml"), init); }
                string text = Text(machine.Path_("Report.docx"));
                Assert.Contains("Interview study", text);
                Assert.Contains("Interview Ben", text);
                // Every "Work" must come before the first quote, so each code heading comes before
                // its coded segment.
                Assert.True(text.LastIndexOf("Work") < text.IndexOf("I like my job."));
                Assert.True(text.LastIndexOf("Colleagues") < text.IndexOf("My team helps me."));
            }
        }

        [Fact]
        public void SilentReportRejectsAWrongTemplateOrExport()
        {
            // A template without bookmarks, a missing export and a template without the Codings
            // bookmark must each leave the job waiting on a message. An output path under a folder
            // that does not exist must end within five seconds.
            using (var machine = new Machine(false))
            {
                File.WriteAllText(machine.Path_("plain.txt"), "no bookmarks");
                File.WriteAllText(machine.Path_("export.xml"), File.ReadAllText(Example).Replace("<PARAMS>", "<PARAMS><PARAM id=\"template\">" + machine.Path_("plain.txt") + "</PARAM>"));
                Assert.True(Stopped(machine, machine.Path_("export.xml")));
                Assert.True(Stopped(machine, machine.Path_("missing.xml")));
                File.Copy(Path.Combine(Bin, "MXReport.dot"), machine.Path_("nocodings.dot"));
                using (var doc = WordprocessingDocument.Open(machine.Path_("nocodings.dot"), true))
                    doc.MainDocumentPart.Document.Descendants<DocumentFormat.OpenXml.Wordprocessing.BookmarkStart>().First(b => b.Name == "Codings").Remove();
                File.WriteAllText(machine.Path_("export.xml"), File.ReadAllText(Example).Replace("<PARAMS>", "<PARAMS><PARAM id=\"template\">" + machine.Path_("nocodings.dot") + "</PARAM>"));
                Assert.True(Stopped(machine, machine.Path_("export.xml")));
                File.WriteAllText(machine.Path_("export.xml"), File.ReadAllText(Example).Replace(">Report</PARAM>", ">missing/Report</PARAM>"));
                Assert.False(Stopped(machine, machine.Path_("export.xml")));
                // Only the three inputs are left as files in the root, so none of these runs wrote
                // a report there.
                Assert.Equal(new[] { "export.xml", "nocodings.dot", "plain.txt" }, Directory.GetFiles(machine.Root).Select(Path.GetFileName).OrderBy(f => f));
            }
        }

        [Fact]
        public void ReportWritesOneDocumentPerTopCodeWithinTheScores()
        {
            using (var machine = new Machine(false))
            {
                var docs = Report(machine, ChooseAge, Example, "document source variables");
                Assert.Equal(2, docs.Length);
                Assert.Contains("Work", docs[0]);
                Assert.Contains("I like my job.", docs[0]);
                Assert.Contains("Interview Anna", docs[0]);
                Assert.Contains("34", docs[0]);
                Assert.DoesNotContain("Berlin", docs[0]);
                Assert.True(docs[0].IndexOf("I like my job.") < docs[0].IndexOf("The hours are long."));
                Assert.Contains("Home", docs[1]);
                Assert.DoesNotContain("We moved last year.", docs[1]);
            }
        }

        [Fact]
        public void ReportByWeightPutsTheHighestFirst()
        {
            using (var machine = new Machine(false))
            {
                var docs = Report(machine, ChooseAge, Example, "byweight author weight");
                Assert.True(docs[0].IndexOf("The hours are long.") < docs[0].IndexOf("I like my job."));
                Assert.Contains("Author: kim", docs[0]);
                Assert.Contains("Weight score: 90", docs[0]);
            }
        }

        [Fact]
        public void VariablenHandsOnlyTheRightListToTheReport()
        {
            using (var machine = new Machine(false))
            {
                // Moves every variable right (left list empty), sends age back, moves every
                // variable left (right list empty), then chooses only city. The document then
                // shows Berlin but not 34, so only the right list reaches the report.
                var docs = Report(machine, form =>
                {
                    Click(form, 3);
                    Assert.Empty(List(form, 1).Items);
                    List(form, 2).SetSelected(List(form, 2).Items.IndexOf("age"), true);
                    Click(form, 2);
                    Click(form, 4);
                    Assert.Empty(List(form, 2).Items);
                    Choose(form, "city");
                }, Example, "variables");
                Assert.Contains("Berlin", docs[0]);
                Assert.DoesNotContain("34", docs[0]);
            }
        }

        [Fact]
        public void ReportsWithAnUnreadableWeightReturnMinusOne()
        {
            using (var machine = new Machine(false))
            {
                string export = machine.Path_("export.xml");
                // A weight that is not a number makes the job print -1 with either sort order.
                File.WriteAllText(export, File.ReadAllText(Example).Replace("weight=\"90\"", "weight=\"x\""));
                Report(machine, ChooseAge, export, "source", "-1");
                Report(machine, ChooseAge, export, "byweight source", "-1");
            }
        }

        [Fact]
        public void ReportWithoutCodeSystemReturnsMinusThree()
        {
            using (var machine = new Machine(false))
            {
                string export = machine.Path_("export.xml");
                // The greedy pattern removes everything from the first CODESYSTEM opening tag to
                // the last closing tag; the job then prints -3 and writes no documents.
                File.WriteAllText(export, System.Text.RegularExpressions.Regex.Replace(File.ReadAllText(Example), "<CODESYSTEM>[\\s\\S]*</CODESYSTEM>", ""));
                Assert.Empty(Report(machine, ChooseAge, export, "source", "-3"));
            }
        }
    }
}
