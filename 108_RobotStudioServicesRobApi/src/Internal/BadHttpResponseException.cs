/*
 * Exception carrying the details of a failed HTTP response (status code, reason phrase and body
 * text) alongside the usual message and inner exception.
 */
using System;

namespace RobotStudio.Services.RobApi.Internal
{
    public class BadHttpResponseException : Exception
    {
        public int StatusCode { get; }

        public string ReasonPhrase { get; }

        public string Content { get; }

        public BadHttpResponseException()
        {
        }

        public BadHttpResponseException(string message) : base(message)
        {
        }

        public BadHttpResponseException(string message, Exception ex) : base(message, ex)
        {
        }

        /// <summary>
        /// Only this constructor fills the three response properties; the other constructors leave
        /// StatusCode at 0 and ReasonPhrase and Content null.
        /// </summary>
        public BadHttpResponseException(string message, Exception ex, int statusCode, string reasonPhrase, string content) : base(message, ex)
        {
            this.StatusCode = statusCode;
            this.ReasonPhrase = reasonPhrase;
            this.Content = content;
        }

    }
}
