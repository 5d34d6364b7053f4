// GP_TemperatureStatistics.Designer.cs: designer generated code
namespace Galapagos.GUI
{
	partial class GP_TemperatureStatistics
	{
		/// <summary> 
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.IContainer components;

		private System.Windows.Forms.ImageList TemperatureFrames;

		/// <summary> 
		/// Clean up any resources being used.
		/// </summary>
		/// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
		protected override void Dispose( bool disposing )
		{
			if (disposing && (components != null))
			{
				components.Dispose();
			}
			base.Dispose( disposing );
		}

		#region Component Designer generated code
		
		/// <summary> 
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(GP_TemperatureStatistics));
			this.TemperatureFrames = new System.Windows.Forms.ImageList(this.components);
			this.SuspendLayout();
			// 
			// TemperatureFrames
			// 
			this.TemperatureFrames.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("TemperatureFrames.ImageStream")));
			this.TemperatureFrames.TransparentColor = System.Drawing.Color.Transparent;
			this.TemperatureFrames.Images.SetKeyName(0, "100.png");
			this.TemperatureFrames.Images.SetKeyName(1, "99.png");
			this.TemperatureFrames.Images.SetKeyName(2, "98.png");
			this.TemperatureFrames.Images.SetKeyName(3, "97.png");
			this.TemperatureFrames.Images.SetKeyName(4, "96.png");
			this.TemperatureFrames.Images.SetKeyName(5, "95.png");
			this.TemperatureFrames.Images.SetKeyName(6, "94.png");
			this.TemperatureFrames.Images.SetKeyName(7, "93.png");
			this.TemperatureFrames.Images.SetKeyName(8, "92.png");
			this.TemperatureFrames.Images.SetKeyName(9, "91.png");
			this.TemperatureFrames.Images.SetKeyName(10, "90.png");
			this.TemperatureFrames.Images.SetKeyName(11, "89.png");
			this.TemperatureFrames.Images.SetKeyName(12, "88.png");
			this.TemperatureFrames.Images.SetKeyName(13, "87.png");
			this.TemperatureFrames.Images.SetKeyName(14, "86.png");
			this.TemperatureFrames.Images.SetKeyName(15, "85.png");
			this.TemperatureFrames.Images.SetKeyName(16, "84.png");
			this.TemperatureFrames.Images.SetKeyName(17, "83.png");
			this.TemperatureFrames.Images.SetKeyName(18, "82.png");
			this.TemperatureFrames.Images.SetKeyName(19, "81.png");
			this.TemperatureFrames.Images.SetKeyName(20, "80.png");
			this.TemperatureFrames.Images.SetKeyName(21, "79.png");
			this.TemperatureFrames.Images.SetKeyName(22, "78.png");
			this.TemperatureFrames.Images.SetKeyName(23, "77.png");
			this.TemperatureFrames.Images.SetKeyName(24, "76.png");
			this.TemperatureFrames.Images.SetKeyName(25, "75.png");
			this.TemperatureFrames.Images.SetKeyName(26, "74.png");
			this.TemperatureFrames.Images.SetKeyName(27, "73.png");
			this.TemperatureFrames.Images.SetKeyName(28, "72.png");
			this.TemperatureFrames.Images.SetKeyName(29, "71.png");
			this.TemperatureFrames.Images.SetKeyName(30, "70.png");
			this.TemperatureFrames.Images.SetKeyName(31, "69.png");
			this.TemperatureFrames.Images.SetKeyName(32, "68.png");
			this.TemperatureFrames.Images.SetKeyName(33, "67.png");
			this.TemperatureFrames.Images.SetKeyName(34, "66.png");
			this.TemperatureFrames.Images.SetKeyName(35, "65.png");
			this.TemperatureFrames.Images.SetKeyName(36, "64.png");
			this.TemperatureFrames.Images.SetKeyName(37, "63.png");
			this.TemperatureFrames.Images.SetKeyName(38, "62.png");
			this.TemperatureFrames.Images.SetKeyName(39, "61.png");
			this.TemperatureFrames.Images.SetKeyName(40, "60.png");
			this.TemperatureFrames.Images.SetKeyName(41, "55.png");
			this.TemperatureFrames.Images.SetKeyName(42, "50.png");
			this.TemperatureFrames.Images.SetKeyName(43, "45.png");
			this.TemperatureFrames.Images.SetKeyName(44, "40.png");
			this.TemperatureFrames.Images.SetKeyName(45, "35.png");
			// 
			// GP_TemperatureStatistics
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.Name = "GP_TemperatureStatistics";
			this.Size = new System.Drawing.Size(211, 210);
			this.ResumeLayout(false);

		}

		#endregion
	}
}
