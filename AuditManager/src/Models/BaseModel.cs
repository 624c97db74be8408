/*
 * A base class for bindable models. It raises PropertyChanged and ErrorsChanged when asked, and it
 * reports errors from a dictionary that maps each property name to a list of messages. Subclasses
 * call RaisePropertyChanged from their setters, and they call RaiseErrorChanged after they change
 * propErrors. HasErrors reads that dictionary, while GetErrors returns null unless a subclass
 * overrides it. JsonIgnore keeps the regex and the error state out of serialized JSON.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Text.RegularExpressions;
using Newtonsoft.Json;

namespace AuditManager.Models
{
    [Serializable]
    public class BaseModel : INotifyPropertyChanged, INotifyDataErrorInfo
    {
        #region Events
        public event EventHandler<DataErrorsChangedEventArgs> ErrorsChanged;
        public event PropertyChangedEventHandler PropertyChanged;
        #endregion

        #region Methods
        public void RaisePropertyChanged(string propName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propName));
        }

        public void RaiseErrorChanged(string propName)
        {
            ErrorsChanged?.Invoke(this, new DataErrorsChangedEventArgs(propName));
        }

        public virtual IEnumerable GetErrors(string propertyName)
        {
            return null;
        }
        #endregion

        #region Properties
        [JsonIgnore]
        public bool HasErrors
        {
            get
            {

                // This is true as soon as any property has at least one message, and an empty
                // dictionary gives false.
                if (propErrors.Values.FirstOrDefault(r => r.Count > 0) != null)
                {
                    return true;
                }

                return false;
            }
        }

        [JsonIgnore]
        public Regex emailRegex = new Regex(@"^([\w\.\-]+)@([\w\-]+)((\.(\w){2,3})+)$");


        [JsonIgnore]
        public Dictionary<string, List<string>> propErrors = new Dictionary<string, List<string>>();

        public BaseModel()
        {
        }
        #endregion
    }
}
