/*
 * A settings dialog that shows and edits device and measurement parameters through PMLoader's
 * numbered properties. When the form loads, it reads each property and sets the matching combo
 * box, text box or check box. Each control's change handler then parses the new value and writes
 * it back at once, and logs the value and the write result through Logs.WriteLogs. The form's own
 * Enabled flag is the shared gate: Load clears it while it fills the controls, and every handler
 * returns early while it is false, so filling the form does not echo values back as writes.
 * Several controls write more than one property, or toggle whether other controls are enabled.
 */
namespace MELNOLIA.Measure.Tools
{using global::System;using global::System.Windows.Forms;
    /// <summary>
    /// Each combo box item is written as an integer, a colon, then a display label, for example
    /// "1:开". Both Load and the handlers parse the text before the first colon as the code value.
    /// An item without a colon makes Substring receive -1 and throw. Any new item must keep that
    /// prefix form.
    /// </summary>
    public class FrmSetting : Form
    {
        private Label label1;
        private ComboBox comboBoxWorkMode;
        private ComboBox comboBoxTriggerMode;
        private Label label2;
        private ComboBox comboBoxRGBAutoExposure;
        private Label label3;
        private ComboBox comboBoxRGBAutoAWB;
        private Label label4;
        private ComboBox comboBoxEnhanceFilter;
        private Label label5;
        private ComboBox comboBoxSpeckleFilter;
        private Label label6;
        private ComboBox comboBoxRGBRegisterd;
        private Label label7;
        private GroupBox groupBox1;
        private GroupBox groupBox2;
        private GroupBox groupBox4;
        private GroupBox groupBox3;
        private Label label10;
        private TextBox textBoxRGBExposureTime;
        private Label label11;
        private GroupBox groupBox5;
        private Label label9;
        private TextBox textBoxLaserPower;
        private Label label8;
        private Label label12;
        private ComboBox comboBoxLaserAutoCtrl;
        private Label label13;
        private Label label14;
        private TextBox textBoxNFramesFusion;
        private Label label15;
        private Label label16;
        private ComboBox comboBoxSavePicMode;
        private Label label17;
        private TextBox textBoxSaveMaxFilesCount;
        private Label label18;
        private TextBox textBoxBgCount;
        private Label label19;
        private Label label20;
        private TextBox textBoxIRExposureTime;
        private Label label21;
        private GroupBox groupBox6;
        private TextBox textBoxLeastHeight;
        private Label label22;
        private Label label23;
        private TextBox textBoxThinThreshhold;
        private Label label25;
        private Label label24;
        private Label label26;
        private ComboBox comboBoxAutoCheckThin;
        private Label label27;
        private ComboBox comboBoxAlgorithmMode;
        private CheckBox checkBoxOnlyInSecurityArea;
        private CheckBox checkBoxIncludeAllObjects;
        private CheckBox checkBoxForceThin;
        private CheckBox checkBoxShrinkIrregular;
        private TextBox textBoxBgColorDiff;
        private Label label28;
        private Label label29;
        private TextBox textBoxCutCornerCoef;
        private Label label31;
        private GroupBox groupBox7;
        private Label label30;
        private TextBox textBoxBoxModZ;
        private TextBox textBoxBoxModY;
        private TextBox textBoxBoxModX;
        private Label label32;
        private TextBox textBoxNonBoxModZ;
        private TextBox textBoxNonBoxModY;
        private TextBox textBoxNonBoxModX;
        /// <summary>
        /// Designer container that Dispose releases when it is non-null. InitializeComponent below
        /// does not assign it, so it stays null unless something else sets it.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Builds the controls and attaches every event handler. No device value is read until the
        /// Load event runs FormSetting_Load.
        /// </summary>
        public FrmSetting()
        {
            this.InitializeComponent();
        }

        /// <summary>
        /// Runs on the form's Load event. It reads each property in turn and copies it into its
        /// control only when the read call returns true. A failed read leaves that control as the
        /// designer built it: no combo selection, and an empty text box. Each read is independent,
        /// so one failure does not stop the others.
        /// </summary>
        private void FormSetting_Load(object sender, EventArgs e)
        {
            // Must happen before any control is assigned. Setting SelectedIndex, Text or Checked
            // below raises the controls' change events, and each handler checks this.Enabled to
            // skip its write, so the loaded values are not written straight back.
            this.Enabled = false;
            // num4 is reused for three separate Int32 reads and is reset to 0 before each one.
            int num4 = 0;
            if (PMLoader.readInt32Property(0x20000102, ref num4))
            {
                // Finds the item whose numeric prefix equals the read value. The items are "1:…"
                // and "2:…", so a read of 2 selects index 1, and a value matching neither item
                // leaves the selection unchanged. The loop does not break, so if two items had the
                // same prefix the last one would win.
                for (int k = 0; k < this.comboBoxWorkMode.Items.Count; k++)
                {
                    string itemText = this.comboBoxWorkMode.GetItemText(this.comboBoxWorkMode.Items[k]);
                    // int.Parse throws on a prefix that is not an integer. The Load method has no
                    // try/catch, so the exception would leave the form still disabled.
                    if (num4 == int.Parse(itemText.Substring(0, itemText.IndexOf(':'))))
                    {
                        this.comboBoxWorkMode.SelectedIndex = k;
                    }
                }
            }
            // Boolean combos map any nonzero prefix to true. With items "0:…" and "1:…", a true
            // read selects index 1 and a false read selects index 0. The same pattern repeats for
            // each on/off combo below.
            bool triggerMode = false;
            if (PMLoader.readBoolProperty(0x20010108, ref triggerMode))
            {
                string itemText;
                for (int k = 0; k < this.comboBoxTriggerMode.Items.Count; k++)
                {
                    itemText = this.comboBoxTriggerMode.GetItemText(this.comboBoxTriggerMode.Items[k]);
                    if (triggerMode == (int.Parse(itemText.Substring(0, itemText.IndexOf(':'))) != 0))
                    {
                        this.comboBoxTriggerMode.SelectedIndex = k;
                    }
                }
            }
            bool flag2 = false;
            if (PMLoader.readBoolProperty(0x2001010B, ref flag2))
            {
                string itemText;
                for (int k = 0; k < this.comboBoxRGBRegisterd.Items.Count; k++)
                {
                    itemText = this.comboBoxRGBRegisterd.GetItemText(this.comboBoxRGBRegisterd.Items[k]);
                    if (flag2 == (int.Parse(itemText.Substring(0, itemText.IndexOf(':'))) != 0))
                    {
                        this.comboBoxRGBRegisterd.SelectedIndex = k;
                    }
                }
            }
            // Only the first of the four properties that the save-mode handler writes is read back
            // here. The combo reflects just that one value.
            bool flag3 = false;
            if (PMLoader.readBoolProperty(0x30001030, ref flag3))
            {
                string itemText;
                for (int k = 0; k < this.comboBoxSavePicMode.Items.Count; k++)
                {
                    itemText = this.comboBoxSavePicMode.GetItemText(this.comboBoxSavePicMode.Items[k]);
                    if (flag3 == (int.Parse(itemText.Substring(0, itemText.IndexOf(':'))) != 0))
                    {
                        this.comboBoxSavePicMode.SelectedIndex = k;
                    }
                }
                // The max-files box can be edited only when saving is on. This mirrors what
                // comboBoxSavePicMode_SelectedIndexChanged does when the user changes the mode.
                this.textBoxSaveMaxFilesCount.Enabled = flag3;
            }
            num4 = 0;
            if (PMLoader.readInt32Property(0x2001010A, ref num4))
            {
                this.textBoxLaserPower.Text = num4.ToString();
            }
            bool flag4 = false;
            if (PMLoader.readBoolProperty(0x20010158, ref flag4))
            {
                string itemText;
                for (int k = 0; k < this.comboBoxRGBAutoExposure.Items.Count; k++)
                {
                    itemText = this.comboBoxRGBAutoExposure.GetItemText(this.comboBoxRGBAutoExposure.Items[k]);
                    if (flag4 == (int.Parse(itemText.Substring(0, itemText.IndexOf(':'))) != 0))
                    {
                        this.comboBoxRGBAutoExposure.SelectedIndex = k;
                    }
                }
            }
            bool flag5 = false;
            if (PMLoader.readBoolProperty(0x2001015A, ref flag5))
            {
                string itemText;
                for (int k = 0; k < this.comboBoxRGBAutoAWB.Items.Count; k++)
                {
                    itemText = this.comboBoxRGBAutoAWB.GetItemText(this.comboBoxRGBAutoAWB.Items[k]);
                    if (flag5 == (int.Parse(itemText.Substring(0, itemText.IndexOf(':'))) != 0))
                    {
                        this.comboBoxRGBAutoAWB.SelectedIndex = k;
                    }
                }
            }
            num4 = 0;
            if (PMLoader.readInt32Property(0x2001013C, ref num4))
            {
                this.textBoxRGBExposureTime.Text = num4.ToString();
            }
            bool flag6 = false;
            if (PMLoader.readBoolProperty(0x30000101, ref flag6))
            {
                string itemText;
                for (int k = 0; k < this.comboBoxEnhanceFilter.Items.Count; k++)
                {
                    itemText = this.comboBoxEnhanceFilter.GetItemText(this.comboBoxEnhanceFilter.Items[k]);
                    if (flag6 == (int.Parse(itemText.Substring(0, itemText.IndexOf(':'))) != 0))
                    {
                        this.comboBoxEnhanceFilter.SelectedIndex = k;
                    }
                }
            }
            bool flag7 = false;
            if (PMLoader.readBoolProperty(0x30000102, ref flag7))
            {
                string itemText;
                for (int k = 0; k < this.comboBoxSpeckleFilter.Items.Count; k++)
                {
                    itemText = this.comboBoxSpeckleFilter.GetItemText(this.comboBoxSpeckleFilter.Items[k]);
                    if (flag7 == (int.Parse(itemText.Substring(0, itemText.IndexOf(':'))) != 0))
                    {
                        this.comboBoxSpeckleFilter.SelectedIndex = k;
                    }
                }
            }
            bool flag8 = false;
            if (PMLoader.readBoolProperty(0x20010145, ref flag8))
            {
                string itemText;
                for (int k = 0; k < this.comboBoxLaserAutoCtrl.Items.Count; k++)
                {
                    itemText = this.comboBoxLaserAutoCtrl.GetItemText(this.comboBoxLaserAutoCtrl.Items[k]);
                    if (flag8 == (int.Parse(itemText.Substring(0, itemText.IndexOf(':'))) != 0))
                    {
                        this.comboBoxLaserAutoCtrl.SelectedIndex = k;
                    }
                }
            }
            // The algorithm mode is stored as three booleans rather than one number. All three
            // reads must succeed, and && stops at the first failure, so otherwise the combo is
            // left unselected.
            bool flag9 = false, flag10 = false, flag11 = false;
            if ((PMLoader.readBoolProperty(0x30040123, ref flag9) && PMLoader.readBoolProperty(0x3004011B, ref flag10)) && PMLoader.readBoolProperty(0x3004011A, ref flag11))
            {
                // Neither of the first two flags is set, so the mode is automatic. The third flag
                // is ignored in this case, so the pair (false, false) plus the third flag true
                // still shows mode 0.
                if (!flag9 && !flag10)
                {
                    this.comboBoxAlgorithmMode.SelectedIndex = 0;
                }
                else if (flag9)
                {
                    // The 0x30040123 flag takes priority. If it is true, mode 1 is shown whatever
                    // the other two flags hold, which is the same value combination that the
                    // handler writes for mode 1.
                    this.comboBoxAlgorithmMode.SelectedIndex = 1;
                }
                else if (flag10 && !flag11)
                {
                    // The 0x3004011B flag is set and the third is clear: mode 2. Adding the third
                    // flag gives mode 3 on the next branch. This matches handler cases 2 and 3,
                    // which differ only in the third write.
                    this.comboBoxAlgorithmMode.SelectedIndex = 2;
                }
                else if (flag11)
                {
                    this.comboBoxAlgorithmMode.SelectedIndex = 3;
                }
            }
            bool flag12 = false;
            if (PMLoader.readBoolProperty(0x30040121, ref flag12))
            {
                string itemText;
                for (int k = 0; k < this.comboBoxAutoCheckThin.Items.Count; k++)
                {
                    itemText = this.comboBoxAutoCheckThin.GetItemText(this.comboBoxAutoCheckThin.Items[k]);
                    if (flag12 == (int.Parse(itemText.Substring(0, itemText.IndexOf(':'))) != 0))
                    {
                        this.comboBoxAutoCheckThin.SelectedIndex = k;
                    }
                }
                // The threshold box, the background color difference box and the force check box
                // apply only while automatic thin detection is on. They follow the read value here
                // and the combo selection in the handler.
                this.textBoxThinThreshhold.Enabled = flag12;
                this.textBoxBgColorDiff.Enabled = flag12;
                this.checkBoxForceThin.Enabled = flag12;
            }
            // These starting values reach the text boxes only through a successful read. On a
            // failed read the if skips the assignment, and the box stays empty.
            int num5 = 1;
            if (PMLoader.readInt32Property(0x2001014E, ref num5))
            {
                this.textBoxNFramesFusion.Text = num5.ToString();
            }
            // 0x2710 is 10000. This is within the handler's accepted range of 1 to 100000.
            int num6 = 0x2710;
            if (PMLoader.readInt32Property(0x30000109, ref num6))
            {
                this.textBoxSaveMaxFilesCount.Text = num6.ToString();
            }
            int num7 = 1;
            if (PMLoader.readInt32Property(0x30040102, ref num7))
            {
                this.textBoxBgCount.Text = num7.ToString();
            }
            int num8 = 0;
            if (PMLoader.readInt32Property(0x2001013A, ref num8))
            {
                this.textBoxIRExposureTime.Text = num8.ToString();
            }
            int num9 = 7;
            if (PMLoader.readInt32Property(0x30040105, ref num9))
            {
                this.textBoxLeastHeight.Text = num9.ToString();
            }
            int num10 = 7;
            if (PMLoader.readInt32Property(0x30040120, ref num10))
            {
                this.textBoxThinThreshhold.Text = num10.ToString();
            }
            int num11 = 10;
            if (PMLoader.readInt32Property(0x30040133, ref num11))
            {
                this.textBoxBgColorDiff.Text = num11.ToString();
            }
            // The float is formatted with the current culture here and parsed with the current
            // culture in textBoxCutCornerCoef_TextChanged, so the two use the same decimal
            // separator.
            float num12 = 0.1f;
            if (PMLoader.readFloatProperty(0x3004010A, ref num12))
            {
                this.textBoxCutCornerCoef.Text = num12.ToString();
            }
            // Assigning Checked raises CheckedChanged only when the value actually changes. Either
            // way, the handler does nothing while the form is disabled.
            bool flag13 = false;
            if (PMLoader.readBoolProperty(0x30040117, ref flag13))
            {
                this.checkBoxOnlyInSecurityArea.Checked = flag13;
            }
            bool flag14 = false;
            if (PMLoader.readBoolProperty(0x30040118, ref flag14))
            {
                this.checkBoxIncludeAllObjects.Checked = flag14;
            }
            bool flag15 = false;
            if (PMLoader.readBoolProperty(0x3004011E, ref flag15))
            {
                this.checkBoxForceThin.Checked = flag15;
            }
            bool flag16 = false;
            if (PMLoader.readBoolProperty(0x30040131, ref flag16))
            {
                this.checkBoxShrinkIrregular.Checked = flag16;
                // The cut-corner coefficient is editable only while shrink-irregular is checked,
                // matching checkBoxShrinkIrregular_CheckedChanged.
                this.textBoxCutCornerCoef.Enabled = flag16;
            }
            // A FixedSizeComp carries one offset per axis. The three X, Y and Z boxes are filled
            // from it together. Each assignment raises the shared TextChanged handler, which is
            // skipped while the form is disabled.
            FixedSizeComp comp = new FixedSizeComp();
            if (PMLoader.readFixedSizeComp(0x30040126, ref comp))
            {
                this.textBoxBoxModX.Text = comp.xDirection.ToString();
                this.textBoxBoxModY.Text = comp.yDirection.ToString();
                this.textBoxBoxModZ.Text = comp.zDirection.ToString();
            }
            // Same as above for the second compensation property, which feeds the NonBox row of
            // text boxes.
            FixedSizeComp comp2 = new FixedSizeComp();
            if (PMLoader.readFixedSizeComp(0x30040127, ref comp2))
            {
                this.textBoxNonBoxModX.Text = comp2.xDirection.ToString();
                this.textBoxNonBoxModY.Text = comp2.yDirection.ToString();
                this.textBoxNonBoxModZ.Text = comp2.zDirection.ToString();
            }
            // From here on, each user change to a control is written immediately. If Load throws
            // before this line, the form stays disabled and no later edit is written.
            this.Enabled = true;
        }

