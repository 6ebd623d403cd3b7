/*
 * A window that builds a flow-document table from the counts typed into text_Zeilen (rows) and
 * text_Spalten (columns) and appends it to the editor's currentTextbox. Each cell gets a black
 * 2-pixel border and the text "Cell" plus its column number.
 */
using System.Windows.Controls;
using System.Windows;
using System.Windows.Documents;
using System.Windows.Media;

namespace sfEditor_.Windows
{
    /// <summary>
    /// Interaction logic for TableCreator.xaml
    /// </summary>
    public partial class TableCreator : Window
    {
        Editor theEditor;

        public TableCreator(Editor editor)
        {
            InitializeComponent();
            this.theEditor = editor;
        }

        private void button1_Click(object sender, RoutedEventArgs e)
        {
            Table table = new Table();
            TableRowGroup rg = new TableRowGroup();
            table.RowGroups.Add(rg);

            int numZeilen = 0;
            int numSpalten = 0;

            // Nothing is added unless both boxes parse; zero or negative counts still append an
            // empty table. For 2 rows and 3 columns there are six cells, each row reading Cell 1,
            // Cell 2, Cell 3.
            if (int.TryParse(this.text_Spalten.Text,out numSpalten) && int.TryParse(this.text_Zeilen.Text,out numZeilen))
            {
                for (int i = 0; i < numZeilen; i++)
                {
                    // The row is added before its cells so that Rows[i] refers to it.
                    table.RowGroups[0].Rows.Add(new TableRow());
                    for (int ii = 0; ii < numSpalten; ii++)
                    {
                        TableCell tcell = new TableCell(new Paragraph(new Run("Cell " + (ii + 1))));
                        tcell.BorderBrush = Brushes.Black;
                        tcell.BorderThickness = new Thickness(2);
                        table.RowGroups[0].Rows[i].Cells.Add(tcell);
                    }
                }
                this.theEditor.currentTextbox.Document.Blocks.Add(table);

            }
        }
    }
}
