using System.Windows.Forms;
using Xunit;

namespace NorroRix.UserControls.Tests
{
    public class TextBoxTests
    {
        [Fact]
        public void RegularExpression_LeavingInvalidTextIsCanceled_AndBadPatternIsIgnored()
        {
            PLTextBox box = new PLTextBox { RegularExpressionString = @"^[a-z]+\d$" };
            box.RegularExpressionString = "([";
            TextBox other = new TextBox { Top = 40 };
            string log = "";
            box.LeaveCanceled += (s, e) => log += "canceled, selected " + box.SelectedText + "; ";
            box.LeaveSucceeded += (s, e) => log += "succeeded";
            using (Ui.Show(box, other))
            {
                Ui.Focus(box);
                Ui.Type(box, "ab");
                Assert.False(box.IsValid);
                Ui.Focus(other);
                Ui.Focus(box);
                box.Select(box.TextLength, 0);
                Ui.Type(box, "7");
                Assert.True(box.IsValid);
                Ui.Focus(other);
                Assert.Equal("canceled, selected ab; succeeded", log);
            }
        }

        private static PLTextBox[] Quartets()
        {
            PLTextBox[] boxes = new PLTextBox[4];
            for (int i = 3; i >= 0; i--)
            {
                boxes[i] = new PLTextBox { TextBoxStyle = TextBoxType.IPAddress, Left = i * 50, Width = 40, NextIPTextBox = i < 3 ? boxes[i + 1] : null };
            }
            return boxes;
        }

        [Fact]
        public void IPAddress_TakesUpToThreeDigits_AndMovesOnAfterTheThirdOrADot()
        {
            PLTextBox[] ip = Quartets();
            using (Ui.Show(ip))
            {
                Ui.Focus(ip[0]);
                Ui.Type(ip[0], "1a-2");
                Assert.Equal("12", ip[0].Text);
                Ui.Type(ip[0], ".");
                Assert.True(ip[1].Focused);
                Ui.Type(ip[1], "168");
                Assert.True(ip[2].Focused);
                Ui.Type(ip[1], "9");
                Assert.Equal("168", ip[1].Text);
                Ui.Type(ip[2], "5\b");
                Assert.Equal("", ip[2].Text);
            }
        }

        [Fact]
        public void IPAddress_ValidatesEachQuartet_AndAlwaysReturnsFocusWhenInvalid()
        {
            PLTextBox[] ip = Quartets();
            ip[0].Text = "256";
            ip[0].ReturnFocusIfInvalid = false;
            ip[0].ShortcutsEnabled = true;
            string log = "";
            ip[0].LeaveCanceled += (s, e) => log += "canceled, selected " + ip[0].SelectedText + "; ";
            ip[1].LeaveSucceeded += (s, e) => log += "succeeded " + ip[1].Text;
            using (Ui.Show(ip))
            {
                Assert.False(ip[0].ShortcutsEnabled);
                Assert.False(ip[0].IsValid);
                Ui.Focus(ip[0]);
                ip[0].Select(1, 0);
                // Mono changes the selection after OnGotFocus: call it as WM_SETFOCUS does.
                Ui.Call(ip[0], "OnGotFocus", System.EventArgs.Empty);
                Assert.Equal("256", ip[0].SelectedText);
                Ui.Focus(ip[1]);
                Ui.Focus(ip[2]);
                Assert.Equal("canceled, selected 256; succeeded 0", log);
                ip[0].Text = "255";
                Assert.True(ip[0].IsValid);
            }
        }
    }
}
