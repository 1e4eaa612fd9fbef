/*
 * Describes one ingest job that carries Media Center library data from an existing file (the old
 * file) to another file on disk by cloning its metadata, adding it to the old file's stack, or
 * replacing it. Property setters resolve files through MCCore.Instance and log a warning when a
 * lookup comes back with no filename. Setting the mode can also set other values: ChangeExtension
 * derives NewFilename from the old path, UsingMCFields reads settings from the old file's library
 * fields, and StackSwap forces Replace. Process dispatches on IngestType, and each path assigns
 * ResultFile, which sets Status. Set OldFile before NewExtension or before a mode that derives
 * values from it, because the constructors set the mode while no old file is known.
 */
using System;
using System.IO;
using System.Collections.Generic;
using System.Linq;
using prirenix.Utilities;
using Logger = prirenix.Utilities.SimpleLogger;
using MediaCenter;

namespace PriviTia.COM
{
	public class IngestFile
	{
		#region Enums
		/// <summary>
		/// Standard and ChangeExtension are accepted by every process path. StackSwap is rejected
		/// by the clone and stack paths. UsingMCFields is swapped for the mode stored in the
		/// library by FillMCFields.
		/// </summary>
		public enum IngestModes
		{
			Standard,
			ChangeExtension,
			StackSwap,
			UsingMCFields
		}

		public enum IngestTypes
		{
			Clone,
			Stack,
			Replace
		}

		/// <summary>
		/// Unprocessed is the default value of _status and stays until a process path assigns
		/// ResultFile.
		/// </summary>
		public enum Statuses
		{
			Unprocessed,
			Completed,
			Failed
		}
		#endregion
		#region Ingest Fields
		private IngestModes _ingestMode;
		private bool _suppressErrors;
		private IngestTypes _ingestType;
		private bool _cloneOnlyStats;
		private bool _stackCloneSource;
		private bool _stackAddAsTop;
		private bool _deleteSourceFile;
		private bool _overrideTypeMatching;
		private IMJFileAutomation _oldFile;
		private string _oldFilename;
		private Int32 _oldFileKey;
		private IMJFileAutomation _newFile;
		private string _newFilename;
		private Int32 _newFileKey;
		private string _newExtension;
		private IMJFileAutomation _resultFile;
		private Statuses _status;
		#endregion

		#region Properties
		#region Public
		#region Ingest Properties
		public IngestModes IngestMode
		{
			get { return _ingestMode; }
			set
			{
				_ingestMode = value;
				// ChangeExtension only changes NewFilename when OldFile and NewExtension are
				// already set. UsingMCFields sets SuppressErrors to true for good, and when an old
				// file is present it overwrites _ingestMode with the stored mode.
				switch (_ingestMode)
				{
					case IngestModes.ChangeExtension:
						string extensionModeFilename = GetExtensionModeNewFilename();
						if (!string.IsNullOrEmpty(extensionModeFilename)) { this.NewFilename = extensionModeFilename; }
						break;

					case IngestModes.UsingMCFields:
						FillMCFields();
						break;

					case IngestModes.StackSwap:
						IngestType = IngestTypes.Replace;
						break;

					default:
						break;
				}
			}
		}

		public IngestTypes IngestType
		{
			get { return _ingestType; }
			set
			{
				// The check uses the mode in effect now, so the constructors set the type before
				// the mode. A StackSwap mode set afterwards still forces Replace in the mode
				// setter.
				if (IngestMode == IngestModes.StackSwap)
				{
					if (value != IngestTypes.Replace)
					{
						Logger.Instance.AddLogMessage("Ingest File Warning: Stack Swap Mode is considered a replacement.  Ingest Type has been set to Replace automatically.");
					}
					_ingestType = IngestTypes.Replace;
				}
				else { _ingestType = value; }
			}
		}

		public bool SuppressErrors
		{
			get { return _suppressErrors; }
			set { _suppressErrors = value; }
		}

		public bool CloneOnlyStats
		{
			get { return _cloneOnlyStats; }
			set { _cloneOnlyStats = value; }
		}

		public bool StackCloneSource
		{
			get { return _stackCloneSource; }
			set { _stackCloneSource = value; }
		}

		public bool StackAddAsTop
		{
			get { return _stackAddAsTop; }
			set { _stackAddAsTop = value; }
		}

