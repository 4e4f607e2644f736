/*
 * ECS component holding one Entity field, the player prefab.
 */
namespace Game.Modules.Session.Components
{
    public struct SessionConfiguration :
        global::Unity.Entities.IComponentData,
        global::Unity.Entities.IQueryTypeParameter
    {
        public global::Unity.Entities.Entity PlayerPrefab;
    }
}
