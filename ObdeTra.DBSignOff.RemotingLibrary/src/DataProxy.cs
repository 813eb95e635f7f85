/*
 * Serves as the remoting entry point for a shared store of projects, project versions, script
 * items, users, a unique-ID counter and item locks. All data lives in static fields, so every
 * instance in the AppDomain sees the same datasets. The parameterized constructor must run first
 * because it creates the datasets, the reader/writer lock and the lock table; the parameterless
 * one touches no state. Reads and saves go through one ReaderWriterLockSlim, and script data for
 * each project version is loaded on demand and held in HttpRuntime.Cache. A per-caller security
 * token taken from CallContext drives logout, shutdown permission and the exclusive item-lock
 * rules, while a queue counter and two events let the host wait for requests to drain before
 * shutting down.
 */
using System;
using System.Net.Sockets;
using System.Threading;
using System.Data;
using System.IO;
using Microsoft.Win32;
using System.Runtime.CompilerServices;
using System.Runtime.Remoting;
using System.Runtime.Remoting.Activation;
using System.Runtime.Remoting.Metadata;
using System.Runtime.Remoting.Messaging;
using System.Runtime.Serialization.Formatters;
using System.Web;
using System.Web.Caching;
using ObdeTra.DBSignOff.Utilities;
using ObdeTra.DBSignOff.ScriptWarehouse;

namespace ObdeTra.DBSignOff.RemotingLibrary
{
    /// <summary>
    /// Because the class derives from MarshalByRefObject, remoting clients get a proxy to this
    /// object and their calls run here in the server process.
    /// </summary>
    [Serializable()]
    public class DataProxy : MarshalByRefObject, IDisposable
    {
        #region Private Fields
        private const string CURRENT_DATA_FILENAME = "DATAFILE";
        /// <summary>
        /// Key under which the caller's security token is read from CallContext by ShutdownServer,
        /// Logout and the exclusive-lock methods.
        /// </summary>
        public const string CONTEXT_DATA_SECURITY_TOKEN = "SecurityToken";

        /// <summary>
        /// The datasets are static, so a second run of the parameterized constructor replaces them
        /// for every existing instance as well.
        /// </summary>
        private static ProjectsDS _projectsDataSet;
        private static AuthenticationDS _authenticationDataSet;
        private static PlaceHolderDS _placeHolderDataSet;
        /// <summary>
        /// Created when the type is first used. Logout removes entries from it, and
        /// CleanupOrphanedLocks treats any token missing from it as a disconnected client.
        /// </summary>
        private static TokenCredentialList _tokenCredentialList = new TokenCredentialList();
        /// <summary>
        /// Changed only through Interlocked in ChangeQueueCount. Read by the ShutdownServer wait
        /// loop and by the QueueCountChanged handler.
        /// </summary>
        private static int _queueCount = 0;
        /// <summary>
        /// In-memory table of exclusive locks, one row per item, type name, lock type and token.
        /// The constructor creates it empty through SetupExclusiveLockDataSet.
        /// </summary>
        private static ExclusiveItemLocksDS _exclusiveItemLocksDataSet;

        /// <summary>
        /// These two events are per-instance, unlike the data. Only the instance built by the
        /// parameterized constructor gets the internal handlers that drive shutdown.
        /// </summary>
        private event EventHandler QueueCountChangedEvent;
        private event EventHandler ShutdownReadyEvent;
        /// <summary>
        /// Created with the default constructor, which uses LockRecursionPolicy.NoRecursion. A
        /// thread holding one mode cannot enter another except by upgrading from upgradeable read
        /// to write, which is why the save methods release their lock before calling the matching
        /// Get method.
        /// </summary>
        internal static ReaderWriterLockSlim _globalProjectHierarchyLock;

        /// <summary>
        /// Composite format string filled in by GetScriptItemsFilePath, with {0} as the project ID
        /// and {1} as the project version ID.
        /// </summary>
        private static string _scriptItemsFilePath;
        private static string _projectsFilePath;
        private static string _authenticationFilePath;
        private static string _placeHolderFilePath;
        private static string _serverSettingsFilePath;

        // points to the remoting server that
        // the app is hosting
        private static RemotingServer _remotingServer;

        private static bool _allowRequests;
        private static bool _isShuttingDown;
        private static bool _readyForShutdown;
        private static HttpRuntime _scriptItemCache;

        // watches the authentication file for changes
        private static FileSystemWatcher _authenticationWatcher;
        #endregion

        #region Constructors
        public DataProxy()
        {
        }

        /// <summary>
        /// Resets every piece of shared state: request and shutdown flags, the reader/writer lock,
        /// the lock table, the stored paths and the three datasets. The datasets are only
        /// constructed here; LoadProjectData, LoadUserAuthentication and LoadPlaceHolderData call
        /// their load routines.
        /// </summary>
        public DataProxy(RemotingServer remotingServer, string authenticationFilePath, string projectsFilePath, string scriptItemsFilePath, string placeHolderFilePath, string serverSettingsFilePath)
        {
            _remotingServer = remotingServer;
            _allowRequests = true;
            _isShuttingDown = false;
            _readyForShutdown = false;
            _scriptItemCache = new HttpRuntime();
            _globalProjectHierarchyLock = new ReaderWriterLockSlim();
            SetupExclusiveLockDataSet();

            _projectsFilePath = projectsFilePath;
            _scriptItemsFilePath = scriptItemsFilePath;
            _authenticationFilePath = authenticationFilePath;
            _placeHolderFilePath = placeHolderFilePath;
            _serverSettingsFilePath = serverSettingsFilePath;

            _projectsDataSet = new ProjectsDS(_projectsFilePath);
            _authenticationDataSet = new AuthenticationDS(_authenticationFilePath);
            _placeHolderDataSet = new PlaceHolderDS(_placeHolderFilePath);

            // Runs after each ChangeQueueCount. It raises ShutdownReady only when the count has
            // reached zero and ShutdownServer has already set _isShuttingDown, so draining
            // requests before a shutdown request has no effect.
            this.QueueCountChangedEvent += delegate(object s, EventArgs args)
            {
                // if there are no more queued requests
                // and the app is shutting down then we
                // let the app know that it is fine at this point
                // to shutdown
                if (_queueCount == 0 && _isShuttingDown)
                {
                    // ShutdownReadyEvent is never null at this point, because the constructor
                    // attaches its own handler to it just below.
                    ShutdownReadyEvent(this, null);
                }
            };


            this.ShutdownReadyEvent += delegate(object s, EventArgs args)
            {
                // Marks that the queue drained during shutdown. Host subscribers added through
                // ShutdownReady run on the same raise.
                _readyForShutdown = true;
            };
        }
        #endregion // constructor

