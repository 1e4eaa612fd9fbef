using System;

namespace prirenix.Utilities
{
    public delegate void ValidationErrorEventHandler(object sender, ValidationErrorEventArgs e);

    public delegate void ValidationErrorClearedEventHandler(object sender, ValidationErrorEventArgs e);

    /// <summary>
    /// Tells listeners when a value fails its validation and when that failure is cleared.
    /// </summary>
    public interface INotifyValidationError
    {
        event ValidationErrorEventHandler ValidationError;

        event ValidationErrorClearedEventHandler ValidationErrorCleared;
    }

    /// <summary>
    /// The name of what was validated and the error message (empty when cleared).
    /// </summary>
    public class ValidationErrorEventArgs : EventArgs
    {
        public ValidationErrorEventArgs(string name, string message)
        {
            Name = name;
            Message = message;
        }

        public string Name { get; private set; }

        public string Message { get; private set; }
    }
}
