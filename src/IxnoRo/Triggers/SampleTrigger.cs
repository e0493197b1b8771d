/*
 * Trigger placed from map data with no behaviour beyond the base Trigger.
 */
using Celeste.Mod.Entities;
using Microsoft.Xna.Framework;

namespace Celeste.Mod.IxnoRo.Triggers;

[CustomEntity("IxnoRo/SampleTrigger")]
public class SampleTrigger : Trigger {
    public SampleTrigger(EntityData data, Vector2 offset) : base(data, offset) {
    }
}
