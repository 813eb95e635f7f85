/// <summary>
/// The server panel's texts.
/// </summary>
static class ResourceText
{
    public const string TITLE = "DBSignOff Server - ";

    public const string PORT_MESSAGE = "The port must be a whole number from {0} to {1}.";
    public const string URI_MESSAGE = "The server URI cannot be empty.";
    public const string UNINSTALLED_MESSAGE = "Not Installed";

    public const string TITLE_STATUS_CONTINUE_PENDING_LABEL = "Continuing...";
    public const string TITLE_STATUS_PAUSED_LABEL = "Paused";
    public const string TITLE_STATUS_PAUSE_PENDING_LABEL = "Pausing...";
    public const string TITLE_STATUS_RUNNING_LABEL = "Running";
    public const string TITLE_STATUS_START_PENDING_LABEL = "Starting...";
    public const string TITLE_STATUS_STOPPED_LABEL = "Stopped";
    public const string TITLE_STATUS_STOP_PENDING_LABEL = "Stopping...";

    public const string ERROR_STRING_STARTING = "The server service could not be started.";
    public const string ERROR_STRING_STOPPING = "The server service could not be stopped.";
    public const string ERROR_STRING_RESTARTING = "The server service could not be restarted.";

    public const string WORKING_DIRECTORY_MESSAGE = "The workspace root directory {0} does not exist. Do you want to create it?";
    public const string WORKING_DIRECTORY_HEADER = "Workspace Root Directory";
    public const string WORKING_DIRECTORY_ERROR_MESSAGE = "The workspace root directory could not be created.";

    public const string PASSWORD_MISMATCH_MESSAGE = "The password and its confirmation do not match.";

    /// <summary>
    /// Part of the name of the panel's own IPC channel when it broadcasts.
    /// </summary>
    public const string SERVER_LIB_NAME = "ServerLib";

    /// <summary>
    /// The built-in administrator; the panel signs in with it as both name and password.
    /// </summary>
    public const string SERVER_ADMIN_USER = "admin";

    /// <summary>
    /// The exception policy the panel's unhandled exceptions go to.
    /// </summary>
    public const string ERROR_STRING_UNHANDLED_EXCEPTION = "Unhandled Exception";
}
