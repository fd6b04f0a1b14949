/*
 * Base result with a success flag, messages and an optional exception.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace BraraRen.DTO.OperationResult
{
    public class OperationResult
    {
        public bool Success { get; set; }

        public List<string> Messages { get; set; } = new();

        public Exception Exception { get; set; }

        /// <summary>
        /// The getter joins the messages with newlines, and the setter appends one message instead
        /// of replacing them.
        /// </summary>
        public string Error
        {
            get => string.Join(Environment.NewLine, Messages);
            set => Messages.Add(value);
        }
    }
}
