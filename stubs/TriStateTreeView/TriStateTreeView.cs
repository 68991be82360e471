// Stand-in for the third-party tri-state tree control the ComponentsLib forms were designed with
// (no package registry serves it). A TreeView with check boxes whose state images show
// unchecked (0), checked (1) and some children checked (2); checking a node checks its children,
// and each parent shows the state of its children. Compiled into ComponentsLib.
using System.Drawing;
using System.Windows.Forms;

namespace My.Examples.UserControls
{
    public class TriStateTreeView : TreeView
    {
        public TriStateTreeView()
        {
            StateImageList = new ImageList();
            for (int state = 0; state < 3; state++)
            {
                Bitmap image = new Bitmap(16, 16);
                using (Graphics g = Graphics.FromImage(image))
                {
                    g.FillRectangle(Brushes.White, 2, 2, 11, 11);
                    g.DrawRectangle(Pens.Black, 2, 2, 11, 11);
                    if (state == 1)
                        g.DrawLines(Pens.Black, new Point[] { new Point(4, 7), new Point(6, 10), new Point(11, 4) });
                    else if (state == 2)
                        g.FillRectangle(Brushes.Gray, 5, 5, 6, 6);
                }
                StateImageList.Images.Add(image);
            }
        }

        protected override void OnAfterCheck(TreeViewEventArgs e)
        {
            e.Node.StateImageIndex = e.Node.Checked ? 1 : 0;
            foreach (TreeNode child in e.Node.Nodes)
                if (child.Checked != e.Node.Checked) child.Checked = e.Node.Checked;
            for (TreeNode parent = e.Node.Parent; parent != null; parent = parent.Parent)
            {
                int checkedChildren = 0;
                foreach (TreeNode child in parent.Nodes)
                    if (child.StateImageIndex != 0) checkedChildren += child.StateImageIndex == 1 ? 2 : 1;
                parent.StateImageIndex = checkedChildren == 0 ? 0 : (checkedChildren == 2 * parent.Nodes.Count ? 1 : 2);
            }
            base.OnAfterCheck(e);
        }
    }
}
