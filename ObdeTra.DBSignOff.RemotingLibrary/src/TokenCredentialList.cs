using System;
using System.Collections.Generic;

namespace ObdeTra.DBSignOff.RemotingLibrary
{
    /// <summary>
    /// The user name and password a client sends with each call, beside its security token.
    /// </summary>
    [Serializable]
    public class TokenCredential
    {
        public const string CONTEXT_DATA_CREDENTIAL = "SecurityCredential";

        public string UserName;
        public string Password;

        public TokenCredential(string userName, string password)
        {
            this.UserName = userName;
            this.Password = password;
        }
    }

    /// <summary>
    /// The signed-in clients, by security token. A token missing from the list belongs to a
    /// client that has signed out or was never signed in.
    /// </summary>
    public class TokenCredentialList
    {
        private Dictionary<string, TokenCredential> credentials = new Dictionary<string, TokenCredential>();

        public void Add(string securityToken, TokenCredential credential)
        {
            lock (this.credentials)
            {
                this.credentials[securityToken] = credential;
            }
        }

        public TokenCredential GetBySecurityToken(string securityToken)
        {
            TokenCredential credential;
            lock (this.credentials)
            {
                this.credentials.TryGetValue(securityToken ?? string.Empty, out credential);
            }
            return credential;
        }

        public void RemoveBySecurityToken(string securityToken)
        {
            lock (this.credentials)
            {
                this.credentials.Remove(securityToken ?? string.Empty);
            }
        }
    }
}
