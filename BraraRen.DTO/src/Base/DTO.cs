/*
 * Response shapes: a generic wrapper adds a typed Data payload to an empty base class, and
 * ErrorDTO carries an error message plus the exception's full text.
 */
using System;

namespace BraraRen.DTO.Base
{
    public class DTO
    {
    }

    public class DTO<T> : DTO
    {
        public T Data { get; set; }
    }


    public class ErrorDTO
    {
        public string Message { get; set; }
        public string Exception { get; set; }

        public ErrorDTO()
        {
        }

        /// <summary>
        /// Keeps the exception's message and its full ToString text, which includes the type and
        /// stack trace.
        /// </summary>
        public ErrorDTO(Exception ex)
        {
            Message = ex.Message;
            Exception = ex.ToString();
        }

        /// <summary>
        /// With the default null ex, Exception stays null.
        /// </summary>
        public ErrorDTO(string message, Exception ex=null)
        {
            Message = message;
            Exception = ex?.ToString();
        }
    }
}
