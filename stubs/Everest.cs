// Stand-in for Everest, Celeste's mod loader: only the members that IxnoRo, its example and its tests call.
namespace Celeste.Mod;

public class EverestModuleSettings {
}

public class EverestModuleSession {
}

public class EverestModuleSaveData {
}

public abstract class EverestModule {
    public virtual Type SettingsType => typeof(EverestModuleSettings);
    public virtual Type SessionType => typeof(EverestModuleSession);
    public virtual Type SaveDataType => typeof(EverestModuleSaveData);
    public EverestModuleSettings _Settings;
    public EverestModuleSession _Session;
    public EverestModuleSaveData _SaveData;

    public abstract void Load();

    public abstract void Unload();
}

public static class Everest {
    public static List<EverestModule> Modules = new();

    // As Everest does when it loads a mod.
    public static void Register(EverestModule module) {
        module._Settings = (EverestModuleSettings) Activator.CreateInstance(module.SettingsType);
        module._Session = (EverestModuleSession) Activator.CreateInstance(module.SessionType);
        module._SaveData = (EverestModuleSaveData) Activator.CreateInstance(module.SaveDataType);
        Modules.Add(module);
        module.Load();
    }
}

public enum LogLevel {
    Verbose, Debug, Info, Warn, Error
}

public static class Logger {
    private static readonly Dictionary<string, LogLevel> levels = new();

    public static void SetLogLevel(string tag, LogLevel level) {
        levels[tag] = level;
    }

    public static void Info(string tag, string text) {
        if (levels.GetValueOrDefault(tag, LogLevel.Info) <= LogLevel.Info) {
            Console.WriteLine($"[{tag}] {text}");
        }
    }
}
