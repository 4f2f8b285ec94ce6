namespace CMOS_MEA_Control
{
    partial class ViewLoad
    {
        /// <summary> 
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary> 
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Component Designer generated code

        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.labelDataSource = new System.Windows.Forms.Label();
            this.progressBarAdvDataSource = new Syncfusion.Windows.Forms.Tools.ProgressBarAdv();
            this.labelActivityTool = new System.Windows.Forms.Label();
            this.progressBarAdvActivityTool = new Syncfusion.Windows.Forms.Tools.ProgressBarAdv();
            this.labelCPU = new System.Windows.Forms.Label();
            this.progressBarAdvCPUUsage = new Syncfusion.Windows.Forms.Tools.ProgressBarAdv();
            this.progressBarAdvSpikeServerTool = new Syncfusion.Windows.Forms.Tools.ProgressBarAdv();
            this.labelSpikeSeverTool = new System.Windows.Forms.Label();
            this.progressBarAdvDiskSpace = new Syncfusion.Windows.Forms.Tools.ProgressBarAdv();
            this.label1 = new System.Windows.Forms.Label();
            this.label2 = new System.Windows.Forms.Label();
            this.label3 = new System.Windows.Forms.Label();
            this.label4 = new System.Windows.Forms.Label();
            this.progressBarAdvSpikeTool = new Syncfusion.Windows.Forms.Tools.ProgressBarAdv();
            this.label5 = new System.Windows.Forms.Label();
            this.progressBarAdvRecorder = new Syncfusion.Windows.Forms.Tools.ProgressBarAdv();
            this.label6 = new System.Windows.Forms.Label();
            ((System.ComponentModel.ISupportInitialize)(this.progressBarAdvDataSource)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.progressBarAdvActivityTool)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.progressBarAdvCPUUsage)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.progressBarAdvSpikeServerTool)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.progressBarAdvDiskSpace)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.progressBarAdvSpikeTool)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.progressBarAdvRecorder)).BeginInit();
            this.SuspendLayout();
            // 
            // labelDataSource
            // 
            this.labelDataSource.AutoSize = true;
            this.labelDataSource.Location = new System.Drawing.Point(7, 139);
            this.labelDataSource.Name = "labelDataSource";
            this.labelDataSource.Size = new System.Drawing.Size(67, 13);
            this.labelDataSource.TabIndex = 0;
            this.labelDataSource.Text = "Data Source";
            // 
            // progressBarAdvDataSource
            // 
            this.progressBarAdvDataSource.BackGradientEndColor = System.Drawing.Color.White;
            this.progressBarAdvDataSource.BackGradientStartColor = System.Drawing.Color.LightGray;
            this.progressBarAdvDataSource.BackgroundStyle = Syncfusion.Windows.Forms.Tools.ProgressBarBackgroundStyles.WindowsXP;
            this.progressBarAdvDataSource.BackMultipleColors = new System.Drawing.Color[] {
        System.Drawing.Color.Empty};
            this.progressBarAdvDataSource.BackSegments = false;
            this.progressBarAdvDataSource.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.progressBarAdvDataSource.CustomText = null;
            this.progressBarAdvDataSource.CustomWaitingRender = false;
            this.progressBarAdvDataSource.ForegroundImage = null;
            this.progressBarAdvDataSource.ForeSegments = false;
            this.progressBarAdvDataSource.GradientEndColor = System.Drawing.Color.Red;
            this.progressBarAdvDataSource.GradientStartColor = System.Drawing.Color.YellowGreen;
            this.progressBarAdvDataSource.Location = new System.Drawing.Point(95, 134);
            this.progressBarAdvDataSource.MultipleColors = new System.Drawing.Color[] {
        System.Drawing.Color.Empty};
            this.progressBarAdvDataSource.Name = "progressBarAdvDataSource";
            this.progressBarAdvDataSource.ProgressStyle = Syncfusion.Windows.Forms.Tools.ProgressBarStyles.Button;
            this.progressBarAdvDataSource.SegmentWidth = 1;
            this.progressBarAdvDataSource.Size = new System.Drawing.Size(181, 23);
            this.progressBarAdvDataSource.Step = 1;
            this.progressBarAdvDataSource.TabIndex = 1;
            this.progressBarAdvDataSource.Text = "progressBarAdv1";
            this.progressBarAdvDataSource.TextStyle = Syncfusion.Windows.Forms.Tools.ProgressBarTextStyles.Percentage;
            this.progressBarAdvDataSource.ThemesEnabled = true;
            this.progressBarAdvDataSource.Value = 0;
            this.progressBarAdvDataSource.WaitingGradientWidth = 400;
            // 
            // labelActivityTool
            // 
            this.labelActivityTool.AutoSize = true;
            this.labelActivityTool.Location = new System.Drawing.Point(7, 169);
            this.labelActivityTool.Name = "labelActivityTool";
            this.labelActivityTool.Size = new System.Drawing.Size(65, 13);
            this.labelActivityTool.TabIndex = 2;
            this.labelActivityTool.Text = "Activity Tool";
            // 
            // progressBarAdvActivityTool
            // 
            this.progressBarAdvActivityTool.BackGradientEndColor = System.Drawing.Color.White;
            this.progressBarAdvActivityTool.BackGradientStartColor = System.Drawing.Color.LightGray;
            this.progressBarAdvActivityTool.BackgroundStyle = Syncfusion.Windows.Forms.Tools.ProgressBarBackgroundStyles.WindowsXP;
            this.progressBarAdvActivityTool.BackMultipleColors = new System.Drawing.Color[] {
        System.Drawing.Color.Empty};
            this.progressBarAdvActivityTool.BackSegments = false;
            this.progressBarAdvActivityTool.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.progressBarAdvActivityTool.CustomText = null;
            this.progressBarAdvActivityTool.CustomWaitingRender = false;
            this.progressBarAdvActivityTool.ForegroundImage = null;
            this.progressBarAdvActivityTool.ForeSegments = false;
            this.progressBarAdvActivityTool.GradientEndColor = System.Drawing.Color.Red;
            this.progressBarAdvActivityTool.GradientStartColor = System.Drawing.Color.YellowGreen;
            this.progressBarAdvActivityTool.Location = new System.Drawing.Point(95, 163);
            this.progressBarAdvActivityTool.MultipleColors = new System.Drawing.Color[] {
        System.Drawing.Color.Empty};
            this.progressBarAdvActivityTool.Name = "progressBarAdvActivityTool";
            this.progressBarAdvActivityTool.ProgressStyle = Syncfusion.Windows.Forms.Tools.ProgressBarStyles.Button;
            this.progressBarAdvActivityTool.SegmentWidth = 1;
            this.progressBarAdvActivityTool.Size = new System.Drawing.Size(181, 23);
            this.progressBarAdvActivityTool.Step = 1;
            this.progressBarAdvActivityTool.TabIndex = 6;
            this.progressBarAdvActivityTool.Text = "progressBarAdv1";
            this.progressBarAdvActivityTool.TextStyle = Syncfusion.Windows.Forms.Tools.ProgressBarTextStyles.Percentage;
            this.progressBarAdvActivityTool.ThemesEnabled = true;
            this.progressBarAdvActivityTool.Value = 0;
            this.progressBarAdvActivityTool.WaitingGradientWidth = 400;
            // 
            // labelCPU
            // 
            this.labelCPU.AutoSize = true;
            this.labelCPU.Location = new System.Drawing.Point(7, 21);
            this.labelCPU.Name = "labelCPU";
            this.labelCPU.Size = new System.Drawing.Size(63, 13);
            this.labelCPU.TabIndex = 8;
            this.labelCPU.Text = "CPU Usage";
            // 
            // progressBarAdvCPUUsage
            // 
            this.progressBarAdvCPUUsage.BackGradientEndColor = System.Drawing.Color.White;
            this.progressBarAdvCPUUsage.BackGradientStartColor = System.Drawing.Color.LightGray;
            this.progressBarAdvCPUUsage.BackgroundStyle = Syncfusion.Windows.Forms.Tools.ProgressBarBackgroundStyles.WindowsXP;
            this.progressBarAdvCPUUsage.BackMultipleColors = new System.Drawing.Color[] {
        System.Drawing.Color.Empty};
            this.progressBarAdvCPUUsage.BackSegments = false;
            this.progressBarAdvCPUUsage.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.progressBarAdvCPUUsage.CustomText = null;
            this.progressBarAdvCPUUsage.CustomWaitingRender = false;
            this.progressBarAdvCPUUsage.ForegroundImage = null;
            this.progressBarAdvCPUUsage.ForeSegments = false;
            this.progressBarAdvCPUUsage.GradientEndColor = System.Drawing.Color.Red;
            this.progressBarAdvCPUUsage.GradientStartColor = System.Drawing.Color.YellowGreen;
            this.progressBarAdvCPUUsage.Location = new System.Drawing.Point(95, 16);
            this.progressBarAdvCPUUsage.MultipleColors = new System.Drawing.Color[] {
        System.Drawing.Color.Empty};
            this.progressBarAdvCPUUsage.Name = "progressBarAdvCPUUsage";
            this.progressBarAdvCPUUsage.ProgressStyle = Syncfusion.Windows.Forms.Tools.ProgressBarStyles.Button;
            this.progressBarAdvCPUUsage.SegmentWidth = 1;
            this.progressBarAdvCPUUsage.Size = new System.Drawing.Size(181, 23);
            this.progressBarAdvCPUUsage.Step = 1;
            this.progressBarAdvCPUUsage.TabIndex = 9;
            this.progressBarAdvCPUUsage.Text = "progressBarAdv1";
            this.progressBarAdvCPUUsage.TextStyle = Syncfusion.Windows.Forms.Tools.ProgressBarTextStyles.Percentage;
            this.progressBarAdvCPUUsage.ThemesEnabled = true;
            this.progressBarAdvCPUUsage.Value = 0;
            this.progressBarAdvCPUUsage.WaitingGradientWidth = 400;
            // 
            // progressBarAdvSpikeServerTool
            // 
            this.progressBarAdvSpikeServerTool.BackGradientEndColor = System.Drawing.Color.White;
            this.progressBarAdvSpikeServerTool.BackGradientStartColor = System.Drawing.Color.LightGray;
            this.progressBarAdvSpikeServerTool.BackgroundStyle = Syncfusion.Windows.Forms.Tools.ProgressBarBackgroundStyles.WindowsXP;
            this.progressBarAdvSpikeServerTool.BackMultipleColors = new System.Drawing.Color[] {
        System.Drawing.Color.Empty};
            this.progressBarAdvSpikeServerTool.BackSegments = false;
            this.progressBarAdvSpikeServerTool.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.progressBarAdvSpikeServerTool.CustomText = null;
            this.progressBarAdvSpikeServerTool.CustomWaitingRender = false;
            this.progressBarAdvSpikeServerTool.ForegroundImage = null;
            this.progressBarAdvSpikeServerTool.ForeSegments = false;
            this.progressBarAdvSpikeServerTool.GradientEndColor = System.Drawing.Color.Red;
            this.progressBarAdvSpikeServerTool.GradientStartColor = System.Drawing.Color.YellowGreen;
            this.progressBarAdvSpikeServerTool.Location = new System.Drawing.Point(95, 222);
            this.progressBarAdvSpikeServerTool.MultipleColors = new System.Drawing.Color[] {
        System.Drawing.Color.Empty};
            this.progressBarAdvSpikeServerTool.Name = "progressBarAdvSpikeServerTool";
            this.progressBarAdvSpikeServerTool.ProgressStyle = Syncfusion.Windows.Forms.Tools.ProgressBarStyles.Button;
            this.progressBarAdvSpikeServerTool.SegmentWidth = 1;
            this.progressBarAdvSpikeServerTool.Size = new System.Drawing.Size(181, 23);
            this.progressBarAdvSpikeServerTool.Step = 1;
            this.progressBarAdvSpikeServerTool.TabIndex = 10;
            this.progressBarAdvSpikeServerTool.Text = "progressBarAdv1";
            this.progressBarAdvSpikeServerTool.TextStyle = Syncfusion.Windows.Forms.Tools.ProgressBarTextStyles.Percentage;
            this.progressBarAdvSpikeServerTool.ThemesEnabled = true;
            this.progressBarAdvSpikeServerTool.Value = 0;
            this.progressBarAdvSpikeServerTool.WaitingGradientWidth = 400;
            // 
            // labelSpikeSeverTool
            // 
            this.labelSpikeSeverTool.AutoSize = true;
            this.labelSpikeSeverTool.Location = new System.Drawing.Point(7, 227);
            this.labelSpikeSeverTool.Name = "labelSpikeSeverTool";
            this.labelSpikeSeverTool.Size = new System.Drawing.Size(68, 13);
            this.labelSpikeSeverTool.TabIndex = 11;
            this.labelSpikeSeverTool.Text = "Spike Server";
            // 
            // progressBarAdvDiskSpace
            // 
            this.progressBarAdvDiskSpace.BackGradientEndColor = System.Drawing.Color.White;
            this.progressBarAdvDiskSpace.BackGradientStartColor = System.Drawing.Color.LightGray;
            this.progressBarAdvDiskSpace.BackgroundStyle = Syncfusion.Windows.Forms.Tools.ProgressBarBackgroundStyles.WindowsXP;
            this.progressBarAdvDiskSpace.BackMultipleColors = new System.Drawing.Color[] {
        System.Drawing.Color.Empty};
            this.progressBarAdvDiskSpace.BackSegments = false;
            this.progressBarAdvDiskSpace.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.progressBarAdvDiskSpace.CustomText = null;
            this.progressBarAdvDiskSpace.CustomWaitingRender = false;
            this.progressBarAdvDiskSpace.ForegroundImage = null;
            this.progressBarAdvDiskSpace.ForeSegments = false;
            this.progressBarAdvDiskSpace.GradientEndColor = System.Drawing.Color.Red;
            this.progressBarAdvDiskSpace.GradientStartColor = System.Drawing.Color.YellowGreen;
            this.progressBarAdvDiskSpace.Location = new System.Drawing.Point(95, 45);
            this.progressBarAdvDiskSpace.MultipleColors = new System.Drawing.Color[] {
        System.Drawing.Color.Empty};
            this.progressBarAdvDiskSpace.Name = "progressBarAdvDiskSpace";
            this.progressBarAdvDiskSpace.ProgressStyle = Syncfusion.Windows.Forms.Tools.ProgressBarStyles.Button;
            this.progressBarAdvDiskSpace.SegmentWidth = 1;
            this.progressBarAdvDiskSpace.Size = new System.Drawing.Size(181, 23);
            this.progressBarAdvDiskSpace.Step = 1;
            this.progressBarAdvDiskSpace.TabIndex = 13;
            this.progressBarAdvDiskSpace.Text = "progressBarAdv1";
            this.progressBarAdvDiskSpace.TextStyle = Syncfusion.Windows.Forms.Tools.ProgressBarTextStyles.Percentage;
            this.progressBarAdvDiskSpace.ThemesEnabled = true;
            this.progressBarAdvDiskSpace.Value = 0;
            this.progressBarAdvDiskSpace.WaitingGradientWidth = 400;
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(7, 50);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(62, 13);
            this.label1.TabIndex = 12;
            this.label1.Text = "Disk Space";
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Location = new System.Drawing.Point(283, 21);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(15, 13);
            this.label2.TabIndex = 14;
            this.label2.Text = "%";
            // 
            // label3
            // 
            this.label3.AutoSize = true;
            this.label3.Location = new System.Drawing.Point(283, 50);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(22, 13);
            this.label3.TabIndex = 15;
            this.label3.Text = "GB";
            // 
            // label4
            // 
            this.label4.AutoSize = true;
            this.label4.Location = new System.Drawing.Point(7, 199);
            this.label4.Name = "label4";
            this.label4.Size = new System.Drawing.Size(58, 13);
            this.label4.TabIndex = 17;
            this.label4.Text = "Spike Tool";
            // 
            // progressBarAdvSpikeTool
            // 
            this.progressBarAdvSpikeTool.BackGradientEndColor = System.Drawing.Color.White;
            this.progressBarAdvSpikeTool.BackGradientStartColor = System.Drawing.Color.LightGray;
            this.progressBarAdvSpikeTool.BackgroundStyle = Syncfusion.Windows.Forms.Tools.ProgressBarBackgroundStyles.WindowsXP;
            this.progressBarAdvSpikeTool.BackMultipleColors = new System.Drawing.Color[] {
        System.Drawing.Color.Empty};
            this.progressBarAdvSpikeTool.BackSegments = false;
            this.progressBarAdvSpikeTool.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.progressBarAdvSpikeTool.CustomText = null;
            this.progressBarAdvSpikeTool.CustomWaitingRender = false;
            this.progressBarAdvSpikeTool.ForegroundImage = null;
            this.progressBarAdvSpikeTool.ForeSegments = false;
            this.progressBarAdvSpikeTool.GradientEndColor = System.Drawing.Color.Red;
            this.progressBarAdvSpikeTool.GradientStartColor = System.Drawing.Color.YellowGreen;
            this.progressBarAdvSpikeTool.Location = new System.Drawing.Point(95, 193);
            this.progressBarAdvSpikeTool.MultipleColors = new System.Drawing.Color[] {
        System.Drawing.Color.Empty};
            this.progressBarAdvSpikeTool.Name = "progressBarAdvSpikeTool";
            this.progressBarAdvSpikeTool.ProgressStyle = Syncfusion.Windows.Forms.Tools.ProgressBarStyles.Button;
            this.progressBarAdvSpikeTool.SegmentWidth = 1;
            this.progressBarAdvSpikeTool.Size = new System.Drawing.Size(181, 23);
            this.progressBarAdvSpikeTool.Step = 1;
            this.progressBarAdvSpikeTool.TabIndex = 16;
            this.progressBarAdvSpikeTool.Text = "progressBarAdv1";
            this.progressBarAdvSpikeTool.TextStyle = Syncfusion.Windows.Forms.Tools.ProgressBarTextStyles.Percentage;
            this.progressBarAdvSpikeTool.ThemesEnabled = true;
            this.progressBarAdvSpikeTool.Value = 0;
            this.progressBarAdvSpikeTool.WaitingGradientWidth = 400;
            // 
            // label5
            // 
            this.label5.AutoSize = true;
            this.label5.Location = new System.Drawing.Point(7, 79);
            this.label5.Name = "label5";
            this.label5.Size = new System.Drawing.Size(82, 13);
            this.label5.TabIndex = 19;
            this.label5.Text = "Recorder Buffer";
            // 
            // progressBarAdvRecorder
            // 
            this.progressBarAdvRecorder.BackGradientEndColor = System.Drawing.Color.White;
            this.progressBarAdvRecorder.BackGradientStartColor = System.Drawing.Color.LightGray;
            this.progressBarAdvRecorder.BackgroundStyle = Syncfusion.Windows.Forms.Tools.ProgressBarBackgroundStyles.WindowsXP;
            this.progressBarAdvRecorder.BackMultipleColors = new System.Drawing.Color[] {
        System.Drawing.Color.Empty};
            this.progressBarAdvRecorder.BackSegments = false;
            this.progressBarAdvRecorder.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.progressBarAdvRecorder.CustomText = null;
            this.progressBarAdvRecorder.CustomWaitingRender = false;
            this.progressBarAdvRecorder.ForegroundImage = null;
            this.progressBarAdvRecorder.ForeSegments = false;
            this.progressBarAdvRecorder.GradientEndColor = System.Drawing.Color.YellowGreen;
            this.progressBarAdvRecorder.GradientStartColor = System.Drawing.Color.YellowGreen;
            this.progressBarAdvRecorder.Location = new System.Drawing.Point(95, 74);
            this.progressBarAdvRecorder.MultipleColors = new System.Drawing.Color[] {
        System.Drawing.Color.Empty};
            this.progressBarAdvRecorder.Name = "progressBarAdvRecorder";
            this.progressBarAdvRecorder.ProgressStyle = Syncfusion.Windows.Forms.Tools.ProgressBarStyles.Button;
            this.progressBarAdvRecorder.SegmentWidth = 1;
            this.progressBarAdvRecorder.Size = new System.Drawing.Size(181, 23);
            this.progressBarAdvRecorder.Step = 1;
            this.progressBarAdvRecorder.TabIndex = 18;
            this.progressBarAdvRecorder.Text = "progressBarAdv1";
            this.progressBarAdvRecorder.TextStyle = Syncfusion.Windows.Forms.Tools.ProgressBarTextStyles.Percentage;
            this.progressBarAdvRecorder.ThemesEnabled = true;
            this.progressBarAdvRecorder.Value = 0;
            this.progressBarAdvRecorder.WaitingGradientWidth = 400;
            // 
            // label6
            // 
            this.label6.AutoSize = true;
            this.label6.Location = new System.Drawing.Point(286, 79);
            this.label6.Name = "label6";
            this.label6.Size = new System.Drawing.Size(20, 13);
            this.label6.TabIndex = 20;
            this.label6.Text = "ms";
            // 
            // ViewLoad
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.label6);
            this.Controls.Add(this.label5);
            this.Controls.Add(this.progressBarAdvRecorder);
            this.Controls.Add(this.label4);
            this.Controls.Add(this.progressBarAdvSpikeTool);
            this.Controls.Add(this.label3);
            this.Controls.Add(this.label2);
            this.Controls.Add(this.progressBarAdvDiskSpace);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.labelSpikeSeverTool);
            this.Controls.Add(this.progressBarAdvSpikeServerTool);
            this.Controls.Add(this.progressBarAdvCPUUsage);
            this.Controls.Add(this.labelCPU);
            this.Controls.Add(this.progressBarAdvActivityTool);
            this.Controls.Add(this.labelActivityTool);
            this.Controls.Add(this.progressBarAdvDataSource);
            this.Controls.Add(this.labelDataSource);
            this.Name = "ViewLoad";
            this.Size = new System.Drawing.Size(348, 332);
            ((System.ComponentModel.ISupportInitialize)(this.progressBarAdvDataSource)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.progressBarAdvActivityTool)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.progressBarAdvCPUUsage)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.progressBarAdvSpikeServerTool)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.progressBarAdvDiskSpace)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.progressBarAdvSpikeTool)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.progressBarAdvRecorder)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private System.Windows.Forms.Label labelDataSource;
        private Syncfusion.Windows.Forms.Tools.ProgressBarAdv progressBarAdvDataSource;
        private System.Windows.Forms.Label labelActivityTool;
        private Syncfusion.Windows.Forms.Tools.ProgressBarAdv progressBarAdvActivityTool;
        private System.Windows.Forms.Label labelCPU;
        private Syncfusion.Windows.Forms.Tools.ProgressBarAdv progressBarAdvCPUUsage;
        private Syncfusion.Windows.Forms.Tools.ProgressBarAdv progressBarAdvSpikeServerTool;
        private System.Windows.Forms.Label labelSpikeSeverTool;
        private Syncfusion.Windows.Forms.Tools.ProgressBarAdv progressBarAdvDiskSpace;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.Label label3;
        private System.Windows.Forms.Label label4;
        private Syncfusion.Windows.Forms.Tools.ProgressBarAdv progressBarAdvSpikeTool;
        private System.Windows.Forms.Label label5;
        private Syncfusion.Windows.Forms.Tools.ProgressBarAdv progressBarAdvRecorder;
        private System.Windows.Forms.Label label6;
    }
}
