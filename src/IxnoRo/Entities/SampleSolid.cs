/*
 * Solid placed from map data, sized by the entity data's width and height at its position plus the
 * room offset.
 */
using Celeste.Mod.Entities;
using Microsoft.Xna.Framework;

namespace Celeste.Mod.IxnoRo.Entities;

[CustomEntity("IxnoRo/SampleSolid")]
public class SampleSolid : Solid {
    public SampleSolid(EntityData data, Vector2 offset) : base(data.Position + offset, data.Width, data.Height, true) {
    }
}
