/*
 * Runs a PXI8305 analog input card in half-buffer mode and shows one reading per channel for four
 * channels in millivolts. Form1_Load fills the text_Value lookup and sets the default range.
 * BtnStart_Click opens device 0, fills ADPara, initialises and starts acquisition, then enables
 * Timer_AD. Each tick waits until the status reports a half-full buffer, reads up to 4096 words
 * into ADBuffer, and converts the first four words into text. Button_Stop_Click stops the timer
 * and releases the device, and closing the form calls it while Stop is enabled.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Runtime.CompilerServices;
using System.Windows.Forms;
using Microsoft.VisualBasic;
using Microsoft.VisualBasic.CompilerServices;

namespace Sys {
    [DesignerGenerated()]
    public class Form1 : Form {

        private IContainer components;
        private Label _Label1;

        internal virtual Label Label1 {
            get { return _Label1; }
            [MethodImpl(MethodImplOptions.Synchronized)]
            set { _Label1 = value; }
        }

        private ComboBox _Combo_InputRange;

        internal virtual ComboBox Combo_InputRange {
            get { return _Combo_InputRange; }
            [MethodImpl(MethodImplOptions.Synchronized)]
            set { _Combo_InputRange = value; }
        }

        private Label _Label2;

        internal virtual Label Label2 {
            get { return _Label2; }
            [MethodImpl(MethodImplOptions.Synchronized)]
            set { _Label2 = value; }
        }

        private Label _Label3;

        internal virtual Label Label3 {
            get { return _Label3; }
            [MethodImpl(MethodImplOptions.Synchronized)]
            set { _Label3 = value; }
        }

        private Label _Label4;

        internal virtual Label Label4 {
            get { return _Label4; }
            [MethodImpl(MethodImplOptions.Synchronized)]
            set { _Label4 = value; }
        }

        private Label _Label5;

        internal virtual Label Label5 {
            get { return _Label5; }
            [MethodImpl(MethodImplOptions.Synchronized)]
            set { _Label5 = value; }
        }

        private TextBox _TextBox_CH0;

        internal virtual TextBox TextBox_CH0 {
            get { return _TextBox_CH0; }
            [MethodImpl(MethodImplOptions.Synchronized)]
            set { _TextBox_CH0 = value; }
        }

        private TextBox _TextBox_CH3;

        internal virtual TextBox TextBox_CH3 {
            get { return _TextBox_CH3; }
            [MethodImpl(MethodImplOptions.Synchronized)]
            set { _TextBox_CH3 = value; }
        }

        private TextBox _TextBox_CH1;

        internal virtual TextBox TextBox_CH1 {
            get { return _TextBox_CH1; }
            [MethodImpl(MethodImplOptions.Synchronized)]
            set { _TextBox_CH1 = value; }
        }

        private TextBox _TextBox_CH2;

        internal virtual TextBox TextBox_CH2 {
            get { return _TextBox_CH2; }
            [MethodImpl(MethodImplOptions.Synchronized)]
            set { _TextBox_CH2 = value; }
        }

        private Button _BtnStart;

        /// <summary>
        /// The setter moves the Click handler from the old button to the new one, so the assignment
        /// in InitializeComponent is what wires BtnStart_Click.
        /// </summary>
        internal virtual Button BtnStart {
            get { return _BtnStart; }
            [MethodImpl(MethodImplOptions.Synchronized)]
            set {
                if (_BtnStart != null) {
                    _BtnStart.Click -= BtnStart_Click;
                }
                _BtnStart = value;
                if (_BtnStart != null) {
                    _BtnStart.Click += BtnStart_Click;
                }
            }
        }

        private Button _Button_Stop;

        internal virtual Button Button_Stop {
            get { return _Button_Stop; }
            [MethodImpl(MethodImplOptions.Synchronized)]
            set {
                if (_Button_Stop != null) {
                    _Button_Stop.Click -= Button_Stop_Click;
                }
                _Button_Stop = value;
                if (_Button_Stop != null) {
                    _Button_Stop.Click += Button_Stop_Click;
                }
            }
        }

        private Timer _Timer_AD;

        /// <summary>
        /// As with the buttons, assigning the timer here is what attaches Timer_AD_Tick to its Tick
        /// event.
        /// </summary>
        internal virtual Timer Timer_AD {
            get { return _Timer_AD; }
            [MethodImpl(MethodImplOptions.Synchronized)]
            set {
                if (_Timer_AD != null) {
                    _Timer_AD.Tick -= Timer_AD_Tick;
                }
                _Timer_AD = value;
                if (_Timer_AD != null) {
                    _Timer_AD.Tick += Timer_AD_Tick;
                }
            }
        }

        //这里定义小于32位的变量类型都改为整形，否则出错。
        int InputRange = 0;

        /// <summary>
        /// This is the handle from PXI8305_CreateDevice, where -1 means failure. Every later device
        /// call casts it to IntPtr.
        /// </summary>
        int hDevice;
        PXI8305.PXI8305_STATUS_AD ADStatus;

        int DeviceLgcID;
        /// <summary>
        /// The half read asks for nReadSizeWords (4096) words, which fit in these 8193 elements,
        /// but only elements 0 to 3 are displayed.
        /// </summary>
        ushort[] ADBuffer = new ushort[8193];

        PXI8305.PXI8305_PARA_AD ADPara;

        int nReadSizeWords;
        int nRetSizeWords;
        int nADChannel;

        /// <summary>
        /// This holds the low 13 bits of a sample, 0 to 8191, so a short holds it without going
        /// negative.
        /// </summary>
        short ADData;

        float fVolt;

        /// <summary>
        /// Buffer index 0 to 3 maps to the CH0 to CH3 boxes, in that order. The array stays empty
        /// until Form1_Load fills it.
        /// </summary>
        TextBox[] text_Value = new TextBox[4];

        [System.Diagnostics.CodeAnalysis.SuppressMessage("级别", "CA1805:不需要显式进行初始化", Justification = "<挂起>")]
        bool bFirstWait = false;

        int Index;

        /// <summary>
        /// A tick does work only while this is true. It is cleared on entry and set again only
        /// after all four values are shown, so every error path leaves it false and later ticks do
        /// nothing until Start is pressed again.
        /// </summary>
        [System.Diagnostics.CodeAnalysis.SuppressMessage("级别", "CA1805:不需要显式进行初始化", Justification = "<挂起>")]
        bool bFlag = false;

        /// <summary>
        /// The handlers are attached before InitializeComponent builds the controls, which
        /// Form1_Load then configures.
        /// </summary>
        public Form1() {
            FormClosed += Form1_FormClosed;
            Load += Form1_Load;
            InitializeComponent();
        }

        //Form 重写以清理组件列表。
        [System.Diagnostics.DebuggerNonUserCode()]
        protected override void Dispose(bool disposing) {
            if (disposing && components != null) {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        //Windows 窗体设计器所必需的
        //注意: 以下过程是 Windows 窗体设计器所必需的
        //可以使用 Windows 窗体设计器修改它
        //不要使用代码编辑器修改它。
        [System.Diagnostics.DebuggerStepThrough()]
        private void InitializeComponent() {
            this.components = new System.ComponentModel.Container();
            this.Label1 = new System.Windows.Forms.Label();
            this.Combo_InputRange = new System.Windows.Forms.ComboBox();
            this.Label2 = new System.Windows.Forms.Label();
            this.Label3 = new System.Windows.Forms.Label();
            this.Label4 = new System.Windows.Forms.Label();
            this.Label5 = new System.Windows.Forms.Label();
            this.TextBox_CH0 = new System.Windows.Forms.TextBox();
            this.TextBox_CH3 = new System.Windows.Forms.TextBox();
            this.TextBox_CH1 = new System.Windows.Forms.TextBox();
            this.TextBox_CH2 = new System.Windows.Forms.TextBox();
            this.BtnStart = new System.Windows.Forms.Button();
            this.Button_Stop = new System.Windows.Forms.Button();
            this.Timer_AD = new System.Windows.Forms.Timer(this.components);
            this.SuspendLayout();
            //
            //Label1
            //
            this.Label1.AutoSize = true;
            this.Label1.Location = new System.Drawing.Point(33, 26);
            this.Label1.Name = "Label1";
            this.Label1.Size = new System.Drawing.Size(59, 12);
            this.Label1.TabIndex = 0;
            this.Label1.Text = "选择量程:";
            //
            //Combo_InputRange
            //
            this.Combo_InputRange.FormattingEnabled = true;
            this.Combo_InputRange.Items.AddRange(new object[] { "0. -10V  ～ +10V", "1. -5V   ～ +5V", "2. -2.5V   ～ +2.5V", "3. 0V   ～ +10V", "4. 0V   ～ +5V" });
            this.Combo_InputRange.Location = new System.Drawing.Point(95, 23);
            this.Combo_InputRange.Name = "Combo_InputRange";
            this.Combo_InputRange.Size = new System.Drawing.Size(121, 20);
            this.Combo_InputRange.TabIndex = 1;
            //
            //Label2
            //
            this.Label2.AutoSize = true;
            this.Label2.Location = new System.Drawing.Point(35, 62);
            this.Label2.Name = "Label2";
            this.Label2.Size = new System.Drawing.Size(29, 12);
            this.Label2.TabIndex = 2;
            this.Label2.Text = "CH0:";
            //
            //Label3
            //
            this.Label3.AutoSize = true;
            this.Label3.Location = new System.Drawing.Point(196, 100);
            this.Label3.Name = "Label3";
            this.Label3.Size = new System.Drawing.Size(29, 12);
            this.Label3.TabIndex = 3;
            this.Label3.Text = "CH3:";
            //
            //Label4
            //
            this.Label4.AutoSize = true;
            this.Label4.Location = new System.Drawing.Point(196, 62);
            this.Label4.Name = "Label4";
            this.Label4.Size = new System.Drawing.Size(29, 12);
            this.Label4.TabIndex = 4;
            this.Label4.Text = "CH2:";
            //
            //Label5
            //
            this.Label5.AutoSize = true;
            this.Label5.Location = new System.Drawing.Point(35, 100);
            this.Label5.Name = "Label5";
            this.Label5.Size = new System.Drawing.Size(29, 12);
            this.Label5.TabIndex = 5;
            this.Label5.Text = "CH1:";
            //
            //TextBox_CH0
            //
            this.TextBox_CH0.Location = new System.Drawing.Point(71, 59);
            this.TextBox_CH0.Name = "TextBox_CH0";
            this.TextBox_CH0.Size = new System.Drawing.Size(100, 21);
            this.TextBox_CH0.TabIndex = 6;
            //
            //TextBox_CH3
            //
            this.TextBox_CH3.Location = new System.Drawing.Point(231, 97);
            this.TextBox_CH3.Name = "TextBox_CH3";
            this.TextBox_CH3.Size = new System.Drawing.Size(100, 21);
            this.TextBox_CH3.TabIndex = 7;
            //
            //TextBox_CH1
            //
            this.TextBox_CH1.Location = new System.Drawing.Point(71, 97);
            this.TextBox_CH1.Name = "TextBox_CH1";
            this.TextBox_CH1.Size = new System.Drawing.Size(100, 21);
            this.TextBox_CH1.TabIndex = 8;
            //
            //TextBox_CH2
            //
            this.TextBox_CH2.Location = new System.Drawing.Point(231, 59);
            this.TextBox_CH2.Name = "TextBox_CH2";
            this.TextBox_CH2.Size = new System.Drawing.Size(100, 21);
            this.TextBox_CH2.TabIndex = 9;
            //
            //BtnStart
            //
            this.BtnStart.Location = new System.Drawing.Point(71, 134);
            this.BtnStart.Name = "BtnStart";
            this.BtnStart.Size = new System.Drawing.Size(98, 23);
            this.BtnStart.TabIndex = 10;
            this.BtnStart.Text = "开始";
            this.BtnStart.UseVisualStyleBackColor = true;
            //
            //Button_Stop
            //
            this.Button_Stop.Location = new System.Drawing.Point(231, 134);
            this.Button_Stop.Name = "Button_Stop";
            this.Button_Stop.Size = new System.Drawing.Size(98, 23);
            this.Button_Stop.TabIndex = 11;
            this.Button_Stop.Text = "停止";
            this.Button_Stop.UseVisualStyleBackColor = true;
            //
            //Timer_AD
            //
            this.Timer_AD.Interval = 1000;
            //
            //Form1
            //
            this.AutoScaleDimensions = new System.Drawing.SizeF(6.0f, 12.0f);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(377, 209);
            this.Controls.Add(this.Button_Stop);
            this.Controls.Add(this.BtnStart);
            this.Controls.Add(this.TextBox_CH2);
            this.Controls.Add(this.TextBox_CH1);
            this.Controls.Add(this.TextBox_CH3);
            this.Controls.Add(this.TextBox_CH0);
            this.Controls.Add(this.Label5);
            this.Controls.Add(this.Label4);
            this.Controls.Add(this.Label3);
            this.Controls.Add(this.Label2);
            this.Controls.Add(this.Combo_InputRange);
            this.Controls.Add(this.Label1);
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "Form1";
            this.Text = "PXI8305_AD_HALF";
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        /// <summary>
        /// Logical ID 0 selects the first card. The device handle is stored in hDevice for the tick
        /// and Stop handlers.
        /// </summary>
        private void BtnStart_Click(object sender, EventArgs e) {
            DeviceLgcID = 0;
            hDevice = PXI8305.PXI8305_CreateDevice(DeviceLgcID);
            if (hDevice == -1) {
                Interaction.MsgBox("PXI8305_CreateDevice Error..");
                return;
            }
            Button_Stop.Enabled = true;
            BtnStart.Enabled = false;
            Timer_AD.Enabled = false;
            // The index, 0 to 4, picks both the hardware range in ADPara and the conversion
            // formula in Timer_AD_Tick, so the combo items and the switch cases must stay in the
            // same order.
            InputRange = Combo_InputRange.SelectedIndex;
            ADPara.ADMode = 0;
            //AD 模式
            ADPara.FirstChannel = 0;
            //起始通道，可用通道号:0～7
            ADPara.LastChannel = 3;
            //终止通道，可用通道号:0～7
            ADPara.Frequency = 10000;
            //频率 500～ 200000Hz
            ADPara.GroupInterval = 50;
            //组间延时，单位：微秒
            ADPara.Gains = 0;
            ADPara.InputRange = InputRange;
            ADPara.TriggerMode = 0;
            //软件触发方式
            ADPara.TriggerType = 0;
            //电平触发
            ADPara.TriggerDir = 0;
            //正向触发
            ADPara.ClockSource = 0;
            //内部时钟
            ADPara.bClockOutput = 0;
            //禁止外部时钟输出
            ADPara.bPXIClockSourceDir = 0;
            ADPara.PXIClockSource = 1;
            //PXI 10M 时钟
            ADPara.GroundingMode = 0;
            //差分输入
            nReadSizeWords = 4096;

            // Parameters must be set before this call and the device must be initialised before
            // StartDeviceProAD. A failure here shows a message and leaves the timer off; 停止 then
            // releases the device.
            if (PXI8305.PXI8305_InitDeviceProAD((IntPtr)hDevice, ref ADPara) == 0) {
                Interaction.MsgBox("PXI8305_InitDeviceProAD Error..");
                return;
            }
            if (PXI8305.PXI8305_StartDeviceProAD((IntPtr)hDevice) == 0) {
                Interaction.MsgBox("PXI8305_StartDeviceProAD Error..");
                return;
            }
            bFlag = true;
            // This overrides the designer's 1000 ms interval, so the status is polled every 100 ms
            // once acquisition runs.
            Timer_AD.Interval = 100;
            Timer_AD.Enabled = true;
        }

        private void Form1_Load(object sender, EventArgs e) {
            Button_Stop.Enabled = false;
            BtnStart.Enabled = true;
            Timer_AD.Enabled = false;
            Combo_InputRange.SelectedIndex = 0;
            text_Value[0] = TextBox_CH0;
            text_Value[1] = TextBox_CH1;
            text_Value[2] = TextBox_CH2;
            text_Value[3] = TextBox_CH3;
        }

        /// <summary>
        /// Polls, reads and converts one half buffer per tick while bFlag is set, showing only the
        /// first sample of each channel.
        /// </summary>
        private void Timer_AD_Tick(object sender, EventArgs e) {
            if (bFlag) {
                bFlag = false;
                // Busy-waits on the UI thread until the card reports its buffer half full. The
                // form stays unresponsive until then. A status error stops the timer instead.
                while (true) {
                    // ADStatus is refilled on each pass, and the loop exits only when bHalf equals
                    // 1 or the call fails.
                    if (PXI8305.PXI8305_GetDevStatusProAD((IntPtr)hDevice, ref ADStatus) == 0) {
                        Interaction.MsgBox("PXI8305_GetDevStatusProAD Error..");
                        Timer_AD.Enabled = false;
                        return;
                    }
                    if (ADStatus.bHalf == 1) {
                        break;
                    }
                }
                // ADBuffer[0] is passed by ref, so the device writes into the array from its first
                // element.
                if (!PXI8305.PXI8305_ReadDeviceProAD_Half((IntPtr)hDevice, ref ADBuffer[0], nReadSizeWords, ref nRetSizeWords)) {
                    Interaction.MsgBox("PXI8305_ReadDeviceProAD_Half Error.");
                    Timer_AD.Enabled = false;
                    return;
                }
                // The channel counter wraps from LastChannel (3) back to FirstChannel (0). With
                // four channels it stays equal to Index, but it is not used to pick a box.
                nADChannel = ADPara.FirstChannel;
                Index = 0;
                do {
                    // The mask keeps 13 bits. For range 0 the scale 2.44140625 is 20000/8192, so
                    // code 4096 gives 0 mV and code 8191 gives 19997.56 − 10000 = 9997.56 mV.
                    // Ranges 1 and 3 use 10000/8192, and ranges 2 and 4 use 5000/8192. The bipolar
                    // ranges subtract half their span.
                    ADData = (short)(ADBuffer[Index] & 0x1fff);
                    switch (InputRange) {
                        case 0:
                            fVolt = (float)(2.44140625d * ADData - 10000d); //-10～+10V
                            break;
                        case 1:
                            fVolt = (float)(1.220703125d * ADData - 5000d); //-5～+5V
                            break;
                        case 2:
                            fVolt = (float)(0.6103515625d * ADData - 2500d); //-2.5～+2.5V
                            break;
                        case 3:
                            fVolt = (float)(1.220703125d * ADData); //0～+10V
                            break;
                        case 4:
                            fVolt = (float)(0.6103515625d * ADData); //0～+5V
                            break;
                        // An index outside 0 to 4 stops the timer with bFlag still false, so
                        // acquisition must be restarted.
                        default:
                            Interaction.MsgBox("量程选择错误....");
                            Timer_AD.Enabled = false;
                            return;
                    }
                    // Shows the value in millivolts with up to two decimals.
                    text_Value[Index].Text = Strings.Format(fVolt, "0.##");
                    nADChannel++;
                    if (nADChannel > ADPara.LastChannel) {
                        nADChannel = ADPara.FirstChannel;
                    }
                    Index++;
                } while (Index <= 3);
                bFlag = true;
            }
        }

        /// <summary>
        /// The timer is disabled first so that no tick runs against the handle being released. The
        /// device is released even when ReleaseDeviceProAD reports an error.
        /// </summary>
        private void Button_Stop_Click(object sender, EventArgs e) {
            Timer_AD.Enabled = false;
            if (PXI8305.PXI8305_ReleaseDeviceProAD((IntPtr)hDevice) == 0) {
                Interaction.MsgBox("PXI8305_ReleaseDeviceProAD Error.");
            }
            PXI8305.PXI8305_ReleaseDevice((IntPtr)hDevice);
            Button_Stop.Enabled = false;
            BtnStart.Enabled = true;
        }

        private void Form1_FormClosed(object sender, FormClosedEventArgs e) {
            // Stop is enabled only after PXI8305_CreateDevice has succeeded, so the device is
            // released on close only when a handle exists.
            if (Button_Stop.Enabled) {
                Button_Stop_Click(sender, e);
            }
        }
    }
}
