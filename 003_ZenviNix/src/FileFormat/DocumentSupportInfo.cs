/*
 * Groups lowercase file extensions by document kind and exposes combined lists of accepted
 * document and image extensions, each built once on first read and then cached.
 */
using System.Linq;

namespace ZenviNix.FileFormat
{
    public static class DocumentSupportInfo
    {
        /// <summary>
        /// Both fields stay null until their property is first read.
        /// </summary>
        private static string[] _SupportedOutlookDocumentFileExtensions;
        private static string[] _SupportedOutlookImageFileExtensions;

        public static readonly string[] FileExtensions_Xps = { ".xps" };

        public static readonly string[] FileExtensions_Pdf = { ".pdf" };

        public static readonly string[] FileExtensions_Image = { ".tif", ".tiff", ".jpg", ".png", ".jpeg", ".bmp", ".gif" };

        public static readonly string[] FileExtensions_Word = { ".doc", ".docx", ".dot", ".dotx", ".rtf" };

        public static readonly string[] FileExtensions_Text = { ".txt" };

        public static readonly string[] FileExtensions_Email = new string[] { ".msg" };

        public static readonly string[] FileExtensions_Excel = { ".xls", ".xlsx", ".xlsb", ".csv" };

        public static string[] SupportedOutlookDocumentFileExtensions
        {
            get
            {
                if (_SupportedOutlookDocumentFileExtensions == null)
                {
                    // Union drops duplicates and keeps first-seen order, so the result starts
                    // ".xps", ".pdf", then the Word extensions; the comparison is case-sensitive.
                    _SupportedOutlookDocumentFileExtensions = FileExtensions_Xps
                        .Union(FileExtensions_Pdf)
                        .Union(FileExtensions_Word)
                        .Union(FileExtensions_Text)
                        .Union(FileExtensions_Email)
                        .Union(FileExtensions_Excel)
                        .ToArray();
                }

                return _SupportedOutlookDocumentFileExtensions;
            }
        }

        public static string[] SupportedOutlookImageFileExtensions
        {
            get
            {
                if (_SupportedOutlookImageFileExtensions == null)
                {
                    // This hands out the same array object as FileExtensions_Image, so a change to
                    // an element through either one is seen through both.
                    _SupportedOutlookImageFileExtensions = FileExtensions_Image;
                }

                return _SupportedOutlookImageFileExtensions;
            }
        }

    }
}
