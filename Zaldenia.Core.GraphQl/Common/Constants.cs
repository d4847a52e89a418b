/*
 * Enumerations that choose GraphQL options: enum value casing, logging detail, which operations to
 * ignore, JSON naming style and query behaviour.
 */
namespace Zaldenia.Core.GraphQl.Common
{
	public enum EnumBehaviourType
	{
		ToString,
		Upper,
		Lower
	}

	public enum GraphQlLogLevel
	{
		None,
		ErrorsOnly,
		QueryAndErrors,
		All
	}

	public enum IgnoreType
	{
		All,
		Queries,
		Mutations
	}

	public enum JsonStyle
	{
		Class,
		PascalCase,
		CamelCase
	}

	public enum QueryBehaviorType
	{
		Default,
		Legacy
	}
}
