using System.Reflection;
using Zaldenia.Core.Attributes;

namespace Zaldenia.Core.BL;

/// <summary>
/// Supplies the assemblies to search for application types, plus this provider's configuration.
/// </summary>
public interface IDataProvider
{
	/// <summary>
	/// Lets the original framework know where to look for application types and settings
	/// </summary>
	Assembly[] Assemblies { get; }

	/// <summary>
	/// Instanced configuration attribute for this provider
	/// </summary>
	BaseCmsConfigurationAttribute InternalConfiguration { get; }
}
