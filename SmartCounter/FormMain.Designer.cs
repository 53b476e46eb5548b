namespace SmartCounter
{
    partial class FormMain
    {
        private System.ComponentModel.IContainer components = null;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(FormMain));
            this.timerClear = new System.Windows.Forms.Timer(this.components);
            this.timerReport = new System.Windows.Forms.Timer(this.components);
            this.panelTop = new TGMTcontrols.GradientPanel();
            this.btn_recent = new TGMTcontrols.DefaultButton();
            this.tableCamera = new System.Windows.Forms.TableLayoutPanel();
            this.panelResult = new System.Windows.Forms.Panel();
            this.statusStrip1 = new System.Windows.Forms.StatusStrip();
            this.lblMessage = new System.Windows.Forms.ToolStripStatusLabel();
            this.panelTop.SuspendLayout();
            this.statusStrip1.SuspendLayout();
            this.SuspendLayout();
            // 
            // timerClear
            // 
            this.timerClear.Interval = 2000;
            this.timerClear.Tick += new System.EventHandler(this.timerClear_Tick);
            // 
            // timerReport
            // 
            this.timerReport.Interval = 30000;
            this.timerReport.Tick += new System.EventHandler(this.timerReport_Tick);
            // 
            // panelTop
            // 
            this.panelTop.BorderColor = System.Drawing.Color.DarkGray;
            this.panelTop.BorderThickness = 1;
            this.panelTop.Color1 = System.Drawing.Color.FromArgb(((int)(((byte)(250)))), ((int)(((byte)(250)))), ((int)(((byte)(250)))));
            this.panelTop.Color2 = System.Drawing.Color.FromArgb(((int)(((byte)(230)))), ((int)(((byte)(230)))), ((int)(((byte)(230)))));
            this.panelTop.Controls.Add(this.btn_recent);
            this.panelTop.Dock = System.Windows.Forms.DockStyle.Top;
            this.panelTop.GradientDirection = System.Drawing.Drawing2D.LinearGradientMode.Vertical;
            this.panelTop.Location = new System.Drawing.Point(0, 0);
            this.panelTop.Name = "panelTop";
            this.panelTop.Size = new System.Drawing.Size(1280, 46);
            this.panelTop.TabIndex = 0;
            // 
            // btn_recent
            // 
            this.btn_recent.Active1 = System.Drawing.Color.DodgerBlue;
            this.btn_recent.Active2 = System.Drawing.Color.DeepSkyBlue;
            this.btn_recent.BackColor = System.Drawing.Color.Transparent;
            this.btn_recent.Font = new System.Drawing.Font("Segoe UI", 12F, System.Drawing.FontStyle.Bold);
            this.btn_recent.ForeColor = System.Drawing.Color.White;
            this.btn_recent.Icon = global::SmartCounter.Properties.Resources.history_32;
            this.btn_recent.ImageLocation = new System.Drawing.Point(0, 0);
            this.btn_recent.ImageSize = new System.Drawing.Size(24, 24);
            this.btn_recent.Inactive1 = System.Drawing.Color.DeepSkyBlue;
            this.btn_recent.Inactive2 = System.Drawing.Color.DodgerBlue;
            this.btn_recent.Location = new System.Drawing.Point(6, 5);
            this.btn_recent.Name = "btn_recent";
            this.btn_recent.Radius = 6;
            this.btn_recent.Size = new System.Drawing.Size(110, 36);
            this.btn_recent.Stroke = 0;
            this.btn_recent.StrokeColor = System.Drawing.Color.Gray;
            this.btn_recent.TabIndex = 0;
            this.btn_recent.Text = "Recent";
            this.btn_recent.Transparency = false;
            this.btn_recent.Click += new System.EventHandler(this.btn_recent_Click);
            // 
            // tableCamera
            // 
            this.tableCamera.ColumnCount = 1;
            this.tableCamera.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tableCamera.Location = new System.Drawing.Point(0, 46);
            this.tableCamera.Name = "tableCamera";
            this.tableCamera.RowCount = 1;
            this.tableCamera.Size = new System.Drawing.Size(850, 692);
            this.tableCamera.TabIndex = 1;
            // 
            // panelResult
            // 
            this.panelResult.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(232)))), ((int)(((byte)(240)))), ((int)(((byte)(250)))));
            this.panelResult.Dock = System.Windows.Forms.DockStyle.Right;
            this.panelResult.Location = new System.Drawing.Point(850, 46);
            this.panelResult.Name = "panelResult";
            this.panelResult.Size = new System.Drawing.Size(430, 692);
            this.panelResult.TabIndex = 2;
            // 
            // statusStrip1
            // 
            this.statusStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.lblMessage});
            this.statusStrip1.Location = new System.Drawing.Point(0, 738);
            this.statusStrip1.Name = "statusStrip1";
            this.statusStrip1.Size = new System.Drawing.Size(1280, 22);
            this.statusStrip1.TabIndex = 3;
            // 
            // lblMessage
            // 
            this.lblMessage.Font = new System.Drawing.Font("Segoe UI", 10F);
            this.lblMessage.Name = "lblMessage";
            this.lblMessage.Size = new System.Drawing.Size(0, 17);
            // 
            // FormMain
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(1280, 760);
            this.Controls.Add(this.tableCamera);
            this.Controls.Add(this.panelResult);
            this.Controls.Add(this.statusStrip1);
            this.Controls.Add(this.panelTop);
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.Name = "FormMain";
            this.Text = "SmartCounter";
            this.WindowState = System.Windows.Forms.FormWindowState.Maximized;
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.FormMain_FormClosing);
            this.Load += new System.EventHandler(this.FormMain_Load);
            this.panelTop.ResumeLayout(false);
            this.statusStrip1.ResumeLayout(false);
            this.statusStrip1.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        private System.Windows.Forms.Timer timerClear;
        private System.Windows.Forms.Timer timerReport;
        private TGMTcontrols.GradientPanel panelTop;
        private TGMTcontrols.DefaultButton btn_recent;
        internal System.Windows.Forms.TableLayoutPanel tableCamera;
        private System.Windows.Forms.Panel panelResult;
        private System.Windows.Forms.StatusStrip statusStrip1;
        internal System.Windows.Forms.ToolStripStatusLabel lblMessage;
    }
}
