/*
 * Provides attached properties that report whether two values set on a WPF element match. NewValue
 * and OldValue both register OnValueChanged, so a change to either recomputes the result and
 * writes it into Equal on the same element. The handler reads both values back through the
 * getters, so the order in which they are set does not matter.
 */
using System;
using System.Windows;

namespace WELRINO.Base.Ext
{
    /// <summary>
    /// 比较扩展属性
    /// </summary>
    public class Compare : DependencyObject
    {
        /// <summary>
        /// 比较的新数据
        /// </summary>
        public static readonly DependencyProperty NewValueProperty = DependencyProperty.RegisterAttached("NewValue",
            typeof(object), typeof(Compare), new FrameworkPropertyMetadata(OnValueChanged));

        /// <summary>
        /// 旧数据
        /// </summary>
        public static readonly DependencyProperty OldValueProperty = DependencyProperty.RegisterAttached("OldValue",
            typeof(object), typeof(Compare), new FrameworkPropertyMetadata(OnValueChanged));
        
        /// <summary>
        /// 是否相等
        /// </summary>
        public static readonly DependencyProperty EqualProperty = DependencyProperty.RegisterAttached("Equal",
            typeof(bool?), typeof(Compare), new PropertyMetadata());

        #region p

        public static object GetNewValue(DependencyObject obj)
        {
            return obj.GetValue(NewValueProperty);
        }

        public static void SetNewValue(DependencyObject obj, object value)
        {
            obj.SetValue(NewValueProperty, value);
        }

        public static object GetOldValue(DependencyObject obj)
        {
            return obj.GetValue(OldValueProperty);
        }

        public static void SetOldValue(DependencyObject obj, object value)
        {
            obj.SetValue(OldValueProperty, value);
        }

        /// <summary>
        /// Equal has no default in its metadata, so this returns null until NewValue or OldValue
        /// first changes on the element.
        /// </summary>
        public static bool? GetEqual(DependencyObject obj)
        {
            return (bool?)obj.GetValue(EqualProperty);
        }

        public static void SetEqual(DependencyObject obj, bool? value)
        {
            obj.SetValue(EqualProperty, value);
        }
        #endregion

        #region method

        /// <summary>
        /// 当比较的值改变时
        /// </summary>
        /// <param name="obj"></param>
        /// <param name="e"></param>
        private static void OnValueChanged(DependencyObject obj, DependencyPropertyChangedEventArgs e)
        {
            // newValue is dynamic, so the Equals call below is bound at runtime to the actual type
            // of the new value.
            dynamic newValue = GetNewValue(obj);
            object oldValue = GetOldValue(obj);
            // 判断是否为空
            if (newValue == null && oldValue == null)
            {
                SetEqual(obj, true);
            }
            else if (newValue != null && oldValue != null)
            {
                // The runtime type's Equals decides the result: a boxed int 5 against a boxed long
                // 5 gives false, while two equal strings give true.
                if (newValue.Equals(oldValue))
                {
                    SetEqual(obj, true);
                }
                else
                {
                    SetEqual(obj, false);
                }
            }
            else
            {
                // Exactly one side is null here, which always counts as unequal.
                SetEqual(obj, false);
            }
        }
        #endregion
    }
}