        #region Public Events

        #region QueueCountChanged
        public event EventHandler QueueCountChanged
        {
            // Synchronized on an instance accessor locks on this instance, the same monitor that
            // lock(this) uses in GetNextUniqueID, RequestExclusiveLock and ReleaseExclusiveLock.
            [MethodImpl(MethodImplOptions.Synchronized)]
            add { QueueCountChangedEvent += value; }

            [MethodImpl(MethodImplOptions.Synchronized)]
            remove { QueueCountChangedEvent -= value; }
        }
        #endregion // QueueCountChanged event

        #region ShutdownReady
        /// <summary>
        /// Gets raised when it is time to
        /// shutdown the application or remoting
        /// server.
        /// </summary>
        public event EventHandler ShutdownReady
        {
            [MethodImpl(MethodImplOptions.Synchronized)]
            add { ShutdownReadyEvent += value; }

            [MethodImpl(MethodImplOptions.Synchronized)]
            remove { ShutdownReadyEvent -= value; }
        }
        #endregion // ShutdownReady
        #endregion // Public Events

        #region Public Properties
        /// <summary>
        /// The backing field is static, so a value set through any instance is seen by all.
        /// ChangeAdminPassword stores the string exactly as the caller passes it.
        /// </summary>
        private static string _encryptedAdminPassword;
        public string EncryptedAdminPassword
        {
            get { return _encryptedAdminPassword; }
            set { _encryptedAdminPassword = value; }
        }
        #endregion // Public Properties

        #region Overridden Methods

        // Overridden to suppress lifetime
        public override object InitializeLifetimeService()
        {
            // A null lease means the remoting infrastructure never expires this object, so clients
            // keep reaching the same instance however long they are idle.
            return null;
        }
        #endregion // Overridden Methods

        #region Authentication File Modified
        /// <summary>
        /// Raised on a FileSystemWatcher thread when the authentication file's last-write time
        /// changes. One save can raise several Changed events, and each one reloads under the write
        /// lock.
        /// </summary>
        void _authenticationWatcher_Changed(object sender, FileSystemEventArgs e)
        {
            // LoadUserAuthentication also calls SetupAuthenticationWatcher, which does nothing
            // once the watcher exists, and then re-enables events.
            this.LoadUserAuthentication();
        }
        #endregion // Authentication File Modified

        #region Public Methods

        #region AllowRequests
        public bool AllowRequests
        {
            // Becomes false only when ShutdownServer accepts the caller's token, and nothing shown
            // sets it back to true.
            get { return _allowRequests; }
        }
        #endregion // AllowRequests

        #region QueueCount
        public int QueueCount
        {
            get { return _queueCount; }
        }
        #endregion // QueueCount

        #region ShutdownServer
        // Tell the server to shutdown
        public bool ShutdownServer()
        {
            // only root can do this.
            string securityToken = CallContext.GetData(CONTEXT_DATA_SECURITY_TOKEN) as string;
            // Only a caller whose CallContext token equals the root channel literal may shut down.
            // Any other token, including a missing one, returns false and changes nothing.
            if (securityToken == "ROOT_CHANNEL")
            {
                // Requests are refused first, so callers checking AllowRequests stop adding work
                // before the wait begins. Setting _isShuttingDown lets the next ChangeQueueCount
                // that reaches zero raise ShutdownReady.
                _allowRequests = false;
                _isShuttingDown = true;

                // wait until there are 
                // no more queued requests before
                // the app closes
                while (_queueCount > 1)
                {
                    // Busy-waits about 1000 spin iterations per pass without yielding. The loop
                    // ends once the count is 1 or 0; with 3 queued it keeps spinning until two
                    // decrements have happened.
                    System.Threading.Thread.SpinWait(1000);
                }
                return true;
            }
            return false;
        }
        #endregion // ShutdownServer
        #region ChangeQueueCount
        /// <summary>
        /// Pass true when a request is queued and false when it finishes. Interlocked keeps
        /// concurrent remoting threads from losing updates to the shared count.
        /// </summary>
        public void ChangeQueueCount(bool increase)
        {
            if (increase)
            {
                Interlocked.Increment(ref _queueCount);
            }
            else
            {
                Interlocked.Decrement(ref _queueCount);
            }

            // The handler reads _queueCount after the update. For example, during shutdown a
            // decrement from 1 to 0 raises ShutdownReady.
            QueueCountChangedEvent(this, null);
        }
        #endregion // ChangeQueueCount
        #region Notify
        /// <summary>
        /// Synchronized on a static method locks on the DataProxy type, so adding and removing
        /// subscribers are serialized with each other.
        /// </summary>
        [MethodImpl(MethodImplOptions.Synchronized)]
        private static void AddNotify(NotifyCallback callback)
        {
            s_notify += callback;
        }

        [MethodImpl(MethodImplOptions.Synchronized)]
        private static void RemoveNotify(NotifyCallback callback)
        {
            s_notify -= callback;
        }

        /// <summary>
        /// Static, so clients subscribing through any instance join a single list of callbacks.
        /// </summary>
        private static NotifyCallback s_notify;
        public event NotifyCallback Notify
        {
            add
            {
                AddNotify(value);
            }
            remove
            {
                RemoveNotify(value);
            }
        }


