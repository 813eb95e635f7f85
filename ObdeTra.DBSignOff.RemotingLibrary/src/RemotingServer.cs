/*
 * Hosts one DataProxy for every client and puts a sign-in check in front of it. The constructor
 * creates the proxy and loads its project, user and placeholder data. RegisterServerChannel then
 * opens the channels, each with its own chain of a binary formatter followed by CredentialSink,
 * and publishes the proxy. For each call the formatter deserializes the message. CredentialSink
 * then refuses it if the proxy no longer allows requests, checks the credentials from the call
 * context through Authenticate, records the token in the proxy's credential list, and counts the
 * call while the rest of the chain runs it.
 */
using System;
using System.Collections;
using System.IO;
using System.Runtime.Remoting;
using System.Runtime.Remoting.Channels;
using System.Runtime.Remoting.Channels.Http;
using System.Runtime.Remoting.Channels.Ipc;
using System.Runtime.Remoting.Channels.Tcp;
using System.Runtime.Remoting.Messaging;
using System.Runtime.Serialization.Formatters;
using ObdeTra.DBSignOff.ScriptWarehouse;
using ObdeTra.DBSignOff.Utilities;

namespace ObdeTra.DBSignOff.RemotingLibrary
{
    /// <summary>
    /// Hosts the warehouse's DataProxy: loads its data and publishes it on the server's
    /// channels, behind a sink that signs each call in.
    /// </summary>
    public class RemotingServer
    {
        /// <summary>
        /// The built-in administrator, who is not in the users table and signs in against the
        /// server's admin password.
        /// </summary>
        public const string ADMIN_USER_NAME = "admin";

        private DataProxy remoteDataProxy;

        public RemotingServer(string authenticationFilePath, string projectsFilePath, string scriptItemsFilePath, string placeHolderFilePath, string serverSettingsFilePath)
        {
            // The proxy gets this server and the file paths; the data is loaded right after,
            // before any channel exists to call it.
            this.remoteDataProxy = new DataProxy(this, authenticationFilePath, projectsFilePath, scriptItemsFilePath, placeHolderFilePath, serverSettingsFilePath);
            this.remoteDataProxy.LoadProjectData();
            this.remoteDataProxy.LoadUserAuthentication();
            this.remoteDataProxy.LoadPlaceHolderData();
        }

        public DataProxy RemoteDataProxy
        {
            get { return this.remoteDataProxy; }
        }

        /// <summary>
        /// IPC is always registered; HTTP and TCP only when enabled. Clients pass delegates
        /// (DataProxy.Notify), so the formatter accepts every type.
        /// </summary>
        public void RegisterServerChannel(string ipcPortName, bool httpEnabled, int httpPort, bool tcpEnabled, int tcpPort, string serverUri)
        {
            Hashtable properties = new Hashtable();
            // Channel names must be unique in the process, so each includes its port; an HTTP port
            // of 8080 gives the name "http-8080".
            properties["name"] = "ipc-" + ipcPortName;
            properties["portName"] = ipcPortName;
            // Each channel gets its own formatter and credential sink chain from
            // CreateServerSinks.
            ChannelServices.RegisterChannel(new IpcChannel(properties, null, this.CreateServerSinks()), false);
            if (httpEnabled)
            {
                properties = new Hashtable();
                properties["name"] = "http-" + httpPort;
                properties["port"] = httpPort;
                ChannelServices.RegisterChannel(new HttpChannel(properties, ResponseBufferSinkProvider.CreateHttpClientSinks(), this.CreateServerSinks()), false);
            }
            if (tcpEnabled)
            {
                properties = new Hashtable();
                properties["name"] = "tcp-" + tcpPort;
                properties["port"] = tcpPort;
                ChannelServices.RegisterChannel(new TcpChannel(properties, null, this.CreateServerSinks()), false);
            }
            // Marshal publishes this existing instance at serverUri, so every client on every
            // channel talks to the same object.
            RemotingServices.Marshal(this.remoteDataProxy, serverUri, typeof(DataProxy));
        }

        private IServerChannelSinkProvider CreateServerSinks()
        {
            BinaryServerFormatterSinkProvider formatter = new BinaryServerFormatterSinkProvider();
            formatter.TypeFilterLevel = TypeFilterLevel.Full;
            // The credential sink comes after the formatter, so it receives the deserialized
            // method call whose logical call context holds the token and credential.
            formatter.Next = new CredentialSinkProvider(this.remoteDataProxy);
            return formatter;
        }

