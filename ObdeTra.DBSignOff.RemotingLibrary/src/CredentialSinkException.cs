using System;
using System.Runtime.Serialization;

namespace ObdeTra.DBSignOff.RemotingLibrary
{
    /// <summary>
    /// Thrown back to a client whose call carries credentials the server refuses.
    /// </summary>
    [Serializable]
    public class CredentialSinkException : Exception
    {
        public CredentialSinkException(string message)
            : base(message)
        { }

        protected CredentialSinkException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        { }
    }
}