        // sends notifications to all of the registered clients
        public void SendBroadcastedMessage(String message)
        {
            // When nobody has subscribed, s_notify is null and GetInvocationList throws
            // NullReferenceException, which the catch below swallows, so the broadcast does
            // nothing.
            try
            {
                // Takes a snapshot of the subscriber list. Subscribers removed while the loop runs
                // are still called this time.
                Delegate[] dels = s_notify.GetInvocationList();

                foreach (Delegate del in dels)
                {
                    object[] parameters = new object[] { message };

                    // call in separate thread

                    ThreadStart s;
                    s = delegate()
                    {
                        try
                        {
                            // Reflection Invoke calls the callback with the message as its only
                            // argument. Any exception, such as a client that has gone away,
                            // removes that subscriber so later broadcasts skip it.
                            del.Method.Invoke(del.Target, parameters);
                        }
                        catch (Exception ex)
                        {
                            //allow exceptions to continue processing
                            //handle corrupted callback
                            RemoveNotify((NotifyCallback)del);
                        }

                    };

                    // One thread per subscriber, so a slow or unreachable client delays neither
                    // the others nor the caller. The method returns without waiting for any
                    // delivery.
                    new Thread(s).Start();
                }
            }
            catch (NullReferenceException)
            {
            }
        }
        #endregion

        #region Authentication Methods

        internal TokenCredentialList GetCredentialList()
        {
            // Returns the shared static list itself, so changes made by the caller affect every
            // instance.
            return _tokenCredentialList;
        }

        internal AuthenticationDS GetAuthenticationDS()
        {
            return _authenticationDataSet;
        }

        #region Logout
        public void Logout()
        {
            // Logout drops the caller's credential but leaves its lock rows in place. The next
            // RequestExclusiveLock, from any client, deletes them in CleanupOrphanedLocks.
            string securityToken = CallContext.GetData(CONTEXT_DATA_SECURITY_TOKEN) as string;
            _tokenCredentialList.RemoveBySecurityToken(securityToken);
        }
        #endregion // Logout
        #endregion // Authentication Methods

        #region Get Unique ID
        /// <summary>
        /// returns the next available ID for
        /// inserting a new item.
        /// </summary>
        /// <returns></returns>
        public int GetNextUniqueID()
        {
            // lock(this) stops two calls on the same instance from reading and incrementing the
            // counter at once.
            lock(this)
            {
                // this is the very first time the program is running
                // need to initialize
                if (_placeHolderDataSet.UniqueID.Count == 0)
                {
                    // The first ID ever issued is 1, stored as the first row of the UniqueID
                    // table.
                    _placeHolderDataSet.UniqueID.AddUniqueIDRow(1);
                }
                else
                {
                    // Only row 0 is used. If it holds 41, this call stores and returns 42.
                    _placeHolderDataSet.UniqueID[0].ID++;
                }

                //save the changes
                this.SavePlaceHolderChanges();

                // The counter is saved before it is returned, so a restart that reloads the
                // placeholder file continues from the last issued ID. If the save throws, the
                // in-memory value has already advanced.
                return _placeHolderDataSet.UniqueID[0].ID;
            }


        }

        #endregion // Get Unique ID

        #region Change Admin Password

        public void ChangeAdminPassword(string newPassword)
        {
            // only the administrator can do this.
            TokenCredential credential = CallContext.GetData(TokenCredential.CONTEXT_DATA_CREDENTIAL) as TokenCredential;
            // The credential comes from the call context. A call from any other user, or with no
            // credential, returns without error and changes nothing.
            if (credential != null && credential.UserName == RemotingServer.ADMIN_USER_NAME)
            {
                EncryptedAdminPassword = newPassword;
            }
        }

        #endregion // Change Admin Password

        #region Exclusive Locks
        /// <summary>
        /// Returns true when the lock is recorded or the caller already holds it, and false when
        /// another client's lock blocks it. Orphaned locks are purged first, under the same
        /// monitor, so locks from logged-out clients never block a request.
        /// </summary>
        public bool RequestExclusiveLock(Type itemType, int itemID, int itemParentID, ExclusiveItemLocksDS.ExclusiveLockType lockType)
        {
            bool returnValue;
            lock(this)
            {
                // remove any locks which correspond to a client that is no longer
                // connected.  This prevents orphaned locks
                CleanupOrphanedLocks();
                returnValue = RequestExclusiveLockInternal(itemType, itemID, itemParentID, lockType);
            }
            return returnValue;
        }

        /// <summary>
        /// A read lock fails if another client holds read or write, and it also needs a delete lock
        /// on the same item. A write lock fails if another client holds read, write or delete. A
        /// delete lock fails only on another client's write and cascades delete locks up to the
        /// parents. Every check in the chain runs before any row is added, so a false result leaves
        /// the table as it was.
        /// </summary>
        private bool RequestExclusiveLockInternal(Type itemType, int itemID, int itemParentID, ExclusiveItemLocksDS.ExclusiveLockType lockType)
        {
            string securityToken =  CallContext.GetData(CONTEXT_DATA_SECURITY_TOKEN) as string;

            // The flags ignore the caller's own locks, so re-requesting a lock type the caller
            // alone holds passes these checks.
            ItemLockOperationResults lockResults = GetLockStatus(itemType, itemID, lockType, securityToken);
            if (lockType == ExclusiveItemLocksDS.ExclusiveLockType.Read)
            {
                if(lockResults.ExclusiveReadLockExists || lockResults.ExclusiveWriteLockExists)
                {
                    return false;
                }

                // This recursive delete request is what ties a read lock into the parent chain:
                // script item to project version to project.
                if (!RequestExclusiveLockInternal(itemType, itemID, itemParentID, ExclusiveItemLocksDS.ExclusiveLockType.Delete))
                {
                    return false;
                }
            }
            if (lockType == ExclusiveItemLocksDS.ExclusiveLockType.Write)
            {
                if (lockResults.ExclusiveReadLockExists || lockResults.ExclusiveWriteLockExists || lockResults.ExclusiveDeleteLockExists)
                {
                    return false;
                }
            }
            if (lockType == ExclusiveItemLocksDS.ExclusiveLockType.Delete)
            {
                if (lockResults.ExclusiveWriteLockExists)
                {
                    return false;
                }

                if (itemType == typeof(ScriptItemsDS.ScriptItemsRow))
                {
                    // For script items, itemParentID is the project version ID. The recursion
                    // passes the version row's type, so the next level takes the
                    // ProjectVersionsRow branch and locks the project, whose parent of 0 matches
                    // neither branch and ends the chain.
                    ProjectsDS.ProjectVersionsRow parentRow = _projectsDataSet.ProjectVersions.FindByProjectVersionID(itemParentID);

                    // right now, no children allowed in script items, don't need to check if children are present

                    // now if the parent hasn't been locked by the user, need to do that now
                    if (!RequestExclusiveLockInternal(parentRow.GetType(), parentRow.ProjectVersionID, parentRow.ProjectID, ExclusiveItemLocksDS.ExclusiveLockType.Delete))
                    {
                        return false;
                    }

                }
                else if (itemType == typeof(ProjectsDS.ProjectVersionsRow))
                {
                    // For project versions, itemParentID is the project ID. The project itself is
                    // requested with parent 0, since projects have no parent lock.
                    ProjectsDS.ProjectsRow parentRow = _projectsDataSet.Projects.FindByProjectID(itemParentID);

                    // now if the parent hasn't been locked by the user, need to do that now
                    if (!RequestExclusiveLockInternal(parentRow.GetType(), parentRow.ProjectID, 0, ExclusiveItemLocksDS.ExclusiveLockType.Delete))
                    {
                        return false;
                    }
                }

            }
            
            // okay, the user should have been able to get the item lock they were looking for, create the lock
            // and return

            // first make sure there isn't already a lock they have for the given object
            if(_exclusiveItemLocksDataSet.ItemLocks.FindByItemIDLockingTokenLockTypeItemType(itemID, securityToken, 
                (int)lockType, itemType.Name) == null)
            {
                // A row is added only when the caller holds no identical item, token, type and
                // lock-type row, so repeat requests succeed without duplicating it. The row keys
                // on the type's short Name, which GetLockStatus also queries.
                _exclusiveItemLocksDataSet.ItemLocks.AddItemLocksRow(itemID, itemType.Name, (int)lockType, securityToken,
                    string.Empty, System.DateTime.Now);
                // Accepting right away leaves every row Unchanged, which lets later Delete calls
                // mark rows in place instead of removing them mid-enumeration.
                _exclusiveItemLocksDataSet.AcceptChanges();
            }
            return true;
        }

