/*
 * Moves each tree node's indent object left in proportion to its depth and shrinks it, measuring
 * from its first-seen x.
 */
using UnityEngine;

namespace FairyGUI {
	public class TreeViewRes : TreeView {
		public TreeViewRes(GList list) : base(list) {
		}
		protected override void indentDid(TreeNode node, GObject indentObj) {
			if (indentObj != null) {
				if (indentObj.data == null) {
					// Storing the starting x once keeps repeated calls from compounding the shift.
					indentObj.data = indentObj.x;
				}
				// For example, level 3 with indent 20 places it 40 left of the stored x.
				indentObj.x = (float)indentObj.data - (node.level - 1) * indent;
				indentObj.SetScale(0.7f, 0.7f);
			}
		}
	}
}
