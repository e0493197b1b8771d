// Stand-in for Everest's CustomEntityAttribute, which names the map entities that a class builds.
namespace Celeste.Mod.Entities;

[AttributeUsage(AttributeTargets.Class)]
public class CustomEntityAttribute(params string[] ids) : Attribute {
    public string[] IDs = ids;
}
