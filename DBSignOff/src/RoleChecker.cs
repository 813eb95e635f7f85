/*
 * Decides what a user may do from the role in one roles row. The constructor turns the row's
 * RoleID into a role once, and each check compares that stored role against the roles allowed for
 * an access level; levels with no case return false.
 */
using System.Windows.Forms;
using ObdeTra.DBSignOff.ScriptWarehouse;

public sealed class RoleChecker
{
	private AuthenticationDS.RolesRow _row;
	private AuthenticationDS.UserRoles _role;
	public RoleChecker(AuthenticationDS.RolesRow row)
	{
		_row = row;
		// The role is read once here, so later changes to the row's RoleID do not affect any
		// check.
		_role = EnumConverter.Int32ToEnum<AuthenticationDS.UserRoles>(_row.RoleID);
	}

	/// <summary>
	/// Only ADMIN mode can return true here, for Admin or DBA; every other mode gives false.
	/// </summary>
	public bool CanViewBasic(AccessLevel mode)
	{
		bool value = false;
		switch (mode)
		{
			case AccessLevel.ADMIN:
				if (_role == AuthenticationDS.UserRoles.Admin)
				{
					value = true;
				}
				if(_role == AuthenticationDS.UserRoles.DBA)
				{
					value = true;
				}
				break;
			default :
				break;
		}
		return value;
	}

	public bool CanAccess(AccessLevel mode)
	{
		bool value = false;
		switch (mode)
		{
			// ADMIN level access is Admin only here, although CanViewBasic also lets DBA view it.
			case AccessLevel.ADMIN:
				if (_role == AuthenticationDS.UserRoles.Admin)
				{
					value = true;
				}
				break;
			case AccessLevel.OWNER:
				if (_role == AuthenticationDS.UserRoles.Admin)
				{
					value = true;
				}
				if(_role == AuthenticationDS.UserRoles.DBA)
				{
					value = true;
				}
				break;
			case AccessLevel.MANAGE:
				if (_role == AuthenticationDS.UserRoles.Admin)
				{
					value = true;
				}
				if(_role == AuthenticationDS.UserRoles.DBA)
				{
					value = true;
				}
				break;
			// EDIT is the only level that also admits Developer: a Developer gets true for EDIT
			// but false for MANAGE.
			case AccessLevel.EDIT:
				if (_role == AuthenticationDS.UserRoles.Admin)
				{
					value = true;
				}
				if(_role == AuthenticationDS.UserRoles.DBA)
				{
					value = true;
				}
				if (_role == AuthenticationDS.UserRoles.Developer)
				{
					value = true;
				}
				break;
			default :
				break;
		}
		return value;
	}

	/// <summary>
	/// True for Admin or DBA only.
	/// </summary>
	public bool IsPrivilegedUser()
	{
		bool value = false;
		if (_role == AuthenticationDS.UserRoles.Admin)
		{
			value = true;
		}
		if(_role == AuthenticationDS.UserRoles.DBA)
		{
			value = true;
		}
		return value;
	}

	/// <summary>
	/// Signing off a run is the privileged users' right.
	/// </summary>
	public bool CanSignOff()
	{
		return IsPrivilegedUser();
	}

}
