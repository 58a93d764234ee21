namespace NorroRix.UserControls.Example
{
    using System;
    using System.Drawing;
    using System.Windows.Forms;

    public class Fruit
    {
        public string Name { get; set; }
        public int Qty { get; set; }
        public bool Organic { get; set; }
    }

    public class ExampleForm : Form
    {
        private readonly DataGridView grid = new DataGridView { Bounds = new Rectangle(10, 10, 420, 150), AutoGenerateColumns = false, AllowUserToAddRows = false };
        private readonly PLTreeview treeFrom = new PLTreeview();
        private readonly PLTreeview treeTo = new PLTreeview();
        private readonly TextBox findPath = new TextBox { Bounds = new Rectangle(440, 200, 130, 20), Text = "Veg/Leek" };
        private readonly Label status = new Label { Bounds = new Rectangle(10, 330, 740, 20), BorderStyle = BorderStyle.Fixed3D };

        public ExampleForm()
        {
            this.Text = "NorroRix.UserControls";
            this.ClientSize = new Size(760, 360);

            PLSortedBindingList<Fruit> fruits = new PLSortedBindingList<Fruit>();
            fruits.Add(new Fruit { Name = "pear", Qty = 3, Organic = true });
            fruits.Add(new Fruit { Name = "apple", Qty = 0 });
            fruits.Add(new Fruit { Name = "fig", Qty = 1 });
            fruits.Add(new Fruit { Name = null, Qty = 2 });
            this.grid.Columns.Add(new DataGridViewTextBoxColumn { DataPropertyName = "Name", HeaderText = "Name" });
            this.grid.Columns.Add(new DataGridViewTextBoxColumn { DataPropertyName = "Qty", HeaderText = "Qty", Width = 50 });
            this.grid.Columns.Add(new clsDataGridViewDisableCheckBoxColumn { DataPropertyName = "Organic", HeaderText = "Organic", Width = 60 });
            this.grid.Columns.Add(new clsDataGridViewDisableButtonColumn { HeaderText = "Order", Text = "Order", UseColumnTextForButtonValue = true });
            this.grid.DataSource = fruits;
            // Each row's cells take their states from the row's data: again after each sort.
            this.grid.DataBindingComplete += (s, e) => this.SetCellStates();
            this.grid.Sorted += (s, e) => this.SetCellStates();
            this.grid.CellContentClick += (s, e) =>
            {
                clsDataGridViewDisableButtonCell cell = e.RowIndex < 0 ? null : this.grid[e.ColumnIndex, e.RowIndex] as clsDataGridViewDisableButtonCell;
                if (cell != null && cell.Enabled)
                {
                    this.Report("Order clicked: " + fruits[e.RowIndex].Name);
                }
            };

            PLTextBox[] ip = new PLTextBox[4];
            for (int i = 3; i >= 0; i--)
            {
                ip[i] = new PLTextBox { Name = "IP" + (i + 1), TextBoxStyle = TextBoxType.IPAddress, Bounds = new Rectangle(10 + (i * 45), 175, 40, 20), NextIPTextBox = i < 3 ? ip[i + 1] : null };
                this.Watch(ip[i]);
            }

            PLTextBox code = new PLTextBox { Name = "Code (two letters, four digits)", RegularExpressionString = @"^[A-Z]{2}\d{4}$", Bounds = new Rectangle(200, 175, 100, 20) };
            this.Watch(code);

            PLNumericUpDown percent = new PLNumericUpDown { Name = "Percent", Maximum = 100, Bounds = new Rectangle(310, 175, 60, 20) };
            percent.LeaveCanceled += (s, e) => this.Report("LeaveCanceled: " + percent.Name);
            percent.LeaveSucceeded += (s, e) => this.Report("LeaveSucceeded: " + percent.Name);

            PLComboBox colour = new PLComboBox { AllowDropDown = false, DropDownStyle = ComboBoxStyle.DropDownList, Bounds = new Rectangle(10, 210, 120, 20) };
            colour.Items.AddRange(new object[] { "red", "green", "blue" });
            colour.SelectedIndex = 0;
            colour.OpenDialog += (s, e) =>
            {
                colour.SelectedIndex = (colour.SelectedIndex + 1) % colour.Items.Count;
                this.Report("OpenDialog: colour set to " + colour.Text);
            };

            foreach (PLTreeview tree in new[] { this.treeFrom, this.treeTo })
            {
                tree.CheckBoxes = true;
                tree.EnhancedChecking = true;
                tree.EnhancedDoubleClick = true;
                tree.EnhancedSelect = true;
                tree.MouseDoubleClick += (s, e) => this.Report("MouseDoubleClick: " + ((PLTreeview)s).SelectedNode?.Text);
            }

            this.treeFrom.Bounds = new Rectangle(440, 10, 150, 180);
            this.treeTo.Bounds = new Rectangle(600, 10, 150, 180);
            TreeNode fruit = this.treeFrom.Nodes.FindOrCreateNode("Fruit");
            fruit.Nodes.FindOrCreateNode("Pear");
            fruit.Nodes.FindOrCreateNode("Apple");
            fruit.Nodes.FindOrCreateNode("Fig", "Fig", "locked");
            TreeNode veg = this.treeFrom.Nodes.InsertNodeAlphabetically("Vegetables", "Veg", null);
            veg.Nodes.InsertNodeAlphabetically("Leek", "Leek", null).Nodes.FindOrCreateNode("Baby leek");
            veg.Nodes.InsertNodeAlphabetically("Kale", "Kale", null);
            this.treeTo.Nodes.FindOrCreateNode("Fruit").Nodes.FindOrCreateNode("Cherry");

            Button move = new Button { Text = "Move selected >", Bounds = new Rectangle(600, 198, 150, 24) };
            move.Click += (s, e) =>
            {
                bool moved = this.treeFrom.MoveNodeToAnotherTree(this.treeTo, null, true, n => !"locked".Equals(n.Tag));
                this.Report(moved ? "Moved" : "Move refused");
            };

            Button find = new Button { Text = "Find", Bounds = new Rectangle(440, 225, 130, 24) };
            find.Click += (s, e) =>
            {
                TreeNode found = this.treeFrom.FindNode(this.findPath.Text, "/");
                if (found != null)
                {
                    found.ForceVisible();
                    this.treeFrom.SelectedNode = found;
                }

                this.Report(found != null ? "Found: " + found.Text : "Not found: " + this.findPath.Text);
            };

            this.Controls.AddRange(new Control[] { this.grid, code, percent, colour, this.treeFrom, this.treeTo, move, this.findPath, find, this.status });
            this.Controls.AddRange(ip);
        }

        private void SetCellStates()
        {
            foreach (DataGridViewRow row in this.grid.Rows)
            {
                Fruit fruit = (Fruit)row.DataBoundItem;
                clsDataGridViewDisableButtonCell order = (clsDataGridViewDisableButtonCell)row.Cells[3];
                order.Enabled = fruit.Qty > 0;
                order.IsValid = fruit.Name != null;
                ((clsDataGridViewDisableCheckBoxCell)row.Cells[2]).Enabled = fruit.Qty > 0;
            }
        }

        private void Watch(PLTextBox box)
        {
            box.LeaveCanceled += (s, e) => this.Report("LeaveCanceled: " + box.Name);
            box.LeaveSucceeded += (s, e) => this.Report("LeaveSucceeded: " + box.Name);
        }

        private void Report(string text)
        {
            this.status.Text = text;
        }
    }

    public static class Program
    {
        [STAThread]
        public static void Main()
        {
            Application.EnableVisualStyles();
            Application.Run(new ExampleForm());
        }
    }
}
