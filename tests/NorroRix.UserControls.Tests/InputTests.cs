using System.Windows.Forms;
using Xunit;

namespace NorroRix.UserControls.Tests
{
    public class InputTests
    {
        [Fact]
        public void ComboBox_WithoutDropDown_SwallowsClickKeyAndWheel_AndRaisesOpenDialog()
        {
            PLComboBox combo = new PLComboBox { DropDownStyle = ComboBoxStyle.DropDownList, AllowDropDown = false };
            combo.Items.AddRange(new object[] { "one", "two" });
            int opened = 0;
            combo.OpenDialog += (s, e) => opened++;
            using (Ui.Show(combo))
            {
                Ui.Send(combo, Ui.WM_LBUTTONDOWN, 1, (5 << 16) | 5);
                Ui.Send(combo, Ui.WM_KEYDOWN, (int)Keys.Down, 0);
                Ui.Send(combo, Ui.WM_MOUSEWHEEL, -120 << 16, 0);
                Assert.Equal(3, opened);
                Assert.False(combo.DroppedDown);
                Assert.Equal(-1, combo.SelectedIndex);

                combo.AllowDropDown = true;
                Ui.Send(combo, Ui.WM_LBUTTONDOWN, 1, (5 << 16) | 5);
                Assert.True(combo.DroppedDown);
                Assert.Equal(3, opened);
                combo.DroppedDown = false;
            }
        }

        private static string LeaveAfterTyping(PLNumericUpDown upDown, string typed)
        {
            TextBox other = new TextBox { Top = 40 };
            Control edit = upDown.Controls[0] is TextBox ? upDown.Controls[0] : upDown.Controls[1];
            string log = "";
            upDown.LeaveCanceled += (s, e) => log += "canceled, selected " + ((TextBox)edit).SelectedText;
            upDown.LeaveSucceeded += (s, e) => log += "succeeded";
            using (Ui.Show(upDown, other))
            {
                Ui.Focus(edit);
                upDown.Select(0, upDown.Text.Length);
                Ui.Type(edit, typed);
                // .NET raises KeyUp on the up-down for text typed into its edit box; Mono does not.
                Ui.Call(upDown, "OnKeyUp", new KeyEventArgs(Keys.Enter));
                Ui.Focus(other);
                return log + ", text " + upDown.Text;
            }
        }

        [Fact]
        public void NumericUpDown_LeavingTextItDidNotAccept_IsCanceled_ElseSucceeds()
        {
            Assert.Equal("canceled, selected 100, text 100", LeaveAfterTyping(new PLNumericUpDown { Maximum = 100 }, "300"));
            Assert.Equal("succeeded, text 50", LeaveAfterTyping(new PLNumericUpDown { Maximum = 100 }, "50"));
        }

        [Fact]
        public void NumericUpDown_Hexadecimal_AndReturnFocusOff()
        {
            Assert.Equal("succeeded, text FF", LeaveAfterTyping(new PLNumericUpDown { Maximum = 255, Hexadecimal = true }, "FF"));
            Assert.Equal("canceled, selected FF, text FF", LeaveAfterTyping(new PLNumericUpDown { Maximum = 255, Hexadecimal = true }, "1FF"));
            Assert.Equal(", text 100", LeaveAfterTyping(new PLNumericUpDown { Maximum = 100, ReturnFocusIfInvalid = false }, "300"));
        }
    }
}
