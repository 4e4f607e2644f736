/*
 * Free-fly movement tuning: acceleration, top speed, friction and stop speed, all floats, with no
 * ghost fields.
 */
namespace Game.Modules.Player.Movement.FreeFly.Components
{
    public struct FreeFlyProperties :
        global::Unity.Entities.IComponentData,
        global::Unity.Entities.IQueryTypeParameter
    {
        public float Acceleration;

        public float MaxSpeed;

        public float Friction;

        public float StopSpeed;
    }
}
