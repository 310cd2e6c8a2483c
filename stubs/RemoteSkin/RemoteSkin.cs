// Stand-in for RemoteSkin.exe, the program that hosted Windows Media Player for
// the WMP10 performer (src/EPWMP10/EPWMP10.cs). It decodes nothing: every media
// "plays" for clsPlayList.PlaySeconds; a local file that is missing cannot be
// opened. It answers the performer's window messages
// through the user32.dll stand-in (stubs/user32).
// Start: RemoteSkin.exe <performer handle>
using System;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using System.Runtime.InteropServices;
using EPControl;

namespace RemoteSkin
{
  /// <summary>
  /// Runs a borderless form that stands in for the player process. Main takes the performer's
  /// window handle from the first argument, returns 1 when that argument is missing, not a number
  /// or zero, and otherwise runs frmPlayer. frmPlayer keeps a clsPlayList, a current index, a play
  /// state and a position. Its WndProc answers each request with WM_WMPRET or with its own reply
  /// message posted to the performer's handle, and sends text back with WM_SETTEXT. A 250 ms timer
  /// moves the position and goes on to the next item at the end. A 1 s timer ends the process once
  /// the performer's window is gone.
  /// </summary>
  public class clsProgram
  {
    [STAThread]
    public static int Main(string[] args)
    {
      long n;
      if (args.Length < 1 || !long.TryParse(args[0], out n) || n == 0)
        return 1;
      //its windows must be on the X server when the performer is told of them
      Environment.SetEnvironmentVariable("MONO_XSYNC", "1");
      //Mono prints X errors and warnings on the console, the start program's
      Console.SetOut(TextWriter.Null);
      Console.SetError(TextWriter.Null);
      Application.Run(new frmPlayer(new IntPtr(n)));
      return 0;
    }
  }

  public class frmPlayer : Form
  {
    [DllImport("user32.dll", EntryPoint="PostMessage")]
    private static extern int PostMessage(IntPtr hWnd, uint Msg, int wParam, int lParam);

    [DllImport("user32.dll", EntryPoint="SendMessage")]
    private static extern int SendMessage(IntPtr hWnd, uint Msg, int wParam, string lParam);

    [DllImport("user32.dll", EntryPoint="IsWindow")]
    private static extern bool IsWindow(IntPtr hWnd);

    //messages, as in EPWMP10.cs
    private const int WM_SETTEXT = 0x000C;
    private const int WM_CLOSE = 0x0010;
    private const int WM_USER = 0x0400;
    private const int WM_WMPWIN = WM_USER+3;
    private const int WM_WMPOPENSTATE = WM_USER+4;
    private const int WM_WMPPLAYSTATE = WM_USER+5;
    private const int WM_WMPCONT = WM_USER+6;
    private const int WM_READY = WM_USER+7;
    private const int WM_WMPADD = WM_USER+9;
    private const int WM_WMPGET = WM_USER+10;
    private const int WM_WMPPLAYCMD = WM_USER+12;
    private const int WM_WMPRET = WM_USER+14;
    private const int WM_WMPINLIST = WM_USER+15;
    private const int WM_WMPSKIN = WM_USER+16;
    private const int WM_WMPPLAYING = WM_USER+17;
    private const int WM_WMPDELIDX = WM_USER+18;
    private const int WM_WMPERROR = WM_USER+19;
    private const int WM_WMPKEYDOWN = WM_USER+20;
    private const int WM_WMPKEYUP = WM_USER+21;
    private const int WM_WMPMOUSEDOWN = WM_USER+22;
    private const int WM_WMPMOUSEMOVE = WM_USER+23;
    private const int WM_WMPMOUSEUP = WM_USER+24;
    private const int WM_WMPMOUSEKEYS = WM_USER+25;
    private const int WM_WMPDBLCLICK = WM_USER+26;
    private const int WM_WMPPAYURL = WM_USER+27;
    private const int WM_WMPCLEAR = WM_USER+28;
    private const int WM_WMPATTVALUE = WM_USER+33;
    private const int WM_WMPCURIDX = WM_USER+36;
    private const int WM_WMPCLICK = WM_USER+37;
    private const int WM_WMPCURURL = WM_USER+39;
    private const int WM_WMPGETATTRS = WM_USER+40;