        /// <summary>
        /// Fires whenever the selection changes, including the programmatic changes during Load,
        /// which the Enabled check filters out. The numeric prefix is written as an Int32, for
        /// example "2:视频流模式" writes 2.
        /// </summary>
        private void comboBoxWorkMode_SelectedIndexChanged(object sender, EventArgs e)
        {
            // SelectedItem must not be null here, because ToString is called on it. All selection
            // changes made in this file pick an existing item.
            if ((!string.IsNullOrEmpty(this.comboBoxWorkMode.SelectedItem.ToString().Trim()) && this.Enabled))
            {
                string str = this.comboBoxWorkMode.SelectedItem.ToString().Trim();
                int num = int.Parse(str.Substring(0, str.IndexOf(':')));
                bool flag = PMLoader.writeInt32Property(0x20000102, num);
                Logs.WriteLogs("INFO", string.Format("Write work mode value = {0}, result = {1}", num, flag));
            }
        }

        /// <summary>
        /// Turns the selected item's prefix into a bool (0 → false, any other value → true) and
        /// writes it. The on/off handlers that follow, up to the laser auto-control handler, use
        /// the same shape with their own property number.
        /// </summary>
        private void comboBoxTriggerMode_SelectedIndexChanged(object sender, EventArgs e)
        {
            if ((!string.IsNullOrEmpty(this.comboBoxTriggerMode.SelectedItem.ToString().Trim()) && this.Enabled))
            {
                string str = this.comboBoxTriggerMode.SelectedItem.ToString().Trim();
                bool flag = int.Parse(str.Substring(0, str.IndexOf(':'))) != 0;
                bool flag2 = PMLoader.writeBoolProperty(0x20010108, flag);
                Logs.WriteLogs("INFO", string.Format("Write trigger mode value = {0}, ret = {1}", flag, flag2));
            }
        }

        /// <summary>
        /// Writes the on/off choice to the same property that Load read for this combo, so a
        /// reopened form shows what was last written successfully.
        /// </summary>
        private void comboBoxRGBAutoExposure_SelectedIndexChanged(object sender, EventArgs e)
        {
            if ((!string.IsNullOrEmpty(this.comboBoxRGBAutoExposure.SelectedItem.ToString().Trim()) && this.Enabled))
            {
                string str = this.comboBoxRGBAutoExposure.SelectedItem.ToString().Trim();
                bool flag = int.Parse(str.Substring(0, str.IndexOf(':'))) != 0;
                bool flag2 = PMLoader.writeBoolProperty(0x20010158, flag);
                Logs.WriteLogs("INFO", string.Format("Write auto exposure value = {0}, ret = {1}", flag, flag2));
            }
        }

        private void comboBoxRGBAutoAWB_SelectedIndexChanged(object sender, EventArgs e)
        {
            if ((!string.IsNullOrEmpty(this.comboBoxRGBAutoAWB.SelectedItem.ToString().Trim()) && this.Enabled))
            {
                string str = this.comboBoxRGBAutoAWB.SelectedItem.ToString().Trim();
                bool flag = int.Parse(str.Substring(0, str.IndexOf(':'))) != 0;
                bool flag2 = PMLoader.writeBoolProperty(0x2001015A, flag);
                Logs.WriteLogs("INFO", string.Format("Write auto awb value = {0}, ret = {1}", flag, flag2));
            }
        }

        private void comboBoxEnhanceFilter_SelectedIndexChanged(object sender, EventArgs e)
        {
            if ((!string.IsNullOrEmpty(this.comboBoxEnhanceFilter.SelectedItem.ToString().Trim()) && this.Enabled))
            {
                string str = this.comboBoxEnhanceFilter.SelectedItem.ToString().Trim();
                bool flag = int.Parse(str.Substring(0, str.IndexOf(':'))) != 0;
                bool flag2 = PMLoader.writeBoolProperty(0x30000101, flag);
                Logs.WriteLogs("INFO", string.Format("Write enhance filter value = {0}, ret = {1}", flag, flag2));
            }
        }

        private void comboBoxSpeckleFilter_SelectedIndexChanged(object sender, EventArgs e)
        {
            if ((!string.IsNullOrEmpty(this.comboBoxSpeckleFilter.SelectedItem.ToString().Trim()) && this.Enabled))
            {
                string str = this.comboBoxSpeckleFilter.SelectedItem.ToString().Trim();
                bool flag = int.Parse(str.Substring(0, str.IndexOf(':'))) != 0;
                bool flag2 = PMLoader.writeBoolProperty(0x30000102, flag);
                Logs.WriteLogs("INFO", string.Format("Write speckle filter value = {0}, ret = {1}", flag, flag2));
            }
        }
        /// <summary>
        /// Writes whether the depth and RGB images are aligned, as a bool taken from the item
        /// prefix, to the property Load reads into this combo.
        /// </summary>
        private void comboBoxRGBRegisterd_SelectedIndexChanged(object sender, EventArgs e)
        {
            if ((!string.IsNullOrEmpty(this.comboBoxRGBRegisterd.SelectedItem.ToString().Trim()) && this.Enabled))
            {
                string str = this.comboBoxRGBRegisterd.SelectedItem.ToString().Trim();
                bool flag = int.Parse(str.Substring(0, str.IndexOf(':'))) != 0;
                bool flag2 = PMLoader.writeBoolProperty(0x2001010B, flag);
                Logs.WriteLogs("INFO", string.Format("Write rgbd register mode value = {0}, ret = {1}", flag, flag2));
            }
        }

