/*
 * Hosts the server side: it reads a settings dataset from a file beside the executable, builds a
 * RemotingServer from data files under the configured project root, and registers its listeners.
 * The calls must run in order: LoadServerSettings, then LoadRemotingServer, then
 * RegisterServerListeners, because each later step reads the settings row. A watcher made in the
 * constructor reloads the settings when the file is written and pushes the admin password to the
 * remote proxy. It starts raising events only once LoadRemotingServer has run.
 */
using System;
using System.Windows.Forms;
using System.IO;
using System.Net.Sockets;
using ObdeTra.DBSignOff.RemotingLibrary;

namespace ObdeTra.DBSignOff.ServerLibrary
{
	public class ServerLib
	{
		#region events
		/// <summary>
		/// Re-raised, with this object as sender and null arguments, whenever the proxy raises its
		/// own ShutdownReady. It is invoked without a null check, so subscribe before that can
		/// happen.
		/// </summary>
		public event System.EventHandler ShutdownReady;
		#endregion

		#region member variables
		private ServerSettingsDS serverSettingsDataSet;
		private ServerSettingsDS.ServerSettingsRow serverSettingsDataRow;
		/// <summary>
		/// Static, so a second ServerLib replaces the watcher that the first one created.
		/// </summary>
		private static FileSystemWatcher serverSettingsWatcher;
		private RemotingServer remotingServer;
		#endregion
	
		public ServerLib()
		{
			
			/// initiate file system watcher to reload changed server settings
			ServerLib.serverSettingsWatcher = new FileSystemWatcher();
			// Changed can fire more than once for a single save. Raising is turned off while
			// settings reload, so the reload's own file access does not queue further events.
			// A file that its writer still holds is not read now: the writer's later changes are.
			ServerLib.serverSettingsWatcher.Changed += new FileSystemEventHandler(delegate(object sender, FileSystemEventArgs e) 
			{
				ServerLib.serverSettingsWatcher.EnableRaisingEvents = false;
				try
				{
					LoadServerSettings();
				}
				catch (IOException)
				{
					// If the read fails, the password update below is skipped, but the finally
					// block still turns events back on.
					return;
				}
				catch (System.Xml.XmlException)
				{
					return;
				}
				finally
				{
					ServerLib.serverSettingsWatcher.EnableRaisingEvents = true;
				}
				// Reached only after a successful reload, so it uses the new row. remotingServer
				// is set by then, because events are first enabled after it is built.
				remotingServer.RemoteDataProxy.EncryptedAdminPassword = serverSettingsDataRow.AdminPassword;
			});
		}

		
		#region properties
		public ServerSettingsDS ServerSettingsDataSet
		{
			get
			{
				return this.serverSettingsDataSet;
			}
		}

		public ServerSettingsDS.ServerSettingsRow ServerSettingsDataRow
		{
			get
			{
				return this.serverSettingsDataRow;
			}
		}

		public RemotingServer RemotingServer
		{
			get
			{
				return this.remotingServer;
			}
		}

		public string WindowsServiceName
		{
			get
			{
				return ObdeTra.DBSignOff.ServerLibrary.Properties.Settings.Default.WindowsServiceName;
			}
		}

		public string IpcPortName
		{
			get
			{
				return ObdeTra.DBSignOff.ServerLibrary.Properties.Settings.Default.IpcPortName;
			}
		}

		public string AuthenticationDSFileName
		{
			get
			{
				return ObdeTra.DBSignOff.ServerLibrary.Properties.Settings.Default.AuthenticationDSFileName;
			}
		}
		#endregion
		
		
		
		
		
		
		
		
		#region public methods
		public void LoadServerSettings()
		{
			// Each call builds a new dataset and replaces the old one. The next line assumes the
			// table holds at least one row.
			this.serverSettingsDataSet = new ServerSettingsDS(this.ServerSettingsFilePath);
			this.serverSettingsDataSet.LoadServerSettings();
			this.serverSettingsDataRow = this.serverSettingsDataSet.ServerSettings[0];
			
			/// setup file watcher on server settings record changes
			ServerLib.serverSettingsWatcher.Path = Path.GetDirectoryName(this.ServerSettingsFilePath);
			ServerLib.serverSettingsWatcher.Filter = Path.GetFileName(this.ServerSettingsFilePath);
			ServerLib.serverSettingsWatcher.NotifyFilter = NotifyFilters.LastWrite;
		}

		public void LoadRemotingServer()
		{
			// Every data file path joins ProjectRootDir with a file name from the application
			// settings. A later settings reload does not rebuild this server, so a new root takes
			// effect only when this runs again.
			this.remotingServer = new RemotingServer(GetDataFilePath(serverSettingsDataRow.ProjectRootDir, ObdeTra.DBSignOff.ServerLibrary.Properties.Settings.Default.AuthenticationDSFileName), GetDataFilePath(serverSettingsDataRow.ProjectRootDir, ObdeTra.DBSignOff.ServerLibrary.Properties.Settings.Default.ProjectsDSFileName), GetDataFilePath(serverSettingsDataRow.ProjectRootDir, ObdeTra.DBSignOff.ServerLibrary.Properties.Settings.Default.ScriptItemsDSFileName), GetDataFilePath(serverSettingsDataRow.ProjectRootDir, ObdeTra.DBSignOff.ServerLibrary.Properties.Settings.Default.PlaceHolderDSFileName), this.ServerSettingsFilePath);
			
			/// setup file watcher on server settings record changes
			ServerLib.serverSettingsWatcher.EnableRaisingEvents = true;
			
			this.remotingServer.RemoteDataProxy.EncryptedAdminPassword = serverSettingsDataRow.AdminPassword;

			this.remotingServer.RemoteDataProxy.ShutdownReady += new System.EventHandler(delegate(System.Object objEventSource, System.EventArgs eventArgs) { ShutdownReady(this, null); });
		}
		
		public void RegisterServerListeners()
		{
			// The IPC port name comes from the application settings. The HTTP and TCP flags, ports
			// and URI come from the loaded settings row.
			this.remotingServer.RegisterServerChannel(ObdeTra.DBSignOff.ServerLibrary.Properties.Settings.Default.IpcPortName, serverSettingsDataRow.HttpEnabled, this.serverSettingsDataRow.HttpPort, this.serverSettingsDataRow.TcpEnabled, this.serverSettingsDataRow.TcpPort, this.serverSettingsDataRow.ServerUri);
		}
		#endregion
		
		#region private methods
		private string ServerSettingsFilePath
		{
			get
			{
				// Path.Combine returns the second part unchanged if it is rooted, so an absolute
				// setting overrides the startup folder.
				return Path.Combine(Application.StartupPath, ObdeTra.DBSignOff.ServerLibrary.Properties.Settings.Default.ServerSettingsFilePath);
			}
		}
		#endregion
		
		#region public methods
		/// <summary>
		/// applies path for project settings file
		/// </summary>
		public string GetDataFilePath(string projectRootDir, string dataFileName)
		{
			// For example, "D:\proj" with "auth.xml" gives "D:\proj\auth.xml".
			return Path.Combine(projectRootDir, dataFileName);
		}
		#endregion

	}
}
