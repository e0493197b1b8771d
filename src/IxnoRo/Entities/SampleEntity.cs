/*
 * Map entity that shows the sampleEntity sprite from the sprite bank and has a 16x16 hitbox
 * centered on its position.
 */
using Celeste.Mod.Entities;
using Microsoft.Xna.Framework;
using Monocle;

namespace Celeste.Mod.IxnoRo.Entities;

[CustomEntity("IxnoRo/SampleEntity")]
public class SampleEntity : Entity {
    public SampleEntity(EntityData data, Vector2 offset) : base(data.Position + offset) {
        Add(GFX.SpriteBank.Create("sampleEntity"));
        Collider = new Hitbox(16f, 16f, -8f, -8f);
    }
}
