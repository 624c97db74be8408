// Stand-in for Syncfusion SfComboBox (Syncfusion.SfComboBox.XForms): the assembly-named namespace
// that callers import.
namespace Syncfusion.SfComboBox.XForms
{
    internal static class ComboBoxAssembly
    {
    }
}
