/*
 * Declares a serializable exception type that adds no state to Exception and only forwards each
 * constructor's arguments to the base class.
 */
using System;

namespace ObdeTra.DBSignOff.ScriptWarehouse
{
    [Serializable]
    public class ScriptWarehouseException : Exception
    {
        public ScriptWarehouseException()
        { }

        public ScriptWarehouseException(string message)
            : base(message)
        { }

        public ScriptWarehouseException(string message, Exception inner)
            : base(message, inner)
        { }

        /// <summary>
        /// Called when a serialized instance is rebuilt; since the class has no fields, the base
        /// constructor restores all of its state.
        /// </summary>
        protected ScriptWarehouseException(
            System.Runtime.Serialization.SerializationInfo info,
            System.Runtime.Serialization.StreamingContext context)
            : base(info, context)
        { }
    }
}
