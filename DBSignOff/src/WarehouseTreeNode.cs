using System.Windows.Forms;

/// <summary>
/// Tree node that records whether its children were loaded and the tree generation it was loaded in.
/// </summary>
public sealed class WarehouseTreeNode : System.Windows.Forms.TreeNode
{
    /// <summary>
    /// Set to false to force the next expansion or selection to reload this node's children.
    /// </summary>
    public bool ChildrenLoaded;
    public int Generation;

    public WarehouseTreeNode()
    {
    }
}
