using ZenviNix.DocMax.OutlookAddIn.Properties;

namespace ZenviNix.DocMax.OutlookAddIn
{
    /// <summary>
    /// The configuration window's data; Save writes the settings it changed.
    /// </summary>
    public class ConfigurationViewModel
    {
        public void Save()
        {
            Settings.Default.Save();
        }
    }
}
