using System;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using Xunit;

namespace NorroRix.UserControls.Tests
{
    public class GridTests
    {
        public class Fruit
        {
            public string Name { get; set; }
            public int Qty { get; set; }
        }

        private static Bitmap Draw(DataGridView grid)
        {
            grid.ClearSelection();
            Bitmap bmp = new Bitmap(grid.Width, grid.Height);
            grid.DrawToBitmap(bmp, new Rectangle(Point.Empty, bmp.Size));
            return bmp;
        }

        private static Color[] Pixels(Bitmap bmp, DataGridView grid, int col, int row, int inset)
        {
            Rectangle r = grid.GetCellDisplayRectangle(col, row, false);
            r.Inflate(-inset, -inset);
            return Enumerable.Range(r.X, r.Width).SelectMany(x => Enumerable.Range(r.Y, r.Height).Select(y => bmp.GetPixel(x, y))).ToArray();
        }

        [Fact]
        public void ButtonColumn_DrawsDisabledCellGreyAndInvalidCellRed_AndCloneKeepsBoth()
        {
            DataGridView grid = new DataGridView { Dock = DockStyle.Fill, AllowUserToAddRows = false };
            grid.Columns.Add(new clsDataGridViewDisableButtonColumn());
            using (Ui.Show(grid))
            {
                grid.Rows.Add("ok");
                grid.Rows.Add("bad");
                grid.Rows.Add("off");
                ((clsDataGridViewDisableButtonCell)grid.Rows[1].Cells[0]).IsValid = false;
                clsDataGridViewDisableButtonCell off = (clsDataGridViewDisableButtonCell)grid.Rows[2].Cells[0];
                off.Enabled = false;
                off.IsValid = false;
                Bitmap bmp = Draw(grid);

                Func<Color, bool> red = c => c.R > 180 && c.G < 90 && c.B < 90;
                Func<int, float> darkest = row => Pixels(bmp, grid, 0, row, 4).Min(c => c.GetBrightness());
                Assert.Contains(Pixels(bmp, grid, 0, 1, 4), c => red(c));
                Assert.DoesNotContain(Pixels(bmp, grid, 0, 0, 4), c => red(c));
                Assert.DoesNotContain(Pixels(bmp, grid, 0, 2, 4), c => red(c));
                Assert.True(darkest(0) < 0.25f, "enabled text is dark");
                Assert.True(darkest(2) > 0.4f, "disabled text is grey");

                clsDataGridViewDisableButtonCell copy = (clsDataGridViewDisableButtonCell)off.Clone();
                Assert.False(copy.Enabled);
                Assert.False(copy.IsValid);
            }
        }

        [Fact]
        public void CheckBoxColumn_DisabledOrReadOnlyCellRefusesValue_AndIsDrawnDisabled()
        {
            DataGridView grid = new DataGridView { Dock = DockStyle.Fill, AllowUserToAddRows = false };
            grid.Columns.Add(new clsDataGridViewDisableCheckBoxColumn());
            using (Ui.Show(grid))
            {
                grid.Rows.Add(true);
                grid.Rows.Add(true);
                grid.Rows.Add(false);
                grid.Rows.Add(false);
                ((clsDataGridViewDisableCheckBoxCell)grid.Rows[1].Cells[0]).Enabled = false;
                ((clsDataGridViewDisableCheckBoxCell)grid.Rows[2].Cells[0]).Enabled = false;
                grid.Rows[3].Cells[0].ReadOnly = true;

                grid.Rows[0].Cells[0].Value = false;
                grid.Rows[1].Cells[0].Value = false;
                grid.Rows[2].Cells[0].Value = true;
                grid.Rows[3].Cells[0].Value = true;
                Assert.Equal(new object[] { false, true, false, false }, grid.Rows.Cast<DataGridViewRow>().Select(r => r.Cells[0].Value).ToArray());

                grid.Rows[0].Cells[0].Value = true;
                Bitmap bmp = Draw(grid);
                Color[] enabledChecked = Pixels(bmp, grid, 0, 0, 2);
                Color[] disabledChecked = Pixels(bmp, grid, 0, 1, 2);
                Color[] disabledUnchecked = Pixels(bmp, grid, 0, 2, 2);
                Assert.NotEqual(enabledChecked, disabledChecked);
                Assert.NotEqual(disabledUnchecked, disabledChecked);
                Assert.Equal(disabledUnchecked, Pixels(bmp, grid, 0, 3, 2));
            }
        }

