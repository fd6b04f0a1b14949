/*
 * Pairs a result with an optional exception; Success is true exactly when no exception was
 * recorded.
 */
using System;

namespace BraraRen.Mobile.Core.Services.Core.Background.Models
{
    public class BackgroundSafeOutcome<T>
    {
        public bool Success => Exception == null;
        public T Result { get; set; }
        public Exception Exception { get; set; }
    }
}
