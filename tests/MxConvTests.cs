/*
 * Runs MxConv.exe on a machine that Setup.exe prepared, passing the input, out.rtf and a status
 * file. It reads the status as a 32-bit integer from the file's first four bytes, or returns -1
 * when no status file was written. The tests check the RTF text and the converter log under
 * .config/MAXQDA11, and the statuses 10, 11 and 12 for a missing input, a .docx that cannot be
 * read, and a registry without Word.Application.
 */
using System.IO;
using Xunit;

namespace Tests
{
    public class MxConvTests
    {
        static int Convert(Machine machine, string input)
        {
            machine.Run("MxConv.exe", input, machine.Path_("out.rtf"), machine.Path_("status"));
            return File.Exists(machine.Path_("status")) ? System.BitConverter.ToInt32(File.ReadAllBytes(machine.Path_("status")), 0) : -1;
        }

        [Fact]
        public void ConvertsTextToRtf()
        {
            using (var machine = new Machine())
            {
                File.WriteAllText(machine.Path_("in.txt"), "First paragraph\nSecond {paragraph}");
                Assert.Equal(2, Convert(machine, machine.Path_("in.txt")));
                string rtf = File.ReadAllText(machine.Path_("out.rtf"));
                Assert.StartsWith("{\\rtf", rtf);
                Assert.Contains("First paragraph\\par", rtf);
                Assert.Contains("Second \\{paragraph\\}", rtf);
                Assert.Contains("Finish Converter", File.ReadAllText(Path.Combine(machine.Root, ".config", "MAXQDA11", "DocConverterLog.txt")));
            }
        }

        [Fact]
        public void ErrorPathsWriteTheirStatus()
        {
            using (var machine = new Machine())
            {
                Assert.Equal(10, Convert(machine, machine.Path_("missing.txt")));
                File.WriteAllText(machine.Path_("broken.docx"), "not a Word document");
                Assert.Equal(11, Convert(machine, machine.Path_("broken.docx")));
                Assert.False(File.Exists(machine.Path_("out.rtf")));
                // Removes the Word.Application key Setup.exe created; the same valid text input
                // then gives status 12 instead of a conversion.
                Directory.Delete(Path.Combine(machine.Registry, "ClassesRoot", "word.application"), true);
                File.WriteAllText(machine.Path_("in.txt"), "text");
                Assert.Equal(12, Convert(machine, machine.Path_("in.txt")));
            }
        }
    }
}
