/*
 * Base option contract: a changed-configuration flag and property-change notification.
 */
using System.ComponentModel;

namespace prirenix.Options
{
	public interface ICoreOptions
	{
		bool ConfigChanged { get; set; }

		event PropertyChangedEventHandler PropertyChanged;
	}
}