    //play commands
    private const int PLAY_PLAY = 0;
    private const int PLAY_STOP = 1;
    private const int PLAY_FF = 2;
    private const int PLAY_FBK = 3;
    private const int PLAY_NEXT = 4;
    private const int PLAY_PREV = 5;
    private const int PLAY_SPOS = 6;
    private const int PLAY_BEGIN = 7;
    private const int PLAY_END = 8;
    private const int PLAY_PAUSE = 9;

    //play states
    private const int Stopped = 1;
    private const int Paused = 2;
    private const int Playing = 3;
    private const int ScanForward = 4;
    private const int ScanReverse = 5;
    private const int MediaEnded = 8;
    private const int Transitioning = 9;
    private const int Ready = 10;
    private static readonly string[] StateNames = { "Undefined", "Stopped", "Paused",
      "Playing", "ScanForward", "ScanReverse", "Buffering", "Waiting", "MediaEnded",
      "Transitioning", "Ready", "Reconnecting" };

    //open states
    private const int PlaylistChanged = 7;
    private const int MediaChanging = 8;
    private const int MediaOpen = 13;

    //error codes in WM_WMPRET
    public const int ERR_NOTHING = 1;   //nothing to play: an empty list or no media open
    public const int ERR_INDEX = 2;     //an index out of range
    public const int ERR_ATTRIBUTE = 3; //an unknown attribute name
    public const int ERR_SKIN = 4;      //a missing skin file
    public const int ERR_UIMODE = 5;    //a UI mode other than 0..4
    public const int ERR_REQUEST = 6;   //an unknown play command or an empty media name

    private IntPtr hPerformer;
    private clsPlayList list = new clsPlayList();
    private int nCurrent = 0;
    private int nState = Ready;
    private int nPositionMs = 0;
    private int nUIMode = 3;
    private string sSkin = "";
    private Point ptMouse = Point.Empty;

    private Label lbInfo = new Label();
    private Panel pnButtons = new Panel();
    private Timer tmPlay = new Timer();
    private Timer tmWatch = new Timer();

    public frmPlayer(IntPtr hPerformer)
    {
      this.hPerformer = hPerformer;
      Text = "RemoteSkin";
      FormBorderStyle = FormBorderStyle.None;
      ShowInTaskbar = false;
      StartPosition = FormStartPosition.Manual;
      Location = new Point(0, 0);
      ClientSize = new Size(320, 200);
      KeyPreview = true;

      string[] names = { "|<", "Play", "Pause", "Stop", ">|" };
      int[] cmds = { PLAY_PREV, PLAY_PLAY, PLAY_PAUSE, PLAY_STOP, PLAY_NEXT };
      pnButtons.Dock = DockStyle.Bottom;
      pnButtons.Height = 28;
      for (int i = 0; i < names.Length; i++)
      {
        Button bt = new Button();
        bt.Text = names[i];
        bt.Tag = cmds[i];
        bt.SetBounds(2 + i * 62, 2, 60, 24);
        bt.Click += new EventHandler(button_Click);
        pnButtons.Controls.Add(bt);
      }
      lbInfo.Dock = DockStyle.Fill;
      lbInfo.TextAlign = ContentAlignment.MiddleCenter;
      lbInfo.BackColor = Color.Black;
      lbInfo.ForeColor = Color.White;
      lbInfo.MouseDown += new MouseEventHandler(info_MouseDown);
      lbInfo.MouseMove += new MouseEventHandler(info_MouseMove);
      lbInfo.MouseUp += new MouseEventHandler(info_MouseUp);
      lbInfo.Click += new EventHandler(info_Click);
      lbInfo.DoubleClick += new EventHandler(info_DoubleClick);
      Controls.Add(lbInfo);
      Controls.Add(pnButtons);

      tmPlay.Interval = 250;
      tmPlay.Tick += new EventHandler(tmPlay_Tick);
      tmWatch.Interval = 1000;
      tmWatch.Tick += new EventHandler(tmWatch_Tick);
    }

