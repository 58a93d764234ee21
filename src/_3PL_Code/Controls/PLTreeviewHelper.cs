/*
 * Extension helpers for WinForms trees: they find a node by a delimited path of node names, insert
 * nodes into a collection kept sorted by text, and move a node with its subtree into another tree.
 * A move rebuilds the node's ancestor chain in the target through FindOrCreateNode. It then copies
 * the subtree with InsertNodeAlphabetically and removes the source nodes along with any ancestors
 * left empty. Copied nodes that were visible before are shown again through ForceVisible.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;



namespace NorroRix.UserControls
{
	public static class PLTreeviewHelper
	{
		public static TreeNode FindNode(this TreeView treeview, string path, string seperator)
		{
			if (treeview == null)
				return null;
			if (seperator == null) throw new ArgumentNullException("seperator");
			if (string.IsNullOrEmpty(path))
			{
				return null;
			}

			// Every character of the separator string acts as a delimiter, and matching starts at
			// the root collection as level 0.
			return FindNodeFromCollection(treeview.Nodes, path, seperator.ToCharArray(), 0);
		}

		/// <summary>
		/// Resolves one path segment per level by node Name, so "a/b" finds root "a" and then its
		/// child "b"; zero or several matches at any level yield null.
		/// </summary>
		private static TreeNode FindNodeFromCollection(TreeNodeCollection tnc, string path, char[] seperator, int level)
		{
			string [] arrNodeNames = path.Split(seperator);
			int iArrayLength = level + 1;
			if (arrNodeNames.Length < iArrayLength)
			{
				return null;
			}
			TreeNode [] arrTreeNodes = tnc.Find(arrNodeNames[level], false);
			if (arrTreeNodes.Length != 1)
			{
				return null;
			}
			else
			{
				if     (arrNodeNames.Length == iArrayLength)
				{
					return arrTreeNodes[0];
				}
				else
				{
					return FindNodeFromCollection(arrTreeNodes[0].Nodes, path, seperator, level + 1);
				}
			}
		}

		public static TreeNode FindOrCreateNode(this TreeNodeCollection tnc, string sText)
		{
			// The text doubles as the key, and the tag is an empty string.
			return PLTreeviewHelper.FindOrCreateNode(tnc, sText, sText, string.Empty);
		}

		public static TreeNode FindOrCreateNode(this TreeNodeCollection tnc, string sText, string strKey, object oNodeTag)
		{
			return PLTreeviewHelper.InsertNodeAlphabetically(tnc, sText, strKey, oNodeTag);
		}

		public static TreeNode InsertNodeAlphabetically(this TreeNodeCollection tnc, string strNodeText, string strKey, object oNodeTag)
		{
			// First check for node in collection.

			if (tnc == null)
				throw new ArgumentNullException("tnc");
			if (string.IsNullOrEmpty(strNodeText))
				throw new ArgumentNullException("strNodeText");
			if (string.IsNullOrEmpty(strKey))
				throw new ArgumentNullException("strKey");

			// A node whose Name equals the key is returned as it is, even if its text differs from
			// strNodeText.
			TreeNode[] arrTreeNode = tnc.Find(strKey, false);
			if (arrTreeNode.Length != 0)
			{
				return tnc[strKey];
			}


			// Insert new node: binary search.
			int iLowerLimit = 0;
			int iUpperLimit = tnc.Count;
			int iNewIndex = 0;
			// Lower-bound search that is valid only if the collection is already sorted by Text:
			// for texts A, C, E and new text D, index 1 (C) moves the low limit to 2, index 2 (E)
			// moves the high limit to 2, so D goes in at index 2.
			while (iLowerLimit < iUpperLimit)
			{
				iNewIndex = (iLowerLimit + iUpperLimit) / 2;
				if (tnc[iNewIndex].Text.CompareTo(strNodeText) < 0)
					iLowerLimit = iNewIndex + 1;   // Consider indexes greater than iNewIndex
                else
                    iUpperLimit = iNewIndex;   // Consider indexes less than iNewIndex
            }

			TreeNode oNewTreeNode = tnc.Insert(iLowerLimit, strNodeText);
			oNewTreeNode.Name = strKey;
			oNewTreeNode.Tag = oNodeTag;

			return oNewTreeNode;
		}

		public static void MoveNodeToAnotherTree(this TreeView treeFrom, TreeView treeTo, TreeNode nodeSelected, bool bCheckForExpanded)
		{
			MoveNodeToAnotherTree(treeFrom, treeTo, nodeSelected, bCheckForExpanded, x => true);
		}

		public static bool MoveNodeToAnotherTree(this TreeView treeFrom, TreeView treeTo,
												 TreeNode nodeSelected, bool bCheckForExpanded,
												 Func<TreeNode, bool> IsMoveable)
		{
			// Sanity checks.
			if (treeFrom == null)
				return false;

			if (treeTo == null)
				throw new ArgumentNullException("treeTo");

			if (IsMoveable == null)
				throw new ArgumentNullException("IsMoveable");

			bool bReturn = true;

			// Get currently selected node in source tree.
			if (nodeSelected == null)
			{
				nodeSelected = treeFrom.SelectedNode;
				if (nodeSelected == null)
				{
					return false;
				}
			}

			// Make a stack to hold the parents of the selected node.
			Stack<TreeNode> nodeParentStack = new Stack<TreeNode>();

			// Start by working with the collection nodes above the copy node.
			TreeNodeCollection tncTo = treeTo.Nodes;

			// Load the stack with parents.
			for (TreeNode tnParent = nodeSelected.Parent; tnParent != null; tnParent = tnParent.Parent)
			{
				nodeParentStack.Push(tnParent);
			}

			// Pop off each parent and find/make target parent in Destination tree.
			while (nodeParentStack.Count > 0)
			{
				// Popping yields the root-most ancestor first, so each target level is found or
				// created under the one before it.
				TreeNode nodeParentCurr = nodeParentStack.Pop();
				// A parent refused by the filter clears the result, but the loop goes on with
				// tncTo left at the last accepted level, and the selected node is then not added.
				if (IsMoveable(nodeParentCurr))
				{
					TreeNode tnCurr = tncTo.FindOrCreateNode(nodeParentCurr.Text, nodeParentCurr.Name, nodeParentCurr.Tag);
					tncTo = tnCurr.Nodes;
				}
				else
				{
					bReturn = false;
				}
			}

			if (bReturn)
			{
				bReturn = AddNodesAndChildren(tncTo, nodeSelected, bCheckForExpanded, IsMoveable, true);
			}
			return bReturn;
		}

		/// <summary>
		/// Copies tn into tncTo and recurses over its children; a refused descendant fails the
		/// branch, and source nodes are removed only when their whole subtree was copied.
		/// </summary>
		private static bool AddNodesAndChildren(TreeNodeCollection tncTo,
												TreeNode tn,
												bool bCheckForExpanded,
												Func<TreeNode, bool> IsMoveable,
												bool deleteAfterAdd)
		{
			if (!IsMoveable(tn))
			{
				return false;
			}

			TreeNode tnCopyCurr = tncTo.InsertNodeAlphabetically(tn.Text, tn.Name, tn.Tag);

			bool success = true;
			// Read before any removal, since a removed node is no longer visible.
			bool bWasVisible = tn.IsVisible;

			Stack<TreeNode> nodeChildStack = new Stack<TreeNode>();

			foreach (TreeNode child in tn.Nodes)
			{
				nodeChildStack.Push(child);
			}

			// Pop off each node and add it in order and then move on to its children.
			while (nodeChildStack.Count > 0)
			{
				// Stack order reverses the children, which does not matter because each copy is
				// placed alphabetically.
				TreeNode nodeChildCurr = nodeChildStack.Pop();
				if (!AddNodesAndChildren(tnCopyCurr.Nodes, nodeChildCurr, bCheckForExpanded, IsMoveable, deleteAfterAdd))
				{
					success = false;
				}	
			}

			if (bCheckForExpanded && bWasVisible)
			{
                tnCopyCurr.ForceVisible();
			}

			if (deleteAfterAdd && success)
			{
				// Removal climbs upward, deleting tn and then each ancestor left without children,
				// which can include the moved node's source parents.
				while (tn != null && tn.Nodes.Count == 0)
				{
					TreeNode parent = tn.Parent;
					tn.Remove();
					tn = parent;
				}
			}

			return success;
		}

        public static void ForceVisible(this TreeNode tn)
        {
            if (tn == null) throw new ArgumentNullException("tn");
            // A PLTreeview uses its own ForceTreeNodeVisible, and any other tree falls back to
            // EnsureVisible.
            PLTreeview plt = tn.TreeView as PLTreeview;

            if (plt == null)
            {
                tn.EnsureVisible();
                return;
            }
            plt.ForceTreeNodeVisible(tn);
        }
	}
}
