// Stand-in for the Celeste3DEngine mod, a whole 3D engine with a renderer: nothing is drawn, but each frame
// really runs the behaviours of the loaded scene and checks its collision detectors against its box colliders.
using Celeste.Mod.Entities;
using Microsoft.Xna.Framework;
using Monocle;

namespace Celeste.Mod.Celeste3DEngine;

public class Transform {
    public Vector3 Position;
    // Kept, not applied.
    public Vector3 Rotation;
    public Vector3 Scale = Vector3.One;

    public void SetPosition(Vector3 position) {
        Position = position;
    }

    public void SetScale(Vector3 scale) {
        Scale = scale;
    }

    public void Rotate(Vector3 angles) {
        Rotation += angles;
    }

    public void LookAt(Vector3 target) {
        Vector3 direction = target - Position;
        Rotation = new Vector3(MathHelper.ToDegrees(-MathF.Atan2(direction.Y, new Vector2(direction.X, direction.Z).Length())),
            MathHelper.ToDegrees(MathF.Atan2(direction.X, direction.Z)), 0);
    }

    public void MoveBy(Vector3 offset) {
        Position += offset;
    }
}

public class GameObjectComponent {
    public GameObject gameObject;
}

public class GameObject {
    public string name;
    public Transform transform = new();
    public List<GameObjectComponent> components = new();
    internal Vector3 positionLastFrame;

    public GameObject() {
    }

    public GameObject(Vector3 position, Vector3 rotation, Vector3 scale, string name) {
        transform.Position = position;
        transform.Rotation = rotation;
        transform.Scale = scale;
        this.name = name;
    }

    public static GameObject DefaultPlane => new(Vector3.Zero, Vector3.Zero, Vector3.One, "Plane");
    public static GameObject DefaultCube => new(Vector3.Zero, Vector3.Zero, Vector3.One, "Cube");

    public void AddComponent<T>(T component) where T : GameObjectComponent {
        component.gameObject = this;
        components.Add(component);
    }

    public T GetComponent<T>() => components.OfType<T>().FirstOrDefault();

    public Vector3 GetPositionLastFrame() => positionLastFrame;
}

public class Camera3D : GameObject {
}

public class Behaviour : GameObjectComponent {
    public virtual void Update(float deltaTime) {
    }
}

public class MeshRenderer(string modelName) : GameObjectComponent {
    public string modelName = modelName;
}

public class CollisionDetector(float distanceToCheck, Vector3 offset) : GameObjectComponent {
    public float distanceToCheck = distanceToCheck;
    public Vector3 offset = offset;

    public Vector3 Point => gameObject.transform.Position + offset * gameObject.transform.Scale;
}

public class BoxCollider3D(Vector3 size, Vector3 center, float rotation = 0, bool isTrigger = false) : GameObjectComponent {
    // Kept, not applied.
    public float rotation = rotation;
    public Action<CollisionDetector> onCollision;
    public Action<CollisionDetector> onTriggerEnter;
    private readonly HashSet<CollisionDetector> detectorsInside = new();

    internal void Check(CollisionDetector detector) {
        Transform box = gameObject.transform;
        Vector3 delta = detector.Point - (box.Position + center * box.Scale);
        Vector3 depth = size * box.Scale / 2 - new Vector3(MathF.Abs(delta.X), MathF.Abs(delta.Y), MathF.Abs(delta.Z));
        bool inside = depth.X > 0 && depth.Y > 0 && depth.Z > 0;
        if (isTrigger) {
            if (inside && detectorsInside.Add(detector)) {
                onTriggerEnter?.Invoke(detector);
            }
            else if (!inside) {
                detectorsInside.Remove(detector);
            }
        }
        else if (inside) {
            // Out along the axis of least penetration.
            float least = MathF.Min(depth.X, MathF.Min(depth.Y, depth.Z));
            Vector3 push = depth.X == least ? new Vector3(MathF.Sign(delta.X) * least, 0, 0)
                : depth.Y == least ? new Vector3(0, MathF.Sign(delta.Y) * least, 0)
                : new Vector3(0, 0, MathF.Sign(delta.Z) * least);
            detector.gameObject.transform.MoveBy(push);
            onCollision?.Invoke(detector);
        }
    }
}

public class Renderer {
    public bool hdMode;

    public void SetHDMode(bool on) {
        hdMode = on;
    }
}

public class Scene3D {
    public List<GameObject> gameObjects = new();
    public Camera3D mainCamera;
    private readonly Renderer renderer = new();

    public void AddGameObject(GameObject gameObject) {
        gameObjects.Add(gameObject);
    }

    public void SetMainCamera(Camera3D camera) {
        mainCamera = camera;
    }

    public Renderer GetRenderer() => renderer;

    public void Update(float deltaTime) {
        foreach (GameObject gameObject in gameObjects) {
            gameObject.positionLastFrame = gameObject.transform.Position;
        }
        foreach (Behaviour behaviour in gameObjects.SelectMany(o => o.components.OfType<Behaviour>()).ToList()) {
            behaviour.Update(deltaTime);
        }
        List<BoxCollider3D> boxes = gameObjects.SelectMany(o => o.components.OfType<BoxCollider3D>()).ToList();
        foreach (CollisionDetector detector in gameObjects.SelectMany(o => o.components.OfType<CollisionDetector>()).ToList()) {
            foreach (BoxCollider3D box in boxes.Where(b => b.gameObject != detector.gameObject)) {
                box.Check(detector);
            }
        }
    }
}

[CustomEntity("Celeste3DEngine/EngineEntity")]
public class EngineEntity(EntityData data, Vector2 offset) : Entity(data.Position + offset) {
    public static event Action<EngineEntity, Scene> OnEngineLoad;
    private static Scene3D currentScene;

    public static void LoadScene(Scene3D scene) {
        currentScene = scene;
    }

    public static Scene3D GetCurrentScene() => currentScene;

    public override void Added(Scene scene) {
        base.Added(scene);
        OnEngineLoad?.Invoke(this, scene);
    }

    public override void Update() {
        base.Update();
        currentScene?.Update(1 / 60f);
    }
}
