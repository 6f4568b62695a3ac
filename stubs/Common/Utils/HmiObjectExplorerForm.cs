// Plain stand-in of the host workbench: a debug view of the object tree of a context.
using System.Windows.Forms;
using Siemens.Welrator.Hmi.Utah.Common.Base;

namespace Siemens.Welrator.Hmi.Utah.Common.Utils
{
    /// <summary>Shows the objects of a context as a tree ("name (type)").</summary>
    public class HmiObjectExplorerForm : Form
    {
        public HmiObjectExplorerForm(IContext context)
        {
            Text = "Objects";
            Width = 400;
            Height = 500;
            TreeView tree = new TreeView();
            tree.Dock = DockStyle.Fill;
            Controls.Add(tree);
            HmiContext hmiContext = HmiContext.From(context);
            if (hmiContext != null)
            {
                foreach (HmiObject child in hmiContext.RootFolder.Children)
                {
                    tree.Nodes.Add(CreateNode(child));
                }
            }
            tree.ExpandAll();
        }

        private static TreeNode CreateNode(HmiObject obj)
        {
            TreeNode node = new TreeNode(obj.Name + " (" + obj.HmiType.Name + ")");
            foreach (HmiObject child in obj.Children)
            {
                node.Nodes.Add(CreateNode(child));
            }
            return node;
        }
    }
}
