/*
 * Holds two typed tables, Users and Roles, in a WarehouseDataSet named AuthenticationDS, built
 * from a file name passed to the base. A caller fills it with LoadAuthenticationDataSet, finds
 * users by ID, by name with both flags, or by the deleted flag alone, and sends changed Users rows
 * back through SaveAuthenticationDataSet; Roles has no save path of its own here. A deserialized
 * copy finds its tables again by name, so the names given in the nested table constructors must
 * stay as they are.
 */
using System;
using System.ComponentModel;
using System.Data;
using System.Runtime.Serialization;

namespace ObdeTra.DBSignOff.ScriptWarehouse
{
    /// <summary>
    /// The warehouse's users and roles, kept in the server's AuthenticationDS.xml. Passwords are
    /// stored as Credentials.Encrypt output.
    /// </summary>
    [Serializable]
    public class AuthenticationDS : WarehouseDataSet
    {
        /// <summary>
        /// Values start at 1, and EnumConverter.GetEnumDescription returns the Description text, so
        /// UserRoles.DBA reads as "Database Administrator".
        /// </summary>
        public enum UserRoles
        {
            [Description("Administrator")]
            Admin = 1,
            [Description("Database Administrator")]
            DBA = 2,
            [Description("Developer")]
            Developer = 3
        }

        private UsersDataTable tableUsers;
        private RolesDataTable tableRoles;

        /// <summary>
        /// Both typed tables are created and added here, so Users and Roles are never null on a
        /// newly built set.
        /// </summary>
        public AuthenticationDS(string fileName)
            : base("AuthenticationDS", fileName)
        {
            this.tableUsers = new UsersDataTable();
            this.tableRoles = new RolesDataTable();
            this.Tables.Add(this.tableUsers);
            this.Tables.Add(this.tableRoles);
        }

        /// <summary>
        /// Used on deserialization; the lookups by "Users" and "Roles" match the names the table
        /// constructors pass to the base, and a table stored under another name leaves its field
        /// null.
        /// </summary>
        protected AuthenticationDS(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
            this.tableUsers = (UsersDataTable)this.Tables["Users"];
            this.tableRoles = (RolesDataTable)this.Tables["Roles"];
        }

        public UsersDataTable Users
        {
            get { return this.tableUsers; }
        }

        public RolesDataTable Roles
        {
            get { return this.tableRoles; }
        }

        public void LoadAuthenticationDataSet()
        {
            this.LoadFile();
        }

        /// <summary>
        /// Only a Users table is accepted, so role changes are not saved through this method; the
        /// diffgram goes to the base's MergeAndSave.
        /// </summary>
        public void SaveAuthenticationDataSet(UsersDataTable diffgram)
        {
            this.MergeAndSave(diffgram);
        }

        [Serializable]
        public class UsersDataTable : WarehouseTable<UsersRow>
        {
            public UsersDataTable()
                : base("Users")
            {
                this.AddColumn("UserID", typeof(int));
                this.AddColumn("UserName", typeof(string));
                this.AddColumn("Password", typeof(string));
                this.AddColumn("RoleID", typeof(int));
                // Both flags default to false, so a row from NewUsersRow starts live and enabled;
                // the other columns start empty, and their typed getters throw
                // InvalidCastException until set, since DBNull cannot be cast to int or string.
                this.AddColumn("IsDeleted", typeof(bool)).DefaultValue = false;
                this.AddColumn("IsDisabled", typeof(bool)).DefaultValue = false;
                this.SetPrimaryKey("UserID");
            }

            protected UsersDataTable(SerializationInfo info, StreamingContext context)
                : base(info, context)
            {
            }

            public UsersRow NewUsersRow()
            {
                // The cast relies on the base table building rows of type UsersRow.
                return (UsersRow)this.NewRow();
            }

            public void AddUsersRow(UsersRow row)
            {
                this.Rows.Add(row);
            }

            public UsersRow FindByUserID(int userID)
            {
                return this.FindByKey(userID);
            }

            public UsersRow[] GetNonDeletedUsers()
            {
                // Disabled users are still returned; only IsDeleted is tested.
                return this.FindAll(delegate(UsersRow row) { return !row.IsDeleted; });
            }

            /// <summary>
            /// The users of that name whose deleted and disabled flags are as given.
            /// </summary>
            public UsersRow[] FindByUserName(string userName, bool isDeleted, bool isDisabled)
            {
                // The name match is exact and case-sensitive, and both flags must equal the
                // arguments: a user both deleted and disabled is found only with (true, true), so
                // a lookup of live, enabled users passes (false, false).
                return this.FindAll(delegate(UsersRow row)
                {
                    return row.UserName == userName && row.IsDeleted == isDeleted && row.IsDisabled == isDisabled;
                });
            }
        }

        public class UsersRow : DataRow
        {
            internal UsersRow(DataRowBuilder rb)
                : base(rb)
            {
            }

            public int UserID
            {
                get { return (int)this["UserID"]; }
                set { this["UserID"] = value; }
            }

            public string UserName
            {
                get { return (string)this["UserName"]; }
                set { this["UserName"] = value; }
            }

            public string Password
            {
                get { return (string)this["Password"]; }
                set { this["Password"] = value; }
            }

            public int RoleID
            {
                get { return (int)this["RoleID"]; }
                set { this["RoleID"] = value; }
            }

            public bool IsDeleted
            {
                get { return (bool)this["IsDeleted"]; }
                set { this["IsDeleted"] = value; }
            }

            public bool IsDisabled
            {
                get { return (bool)this["IsDisabled"]; }
                set { this["IsDisabled"] = value; }
            }
        }

        [Serializable]
        public class RolesDataTable : WarehouseTable<RolesRow>
        {
            public RolesDataTable()
                : base("Roles")
            {
                // Roles holds only its key column, so a role row carries no name, and RolesRow
                // exposes RoleID read-only.
                this.AddColumn("RoleID", typeof(int));
                this.SetPrimaryKey("RoleID");
            }

            protected RolesDataTable(SerializationInfo info, StreamingContext context)
                : base(info, context)
            {
            }

            public RolesRow FindByRoleID(int roleID)
            {
                return this.FindByKey(roleID);
            }
        }

        public class RolesRow : DataRow
        {
            internal RolesRow(DataRowBuilder rb)
                : base(rb)
            {
            }

            public int RoleID
            {
                get { return (int)this["RoleID"]; }
            }
        }
    }
}
