/*
 * Holds the UXML template assets that views pass to their base constructor. The assets are
 * assigned through Unity serialization and are read-only to code.
 */
using System;
using UnityEngine;
using UnityEngine.Serialization;
using UnityEngine.UIElements;

namespace Game.Modules.UI
{
    [Serializable]
    public class UITemplates
    {
        /// <summary>
        /// The field target puts SerializeField on the backing field, so Unity can fill it while
        /// the setter stays private.
        /// </summary>
        [field: SerializeField]
        public VisualTreeAsset Application { get; private set; }

        [field: SerializeField]
        public VisualTreeAsset MainMenu { get; private set; }

        [field: SerializeField]
        public VisualTreeAsset Loading { get; private set; }

        [field: SerializeField]
        public VisualTreeAsset Session { get; private set; }

        [field: SerializeField]
        public VisualTreeAsset SessionMenu { get; private set; }
        
        [field: SerializeField]
        public VisualTreeAsset Gameplay { get; private set; }
        
        [field: SerializeField]
        public VisualTreeAsset HUD { get; private set; }
    }
}