        /// <summary>
        /// Writes the laser auto-control switch. Its write result is only logged: a failed write
        /// does not revert the combo.
        /// </summary>
        private void comboBoxLaserAutoCtrl_SelectedIndexChanged(object sender, EventArgs e)
        {
            if ((!string.IsNullOrEmpty(this.comboBoxLaserAutoCtrl.SelectedItem.ToString().Trim()) && this.Enabled))
            {
                string str = this.comboBoxLaserAutoCtrl.SelectedItem.ToString().Trim();
                bool flag = int.Parse(str.Substring(0, str.IndexOf(':'))) != 0;
                bool flag2 = PMLoader.writeBoolProperty(0x20010145, flag);
                Logs.WriteLogs("INFO", string.Format("Write laser auto control value = {0}, ret = {1}", flag, flag2));
            }
        }
        /// <summary>
        /// One selection drives four boolean properties with the same value, each written and
        /// logged separately. A failure in one write does not stop the others. It then enables or
        /// disables the max-files box to match.
        /// </summary>
        private void comboBoxSavePicMode_SelectedIndexChanged(object sender, EventArgs e)
        {
            if ((!string.IsNullOrEmpty(this.comboBoxSavePicMode.SelectedItem.ToString().Trim()) && this.Enabled))
            {
                string str = this.comboBoxSavePicMode.SelectedItem.ToString().Trim();
                bool flag = int.Parse(str.Substring(0, str.IndexOf(':'))) != 0;
                bool flag2 = PMLoader.writeBoolProperty(0x30001030, flag);
                Logs.WriteLogs("INFO", string.Format("Write agc record depth value = {0}, ret = {1}", flag, flag2));
                flag2 = PMLoader.writeBoolProperty(0x30001031, flag);
                Logs.WriteLogs("INFO", string.Format("Write agc record color value = {0}, ret = {1}", flag, flag2));
                flag2 = PMLoader.writeBoolProperty(0x30040200, flag);
                Logs.WriteLogs("INFO", string.Format("Write pm record depth value = {0}, ret = {1}", flag, flag2));
                flag2 = PMLoader.writeBoolProperty(0x30040202, flag);
                Logs.WriteLogs("INFO", string.Format("Write pm record color value = {0}, ret = {1}", flag, flag2));
                this.textBoxSaveMaxFilesCount.Enabled = flag;
            }
        }

        /// <summary>
        /// Writes the auto-thin flag, then enables or disables the three controls that depend on
        /// it, keeping them consistent with what Load sets.
        /// </summary>
        private void comboBoxAutoCheckThin_SelectedIndexChanged(object sender, EventArgs e)
        {
            if ((!string.IsNullOrEmpty(this.comboBoxAutoCheckThin.SelectedItem.ToString().Trim()) && this.Enabled))
            {
                string str = this.comboBoxAutoCheckThin.SelectedItem.ToString().Trim();
                bool flag = int.Parse(str.Substring(0, str.IndexOf(':'))) != 0;
                bool flag2 = PMLoader.writeBoolProperty(0x30040121, flag);
                Logs.WriteLogs("INFO", string.Format("Write auto check thin value = {0}, ret = {1}", flag, flag2));
                this.textBoxThinThreshhold.Enabled = flag;
                this.textBoxBgColorDiff.Enabled = flag;
                this.checkBoxForceThin.Enabled = flag;
            }
        }
        /// <summary>
        /// TextChanged fires on every keystroke, so a partly typed number is validated and written
        /// as it grows. Typing "80" first writes 8, then 80. Values outside 0 to 100 inclusive are
        /// logged and not written.
        /// </summary>
        private void textBoxLaserPower_TextChanged(object sender, EventArgs e)
        {
            if (!(string.IsNullOrEmpty(this.textBoxLaserPower.Text.Trim()) || !this.Enabled))
            {
                try
                {
                    // A non-numeric entry such as "-" or "abc" makes int.Parse throw. The catch
                    // below logs the message, and nothing is written.
                    int num2 = int.Parse(this.textBoxLaserPower.Text.Trim());
                    if ((num2 > 100) || (num2 < 0))
                    {
                        Logs.WriteLogs("INFO", string.Format("laser power valid range= [1, 100], but {0} is out", num2));
                    }
                    else
                    {
                        bool flag = PMLoader.writeInt32Property(0x2001010A, num2);
                        Logs.WriteLogs("INFO", string.Format("Write laser power value = {0}, result = {1}", num2, flag));
                    }
                }
                catch (Exception exception)
                {
                    Logs.WriteLogs("INFO", "Write laser power Exception occurs: " + exception.Message.Trim());
                }
            }
        }

        /// <summary>
        /// Accepts 1 to 0x440 (1088) inclusive. Typing "1100" writes 1, 11 and 110 along the way,
        /// then logs 1100 as out of range and does not write it, so 110 is the last value sent.
        /// </summary>
        private void textBoxRGBExposureTime_TextChanged(object sender, EventArgs e)
        {
            if (!(string.IsNullOrEmpty(this.textBoxRGBExposureTime.Text.Trim()) || !this.Enabled))
            {
                try
                {
                    int num2 = int.Parse(this.textBoxRGBExposureTime.Text.Trim());
                    if ((num2 > 0x440) || (num2 < 1))
                    {
                        Logs.WriteLogs("INFO", string.Format("RGB exposure time valid range= [1, 1088], but {0} is out", num2));
                    }
                    else
                    {
                        bool flag = PMLoader.writeInt32Property(0x2001013C, num2);
                        Logs.WriteLogs("INFO", string.Format("Write RGB exposure time value = {0}, result = {1}", num2, flag));
                    }
                }
                catch (Exception exception)
                {
                    Logs.WriteLogs("INFO", "Write RGB exposure time Exception occurs: " + exception.Message.Trim());
                }
            }
        }

        /// <summary>
        /// The accepted count, from 1 to 5, is written to two properties in turn. Load reads back
        /// only the first of them.
        /// </summary>
        private void textBoxNFramesFusion_TextChanged(object sender, EventArgs e)
        {
            if (!(string.IsNullOrEmpty(this.textBoxNFramesFusion.Text.Trim()) || !this.Enabled))
            {
                try
                {
                    int num2 = int.Parse(this.textBoxNFramesFusion.Text.Trim());
                    if ((num2 > 5) || (num2 < 1))
                    {
                        Logs.WriteLogs("INFO", string.Format("fusion nframes valid range= [1, 5], but {0} is out", num2));
                    }
                    else
                    {
                        bool flag = PMLoader.writeInt32Property(0x2001014E, num2);
                        Logs.WriteLogs("INFO", string.Format("Write nframes fusion value = {0}, result = {1}", num2, flag));
                        // The second write runs even if the first returned false. Both results go
                        // to the log.
                        flag = PMLoader.writeInt32Property(0x20010109, num2);
                        Logs.WriteLogs("INFO", string.Format("Write frames per trigger value = {0}, result = {1}", num2, flag));
                    }
                }
                catch (Exception exception)
                {
                    Logs.WriteLogs("INFO", "Write nframes fusion Exception occurs: " + exception.Message.Trim());
                }
            }
        }
        /// <summary>
        /// Accepts 1 to 0x186a0 (100000). While saving is off, the box is disabled, so the user
        /// cannot type here.
        /// </summary>
        private void textBoxSaveMaxFilesCount_TextChanged(object sender, EventArgs e)
        {
            if (!(string.IsNullOrEmpty(this.textBoxSaveMaxFilesCount.Text.Trim()) || !this.Enabled))
            {
                try
                {
                    int num2 = int.Parse(this.textBoxSaveMaxFilesCount.Text.Trim());
                    if ((num2 > 0x186a0) || (num2 < 1))
                    {
                        Logs.WriteLogs("INFO", string.Format("max record count valid range= [1, 100000], but {0} is out", num2));
                    }
                    else
                    {
                        bool flag = PMLoader.writeInt32Property(0x30000109, num2);
                        Logs.WriteLogs("INFO", string.Format("Write max record count value = {0}, result = {1}", num2, flag));
                    }
                }
                catch (Exception exception)
                {
                    Logs.WriteLogs("INFO", "Write max record count Exception occurs: " + exception.Message.Trim());
                }
            }
        }

        /// <summary>
        /// Accepts 1 to 5 inclusive and writes it as an Int32 to the property Load reads into this
        /// box.
        /// </summary>
        private void textBoxBgCount_TextChanged(object sender, EventArgs e)
        {
            if (!(string.IsNullOrEmpty(this.textBoxBgCount.Text.Trim()) || !this.Enabled))
            {
                try
                {
                    int num2 = int.Parse(this.textBoxBgCount.Text.Trim());
                    if ((num2 > 5) || (num2 < 1))
                    {
                        Logs.WriteLogs("INFO", string.Format("max bg count valid range= [1, 5], but {0} is out", num2));
                    }
                    else
                    {
                        bool flag = PMLoader.writeInt32Property(0x30040102, num2);
                        Logs.WriteLogs("INFO", string.Format("Write max bg count value = {0}, result = {1}", num2, flag));
                    }
                }
                catch (Exception exception)
                {
                    Logs.WriteLogs("INFO", "Write max bg count Exception occurs: " + exception.Message.Trim());
                }
            }
        }

        /// <summary>
        /// One validated value goes to two properties, 0x2001013A and 0x2001013B. Load fills the
        /// box from the first only. Both writes use the same log text, so the two entries differ
        /// only by their order.
        /// </summary>
        private void textBoxIRExposureTime_TextChanged(object sender, EventArgs e)
        {
            if (!(string.IsNullOrEmpty(this.textBoxIRExposureTime.Text.Trim()) || !this.Enabled))
            {
                try
                {
                    int num2 = int.Parse(this.textBoxIRExposureTime.Text.Trim());
                    if ((num2 > 0x440) || (num2 < 1))
                    {
                        Logs.WriteLogs("INFO", string.Format("IR exposure time valid range= [1, 1088], but {0} is out", num2));
                    }
                    else
                    {
                        bool flag = PMLoader.writeInt32Property(0x2001013A, num2);
                        Logs.WriteLogs("INFO", string.Format("Write IR exposure time value = {0}, result = {1}", num2, flag));
                        flag = PMLoader.writeInt32Property(0x2001013B, num2);
                        Logs.WriteLogs("INFO", string.Format("Write IR exposure time value = {0}, result = {1}", num2, flag));
                    }
                }
                catch (Exception exception)
                {
                    Logs.WriteLogs("INFO", "Write IR exposure time Exception occurs: " + exception.Message.Trim());
                }
            }
        }

        /// <summary>
        /// Accepts 7 to 0x3e8 (1000) inclusive. Typing "20" logs 2 as out of range and then writes
        /// 20. A number of more than ten digits overflows int.Parse and ends up in the catch.
        /// </summary>
        private void textBoxLeastHeight_TextChanged(object sender, EventArgs e)
        {
            if (!(string.IsNullOrEmpty(this.textBoxLeastHeight.Text.Trim()) || !this.Enabled))
            {
                try
                {
                    int num2 = int.Parse(this.textBoxLeastHeight.Text.Trim());
                    if ((num2 > 0x3e8) || (num2 < 7))
                    {
                        Logs.WriteLogs("INFO", string.Format("least height valid range= [7, 1000], but {0} is out", num2));
                    }
                    else
                    {
                        bool flag = PMLoader.writeInt32Property(0x30040105, num2);
                        Logs.WriteLogs("INFO", string.Format("Write pm least height value = {0}, result = {1}", num2, flag));
                    }
                }
                catch (Exception exception)
                {
                    Logs.WriteLogs("INFO", "Write pm least height Exception occurs: " + exception.Message.Trim());
                }
            }
        }

