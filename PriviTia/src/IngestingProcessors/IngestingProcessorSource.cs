using prirenix.Utilities;
using System;
using System.ComponentModel;
using System.IO;
using System.Runtime.CompilerServices;

namespace PriviTia.IngestingProcessors
{
    /// <summary>
    /// Represents a source of a given MCFile.
    /// </summary>
    public class IngestingProcessorSource : IIngestingProcessorSource, INotifyPropertyChanged, INotifyValidationError
    {
        #region Fields
        private string _filename;
        private string _newExtension;
        #endregion Fields

        #region Properties
        /// <summary>
        /// Holds the filename of the MCFile to process.
        /// </summary>
        public virtual string Filename
        {
            get
            {
                // Validation runs on every read, so each access raises ValidationError or
                // ValidationErrorCleared. SourceFile reads this property more than once per call.
                ValidateSourceFilename(_filename);
                return _filename;
            }
            set
            {
                // An empty string is stored as null, so "" and null count as the same value and
                // switching between them raises no change.
                if (!string.IsNullOrEmpty(value))
                    SetProperty(ref _filename, value);
                else
                    SetProperty(ref _filename, null);
                // Validates even when the value did not change, so listeners always get a fresh
                // result.
                ValidateSourceFilename(_filename);
            }
        }

        /// <summary>
        /// Object representing the source IO.FileInfo of the MCFile to process.
        /// </summary>
        public System.IO.FileInfo SourceFile
        {
            get
            {
                // Returns a new FileInfo on each call, or null when the name is empty or the file
                // is missing.
                if (!string.IsNullOrEmpty(this.Filename) && File.Exists(this.Filename))
                    return new FileInfo(this.Filename);
                return null;
            }
        }
        #endregion Properties

        #region Methods
        /// <summary>
        /// Validation method to validate sourceFilename.
        /// </summary>
        /// <param name="sourceFilename">Value to be validated.</param>
        protected virtual bool ValidateSourceFilename(string sourceFilename)
        {
            if (string.IsNullOrEmpty(sourceFilename))
            {
                // The fixed name, not the caller's, lets listeners match the error and its later
                // clearing under one key.
                OnValidationError("No --source file provided to process.", "ValidateSourceFilename");
                return false;
            }
            // File.Exists returns false for malformed paths or denied access rather than throwing.
            if (!File.Exists(sourceFilename))
            {
                OnValidationError("The --source file does not exist on disk.", "ValidateSourceFilename");
                return false;
            }
            OnValidationErrorCleared("ValidateSourceFilename");
            return true;
        }
        #endregion Methods

        #region Methods Inherited From INotifyPropertyChanged
        /// <summary>
        /// Notifies clients that a property value has changed.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// Sets the value of the field.
        /// </summary>
        /// <typeparam name="T">The type of value being set.</typeparam>
        /// <param name="field">The field to set.</param>
        /// <param name="value">The new value.</param>
        /// <param name="name">The name of the property being set.</param>
        /// <remarks>If the value is changed, an event named PropertyChanged is raised.</remarks>
        protected void SetProperty<T>(ref T field, T value, [CallerMemberName] string name = "")
        {
            if (!object.Equals(field, value))
            {
                field = value;
                PropertyChangedEventHandler handler = PropertyChanged;
                if (handler != null)
                    handler(this, new PropertyChangedEventArgs(name));
            }
        }
        #endregion Methods Inherited From INotifyPropertyChanged

        #region Methods Inherited from INotifyValidationError
        /// <summary>
        /// Occurs when a validation error has been encountered.
        /// </summary>
        public event ValidationErrorEventHandler ValidationError;
        /// <summary>
        /// Occurs when a previously encountered validation has been cleared.
        /// </summary>
        public event ValidationErrorClearedEventHandler ValidationErrorCleared;

        /// <summary>
        /// Raises the ValidationError event.
        /// </summary>
        /// <param name="errorMessage">The validation error message.</param>
        /// <param name="name">The name of the object being validated.</param>
        protected virtual void OnValidationError(string errorMessage, [CallerMemberName] string name = "")
        {
            if (ValidationError != null)
                ValidationError(this, new ValidationErrorEventArgs(name, errorMessage));
        }

        /// <summary>
        /// Raises the ValidationErrorCleared event.
        /// </summary>
        /// <param name="name">The name of the object being validated.</param>
        protected virtual void OnValidationErrorCleared([CallerMemberName] string name = "")
        {
            if (ValidationErrorCleared != null)
                ValidationErrorCleared(this, new ValidationErrorEventArgs(name, string.Empty));
        }
        #endregion Methods Inherited from INotifyValidationError
    }
}
