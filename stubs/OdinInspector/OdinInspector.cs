// Stand-in for Sirenix Odin Inspector: its attributes only shape Unity's Inspector, so here they have no effect.
using System;
using UnityEngine;

namespace Sirenix.OdinInspector
{
    public class ShowIfAttribute : Attribute
    {
        public ShowIfAttribute(string condition, object optionalValue = null)
        {
        }
    }

    public class HideIfAttribute : Attribute
    {
        public HideIfAttribute(string condition, object optionalValue = null)
        {
        }
    }

    public class ReadOnlyAttribute : Attribute
    {
    }

    public class ButtonAttribute : Attribute
    {
    }

    public class ButtonGroupAttribute : Attribute
    {
        public ButtonGroupAttribute(string group = "_DefaultGroup", int order = 0)
        {
        }
    }

    public class BoxGroupAttribute : Attribute
    {
        public BoxGroupAttribute(string group)
        {
        }
    }

    public class MinMaxSliderAttribute : Attribute
    {
        public MinMaxSliderAttribute(float minValue, float maxValue, bool showFields = false)
        {
        }
    }

    public class PropertyOrderAttribute : Attribute
    {
        public PropertyOrderAttribute(int order)
        {
        }
    }

    /// <summary>
    /// Unlike Odin's class, which serializes fields Unity cannot, such as dictionaries, this stub
    /// adds nothing to ScriptableObject.
    /// </summary>
    public class SerializedScriptableObject : ScriptableObject
    {
    }
}
