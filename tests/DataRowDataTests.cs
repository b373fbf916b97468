/*
 * Checks that a DataRowData wrapping a DataRow shows the named column as its text in a ComboBox
 * and hands back the same row object it wraps.
 */
using System.Data;
using System.Windows.Forms;
using LANBERIO;
using Xunit;

public class DataRowDataTests
{
    [Fact]
    public void ComboBoxShowsDisplayFieldAndGivesRowBack()
    {
        DataTable dt = new DataTable();
        dt.Columns.Add("ID", typeof(int));
        dt.Columns.Add("Name");
        dt.Rows.Add(1, "甲");
        dt.Rows.Add(2, "乙");

        using (Form form = new Form())
        using (ComboBox combo = new ComboBox())
        {
            form.Controls.Add(combo);
            foreach (DataRow dr in dt.Rows)
            {
                combo.Items.Add(new DataRowData(dr, "Name"));
            }
            // Index 1 must show the second row's Name, while GetItemText on item 0 shows the
            // first, so each item's text comes from its own row's named column.
            combo.SelectedIndex = 1;

            Assert.Equal("乙", combo.Text);
            Assert.Equal("甲", combo.GetItemText(combo.Items[0]));
            Assert.Same(dt.Rows[1], ((DataRowData)combo.SelectedItem).DataRow);
        }
    }
}
