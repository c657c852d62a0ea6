/*
 * Draws the three check-box images once in the constructor and keeps each node's Checked flag and
 * StateImageIndex in step. A left click on a box changes Checked, which raises AfterCheck;
 * OnAfterCheck then pushes the new state down the whole subtree and recomputes every ancestor from
 * its children. The m_busy flag stops the Checked writes made during that pass from starting
 * another pass.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace BelsaNor
{
    // A tree with check boxes drawn from the state images: StateImageIndex 0 = unchecked, 1 = checked, 2 = partly checked.
    // A click on a box toggles it; children follow their parent, and a parent shows whether all, some or none of its children are checked.
    public class TriStateTreeView : TreeView
    {
        /// <summary>
        /// True only while OnAfterCheck updates nodes; nested calls return before
        /// base.OnAfterCheck, so AfterCheck handlers hear only of the node the user changed.
        /// </summary>
        private bool m_busy;

        public TriStateTreeView()
        {
            ImageList states = new ImageList();
            states.ImageSize = new Size(16, 16);
            // The images are added in this order, so they sit at indexes 0, 1 and 2; Checked |
            // Inactive draws the greyed tick used for partly checked.
            foreach (ButtonState state in new[] { ButtonState.Normal, ButtonState.Checked, ButtonState.Checked | ButtonState.Inactive })
            {
                Bitmap box = new Bitmap(16, 16);
                using (Graphics g = Graphics.FromImage(box))
                {
                    ControlPaint.DrawCheckBox(g, new Rectangle(2, 2, 13, 13), state | ButtonState.Flat);
                }
                states.Images.Add(box);
            }
            StateImageList = states;
        }

        protected override void OnNodeMouseClick(TreeNodeMouseClickEventArgs e)
        {
            if (e.Button == MouseButtons.Left && HitTest(e.Location).Location == TreeViewHitTestLocations.StateImage)
            {
                // A partly checked node (index 2) becomes checked, since only index 1 counts as
                // checked.
                e.Node.Checked = e.Node.StateImageIndex != 1;
            }
            base.OnNodeMouseClick(e);
        }

        protected override void OnAfterCheck(TreeViewEventArgs e)
        {
            if (m_busy)
            {
                return;
            }
            m_busy = true;
            try
            {
                SetState(e.Node, e.Node.Checked);
                for (TreeNode parent = e.Node.Parent; parent != null; parent = parent.Parent)
                {
                    int checkedCount = 0, partCount = 0;
                    foreach (TreeNode child in parent.Nodes)
                    {
                        checkedCount += child.StateImageIndex == 1 ? 1 : 0;
                        partCount += child.StateImageIndex == 2 ? 1 : 0;
                    }
                    // With three children, for example: all three at 1 gives 1; one at 1, or none
                    // at 1 but one at 2, gives 2; all at 0 gives 0.
                    parent.StateImageIndex = checkedCount == parent.Nodes.Count ? 1 : (checkedCount + partCount > 0 ? 2 : 0);
                    // Partly checked parents also report Checked as true.
                    parent.Checked = parent.StateImageIndex != 0;
                }
            }
            finally
            {
                m_busy = false;
            }
            base.OnAfterCheck(e);
        }

        private static void SetState(TreeNode node, bool isChecked)
        {
            node.Checked = isChecked;
            node.StateImageIndex = isChecked ? 1 : 0;
            foreach (TreeNode child in node.Nodes)
            {
                SetState(child, isChecked);
            }
        }
    }
}
