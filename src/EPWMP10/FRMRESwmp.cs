using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;

namespace EPWMP10
{
	/// <summary>
	/// Summary description for FRMRES.
	/// </summary>
	public class FRMRESwmp : Form
	{
      /// <summary>
      /// The image is read from this form's resources under the key "picWMP10.Image", so renaming
      /// the field or that resource entry breaks the load.
      /// </summary>
      private System.Windows.Forms.PictureBox picWMP10;

		public FRMRESwmp()
		{
         //
         // Required for Windows Form Designer support.
         //
         InitializeComponent();
      }
      /// <summary>
      /// Clean up any resources being used.
      /// </summary>
      protected override void Dispose( bool disposing )
      {
         base.Dispose( disposing );
      }

      #region Windows Form Designer generated code
      /// <summary>
      /// Required method for Designer support - do not modify
      /// the contents of this method with the code editor.
      /// </summary>
      private void InitializeComponent()
      {
         System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(FRMRESwmp));
         this.picWMP10 = new System.Windows.Forms.PictureBox();
         this.SuspendLayout();
         // 
         // picWMP10
         // 
         this.picWMP10.Image = ((System.Drawing.Image)(resources.GetObject("picWMP10.Image")));
         this.picWMP10.Location = new System.Drawing.Point(32, 24);
         this.picWMP10.Name = "picWMP10";
         this.picWMP10.Size = new System.Drawing.Size(36, 38);
         this.picWMP10.SizeMode = System.Windows.Forms.PictureBoxSizeMode.Zoom;
         this.picWMP10.TabIndex = 0;
         this.picWMP10.TabStop = false;
         // 
         // FRMRES
         // 
         this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
         this.ClientSize = new System.Drawing.Size(16, 16);
         this.ControlBox = false;
         this.Controls.Add(this.picWMP10);
         this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedToolWindow;
         this.Name = "FRMRES";
         this.Text = "FRMRES";
         this.ResumeLayout(false);

      }
      #endregion

   }
}
