/*
 * Maps cell type names to colors set in the inspector, filling the lookup in Start. Before then,
 * and for unknown types, GetTypeColor returns the fallback color.
 */
using System;
using System.Collections.Generic;
using FS.Controllers;
using UnityEngine;

namespace MatchThree.Util
{
    public class ColorConfig : AbstractController<ColorConfig>
    {
        [SerializeField] private TypeToColor[] typesToColor;
        private Dictionary<string, Color32> typeToColor = new Dictionary<string, Color32>();
        private Color32 fallbackColor = new Color32(0x87, 0xCE, 0xFA, 0xFF);

        public Color32 GetTypeColor(string type)
        {
            return typeToColor.ContainsKey(type) ? typeToColor[type] : fallbackColor;
        }
        
        private void Start() {
            foreach (var item in typesToColor) {
                // A duplicate type name makes Add throw, which leaves the remaining entries
                // unmapped.
                typeToColor.Add(item.type, item.color);
            }
        }

        [Serializable]
        public struct TypeToColor
        {
            public string type;
            public Color32 color;
        }
    }
}
