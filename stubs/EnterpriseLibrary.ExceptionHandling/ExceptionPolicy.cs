// STAND-IN for Enterprise Library's Exception Handling Application Block, which no package
// registry here serves. It has one policy for every name: the exception is written, with the
// policy's name, to the error stream, and the caller is told not to rethrow it.
using System;

namespace Microsoft.Practices.EnterpriseLibrary.ExceptionHandling
{
    public static class ExceptionPolicy
    {
        /// <summary>
        /// Handles the exception under the named policy; true would ask the caller to rethrow.
        /// </summary>
        public static bool HandleException(Exception exceptionToHandle, string policyName)
        {
            Console.Error.WriteLine("{0:u} [{1}] {2}", DateTime.Now, policyName,
                exceptionToHandle == null ? "(no exception object)" : exceptionToHandle.ToString());
            return false;
        }
    }
}
