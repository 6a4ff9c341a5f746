// Stand-in for the Sirenix Odin Inspector extension: its attributes (they only shape the editor's
// inspector; Button carries its label so the player can press it) and its ForEach helper.
using System;
using System.Collections.Generic;

namespace Sirenix.OdinInspector
{
    public sealed class RequiredAttribute : Attribute { }
    public sealed class SceneObjectsOnlyAttribute : Attribute { }
    public sealed class ReadOnlyAttribute : Attribute { }
    public sealed class ShowInInspectorAttribute : Attribute { }

    [AttributeUsage(AttributeTargets.Method)]
    public sealed class ButtonAttribute : Attribute
    {
        public readonly string Name;
        public ButtonAttribute(string name = null) => Name = name;
    }

    [AttributeUsage(AttributeTargets.All, AllowMultiple = true)]
    public class GroupAttribute : Attribute
    {
        public string GroupID { get; set; }
        public string GroupName { get; set; }
        public bool CollapseOthersOnExpand { get; set; }
    }

    public sealed class FoldoutGroupAttribute : GroupAttribute
    {
        public FoldoutGroupAttribute(string groupName) { }
    }

    public sealed class ToggleGroupAttribute : GroupAttribute
    {
        public ToggleGroupAttribute(string toggleMemberName, string groupTitle = null) { }
    }

    public sealed class TabGroupAttribute : GroupAttribute
    {
        public TabGroupAttribute(string group, string tab, bool useFixedHeight = false, float order = 0) { }
    }

    public sealed class BoxGroupAttribute : GroupAttribute
    {
        public BoxGroupAttribute(string group, bool showLabel = true, bool centerLabel = false) { }
    }

    public sealed class HorizontalGroupAttribute : GroupAttribute
    {
        public HorizontalGroupAttribute(string group, float width = 0, int marginLeft = 0, int marginRight = 0, float order = 0) { }
    }

    public sealed class LabelTextAttribute : Attribute
    {
        public LabelTextAttribute(string text) { }
    }

    public sealed class DisplayAsStringAttribute : Attribute
    {
        public DisplayAsStringAttribute(bool overflow = true) { }
    }

    public sealed class HideIfAttribute : Attribute
    {
        public HideIfAttribute(string condition) { }
    }

    public sealed class LabelWidthAttribute : Attribute
    {
        public LabelWidthAttribute(float width) { }
    }

    public sealed class MinValueAttribute : Attribute
    {
        public MinValueAttribute(double value) { }
    }

    public sealed class MaxValueAttribute : Attribute
    {
        public MaxValueAttribute(double value) { }
    }
}

namespace Sirenix.Utilities
{
    public static class LinqExtensions
    {
        public static IEnumerable<T> ForEach<T>(this IEnumerable<T> source, Action<T> action)
        {
            foreach (var item in source) action(item);
            return source;
        }
    }
}
