/*
 * Provides option items for lists, each with a display Name and a value of its own kind. They
 * inherit IsSelected from Selectable, so they can be ticked in bound lists. ToString returns Name,
 * so a control that shows an item by its text shows the name. IntEntry allows a null Value.
 */
namespace Common.Models
{
    /// <summary>
    /// 整数值的选项(值, 显示名)
    /// </summary>
    public class IntEntry : Selectable
    {
        public int? Value { get; set; }

        public string Name { get; set; }

        public override string ToString() => Name;
    }

    /// <summary>
    /// 字符串值的选项(值, 显示名)
    /// </summary>
    public class StringEntry : Selectable
    {
        public StringEntry() { }

        public StringEntry(string value, string name)
        {
            Value = value;
            Name = name;
        }

        public string Value { get; set; }

        public string Name { get; set; }

        public override string ToString() => Name;
    }

    /// <summary>
    /// 键值选项(键, 值, 显示名)
    /// </summary>
    public class KeyValueEntry : Selectable
    {
        public string Key { get; set; }

        public string Value { get; set; }

        public string Name { get; set; }

        public override string ToString() => Name;
    }
}
