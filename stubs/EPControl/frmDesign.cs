// Stand-in for the EP host library: the form that the designer lays over a performer whose
// window belongs to another program, so that it can be picked and moved.
using System;
using System.Drawing;
using System.Windows.Forms;

namespace EPControl
{
  public class frmDesign : Form
  {
    public frmDesign()
    {
      FormBorderStyle = FormBorderStyle.None;
      ShowInTaskbar = false;
      StartPosition = FormStartPosition.Manual;
      BackColor = Color.Gray;
    }

    //stays over the form that holds the performer
    public void SetOwner2(Control c)
    {
      Owner = c.FindForm();
    }
  }
}
