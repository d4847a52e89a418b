/*
 * Module that also exposes the entity types for updates, device updates and app settings.
 */
using System;

namespace Zaldenia.Core;

public interface IDatabaseModule : IModule
{
    public Type UpdateEntityType { get; }
    public Type UpdateDeviceEntityType { get; }
    public Type AppSettingsType { get; set; }
}
