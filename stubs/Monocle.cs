// Stand-in for Monocle, Celeste's engine: only the members that IxnoRo, its example and its tests call.
using Microsoft.Xna.Framework;

namespace Monocle;

public class Component {
}

public class Sprite : Component {
}

public class Collider {
    public float Width;
    public float Height;
    public Vector2 Position;
}

public class Hitbox : Collider {
    public Hitbox(float width, float height, float x = 0, float y = 0) {
        Width = width;
        Height = height;
        Position = new Vector2(x, y);
    }
}

public class Entity {
    public Vector2 Position;
    public Scene Scene;
    public Collider Collider;
    public List<Component> Components = new();

    public Entity(Vector2 position) {
        Position = position;
    }

    public void Add(Component component) {
        Components.Add(component);
    }

    public virtual void Added(Scene scene) {
    }

    public virtual void Removed(Scene scene) {
        Scene = null;
    }

    public virtual void SceneEnd(Scene scene) {
    }

    /// <summary>
    /// Empty here, where Monocle's Update also updates the entity's components.
    /// </summary>
    public virtual void Update() {
    }
}

public class Scene {
    public List<Entity> Entities = new();
    public Tracker Tracker => new(this);

    /// <summary>
    /// Adds the entity and calls Added at once, where Monocle queues the entity until the scene's
    /// next list update.
    /// </summary>
    public void Add(Entity entity) {
        Entities.Add(entity);
        entity.Scene = this;
        entity.Added(this);
    }

    public void Remove(Entity entity) {
        Entities.Remove(entity);
        entity.Removed(this);
    }

    public void Update() {
        foreach (Entity entity in Entities.ToList()) {
            entity.Update();
        }
    }

    public void End() {
        foreach (Entity entity in Entities.ToList()) {
            entity.SceneEnd(this);
        }
    }
}

public class Tracker(Scene scene) {
    public T GetEntity<T>() where T : Entity => scene.Entities.OfType<T>().FirstOrDefault();
}

public class VirtualIntegerAxis {
    public int Value;
}

public class VirtualButton {
    public bool Pressed;
}