        /// <summary>
        /// Same range of 7 to 1000 as the least-height box, written to its own property. It is
        /// editable only while auto thin detection is on.
        /// </summary>
        private void textBoxThinThreshhold_TextChanged(object sender, EventArgs e)
        {
            if (!(string.IsNullOrEmpty(this.textBoxThinThreshhold.Text.Trim()) || !this.Enabled))
            {
                try
                {
                    int num2 = int.Parse(this.textBoxThinThreshhold.Text.Trim());
                    if ((num2 > 0x3e8) || (num2 < 7))
                    {
                        Logs.WriteLogs("INFO", string.Format("thin threshold valid range= [7, 1000], but {0} is out", num2));
                    }
                    else
                    {
                        bool flag = PMLoader.writeInt32Property(0x30040120, num2);
                        Logs.WriteLogs("INFO", string.Format("Write pm thin threshold value = {0}, result = {1}", num2, flag));
                    }
                }
                catch (Exception exception)
                {
                    Logs.WriteLogs("INFO", "Write pm thin threshold Exception occurs: " + exception.Message.Trim());
                }
            }
        }
        /// <summary>
        /// Translates the chosen mode into three boolean writes, always in the same order. The
        /// results are logged only, so a partial failure can leave the flags in a combination that
        /// Load maps back to a different mode.
        /// </summary>
        private void comboBoxAlgorithmMode_SelectedIndexChanged(object sender, EventArgs e)
        {
            if ((!string.IsNullOrEmpty(this.comboBoxAlgorithmMode.SelectedItem.ToString().Trim()) && this.Enabled))
            {
                string str = this.comboBoxAlgorithmMode.SelectedItem.ToString().Trim();
                // Switches on the item's numeric prefix, not on SelectedIndex. The four items are
                // prefixed 0 to 3 in order, so the two coincide, and a new item needs a matching
                // case.
                switch (int.Parse(str.Substring(0, str.IndexOf(':'))))
                {
                    // All three flags are false. Load maps this combination to index 0.
                    case 0:
                        {
                            bool flag = PMLoader.writeBoolProperty(0x3004011B, false);
                            Logs.WriteLogs("INFO", string.Format("Write pm never box value = {0}, ret = {1}", false, flag));
                            flag = PMLoader.writeBoolProperty(0x30040123, false);
                            Logs.WriteLogs("INFO", string.Format("Write pm always box value = {0}, ret = {1}", false, flag));
                            flag = PMLoader.writeBoolProperty(0x3004011A, false);
                            Logs.WriteLogs("INFO", string.Format("Write pm unblank irregular value = {0}, ret = {1}", false, flag));
                            break;
                        }
                    // Only the 0x30040123 flag is set. Load checks this flag first, so it shows
                    // index 1.
                    case 1:
                        {
                            bool flag = PMLoader.writeBoolProperty(0x3004011B, false);
                            Logs.WriteLogs("INFO", string.Format("Write pm never box value = {0}, ret = {1}", false, flag));
                            flag = PMLoader.writeBoolProperty(0x30040123, true);
                            Logs.WriteLogs("INFO", string.Format("Write pm always box value = {0}, ret = {1}", true, flag));
                            flag = PMLoader.writeBoolProperty(0x3004011A, false);
                            Logs.WriteLogs("INFO", string.Format("Write pm unblank irregular value = {0}, ret = {1}", false, flag));
                            break;
                        }
                    // Only the 0x3004011B flag is set. Load maps this to index 2, because the
                    // third flag is clear.
                    case 2:
                        {
                            bool flag = PMLoader.writeBoolProperty(0x3004011B, true);
                            Logs.WriteLogs("INFO", string.Format("Write pm never box value = {0}, ret = {1}", true, flag));
                            flag = PMLoader.writeBoolProperty(0x30040123, false);
                            Logs.WriteLogs("INFO", string.Format("Write pm always box value = {0}, ret = {1}", false, flag));
                            flag = PMLoader.writeBoolProperty(0x3004011A, false);
                            Logs.WriteLogs("INFO", string.Format("Write pm unblank irregular value = {0}, ret = {1}", false, flag));
                            break;
                        }
                    // The 0x3004011B and 0x3004011A flags are set. Load maps this to index 3.
                    case 3:
                        {
                            bool flag = PMLoader.writeBoolProperty(0x3004011B, true);
                            Logs.WriteLogs("INFO", string.Format("Write pm never box value = {0}, ret = {1}", true, flag));
                            flag = PMLoader.writeBoolProperty(0x30040123, false);
                            Logs.WriteLogs("INFO", string.Format("Write pm always box value = {0}, ret = {1}", false, flag));
                            flag = PMLoader.writeBoolProperty(0x3004011A, true);
                            Logs.WriteLogs("INFO", string.Format("Write pm unblank irregular value = {0}, ret = {1}", true, flag));
                            break;
                        }
                }
            }
        }

        /// <summary>
        /// Check boxes write their Checked state directly, with no parsing. The Enabled check alone
        /// prevents writes while Load sets the initial state.
        /// </summary>
        private void checkBoxOnlyInSecurityArea_CheckedChanged(object sender, EventArgs e)
        {
            if (this.Enabled)
            {
                bool flag = this.checkBoxOnlyInSecurityArea.Checked;
                bool flag2 = PMLoader.writeBoolProperty(0x30040117, flag);
                Logs.WriteLogs("INFO", string.Format("Write only safe rect value = {0}, ret = {1}", flag, flag2));
            }
        }

        private void checkBoxIncludeAllObjects_CheckedChanged(object sender, EventArgs e)
        {
            if (this.Enabled)
            {
                bool flag = this.checkBoxIncludeAllObjects.Checked;
                bool flag2 = PMLoader.writeBoolProperty(0x30040118, flag);
                Logs.WriteLogs("INFO", string.Format("Write measure total value = {0}, ret = {1}", flag, flag2));
            }
        }

        /// <summary>
        /// This box is enabled only while auto thin detection is on. A programmatic Checked change
        /// while it is disabled still reaches this handler and is written if the form is enabled.
        /// </summary>
        private void checkBoxForceThin_CheckedChanged(object sender, EventArgs e)
        {
            if (this.Enabled)
            {
                bool flag = this.checkBoxForceThin.Checked;
                bool flag2 = PMLoader.writeBoolProperty(0x3004011E, flag);
                Logs.WriteLogs("INFO", string.Format("Write thin force value = {0}, ret = {1}", flag, flag2));
            }
        }

        /// <summary>
        /// Writes the flag, then enables the cut-corner coefficient box only while the flag is set.
        /// </summary>
        private void checkBoxShrinkIrregular_CheckedChanged(object sender, EventArgs e)
        {
            if (this.Enabled)
            {
                bool flag = this.checkBoxShrinkIrregular.Checked;
                bool flag2 = PMLoader.writeBoolProperty(0x30040131, flag);
                Logs.WriteLogs("INFO", string.Format("Write shrink irregular value = {0}, ret = {1}", flag, flag2));
                this.textBoxCutCornerCoef.Enabled = flag;
            }
        }

        /// <summary>
        /// Accepts 10 to 100 inclusive. Typing "50" first writes nothing, because 5 is below 10,
        /// and then writes 50.
        /// </summary>
        private void textBoxBgColorDiff_TextChanged(object sender, EventArgs e)
        {
            if (!(string.IsNullOrEmpty(this.textBoxBgColorDiff.Text.Trim()) || !this.Enabled))
            {
                try
                {
                    int num2 = int.Parse(this.textBoxBgColorDiff.Text.Trim());
                    if ((num2 > 100) || (num2 < 10))
                    {
                        Logs.WriteLogs("INFO", string.Format("least height valid range= [10, 100], but {0} is out", num2));
                    }
                    else
                    {
                        bool flag = PMLoader.writeInt32Property(0x30040133, num2);
                        Logs.WriteLogs("INFO", string.Format("Write pm bgcolor diff value = {0}, result = {1}", num2, flag));
                    }
                }
                catch (Exception exception)
                {
                    Logs.WriteLogs("INFO", "Write pm bgcolor diff Exception occurs: " + exception.Message.Trim());
                }
            }
        }
        /// <summary>
        /// Parses a float and accepts 0 to 1.0 inclusive, so 0.5 is written and 1.5 is logged and
        /// skipped. Parsing follows the current culture, so the decimal separator must match the
        /// one Load displayed.
        /// </summary>
        private void textBoxCutCornerCoef_TextChanged(object sender, EventArgs e)
        {
            if (!(string.IsNullOrEmpty(this.textBoxCutCornerCoef.Text.Trim()) || !this.Enabled))
            {
                try
                {
                    float num2 = float.Parse(this.textBoxCutCornerCoef.Text.Trim());
                    // num2 is promoted to double for the comparison with 1.0. The single-precision
                    // value 1 still passes as exactly 1.0.
                    if ((num2 > 1.0) || (num2 < 0f))
                    {
                        Logs.WriteLogs("INFO", string.Format("least height valid range= [0, 1.0], but {0} is out", num2));
                    }
                    else
                    {
                        bool flag = PMLoader.writeFloatProperty(0x3004010A, num2);
                        Logs.WriteLogs("INFO", string.Format("Write pm edge cut coef value = {0}, result = {1}", num2, flag));
                    }
                }
                catch (Exception exception)
                {
                    Logs.WriteLogs("INFO", "Write pm edge cut coef Exception occurs: " + exception.Message.Trim());
                }
            }
        }

        /// <summary>
        /// Shared by the X, Y and Z boxes of the first row. Any edit sends all three values
        /// together, so the write is skipped until none of the boxes is empty.
        /// </summary>
        private void textBoxBoxModX_TextChanged(object sender, EventArgs e)
        {
            if (((!string.IsNullOrEmpty(this.textBoxBoxModX.Text.Trim()) && !string.IsNullOrEmpty(this.textBoxBoxModY.Text.Trim())) && (!string.IsNullOrEmpty(this.textBoxBoxModZ.Text.Trim()) && this.Enabled)))
            {
                try
                {
                    float num2 = float.Parse(this.textBoxBoxModX.Text.Trim());
                    float num3 = float.Parse(this.textBoxBoxModY.Text.Trim());
                    float num4 = float.Parse(this.textBoxBoxModZ.Text.Trim());
                    // If any box holds text that float.Parse rejects, the exception is raised
                    // before the structure is built. Nothing is written, and the catch logs the
                    // message.
                    FixedSizeComp comp = new FixedSizeComp {
                        xDirection = num2,
                        yDirection = num3,
                        zDirection = num4
                    };
                    // The structure is written as a whole, so changing one axis also resends the
                    // current text of the other two.
                    bool flag = PMLoader.writeFixedSizeComp(0x30040126, comp);
                    Logs.WriteLogs("INFO", string.Format("Write pm box size compensation value = {0}, {1}, {2}, result = {3}", new object[] { comp.xDirection, comp.yDirection, comp.zDirection, flag }));
                }
                catch (Exception exception)
                {
                    Logs.WriteLogs("INFO", "Write pm box size compensation Exception occurs: " + exception.Message.Trim());
                }
            }
        }

