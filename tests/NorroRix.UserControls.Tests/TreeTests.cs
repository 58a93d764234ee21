using System;
using System.Linq;
using System.Windows.Forms;
using Xunit;

namespace NorroRix.UserControls.Tests
{
    public class TreeTests
    {
        private static TreeNode Add(TreeNodeCollection nodes, string key)
        {
            return nodes.Add(key, key);
        }

        private static string Texts(TreeNodeCollection nodes)
        {
            return string.Join(",", nodes.Cast<TreeNode>().Select(n => n.Text + (n.Nodes.Count > 0 ? "(" + Texts(n.Nodes) + ")" : "")));
        }

        private static string Checked(TreeNodeCollection nodes)
        {
            return string.Join("", nodes.Cast<TreeNode>().Select(n => (n.Checked ? n.Text : "") + Checked(n.Nodes)));
        }

        [Fact]
        public void EnhancedChecking_PropagatesToChildrenAndParents()
        {
            PLTreeview tree = new PLTreeview { CheckBoxes = true, EnhancedChecking = true };
            TreeNode w = Add(tree.Nodes, "W");
            Add(w.Nodes, "A");
            TreeNode b = Add(w.Nodes, "B");
            TreeNode x = Add(b.Nodes, "X");
            Add(b.Nodes, "Y");
            using (Ui.Show(tree))
            {
                w.Checked = true;
                Assert.Equal("WABXY", Checked(tree.Nodes));
                x.Checked = false;
                Assert.Equal("AY", Checked(tree.Nodes));
                x.Checked = true;
                Assert.Equal("WABXY", Checked(tree.Nodes));
                b.Checked = false;
                Assert.Equal("A", Checked(tree.Nodes));
            }
        }

        private static void MouseDown(PLTreeview tree, TreeNode node, int clicks)
        {
            Ui.Call(tree, "OnMouseDown", new MouseEventArgs(MouseButtons.Left, clicks, node.Bounds.X + 2, node.Bounds.Y + 2, 0));
        }

        [Fact]
        public void EnhancedDoubleClick_KeepsNodeAsItIs_AndForceVisibleGoesPast()
        {
            PLTreeview tree = new PLTreeview { EnhancedDoubleClick = true, EnhancedSelect = true, Height = 200 };
            TreeNode a = Add(tree.Nodes, "A");
            Add(a.Nodes, "A1");
            TreeNode b = Add(tree.Nodes, "B");
            TreeNode b11 = Add(Add(b.Nodes, "B1").Nodes, "B11");
            int doubleClicks = 0;
            tree.MouseDoubleClick += (s, e) => doubleClicks++;
            using (Ui.Show(tree))
            {
                MouseDown(tree, b, 1);
                Assert.Same(b, tree.SelectedNode);

                // A double-click on a node's label: the native tree toggles it on the second press.
                MouseDown(tree, a, 1);
                MouseDown(tree, a, 2);
                a.Toggle();
                Ui.Call(tree, "OnMouseDoubleClick", new MouseEventArgs(MouseButtons.Left, 2, 0, 0, 0));
                Assert.False(a.IsExpanded);
                Assert.Equal(1, doubleClicks);
                Assert.Same(a, tree.SelectedNode);

                b11.ForceVisible();
                Assert.True(b11.IsVisible);

                tree.OverrideExpandCollapse = true;
                a.Expand();
                Assert.True(a.IsExpanded);

                // A double-click on the plus/minus button: each press toggles, and no double-click is raised.
                MouseDown(tree, a, 1);
                a.Collapse();
                MouseDown(tree, a, 2);
                a.Expand();
                Ui.Call(tree, "OnMouseDoubleClick", new MouseEventArgs(MouseButtons.Left, 2, 0, 0, 0));
                Assert.True(a.IsExpanded);
                Assert.Equal(1, doubleClicks);
            }
        }

        [Fact]
        public void FindNode_FollowsThePathOfKeys()
        {
            TreeView tree = new TreeView();
            TreeNode z = Add(Add(Add(tree.Nodes, "W").Nodes, "B2").Nodes, "Z");
            Add(tree.Nodes["W"].Nodes, "B1");

            Assert.Same(z, tree.FindNode("W/B2/Z", "/"));
            Assert.Same(z.Parent, tree.FindNode("W/B2", "/"));
            Assert.Null(tree.FindNode("W/B1/Z", "/"));
            Assert.Null(tree.FindNode("", "/"));
            Assert.Throws<ArgumentNullException>(() => tree.FindNode("W", null));
        }

        [Fact]
        public void FindOrCreateNode_InsertsAlphabetically_AndFindsByKey()
        {
            TreeView tree = new TreeView();
            TreeNode pear = tree.Nodes.FindOrCreateNode("pear");
            tree.Nodes.FindOrCreateNode("apple");
            tree.Nodes.InsertNodeAlphabetically("fig", "f", 7);
            tree.Nodes.FindOrCreateNode("kiwi", "k", null);

            Assert.Equal("apple,fig,kiwi,pear", Texts(tree.Nodes));
            Assert.Same(pear, tree.Nodes.FindOrCreateNode("pear"));
            Assert.Equal(7, tree.Nodes.InsertNodeAlphabetically("other text", "f", null).Tag);
            Assert.Equal(4, tree.Nodes.Count);
            Assert.Throws<ArgumentNullException>(() => tree.Nodes.InsertNodeAlphabetically("", "e", null));
            Assert.Throws<ArgumentNullException>(() => tree.Nodes.FindOrCreateNode("egg", "", null));
        }

        [Fact]
        public void MoveNodeToAnotherTree_RebuildsParents_AndRemovesEmptiedOnes()
        {
            TreeView from = new TreeView();
            TreeView to = new TreeView();
            TreeNode w = Add(from.Nodes, "W");
            TreeNode b1 = Add(w.Nodes, "B1");
            TreeNode z = Add(Add(w.Nodes, "B2").Nodes, "Z");
            Add(z.Nodes, "Z2");
            Add(z.Nodes, "Z1");
            Add(Add(to.Nodes, "W").Nodes, "C");

            Assert.True(from.MoveNodeToAnotherTree(to, z, false, n => true));
            Assert.Equal("W(B1)", Texts(from.Nodes));
            Assert.Equal("W(B2(Z(Z1,Z2)),C)", Texts(to.Nodes));

            from.SelectedNode = b1;
            from.MoveNodeToAnotherTree(to, null, false);
            Assert.Equal("", Texts(from.Nodes));
            Assert.Equal("W(B1,B2(Z(Z1,Z2)),C)", Texts(to.Nodes));

            TreeNode z1 = to.FindNode("W/B2/Z/Z1", "/");
            Assert.False(to.MoveNodeToAnotherTree(from, z1.Parent, false, n => n != z1));
            Assert.Same(z1, to.FindNode("W/B2/Z/Z1", "/"));

            TreeView shownFrom = new TreeView { Dock = DockStyle.Left };
            TreeView shownTo = new TreeView { Dock = DockStyle.Right };
            TreeNode y = Add(Add(shownFrom.Nodes, "W").Nodes, "Y");
            Add(y.Nodes, "Y1");
            Add(Add(shownTo.Nodes, "W").Nodes, "C");
            using (Ui.Show(shownFrom, shownTo))
            {
                y.Parent.Expand();
                Assert.True(shownFrom.MoveNodeToAnotherTree(shownTo, y, true, n => true));
                Assert.True(shownTo.FindNode("W/Y", "/").IsVisible);
            }
        }
    }
}