		public bool DeleteSourceFile
		{
			get { return _deleteSourceFile; }
			set { _deleteSourceFile = value; }
		}

		public bool OverrideTypeMatching
		{
			get { return _overrideTypeMatching; }
			set { _overrideTypeMatching = value; }
		}
		#endregion
		#region Old Metadata Properties
		public IMJFileAutomation OldFile
		{
			get { return _oldFile; }
			set
			{
				// value must not be null because its Filename is read. An empty Filename means the
				// file is not in the library, so the key keeps its earlier value and only the name
				// is updated.
				_oldFile = value;
				_oldFilename = _oldFile.Filename;
				if (!string.IsNullOrEmpty(_oldFile.Filename))
				{
					_oldFileKey = _oldFile.GetKey();
					_oldFilename = _oldFile.Filename;
				}
				else { Logger.Instance.AddLogMessage("Ingest File Item Warning: The OldFile does not exist in Media Center: " + OldFilename); }
			}
		}

		public string OldFilename
		{
			get { return _oldFilename; }
			set
			{
				// The OldFile setter then overwrites this stored path with the library's own
				// Filename.
				_oldFilename = value;
				this.OldFile = MCCore.Instance.GetFile(value);
			}
		}

		public Int32 OldFileKey
		{
			get { return _oldFileKey; }
			set
			{
				// _oldFile is replaced even when the lookup fails, while the key and filename keep
				// their earlier values.
				_oldFile = MCCore.Instance.GetFileByKey(value);
				if (!string.IsNullOrEmpty(_oldFile.Filename))
				{
					_oldFileKey = _oldFile.GetKey();
					_oldFilename = _oldFile.Filename;
				}
				else { Logger.Instance.AddLogMessage("Ingest File Item Warning: The Old File Key does not exist in Media Center: " + value); }
			}
		}
		#endregion
		#region New Metadata Properties
		public IMJFileAutomation NewFile
		{
			get { return _newFile; }
			set
			{
				// Unlike OldFile, a file with no library filename leaves every new-file field
				// unchanged.
				if (!string.IsNullOrEmpty(value.Filename))
				{
					_newFile = value;
					_newFileKey = value.GetKey();
					_newFilename = value.Filename;
				}
				else { Logger.Instance.AddLogMessage("Ingest File Item Warning: The NewFile does not exist in Media Center: " + value); }
			}
		}

		public string NewFilename
		{
			get { return _newFilename; }
			set
			{
				// The path must exist on disk. If the library does not know it, _newFilename still
				// takes the given path but _newFile and _newFileKey keep their old values.
				// Otherwise the library's spelling of the path replaces the given string.
				if (System.IO.File.Exists(value))
				{
					_newFilename = value;
					IMJFileAutomation newFile = MCCore.Instance.GetFile(value);
					if (!string.IsNullOrEmpty(newFile.Filename))
					{
						_newFile = newFile;
						_newFileKey = newFile.GetKey();
						_newFilename = newFile.Filename;
					}
				}
				else { Logger.Instance.AddLogMessage("Ingest File Item Warning: The NewFilename does not exist on disk: " + value); }
			}
		}

		public Int32 NewFileKey
		{
			get { return _newFileKey; }
			set
			{
				IMJFileAutomation newFile = MCCore.Instance.GetFileByKey(value);
				if (!string.IsNullOrEmpty(newFile.Filename))
				{
					_newFile = newFile;
					_newFileKey = newFile.GetKey();
					_newFilename = newFile.Filename;
				}
				else { Logger.Instance.AddLogMessage("Ingest File Item Warning: The NewFileKey does not exist in Media Center: " + value); }
			}
		}

		public string NewExtension
		{
			get { return _newExtension; }
			set
			{
				// CheckExtension turns "flac" into ".flac". With SuppressErrors set, an invalid
				// extension becomes null. Null or empty values are stored as given, and the
				// derived filename is then recomputed.
				if (!string.IsNullOrEmpty(value)) { _newExtension = CheckExtension(value); }
				else { _newExtension = value; }

				string extensionModeFilename = GetExtensionModeNewFilename();
				if (!string.IsNullOrEmpty(extensionModeFilename)) { NewFilename = extensionModeFilename; }
			}
		}
		#endregion
		#region Result Properties
		public IMJFileAutomation ResultFile
		{
			get { return _resultFile; }
			internal set
			{
				_resultFile = value;
				// The comparison ignores case. For example, a result at D:\m\A.FLAC completes a
				// job whose NewFilename is D:\m\a.flac. A null result, or any other path, marks
				// the job Failed and logs an error.
				if ((_resultFile != null) && _resultFile.Filename.Equals(NewFilename, StringComparison.OrdinalIgnoreCase)) { _status = Statuses.Completed; }
				else
				{
					_status = Statuses.Failed;
					Logger.Instance.AddLogMessage("ERROR: Replacement FAILED.");
				}
			}
		}