    protected override void OnShown(EventArgs e)
    {
      base.OnShown(e);
      string s = clsWindowTextFilter.GetText(hPerformer);
      if (s.StartsWith("file://") && File.Exists(s.Substring(7)))
      {
        sSkin = s.Substring(7);
        nUIMode = 4;
      }
      showUI();
      post(WM_WMPWIN, Handle.ToInt32(), 0);
      post(WM_READY, 0, 0);
      //the list kept from the last run is new to the performer
      if (list.Count > 0)
        post(WM_WMPOPENSTATE, 0, PlaylistChanged);
      tmPlay.Start();
      tmWatch.Start();
    }

    #region talking to the performer
    private void post(int msg, int wParam, int lParam)
    {
      PostMessage(hPerformer, (uint)msg, wParam, lParam);
    }

    private void setText(string s)
    {
      SendMessage(hPerformer, WM_SETTEXT, 0, s);
    }

    private void answer(int nError)
    {
      post(WM_WMPRET, nError, 0);
    }

    private void setState(int n)
    {
      nState = n;
      post(WM_WMPPLAYSTATE, 0, n);
      showInfo();
    }

    private bool hasMediaOpen()
    {
      return nState == Playing || nState == Paused || nState == ScanForward || nState == ScanReverse;
    }

    private bool isBusy()
    {
      return hasMediaOpen() || nState == Transitioning;
    }
    #endregion

    #region requests
    protected override void WndProc(ref Message m)
    {
      int w = (int)m.WParam.ToInt64();
      int l = (int)m.LParam.ToInt64();
      string s;
      switch (m.Msg)
      {
        case WM_CLOSE:
          Close();
          return;
        case WM_WMPPLAYCMD:
          answer(playCommand(w, l));
          return;
        case WM_WMPPAYURL:
          s = clsWindowTextFilter.GetText(hPerformer);
          if (s.Length == 0)
          {
            answer(ERR_REQUEST);
            return;
          }
          list.Clear();
          list.Add(s);
          nCurrent = 0;
          post(WM_WMPOPENSTATE, 0, PlaylistChanged);
          openCurrent();
          answer(0);
          return;
        case WM_WMPADD:
          s = clsWindowTextFilter.GetText(hPerformer);
          if (s.Length == 0)
          {
            answer(ERR_REQUEST);
            return;
          }
          list.Add(s);
          setText(clsPlayList.Attributes(s));
          post(WM_WMPADD, 0, 0);
          answer(0);
          showInfo();
          return;
        case WM_WMPDELIDX:
          answer(delete(w));
          return;
        case WM_WMPCLEAR:
          list.Clear();
          nCurrent = 0;
          if (isBusy())
            setState(Stopped);
          answer(0);
          showInfo();
          return;
        case WM_WMPCURIDX:
          if (l == 0)
          {
            post(WM_WMPCURIDX, list.Count > 0 ? nCurrent : -1, 0);
            answer(0);
          }
          else if (w < 0 || w >= list.Count)
            answer(ERR_INDEX);
          else
          {
            nCurrent = w;
            if (isBusy())
              openCurrent();
            answer(0);
            showInfo();
          }
          return;
        case WM_WMPATTVALUE:
          if (list.Count == 0)
          {
            answer(ERR_NOTHING);
            return;
          }
          s = clsPlayList.Attribute(list[nCurrent], clsWindowTextFilter.GetText(hPerformer));
          if (s == null)
          {
            answer(ERR_ATTRIBUTE);
            return;
          }
          setText(s);
          post(WM_WMPATTVALUE, 0, 0);
          answer(0);
          return;
        case WM_WMPCURURL:
          setText(list.Count > 0 ? list[nCurrent] : "");
          post(WM_WMPCURURL, 0, 0);
          answer(0);
          return;
        case WM_WMPINLIST:
          post(WM_WMPINLIST, list.Contains(clsWindowTextFilter.GetText(hPerformer)) ? 1 : 0, 0);
          answer(0);
          return;
        case WM_WMPSKIN:
          answer(setUIMode(w));
          return;
        //an error code before the answer, which the performer waits for
        case WM_WMPGET:
          if (w < 0 || w >= list.Count)
            answer(ERR_INDEX);
          else
          {
            setText(list[w]);
            answer(0);
          }
          post(WM_WMPGET, 0, 0);
          return;
        //answered by their own message
        case WM_WMPCONT:
          post(WM_WMPCONT, list.Count, 0);
          return;
        case WM_WMPPLAYING:
          post(WM_WMPPLAYING, 0, nState);
          return;
        case WM_WMPGETATTRS:
          setText(w >= 0 && w < list.Count ? clsPlayList.Attributes(list[w]) : "");
          post(WM_WMPGETATTRS, 0, 0);
          post(WM_WMPGET, 0, 0);
          return;
      }
      base.WndProc(ref m);
    }

