/*
 * Empty save-data type that the module's SaveDataType points Everest to.
 */
namespace Celeste.Mod.IxnoRo;

public class IxnoRoModuleSaveData : EverestModuleSaveData {
}
