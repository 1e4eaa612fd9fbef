/*
 * Option contract exposing a settable working directory, with the core change notification.
 */
using System.Windows.Forms;
using System.Xml.Serialization;

using prirenix.Utilities;

namespace prirenix.Options
{
	public interface IWorkingDirectoryOptions : ICoreOptions
	{
		WorkingDirectory WorkDirectory { get; set; }
	}
}