        /// <summary>
        /// Same as the first row, but for the NonBox X, Y and Z boxes and the 0x30040127 property.
        /// All three must be non-empty and parse as floats before anything is written.
        /// </summary>
        private void textBoxNonBoxModX_TextChanged(object sender, EventArgs e)
        {
            if (((!string.IsNullOrEmpty(this.textBoxNonBoxModX.Text.Trim()) && !string.IsNullOrEmpty(this.textBoxNonBoxModY.Text.Trim())) && (!string.IsNullOrEmpty(this.textBoxNonBoxModZ.Text.Trim()) && this.Enabled)))
            {
                try
                {
                    float num2 = float.Parse(this.textBoxNonBoxModX.Text.Trim());
                    float num3 = float.Parse(this.textBoxNonBoxModY.Text.Trim());
                    float num4 = float.Parse(this.textBoxNonBoxModZ.Text.Trim());
                    FixedSizeComp comp = new FixedSizeComp {
                        xDirection = num2,
                        yDirection = num3,
                        zDirection = num4
                    };
                    bool flag = PMLoader.writeFixedSizeComp(0x30040127, comp);
                    Logs.WriteLogs("INFO", string.Format("Write pm nonbox size compensation value = {0}, {1}, {2}, result = {3}", new object[] { comp.xDirection, comp.yDirection, comp.zDirection, flag }));
                }
                catch (Exception exception)
                {
                    Logs.WriteLogs("INFO", "Write pm nonbox size compensation Exception occurs: " + exception.Message.Trim());
                }
            }
        }
        /// <summary>
        /// Releases the designer container when disposing is true and the container exists, then
        /// lets the base Form dispose the controls it owns.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (this.components != null))
            {
                this.components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Creates every control, sets the fixed on/off and mode item lists, places the controls
        /// into six top-level group boxes and one nested group box, and attaches the event
        /// handlers. The Box and NonBox X, Y and Z boxes each route to one shared handler per row.
        /// The Load event is attached last, after all controls exist. Layout is suspended during
        /// the build and resumed at the end.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(FrmSetting));
            this.label1 = new System.Windows.Forms.Label();
            this.comboBoxWorkMode = new System.Windows.Forms.ComboBox();
            this.comboBoxTriggerMode = new System.Windows.Forms.ComboBox();
            this.label2 = new System.Windows.Forms.Label();
            this.comboBoxRGBAutoExposure = new System.Windows.Forms.ComboBox();
            this.label3 = new System.Windows.Forms.Label();
            this.comboBoxRGBAutoAWB = new System.Windows.Forms.ComboBox();
            this.label4 = new System.Windows.Forms.Label();
            this.comboBoxEnhanceFilter = new System.Windows.Forms.ComboBox();
            this.label5 = new System.Windows.Forms.Label();
            this.comboBoxSpeckleFilter = new System.Windows.Forms.ComboBox();
            this.label6 = new System.Windows.Forms.Label();
            this.comboBoxRGBRegisterd = new System.Windows.Forms.ComboBox();
            this.label7 = new System.Windows.Forms.Label();
            this.groupBox1 = new System.Windows.Forms.GroupBox();
            this.label18 = new System.Windows.Forms.Label();
            this.label14 = new System.Windows.Forms.Label();
            this.textBoxBgCount = new System.Windows.Forms.TextBox();
            this.label19 = new System.Windows.Forms.Label();
            this.label12 = new System.Windows.Forms.Label();
            this.textBoxNFramesFusion = new System.Windows.Forms.TextBox();
            this.label15 = new System.Windows.Forms.Label();
            this.groupBox2 = new System.Windows.Forms.GroupBox();
            this.label10 = new System.Windows.Forms.Label();
            this.textBoxRGBExposureTime = new System.Windows.Forms.TextBox();
            this.label11 = new System.Windows.Forms.Label();
            this.groupBox4 = new System.Windows.Forms.GroupBox();
            this.label17 = new System.Windows.Forms.Label();
            this.textBoxSaveMaxFilesCount = new System.Windows.Forms.TextBox();
            this.label16 = new System.Windows.Forms.Label();
            this.comboBoxSavePicMode = new System.Windows.Forms.ComboBox();
            this.groupBox3 = new System.Windows.Forms.GroupBox();
            this.label20 = new System.Windows.Forms.Label();
            this.textBoxIRExposureTime = new System.Windows.Forms.TextBox();
            this.label21 = new System.Windows.Forms.Label();
            this.groupBox5 = new System.Windows.Forms.GroupBox();
            this.comboBoxLaserAutoCtrl = new System.Windows.Forms.ComboBox();
            this.label13 = new System.Windows.Forms.Label();
            this.label9 = new System.Windows.Forms.Label();
            this.textBoxLaserPower = new System.Windows.Forms.TextBox();
            this.label8 = new System.Windows.Forms.Label();
            this.groupBox6 = new System.Windows.Forms.GroupBox();
            this.groupBox7 = new System.Windows.Forms.GroupBox();
            this.label32 = new System.Windows.Forms.Label();
            this.textBoxNonBoxModZ = new System.Windows.Forms.TextBox();
            this.textBoxNonBoxModY = new System.Windows.Forms.TextBox();
            this.textBoxNonBoxModX = new System.Windows.Forms.TextBox();
            this.label30 = new System.Windows.Forms.Label();
            this.textBoxBoxModZ = new System.Windows.Forms.TextBox();
            this.textBoxBoxModY = new System.Windows.Forms.TextBox();
            this.textBoxBoxModX = new System.Windows.Forms.TextBox();
            this.label31 = new System.Windows.Forms.Label();
            this.textBoxCutCornerCoef = new System.Windows.Forms.TextBox();
            this.label29 = new System.Windows.Forms.Label();
            this.textBoxBgColorDiff = new System.Windows.Forms.TextBox();
            this.label28 = new System.Windows.Forms.Label();
            this.checkBoxShrinkIrregular = new System.Windows.Forms.CheckBox();
            this.checkBoxForceThin = new System.Windows.Forms.CheckBox();
            this.checkBoxIncludeAllObjects = new System.Windows.Forms.CheckBox();
            this.checkBoxOnlyInSecurityArea = new System.Windows.Forms.CheckBox();
            this.comboBoxAlgorithmMode = new System.Windows.Forms.ComboBox();
            this.label27 = new System.Windows.Forms.Label();
            this.label26 = new System.Windows.Forms.Label();
            this.label25 = new System.Windows.Forms.Label();
            this.comboBoxAutoCheckThin = new System.Windows.Forms.ComboBox();
            this.label24 = new System.Windows.Forms.Label();
            this.textBoxThinThreshhold = new System.Windows.Forms.TextBox();
            this.label23 = new System.Windows.Forms.Label();
            this.textBoxLeastHeight = new System.Windows.Forms.TextBox();
            this.label22 = new System.Windows.Forms.Label();
            this.groupBox1.SuspendLayout();
            this.groupBox2.SuspendLayout();
            this.groupBox4.SuspendLayout();
            this.groupBox3.SuspendLayout();
            this.groupBox5.SuspendLayout();
            this.groupBox6.SuspendLayout();
            this.groupBox7.SuspendLayout();
            this.SuspendLayout();
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(16, 30);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(53, 12);
            this.label1.TabIndex = 0;
            this.label1.Text = "工作模式";
            // 
            // comboBoxWorkMode
            // 
            this.comboBoxWorkMode.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.comboBoxWorkMode.FormattingEnabled = true;
            this.comboBoxWorkMode.Items.AddRange(new object[] {
            "1:触发拍照模式",
            "2:视频流模式"});
            this.comboBoxWorkMode.Location = new System.Drawing.Point(105, 27);
            this.comboBoxWorkMode.Name = "comboBoxWorkMode";
            this.comboBoxWorkMode.Size = new System.Drawing.Size(121, 20);
            this.comboBoxWorkMode.TabIndex = 1;
            this.comboBoxWorkMode.SelectedIndexChanged += new System.EventHandler(this.comboBoxWorkMode_SelectedIndexChanged);
            // 
            // comboBoxTriggerMode
            // 
            this.comboBoxTriggerMode.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.comboBoxTriggerMode.FormattingEnabled = true;
            this.comboBoxTriggerMode.Items.AddRange(new object[] {
            "0:连续模式",
            "1:触发模式"});
            this.comboBoxTriggerMode.Location = new System.Drawing.Point(105, 53);
            this.comboBoxTriggerMode.Name = "comboBoxTriggerMode";
            this.comboBoxTriggerMode.Size = new System.Drawing.Size(121, 20);
            this.comboBoxTriggerMode.TabIndex = 3;
            this.comboBoxTriggerMode.SelectedIndexChanged += new System.EventHandler(this.comboBoxTriggerMode_SelectedIndexChanged);
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Location = new System.Drawing.Point(16, 56);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(53, 12);
            this.label2.TabIndex = 2;
            this.label2.Text = "触发模式";
            // 
            // comboBoxRGBAutoExposure
            // 
            this.comboBoxRGBAutoExposure.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.comboBoxRGBAutoExposure.FormattingEnabled = true;
            this.comboBoxRGBAutoExposure.Items.AddRange(new object[] {
            "0:关",
            "1:开"});
            this.comboBoxRGBAutoExposure.Location = new System.Drawing.Point(116, 20);
            this.comboBoxRGBAutoExposure.Name = "comboBoxRGBAutoExposure";
            this.comboBoxRGBAutoExposure.Size = new System.Drawing.Size(100, 20);
            this.comboBoxRGBAutoExposure.TabIndex = 5;
            this.comboBoxRGBAutoExposure.SelectedIndexChanged += new System.EventHandler(this.comboBoxRGBAutoExposure_SelectedIndexChanged);
            // 
            // label3
            // 
            this.label3.AutoSize = true;
            this.label3.Location = new System.Drawing.Point(13, 23);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(71, 12);
            this.label3.TabIndex = 4;
            this.label3.Text = "RGB自动曝光";
            // 
            // comboBoxRGBAutoAWB
            // 
            this.comboBoxRGBAutoAWB.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.comboBoxRGBAutoAWB.FormattingEnabled = true;
            this.comboBoxRGBAutoAWB.Items.AddRange(new object[] {
            "0:关",
            "1:开"});
            this.comboBoxRGBAutoAWB.Location = new System.Drawing.Point(116, 46);
            this.comboBoxRGBAutoAWB.Name = "comboBoxRGBAutoAWB";
            this.comboBoxRGBAutoAWB.Size = new System.Drawing.Size(100, 20);
            this.comboBoxRGBAutoAWB.TabIndex = 7;
            this.comboBoxRGBAutoAWB.SelectedIndexChanged += new System.EventHandler(this.comboBoxRGBAutoAWB_SelectedIndexChanged);
            // 
            // label4
            // 
            this.label4.AutoSize = true;
            this.label4.Location = new System.Drawing.Point(13, 52);
            this.label4.Name = "label4";
            this.label4.Size = new System.Drawing.Size(83, 12);
            this.label4.TabIndex = 6;
            this.label4.Text = "RGB自动白平衡";
            // 
            // comboBoxEnhanceFilter
            // 
            this.comboBoxEnhanceFilter.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.comboBoxEnhanceFilter.FormattingEnabled = true;
            this.comboBoxEnhanceFilter.Items.AddRange(new object[] {
            "0:关",
            "1:开"});
            this.comboBoxEnhanceFilter.Location = new System.Drawing.Point(105, 30);
            this.comboBoxEnhanceFilter.Name = "comboBoxEnhanceFilter";
            this.comboBoxEnhanceFilter.Size = new System.Drawing.Size(121, 20);
            this.comboBoxEnhanceFilter.TabIndex = 9;
            this.comboBoxEnhanceFilter.SelectedIndexChanged += new System.EventHandler(this.comboBoxEnhanceFilter_SelectedIndexChanged);
            // 
            // label5
            // 
            this.label5.AutoSize = true;
            this.label5.Location = new System.Drawing.Point(16, 33);
            this.label5.Name = "label5";
            this.label5.Size = new System.Drawing.Size(65, 12);
            this.label5.TabIndex = 8;
            this.label5.Text = "增强型滤波";
            // 
            // comboBoxSpeckleFilter
            // 
            this.comboBoxSpeckleFilter.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.comboBoxSpeckleFilter.FormattingEnabled = true;
            this.comboBoxSpeckleFilter.Items.AddRange(new object[] {
            "0:关",
            "1:开"});
            this.comboBoxSpeckleFilter.Location = new System.Drawing.Point(105, 59);
            this.comboBoxSpeckleFilter.Name = "comboBoxSpeckleFilter";
            this.comboBoxSpeckleFilter.Size = new System.Drawing.Size(121, 20);
            this.comboBoxSpeckleFilter.TabIndex = 11;
            this.comboBoxSpeckleFilter.SelectedIndexChanged += new System.EventHandler(this.comboBoxSpeckleFilter_SelectedIndexChanged);
            // 
            // label6
            // 
            this.label6.AutoSize = true;
            this.label6.Location = new System.Drawing.Point(16, 62);
            this.label6.Name = "label6";
            this.label6.Size = new System.Drawing.Size(53, 12);
            this.label6.TabIndex = 10;
            this.label6.Text = "星噪过滤";
            // 
            // comboBoxRGBRegisterd
            // 
            this.comboBoxRGBRegisterd.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.comboBoxRGBRegisterd.FormattingEnabled = true;
            this.comboBoxRGBRegisterd.Items.AddRange(new object[] {
            "0:不对齐",
            "1:对齐"});
            this.comboBoxRGBRegisterd.Location = new System.Drawing.Point(105, 79);
            this.comboBoxRGBRegisterd.Name = "comboBoxRGBRegisterd";
            this.comboBoxRGBRegisterd.Size = new System.Drawing.Size(121, 20);
            this.comboBoxRGBRegisterd.TabIndex = 13;
            this.comboBoxRGBRegisterd.SelectedIndexChanged += new System.EventHandler(this.comboBoxRGBRegisterd_SelectedIndexChanged);
            // 
            // label7
            // 
            this.label7.AutoSize = true;
            this.label7.Location = new System.Drawing.Point(16, 82);
            this.label7.Name = "label7";
            this.label7.Size = new System.Drawing.Size(77, 12);
            this.label7.TabIndex = 12;
            this.label7.Text = "RGBD对齐模式";
            // 
            // groupBox1
            // 
            this.groupBox1.Controls.Add(this.label18);
            this.groupBox1.Controls.Add(this.label14);
            this.groupBox1.Controls.Add(this.textBoxBgCount);
            this.groupBox1.Controls.Add(this.label19);
            this.groupBox1.Controls.Add(this.label12);
            this.groupBox1.Controls.Add(this.textBoxNFramesFusion);
            this.groupBox1.Controls.Add(this.label15);
            this.groupBox1.Controls.Add(this.label5);
            this.groupBox1.Controls.Add(this.comboBoxEnhanceFilter);
            this.groupBox1.Controls.Add(this.label6);
            this.groupBox1.Controls.Add(this.comboBoxSpeckleFilter);
            this.groupBox1.Location = new System.Drawing.Point(28, 187);
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.Size = new System.Drawing.Size(304, 153);
            this.groupBox1.TabIndex = 14;
            this.groupBox1.TabStop = false;
            this.groupBox1.Text = "图像优化";
            // 
            // label18
            // 
            this.label18.AutoSize = true;
            this.label18.Location = new System.Drawing.Point(211, 118);
            this.label18.Name = "label18";
            this.label18.Size = new System.Drawing.Size(35, 12);
            this.label18.TabIndex = 25;
            this.label18.Text = "[1,5]";
            // 
            // label14
            // 
            this.label14.AutoSize = true;
            this.label14.Location = new System.Drawing.Point(211, 88);
            this.label14.Name = "label14";
            this.label14.Size = new System.Drawing.Size(35, 12);
            this.label14.TabIndex = 22;
            this.label14.Text = "[1,5]";
            // 
            // textBoxBgCount
            // 
            this.textBoxBgCount.Location = new System.Drawing.Point(105, 115);
            this.textBoxBgCount.Name = "textBoxBgCount";
            this.textBoxBgCount.Size = new System.Drawing.Size(100, 21);
            this.textBoxBgCount.TabIndex = 24;
            this.textBoxBgCount.TextChanged += new System.EventHandler(this.textBoxBgCount_TextChanged);
            // 
            // label19
            // 
            this.label19.AutoSize = true;
            this.label19.Location = new System.Drawing.Point(16, 118);
            this.label19.Name = "label19";
            this.label19.Size = new System.Drawing.Size(77, 12);
            this.label19.TabIndex = 23;
            this.label19.Text = "背景图片数量";
            // 
            // label12
            // 
            this.label12.AutoSize = true;
            this.label12.Location = new System.Drawing.Point(16, 113);
            this.label12.Name = "label12";
            this.label12.Size = new System.Drawing.Size(0, 12);
            this.label12.TabIndex = 20;
            // 
            // textBoxNFramesFusion
            // 
            this.textBoxNFramesFusion.Location = new System.Drawing.Point(105, 85);
            this.textBoxNFramesFusion.Name = "textBoxNFramesFusion";
            this.textBoxNFramesFusion.Size = new System.Drawing.Size(100, 21);
            this.textBoxNFramesFusion.TabIndex = 21;
            this.textBoxNFramesFusion.TextChanged += new System.EventHandler(this.textBoxNFramesFusion_TextChanged);
            // 
            // label15
            // 
            this.label15.AutoSize = true;
            this.label15.Location = new System.Drawing.Point(16, 88);
            this.label15.Name = "label15";
            this.label15.Size = new System.Drawing.Size(77, 12);
            this.label15.TabIndex = 20;
            this.label15.Text = "融合图片数量";
            // 
            // groupBox2
            // 
            this.groupBox2.Controls.Add(this.label10);
            this.groupBox2.Controls.Add(this.textBoxRGBExposureTime);
            this.groupBox2.Controls.Add(this.label3);
            this.groupBox2.Controls.Add(this.label11);
            this.groupBox2.Controls.Add(this.comboBoxRGBAutoExposure);
            this.groupBox2.Controls.Add(this.label4);
            this.groupBox2.Controls.Add(this.comboBoxRGBAutoAWB);
            this.groupBox2.Location = new System.Drawing.Point(357, 12);
            this.groupBox2.Name = "groupBox2";
            this.groupBox2.Size = new System.Drawing.Size(334, 104);
            this.groupBox2.TabIndex = 15;
            this.groupBox2.TabStop = false;
            this.groupBox2.Text = "RGB镜头调节";
            // 
            // label10
            // 
            this.label10.AutoSize = true;
            this.label10.Location = new System.Drawing.Point(222, 75);
            this.label10.Name = "label10";
            this.label10.Size = new System.Drawing.Size(53, 12);
            this.label10.TabIndex = 19;
            this.label10.Text = "[0,1088]";
            // 
            // textBoxRGBExposureTime
            // 
            this.textBoxRGBExposureTime.Location = new System.Drawing.Point(116, 72);
            this.textBoxRGBExposureTime.Name = "textBoxRGBExposureTime";
            this.textBoxRGBExposureTime.Size = new System.Drawing.Size(100, 21);
            this.textBoxRGBExposureTime.TabIndex = 18;
            this.textBoxRGBExposureTime.TextChanged += new System.EventHandler(this.textBoxRGBExposureTime_TextChanged);
            // 
            // label11
            // 
            this.label11.AutoSize = true;
            this.label11.Location = new System.Drawing.Point(13, 75);
            this.label11.Name = "label11";
            this.label11.Size = new System.Drawing.Size(71, 12);
            this.label11.TabIndex = 17;
            this.label11.Text = "RGB曝光时间";
            // 
            // groupBox4
            // 
            this.groupBox4.Controls.Add(this.label17);
            this.groupBox4.Controls.Add(this.textBoxSaveMaxFilesCount);
            this.groupBox4.Controls.Add(this.label16);
            this.groupBox4.Controls.Add(this.comboBoxSavePicMode);
            this.groupBox4.Controls.Add(this.label1);
            this.groupBox4.Controls.Add(this.comboBoxWorkMode);
            this.groupBox4.Controls.Add(this.label2);
            this.groupBox4.Controls.Add(this.comboBoxRGBRegisterd);
            this.groupBox4.Controls.Add(this.comboBoxTriggerMode);
            this.groupBox4.Controls.Add(this.label7);
            this.groupBox4.Location = new System.Drawing.Point(28, 12);
            this.groupBox4.Name = "groupBox4";
            this.groupBox4.Size = new System.Drawing.Size(304, 165);
            this.groupBox4.TabIndex = 17;
            this.groupBox4.TabStop = false;
            this.groupBox4.Text = "系统模式";
            // 
            // label17
            // 
            this.label17.AutoSize = true;
            this.label17.Location = new System.Drawing.Point(16, 134);
            this.label17.Name = "label17";
            this.label17.Size = new System.Drawing.Size(101, 12);
            this.label17.TabIndex = 21;
            this.label17.Text = "存盘最大文件数量";
            // 
            // textBoxSaveMaxFilesCount
            // 
            this.textBoxSaveMaxFilesCount.Location = new System.Drawing.Point(126, 131);
            this.textBoxSaveMaxFilesCount.Name = "textBoxSaveMaxFilesCount";
            this.textBoxSaveMaxFilesCount.Size = new System.Drawing.Size(100, 21);
            this.textBoxSaveMaxFilesCount.TabIndex = 22;
            this.textBoxSaveMaxFilesCount.TextChanged += new System.EventHandler(this.textBoxSaveMaxFilesCount_TextChanged);
            // 
            // label16
            // 
            this.label16.AutoSize = true;
            this.label16.Location = new System.Drawing.Point(16, 108);
            this.label16.Name = "label16";
            this.label16.Size = new System.Drawing.Size(53, 12);
            this.label16.TabIndex = 14;
            this.label16.Text = "存盘模式";
            // 
            // comboBoxSavePicMode
            // 
            this.comboBoxSavePicMode.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.comboBoxSavePicMode.FormattingEnabled = true;
            this.comboBoxSavePicMode.Items.AddRange(new object[] {
            "0:关",
            "1:开"});
            this.comboBoxSavePicMode.Location = new System.Drawing.Point(105, 105);
            this.comboBoxSavePicMode.Name = "comboBoxSavePicMode";
            this.comboBoxSavePicMode.Size = new System.Drawing.Size(121, 20);
            this.comboBoxSavePicMode.TabIndex = 15;
            this.comboBoxSavePicMode.SelectedIndexChanged += new System.EventHandler(this.comboBoxSavePicMode_SelectedIndexChanged);
            // 
            // groupBox3
            // 
            this.groupBox3.Controls.Add(this.label20);
            this.groupBox3.Controls.Add(this.textBoxIRExposureTime);
            this.groupBox3.Controls.Add(this.label21);
            this.groupBox3.Location = new System.Drawing.Point(30, 352);
            this.groupBox3.Name = "groupBox3";
            this.groupBox3.Size = new System.Drawing.Size(302, 53);
            this.groupBox3.TabIndex = 18;
            this.groupBox3.TabStop = false;
            this.groupBox3.Text = "Depth镜头调节";
            // 
            // label20
            // 
            this.label20.AutoSize = true;
            this.label20.Location = new System.Drawing.Point(222, 23);
            this.label20.Name = "label20";
            this.label20.Size = new System.Drawing.Size(53, 12);
            this.label20.TabIndex = 22;
            this.label20.Text = "[0,1088]";
            // 
            // textBoxIRExposureTime
            // 
            this.textBoxIRExposureTime.Location = new System.Drawing.Point(116, 20);
            this.textBoxIRExposureTime.Name = "textBoxIRExposureTime";
            this.textBoxIRExposureTime.Size = new System.Drawing.Size(100, 21);
            this.textBoxIRExposureTime.TabIndex = 21;
            this.textBoxIRExposureTime.TextChanged += new System.EventHandler(this.textBoxIRExposureTime_TextChanged);
            // 
            // label21
            // 
            this.label21.AutoSize = true;
            this.label21.Location = new System.Drawing.Point(13, 23);
            this.label21.Name = "label21";
            this.label21.Size = new System.Drawing.Size(65, 12);
            this.label21.TabIndex = 20;
            this.label21.Text = "IR曝光时间";
            // 
            // groupBox5
            // 
            this.groupBox5.Controls.Add(this.comboBoxLaserAutoCtrl);
            this.groupBox5.Controls.Add(this.label13);
            this.groupBox5.Controls.Add(this.label9);
            this.groupBox5.Controls.Add(this.textBoxLaserPower);
            this.groupBox5.Controls.Add(this.label8);
            this.groupBox5.Location = new System.Drawing.Point(28, 422);
            this.groupBox5.Name = "groupBox5";
            this.groupBox5.Size = new System.Drawing.Size(304, 100);
            this.groupBox5.TabIndex = 19;
            this.groupBox5.TabStop = false;
            this.groupBox5.Text = "激光调节";
            // 
            // comboBoxLaserAutoCtrl
            // 
            this.comboBoxLaserAutoCtrl.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.comboBoxLaserAutoCtrl.FormattingEnabled = true;
            this.comboBoxLaserAutoCtrl.Items.AddRange(new object[] {
            "0:关",
            "1:开"});
            this.comboBoxLaserAutoCtrl.Location = new System.Drawing.Point(118, 29);
            this.comboBoxLaserAutoCtrl.Name = "comboBoxLaserAutoCtrl";
            this.comboBoxLaserAutoCtrl.Size = new System.Drawing.Size(100, 20);
            this.comboBoxLaserAutoCtrl.TabIndex = 15;
            this.comboBoxLaserAutoCtrl.SelectedIndexChanged += new System.EventHandler(this.comboBoxLaserAutoCtrl_SelectedIndexChanged);
            // 
            // label13
            // 
            this.label13.AutoSize = true;
            this.label13.Location = new System.Drawing.Point(15, 32);
            this.label13.Name = "label13";
            this.label13.Size = new System.Drawing.Size(77, 12);
            this.label13.TabIndex = 14;
            this.label13.Text = "激光自动控制";
            // 
            // label9
            // 
            this.label9.AutoSize = true;
            this.label9.Location = new System.Drawing.Point(224, 58);
            this.label9.Name = "label9";
            this.label9.Size = new System.Drawing.Size(47, 12);
            this.label9.TabIndex = 19;
            this.label9.Text = "[0,100]";
            // 
            // textBoxLaserPower
            // 
            this.textBoxLaserPower.Location = new System.Drawing.Point(118, 55);
            this.textBoxLaserPower.Name = "textBoxLaserPower";
            this.textBoxLaserPower.Size = new System.Drawing.Size(100, 21);
            this.textBoxLaserPower.TabIndex = 18;
            this.textBoxLaserPower.TextChanged += new System.EventHandler(this.textBoxLaserPower_TextChanged);
            // 
            // label8
            // 
            this.label8.AutoSize = true;
            this.label8.Location = new System.Drawing.Point(15, 58);
            this.label8.Name = "label8";
            this.label8.Size = new System.Drawing.Size(53, 12);
            this.label8.TabIndex = 17;
            this.label8.Text = "激光亮度";
            // 
            // groupBox6
            // 
            this.groupBox6.Controls.Add(this.groupBox7);
            this.groupBox6.Controls.Add(this.label31);
            this.groupBox6.Controls.Add(this.textBoxCutCornerCoef);
            this.groupBox6.Controls.Add(this.label29);
            this.groupBox6.Controls.Add(this.textBoxBgColorDiff);
            this.groupBox6.Controls.Add(this.label28);
            this.groupBox6.Controls.Add(this.checkBoxShrinkIrregular);
            this.groupBox6.Controls.Add(this.checkBoxForceThin);
            this.groupBox6.Controls.Add(this.checkBoxIncludeAllObjects);
            this.groupBox6.Controls.Add(this.checkBoxOnlyInSecurityArea);
            this.groupBox6.Controls.Add(this.comboBoxAlgorithmMode);
            this.groupBox6.Controls.Add(this.label27);
            this.groupBox6.Controls.Add(this.label26);
            this.groupBox6.Controls.Add(this.label25);
            this.groupBox6.Controls.Add(this.comboBoxAutoCheckThin);
            this.groupBox6.Controls.Add(this.label24);
            this.groupBox6.Controls.Add(this.textBoxThinThreshhold);
            this.groupBox6.Controls.Add(this.label23);
            this.groupBox6.Controls.Add(this.textBoxLeastHeight);
            this.groupBox6.Controls.Add(this.label22);
            this.groupBox6.Location = new System.Drawing.Point(357, 122);
            this.groupBox6.Name = "groupBox6";
            this.groupBox6.Size = new System.Drawing.Size(334, 400);
            this.groupBox6.TabIndex = 20;
            this.groupBox6.TabStop = false;
            this.groupBox6.Text = "体积算法调节";
            // 
            // groupBox7
            // 
            this.groupBox7.Controls.Add(this.label32);
            this.groupBox7.Controls.Add(this.textBoxNonBoxModZ);
            this.groupBox7.Controls.Add(this.textBoxNonBoxModY);
            this.groupBox7.Controls.Add(this.textBoxNonBoxModX);
            this.groupBox7.Controls.Add(this.label30);
            this.groupBox7.Controls.Add(this.textBoxBoxModZ);
            this.groupBox7.Controls.Add(this.textBoxBoxModY);
            this.groupBox7.Controls.Add(this.textBoxBoxModX);
            this.groupBox7.Location = new System.Drawing.Point(15, 244);
            this.groupBox7.Name = "groupBox7";
            this.groupBox7.Size = new System.Drawing.Size(303, 140);
            this.groupBox7.TabIndex = 40;
            this.groupBox7.TabStop = false;
            this.groupBox7.Text = "测量误差修正（单位:mm）";
            // 
            // label32
            // 
            this.label32.AutoSize = true;
            this.label32.Location = new System.Drawing.Point(6, 59);
            this.label32.Name = "label32";
            this.label32.Size = new System.Drawing.Size(71, 12);
            this.label32.TabIndex = 44;
            this.label32.Text = "非箱子修正:";
            // 
            // textBoxNonBoxModZ
            // 
            this.textBoxNonBoxModZ.Location = new System.Drawing.Point(183, 56);
            this.textBoxNonBoxModZ.Name = "textBoxNonBoxModZ";
            this.textBoxNonBoxModZ.Size = new System.Drawing.Size(40, 21);
            this.textBoxNonBoxModZ.TabIndex = 47;
            this.textBoxNonBoxModZ.TextAlign = System.Windows.Forms.HorizontalAlignment.Center;
            this.textBoxNonBoxModZ.TextChanged += new System.EventHandler(this.textBoxNonBoxModX_TextChanged);
            // 
            // textBoxNonBoxModY
            // 
            this.textBoxNonBoxModY.Location = new System.Drawing.Point(137, 56);
            this.textBoxNonBoxModY.Name = "textBoxNonBoxModY";
            this.textBoxNonBoxModY.Size = new System.Drawing.Size(40, 21);
            this.textBoxNonBoxModY.TabIndex = 46;
            this.textBoxNonBoxModY.TextAlign = System.Windows.Forms.HorizontalAlignment.Center;
            this.textBoxNonBoxModY.TextChanged += new System.EventHandler(this.textBoxNonBoxModX_TextChanged);
            // 
            // textBoxNonBoxModX
            // 
            this.textBoxNonBoxModX.Location = new System.Drawing.Point(91, 56);
            this.textBoxNonBoxModX.Name = "textBoxNonBoxModX";
            this.textBoxNonBoxModX.Size = new System.Drawing.Size(40, 21);
            this.textBoxNonBoxModX.TabIndex = 45;
            this.textBoxNonBoxModX.TextAlign = System.Windows.Forms.HorizontalAlignment.Center;
            this.textBoxNonBoxModX.TextChanged += new System.EventHandler(this.textBoxNonBoxModX_TextChanged);
            // 
            // label30
            // 
            this.label30.AutoSize = true;
            this.label30.Location = new System.Drawing.Point(6, 32);
            this.label30.Name = "label30";
            this.label30.Size = new System.Drawing.Size(59, 12);
            this.label30.TabIndex = 41;
            this.label30.Text = "箱子修正:";
            // 
            // textBoxBoxModZ
            // 
            this.textBoxBoxModZ.Location = new System.Drawing.Point(183, 29);
            this.textBoxBoxModZ.Name = "textBoxBoxModZ";
            this.textBoxBoxModZ.Size = new System.Drawing.Size(40, 21);
            this.textBoxBoxModZ.TabIndex = 43;
            this.textBoxBoxModZ.TextAlign = System.Windows.Forms.HorizontalAlignment.Center;
            this.textBoxBoxModZ.TextChanged += new System.EventHandler(this.textBoxBoxModX_TextChanged);
            // 
            // textBoxBoxModY
            // 
            this.textBoxBoxModY.Location = new System.Drawing.Point(137, 29);
            this.textBoxBoxModY.Name = "textBoxBoxModY";
            this.textBoxBoxModY.Size = new System.Drawing.Size(40, 21);
            this.textBoxBoxModY.TabIndex = 42;
            this.textBoxBoxModY.TextAlign = System.Windows.Forms.HorizontalAlignment.Center;
            this.textBoxBoxModY.TextChanged += new System.EventHandler(this.textBoxBoxModX_TextChanged);
            // 
            // textBoxBoxModX
            // 
            this.textBoxBoxModX.Location = new System.Drawing.Point(91, 29);
            this.textBoxBoxModX.Name = "textBoxBoxModX";
            this.textBoxBoxModX.Size = new System.Drawing.Size(40, 21);
            this.textBoxBoxModX.TabIndex = 41;
            this.textBoxBoxModX.TextAlign = System.Windows.Forms.HorizontalAlignment.Center;
            this.textBoxBoxModX.TextChanged += new System.EventHandler(this.textBoxBoxModX_TextChanged);
            // 
            // label31
            // 
            this.label31.AutoSize = true;
            this.label31.Location = new System.Drawing.Point(169, 210);
            this.label31.Name = "label31";
            this.label31.Size = new System.Drawing.Size(47, 12);
            this.label31.TabIndex = 39;
            this.label31.Text = "[0,1.0]";
            // 
            // textBoxCutCornerCoef
            // 
            this.textBoxCutCornerCoef.Location = new System.Drawing.Point(123, 205);
            this.textBoxCutCornerCoef.Name = "textBoxCutCornerCoef";
            this.textBoxCutCornerCoef.Size = new System.Drawing.Size(40, 21);
            this.textBoxCutCornerCoef.TabIndex = 38;
            this.textBoxCutCornerCoef.TextAlign = System.Windows.Forms.HorizontalAlignment.Center;
            this.textBoxCutCornerCoef.TextChanged += new System.EventHandler(this.textBoxCutCornerCoef_TextChanged);
            // 
            // label29
            // 
            this.label29.AutoSize = true;
            this.label29.Location = new System.Drawing.Point(212, 112);
            this.label29.Name = "label29";
            this.label29.Size = new System.Drawing.Size(53, 12);
            this.label29.TabIndex = 20;
            this.label29.Text = "[10,100]";
            // 
            // textBoxBgColorDiff
            // 
            this.textBoxBgColorDiff.Location = new System.Drawing.Point(106, 106);
            this.textBoxBgColorDiff.Name = "textBoxBgColorDiff";
            this.textBoxBgColorDiff.Size = new System.Drawing.Size(100, 21);
            this.textBoxBgColorDiff.TabIndex = 24;
            this.textBoxBgColorDiff.TextChanged += new System.EventHandler(this.textBoxBgColorDiff_TextChanged);
            // 
            // label28
            // 
            this.label28.AutoSize = true;
            this.label28.Location = new System.Drawing.Point(13, 109);
            this.label28.Name = "label28";
            this.label28.Size = new System.Drawing.Size(77, 12);
            this.label28.TabIndex = 23;
            this.label28.Text = "背景色差阈值";
            // 
            // checkBoxShrinkIrregular
            // 
            this.checkBoxShrinkIrregular.AutoSize = true;
            this.checkBoxShrinkIrregular.Location = new System.Drawing.Point(15, 209);
            this.checkBoxShrinkIrregular.Name = "checkBoxShrinkIrregular";
            this.checkBoxShrinkIrregular.Size = new System.Drawing.Size(108, 16);
            this.checkBoxShrinkIrregular.TabIndex = 36;
            this.checkBoxShrinkIrregular.Text = "非规则物品去角";
            this.checkBoxShrinkIrregular.UseVisualStyleBackColor = true;
            this.checkBoxShrinkIrregular.CheckedChanged += new System.EventHandler(this.checkBoxShrinkIrregular_CheckedChanged);
            // 
            // checkBoxForceThin
            // 
            this.checkBoxForceThin.AutoSize = true;
            this.checkBoxForceThin.Location = new System.Drawing.Point(214, 52);
            this.checkBoxForceThin.Name = "checkBoxForceThin";
            this.checkBoxForceThin.Size = new System.Drawing.Size(48, 16);
            this.checkBoxForceThin.TabIndex = 35;
            this.checkBoxForceThin.Text = "强制";
            this.checkBoxForceThin.UseVisualStyleBackColor = true;
            this.checkBoxForceThin.CheckedChanged += new System.EventHandler(this.checkBoxForceThin_CheckedChanged);
            // 
            // checkBoxIncludeAllObjects
            // 
            this.checkBoxIncludeAllObjects.AutoSize = true;
            this.checkBoxIncludeAllObjects.Location = new System.Drawing.Point(15, 187);
            this.checkBoxIncludeAllObjects.Name = "checkBoxIncludeAllObjects";
            this.checkBoxIncludeAllObjects.Size = new System.Drawing.Size(96, 16);
            this.checkBoxIncludeAllObjects.TabIndex = 34;
            this.checkBoxIncludeAllObjects.Text = "计算所有物体";
            this.checkBoxIncludeAllObjects.UseVisualStyleBackColor = true;
            this.checkBoxIncludeAllObjects.CheckedChanged += new System.EventHandler(this.checkBoxIncludeAllObjects_CheckedChanged);
            // 
            // checkBoxOnlyInSecurityArea
            // 
            this.checkBoxOnlyInSecurityArea.AutoSize = true;
            this.checkBoxOnlyInSecurityArea.Location = new System.Drawing.Point(15, 165);
            this.checkBoxOnlyInSecurityArea.Name = "checkBoxOnlyInSecurityArea";
            this.checkBoxOnlyInSecurityArea.Size = new System.Drawing.Size(108, 16);
            this.checkBoxOnlyInSecurityArea.TabIndex = 33;
            this.checkBoxOnlyInSecurityArea.Text = "只计算安全区内";
            this.checkBoxOnlyInSecurityArea.UseVisualStyleBackColor = true;
            this.checkBoxOnlyInSecurityArea.CheckedChanged += new System.EventHandler(this.checkBoxOnlyInSecurityArea_CheckedChanged);
            // 
            // comboBoxAlgorithmMode
            // 
            this.comboBoxAlgorithmMode.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.comboBoxAlgorithmMode.FormattingEnabled = true;
            this.comboBoxAlgorithmMode.Items.AddRange(new object[] {
            "0:自动",
            "1:规则物品",
            "2:不规则物品",
            "3:填充模式"});
            this.comboBoxAlgorithmMode.Location = new System.Drawing.Point(106, 133);
            this.comboBoxAlgorithmMode.Name = "comboBoxAlgorithmMode";
            this.comboBoxAlgorithmMode.Size = new System.Drawing.Size(100, 20);
            this.comboBoxAlgorithmMode.TabIndex = 32;
            this.comboBoxAlgorithmMode.SelectedIndexChanged += new System.EventHandler(this.comboBoxAlgorithmMode_SelectedIndexChanged);
            // 
            // label27
            // 
            this.label27.AutoSize = true;
            this.label27.Location = new System.Drawing.Point(13, 136);
            this.label27.Name = "label27";
            this.label27.Size = new System.Drawing.Size(77, 12);
            this.label27.TabIndex = 31;
            this.label27.Text = "测量算法模式";
            // 
            // label26
            // 
            this.label26.AutoSize = true;
            this.label26.Location = new System.Drawing.Point(13, 53);
            this.label26.Name = "label26";
            this.label26.Size = new System.Drawing.Size(77, 12);
            this.label26.TabIndex = 23;
            this.label26.Text = "自动薄物检测";
            // 
            // label25
            // 
            this.label25.AutoSize = true;
            this.label25.Location = new System.Drawing.Point(212, 82);
            this.label25.Name = "label25";
            this.label25.Size = new System.Drawing.Size(71, 12);
            this.label25.TabIndex = 30;
            this.label25.Text = "mm [7,1000]";
            // 
            // comboBoxAutoCheckThin
            // 
            this.comboBoxAutoCheckThin.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.comboBoxAutoCheckThin.FormattingEnabled = true;
            this.comboBoxAutoCheckThin.Items.AddRange(new object[] {
            "0:关",
            "1:开"});
            this.comboBoxAutoCheckThin.Location = new System.Drawing.Point(106, 50);
            this.comboBoxAutoCheckThin.Name = "comboBoxAutoCheckThin";
            this.comboBoxAutoCheckThin.Size = new System.Drawing.Size(100, 20);
            this.comboBoxAutoCheckThin.TabIndex = 24;
            this.comboBoxAutoCheckThin.SelectedIndexChanged += new System.EventHandler(this.comboBoxAutoCheckThin_SelectedIndexChanged);
            // 
            // label24
            // 
            this.label24.AutoSize = true;
            this.label24.Location = new System.Drawing.Point(212, 26);
            this.label24.Name = "label24";
            this.label24.Size = new System.Drawing.Size(71, 12);
            this.label24.TabIndex = 20;
            this.label24.Text = "mm [7,1000]";
            // 
            // textBoxThinThreshhold
            // 
            this.textBoxThinThreshhold.Location = new System.Drawing.Point(106, 79);
            this.textBoxThinThreshhold.Name = "textBoxThinThreshhold";
            this.textBoxThinThreshhold.Size = new System.Drawing.Size(100, 21);
            this.textBoxThinThreshhold.TabIndex = 29;
            this.textBoxThinThreshhold.TextChanged += new System.EventHandler(this.textBoxThinThreshhold_TextChanged);
            // 
            // label23
            // 
            this.label23.AutoSize = true;
            this.label23.Location = new System.Drawing.Point(13, 81);
            this.label23.Name = "label23";
            this.label23.Size = new System.Drawing.Size(89, 12);
            this.label23.TabIndex = 28;
            this.label23.Text = "薄物品检测高度";
            // 
            // textBoxLeastHeight
            // 
            this.textBoxLeastHeight.Location = new System.Drawing.Point(106, 20);
            this.textBoxLeastHeight.Name = "textBoxLeastHeight";
            this.textBoxLeastHeight.Size = new System.Drawing.Size(100, 21);
            this.textBoxLeastHeight.TabIndex = 27;
            this.textBoxLeastHeight.TextChanged += new System.EventHandler(this.textBoxLeastHeight_TextChanged);
            // 
            // label22
            // 
            this.label22.AutoSize = true;
            this.label22.Location = new System.Drawing.Point(13, 23);
            this.label22.Name = "label22";
            this.label22.Size = new System.Drawing.Size(77, 12);
            this.label22.TabIndex = 26;
            this.label22.Text = "最矮物品高度";
            // 
            // FrmSetting
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(719, 534);
            this.Controls.Add(this.groupBox6);
            this.Controls.Add(this.groupBox5);
            this.Controls.Add(this.groupBox3);
            this.Controls.Add(this.groupBox4);
            this.Controls.Add(this.groupBox2);
            this.Controls.Add(this.groupBox1);
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "FrmSetting";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "参数设置";
            this.Load += new System.EventHandler(this.FormSetting_Load);
            this.groupBox1.ResumeLayout(false);
            this.groupBox1.PerformLayout();
            this.groupBox2.ResumeLayout(false);
            this.groupBox2.PerformLayout();
            this.groupBox4.ResumeLayout(false);
            this.groupBox4.PerformLayout();
            this.groupBox3.ResumeLayout(false);
            this.groupBox3.PerformLayout();
            this.groupBox5.ResumeLayout(false);
            this.groupBox5.PerformLayout();
            this.groupBox6.ResumeLayout(false);
            this.groupBox6.PerformLayout();
            this.groupBox7.ResumeLayout(false);
            this.groupBox7.PerformLayout();
            this.ResumeLayout(false);
        }
    }
}
