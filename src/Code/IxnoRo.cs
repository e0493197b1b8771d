/*
 * Everest module entry point. The constructor stores the instance in a static property, so the
 * static Settings, Session and SaveData accessors can cast the base-class storage to this mod's
 * types. Load and Unload register nothing.
 */
using System;
using Celeste.Mod.Celeste3DEngine;
using Monocle;

namespace Celeste.Mod.IxnoRo;

public class IxnoRoModule : EverestModule {
    public static IxnoRoModule Instance { get; private set; }
    
    public override Type SettingsType => typeof(IxnoRoModuleSettings);
    public static IxnoRoModuleSettings Settings => (IxnoRoModuleSettings) Instance._Settings;
    
    public override Type SessionType => typeof(IxnoRoModuleSession);
    public static IxnoRoModuleSession Session => (IxnoRoModuleSession) Instance._Session;
    
    public override Type SaveDataType => typeof(IxnoRoModuleSaveData);
    public static IxnoRoModuleSaveData SaveData => (IxnoRoModuleSaveData) Instance._SaveData;
    
    public IxnoRoModule() {
        Instance = this;
        Logger.SetLogLevel(nameof(IxnoRoModule), LogLevel.Info);
    }

    public override void Load() {
    }

    public override void Unload() {
    }
}
