using System.Collections.Generic;
using UnityEngine;

public class MapSpawnPropertyAttribute : PropertyAttribute
{
    internal MapSpawnPropertyAttribute(bool isMaskField = false)
    {
        StartIndex = 0;
        Length = -1;
        IsMaskField = isMaskField;
    }

    internal MapSpawnPropertyAttribute(int startIndex, bool isMaskField = false)
    {
        StartIndex = startIndex;
        Length = -1;
        IsMaskField = isMaskField;
    }

    internal MapSpawnPropertyAttribute(int startIndex, int length, bool isMaskField = false)
    {
        StartIndex = startIndex;
        Length = length;
        IsMaskField = isMaskField;
    }

    public int StartIndex { get; protected set; }

    public int Length { get; protected set; }

    public bool IsMaskField { get; protected set; }
}

public class MapSpawnUnitPropertyAttribute : MapSpawnPropertyAttribute
{
    internal MapSpawnUnitPropertyAttribute(bool isMaskField = false) : base()
    {
        StartIndex = 0;
        Length = -1;
        IsMaskField = isMaskField;
    }

    internal MapSpawnUnitPropertyAttribute(int startIndex, int length, bool isMaskField = false) : base()
    {
        StartIndex = startIndex;
        Length = length;
        IsMaskField = isMaskField;
    }

    internal MapSpawnUnitPropertyAttribute(int startIndex, bool isMaskField = false) : base()
    {
        StartIndex = startIndex;
        Length = -1;
        IsMaskField = isMaskField;
    }
}

public class MapSpawnFactionPropertyAttribute : MapSpawnPropertyAttribute
{
    internal MapSpawnFactionPropertyAttribute(bool isMaskField = false) : base()
    {
        StartIndex = 0;
        Length = -1;
        IsMaskField = isMaskField;
    }

    internal MapSpawnFactionPropertyAttribute(int startIndex, int length, bool isMaskField = false) : base()
    {
        StartIndex = startIndex;
        Length = length;
        IsMaskField = isMaskField;
    }

    internal MapSpawnFactionPropertyAttribute(int startIndex, bool isMaskField = false) : base()
    {
        StartIndex = startIndex;
        Length = -1;
        IsMaskField = isMaskField;
    }
}

#if UNITY_EDITOR
namespace CustomEditorDrawer
{
    using UnityEditor;
    using Revolution.Game.Map;
    using System.Collections.Generic;
    using Revolution.Game.UtilityComponent;

    [CustomPropertyDrawer(typeof(MapSpawnUnitPropertyAttribute))]
    public class MapSpawnUnitPropertyAttributeDrawer : PropertyDrawer
    {
        public override void OnGUI(Rect position, SerializedProperty property, GUIContent label)
        {
            var layerManager = GameManager.Instance.RoleLayerManager;
            var attr = (MapSpawnPropertyAttribute)attribute;
            // Drawing the attribute field
            SerializedProperty sp = property;
            string[] names = layerManager.GetLayerNames(attr.StartIndex, attr.Length);
            if (attr.IsMaskField)
            {
                EditorGUI.BeginChangeCheck();
                int newValue = EditorGUI.MaskField(position, label, sp.intValue, names);
                if (EditorGUI.EndChangeCheck())
                {
                    sp.intValue = newValue;
                }
                
            }
            else
            {
                //get string property value
                List<string> layers = GameManager.Instance.RoleLayerManager.GetActiveLayers(attr.StartIndex, names.Length);
                int value = layers.IndexOf(sp.stringValue);
                EditorGUI.BeginChangeCheck();
                value = EditorGUI.Popup(position, label.text, value, names);
                if (EditorGUI.EndChangeCheck())
                {
                    sp.stringValue = names[value];
                }
                
            }

        }
    }

    [CustomPropertyDrawer(typeof(MapSpawnFactionPropertyAttribute))]
    public class MapSpawnFactionPropertyAttributeDrawer: PropertyDrawer
    {
        public override void OnGUI(Rect position, SerializedProperty property, GUIContent label)
        {
            var layerManager = Resources.Load<LayerManagerData>("LayerManagerData/FactionLayer");
            var attr = (MapSpawnPropertyAttribute)attribute;
            // Drawing the attribute field
            SerializedProperty sp = property;
            string[] names = layerManager.GetLayerNames(attr.StartIndex, attr.Length);
            if (attr.IsMaskField)
            {
                EditorGUI.BeginChangeCheck();
                int newValue = EditorGUI.MaskField(position, label, sp.intValue, names);
                if (EditorGUI.EndChangeCheck())
                {
                    sp.intValue = newValue;
                }

            }
            else
            {
                //get string property value
                List<string> layers = layerManager.GetActiveLayers(attr.StartIndex, names.Length);
                int value = layers.IndexOf(sp.stringValue);
                EditorGUI.BeginChangeCheck();
                value = EditorGUI.Popup(position, label.text, value, names);
                if (EditorGUI.EndChangeCheck())
                {
                    sp.stringValue = names[value];
                }

            }

        }
    }
}
#endif
