/*
 * Checks that LocalizeManager changes only the form instance it is given, takes only some
 * properties from resources, and that switching to the invariant culture restores the default
 * texts over a value set in code.
 */
using System.Globalization;
using LANBERIO;
using LANBERIO.Tests;
using Xunit;

public class LocalizeTests
{
    [Fact]
    public void ChangesOneFormInstanceAndOnlyAllowedProperties()
    {
        using (LocalizeForm form = new LocalizeForm())
        using (LocalizeForm other = new LocalizeForm())
        {
            new LocalizeManager("zh-CN").ChangeLanguage(form);
            Assert.Equal("订单", form.Text);
            Assert.Equal("保存", form.button1.Text);
            // AccessibleName stays empty, so not every property is taken from resources.
            Assert.Equal("", form.button1.AccessibleName ?? "");
            Assert.Equal("Order", other.Text);
            Assert.Equal("Save", other.button1.Text);

            form.Text = "changed";
            new LocalizeManager(CultureInfo.InvariantCulture).ChangeLanguage(form);
            Assert.Equal("Order", form.Text);
            Assert.Equal("Save", form.button1.Text);
        }
    }
}