		/// <summary>
		/// Read-only. It changes only through the ResultFile setter.
		/// </summary>
		public Statuses Status
		{
			get { return _status; }
		}
		#endregion
		#endregion
		#endregion

		#region Public Constructors
		public IngestFile(IngestModes ingestMode)
		{
			// The type is chosen before the mode, so the IngestType setter does not yet see
			// StackSwap.
			if (ingestMode == IngestModes.StackSwap) { this.IngestType = IngestTypes.Replace; }
			else { this.IngestType = IngestTypes.Clone; }
			IngestMode = ingestMode;
		}

		public IngestFile(IngestModes ingestMode, bool suppressErrors)
		{
			// Set first so the flag is in place before the mode setter runs.
			SuppressErrors = suppressErrors;
			if (ingestMode == IngestModes.StackSwap) { this.IngestType = IngestTypes.Replace; }
			else { this.IngestType = IngestTypes.Clone; }
			IngestMode = ingestMode;
		}

		public IngestFile(IngestModes ingestMode, IngestTypes ingestType)
		{
			// If ingestMode is StackSwap, the mode setter later overrides this type with Replace.
			IngestType = ingestType;
			IngestMode = ingestMode;
		}

		public IngestFile(IngestModes ingestMode, IngestTypes ingestType, bool suppressErrors)
		{
			SuppressErrors = suppressErrors;
			IngestType = ingestType;
			IngestMode = ingestMode;
		}
		#endregion
		#region Private Functions
		private string CheckExtension(string newExtension)
		{
			// Rejects null, empty, space-containing or invalid extensions. It returns null when
			// errors are suppressed and throws ArgumentException otherwise. A leading dot is added
			// when missing, so ".mkv" stays ".mkv" and "mkv" becomes ".mkv".
			if (string.IsNullOrEmpty(newExtension) || newExtension.Contains(" ") || !StringUtilities.IsValidFileExtension(newExtension, false))
			{
				Logger.Instance.AddLogMessage("Ingest File Item Error: Invalid Extension provided (" + newExtension + ").");
				if (SuppressErrors) { return null; }
				else { throw new System.ArgumentException("Ingest File Item Error: Invalid Extension provided (" + newExtension + ").", "newExtension"); }
			}

			if (StringUtilities.Left(newExtension, 1) != ".") { newExtension = "." + newExtension; }
			return newExtension;
		}

		private string GetExtensionModeNewFilename()
		{
			// Returns a path only in ChangeExtension mode with an extension and an old file set.
			// For example, D:\m\a.wav with ".flac" gives D:\m\a.flac, and only if that file exists
			// on disk.
			if (this.NewExtension != null)
			{
				if ((this.IngestMode == IngestModes.ChangeExtension) && (OldFile != null) && !string.IsNullOrEmpty(OldFile.Filename))
				{
					string newFilename = System.IO.Path.ChangeExtension(OldFile.Filename, NewExtension);
					if (System.IO.File.Exists(newFilename)) { return newFilename; }

					Logger.Instance.AddLogMessage("Ingest File Item Error: The NewFilename does not exist on disk: " + newFilename);
					if (SuppressErrors) { return null; }
					else { throw new System.ArgumentException("Ingest File Item Error: The NewFilename does not exist on disk: " + newFilename); }
				}
			}

			return null;
		}