        /// <summary>
        /// Drops every lock the caller's token holds, on all items and of all types. There is no
        /// way to release one lock alone.
        /// </summary>
        public void ReleaseExclusiveLock()
        {
            string securityToken =  CallContext.GetData(CONTEXT_DATA_SECURITY_TOKEN) as string;

            lock(this)
            {
                foreach (ExclusiveItemLocksDS.ItemLocksRow lockRow in _exclusiveItemLocksDataSet.ItemLocks.FindByLockingToken(securityToken))
                {
                    // The rows become Deleted and stay in the table until the AcceptChanges below
                    // removes them.
                    lockRow.Delete();
                }
                _exclusiveItemLocksDataSet.AcceptChanges();
            }
        }

        #region Helper Methods for Exclusive Locks

        // gets the lock status of the given item based on the passed 
        // in type
        private ItemLockOperationResults GetLockStatus(Type itemType, int itemID, ExclusiveItemLocksDS.ExclusiveLockType lockType, string securityToken)
        {
            // Each flag means a lock of that kind exists that is not the caller's. Example: if the
            // caller holds the only read row, targetRows has 1 entry and thisRow is set, so
            // ExclusiveReadLockExists is false.
            string strItemType = itemType.Name;
            ItemLockOperationResults returnResults = new ItemLockOperationResults();

            // find any exclusive read locks on the item
            ExclusiveItemLocksDS.ItemLocksRow[] targetRows = 
                _exclusiveItemLocksDataSet.ItemLocks.FindByItemIDLockTypeItemType(
                itemID, (int)ExclusiveItemLocksDS.ExclusiveLockType.Read, strItemType);

            ExclusiveItemLocksDS.ItemLocksRow thisRow =
                _exclusiveItemLocksDataSet.ItemLocks.FindByItemIDLockingTokenLockTypeItemType(
                itemID, securityToken, (int)ExclusiveItemLocksDS.ExclusiveLockType.Read, strItemType);

            // When the caller and another client both hold a read lock, thisRow is set and the
            // flag is false.
            returnResults.ExclusiveReadLockExists = targetRows.Length > 0 && thisRow == null;

            // find any exclusive write locks on the item
            targetRows = _exclusiveItemLocksDataSet.ItemLocks.FindByItemIDLockTypeItemType(
                itemID, (int)ExclusiveItemLocksDS.ExclusiveLockType.Write, strItemType);
            thisRow = _exclusiveItemLocksDataSet.ItemLocks.FindByItemIDLockingTokenLockTypeItemType(itemID, securityToken,
                (int)ExclusiveItemLocksDS.ExclusiveLockType.Write, strItemType);          
            returnResults.ExclusiveWriteLockExists = targetRows.Length > 0 && thisRow == null;

            // find any exclusive delete locks on the item
            targetRows = _exclusiveItemLocksDataSet.ItemLocks.FindByItemIDLockTypeItemType(
                itemID, (int)ExclusiveItemLocksDS.ExclusiveLockType.Delete, strItemType);
            thisRow = _exclusiveItemLocksDataSet.ItemLocks.FindByItemIDLockingTokenLockTypeItemType(
                itemID, securityToken, (int)ExclusiveItemLocksDS.ExclusiveLockType.Delete, strItemType);
            // The extra Length > 1 test catches shared delete locks. If the caller and one other
            // client both hold delete, Length is 2 and the flag is true, which blocks the caller's
            // write. If the caller holds the only delete row, the flag is false.
            returnResults.ExclusiveDeleteLockExists = (targetRows.Length > 0 && thisRow == null)
                || (targetRows.Length > 1);
            
            return returnResults;
        }


        // removes exclusive locks from the project hierarchy list that
        // point to a client that no longer exists
        private void CleanupOrphanedLocks()
        {
            // The rows were accepted when added, so Delete only marks them. The collection keeps
            // its size and enumeration can continue.
            foreach (ExclusiveItemLocksDS.ItemLocksRow row in _exclusiveItemLocksDataSet.ItemLocks)
            {
                // if this lock token doesn't point to a current connected client,
                // we need to remove the lock

                if (_tokenCredentialList.GetBySecurityToken(row.LockingToken) == null)
                {
                    row.Delete();
                }
            }

            // Removes the rows marked above, so the requests that follow see only locks held by
            // connected clients.
            _exclusiveItemLocksDataSet.AcceptChanges();
        }
        #endregion // Helper Methods for Exclusive Locks
        #endregion // Exclusive Locks
        #region Project Hierarchy Data Methods

