namespace Zaldenia.Core.BL.Contracts
{
    /// <summary>An object that a database or cache stores.</summary>
    public interface IEntity
    {
    }
}