        private static PLSortedBindingList<Fruit> Fruits()
        {
            PLSortedBindingList<Fruit> list = new PLSortedBindingList<Fruit>();
            list.Add(new Fruit { Name = "pear", Qty = 3 });
            list.Add(new Fruit { Name = "apple", Qty = 4 });
            list.Add(new Fruit { Name = "fig", Qty = 1 });
            list.Add(new Fruit { Name = null, Qty = 2 });
            list.Add(new Fruit { Name = "apple", Qty = 5 });
            return list;
        }

        [Fact]
        public void SortedBindingList_SortsByGridHeaderClick_AndRemovesSort()
        {
            PLSortedBindingList<Fruit> list = Fruits();
            DataGridView grid = new DataGridView { Dock = DockStyle.Fill, DataSource = list };
            ListBox box = new ListBox { Dock = DockStyle.Right, DataSource = list, DisplayMember = "Qty" };
            using (Ui.Show(grid, box))
            {
                Rectangle header = grid.GetCellDisplayRectangle(grid.Columns["Qty"].Index, -1, false);
                int lParam = ((header.Y + header.Height / 2) << 16) | (header.X + header.Width / 2);
                Ui.Send(grid, Ui.WM_LBUTTONDOWN, 1, lParam);
                Ui.Send(grid, Ui.WM_LBUTTONUP, 0, lParam);

                IBindingList bindingList = list;
                Assert.Equal(new[] { 1, 2, 3, 4, 5 }, list.Select(f => f.Qty));
                Assert.Equal(new[] { "1", "2", "3", "4", "5" }, Enumerable.Range(0, box.Items.Count).Select(i => box.GetItemText(box.Items[i])));
                Assert.Equal("Qty", bindingList.SortProperty.Name);
                Assert.True(bindingList.IsSorted);

                Ui.Send(grid, Ui.WM_LBUTTONDOWN, 1, lParam);
                Ui.Send(grid, Ui.WM_LBUTTONUP, 0, lParam);
                Assert.Equal(new[] { 5, 4, 3, 2, 1 }, list.Select(f => f.Qty));
                Assert.Equal(ListSortDirection.Descending, bindingList.SortDirection);

                bindingList.RemoveSort();
                Assert.Null(bindingList.SortProperty);
                Assert.Equal(ListSortDirection.Ascending, bindingList.SortDirection);
            }
        }

        [Fact]
        public void SortedBindingList_IsSortedWithRepeatedAndNullKeys_UntilAnItemChanges()
        {
            PLSortedBindingList<Fruit> list = Fruits();
            IBindingList bindingList = list;
            PropertyDescriptor name = TypeDescriptor.GetProperties(typeof(Fruit))["Name"];

            bindingList.ApplySort(name, ListSortDirection.Ascending);
            Assert.Equal(new[] { null, "apple", "apple", "fig", "pear" }, list.Select(f => f.Name));
            Assert.True(bindingList.IsSorted);

            bindingList.ApplySort(name, ListSortDirection.Descending);
            Assert.Equal(new[] { "pear", "fig", "apple", "apple", null }, list.Select(f => f.Name));
            Assert.True(bindingList.IsSorted);

            list[1].Name = "zebra";
            Assert.False(bindingList.IsSorted);

            IBindingList unnamed = new PLSortedBindingList<Fruit>();
            for (int i = 0; i < 20; i++)
            {
                unnamed.Add(new Fruit { Qty = i });
            }
            unnamed.ApplySort(name, ListSortDirection.Ascending);
            unnamed.ApplySort(name, ListSortDirection.Descending);
            Assert.True(unnamed.IsSorted);
        }
    }
}