    private int playCommand(int nCmd, int lParam)
    {
      if (nCmd < PLAY_PLAY || nCmd > PLAY_PAUSE)
        return ERR_REQUEST;
      if (nCmd == PLAY_STOP)
      {
        nPositionMs = 0;
        if (isBusy())
          setState(Stopped);
        return 0;
      }
      if (list.Count == 0)
        return ERR_NOTHING;
      switch (nCmd)
      {
        case PLAY_PLAY:
          if (nState == Paused || nState == ScanForward || nState == ScanReverse)
            setState(Playing);
          else if (nState != Playing)
            openCurrent();
          return 0;
        case PLAY_NEXT:
        case PLAY_PREV:
          nCurrent = (nCurrent + (nCmd == PLAY_NEXT ? 1 : list.Count - 1)) % list.Count;
          if (isBusy())
            openCurrent();
          showInfo();
          return 0;
      }
      if (!hasMediaOpen())
        return ERR_NOTHING;
      switch (nCmd)
      {
        case PLAY_FF:
          setState(ScanForward);
          break;
        case PLAY_FBK:
          setState(ScanReverse);
          break;
        case PLAY_SPOS:
          nPositionMs = Math.Max(0, Math.Min(lParam * 1000, clsPlayList.PlaySeconds * 1000));
          break;
        case PLAY_BEGIN:
          nPositionMs = 0;
          break;
        case PLAY_END:
          nPositionMs = clsPlayList.PlaySeconds * 1000;
          break;
        case PLAY_PAUSE:
          if (nState != Paused)
            setState(Paused);
          break;
      }
      showInfo();
      return 0;
    }

    private int delete(int n)
    {
      if (n < 0 || n >= list.Count)
        return ERR_INDEX;
      list.RemoveAt(n);
      if (n < nCurrent)
        nCurrent--;
      else if (n == nCurrent)
      {
        if (nCurrent >= list.Count)
          nCurrent = 0;
        //the media that was playing is gone: play on with the one in its place
        if (hasMediaOpen())
        {
          if (list.Count > 0)
            openCurrent();
          else
          {
            setState(Stopped);
            setState(Ready);
          }
        }
      }
      showInfo();
      return 0;
    }

    private int setUIMode(int nMode)
    {
      if (nMode < 0 || nMode > 4)
        return ERR_UIMODE;
      if (nMode == 4)
      {
        string s = clsWindowTextFilter.GetText(hPerformer);
        if (s.StartsWith("file://"))
          s = s.Substring(7);
        if (s.Length == 0 || !File.Exists(s))
          return ERR_SKIN;
        sSkin = s;
      }
      nUIMode = nMode;
      showUI();
      return 0;
    }
    #endregion

    #region playing
    //opens the current media and plays it; one that cannot be opened gives
    //WM_WMPERROR and stays Transitioning (the performer then deletes it)
    private void openCurrent()
    {
      post(WM_WMPOPENSTATE, 0, MediaChanging);
      setState(Transitioning);
      nPositionMs = 0;
      string s = list[nCurrent];
      if (!clsPlayList.CanOpen(s))
      {
        post(WM_WMPERROR, 0, 0);
        return;
      }
      setText(s);
      post(WM_WMPCURURL, 0, 0);
      post(WM_WMPOPENSTATE, 0, MediaOpen);
      setState(Playing);
    }

