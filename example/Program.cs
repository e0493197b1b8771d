// Plays the host's part with the stand-ins of stubs/: Everest loads the mod, Celeste loads a small map
// and runs its frames with the input typed on standard input, a line "N KEYS" at a time.
using Celeste;
using Celeste.Mod;
using Celeste.Mod.Celeste3DEngine;
using Celeste.Mod.IxnoRo;
using Celeste.Mod.IxnoRo.Entities;
using Microsoft.Xna.Framework;
using Monocle;

IxnoRoModule module = new();
// Register has to run before the map loads, because LoadCustomEntity searches only the host's
// assembly and those of registered modules; without it, IxnoRo's entity names would find no class.
Everest.Register(module);
// The bank knows only the names of the XML root's child elements, and Create throws for any other
// id.
GFX.SpriteBank = new SpriteBank(Path.Combine(AppContext.BaseDirectory, "Graphics", "Sprites.xml"));

Level level = new();
Player celestePlayer = new(new Vector2(16, 16));
level.Add(celestePlayer);
// Adding the engine entity raises OnEngineLoad; GetCurrentScene below returns whatever scene was
// passed to LoadScene by then.
EntityData[] map = [
    new() { Name = "IxnoRo/SampleActor", Position = new Vector2(8, 8) },
    new() { Name = "IxnoRo/SampleEntity", Position = new Vector2(32, 8) },
    new() { Name = "IxnoRo/SampleSolid", Position = new Vector2(0, 40), Width = 64, Height = 8 },
    new() { Name = "IxnoRo/SampleTrigger", Position = new Vector2(48, 16), Width = 16, Height = 24 },
    new() { Name = "IxnoRo/MySceneBuilder", Position = new Vector2(56, 8) },
    new() { Name = "Celeste3DEngine/EngineEntity", Position = new Vector2(64, 8) },
];
foreach (EntityData data in map) {
    // Each entity is built by the class whose CustomEntity attribute lists the name, given a zero
    // offset, and added to the level at once.
    Entity entity = Level.LoadCustomEntity(data, level);
    string collider = entity.Collider == null ? "none" : $"{entity.Collider.Width}x{entity.Collider.Height}";
    Console.WriteLine($"{data.Name} at {entity.Position}, collider {collider}");
}

Scene3D scene = EngineEntity.GetCurrentScene();
GameObject player = scene.gameObjects.First(o => o.name == "Player");
PlayerMovement movement = player.GetComponent<PlayerMovement>();
GoldenMovement golden = scene.gameObjects.First(o => o.name == "Golden").GetComponent<GoldenMovement>();
string Show(Vector3 v) => $"({v.X:0.00}, {v.Y:0.00}, {v.Z:0.00})";

string line;
while ((line = Console.ReadLine()) != null) {
    string[] words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
    string keys = string.Concat(words.Skip(1));
    // For "3 R J", frames is 3 and keys is "RJ". A line of just "5" gives empty keys, which pass
    // the check, so it runs five frames with nothing held. The length test comes first so that
    // words[0] is never read on a blank line.
    if (words.Length == 0 || !int.TryParse(words[0], out int frames) || frames < 0 || !keys.All("LRUDJ".Contains)) {
        Console.WriteLine($"Skipped '{line}': write N KEYS, N frames holding KEYS among L R U D J");
        continue;
    }
    for (int frame = 0; frame < frames; frame++) {
        // Opposite keys cancel, so "RL" gives 0; U alone sets MoveY to -1.
        Input.MoveX.Value = (keys.Contains('R') ? 1 : 0) - (keys.Contains('L') ? 1 : 0);
        Input.MoveY.Value = (keys.Contains('D') ? 1 : 0) - (keys.Contains('U') ? 1 : 0);
        // The press lands on the first frame only, so J jumps once per line however many frames
        // the line runs.
        Input.Jump.Pressed = frame == 0 && keys.Contains('J');
        level.Update();
    }
    Console.WriteLine($"player {Show(player.transform.Position)} speed {Show(movement.speed)} grounded {movement.isGrounded} " +
        $"wall {movement.isTouchingWall} camera {Show(scene.mainCamera.transform.Position)} berry {golden.pickedUp} " +
        $"dead {celestePlayer.Dead} completed {level.Completed}");
}
level.End();
module.Unload();
