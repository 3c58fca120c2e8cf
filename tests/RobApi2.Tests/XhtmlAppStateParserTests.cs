using System.Linq;
using DRAVEVIO.Robotics.RobApi2.Parser;
using DRAVEVIO.Robotics.RobApi2.Parser.Forms;
using Xunit;

namespace RobApi2.Tests
{
    /// <summary>XHTMLAppStateParser (051): controller replies to AppState.</summary>
    public class XhtmlAppStateParserTests
    {
        private static string Page(string body)
        {
            return "<html xmlns=\"http://www.w3.org/1999/xhtml\"><head><title>io</title><base href=\"http://rc/\"/></head><body>"
                   + body + "</body></html>";
        }

        [Fact]
        public void ListReplyBecomesResourcesWithLinksAndProperties()
        {
            var state = XHTMLAppStateParser.ToAppState(Page(
                "<div class=\"status\"><span class=\"code\">-1</span><span class=\"msg\">partly</span></div>" +
                "<div class=\"state\"><a href=\"rw/ios\" rel=\"self\"/><a href=\"rw/ios?action=show\" rel=\"action\"/>" +
                "<a href=\"rw/ios?start=2\" rel=\"next\"/><ul>" +
                "<li class=\"ios-signal-li\" title=\"di1\"><a href=\"rw/ios/di1\" rel=\"self\"/><a href=\"rw/data/di1\" rel=\"data\"/>" +
                "<a href=\"rw/ios/di1/x\" class=\"x\"/><span class=\"lvalue\">1</span></li>" +
                "<li class=\"ios-signal-li\" title=\"do2\"><span class=\"lvalue\">0</span></li></ul></div>"));

            Assert.Equal(new object[] { "http://rc/", "io", -1, "partly" }, new object[] { state.BaseUrl, state.Title, state.Status.Code, state.Status.Message });
            var list = Assert.IsType<ResourceState>(state.State);
            Assert.Equal("http://rc/rw/ios?action=show", list.Action.Href);
            Assert.Equal("http://rc/rw/ios?start=2", list.Next);
            var di1 = list.GetResource("DI1");
            Assert.Equal(new[] { "ios-signal-li", "1", "http://rc/rw/ios/di1", "http://rc/rw/data/di1", "http://rc/rw/ios/di1/x" },
                new[] { di1.TypeName, di1["lvalue"], di1.Self.Href, di1.Data.Href, di1.GetLink("x").Href });
            Assert.Equal("0", list.GetResource("do2").GetResourceProperty("lvalue").Value);
        }

        [Fact]
        public void FormReplyKeepsItsFieldsAndDropsButtons()
        {
            var state = XHTMLAppStateParser.ToAppState(Page(
                "<div class=\"state\"><form id=\"set\" action=\"rw/ios/di1?action=set\" method=\"post\">" +
                "<input type=\"hidden\" name=\"1\" value=\"/rw/ios/di1;state\"/><input type=\"text\" name=\"lvalue\" value=\"0\"/>" +
                "<input type=\"checkbox\" name=\"force\" checked=\"false\"/><input type=\"radio\" name=\"mode\" value=\"a\" checked=\"checked\"/>" +
                "<select name=\"lstate\" multiple=\"\"><option value=\"block\"/><option value=\"unblock\" selected=\"selected\"/></select>" +
                "<input type=\"submit\" name=\"go\" value=\"Set\"/></form></div>"));

            var form = Assert.IsType<FormResourceState>(state.State).GetForm("set");
            Assert.Equal("http://rc/rw/ios/di1?action=set", form.Action);
            Assert.Equal(new[] { "lvalue", "force", "mode", "lstate" }, form.GetFormFields().Select(f => f.Name));
            Assert.Null(form.GetFormField("go"));
            Assert.Equal(FormFieldType.HIDDEN, form.GetFormField("1").FieldType);
            Assert.True(((CheckboxFormField)form.GetFormField("force")).Checked);
            var mode = Assert.IsType<RadioFormField>(form.GetFormField("mode"));
            Assert.Equal("a", mode.Value);
            var select = (SelectFormField)form.GetFormField("lstate");
            Assert.True(select.Multiple);
            Assert.Equal("unblock", select.GetSelectedOption());
        }

        [Fact]
        public void ListWinsOverFormsAndAMissingStateStaysNull()
        {
            var both = XHTMLAppStateParser.ToAppState(Page(
                "<div class=\"state\"><form name=\"f\" action=\"x\"><input type=\"text\" name=\"a\"/></form><ul><li class=\"t\" title=\"r\"/></ul></div>"));
            Assert.Equal("r", Assert.IsType<ResourceState>(both.State).Resources.Single().InstanceName);

            var none = XHTMLAppStateParser.ToAppState(Page("<div class=\"other\"/>"));
            Assert.Null(none.State);
            Assert.Null(none.Status);
        }
    }
}
