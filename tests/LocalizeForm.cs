using System.Windows.Forms;

namespace LANBERIO.Tests
{
    /// <summary>
    /// A form with a button, as the designer writes it, localised by LocalizeForm.resx and LocalizeForm.zh-CN.resx.
    /// </summary>
    public class LocalizeForm : Form
    {
        public Button button1;

        public LocalizeForm()
        {
            button1 = new Button();
            button1.Name = "button1";
            button1.Text = "Save";
            Controls.Add(button1);
            Text = "Order";
        }
    }
}
