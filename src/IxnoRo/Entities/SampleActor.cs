/*
 * Empty actor placed from map data, positioned at its data position plus the room offset.
 */
using Celeste.Mod.Entities;
using Microsoft.Xna.Framework;

namespace Celeste.Mod.IxnoRo.Entities;

[CustomEntity("IxnoRo/SampleActor")]
public class SampleActor : Actor {
    public SampleActor(EntityData data, Vector2 offset) : base(data.Position + offset) {
    }
}
