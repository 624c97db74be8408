/*
 * Supplies a fixed observable list of four alignment choices, each pairing an icon character with
 * an English label.
 */
using System.Collections.ObjectModel;

namespace Syncfusion.XForms.RichTextEditor
{
    class DataSourceViewModel
    {
        /// <summary>
        /// Each is one Private Use Area character, which has no standard glyph, so it shows as
        /// intended only in a font that defines it.
        /// </summary>
        private const string LeftAlignment = "\ue704";
        private const string RightAlignment = "\ue706";
        private const string CenterAlignment = "\ue70c";
        private const string Justify = "\ue701";

        public ObservableCollection<AlignmentButtonDataSource> DataCollection { get; set; }

        public DataSourceViewModel()
        {
            // Items appear as left, center, right, justify, not in the order the constants are
            // declared.
            DataCollection = new ObservableCollection<AlignmentButtonDataSource>()
            {
                new AlignmentButtonDataSource()
                {
                    IconText=LeftAlignment,
                    Text="Align Left"
                },
                new AlignmentButtonDataSource()
                {
                    IconText=CenterAlignment,
                    Text="Align Center"
                },
                new AlignmentButtonDataSource()
                {
                    IconText=RightAlignment,
                    Text="Align Right"
                },
                new AlignmentButtonDataSource()
                {
                    IconText=Justify,
                    Text="Justify"
                }
            };


        }
    }
}