		private bool FillMCFields()
		{
			// Setting this flag here makes every later error in this job get logged and swallowed
			// rather than thrown.
			SuppressErrors = true;
			if ((OldFile == null) || string.IsNullOrEmpty(OldFile.Filename)) { return false; }

			try
			{
				// Enum.Parse throws ArgumentNullException for a missing field and
				// ArgumentException for an empty or unknown name. The type is parsed while the
				// mode is still UsingMCFields, so the StackSwap coercion in the IngestType setter
				// does not apply. The mode is written to the field directly, which skips the
				// setter's side effects.
				IngestType = (IngestTypes)Enum.Parse(typeof(IngestTypes), OldFile.Get("PriviTia-IngestType", false));
				_ingestMode = (IngestModes)Enum.Parse(typeof(IngestModes), OldFile.Get("PriviTia-IngestMode", false));
				
			}
			catch (Exception e)
			{
				// ArgumentNullException derives from ArgumentException, so it has to be tested
				// first to get its own message.
				if (e is ArgumentNullException)
				{
					Logger.Instance.AddLogMessage("Argument Null");
					return false;
				}
				else if (e is System.ArgumentException)
				{
					Logger.Instance.AddLogMessage("Argument Exception");
					return false;
				}
				else if (e is OverflowException)
				{
					Logger.Instance.AddLogMessage("Overflow Exception");
					return false;
				}
				else { throw; }
			}
			
			// A stored mode of UsingMCFields would leave nothing to dispatch on, so the file is
			// refused.
			if (_ingestMode == IngestModes.UsingMCFields)
			{
				Logger.Instance.AddLogMessage("Media Center's IngestMode Field may not be set to UsingMCFields: " + OldFile.Filename);
				Logger.Instance.AddLogMessage("  File will be skipped.");
				return false;
			}

			// NewFilename is set before NewExtension because the NewExtension setter, in
			// ChangeExtension mode, overwrites NewFilename with the derived path.
			if (!string.IsNullOrEmpty(OldFile.Get("PriviTia-NewFilename", false))) { NewFilename = OldFile.Get("PriviTia-NewFilename", false); }
			if (!string.IsNullOrEmpty(OldFile.Get("PriviTia-NewExtension", false))) { NewExtension = OldFile.Get("PriviTia-NewExtension", false); }

			CloneOnlyStats = MCCore.GetBooleanField(OldFile, "PriviTia-CloneOnlyStats");
			DeleteSourceFile = MCCore.GetBooleanField(OldFile, "PriviTia-DeleteSourceFile");
			StackAddAsTop = MCCore.GetBooleanField(OldFile, "PriviTia-StackAddAsTop");
			StackCloneSource = MCCore.GetBooleanField(OldFile, "PriviTia-StackCloneSource");

			return true;
		}
		#endregion
		#region Public Functions
		public Statuses Process()
		{
			if (this.IngestMode == IngestModes.UsingMCFields)
			{
				// Reading the fields again here covers jobs whose mode was set before OldFile,
				// when FillMCFields returned false. After a successful read the mode is no longer
				// UsingMCFields, so this step runs at most once.
				if (!FillMCFields()) { return Statuses.Failed; }
			}

			switch (this.IngestType)
			{
				case IngestTypes.Clone:
					return ProcessClone();

				case IngestTypes.Stack:
					return ProcessStack();

				case IngestTypes.Replace:
					return ProcessReplacement();
				
				default:
					// This is reached only by an IngestType value cast from outside the enum's
					// defined names.
					throw new NotImplementedException("Ingest Type Not Implemented: " + this.IngestType.ToString());
			}
		}

		private Statuses ProcessClone()
		{
			// A null result sets Status to Failed. The type check below sits outside the try, so a
			// mismatch throws even with SuppressErrors set.
			if ((OldFile == null) || string.IsNullOrEmpty(OldFile.Filename))
			{
				Logger.Instance.AddLogMessage("Clone File Failed: The Existing File is not valid.");
				ResultFile = null;
				return Status;
			}

			if (IngestType != IngestTypes.Clone) { throw new InvalidOperationException("Cannot ProcessClone() on item when IngestType is not Clone.  Current IngestType: " + IngestType.ToString()); }

			try
			{
				switch (IngestMode)
				{
					case IngestModes.StackSwap:
						Logger.Instance.AddLogMessage("Clone File Failed: Clone is not a valid Ingest Type for StackSwap Mode.");
						ResultFile = null;
						break;

					default:
						ResultFile = MCCore.CopyFileMetadata(OldFile, NewFilename, CloneOnlyStats);
						break;
				}
			}
			catch (Exception ex)
			{
				// With SuppressErrors set, any exception from the library call becomes a logged
				// Failed status. Without it, the exception propagates and Status keeps its
				// previous value.
				if (SuppressErrors)
				{
					Logger.Instance.AddLogMessage("Clone File Failed: " + ex.Message);
					ResultFile = null;
				}
				else { throw; }
			}

			return Status;
		}

