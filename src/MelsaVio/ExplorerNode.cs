/*
 * A tree node that carries an enabled state shared with its ancestor nodes, greys its text when
 * disabled, and holds an icon that it adds to the owning TreeView's ImageList when refreshed.
 * Click, DoubleClick and LabelChange are public entry points that raise the node's own events, and
 * LabelChange also applies the rename rules. Attaching through a constructor or SetParent calls
 * Refresh, which does nothing until the node sits in a TreeView that already has an ImageList.
 */
using System;
using System.Linq;
using System.Windows.Forms;
using System.Drawing;

namespace MelsaVio
{
    public class ExplorerNode : System.Windows.Forms.TreeNode, IDisposable
    {
        private bool enabled = true;
        public bool Enabled
        {
            get
            {
                // A node counts as enabled only if its own flag is set and every ExplorerNode
                // ancestor is enabled. The walk stops as enabled at a plain TreeNode parent or at
                // the root.
                if (enabled)
                {
                    ExplorerNode parent = Parent as ExplorerNode;
                    return parent == null || parent.Enabled;
                }
                else return false;
            }
            set
            {
                enabled = value;
                //Update text color. Reset to custom forecolor if enabled, otherwise default grey
                base.ForeColor = Enabled ? foreColor : System.Drawing.Color.Gray;
                // Assigning each child's ForeColor to itself reruns the child's setter, which
                // recomputes its colour against this node's new state. Only direct children are
                // updated this way; grandchildren keep their old colour.
                foreach (ExplorerNode node in Nodes.OfType<ExplorerNode>())
                    node.ForeColor = node.ForeColor;
            }
        }
        public event TreeNodeMouseClickEventHandler OnClick;
        public event TreeNodeMouseClickEventHandler OnDoubleClick;
        public event NodeLabelEditEventHandler OnLabelChanged;

        public LadderViewEventHandler OnLadderViewEdit = null;
        public EventHandler OnNodeClick = null;
        string defaultIconName;
        Icon defaultIcon;
        /// <summary>
        /// Holds the colour callers asked for; base.ForeColor may show grey instead while the node
        /// is disabled.
        /// </summary>
        Color foreColor;

        /// <summary>
        /// Because this property uses 'new' rather than override, it applies only through an
        /// ExplorerNode reference. Setting ForeColor through a TreeNode reference bypasses
        /// foreColor.
        /// </summary>
        public new Color ForeColor
        {
            get { return foreColor; }
            set { foreColor = value; base.ForeColor = Enabled ? foreColor : System.Drawing.Color.Gray; }
        }
        public override ContextMenuStrip ContextMenuStrip
        {
            // A disabled node reports no menu, but the assigned menu is kept and returns once the
            // node is enabled again.
            get { if (!Enabled) return null; return base.ContextMenuStrip; }
            set { base.ContextMenuStrip = value; }
        }
        bool allowLabelChange = false;
        public bool EnableRename
        {
            get { return allowLabelChange; }
            set { allowLabelChange = value; }
        }
        /// <summary>
        /// A null parentNode leaves the node detached; it can be attached later with SetParent.
        /// </summary>
        public ExplorerNode(string iconName, Icon icon, TreeNode parentNode)
        {
            defaultIconName = iconName;
            defaultIcon = icon;
            if (parentNode != null)
                SetParent(parentNode);
        }
        public ExplorerNode(string iconName, Icon icon, TreeView parent)
        {
            defaultIconName = iconName;
            defaultIcon = icon;
            if (parent != null)
                SetParent(parent);
        }
        public void Click(TreeNodeMouseClickEventArgs args)
        {
            OnClick?.Invoke(this, args);
        }
        public void DoubleClick(TreeNodeMouseClickEventArgs args)
        {
            OnDoubleClick?.Invoke(this, args);
        }
        public void LabelChange(NodeLabelEditEventArgs args)
        {
            // In WinForms args.Label is null when an edit ends without a change, so such an edit
            // is cancelled here as well.
            if (!allowLabelChange || string.IsNullOrEmpty(args.Label))
            {
                //Do not allow label change. cancel and do not handle it
                args.CancelEdit = true;
                return;
            }
            //Let the programmer check the label edit
            OnLabelChanged?.Invoke(this, args);

            // ContainsKey looks up sibling Names and includes this node itself, so renaming to the
            // current Name is cancelled too. Root nodes, whose Parent is null, skip this check. It
            // runs after the handlers, which can also cancel.
            if (Parent != null && Parent.Nodes.ContainsKey(args.Label))
                //already contains the node label. cancel edit
                args.CancelEdit = true;
            if (args.CancelEdit)
                return;

            //Set text automatically to the default rename behaviour. Also rename key.
            Text = args.Label;
            // Name is kept equal to the label so that later duplicate checks, which search keys,
            // see the new label.
            Name = args.Label;
        }
        public void SetParent(TreeNode parentNode)
        {
            try
            {
                // Re-adding to the same parent is a no-op. Any exception from Add or Refresh is
                // reported through IDE.NotifyUser instead of propagating.
                if (parentNode.Nodes.Contains(this))
                    return;
                parentNode.Nodes.Add(this);
                Refresh(true);
            }
            catch(Exception ex)
            {
                IDE.NotifyUser(NotifyType.ERROR_MISC,ex);
            }

        }
        /// <summary>
        /// Unlike the TreeNode overload, this one lets exceptions propagate to the caller.
        /// </summary>
        public void SetParent(TreeView parentView)
        {
            if (parentView.Nodes.Contains(this))
                return;
            parentView.Nodes.Add(this);
            Refresh(true);
        }
        public void SetIcon(string iconName, Icon icon)
        {
            defaultIconName = iconName;
            defaultIcon = icon;
        }
        public void Refresh(bool refreshChildren = false)
        {
            try
            {
                // Without a TreeView or an ImageList nothing is done, not even for the children.
                if (TreeView == null || TreeView.ImageList == null)
                    return;
                int idx = -1;
                if (defaultIcon != null)
                {
                    // Images are shared by key: the first node that registers a name supplies the
                    // image, and later nodes with the same name reuse it even if their Icon
                    // differs.
                    idx = TreeView.ImageList.Images.IndexOfKey(defaultIconName);
                    if (idx < 0)
                    {
                        // The count before Add equals the index the new image receives, e.g. 3
                        // images give index 3.
                        idx = TreeView.ImageList.Images.Count;
                        TreeView.ImageList.Images.Add(defaultIconName, defaultIcon);
                    }
                    ImageIndex = idx;
                    SelectedImageIndex = idx;
                }
                if (Nodes.Count == 0 || !refreshChildren)
                    return;
                // Children are refreshed with refreshChildren false, so only one level below this
                // node is updated.
                foreach (ExplorerNode node in Nodes.OfType<ExplorerNode>())
                    node.Refresh();
            }
            catch(Exception ex)
            {
                IDE.NotifyUser(NotifyType.ERROR_MISC, ex);
            }
        }
        /// <summary>
        /// Only recurses into ExplorerNode children and suppresses finalization; the node releases
        /// nothing else itself.
        /// </summary>
        public virtual void Dispose()
        {
            foreach (ExplorerNode node in Nodes.OfType<ExplorerNode>())
                node.Dispose();
            GC.SuppressFinalize(this);
        }
    }
}
