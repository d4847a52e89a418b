namespace Zaldenia.Core.GraphQl.BL.Contracts
{
    /// <summary>
    /// Marks a type the server returns as an object, so its [Queryable] properties form a selection set.
    /// </summary>
    public interface IQlEntity
    {
    }
}