        #region GetProjectsTable
        /// <summary>
        /// Gets a copy of the projects table that can be used for display
        /// </summary>
        /// <returns></returns>
        public ProjectsDS.ProjectsDataTable GetProjectsTable()
        {
            // The lock has no finally block. Each exit path, the return and the rethrow, calls
            // ExitReadLock itself, and any new exit path must do the same.
            _globalProjectHierarchyLock.EnterReadLock();
            try
            {
                // An empty filter selects all project rows, sorted by ProjectName ascending.
                ProjectsDS.ProjectsRow[] goodRows = _projectsDataSet.Projects.Select(string.Empty, "ProjectName ASC") as ProjectsDS.ProjectsRow[];
                ProjectsDS.ProjectsDataTable returnTable = DataUtility.CreateTable<ProjectsDS.ProjectsDataTable, ProjectsDS.ProjectsRow>(goodRows);
                
                _globalProjectHierarchyLock.ExitReadLock();

                return returnTable;
            }
            catch (Exception ex)
            {
                _globalProjectHierarchyLock.ExitReadLock();
                throw ex;
            }
        }
        #endregion // GetProjectsTable

        #region GetProjectVersionsTable
        /// <summary>
        /// Gets a copy of the project version table that can be used for display
        /// </summary>
        /// <param name="projectID"></param>
        /// <returns></returns>
        public ProjectsDS.ProjectVersionsDataTable GetProjectVersionsTable(int projectID)
        {
            _globalProjectHierarchyLock.EnterReadLock();
            try
            {
                // The ID is an int, so the filter text needs no quoting. Project 7 gives
                // "ProjectID = 7", with the newest VersionName first under descending string
                // order.
                ProjectsDS.ProjectVersionsRow[] goodRows = _projectsDataSet.ProjectVersions.Select(
                    string.Format("ProjectID = {0}", projectID), "VersionName DESC") as ProjectsDS.ProjectVersionsRow[];

                ProjectsDS.ProjectVersionsDataTable returnTable = DataUtility.CreateTable<ProjectsDS.ProjectVersionsDataTable, ProjectsDS.ProjectVersionsRow>(goodRows);
                
                _globalProjectHierarchyLock.ExitReadLock();

                return returnTable;
            }
            catch (Exception ex)
            {
                _globalProjectHierarchyLock.ExitReadLock();
                throw ex;
            }
        }
        #endregion // GetProjectVersionsTable

        #region GetScriptItemsTable

        /// <summary>
        /// Gets a copy of the script items table that can be used for display
        /// </summary>
        /// <param name="projectVersionID"></param>
        /// <returns></returns>
        public ScriptItemsDS.ScriptItemsDataTable GetScriptItemsTable(int projectVersionID)
        {
            // Upgradeable rather than plain read, because GetScriptItemsDataSet may have to enter
            // the write lock on a cache miss, and a NoRecursion lock allows that only as an
            // upgrade. Only one thread at a time can hold upgradeable mode, so these script reads
            // run one after another.
            _globalProjectHierarchyLock.EnterUpgradeableReadLock();
            try
            {
                ScriptItemsDS parentTable = GetScriptItemsDataSet(projectVersionID);
                // Null means the project version ID is unknown, and the caller receives null
                // rather than an empty table.
                if (parentTable == null)
                {
                    _globalProjectHierarchyLock.ExitUpgradeableReadLock();
                    return null;
                }

                // Script items for the version come out in RunOrder ascending, the order they are
                // meant to run in.
                ScriptItemsDS.ScriptItemsRow[] goodRows = parentTable.ScriptItems.Select(
                    string.Format("ProjectVersionID = {0}", projectVersionID), "RunOrder ASC") as ScriptItemsDS.ScriptItemsRow[];

                ScriptItemsDS.ScriptItemsDataTable returnTable = DataUtility.CreateTable<ScriptItemsDS.ScriptItemsDataTable, ScriptItemsDS.ScriptItemsRow>(goodRows);
                
                _globalProjectHierarchyLock.ExitUpgradeableReadLock();

                return returnTable;
            }
            catch (Exception ex)
            {
                _globalProjectHierarchyLock.ExitUpgradeableReadLock();
                throw ex;
            }
        }

        #endregion // GetScriptItemsTable

        #region GetScriptVersionsTable
        /// <summary>
        /// Gets a copy of the script version table that can be used for display
        /// </summary>
        /// <param name="projectVersionID"></param>
        /// <param name="scriptID"></param>
        /// <returns></returns>
        public ScriptItemsDS.ScriptVersionsDataTable GetScriptVersionsTable(int projectVersionID, int scriptID)
        {
            _globalProjectHierarchyLock.EnterUpgradeableReadLock();
            try
            {
                ScriptItemsDS parentTable = GetScriptItemsDataSet(projectVersionID);
                if (parentTable == null)
                {
                    _globalProjectHierarchyLock.ExitUpgradeableReadLock();
                    return null;
                }

                // Versions of one script, newest VersionDate first.
                ScriptItemsDS.ScriptVersionsRow[] goodRows = parentTable.ScriptVersions.Select(
                    string.Format("ScriptID = {0}", scriptID), "VersionDate DESC") as ScriptItemsDS.ScriptVersionsRow[];

                ScriptItemsDS.ScriptVersionsDataTable returnTable = DataUtility.CreateTable<ScriptItemsDS.ScriptVersionsDataTable, ScriptItemsDS.ScriptVersionsRow>(goodRows);
                
                _globalProjectHierarchyLock.ExitUpgradeableReadLock();

                return returnTable;
            }
            catch (Exception ex)
            {
                _globalProjectHierarchyLock.ExitUpgradeableReadLock();
                throw ex;
            }
        }
        #endregion // GetScriptVersionsTable
        #region GetActiveScriptVersionsTable
        /// <summary>
        /// Gets a copy of the script version table that can be used for display
        /// </summary>
        /// <param name="projectVersionID"></param>
        /// <returns></returns>
        public ScriptItemsDS.ScriptVersionsDataTable GetActiveScriptVersionsTable(int projectVersionID)
        {
            _globalProjectHierarchyLock.EnterUpgradeableReadLock();
            try
            {
                ScriptItemsDS parentTable = GetScriptItemsDataSet(projectVersionID);
                if (parentTable == null)
                {
                    _globalProjectHierarchyLock.ExitUpgradeableReadLock();
                    return null;
                }

                // The choice of which versions count as active is made inside ScriptItemsDS.
                ScriptItemsDS.ScriptVersionsRow[] goodRows = parentTable.GetActiveScriptVersions(projectVersionID);

                ScriptItemsDS.ScriptVersionsDataTable returnTable = DataUtility.CreateTable<ScriptItemsDS.ScriptVersionsDataTable, ScriptItemsDS.ScriptVersionsRow>(goodRows);
                
                _globalProjectHierarchyLock.ExitUpgradeableReadLock();

                return returnTable;
            }
            catch (Exception ex)
            {
                _globalProjectHierarchyLock.ExitUpgradeableReadLock();
                throw ex;
            }
        }
        #endregion // GetActiveScriptVersionsTable

