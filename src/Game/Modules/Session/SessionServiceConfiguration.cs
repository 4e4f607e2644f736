/*
 * Holds two entity scene references, a configuration scene and a default level, set through Unity
 * serialization and read-only elsewhere.
 */
using System;
using Unity.Entities.Serialization;
using UnityEngine;

namespace Game.Modules.Session
{
    [Serializable]
    public class SessionServiceConfiguration
    {
        [field: SerializeField]
        public EntitySceneReference ConfigurationScene { get; private set; }
        
        [field: SerializeField]
        public EntitySceneReference DefaultLevel { get; private set; }
    }
}
