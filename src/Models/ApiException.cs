/*
 * Carries four strings that describe an error: a message, plus the exception's message, type and
 * stack trace.
 */
using System.Web;

namespace Bratevik.WebApi.Models
{ 
    public class ApiException
    {
        public string Message { get; set; }
        public string ExceptionMessage { get; set; }
        public string ExceptionType { get; set; }
        public string StackTrace { get; set; }
    }
}