        #region GetScriptSignOffsTable
        /// <summary>
        /// Gets a copy of the script sign offs table that can be used for display
        /// </summary>
        /// <param name="projectVersionID"></param>
        /// <returns></returns>
        public ScriptItemsDS.ScriptSignOffsDataTable GetScriptSignOffsTable(int projectVersionID)
        {
            _globalProjectHierarchyLock.EnterUpgradeableReadLock();
            try
            {
                ScriptItemsDS parentTable = GetScriptItemsDataSet(projectVersionID);
                if (parentTable == null)
                {
                    _globalProjectHierarchyLock.ExitUpgradeableReadLock();
                    return null;
                }

                // now, since it is sign off status for an entire project version, doing so lock must not cascade
                // to the rows being displayed, hence just doing the whole table
                _globalProjectHierarchyLock.ExitUpgradeableReadLock();

                // The reference returned is the cached dataset's own ScriptSignOffs table, with
                // every row and no copy made through DataUtility.
                return parentTable.ScriptSignOffs;
            }
            catch (Exception ex)
            {
                _globalProjectHierarchyLock.ExitUpgradeableReadLock();
                throw ex;
            }
        }
        #endregion // GetScriptSignOffsTable

        #region GetScriptItemsDataSet
        private string GetScriptItemsFilePath(int projectID, int projectVersionID)
        {
            // With a format such as "scripts_{0}_{1}.xml", project 3 and version 12 give
            // "scripts_3_12.xml".
            return string.Format(_scriptItemsFilePath, projectID, projectVersionID);
        }

        /// <summary>
        /// Gets the defined script items dataset.  Should only be used internally
        /// </summary>
        /// <param name="projectVersionID"></param>
        /// <returns></returns>
        public ScriptItemsDS GetScriptItemsDataSet(int projectVersionID)
        {
            // first verify that this project version exists
            if (_projectsDataSet.ProjectVersions.FindByProjectVersionID(projectVersionID) == null)
            {
                // Unknown versions return null before the cache or the disk is touched.
                return null;
            }




            // The cache key is the version ID as text, for example "12", in the process-wide
            // HttpRuntime.Cache.
            ScriptItemsDS parentTable = HttpRuntime.Cache.Get(projectVersionID.ToString()) as ScriptItemsDS;

            // if the data is no longer in cache, go ahead and load it again
            if (parentTable == null)
            {
                try
                {
                    // Callers in this class already hold the upgradeable read lock, so this call
                    // is the permitted upgrade and shuts out readers while the file loads.
                    _globalProjectHierarchyLock.EnterWriteLock();
                    string filePath = this.GetScriptItemsFilePath(
                        _projectsDataSet.ProjectVersions.FindByProjectVersionID(projectVersionID).ProjectID, projectVersionID);
                    parentTable = new ScriptItemsDS(filePath);

                    parentTable.LoadScriptItemsDataSet();

                    // TimeSpan(0, 0, 60, 0, 0) is 0 days, 0 hours and 60 minutes. The entry uses a
                    // one-hour sliding expiration that resets on each Get, no absolute expiry, and
                    // NotRemovable priority, so memory pressure does not evict it and it leaves
                    // only after an hour without access.
                    System.TimeSpan expiration = new System.TimeSpan(0, 0, 60, 0, 0);

                    // keep the object in the cache, but update it only if 1 hour has 
                    // passed since the last request
                    HttpRuntime.Cache.Insert(projectVersionID.ToString(), parentTable,
                        null,
                        System.Web.Caching.Cache.NoAbsoluteExpiration,
                        expiration,
                        CacheItemPriority.NotRemovable,
                        null);
                    _globalProjectHierarchyLock.ExitWriteLock();
                }
                catch (Exception ex)
                {
                    _globalProjectHierarchyLock.ExitWriteLock();
                    throw ex;
                }
            }
            return parentTable;
        }
        #endregion // GetScriptItemsDataSet

        #region LoadProjectData
        /// <summary>
        /// Loads under the write lock, so no reader sees a half-filled projects dataset.
        /// </summary>
        public void LoadProjectData()
        {
            _globalProjectHierarchyLock.EnterWriteLock();
            try
            {
                _projectsDataSet.LoadProjectsDataSet();

                _globalProjectHierarchyLock.ExitWriteLock();
            }
            catch (Exception ex)
            {
                _globalProjectHierarchyLock.ExitWriteLock();
                throw ex;
            }
        }
        #endregion // LoadProjectData

        #region SaveProjectDataChanges
        /// <summary>
        /// The write lock is released before GetProjectsTable runs, because entering a read lock
        /// while holding the write lock throws LockRecursionException under NoRecursion. The sorted
        /// table returned therefore reflects the save plus any change made in between.
        /// </summary>
        public ProjectsDS.ProjectsDataTable SaveProjectDataChanges(ProjectsDS.ProjectsDataTable diffgram)
        {
            _globalProjectHierarchyLock.EnterWriteLock();
            try
            {
                _projectsDataSet.SaveProjectsDataSet(diffgram);

                _globalProjectHierarchyLock.ExitWriteLock();
            }
            catch (Exception ex)
            {
                _globalProjectHierarchyLock.ExitWriteLock();
                throw ex;
            }
            return this.GetProjectsTable();
        }
        #endregion // SaveProjectDataChanges

