/*
 * HttpRequestException that also records the HTTP status code. The shorter constructors chain to
 * the three-argument one, passing null for the message and the inner exception, so HttpCode is
 * always set and read-only afterwards.
 */
using System;
using System.Net;
using System.Net.Http;

namespace AuditManager.Exceptions
{
    public class HttpRequestExceptionEx : HttpRequestException
    {
        #region Public Constructors

        public HttpRequestExceptionEx(HttpStatusCode code) : this(code, null)
        {
        }

        public HttpRequestExceptionEx(HttpStatusCode code, string message) : this(code, message, null)
        {
        }

        public HttpRequestExceptionEx(HttpStatusCode code, string message, Exception inner) : base(message, inner)
        {
            HttpCode = code;
        }

        #endregion Public Constructors

        #region Public Properties

        public HttpStatusCode HttpCode { get; }

        #endregion Public Properties
    }
}
