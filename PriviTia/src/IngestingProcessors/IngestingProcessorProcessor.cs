using prirenix.Utilities;
using System;
using System.ComponentModel;
using System.IO;
using System.Runtime.CompilerServices;
using System.Text;

namespace PriviTia.IngestingProcessors
{
    /// <summary>
    /// The IngestingProcessor class is used for processing source MCFiles on a background thread to produce files for ingesting.
    /// </summary>
    public abstract class IngestingProcessorProcessor : IIngestingProcessorProcessor, INotifyPropertyChanged, INotifyValidationError
    {
        #region Fields
        private bool _processorReady;
        private IIngestingProcessorSource _source;
        private bool _supportsCancellation = true;
        #endregion Fields

        #region Properties
        /// <summary>
        /// Implements the IngestingProcessor.ProcessorReady property to determine if an IngestingProcessor has everything it needs in order to execute.
        /// </summary>
        public bool ProcessorReady
        {
            get
            {
                // Every read re-runs the readiness check, which may rebuild Output through
                // CreateOutput. The result is stored through SetProperty, so a change raises
                // PropertyChanged named "ProcessorReady".
                SetProperty(ref _processorReady, CheckProcessorReady());
                return _processorReady;
            }
        }

        /// <summary>
        /// Implements IngestingProcessor.Processing property that gets a value indicating whether the IngestingProcessor is currently processing.
        /// </summary>
        public bool Processing
        {
            get
            {
                // False before the first run, because no worker exists yet.
                return this.ProcessorWorker != null && this.ProcessorWorker.IsBusy;
            }
        }

        /// <summary>
        /// The source file that is actively being processed.
        /// </summary>
        public IIngestingProcessorSource Source
        {
            get { return _source; }
            set
            {
                // PropertyChanged for "Source" is raised before the new source is hooked up and
                // readiness is rechecked. The previous source is unhooked first.
                if (_source != null)
                    ((INotifyPropertyChanged)_source).PropertyChanged -= new PropertyChangedEventHandler(Source_PropertyChanged);
                this.SetProperty(ref _source, value);
                if (value != null)
                    ((INotifyPropertyChanged)Source).PropertyChanged += new PropertyChangedEventHandler(Source_PropertyChanged);
                RefreshProcessorReady();
            }
        }

        /// <summary>
        /// Indicates to the caller (UI) that the current IngestingProcessor supports cancellation of the process.
        /// </summary>
        [System.ComponentModel.DefaultValue(true)]
        public bool SupportsCancellation
        {
            get { return _supportsCancellation; }
            set { _supportsCancellation = value; }
        }

        /// <summary>
        /// The BackgroundWorker that is actively performing the IO processing of a given Processor.
        /// </summary>
        protected BackgroundWorker ProcessorWorker { get; set; }

        /// <summary>
        /// The resulting production output for the IngestingProcessor.
        /// </summary>
        protected IIngestingProcessorOutput Output { get; set; }
        #endregion Properties

        #region Methods
        /// <summary>
        /// Used to determine if an IngestingProcessor has everything it needs in order to execute.
        /// </summary>
        private bool CheckProcessorReady()
        {
            if (this.Source == null)
                return false;
            // Reading Filename also raises the source's validation events, so a readiness check
            // can report or clear a source error.
            if (!string.IsNullOrEmpty(this.Source.Filename) && File.Exists(Source.Filename))
            {
                // Output is replaced on every successful check. A null from CreateOutput means the
                // processor is not ready.
                this.Output = this.CreateOutput(Source.SourceFile);
                return Output != null;
            }
            return false;
        }

        /// <summary>
        /// Used to determine if a given IngestingProcessor has everything it needs in order and it's ready property has changed.
        /// </summary>
        protected bool RefreshProcessorReady()
        {
            // Capture the field before reading ProcessorReady, because that getter overwrites it.
            // Returns true only when readiness flipped.
            bool origProcessorReady = _processorReady;
            return ProcessorReady != origProcessorReady;
        }

        private void Source_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            RefreshProcessorReady();
        }

        /// <summary>
        /// Create the Output object for the IngestingProcessor result based upon the source file and all other available information for a given file.
        /// </summary>
        protected abstract IIngestingProcessorOutput CreateOutput(FileInfo sourceFile);