        #region SaveProjectVersionDataChanges

        public ProjectsDS.ProjectVersionsDataTable SaveProjectVersionDataChanges(ProjectsDS.ProjectVersionsDataTable diffgram, int projectID)
        {
            _globalProjectHierarchyLock.EnterWriteLock();
            try
            {
                // The projectID argument picks the overload that applies project-version changes.
                _projectsDataSet.SaveProjectsDataSet(diffgram, projectID);

                _globalProjectHierarchyLock.ExitWriteLock();
            }
            catch (Exception ex)
            {
                _globalProjectHierarchyLock.ExitWriteLock();
                throw ex;
            }
            // Returns only that project's versions, freshly read.
            return this.GetProjectVersionsTable(projectID);
        }
        #endregion // SaveProjectVersionDataChanges

        #region SaveScriptDataChanges
        /// <summary>
        /// First ensures the version's dataset is cached, upgrading inside GetScriptItemsDataSet if
        /// it must load. It then upgrades again for the save and releases both modes before the
        /// re-read, since GetScriptItemsTable takes its own upgradeable lock.
        /// </summary>
        public ScriptItemsDS.ScriptItemsDataTable SaveScriptDataChanges(ScriptItemsDS.ScriptItemsDataTable diffgram, int projectVersionID)
        {
            _globalProjectHierarchyLock.EnterUpgradeableReadLock();
            try
            {
                ScriptItemsDS parentTable = GetScriptItemsDataSet(projectVersionID);
                if (parentTable == null)
                {
                    _globalProjectHierarchyLock.ExitUpgradeableReadLock();
                    return null;
                }

                try
                {
                    _globalProjectHierarchyLock.EnterWriteLock();
                    // The version ID goes to the overload that takes the script items table.
                    parentTable.SaveScriptItemsDataSet(diffgram, projectVersionID);
                    _globalProjectHierarchyLock.ExitWriteLock();
                }
                catch (Exception ex)
                {
                    _globalProjectHierarchyLock.ExitWriteLock();
                    throw ex;
                }

                _globalProjectHierarchyLock.ExitUpgradeableReadLock();
            }
            catch (Exception ex)
            {
                _globalProjectHierarchyLock.ExitUpgradeableReadLock();
                throw ex;
            }
            return this.GetScriptItemsTable(projectVersionID);
        }
        #endregion // SaveScriptDataChanges

        #region SaveScriptVersionDataChanges
        public ScriptItemsDS.ScriptVersionsDataTable SaveScriptVersionDataChanges(ScriptItemsDS.ScriptVersionsDataTable diffgram, int projectVersionID, int scriptID)
        {
            _globalProjectHierarchyLock.EnterUpgradeableReadLock();
            try
            {
                ScriptItemsDS parentTable = GetScriptItemsDataSet(projectVersionID);
                if (parentTable == null)
                {
                    _globalProjectHierarchyLock.ExitUpgradeableReadLock();
                    return null;
                }

                try
                {
                    _globalProjectHierarchyLock.EnterWriteLock();
                    // Here the second argument is the script ID, which goes to the overload that
                    // takes the script versions table.
                    parentTable.SaveScriptItemsDataSet(diffgram, scriptID);
                    _globalProjectHierarchyLock.ExitWriteLock();
                }
                catch (Exception ex)
                {
                    _globalProjectHierarchyLock.ExitWriteLock();
                    throw ex;
                }

                 _globalProjectHierarchyLock.ExitUpgradeableReadLock();
            }
            catch (Exception ex)
            {
                _globalProjectHierarchyLock.ExitUpgradeableReadLock();
                throw ex;
            }
            return this.GetScriptVersionsTable(projectVersionID, scriptID);
        }
        #endregion // SaveScriptVersionDataChanges

        #region SaveScriptSignOffsDataChanges
        public ScriptItemsDS.ScriptSignOffsDataTable SaveScriptSignOffsDataChanges(ScriptItemsDS.ScriptSignOffsDataTable diffgram, int projectVersionID)
        {
            _globalProjectHierarchyLock.EnterUpgradeableReadLock();
            try
            {
                ScriptItemsDS parentTable = GetScriptItemsDataSet(projectVersionID);
                if (parentTable == null)
                {
                    _globalProjectHierarchyLock.ExitUpgradeableReadLock();
                    return null;
                }

                try
                {
                    _globalProjectHierarchyLock.EnterWriteLock();
                    // Sign-off changes need no extra key because the whole table belongs to one
                    // project version's dataset.
                    parentTable.SaveScriptItemsDataSet(diffgram);
                    _globalProjectHierarchyLock.ExitWriteLock();
                }
                catch (Exception ex)
                {
                    _globalProjectHierarchyLock.ExitWriteLock();
                    throw ex;
                }

                _globalProjectHierarchyLock.ExitUpgradeableReadLock();
            }
            catch (Exception ex)
            {
                _globalProjectHierarchyLock.ExitUpgradeableReadLock();
                throw ex;
            }
            return this.GetScriptSignOffsTable(projectVersionID);
        }
        #endregion // SaveScriptSignOffsDataChanges

        #endregion // Project Hierarchy Data

        #region Authentication Data Methods

        #region GetUsers
        /// <summary>
        /// Gets a copy of the user table that can be used for display
        /// </summary>
        /// <returns></returns>
        public AuthenticationDS.UsersDataTable GetUsers()
        {
            // Users are read under the same lock as the project hierarchy, so user reads and
            // hierarchy writes exclude each other.
            _globalProjectHierarchyLock.EnterReadLock();
            try
            {
                AuthenticationDS.UsersRow[] goodRows = _authenticationDataSet.Users.GetNonDeletedUsers();

                AuthenticationDS.UsersDataTable returnTable = DataUtility.CreateTable<AuthenticationDS.UsersDataTable, AuthenticationDS.UsersRow>(goodRows);
                
                _globalProjectHierarchyLock.ExitReadLock();

                return returnTable;
            }
            catch (Exception ex)
            {
                _globalProjectHierarchyLock.ExitReadLock();
                throw ex;
            }
        }
        #endregion // GetUsers

