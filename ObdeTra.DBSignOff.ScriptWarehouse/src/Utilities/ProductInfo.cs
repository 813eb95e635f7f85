// STAND-IN for the product's licence check. The real key rule is not part of this source, so
// this stand-in never reports the product as registered, whatever was saved: every start and
// every user-limit check stays refused. It keeps the registration details it is given and hands
// the name and company back, as the About screen shows them.
using System;
using System.Reflection;

namespace ObdeTra.DBSignOff.Utilities
{
    public static class ProductInfo
    {
        private static string registeredName = string.Empty;
        private static string registeredCompany = string.Empty;
        private static string registeredContact = string.Empty;
        private static string registrationKey = string.Empty;

        public static RegistrationStatus GetRegStatus()
        {
            RegistrationStatus status = new RegistrationStatus();
            status.RegisteredName = registeredName;
            status.RegisteredCompany = registeredCompany;
            return status;
        }

        public static void SaveRegValues(string name, string company, string contact, string key)
        {
            registeredName = name;
            registeredCompany = company;
            registeredContact = contact;
            registrationKey = key;
        }

        public static string GetFullVersionNumber()
        {
            return typeof(ProductInfo).Assembly.GetName().Version.ToString();
        }
    }

    /// <summary>
    /// A copy's registration as the licence check reports it. Unregistered by default: no day
    /// limit, no renewal date and no users allowed.
    /// </summary>
    [Serializable]
    public class RegistrationStatus
    {
        public bool IsRegistered;
        public bool IsDayLimitExpired;
        public bool IsRenewalDatePast;
        public int DayLimit;
        public int DaysRemaining;
        public int UserLimit;
        public string RegisteredName = string.Empty;
        public string RegisteredCompany = string.Empty;
        public DateTime RenewalDate = DateTime.MinValue;
    }
}
