// Stand-in for UnityEngine.SceneManagement: the main scene plus scenes the host builds in code.
using System;
using System.Collections.Generic;

namespace UnityEngine.SceneManagement
{
    internal sealed class SceneData
    {
        internal string name;
        internal int handle;
    }

    public partial struct Scene : IEquatable<Scene>
    {
        internal readonly SceneData m_Data;
        internal Scene(SceneData data) { m_Data = data; }
        public string name => m_Data?.name;
        public int handle => m_Data?.handle ?? 0;
        public bool IsValid() => m_Data != null;
        public GameObject[] GetRootGameObjects()
        {
            var list = new List<GameObject>();
            if (m_Data != null)
                foreach (var go in GameObject.s_All) if (go.m_Scene == m_Data && go.transform.m_Parent == null) list.Add(go);
            return list.ToArray();
        }
        public bool Equals(Scene other) => m_Data == other.m_Data;
        public override bool Equals(object obj) => obj is Scene s && Equals(s);
        public override int GetHashCode() => handle;
        public static bool operator ==(Scene a, Scene b) => a.m_Data == b.m_Data;
        public static bool operator !=(Scene a, Scene b) => a.m_Data != b.m_Data;
        public override string ToString() => name;
    }

    public static partial class SceneManager
    {
        internal static SceneData s_Main;
        static readonly List<SceneData> s_Scenes = new List<SceneData>();
        static int s_NextHandle;

        internal static SceneData MainScene
        {
            get
            {
                if (s_Main == null) s_Main = NewScene("Main");
                return s_Main;
            }
        }

        static SceneData NewScene(string name)
        {
            var d = new SceneData { name = name, handle = ++s_NextHandle };
            s_Scenes.Add(d);
            return d;
        }

        public static Scene CreateScene(string sceneName)
        {
            foreach (var s in s_Scenes) if (s.name == sceneName) throw new ArgumentException($"A scene named '{sceneName}' already exists.");
            return new Scene(NewScene(sceneName));
        }

        public static void MoveGameObjectToScene(GameObject go, Scene scene)
        {
            if (go == null || scene.m_Data == null) throw new ArgumentException("Invalid GameObject or scene.");
            if (go.transform.m_Parent != null) throw new ArgumentException("Only root GameObjects can be moved to another scene.");
            SetSceneRecursive(go, scene.m_Data);
            go.RefreshLifecycleTree();
        }

        internal static void SetSceneRecursive(GameObject go, SceneData scene)
        {
            go.m_Scene = scene;
            foreach (var c in go.transform.m_Children) SetSceneRecursive(c.gameObject, scene);
        }

        internal static void ResetStatics()
        {
            s_Scenes.Clear();
            s_Main = null;
        }
    }
}
