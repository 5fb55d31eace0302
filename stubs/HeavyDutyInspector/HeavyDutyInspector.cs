// Stand-in for the HeavyDutyInspector editor add-on: its inspector attributes only; they change nothing at run time.
using System;

namespace HeavyDutyInspector
{
    /// <summary>
    /// This stub discards every constructor argument, while the add-on keeps them for its inspector
    /// drawers.
    /// </summary>
    [AttributeUsage(AttributeTargets.Field, AllowMultiple = true)]
    public class HideConditionalAttribute : Attribute { public HideConditionalAttribute(string conditionField, params object[] values) { } }
    [AttributeUsage(AttributeTargets.Field, AllowMultiple = true)]
    public class ButtonAttribute : Attribute { public ButtonAttribute(string label, string methodName, bool hideVariable = false) { } }
    [AttributeUsage(AttributeTargets.Field)]
    public class DictionaryAttribute : Attribute { public DictionaryAttribute(string valuesListName) { } }
    [AttributeUsage(AttributeTargets.Field)]
    public class ReorderableArrayAttribute : Attribute { public ReorderableArrayAttribute(bool useDefaultValue = false) { } }
}
