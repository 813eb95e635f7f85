using System;
using System.Collections.Generic;
using System.Data;
using System.Runtime.Serialization;

namespace ObdeTra.DBSignOff.ScriptWarehouse
{
    /// <summary>
    /// The item locks that connected clients hold on the server; kept in memory only.
    /// </summary>
    [Serializable]
    public class ExclusiveItemLocksDS : DataSet
    {
        /// <summary>
        /// Read is the lock taken while an item is being edited, Write the full lock taken to
        /// delete it, and Delete the mark the server leaves on an item (and its parents) that is
        /// in use.
        /// </summary>
        public enum ExclusiveLockType
        {
            Read = 1,
            Write = 2,
            Delete = 3
        }

        private ItemLocksDataTable tableItemLocks;

        public ExclusiveItemLocksDS()
        {
            this.DataSetName = "ExclusiveItemLocksDS";
            this.tableItemLocks = new ItemLocksDataTable();
            this.Tables.Add(this.tableItemLocks);
        }

        protected ExclusiveItemLocksDS(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
            this.tableItemLocks = (ItemLocksDataTable)this.Tables["ItemLocks"];
        }

        public ItemLocksDataTable ItemLocks
        {
            get { return this.tableItemLocks; }
        }

        [Serializable]
        public class ItemLocksDataTable : WarehouseTable<ItemLocksRow>
        {
            public ItemLocksDataTable()
                : base("ItemLocks")
            {
                this.AddColumn("ItemID", typeof(int));
                this.AddColumn("ItemType", typeof(string));
                this.AddColumn("LockType", typeof(int));
                this.AddColumn("LockingToken", typeof(string));
                this.AddColumn("LockOwner", typeof(string));
                this.AddColumn("LockDate", typeof(DateTime));
                this.SetPrimaryKey("ItemID", "LockingToken", "LockType", "ItemType");
            }

            protected ItemLocksDataTable(SerializationInfo info, StreamingContext context)
                : base(info, context)
            {
            }

            public ItemLocksRow AddItemLocksRow(int ItemID, string ItemType, int LockType, string LockingToken, string LockOwner, DateTime LockDate)
            {
                ItemLocksRow row = (ItemLocksRow)this.NewRow();
                row.ItemArray = new object[] { ItemID, ItemType, LockType, LockingToken, LockOwner, LockDate };
                this.Rows.Add(row);
                return row;
            }

            public ItemLocksRow FindByItemIDLockingTokenLockTypeItemType(int ItemID, string LockingToken, int LockType, string ItemType)
            {
                return this.FindByKey(ItemID, LockingToken, LockType, ItemType);
            }

            /// <summary>
            /// The locks of one kind that any client holds on the item.
            /// </summary>
            public ItemLocksRow[] FindByItemIDLockTypeItemType(int ItemID, int LockType, string ItemType)
            {
                return this.FindAll(delegate(ItemLocksRow row)
                {
                    return row.ItemID == ItemID && row.LockType == LockType && row.ItemType == ItemType;
                });
            }

            /// <summary>
            /// Every lock held under one client's security token.
            /// </summary>
            public IEnumerable<ItemLocksRow> FindByLockingToken(string LockingToken)
            {
                return this.FindAll(delegate(ItemLocksRow row) { return row.LockingToken == LockingToken; });
            }
        }

        public class ItemLocksRow : DataRow
        {
            internal ItemLocksRow(DataRowBuilder rb)
                : base(rb)
            {
            }

            public int ItemID
            {
                get { return (int)this["ItemID"]; }
            }

            public string ItemType
            {
                get { return (string)this["ItemType"]; }
            }

            public int LockType
            {
                get { return (int)this["LockType"]; }
            }

            public string LockingToken
            {
                get { return (string)this["LockingToken"]; }
            }
        }
    }
}
