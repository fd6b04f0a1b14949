/*
 * Adds a typed payload to the base result: the static factories build new success or failure
 * instances, and WithMessages appends to an existing one.
 */
using System.Collections.Generic;
using System.ComponentModel;

namespace BraraRen.DTO.OperationResult
{
    public class OperationResult<T> : OperationResult
    {
        public T Result { get; set; }

        [EditorBrowsable(EditorBrowsableState.Never)]
        public OperationResult()
        {
        }
        
        public static OperationResult<T> ForSuccess(T result)
            => new()
            {
                Result = result,
                Success = true
            };

        /// <summary>
        /// Copies the messages into a new list, so later appends never change the caller's array.
        /// </summary>
        public static OperationResult<T> ForFailure(params string[] messages)
        {
            return new OperationResult<T>
            {
                Success = false,
                Messages = new List<string>(messages)
            };
        }

        /// <summary>
        /// Returns the same instance rather than a copy, so calls can be chained.
        /// </summary>
        public OperationResult<T> WithMessages(params string[] messages)
        {
            Messages.AddRange(messages);
            return this;
        }
    }
}
