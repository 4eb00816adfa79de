using System;
using NetOffice.OutlookApi;
using NetOffice.OutlookApi.Enums;

namespace ZenviNix.DocMax.OutlookAddIn.Wrappers
{
    /// <summary>
    /// Wraps an item's user properties for reading and writing string values by name. Dispose
    /// passes the collection to ThisAddIn.ReleaseComObject.
    /// </summary>
    public class UserPropertiesWrapper : IDisposable
    {
        #region Members

        private UserProperties _UserProperties;

        private bool _Disposed;
        #endregion Members

        #region Constructors

        public UserPropertiesWrapper(UserProperties userProperties)
        {
            this._UserProperties = userProperties;
        }
        #endregion

        #region Properties

        public UserProperties UserProperties
        {
            get
            {
                return this._UserProperties;
            }
        }

        #endregion

        #region Public

        /// <summary>
        /// Returns null when the property does not exist.
        /// </summary>
        public string GetStringUserProperty(string propertyName)
        {
            string propertyValue = null;

            // A using block accepts a null wrapper and then skips Dispose.
            using (UserPropertyWrapper propertyWrapper = this.FindUserProperty(propertyName))
            {
                if (propertyWrapper != null)
                {
                    propertyValue = propertyWrapper.Value;
                }
            }
            return propertyValue;
        }

        /// <summary>
        /// Null with a missing property does nothing, and null with an existing property deletes
        /// it. A value adds the property first when it is missing, then sets it. The item itself is
        /// not saved here.
        /// </summary>
        public void SetStringUserProperty(string propertyName, string propertyValue)
        {
            UserPropertyWrapper propertyWrapper = this.FindUserProperty(propertyName);
            if ((propertyWrapper == null) &&
                (propertyValue != null))
            {
                // Property does not exist yet, so add it
                propertyWrapper = this.AddUserProperty(propertyName);
            }

            // Either we found the user property or just added it
            if (propertyWrapper != null)
            {
                using (propertyWrapper)
                {
                    // If setting to a null value then delete the property instead
                    if (propertyValue == null)
                    {
                        propertyWrapper.Delete();
                    }
                    else
                    {
                        propertyWrapper.Value = propertyValue;
                    }
                }
            }
        }

        #endregion

        #region Private

        private UserPropertyWrapper AddUserProperty(string propertyName)
        {
            // The property is created as olText, and passing false keeps it off the folder's
            // fields.
            UserProperty newUserProperty = this.UserProperties.Add(propertyName, OlUserPropertyType.olText, false, Type.Missing);

            return new UserPropertyWrapper(newUserProperty);
        }

        /// <summary>
        /// Returns null when the property is not found. The caller owns the returned wrapper and
        /// must dispose it.
        /// </summary>
        private UserPropertyWrapper FindUserProperty(string propertyName)
        {
            // Passing true to ignore case so the string comparisons should be case insensitive
            UserProperty userProperty = this.UserProperties.Find(propertyName, true);

            return userProperty == null ? null : new UserPropertyWrapper(userProperty);
        }

        #endregion

        #region IDisposable

        public void Dispose()
        {
            // Dispose of managed resources.
            this.Dispose(true);
            // Take this object off the finalization queue 
            // and prevent finalization code from executing a second time.
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Dispose(bool disposing) executes in two distinct scenarios:
        ///   
        /// If disposing=true, the method was invoked directly or indirectly by a user's code and managed and unmanaged resources can be disposed.
        /// If disposing=false, the method has been called by the runtime from inside the finalizer and you should not reference other objects. 
        ///   Only unmanaged resources can be disposed.
        /// </summary>
        /// <param name="disposing"></param>
        private void Dispose(bool disposing)
        {
            if (!this._Disposed)
            {
                if (disposing && null != this._UserProperties)
                {
                    // Free allocated CLR resources which implement IDisposable here
                    ThisAddIn.ReleaseComObject(this._UserProperties);
                    this._UserProperties = null;
                }
                this._Disposed = true;
            }
        }
        #endregion
    }
}
