/*
 * Exception that carries an optional Content string. The string constructor stores it without
 * passing it to the base, so Message keeps the default text.
 */
using System;

namespace AuditManager.Exceptions
{
    public class ServiceAuthenticationException : Exception
    {
        #region Public Constructors

        public ServiceAuthenticationException()
        {
        }

        public ServiceAuthenticationException(string content)
        {
            Content = content;
        }

        #endregion Public Constructors

        #region Public Properties

        public string Content { get; }

        #endregion Public Properties
    }
}
