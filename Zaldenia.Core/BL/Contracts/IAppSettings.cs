/*
 * Settings entity with nullable logging switch and level, allowing either to be unset.
 */
namespace Zaldenia.Core.BL.Contracts;

public interface IAppSettings : IEntity
{
    bool? LoggingEnabled { get; set; }
    Common.LogLevel? LogLevel { get; set; }
}
