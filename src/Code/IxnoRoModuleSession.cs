/*
 * Empty per-session data type that the module's SessionType points Everest to.
 */
namespace Celeste.Mod.IxnoRo;

public class IxnoRoModuleSession : EverestModuleSession {
}
