using System;

namespace Branelor.DigitalEventTool
{
	public class UIBitState : System.Windows.Forms.UserControl
	{
		/// <summary> 
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.IContainer components						=		null;
		private System.Windows.Forms.Label labelBit;
		private System.Windows.Forms.PictureBox pictureBoxBitState;
		private enBitState state;
		private int bitID = -1;
		public event Action<BitStateEventArgs> EvtBitState;

		public class BitStateEventArgs
		{
			public BitStateEventArgs(int bitID, enBitState state)
			{
				this.BitID					=		bitID;
				this.State					=		state;
			}
			public int BitID { get; private set; }
			public enBitState State { get; private set; }
		}

		public UIBitState(int bitID)
		{
			this.bitID =			bitID;				
			InitializeComponent();
			labelBit.Text			=		bitID.ToString();
		}

		public enBitState State
		{
			get { return state; }
			set
			{
				state				=		value;
				switch (state)
				{
					case enBitState.Ignore:
						pictureBoxBitState.Image		=		null;
						break;
					case enBitState.RisingEdge:
						pictureBoxBitState.Image		=		Branelor.DigitalEventTool.Properties.Resources.RisingEdge;
						break;
					case enBitState.FallingEdge:
						pictureBoxBitState.Image		=		Branelor.DigitalEventTool.Properties.Resources.FallingEdge;
						break;
					default:
						break;
				}
			}
		}

		private void OnBitStateClick(object sender, EventArgs e)
		{

			switch (state)
			{
				case enBitState.Ignore:
					pictureBoxBitState.Image			=			Branelor.DigitalEventTool.Properties.Resources.RisingEdge;
					state								=			enBitState.RisingEdge;
					break;
				case enBitState.RisingEdge:
					pictureBoxBitState.Image			=			Branelor.DigitalEventTool.Properties.Resources.FallingEdge;
					state								=			enBitState.FallingEdge;
					break;
				case enBitState.FallingEdge:
					pictureBoxBitState.Image			=			null;
					state								=			enBitState.Ignore;
					break;
				default:													 
					break;
			}

			if (EvtBitState != null)
			{
				EvtBitState(new BitStateEventArgs(bitID, state));
			}
		}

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
            this.labelBit = new System.Windows.Forms.Label();
            this.pictureBoxBitState = new System.Windows.Forms.PictureBox();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBoxBitState)).BeginInit();
            this.SuspendLayout();
            // 
            // labelBit
            // 
            this.labelBit.Location = new System.Drawing.Point(2, 36);
            this.labelBit.Name = "labelBit";
            this.labelBit.Size = new System.Drawing.Size(26, 13);
            this.labelBit.TabIndex = 1;
            this.labelBit.Text = "15";
            this.labelBit.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // pictureBoxBitState
            // 
            this.pictureBoxBitState.BackColor = System.Drawing.Color.White;
            this.pictureBoxBitState.BackgroundImageLayout = System.Windows.Forms.ImageLayout.None;
            this.pictureBoxBitState.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.pictureBoxBitState.Location = new System.Drawing.Point(2, 4);
            this.pictureBoxBitState.Name = "pictureBoxBitState";
            this.pictureBoxBitState.Size = new System.Drawing.Size(24, 24);
            this.pictureBoxBitState.SizeMode = System.Windows.Forms.PictureBoxSizeMode.CenterImage;
            this.pictureBoxBitState.TabIndex = 0;
            this.pictureBoxBitState.TabStop = false;
            this.pictureBoxBitState.Click += new System.EventHandler(this.OnBitStateClick);
            // 
            // UIBitState
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.Controls.Add(this.labelBit);
            this.Controls.Add(this.pictureBoxBitState);
            this.Name = "UIBitState";
            this.Size = new System.Drawing.Size(30, 54);
            ((System.ComponentModel.ISupportInitialize)(this.pictureBoxBitState)).EndInit();
            this.ResumeLayout(false);

		}

		#endregion
	}
}