		private Statuses ProcessStack()
		{
			if ((OldFile == null) || string.IsNullOrEmpty(OldFile.Filename))
			{
				Logger.Instance.AddLogMessage("Stack New File Failed: The Existing File is not valid.");
				ResultFile = null;
				return Status;
			}

			if (IngestType != IngestTypes.Stack) { throw new InvalidOperationException("Cannot ProcessStack() on item when IngestType is not Stack.  Current IngestType: " + IngestType.ToString()); }

			try
			{
				switch (IngestMode)
				{
					case IngestModes.StackSwap:
						Logger.Instance.AddLogMessage("Stack New File Failed: Stack is not a valid Ingest Type for StackSwap Mode.");
						ResultFile = null;
						break;

					default:
						// When StackCloneSource is set, metadata is copied to the new file first
						// and the copy's return value is ignored. Only the result of
						// AddFileToStack decides Status.
						if (StackCloneSource) { MCCore.CopyFileMetadata(OldFile, NewFilename, CloneOnlyStats); }
						ResultFile = MCCore.AddFileToStack(OldFile, NewFilename, StackAddAsTop);
						break;
				}
			}
			catch (Exception ex)
			{
				if (SuppressErrors)
				{
					Logger.Instance.AddLogMessage("Stack New File Failed: " + ex.Message);
					ResultFile = null;
				}
				else { throw; }
			}

			return Status;
		}

		private Statuses ProcessReplacement()
		{
			if ((OldFile == null) || string.IsNullOrEmpty(OldFile.Filename))
			{
				Logger.Instance.AddLogMessage("Replace File Failed: The Existing File is not valid.");
				ResultFile = null;
				return Status;
			}

			if (IngestType != IngestTypes.Replace) { throw new InvalidOperationException("Cannot ProcessReplacement() on item when IngestType is not Replace.  Current IngestType: " + IngestType.ToString()); }

			try
			{
				IMJFileAutomation topFile;

				switch (IngestMode)
				{
					case IngestModes.Standard:
						// Standard mode is the only StackSwap-free path that passes
						// OverrideTypeMatching to ReplaceFile, apart from ChangeExtension.
						ResultFile = MCCore.ReplaceFile(OldFile, NewFilename, DeleteSourceFile, OverrideTypeMatching);
						break;

					case IngestModes.ChangeExtension:
						// NewExtension is null if it was never set or if an invalid value was
						// suppressed.
						if (NewExtension != null)
						{
							ResultFile = MCCore.ReplaceFileExtension(OldFile, NewExtension, DeleteSourceFile, OverrideTypeMatching);
						}
						else
						{
							Logger.Instance.AddLogMessage("Replace File Failed: The New Extension was not given.");
							ResultFile = null;
						}
						break;

					case IngestModes.StackSwap:
						Logger.Instance.AddLogMessage("Replacing File with Stack Top:");
						// The stack top is compared by key, so an old file that is already the top
						// has nothing to swap with.
						topFile = MCCore.GetStackTop(OldFile);
						if (topFile == null)
						{
							Logger.Instance.AddLogMessage("  Replace File Error: Selected file has no stack top: " + OldFile.Filename);
							ResultFile = null;
						}
						else if (topFile.GetKey() == OldFile.GetKey())
						{
							Logger.Instance.AddLogMessage("  Replace File Error: Selected file is already stack top: " + OldFile.Filename);
							ResultFile = null;
						}
						else
						{
							// NewFilename is updated first so the ResultFile setter compares the
							// result against the stack top's path. This call omits the
							// OverrideTypeMatching argument.
							NewFilename = topFile.Filename;
							ResultFile = MCCore.ReplaceFile(OldFile, topFile.Filename, DeleteSourceFile);
						}
						break;

					default:
						// Thrown inside the try, so with SuppressErrors set it is logged as a
						// failure instead of propagating.
						throw new NotImplementedException("Unknown IngestMode for Item: " + IngestMode + " : " + NewFilename);
				}
			}
			catch (Exception ex)
			{
				if (SuppressErrors)
				{
					Logger.Instance.AddLogMessage("Replace New File Failed: " + ex.Message);
					ResultFile = null;
				}
				else { throw; }
			}

			return Status;
		}
		#endregion
	}
}
