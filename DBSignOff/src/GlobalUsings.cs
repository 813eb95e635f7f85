// StringResources, ScriptContentEditor, LoginForm and ProjectEditorForm sit in ObdeTra.DBSignOff.Client;
// the client's global-namespace files use them without importing it.
global using ObdeTra.DBSignOff.Client;
