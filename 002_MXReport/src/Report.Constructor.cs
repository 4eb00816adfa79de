/*
 * Gives the partial Report class a parameterless constructor that runs no setup of its own.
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
    partial class Report
    {
        public Report()
        {
        }
    }
}
