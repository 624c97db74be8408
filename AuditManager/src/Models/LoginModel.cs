/*
 * A login form model. The Email and Password setters notify bindings and then run validation,
 * which sets HasErrorEmail or HasErrorPassword for the view to bind to. The constructor loads the
 * device identity from Settings and starts with IsLogin false. These flags are kept apart from
 * BaseModel's propErrors dictionary, so HasErrors and ErrorsChanged never reflect them.
 */
using System;
namespace AuditManager.Models
{
    using System;
    using Newtonsoft.Json;
    using Xamarin.Forms.Internals;
    using AuditManager.Helpers;

    [Preserve(AllMembers = true)]
    [Serializable]
    public class LoginModel : BaseModel
    {
        private string email;
        private string password;
        private string deviceId;
        private string deviceName;
        private bool isLogin;
        private bool hasErrorEmail;
        private bool hasErrorPassword;

        public LoginModel()
        {
            // DeviceName is copied only together with a non-empty DeviceId; otherwise both stay
            // null.
            if (!string.IsNullOrEmpty(Settings.DeviceId))
            {
                DeviceId = Settings.DeviceId;
                DeviceName = Settings.DeviceName;
            }
            IsLogin = false;            
        }

        #region Property
        public bool HasErrorEmail
        {
            get
            {
                return hasErrorEmail;
            }
            set
            {
                hasErrorEmail = value;
                RaisePropertyChanged("HasErrorEmail");
            }
        }

        public bool HasErrorPassword
        {
            get
            {
                return hasErrorPassword;
            }
            set
            {
                hasErrorPassword = value;
                RaisePropertyChanged("HasErrorPassword");
            }
        }

        public string Email
        {
            get
            {
                return email;
            }
            set
            {
                email = value;
                RaisePropertyChanged("Email");
                // Validation runs after the change notification, so a binding that reacts to Email
                // still sees the old HasErrorEmail until the flag raises its own notification.
                Validate("Email");
            }
        }

        public string Password
        {
            get
            {
                return password;
            }
            set
            {
                password = value;
                RaisePropertyChanged("Password");
                Validate("Password");
            }
        }

        public string DeviceId
        {
            get
            {
                return deviceId;
            }
            set
            {
                deviceId = value;
                RaisePropertyChanged("DeviceId");
            }
        }

        public string DeviceName
        {
            get
            {
                return deviceName;
            }
            set
            {
                deviceName = value;
                RaisePropertyChanged("DeviceName");
            }
        }

        public bool IsLogin
        {
            get
            {
                return isLogin;
            }

            set
            {
                isLogin = value;
                RaisePropertyChanged("IsLogin");
            }
        }
        #endregion

        /// <summary>
        /// setta ad ogni campo dello schema corrispondenze
        /// </summary>
        /// <param name="propertyName"></param>
        private void Validate(string propertyName)
        {
            // Null or empty names are ignored, and any name other than Password or Email passes
            // through without changing a flag.
            if (string.IsNullOrEmpty(propertyName))
            {
                return;
            }

            if (propertyName == "Password")
            {
                // This is only a presence check: any non-empty text, even spaces, clears the flag,
                // and the base class emailRegex is not applied here.
                HasErrorPassword = string.IsNullOrEmpty(Password);
            }
            if (propertyName == "Email")
            {
                // This has the same rule as Password, so a string without an at sign still counts
                // as valid here.
                HasErrorEmail = string.IsNullOrEmpty(Email);
            }
        }
    }
}
