// Stand-in for Celeste, the host game: only the members that IxnoRo, its example and its tests call.
using System.Reflection;
using System.Xml.Linq;
using Celeste.Mod;
using Celeste.Mod.Entities;
using Microsoft.Xna.Framework;
using Monocle;

namespace Celeste;

public class EntityData {
    public string Name;
    public Vector2 Position;
    public int Width;
    public int Height;
}

public class Actor(Vector2 position) : Entity(position) {
}

public class Solid : Entity {
    public Solid(Vector2 position, float width, float height, bool safe) : base(position) {
        Collider = new Hitbox(width, height);
    }
}

public class Trigger : Entity {
    public Trigger(EntityData data, Vector2 offset) : base(data.Position + offset) {
        Collider = new Hitbox(data.Width, data.Height);
    }
}

public class Player(Vector2 position) : Entity(position) {
    public bool Dead;

    /// <summary>
    /// Ignores its arguments and only sets Dead. Celeste's Die also starts the death sequence, and
    /// skips it under assist invincibility unless evenIfInvincible is set.
    /// </summary>
    public void Die(Vector2 direction, bool evenIfInvincible = false, bool registerDeathInStats = true) {
        Dead = true;
    }
}

public class Level : Scene {
    public bool Completed;

    public void CompleteArea() {
        Completed = true;
    }

    // Builds the entity of a map whose name a registered mod's [CustomEntity] class (or the engine's) carries, and adds it.
    public static Entity LoadCustomEntity(EntityData data, Level level) {
        Type type = Everest.Modules.Select(module => module.GetType().Assembly).Append(typeof(Level).Assembly).Distinct()
            .SelectMany(assembly => assembly.GetTypes())
            .FirstOrDefault(t => t.GetCustomAttribute<CustomEntityAttribute>()?.IDs.Contains(data.Name) == true);
        if (type == null) {
            return null;
        }
        // Passes a zero offset, where Everest passes the room's top-left corner.
        Entity entity = (Entity) Activator.CreateInstance(type, data, Vector2.Zero);
        level.Add(entity);
        return entity;
    }
}

public static class Input {
    public static VirtualIntegerAxis MoveX = new();
    public static VirtualIntegerAxis MoveY = new();
    public static VirtualButton Jump = new();
}

public static class GFX {
    public static SpriteBank SpriteBank;
}

public class SpriteBank(string xmlPath) {
    private readonly HashSet<string> ids = XDocument.Load(xmlPath).Root.Elements().Select(e => e.Name.LocalName).ToHashSet();

    public Sprite Create(string id) => ids.Contains(id) ? new Sprite() : throw new KeyNotFoundException($"No sprite '{id}' in the sprite bank");
}