    private void tmPlay_Tick(object sender, EventArgs e)
    {
      if (nState == Playing)
        nPositionMs += tmPlay.Interval;
      else if (nState == ScanForward)
        nPositionMs += tmPlay.Interval * 5;
      else if (nState == ScanReverse)
        nPositionMs = Math.Max(0, nPositionMs - tmPlay.Interval * 5);
      else
        return;
      if (nPositionMs < clsPlayList.PlaySeconds * 1000)
      {
        showInfo();
        return;
      }
      setState(MediaEnded);
      if (nCurrent + 1 < list.Count)
      {
        nCurrent++;
        openCurrent();
      }
      else
      {
        nCurrent = 0;
        nPositionMs = 0;
        setState(Stopped);
        setState(Ready);
      }
    }

    //no orphan: it ends when the performer's window is gone; its own embedded
    //windows went with it, so Close would not end the message loop
    private void tmWatch_Tick(object sender, EventArgs e)
    {
      if (!IsWindow(hPerformer))
        Environment.Exit(0);
    }
    #endregion

    #region its window
    private void showUI()
    {
      pnButtons.Visible = (nUIMode == 2 || nUIMode == 3);
      Visible = (nUIMode != 0);
      showInfo();
    }

    private void showInfo()
    {
      string s = list.Count > 0 ? clsPlayList.Title(list[nCurrent]) : "(no media)";
      s += "\n" + StateNames[nState];
      if (hasMediaOpen())
        s += string.Format("  {0:0.0} / {1} s", nPositionMs / 1000.0, clsPlayList.PlaySeconds);
      if (nUIMode == 4)
        s += "\nskin: " + Path.GetFileName(sSkin);
      lbInfo.Text = s;
    }

    private void button_Click(object sender, EventArgs e)
    {
      playCommand((int)((Button)sender).Tag, 0);
    }

    private static int shiftBits(Keys k)
    {
      return ((k & Keys.Shift) != 0 ? 1 : 0) | ((k & Keys.Control) != 0 ? 2 : 0) | ((k & Keys.Alt) != 0 ? 4 : 0);
    }

    private void postMouse(int msg, MouseEventArgs e)
    {
      MouseButtons b = Control.MouseButtons | e.Button;
      int nButtons = ((b & MouseButtons.Left) != 0 ? 1 : 0) | ((b & MouseButtons.Right) != 0 ? 2 : 0)
        | ((b & MouseButtons.Middle) != 0 ? 4 : 0);
      ptMouse = e.Location;
      post(WM_WMPMOUSEKEYS, nButtons, shiftBits(Control.ModifierKeys));
      post(msg, e.X, e.Y);
    }

    private void info_MouseDown(object sender, MouseEventArgs e)
    {
      postMouse(WM_WMPMOUSEDOWN, e);
    }

    private void info_MouseMove(object sender, MouseEventArgs e)
    {
      postMouse(WM_WMPMOUSEMOVE, e);
    }

    private void info_MouseUp(object sender, MouseEventArgs e)
    {
      postMouse(WM_WMPMOUSEUP, e);
    }

    private void info_Click(object sender, EventArgs e)
    {
      post(WM_WMPCLICK, ptMouse.X, ptMouse.Y);
    }

    private void info_DoubleClick(object sender, EventArgs e)
    {
      post(WM_WMPDBLCLICK, ptMouse.X, ptMouse.Y);
    }

    protected override void OnKeyDown(KeyEventArgs e)
    {
      base.OnKeyDown(e);
      post(WM_WMPKEYDOWN, (int)e.KeyCode, shiftBits(e.Modifiers));
    }

    protected override void OnKeyUp(KeyEventArgs e)
    {
      base.OnKeyUp(e);
      post(WM_WMPKEYUP, (int)e.KeyCode, shiftBits(e.Modifiers));
    }
    #endregion
  }
}
