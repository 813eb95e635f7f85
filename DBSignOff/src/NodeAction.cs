/// <summary>
/// What a tree menu item asks WarehouseBrowser.RunNodeAction to do with the node it was opened for.
/// </summary>
public enum NodeAction
{
    AddChild,
    InsertScriptBefore,
    InsertScriptAfter,
    Edit,
    RunScripts,
    RunHistory,
    Refresh,
    Disconnect
}
