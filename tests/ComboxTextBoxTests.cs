/*
 * Unit tests that drive ComboxTextBox directly, without a page. One test posts a value and checks
 * that Text updates, that TextChanged is raised exactly once, and that reposting the same value
 * reports no change. The other checks how SelectDatas becomes a quoted script list.
 */
using System.Collections.Specialized;
using System.Web;
using MyWebCtrls;
using Xunit;

namespace WebCtrls.Tests
{
    public class ComboxTextBoxTests
    {
        [Fact]
        public void PostedValueBecomesTextAndRaisesTextChanged()
        {
            ComboxTextBox box = new ComboxTextBox();
            box.ID = "myCTB";
            box.Text = "DemoUser";
            int raised = 0;
            box.TextChanged += (sender, e) => raised++;
            NameValueCollection post = new NameValueCollection();
            post["myCTB"] = "japan";

            Assert.True(box.LoadPostData("myCTB", post));
            Assert.Equal("japan", box.Text);
            box.RaisePostDataChangedEvent();
            Assert.Equal(1, raised);
            // The second load finds Text already equal to the posted value, so it must report no
            // change.
            Assert.False(box.LoadPostData("myCTB", post));
        }

        [Fact]
        public void FormatedDatasQuotesAndEncodesEachValue()
        {
            ComboxTextBox box = new ComboxTextBox();
            // With SelectDatas unset, the list is an empty string rather than a pair of quotes.
            Assert.Equal("", box.FormatedDatas);

            box.SelectDatas = "china|cote d'ivoire|usa";
            // the apostrophe is escaped as the runtime's encoder does it (\' or \u0027)
            Assert.Equal("'china','" + HttpUtility.JavaScriptStringEncode("cote d'ivoire") + "','usa'", box.FormatedDatas);
        }
    }
}
