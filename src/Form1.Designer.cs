namespace PointLaserUserSoftware
{
    partial class Form1
    {
        /// <summary>
        /// Creates and lays out the main window's controls.
        /// </summary>
        private void InitializeComponent()
        {
            this.uiPanel2 = new Sunny.UI.UIPanel();
            this.uiPanel1 = new Sunny.UI.UIPanel();
            this.uiPanel3 = new Sunny.UI.UIPanel();
            this.uiButton1 = new Sunny.UI.UIButton();
            this.uiButton5 = new Sunny.UI.UIButton();
            this.uiButton7 = new Sunny.UI.UIButton();
            this.uiButton8 = new Sunny.UI.UIButton();
            this.uiButton2 = new Sunny.UI.UIButton();
            this.uiButton3 = new Sunny.UI.UIButton();
            this.uiButton4 = new Sunny.UI.UIButton();
            this.uiButton11 = new Sunny.UI.UIButton();
            this.uiButton6 = new Sunny.UI.UIButton();
            this.uiButton10 = new Sunny.UI.UIButton();
            this.uiButton9 = new Sunny.UI.UIButton();
            this.uiLabel5 = new Sunny.UI.UILabel();
            this.IPBox = new Sunny.UI.UITextBox();
            this.ipBtn = new Sunny.UI.UISymbolButton();
            this.uiLabel24 = new Sunny.UI.UILabel();
            this.uiComboBox2 = new Sunny.UI.UIComboBox();
            this.uiLabel1 = new Sunny.UI.UILabel();
            this.GZMSBox = new Sunny.UI.UIComboBox();
            this.uiLabel2 = new Sunny.UI.UILabel();
            this.CKCBBox = new Sunny.UI.UIComboBox();
            this.uiLabel3 = new Sunny.UI.UILabel();
            this.JCSCBox = new Sunny.UI.UIComboBox();
            this.uiLabel4 = new Sunny.UI.UILabel();
            this.MNXZBox = new Sunny.UI.UIComboBox();
            this.uiLabel6 = new Sunny.UI.UILabel();
            this.WBSRBox = new Sunny.UI.UIComboBox();
            this.uiLabel7 = new Sunny.UI.UILabel();
            this.SCDSBox = new Sunny.UI.UIComboBox();
            this.uiLabel8 = new Sunny.UI.UILabel();
            this.TIMERBox = new Sunny.UI.UIComboBox();
            this.uiLabel9 = new Sunny.UI.UILabel();
            this.XSMSBox = new Sunny.UI.UIComboBox();
            this.uiLabel10 = new Sunny.UI.UILabel();
            this.BCBox = new Sunny.UI.UIComboBox();
            this.uiLabel11 = new Sunny.UI.UILabel();
            this.XPXZBox = new Sunny.UI.UIComboBox();
            this.uiLabel12 = new Sunny.UI.UILabel();
            this.SCXZBox = new Sunny.UI.UIComboBox();
            this.uiLabel13 = new Sunny.UI.UILabel();
            this.YCBox = new Sunny.UI.UITextBox();
            this.ycBtn = new Sunny.UI.UISymbolButton();
            this.uiLabel14 = new Sunny.UI.UILabel();
            this.ZEROBox = new Sunny.UI.UITextBox();
            this.uiLabel15 = new Sunny.UI.UILabel();
            this.UPLIMITBox = new Sunny.UI.UITextBox();
            this.uplimitBtn = new Sunny.UI.UISymbolButton();
            this.uiLabel16 = new Sunny.UI.UILabel();
            this.LOWERLIMITBox = new Sunny.UI.UITextBox();
            this.lowlimitBtn = new Sunny.UI.UISymbolButton();
            this.uiLabel17 = new Sunny.UI.UILabel();
            this.uiComboBox1 = new Sunny.UI.UIComboBox();
            this.ChartPanel = new Sunny.UI.UIPanel();
            this.uiPanel6 = new Sunny.UI.UIPanel();
            this.uiPanel4 = new Sunny.UI.UIPanel();
            this.flowLayoutPanel1 = new System.Windows.Forms.FlowLayoutPanel();
            this.uiLabel22 = new Sunny.UI.UILabel();
            this.uiPanel5 = new Sunny.UI.UIPanel();
            this.uiLabel21 = new Sunny.UI.UILabel();
            this.tipLabel = new Sunny.UI.UILabel();
            this.uiPanel7 = new Sunny.UI.UIPanel();
            this.uiLabel20 = new Sunny.UI.UILabel();
            this.CrossCheckBox = new Sunny.UI.UICheckBox();
            this.uiPanel8 = new Sunny.UI.UIPanel();
            this.uiLabel19 = new Sunny.UI.UILabel();
            this.dataFollowBox = new Sunny.UI.UICheckBox();
            this.uiSymbolButton1 = new Sunny.UI.UISymbolButton();
            this.uiSymbolButton2 = new Sunny.UI.UISymbolButton();
            this.uiPanel9 = new Sunny.UI.UIPanel();
            this.uiLabel18 = new Sunny.UI.UILabel();
            this.dataXYBox = new Sunny.UI.UILabel();
            this.uiPanel2.SuspendLayout();
            this.uiPanel1.SuspendLayout();
            this.uiPanel3.SuspendLayout();
            this.uiPanel6.SuspendLayout();
            this.uiPanel4.SuspendLayout();
            this.uiPanel5.SuspendLayout();
            this.uiPanel7.SuspendLayout();
            this.uiPanel8.SuspendLayout();
            this.uiPanel9.SuspendLayout();
            this.SuspendLayout();
            // uiPanel2
            //
            this.uiPanel2.Dock = System.Windows.Forms.DockStyle.Fill;
            this.uiPanel2.Name = "uiPanel2";
            this.uiPanel2.Controls.Add(this.ChartPanel);
            this.uiPanel2.Controls.Add(this.uiPanel6);
            this.uiPanel2.Controls.Add(this.uiPanel4);
            this.uiPanel2.Controls.Add(this.uiPanel5);
            // uiPanel1
            //
            this.uiPanel1.Dock = System.Windows.Forms.DockStyle.Left;
            this.uiPanel1.Size = new System.Drawing.Size(400, 820);
            this.uiPanel1.Name = "uiPanel1";
            this.uiPanel1.Controls.Add(this.uiPanel3);
            this.uiPanel1.Controls.Add(this.uiLabel5);
            this.uiPanel1.Controls.Add(this.IPBox);
            this.uiPanel1.Controls.Add(this.ipBtn);
            this.uiPanel1.Controls.Add(this.uiLabel24);
            this.uiPanel1.Controls.Add(this.uiComboBox2);
            this.uiPanel1.Controls.Add(this.uiLabel1);
            this.uiPanel1.Controls.Add(this.GZMSBox);
            this.uiPanel1.Controls.Add(this.uiLabel2);
            this.uiPanel1.Controls.Add(this.CKCBBox);
            this.uiPanel1.Controls.Add(this.uiLabel3);
            this.uiPanel1.Controls.Add(this.JCSCBox);
            this.uiPanel1.Controls.Add(this.uiLabel4);
            this.uiPanel1.Controls.Add(this.MNXZBox);
            this.uiPanel1.Controls.Add(this.uiLabel6);
            this.uiPanel1.Controls.Add(this.WBSRBox);
            this.uiPanel1.Controls.Add(this.uiLabel7);
            this.uiPanel1.Controls.Add(this.SCDSBox);
            this.uiPanel1.Controls.Add(this.uiLabel8);
            this.uiPanel1.Controls.Add(this.TIMERBox);
            this.uiPanel1.Controls.Add(this.uiLabel9);
            this.uiPanel1.Controls.Add(this.XSMSBox);
            this.uiPanel1.Controls.Add(this.uiLabel10);
            this.uiPanel1.Controls.Add(this.BCBox);
            this.uiPanel1.Controls.Add(this.uiLabel11);
            this.uiPanel1.Controls.Add(this.XPXZBox);
            this.uiPanel1.Controls.Add(this.uiLabel12);
            this.uiPanel1.Controls.Add(this.SCXZBox);
            this.uiPanel1.Controls.Add(this.uiLabel13);
            this.uiPanel1.Controls.Add(this.YCBox);
            this.uiPanel1.Controls.Add(this.ycBtn);
            this.uiPanel1.Controls.Add(this.uiLabel14);
            this.uiPanel1.Controls.Add(this.ZEROBox);
            this.uiPanel1.Controls.Add(this.uiLabel15);
            this.uiPanel1.Controls.Add(this.UPLIMITBox);
            this.uiPanel1.Controls.Add(this.uplimitBtn);
            this.uiPanel1.Controls.Add(this.uiLabel16);
            this.uiPanel1.Controls.Add(this.LOWERLIMITBox);
            this.uiPanel1.Controls.Add(this.lowlimitBtn);
            this.uiPanel1.Controls.Add(this.uiLabel17);
            this.uiPanel1.Controls.Add(this.uiComboBox1);
            // uiPanel3
            //
            this.uiPanel3.Dock = System.Windows.Forms.DockStyle.Top;
            this.uiPanel3.Size = new System.Drawing.Size(400, 150);
            this.uiPanel3.Name = "uiPanel3";
            this.uiPanel3.Controls.Add(this.uiButton1);
            this.uiPanel3.Controls.Add(this.uiButton5);
            this.uiPanel3.Controls.Add(this.uiButton7);
            this.uiPanel3.Controls.Add(this.uiButton8);
            this.uiPanel3.Controls.Add(this.uiButton2);
            this.uiPanel3.Controls.Add(this.uiButton3);
            this.uiPanel3.Controls.Add(this.uiButton4);
            this.uiPanel3.Controls.Add(this.uiButton11);
            this.uiPanel3.Controls.Add(this.uiButton6);
            this.uiPanel3.Controls.Add(this.uiButton10);
            this.uiPanel3.Controls.Add(this.uiButton9);
            // uiButton1
            //
            this.uiButton1.Location = new System.Drawing.Point(10, 10);
            this.uiButton1.Size = new System.Drawing.Size(90, 36);
            this.uiButton1.Text = "连接串口";
            this.uiButton1.Name = "uiButton1";
            this.uiButton1.Click += new System.EventHandler(this.uiButton1_Click);
            // uiButton5
            //
            this.uiButton5.Location = new System.Drawing.Point(106, 10);
            this.uiButton5.Size = new System.Drawing.Size(90, 36);
            this.uiButton5.Text = "查询";
            this.uiButton5.Name = "uiButton5";
            this.uiButton5.Click += new System.EventHandler(this.uiButton5_Click);
            // uiButton7
            //
            this.uiButton7.Location = new System.Drawing.Point(202, 10);
            this.uiButton7.Size = new System.Drawing.Size(90, 36);
            this.uiButton7.Text = "通用设置";
            this.uiButton7.Name = "uiButton7";
            this.uiButton7.Click += new System.EventHandler(this.uiButton7_Click);
            // uiButton8
            //
            this.uiButton8.Location = new System.Drawing.Point(298, 10);
            this.uiButton8.Size = new System.Drawing.Size(90, 36);
            this.uiButton8.Text = "导出";
            this.uiButton8.Name = "uiButton8";
            this.uiButton8.Click += new System.EventHandler(this.uiButton8_Click);
            // uiButton2
            //
            this.uiButton2.Location = new System.Drawing.Point(10, 54);
            this.uiButton2.Size = new System.Drawing.Size(90, 36);
            this.uiButton2.Text = "开始";
            this.uiButton2.Name = "uiButton2";
            this.uiButton2.Click += new System.EventHandler(this.uiButton2_Click);
            // uiButton3
            //
            this.uiButton3.Location = new System.Drawing.Point(106, 54);
            this.uiButton3.Size = new System.Drawing.Size(90, 36);
            this.uiButton3.Text = "停止";
            this.uiButton3.Name = "uiButton3";
            this.uiButton3.Click += new System.EventHandler(this.uiButton3_Click);
            // uiButton4
            //
            this.uiButton4.Location = new System.Drawing.Point(202, 54);
            this.uiButton4.Size = new System.Drawing.Size(90, 36);
            this.uiButton4.Text = "单次读取";
            this.uiButton4.Name = "uiButton4";
            this.uiButton4.Click += new System.EventHandler(this.uiButton4_Click);
            // uiButton11
            //
            this.uiButton11.Location = new System.Drawing.Point(298, 54);
            this.uiButton11.Size = new System.Drawing.Size(90, 36);
            this.uiButton11.Text = "预留";
            this.uiButton11.Name = "uiButton11";
            this.uiButton11.Click += new System.EventHandler(this.uiButton11_Click);
            // uiButton6
            //
            this.uiButton6.Location = new System.Drawing.Point(10, 98);
            this.uiButton6.Size = new System.Drawing.Size(90, 36);
            this.uiButton6.Text = "调零";
            this.uiButton6.Name = "uiButton6";
            this.uiButton6.Click += new System.EventHandler(this.uiButton6_Click);
            // uiButton10
            //
            this.uiButton10.Location = new System.Drawing.Point(106, 98);
            this.uiButton10.Size = new System.Drawing.Size(90, 36);
            this.uiButton10.Text = "取消调零";
            this.uiButton10.Name = "uiButton10";
            this.uiButton10.Click += new System.EventHandler(this.uiButton10_Click);
            // uiButton9
            //
            this.uiButton9.Location = new System.Drawing.Point(202, 98);
            this.uiButton9.Size = new System.Drawing.Size(90, 36);
            this.uiButton9.Text = "复位";
            this.uiButton9.Name = "uiButton9";
            this.uiButton9.Click += new System.EventHandler(this.uiButton9_Click);
            // uiLabel5
            //
            this.uiLabel5.Location = new System.Drawing.Point(10, 164);
            this.uiLabel5.Size = new System.Drawing.Size(110, 24);
            this.uiLabel5.Text = "传感器ID";
            this.uiLabel5.Name = "uiLabel5";
            // IPBox
            //
            this.IPBox.Location = new System.Drawing.Point(125, 160);
            this.IPBox.Size = new System.Drawing.Size(180, 28);
            this.IPBox.Name = "IPBox";
            // ipBtn
            //
            this.ipBtn.Enabled = false;
            this.ipBtn.Location = new System.Drawing.Point(312, 160);
            this.ipBtn.Size = new System.Drawing.Size(76, 28);
            this.ipBtn.Text = "下发";
            this.ipBtn.Name = "ipBtn";
            this.ipBtn.Click += new System.EventHandler(this.ipBtn_Click);
            // uiLabel24
            //
            this.uiLabel24.Location = new System.Drawing.Point(10, 198);
            this.uiLabel24.Size = new System.Drawing.Size(110, 24);
            this.uiLabel24.Text = "量程";
            this.uiLabel24.Name = "uiLabel24";
            // uiComboBox2
            //
            this.uiComboBox2.Items.AddRange(new object[] { "30±5mm", "50±10mm", "85±20mm", "100±35mm", "150±50mm", "250±100mm", "400±200mm" });
            this.uiComboBox2.Location = new System.Drawing.Point(125, 194);
            this.uiComboBox2.Size = new System.Drawing.Size(180, 28);
            this.uiComboBox2.Name = "uiComboBox2";
            // uiLabel1
            //
            this.uiLabel1.Location = new System.Drawing.Point(10, 232);
            this.uiLabel1.Size = new System.Drawing.Size(110, 24);
            this.uiLabel1.Text = "光照模式";
            this.uiLabel1.Name = "uiLabel1";
            // GZMSBox
            //
            this.GZMSBox.Items.AddRange(new object[] { "高精度模式", "标准模式", "高速模式" });
            this.GZMSBox.Location = new System.Drawing.Point(125, 228);
            this.GZMSBox.Size = new System.Drawing.Size(180, 28);
            this.GZMSBox.Name = "GZMSBox";
            this.GZMSBox.SelectedIndexChanged += new System.EventHandler(this.GZMSBox_SelectedIndexChanged);
            // uiLabel2
            //
            this.uiLabel2.Location = new System.Drawing.Point(10, 266);
            this.uiLabel2.Size = new System.Drawing.Size(110, 24);
            this.uiLabel2.Text = "常开/常闭";
            this.uiLabel2.Name = "uiLabel2";
            // CKCBBox
            //
            this.CKCBBox.Items.AddRange(new object[] { "常开", "常闭" });
            this.CKCBBox.Location = new System.Drawing.Point(125, 262);
            this.CKCBBox.Size = new System.Drawing.Size(180, 28);
            this.CKCBBox.Name = "CKCBBox";
            this.CKCBBox.SelectedIndexChanged += new System.EventHandler(this.CKCBBox_SelectedIndexChanged);
            // uiLabel3
            //
            this.uiLabel3.Location = new System.Drawing.Point(10, 300);
            this.uiLabel3.Size = new System.Drawing.Size(110, 24);
            this.uiLabel3.Text = "检测输出";
            this.uiLabel3.Name = "uiLabel3";
            // JCSCBox
            //
            this.JCSCBox.Items.AddRange(new object[] { "通常检测", "一点教导", "二点教导", "三点教导" });
            this.JCSCBox.Location = new System.Drawing.Point(125, 296);
            this.JCSCBox.Size = new System.Drawing.Size(180, 28);
            this.JCSCBox.Name = "JCSCBox";
            this.JCSCBox.SelectedIndexChanged += new System.EventHandler(this.JCSCBox_SelectedIndexChanged);
            // uiLabel4
            //
            this.uiLabel4.Location = new System.Drawing.Point(10, 334);
            this.uiLabel4.Size = new System.Drawing.Size(110, 24);
            this.uiLabel4.Text = "模拟选择";
            this.uiLabel4.Name = "uiLabel4";
            // MNXZBox
            //
            this.MNXZBox.Items.AddRange(new object[] { "无" });
            this.MNXZBox.Location = new System.Drawing.Point(125, 330);
            this.MNXZBox.Size = new System.Drawing.Size(180, 28);
            this.MNXZBox.Name = "MNXZBox";
            // uiLabel6
            //
            this.uiLabel6.Location = new System.Drawing.Point(10, 368);
            this.uiLabel6.Size = new System.Drawing.Size(110, 24);
            this.uiLabel6.Text = "外部输入";
            this.uiLabel6.Name = "uiLabel6";
            // WBSRBox
            //
            this.WBSRBox.Items.AddRange(new object[] { "无输入", "调零", "教导", "停止激光" });
            this.WBSRBox.Location = new System.Drawing.Point(125, 364);
            this.WBSRBox.Size = new System.Drawing.Size(180, 28);
            this.WBSRBox.Name = "WBSRBox";
            this.WBSRBox.SelectedIndexChanged += new System.EventHandler(this.WBSRBox_SelectedIndexChanged);
            // uiLabel7
            //
            this.uiLabel7.Location = new System.Drawing.Point(10, 402);
            this.uiLabel7.Size = new System.Drawing.Size(110, 24);
            this.uiLabel7.Text = "输出定时模式";
            this.uiLabel7.Name = "uiLabel7";
            // SCDSBox
            //
            this.SCDSBox.Items.AddRange(new object[] { "无定时", "单次定时", "输出延长", "延迟输出" });
            this.SCDSBox.Location = new System.Drawing.Point(125, 398);
            this.SCDSBox.Size = new System.Drawing.Size(180, 28);
            this.SCDSBox.Name = "SCDSBox";
            this.SCDSBox.SelectedIndexChanged += new System.EventHandler(this.SCDSBox_SelectedIndexChanged);
            // uiLabel8
            //
            this.uiLabel8.Location = new System.Drawing.Point(10, 436);
            this.uiLabel8.Size = new System.Drawing.Size(110, 24);
            this.uiLabel8.Text = "延时时间";
            this.uiLabel8.Name = "uiLabel8";
            // TIMERBox
            //
            this.TIMERBox.Items.AddRange(new object[] { "5ms", "10ms", "25ms", "50ms", "100ms", "250ms", "500ms", "1000ms", "5000ms" });
            this.TIMERBox.Location = new System.Drawing.Point(125, 432);
            this.TIMERBox.Size = new System.Drawing.Size(180, 28);
            this.TIMERBox.Name = "TIMERBox";
            this.TIMERBox.SelectedIndexChanged += new System.EventHandler(this.TIMERBox_SelectedIndexChanged);
            // uiLabel9
            //
            this.uiLabel9.Location = new System.Drawing.Point(10, 470);
            this.uiLabel9.Size = new System.Drawing.Size(110, 24);
            this.uiLabel9.Text = "输出形式";
            this.uiLabel9.Name = "uiLabel9";
            // XSMSBox
            //
            this.XSMSBox.Items.AddRange(new object[] { "标准", "反转", "偏移", "距离" });
            this.XSMSBox.Location = new System.Drawing.Point(125, 466);
            this.XSMSBox.Size = new System.Drawing.Size(180, 28);
            this.XSMSBox.Name = "XSMSBox";
            this.XSMSBox.SelectedIndexChanged += new System.EventHandler(this.XSMSBox_SelectedIndexChanged);
            // uiLabel10
            //
            this.uiLabel10.Location = new System.Drawing.Point(10, 504);
            this.uiLabel10.Size = new System.Drawing.Size(110, 24);
            this.uiLabel10.Text = "保持功能";
            this.uiLabel10.Name = "uiLabel10";
            // BCBox
            //
            this.BCBox.Items.AddRange(new object[] { "超距关", "超距开", "超距保持" });
            this.BCBox.Location = new System.Drawing.Point(125, 500);
            this.BCBox.Size = new System.Drawing.Size(180, 28);
            this.BCBox.Name = "BCBox";
            this.BCBox.SelectedIndexChanged += new System.EventHandler(this.BCBox_SelectedIndexChanged);
            // uiLabel11
            //
            this.uiLabel11.Location = new System.Drawing.Point(10, 538);
            this.uiLabel11.Size = new System.Drawing.Size(110, 24);
            this.uiLabel11.Text = "显屏设置";
            this.uiLabel11.Name = "uiLabel11";
            // XPXZBox
            //
            this.XPXZBox.Items.AddRange(new object[] { "常亮", "定时熄屏" });
            this.XPXZBox.Location = new System.Drawing.Point(125, 534);
            this.XPXZBox.Size = new System.Drawing.Size(180, 28);
            this.XPXZBox.Name = "XPXZBox";
            this.XPXZBox.SelectedIndexChanged += new System.EventHandler(this.XPXZBox_SelectedIndexChanged);
            // uiLabel12
            //
            this.uiLabel12.Location = new System.Drawing.Point(10, 572);
            this.uiLabel12.Size = new System.Drawing.Size(110, 24);
            this.uiLabel12.Text = "数值显示";
            this.uiLabel12.Name = "uiLabel12";
            // SCXZBox
            //
            this.SCXZBox.Items.AddRange(new object[] { "模拟测量" });
            this.SCXZBox.Location = new System.Drawing.Point(125, 568);
            this.SCXZBox.Size = new System.Drawing.Size(180, 28);
            this.SCXZBox.Name = "SCXZBox";
            this.SCXZBox.SelectedIndexChanged += new System.EventHandler(this.SCXZBox_SelectedIndexChanged);
            // uiLabel13
            //
            this.uiLabel13.Location = new System.Drawing.Point(10, 606);
            this.uiLabel13.Size = new System.Drawing.Size(110, 24);
            this.uiLabel13.Text = "边沿值(mm)";
            this.uiLabel13.Name = "uiLabel13";
            // YCBox
            //
            this.YCBox.Location = new System.Drawing.Point(125, 602);
            this.YCBox.Size = new System.Drawing.Size(180, 28);
            this.YCBox.Name = "YCBox";
            // ycBtn
            //
            this.ycBtn.Enabled = false;
            this.ycBtn.Location = new System.Drawing.Point(312, 602);
            this.ycBtn.Size = new System.Drawing.Size(76, 28);
            this.ycBtn.Text = "下发";
            this.ycBtn.Name = "ycBtn";
            this.ycBtn.Click += new System.EventHandler(this.ycBtn_Click);
            // uiLabel14
            //
            this.uiLabel14.Location = new System.Drawing.Point(10, 640);
            this.uiLabel14.Size = new System.Drawing.Size(110, 24);
            this.uiLabel14.Text = "零点值(mm)";
            this.uiLabel14.Name = "uiLabel14";
            // ZEROBox
            //
            this.ZEROBox.Location = new System.Drawing.Point(125, 636);
            this.ZEROBox.Size = new System.Drawing.Size(180, 28);
            this.ZEROBox.Name = "ZEROBox";
            // uiLabel15
            //
            this.uiLabel15.Location = new System.Drawing.Point(10, 674);
            this.uiLabel15.Size = new System.Drawing.Size(110, 24);
            this.uiLabel15.Text = "上阈值(mm)";
            this.uiLabel15.Name = "uiLabel15";
            // UPLIMITBox
            //
            this.UPLIMITBox.Location = new System.Drawing.Point(125, 670);
            this.UPLIMITBox.Size = new System.Drawing.Size(180, 28);
            this.UPLIMITBox.Name = "UPLIMITBox";
            // uplimitBtn
            //
            this.uplimitBtn.Enabled = false;
            this.uplimitBtn.Location = new System.Drawing.Point(312, 670);
            this.uplimitBtn.Size = new System.Drawing.Size(76, 28);
            this.uplimitBtn.Text = "下发";
            this.uplimitBtn.Name = "uplimitBtn";
            this.uplimitBtn.Click += new System.EventHandler(this.uplimitBtn_Click);
            // uiLabel16
            //
            this.uiLabel16.Location = new System.Drawing.Point(10, 708);
            this.uiLabel16.Size = new System.Drawing.Size(110, 24);
            this.uiLabel16.Text = "下阈值(mm)";
            this.uiLabel16.Name = "uiLabel16";
            // LOWERLIMITBox
            //
            this.LOWERLIMITBox.Location = new System.Drawing.Point(125, 704);
            this.LOWERLIMITBox.Size = new System.Drawing.Size(180, 28);
            this.LOWERLIMITBox.Name = "LOWERLIMITBox";
            // lowlimitBtn
            //
            this.lowlimitBtn.Enabled = false;
            this.lowlimitBtn.Location = new System.Drawing.Point(312, 704);
            this.lowlimitBtn.Size = new System.Drawing.Size(76, 28);
            this.lowlimitBtn.Text = "下发";
            this.lowlimitBtn.Name = "lowlimitBtn";
            this.lowlimitBtn.Click += new System.EventHandler(this.lowlimitBtn_Click);
            // uiLabel17
            //
            this.uiLabel17.Location = new System.Drawing.Point(10, 742);
            this.uiLabel17.Size = new System.Drawing.Size(110, 24);
            this.uiLabel17.Text = "显示方式";
            this.uiLabel17.Name = "uiLabel17";
            // uiComboBox1
            //
            this.uiComboBox1.Items.AddRange(new object[] { "实际距离", "十六进制", "显示距离" });
            this.uiComboBox1.Location = new System.Drawing.Point(125, 738);
            this.uiComboBox1.Size = new System.Drawing.Size(180, 28);
            this.uiComboBox1.Name = "uiComboBox1";
            this.uiComboBox1.SelectedIndexChanged += new System.EventHandler(this.uiComboBox1_SelectedIndexChanged);
            // ChartPanel
            //
            this.ChartPanel.Dock = System.Windows.Forms.DockStyle.Fill;
            this.ChartPanel.Name = "ChartPanel";
            // uiPanel6
            //
            this.uiPanel6.Dock = System.Windows.Forms.DockStyle.Top;
            this.uiPanel6.Size = new System.Drawing.Size(880, 44);
            this.uiPanel6.Name = "uiPanel6";
            this.uiPanel6.Controls.Add(this.uiPanel7);
            this.uiPanel6.Controls.Add(this.uiPanel8);
            this.uiPanel6.Controls.Add(this.uiPanel9);
            // uiPanel4
            //
            this.uiPanel4.Dock = System.Windows.Forms.DockStyle.Top;
            this.uiPanel4.Size = new System.Drawing.Size(880, 260);
            this.uiPanel4.Name = "uiPanel4";
            this.uiPanel4.Controls.Add(this.flowLayoutPanel1);
            this.uiPanel4.Controls.Add(this.uiLabel22);
            // flowLayoutPanel1
            //
            this.flowLayoutPanel1.AutoScroll = true;
            this.flowLayoutPanel1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.flowLayoutPanel1.Name = "flowLayoutPanel1";
            // uiLabel22
            //
            this.uiLabel22.Dock = System.Windows.Forms.DockStyle.Top;
            this.uiLabel22.Size = new System.Drawing.Size(880, 26);
            this.uiLabel22.Text = "传感器列表";
            this.uiLabel22.Name = "uiLabel22";
            // uiPanel5
            //
            this.uiPanel5.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.uiPanel5.Size = new System.Drawing.Size(880, 30);
            this.uiPanel5.Name = "uiPanel5";
            this.uiPanel5.Controls.Add(this.uiLabel21);
            this.uiPanel5.Controls.Add(this.tipLabel);
            // uiLabel21
            //
            this.uiLabel21.Location = new System.Drawing.Point(6, 6);
            this.uiLabel21.Size = new System.Drawing.Size(50, 22);
            this.uiLabel21.Text = "状态：";
            this.uiLabel21.Name = "uiLabel21";
            // tipLabel
            //
            this.tipLabel.Location = new System.Drawing.Point(60, 6);
            this.tipLabel.Size = new System.Drawing.Size(800, 22);
            this.tipLabel.Name = "tipLabel";
            // uiPanel7
            //
            this.uiPanel7.Location = new System.Drawing.Point(0, 0);
            this.uiPanel7.Size = new System.Drawing.Size(220, 44);
            this.uiPanel7.Name = "uiPanel7";
            this.uiPanel7.Controls.Add(this.uiLabel20);
            this.uiPanel7.Controls.Add(this.CrossCheckBox);
            // uiLabel20
            //
            this.uiLabel20.Location = new System.Drawing.Point(6, 12);
            this.uiLabel20.Size = new System.Drawing.Size(90, 22);
            this.uiLabel20.Text = "距离曲线";
            this.uiLabel20.Name = "uiLabel20";
            // CrossCheckBox
            //
            this.CrossCheckBox.Location = new System.Drawing.Point(100, 10);
            this.CrossCheckBox.Size = new System.Drawing.Size(110, 26);
            this.CrossCheckBox.Text = "十字线";
            this.CrossCheckBox.Name = "CrossCheckBox";
            this.CrossCheckBox.CheckedChanged += new System.EventHandler(this.CrossCheckBox_CheckedChanged);
            // uiPanel8
            //
            this.uiPanel8.Location = new System.Drawing.Point(220, 0);
            this.uiPanel8.Size = new System.Drawing.Size(380, 44);
            this.uiPanel8.Name = "uiPanel8";
            this.uiPanel8.Controls.Add(this.uiLabel19);
            this.uiPanel8.Controls.Add(this.dataFollowBox);
            this.uiPanel8.Controls.Add(this.uiSymbolButton1);
            this.uiPanel8.Controls.Add(this.uiSymbolButton2);
            // uiLabel19
            //
            this.uiLabel19.Location = new System.Drawing.Point(6, 12);
            this.uiLabel19.Size = new System.Drawing.Size(50, 22);
            this.uiLabel19.Text = "视图：";
            this.uiLabel19.Name = "uiLabel19";
            // dataFollowBox
            //
            this.dataFollowBox.Checked = true;
            this.dataFollowBox.Location = new System.Drawing.Point(60, 10);
            this.dataFollowBox.Size = new System.Drawing.Size(80, 26);
            this.dataFollowBox.Text = "跟随";
            this.dataFollowBox.Name = "dataFollowBox";
            // uiSymbolButton1
            //
            this.uiSymbolButton1.Location = new System.Drawing.Point(150, 6);
            this.uiSymbolButton1.Size = new System.Drawing.Size(100, 32);
            this.uiSymbolButton1.Text = "自适应";
            this.uiSymbolButton1.Name = "uiSymbolButton1";
            this.uiSymbolButton1.Click += new System.EventHandler(this.uiSymbolButton1_Click);
            // uiSymbolButton2
            //
            this.uiSymbolButton2.Location = new System.Drawing.Point(260, 6);
            this.uiSymbolButton2.Size = new System.Drawing.Size(100, 32);
            this.uiSymbolButton2.Text = "实时";
            this.uiSymbolButton2.Name = "uiSymbolButton2";
            this.uiSymbolButton2.Click += new System.EventHandler(this.uiSymbolButton2_Click);
            // uiPanel9
            //
            this.uiPanel9.Location = new System.Drawing.Point(600, 0);
            this.uiPanel9.Size = new System.Drawing.Size(340, 44);
            this.uiPanel9.Name = "uiPanel9";
            this.uiPanel9.Controls.Add(this.uiLabel18);
            this.uiPanel9.Controls.Add(this.dataXYBox);
            // uiLabel18
            //
            this.uiLabel18.Location = new System.Drawing.Point(6, 12);
            this.uiLabel18.Size = new System.Drawing.Size(50, 22);
            this.uiLabel18.Text = "坐标：";
            this.uiLabel18.Name = "uiLabel18";
            // dataXYBox
            //
            this.dataXYBox.Location = new System.Drawing.Point(60, 12);
            this.dataXYBox.Size = new System.Drawing.Size(270, 22);
            this.dataXYBox.Name = "dataXYBox";
            // 
            // Form1
            // 
            this.ClientSize = new System.Drawing.Size(1280, 820);
            this.Controls.Add(this.uiPanel2);
            this.Controls.Add(this.uiPanel1);
            this.Name = "Form1";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "点激光传感器上位机";
            this.uiPanel9.ResumeLayout(false);
            this.uiPanel8.ResumeLayout(false);
            this.uiPanel7.ResumeLayout(false);
            this.uiPanel5.ResumeLayout(false);
            this.uiPanel4.ResumeLayout(false);
            this.uiPanel6.ResumeLayout(false);
            this.uiPanel3.ResumeLayout(false);
            this.uiPanel1.ResumeLayout(false);
            this.uiPanel2.ResumeLayout(false);
            this.ResumeLayout(false);
        }
    }
}
