/*
 * Contract for types exposing a readable and writable Description text.
 */
namespace Zaldenia.Talralin.Server.Shared.BL.Contracts;

public interface IDescription
{
    string Description { get; set; }
}
