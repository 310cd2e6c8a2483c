// The managed half of the user32.dll stand-in (user32.c): on Windows a control
// takes WM_SETTEXT into its Text by itself; Mono's Control does not, so this
// message filter does it. Compile this file in and call
// clsWindowTextFilter.Install() at the top of Main.
using System;
using System.Text;
using System.Windows.Forms;
using System.Runtime.InteropServices;

namespace EPControl
{
  internal class clsWindowTextFilter : IMessageFilter
  {
    private const int WM_SETTEXT = 0x000C;

    [DllImport("user32.dll", EntryPoint="GetWindowText")]
    private static extern int GetWindowText(IntPtr hWnd, byte[] buf, int max);

    //installs the filter; before WinForms starts, so that MONO_XSYNC takes:
    //without it Mono sends a Text change to the X server late and the other
    //program reads the previous text
    public static void Install()
    {
      Environment.SetEnvironmentVariable("MONO_XSYNC", "1");
      Application.AddMessageFilter(new clsWindowTextFilter());
    }

    //the text of a window of this or another program, "" when there is none
    public static string GetText(IntPtr hWnd)
    {
      byte[] buf = new byte[65536];
      int n = GetWindowText(hWnd, buf, buf.Length);
      return Encoding.UTF8.GetString(buf, 0, n);
    }

    public bool PreFilterMessage(ref Message m)
    {
      if (m.Msg != WM_SETTEXT)
        return false;
      Control c = Control.FromHandle(m.HWnd);
      if (c != null)
        c.Text = GetText(m.HWnd);
      // Returning true keeps the message from the control's own WndProc; on Windows the control
      // handles WM_SETTEXT there.
      return true;
    }
  }
}
