using System.ComponentModel;

namespace ObdeTra.DBSignOff.ScriptWarehouse
{
    /// <summary>
    /// Outcome of a script in a run, also kept as a script's sign-off state. Stored as its
    /// integer value; ExecutionDisabled is 1 (a script disabled in its run, or with no earlier run),
    /// and the order from NotExecuted to ExecutionError is relied on by comparisons.
    /// </summary>
    public enum ScriptExecStatus
    {
        [Description("Not Run")]
        NotExecuted = 0,
        [Description("Not Executed")]
        ExecutionDisabled = 1,
        [Description("Success")]
        ExecutionSuccess = 2,
        [Description("Rolled Back")]
        RolledBack = 3,
        [Description("Error")]
        ExecutionError = 4,
        [Description("Finished With Warnings")]
        FinishedWarnings = 5,
        [Description("Finished")]
        FinishedSuccess = 6,
        [Description("Nothing To Run")]
        Noop = 7,
        [Description("Not Signed Off")]
        UnSigned = -1,
        [Description("Inactive")]
        Inactive = -2
    }

    /// <summary>
    /// What became of a script's changes in the database.
    /// </summary>
    public enum ScriptPersistence
    {
        [Description("Not Saved")]
        NotSaved = 0,
        [Description("Not Committed")]
        NotCommited = 1,
        [Description("Rolled Back")]
        RolledBack = 2,
        [Description("Committed")]
        Commited = 3
    }

    /// <summary>
    /// What a role may do. The tree asks by the level it guards: ADMIN the users, OWNER the
    /// projects, MANAGE the project versions, EDIT the scripts.
    /// </summary>
    public enum AccessLevel
    {
        ADMIN,
        OWNER,
        MANAGE,
        EDIT
    }
}
