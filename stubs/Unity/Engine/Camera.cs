// Stand-in for UnityEngine.Camera and the collider components: scene data, no rendering or physics of their own.
namespace UnityEngine
{
    public partial class Camera : Behaviour
    {
        public static Camera main
        {
            get
            {
                foreach (var go in GameObject.s_All.ToArray())
                    if (go.IsLive && go.activeInHierarchy && go.tag == "MainCamera")
                        foreach (var c in go.m_Components) if (c is Camera cam && !cam.m_Destroyed && cam.enabled) return cam;
                return null;
            }
        }
    }

    public partial class Collider : Component
    {
    }

    public partial class BoxCollider : Collider
    {
        public Vector3 center { get; set; } = Vector3.zero;
        public Vector3 size { get; set; } = Vector3.one;
    }
}