        /// <summary>
        /// Runs a source MCFile through an IngestingProcessor to produce a file for ingesting, asynchronously.
        /// </summary>
        public void RunProcessor()
        {
            // This check also rebuilds Output, so the settings logged next reflect the current
            // destination file.
            if (!ProcessorReady)
                throw new InvalidOperationException("The Processor cannot be run before it is Ready for Processing: Loaded: " + ProcessorReady);
            SimpleLogger.Instance.AddLogMessage(ReportProcessorSettings());
            // Each run gets a new worker. The cancellation flag is copied now, so changing
            // SupportsCancellation later does not alter a running worker.
            BackgroundWorker processorWorker = new BackgroundWorker() { WorkerSupportsCancellation = this.SupportsCancellation, WorkerReportsProgress = true };
            processorWorker.DoWork += new DoWorkEventHandler(this.processorWorker_DoWork);
            processorWorker.ProgressChanged += new ProgressChangedEventHandler(this.processorWorker_ProgressChanged);
            processorWorker.RunWorkerCompleted += new RunWorkerCompletedEventHandler(this.processorWorker_RunWorkerCompleted);
            // Store the worker before raising ProcessorProcessing. RunWorkerAsync has not been
            // called yet, so Processing still reads false for those handlers.
            this.ProcessorWorker = processorWorker;
            this.OnProcessorProcessing();
            processorWorker.RunWorkerAsync();
        }

        /// <summary>
        /// Produce a log message containing a summary of this IngestingProcessor results.
        /// </summary>
        public virtual string ReportProcessorSettings()
        {
            StringBuilder sb = new StringBuilder();
            sb.AppendLine("Processing file with: " + this.GetType().Name);
            if (this.Source != null && this.Source.SourceFile != null)
                sb.AppendLine("  Source File: " + this.Source.SourceFile.FullName);
            if (this.Output != null && this.Output.OutputFile != null)
                sb.AppendLine("  Destination File: " + this.Output.OutputFile.FullName);
            return sb.ToString();
        }

        /// <summary>
        /// Execute the IngestingProcessor on a background thread.
        /// </summary>
        protected abstract void processorWorker_DoWork(object sender, DoWorkEventArgs e);

        /// <summary>
        /// Cancels the IngestingProcessor if supported.
        /// </summary>
        public void CancelProcessor()
        {
            if (this.SupportsCancellation)
            {
                // Does nothing when idle. CancelAsync only sets CancellationPending, and DoWork
                // must check it and stop on its own.
                if (ProcessorWorker != null && ProcessorWorker.IsBusy)
                    ProcessorWorker.CancelAsync();
            }
            else
                throw new InvalidOperationException("Cancellation is not supported with this processor.  SupportsCancellation: false");
        }

        /// <summary>
        /// Handles the Winform.BackgroundWorker.ProgressChanged event.
        /// </summary>
        protected virtual void processorWorker_ProgressChanged(object sender, ProgressChangedEventArgs e)
        {
            // BackgroundWorker raises this on the thread that started it, which is the UI thread
            // when started from a Windows Forms handler.
            OnProgressChanged(e);
        }

        /// <summary>
        /// Handles the Winform.BackgroundWorker.RunWorkerCompleted event.
        /// </summary>
        protected abstract void processorWorker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e);
        #endregion Methods

        #region Events
        /// <summary>
        /// Occurs whenever the IngestingProcessor object changes progress for a background operation that has been opened through the RunProcessor().
        /// </summary>
        public event ProgressChangedEventHandler ProgressChanged;

        /// <summary>
        /// Raises the ProgressChanged event.
        /// </summary>
        /// <param name="eventArgs">An EventArgs that contains the event data.</param>
        protected virtual void OnProgressChanged(ProgressChangedEventArgs eventArgs)
        {
            if (ProgressChanged != null)
                ProgressChanged(this, eventArgs);
        }

        /// <summary>
        /// Occurs when in IngestingProcessor object begins processing on a background process.
        /// </summary>
        public event EventHandler ProcessorProcessing;

        /// <summary>
        /// Raises the ProcessorProcessing event.
        /// </summary>
        protected virtual void OnProcessorProcessing()
        {
            if (ProcessorProcessing != null)
                ProcessorProcessing(this, EventArgs.Empty);
        }

        /// <summary>
        /// Occurs when the IngestingProcessor object completes processing on a background process.
        /// </summary>
        public event EventHandler<ProcessorCompletedEventArgs> ProcessorCompleted;

        /// <summary>
        /// Raises the ProcessorCompleted event.
        /// </summary>
        /// <param name="completedOutput">Value to pass as part of the ProcessorCompletedEventArgs.</param>
        protected virtual void OnProcessorCompleted(IIngestingProcessorOutput completedOutput)
        {
            if (ProcessorCompleted != null)
            {
                // Event args are built only when someone is subscribed.
                ProcessorCompletedEventArgs eventArgs = new ProcessorCompletedEventArgs() { Output = completedOutput };
                ProcessorCompleted(this, eventArgs);
            }
        }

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
            // object.Equals handles null on either side. An unchanged value raises no event.
            if (!object.Equals(field, value))
            {
                field = value;
                // A local copy keeps the handler from going null between the check and the call.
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

        #endregion Events
    }
}
