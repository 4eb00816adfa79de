/*
 * Deletes the previous converter log and runs one conversion, taking the source, output and status
 * paths from the first three command-line arguments. The empty catch swallows any failure.
 */
using System;
using System.IO;

namespace MxConv
{
    class Program
    {
        static void Main(string[] args)
        {
            try
            {
                string logFilePath = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData) + "\\MAXQDA11\\DocConverterLog.txt";
                File.Delete(logFilePath);

                MxConvert oMxConvert = new MxConvert();
                oMxConvert.Convert(args[0], args[1], args[2]);
            }
            catch
            {
                //empty
            }
        }
    }
}
