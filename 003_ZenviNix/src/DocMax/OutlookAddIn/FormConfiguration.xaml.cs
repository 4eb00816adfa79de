/*
 * WPF window for editing configuration, where clicking the button saves through the view model set
 * as its DataContext and then closes, while any failure goes to the shared exception handler.
 */
namespace ZenviNix.DocMax.OutlookAddIn
{
  using System;
  using System.Diagnostics.CodeAnalysis;
  using System.Windows;

  public partial class FormConfiguration : Window
  {
    public FormConfiguration()
    {
      this.InitializeComponent();
    }

    // ==================================================================================================
    [SuppressMessage("ReSharper", "UnusedParameter.Local", Justification = "Wpf")]
    private void Button_Click(object sender, RoutedEventArgs e)
    {
      // The DataContext must be a ConfigurationViewModel, or the cast throws and is handled below.
      try
      {
        ((ConfigurationViewModel)this.DataContext).Save();
        // Runs only after Save returns without throwing.
        this.Close();
      }
      catch (Exception exception)
      {
        // On failure the window stays open with its edits.
        ExceptionHandler.HandleException(exception, "Exception saving the configuration form.");
      }
    }
  }
}
