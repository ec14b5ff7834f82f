/*
 * Stores the user type as its enum name under one storage key, reads it back on each get, and
 * notifies every observer on each set.
 */
using System;
using System.Collections.Generic;
using TalreLin.AccountServices.Login.Controllers;
using VALROVIA.Persistence;

namespace TalreLin.AccountServices.Login
{
    /// <summary>
    /// Keeps the type of the user who logs in, across launches, and tells the observers when it changes.
    /// </summary>
    public class UserTypeManager : IUserTypeManager
    {
        public const string StorageKey = "UserType";

        private readonly IFullDataStorage storage;
        private readonly IEnumerable<IUserTypeObserver> observers;
        private readonly UserType defaultUserType;

        public UserTypeManager(IFullDataStorage storage, IEnumerable<IUserTypeObserver> observers, UserType defaultUserType)
        {
            this.storage = storage;
            // A null observer list becomes an empty one, so the setter can loop without a check.
            this.observers = observers ?? new List<IUserTypeObserver>();
            this.defaultUserType = defaultUserType;
        }

        public UserType UserType
        {
            get
            {
                // A missing key and a text that does not parse both give the default. For example,
                // a stored "Student" gives Student, while an unknown word gives defaultUserType.
                if (storage.HasKey(StorageKey) && Enum.TryParse(storage.GetString(StorageKey), out UserType userType))
                    return userType;

                return defaultUserType;
            }
            set
            {
                // The value is saved before observers run, so an observer that reads UserType sees
                // the new value. Setting the same value again notifies them again.
                storage.SetString(StorageKey, value.ToString());
                storage.Save();

                foreach (var observer in observers)
                {
                    observer.OnUserType(value);
                }
            }
        }
    }
}