        #region GetUserRoles
        public AuthenticationDS.RolesDataTable GetUserRoles()
        {
            // Returns the shared Roles table directly, without taking the reader/writer lock.
            return _authenticationDataSet.Roles;
        }
        #endregion // GetUserRoles
        #region LoadUserAuthentication
        public void LoadUserAuthentication()
        {
            _globalProjectHierarchyLock.EnterWriteLock();
            try
            {
                // Reload first, then watch. The watcher is created only on the first call.
                _authenticationDataSet.LoadAuthenticationDataSet();
                SetupAuthenticationWatcher();
                // Set on every load, so the watcher stays active after each reload triggered by
                // its own Changed event.
                _authenticationWatcher.EnableRaisingEvents = true;
                _globalProjectHierarchyLock.ExitWriteLock();
            }
            catch (Exception ex)
            {
                _globalProjectHierarchyLock.ExitWriteLock();
                throw ex;
            }
        }
        #endregion // LoadUserAuthentication

        #region SaveUsersDataChanges
        public AuthenticationDS.UsersDataTable SaveUsersDataChanges(AuthenticationDS.UsersDataTable diffGram)
        {
            _globalProjectHierarchyLock.EnterWriteLock();
            try
            {
                // limit the user to a specific number

                foreach (DBSignOff.ScriptWarehouse.AuthenticationDS.UsersRow userRow in diffGram)
                {
                    // only check for max users if we are adding a new item
                    if (userRow.RowState == System.Data.DataRowState.Added)
                    {
                        // Registration status is fetched once for each added row in the diffgram.
                        // Modified and deleted rows skip the check.
                        DBSignOff.Utilities.RegistrationStatus regStatus = DBSignOff.Utilities.ProductInfo.GetRegStatus();

                        // Counts users already stored, before this diffgram is saved. With
                        // UserLimit 5, an added row is accepted while 3 users exist and refused
                        // once 4 exist.
                        if (_authenticationDataSet.Users.GetNonDeletedUsers().Length >= regStatus.UserLimit - 1)
                        {
                            // Thrown inside the try, so the catch releases the write lock and
                            // rethrows, and nothing in this diffgram is saved.
                            throw new Exception(string.Format("You have reached the maximum number of users supported.  You cannot create more than {0} users with this version.  Please contact ObdeTra for upgrade information.", regStatus.UserLimit));
                        }
                    }
                }

                _authenticationDataSet.SaveAuthenticationDataSet(diffGram);

                _globalProjectHierarchyLock.ExitWriteLock();
            }
            catch (Exception ex)
            {
                _globalProjectHierarchyLock.ExitWriteLock();
                throw ex;
            }

            // Runs after the write lock is released, because GetUsers enters a read lock.
            return this.GetUsers();
        }
        #endregion // SaveUsersDataChanges

        #endregion // Authentication Data Methods

        #region Placeholder Data Methods
        #region LoadPlaceHolderData
        public void LoadPlaceHolderData()
        {
            _globalProjectHierarchyLock.EnterWriteLock();
            try
            {
                // Under the write lock, so GetNextUniqueID never reads a half-loaded counter.
                _placeHolderDataSet.LoadPlaceHolderDataSet();

                _globalProjectHierarchyLock.ExitWriteLock();
            }
            catch (Exception ex)
            {
                _globalProjectHierarchyLock.ExitWriteLock();
                throw ex;
            }
        }
        #endregion // LoadPlaceHolderData

        #region SavePlaceHolderChanges
        public void SavePlaceHolderChanges()
        {
            // Called from GetNextUniqueID while it holds lock(this), so ID generation holds that
            // monitor and then this write lock.
            _globalProjectHierarchyLock.EnterWriteLock();
            try
            {
                _placeHolderDataSet.SavePlaceHolderDataSet();

                _globalProjectHierarchyLock.ExitWriteLock();
            }
            catch (Exception ex)
            {
                _globalProjectHierarchyLock.ExitWriteLock();
                throw ex;
            }
        }
        #endregion // SavePlaceHolderChanges
        #endregion // Placeholder Data Methods
        #region TestConnection
        /// <summary>
        ///  Called to test if the server is up and running.
        /// </summary>
        /// <returns></returns>
        public bool TestConnection()
        {
            // A remote caller that gets true has reached the server. A failure shows up on the
            // client as a remoting exception, never as false.
            return true;
        }
        #endregion // TestConnection
        #endregion // Public Methods


        #region Private Supporting Methods

        #region SetupAuthenticationWatcher
        private void SetupAuthenticationWatcher()
        {
            // The watcher is static and built only once per AppDomain. Later calls keep the first
            // path even if a new constructor stores a different one.
            if (_authenticationWatcher == null)
            {
                _authenticationWatcher = new System.IO.FileSystemWatcher();
                _authenticationWatcher.Path = Path.GetDirectoryName(_authenticationFilePath);
                _authenticationWatcher.Filter = Path.GetFileName(_authenticationFilePath);
                // Only last-write changes to the one named file in the file's directory raise
                // events. This method does not enable them; LoadUserAuthentication does.
                _authenticationWatcher.NotifyFilter = NotifyFilters.LastWrite;
                _authenticationWatcher.Changed += new FileSystemEventHandler(_authenticationWatcher_Changed);
            }
        }
        #endregion // SetupAuthenticationWatcher
        #region SetupExclusiveLockDataSet
        private void SetupExclusiveLockDataSet()
        {
            // Starts with an empty lock table, so lock rows exist only in memory from this point.
            _exclusiveItemLocksDataSet = new ExclusiveItemLocksDS();
        }
        #endregion // SetupExclusiveLockDataSet
        #endregion // Private Supporting Methods

        #region IDisposable Members

        public void Dispose()
        {
        }

        #endregion

        #region ItemLockOperationResults
        /// <summary>
        /// Filled by GetLockStatus. Each flag is true only when another client holds that kind of
        /// lock, and the delete flag is also true whenever two or more delete rows exist.
        /// </summary>
        private struct ItemLockOperationResults
        {
            public bool ExclusiveReadLockExists;
            public bool ExclusiveWriteLockExists;
            public bool ExclusiveDeleteLockExists;
        }
        #endregion // ItemLockOperationResults
    }
}