        /// <summary>
        /// The credentials are good when they name the built-in administrator with the admin
        /// password, or an enabled user with that user's password.
        /// </summary>
        internal static bool Authenticate(DataProxy dataProxy, TokenCredential credential)
        {
            // Any missing part of the credential fails before any lookup or lock.
            if (credential == null || credential.UserName == null || credential.Password == null)
            {
                return false;
            }
            // Stored passwords are encrypted, so the supplied one is encrypted and compared with
            // them.
            string password = Credentials.Encrypt(credential.Password);
            if (credential.UserName == ADMIN_USER_NAME)
            {
                return password == dataProxy.EncryptedAdminPassword;
            }
            // the users are read under the lock that their reload after each save takes
            DataProxy._globalProjectHierarchyLock.EnterReadLock();
            try
            {
                // Any matching row with that password is enough, and no matching row gives false.
                foreach (AuthenticationDS.UsersRow user in dataProxy.GetAuthenticationDS().Users.FindByUserName(credential.UserName, false, false))
                {
                    if (user.Password == password)
                    {
                        return true;
                    }
                }
                return false;
            }
            finally
            {
                // The read lock is released on every return path, including the early true.
                DataProxy._globalProjectHierarchyLock.ExitReadLock();
            }
        }
    }

    internal class CredentialSinkProvider : IServerChannelSinkProvider
    {
        private DataProxy dataProxy;
        private IServerChannelSinkProvider next;

        public CredentialSinkProvider(DataProxy dataProxy)
        {
            this.dataProxy = dataProxy;
        }

        public IServerChannelSinkProvider Next
        {
            get { return this.next; }
            set { this.next = value; }
        }

        public IServerChannelSink CreateSink(IChannelReceiver channel)
        {
            // With no next provider the sink is built with a null next sink.
            IServerChannelSink nextSink = this.next == null ? null : this.next.CreateSink(channel);
            return new CredentialSink(this.dataProxy, nextSink);
        }

        /// <summary>
        /// This sink adds nothing to the channel data, so the method is left empty.
        /// </summary>
        public void GetChannelData(IChannelDataStore channelData)
        {
        }
    }

    /// <summary>
    /// Signs every call in: the caller's credentials are checked and its security token is
    /// kept in the credential list, which the item locks rely on. Each call is counted while it
    /// runs, and no call is let through once the server has stopped allowing requests.
    /// </summary>
    internal class CredentialSink : BaseChannelObjectWithProperties, IServerChannelSink
    {
        private DataProxy dataProxy;
        private IServerChannelSink nextSink;

        public CredentialSink(DataProxy dataProxy, IServerChannelSink nextSink)
        {
            this.dataProxy = dataProxy;
            this.nextSink = nextSink;
        }

        public IServerChannelSink NextChannelSink
        {
            get { return this.nextSink; }
        }

        public ServerProcessing ProcessMessage(IServerChannelSinkStack sinkStack, IMessage requestMsg, ITransportHeaders requestHeaders, Stream requestStream, out IMessage responseMsg, out ITransportHeaders responseHeaders, out Stream responseStream)
        {
            IMethodCallMessage call = (IMethodCallMessage)requestMsg;
            string securityToken = call.LogicalCallContext.GetData(DataProxy.CONTEXT_DATA_SECURITY_TOKEN) as string;
            TokenCredential credential = call.LogicalCallContext.GetData(TokenCredential.CONTEXT_DATA_CREDENTIAL) as TokenCredential;
            responseHeaders = null;
            responseStream = null;

            // This check comes before authentication, so during shutdown even valid callers are
            // refused.
            if (!this.dataProxy.AllowRequests)
            {
                responseMsg = new ReturnMessage(new RemotingException("The server is shutting down and accepts no more requests."), call);
                return ServerProcessing.Complete;
            }
            if (securityToken == null || !RemotingServer.Authenticate(this.dataProxy, credential))
            {
                // A refused call also drops any entry for its token, so a connection whose
                // credentials stop being valid loses its place in the list.
                this.dataProxy.GetCredentialList().RemoveBySecurityToken(securityToken);
                responseMsg = new ReturnMessage(new CredentialSinkException("The user name or password is not valid."), call);
                return ServerProcessing.Complete;
            }
            // The token is added only on its first accepted call; later calls with the same token
            // reuse the entry.
            if (this.dataProxy.GetCredentialList().GetBySecurityToken(securityToken) == null)
            {
                this.dataProxy.GetCredentialList().Add(securityToken, credential);
            }

            // The count goes up before the call runs and down in the finally block, so it falls
            // again even when the next sink throws.
            this.dataProxy.ChangeQueueCount(true);
            try
            {
                // The sink stays on the stack only for asynchronous processing, where
                // AsyncProcessResponse needs it; a call that completes right away pops it again.
                sinkStack.Push(this, null);
                ServerProcessing processing = this.nextSink.ProcessMessage(sinkStack, requestMsg, requestHeaders, requestStream, out responseMsg, out responseHeaders, out responseStream);
                if (processing == ServerProcessing.Complete)
                {
                    sinkStack.Pop(this);
                }
                return processing;
            }
            finally
            {
                this.dataProxy.ChangeQueueCount(false);
            }
        }

        public void AsyncProcessResponse(IServerResponseChannelSinkStack sinkStack, object state, IMessage msg, ITransportHeaders headers, Stream stream)
        {
            sinkStack.AsyncProcessResponse(msg, headers, stream);
        }

        public Stream GetResponseStream(IServerResponseChannelSinkStack sinkStack, object state, IMessage msg, ITransportHeaders headers)
        {
            // Returning null leaves creating the response stream to the channel.
            return null;
        }
    }
}
