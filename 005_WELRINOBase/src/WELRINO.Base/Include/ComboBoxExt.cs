/*
 * Keeps a per-field history of values typed into WPF combo boxes and stores it with
 * SerializeUtils, so earlier entries come back as drop-down items. Three attached properties work
 * together: Id names the history list, TriggerElement starts the wiring when it is set, and
 * HasBindingTrigger records that the wiring is done. When TriggerElement changes, OnChanged hooks
 * the combo box's Loaded event to cb_Loaded and adds a LostFocus handler to the ComboBox given as
 * the new value. cb_Loaded fills the list from storage. The LostFocus handler saves the current
 * text at the front of the list and writes the whole model back. Both use render to bind the list.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using WELRINO.Base.Data;

namespace WELRINO.Base
{
    /// <summary>
    /// All members are static and act on whatever DependencyObject the attached properties are set
    /// on.
    /// </summary>
    class ComboBoxExt : DependencyObject
    {
        /// <summary>
        /// Combo boxes that share an Id share one stored history list, because the Id is the
        /// dictionary key in ComboBoxExtSettingModel.Setting.
        /// </summary>
        public static readonly DependencyProperty IdProperty =
          DependencyProperty.RegisterAttached("Id", typeof(string), typeof(ComboBoxExt), new PropertyMetadata(null));

        public static string GetId(DependencyObject obj)
        {
            return (string)obj.GetValue(IdProperty);
        }

        public static void SetId(DependencyObject obj, string value)
        {
            obj.SetValue(IdProperty, value);
        }


        // Using a DependencyProperty as the backing store for HasBindingTrigger.  This enables animation, styling, binding, etc...
        public static readonly DependencyProperty HasBindingTriggerProperty =
            DependencyProperty.RegisterAttached("HasBindingTrigger", typeof(bool), typeof(ComboBoxExt), new PropertyMetadata(false));

        public static bool GetHasBindingTrigger(DependencyObject obj)
        {
            return (bool)obj.GetValue(HasBindingTriggerProperty);
        }

        public static void SetHasBindingTrigger(DependencyObject obj, bool value)
        {
            obj.SetValue(HasBindingTriggerProperty, value);
        }



        // Using a DependencyProperty as the backing store for TriggerElement.  This enables animation, styling, binding, etc...
        public static readonly DependencyProperty TriggerElementProperty =
            DependencyProperty.RegisterAttached("TriggerElement", typeof(object), typeof(ComboBoxExt), new FrameworkPropertyMetadata(null, OnChanged));

        public static bool GetTriggerElement(DependencyObject obj)
        {
            return (bool)obj.GetValue(TriggerElementProperty);
        }

        public static void SetTriggerElement(DependencyObject obj, bool value)
        {
            obj.SetValue(TriggerElementProperty, value);
        }




        /// <summary>
        /// Runs on every TriggerElement change. Only the first change on a ComboBox does any work,
        /// because HasBindingTrigger is set to true once the handlers are attached.
        /// </summary>
        private static void OnChanged(DependencyObject obj, DependencyPropertyChangedEventArgs e)
        {
            try
            {
                var cb = obj as ComboBox;
                if (cb != null)
                {
                    // The default is false, so this passes on the first change. Later changes
                    // would otherwise add duplicate Loaded and LostFocus handlers.
                    if ((obj.GetValue(HasBindingTriggerProperty) as bool?) == false)
                    {
                        // This is attached before the LostFocus wiring, so it is already
                        // subscribed even if a later step throws.
                        cb.Loaded += cb_Loaded;

                        // The new TriggerElement value must itself be a ComboBox. If it is not,
                        // the LostFocus subscription throws, the catch below handles it, and
                        // HasBindingTrigger stays false.
                        var element = e.NewValue as ComboBox;
                        var columnSetting = Common.Utils.SerializeUtils.Deserialize<ComboBoxExtSettingModel>();

                        if (columnSetting == null)
                        {
                            columnSetting = new ComboBoxExtSettingModel();
                        }

                        // Focus leaving the trigger element saves the text of cb, which is the
                        // combo box the property is set on, not the trigger element.
                        element.LostFocus += (sender, rea) =>
                        {
                            var colId = obj.GetValue(IdProperty) as string;


                            // Nothing is stored without a non-blank Id and some text.
                            if (!string.IsNullOrWhiteSpace(colId) && !string.IsNullOrEmpty(cb.Text))
                            {
                                string cbText = cb.Text.Trim();
                                // Text made only of spaces trims to empty and is dropped.
                                if (cbText.Equals(""))
                                {
                                    return;
                                }

                                // The model is read again on every focus loss rather than reusing
                                // the copy from wiring time. Serialize writes the whole model, so
                                // a stale copy would discard lists saved by other combo boxes in
                                // the meantime.
                                columnSetting = Common.Utils.SerializeUtils.Deserialize<ComboBoxExtSettingModel>() ?? new ComboBoxExtSettingModel();

                                var single = new List<ComboBoxItems>
                                {
                                    new ComboBoxItems
                                    {
                                        Name = cbText,
                                        Value = cbText
                                    }
                                };

                                List<ComboBoxItems> cache = null;
                                try
                                {
                                    // When the key is missing, the Dictionary indexer throws
                                    // KeyNotFoundException. The catch swallows it and cache stays
                                    // null.
                                    cache = columnSetting.Setting[colId];
                                }
                                catch (Exception)
                                {
                                    //dictionary 找不到相关key
                                }


                                if (cache == null)
                                {
                                    // This is the first entry for this Id, so the list holds just
                                    // the typed text.
                                    columnSetting.Setting.Add(colId, single);
                                }
                                else
                                {//找出头10个数据
                                    // The list is rebuilt newest first: the typed text, then
                                    // earlier entries in their old order.
                                    List<ComboBoxItems> oldData = columnSetting.Setting[colId];
                                    columnSetting.Setting[colId] = new List<ComboBoxItems>();
                                    columnSetting.Setting[colId].Add(new ComboBoxItems
                                    {
                                        Name = cbText,
                                        Value = cbText
                                    });

                                    int index = 0;
                                    for (int i = 0; i < oldData.Count; i++)
                                    {
                                        // index counts the old entries kept, so the loop stops
                                        // after 10 and a list holds at most 11 items.
                                        if (index > 9) { break; }
                                        var newData = new ComboBoxItems
                                        {
                                            Name = oldData[i].Name,
                                            Value = oldData[i].Value
                                        };

                                        bool isSame = true;
                                        foreach (var item in columnSetting.Setting[colId])
                                        {
                                            // Names are compared case-sensitively. A value typed
                                            // again moves to the front instead of being
                                            // duplicated. For example, old [A, B, C] with B typed
                                            // becomes [B, A, C].
                                            if (item.Name == newData.Name) { isSame = false; break; }
  
                                        }
                                        if (isSame)
                                        {
                                            columnSetting.Setting[colId].Add(newData);
                                            index++;
                                        }
                                       
                                    }
                                }

                                // Text is assigned again after the new ItemsSource is bound, so
                                // the box keeps showing the typed value.
                                render(columnSetting.Setting[colId], cb);

                                cb.Text = cbText;

                                // Saves the whole model, including lists for every Id.
                                Common.Utils.SerializeUtils.Serialize(columnSetting);
                            }
                        };
                        // Marks the wiring done so later TriggerElement changes skip it.
                        obj.SetValue(HasBindingTriggerProperty, true);
                    }
                }
            }
            catch (Exception ex)
            {
                // Only failures during wiring land here. They are written to the console and not
                // shown to the user.
                Console.WriteLine(ex.Message);
            }
        }

        /// <summary>
        /// Fills a combo box from its stored list when it loads. It relies on the Id attached
        /// property being set on the control.
        /// </summary>
        private static void cb_Loaded(object sender, RoutedEventArgs e)
        {
            try
            {
                var cb = sender as ComboBox;
                string colId = cb.GetValue(IdProperty) as string;

                var columnSetting = Common.Utils.SerializeUtils.Deserialize<ComboBoxExtSettingModel>();
                // With no stored model or a blank Id, the current items are left untouched.
                if (columnSetting == null || string.IsNullOrWhiteSpace(colId)) { return; }

                if (columnSetting.Setting.ContainsKey(colId))
                {
                    var list = columnSetting.Setting[colId];
                    // An Id whose list is null or empty also leaves the items as they are.
                    if (list == null || list.Count == 0) { return; }
                    render(list, cb);
                }
            }
            catch (Exception ex)
            {
                // Unlike OnChanged, errors here are shown to the user in a message box.
                MessageBox.Show(ex.Message);
            }

        }

        /// <summary>
        /// Both the display text and the selected value come from Name. Stored entries always carry
        /// the same string in Name and Value.
        /// </summary>
        private static void render(List<ComboBoxItems> list, ComboBox cb)
        {
            cb.ItemsSource = list;

            cb.SelectedValuePath = "Name";
            cb.DisplayMemberPath = "Name";
        }
    }
}
