/*
 * Holds two string values, an id and a score, and has only an empty parameterless constructor.
 */
using System.Windows.Forms;
using LateBindingApi.Core;

using NetOffice.OfficeApi;
using NetOffice.OfficeApi.Tools;
using NetOffice.OfficeApi.Tools.Utils;
using NetOffice.WordApi;
using NetOffice.WordApi.Enums;

namespace MXReport
{
    class CodingSort
    {
        public string id;
        public string score;
        
        public CodingSort()
        {
        }

    }
}
