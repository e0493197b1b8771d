/*
 * Empty settings type named by the module's SettingsType, so no options are defined.
 */
namespace Celeste.Mod.IxnoRo;

public class IxnoRoModuleSettings : EverestModuleSettings {
}
