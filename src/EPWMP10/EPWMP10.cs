/*
 * Hosts a media player that runs in a separate helper process as a child window of this WinForms
 * user control, and exposes it to the EPControl host as a performer with properties, events,
 * methods and a bindable playlist table. loadWMP starts the helper and passes it this control's
 * window handle. The helper reports its player window and its state changes back as WM_USER
 * messages, and WndProc turns them into fields, property values and events. Each command posts a
 * message to the player window; waitForResponse then pumps messages until the reply handler marks
 * a bReturns slot, or until timer1 gives up after three seconds. Strings travel through the
 * control's own Text: requests put a path or name there before posting, and reply handlers read
 * the answer back from it. The local ArrayList array mirrors the playlist; GetList rebuilds it
 * when bListChanged is set, and refreshDS copies it into the DataSet table used for data binding.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.Runtime.InteropServices;
using System.Runtime.Serialization;
using System.IO;
using System.Diagnostics;
using EPControl;
using System.Collections;
using System.Data;
using System.Data.OleDb;

namespace EPWMP10
{
	/// <summary>
	/// Media player performer hosting a remote media player window.
	/// </summary>
  [Serializable()]
	public class WMP10 : UserControl, IPerformer, Iepid, IProperties,
    ISerializable, IUIResource, IDeserialize2, IEPDesign, IDataBinder
	{
    //private variables

    //the array storing bReturns flags
    private bool[] bReturns=new bool[42];

    /// <summary>
    /// Flags for SetWindowPos. MoveWhnd and SizeWhnd are the only callers, and they combine only
    /// NOSIZE, NOMOVE and NOZORDER, so a call changes either the position or the size and never the
    /// Z order.
    /// </summary>
    private const int SWP_NOSIZE       = 0x0001;
    private const int SWP_NOMOVE       = 0x0002;
    private const int SWP_NOZORDER     = 0x0004;
    private const int SWP_NOREDRAW     = 0x0008;
    private const int SWP_NOACTIVATE   = 0x0010;
    private const int SWP_FRAMECHANGED = 0x0020;  /* The frame changed: send WM_NCCALCSIZE */
    private const int SWP_SHOWWINDOW   = 0x0040;
    private const int SWP_HIDEWINDOW   = 0x0080;
    private const int SWP_NOCOPYBITS   = 0x0100;
    private const int SWP_NOOWNERZORDER= 0x0200;  /* Don't do owner Z ordering */
    private const int SWP_NOSENDCHANGING=0x0400;  /* Don't send WM_WINDOWPOSCHANGING */

    /// <summary>
    /// Moves or sizes the player window. That window belongs to the helper process, but SetParent
    /// makes it a child of this control, so the coordinates are relative to this control's client
    /// area.
    /// </summary>
    [DllImportAttribute("user32.dll", EntryPoint="SetWindowPos")] 
    public static extern bool SetWindowPos(IntPtr hWnd, IntPtr hWndInsertAfter, int X, int Y, int cx, int cy, uint uFlags);

    [DllImportAttribute("user32.dll", EntryPoint="IsWindow")]
    public static extern bool IsWindow(IntPtr hWnd);

    /// <summary>
    /// Called when WM_READY arrives, with hwndWMP1 as the child and this control's handle as the
    /// new parent. From then on the player window moves, hides and clips together with the control.
    /// </summary>
    [DllImportAttribute("user32.dll", EntryPoint="SetParent")]
    public static extern IntPtr SetParent(IntPtr hWndChild, IntPtr hWndNewParent);

    [DllImport("user32.dll", EntryPoint="SendMessage")]
    public static extern int SendMessage(IntPtr hWnd, uint Msg, int wParam, int lParam);

    /// <summary>
    /// Every request to the player window uses PostMessage, which queues the message and returns at
    /// once. The answer comes later as a separate message to this control, so each command calls
    /// waitForResponse right after posting.
    /// </summary>
    [DllImport("user32.dll", EntryPoint="PostMessage")]
    public static extern int PostMessage(IntPtr hWnd, uint Msg, int wParam, int lParam); 

    //message IDs sent from remote skin to this performer
    public const int WM_CLOSE = 0x0010;//use SendMessage for this

    public const int WM_SETTEXT = 0x000C;//use SendMessage for this

    /// <summary>
    /// Transport codes sent as the wParam of WM_WMPPLAYCMD to choose the command; for example, Play
    /// posts PLAY_PLAY (0) and FastForward posts PLAY_FF (2).
    /// </summary>
    private const int PLAY_PLAY = 0;
    private const int PLAY_STOP = 1;
    private const int PLAY_FF   = 2;
    private const int PLAY_FBK  = 3;
    private const int PLAY_NEXT = 4;
    private const int PLAY_PREV = 5;

    private const int PLAY_SPOS = 6;
    private const int PLAY_BEGIN= 7;
    private const int PLAY_END  = 8;
    private const int PLAY_PAUSE= 9;
    //
    private const int WM_USER      = 0x0400;
    
    /// <summary>
    /// Message numbers of the private protocol with the helper, given as offsets from WM_USER
    /// (0x0400); for example, WM_WMPWIN is 0x0403. Several numbers go both ways: a request posted
    /// to the player window, and the reply handled in WndProc under the same number (WM_WMPCONT,
    /// WM_WMPGET, WM_WMPCURIDX and others). Changing a value here breaks that pairing.
    /// </summary>
    private const int WM_WMPWIN    = WM_USER+3;
    private const int WM_WMPOPENSTATE = WM_USER+4;
    private const int WM_WMPPLAYSTATE = WM_USER+5;
    private const int WM_WMPCONT   = WM_USER+6;
    private const int WM_READY     = WM_USER+7;
    private const int WM_WMPDEL    = WM_USER+8;
    private const int WM_WMPADD    = WM_USER+9;
    private const int WM_WMPGET    = WM_USER+10;
    private const int WM_WMPCUR    = WM_USER+11;
    private const int WM_WMPPLAYCMD= WM_USER+12;
    private const int WM_WMPSTOPCMD= WM_USER+13;
    private const int WM_WMPRET    = WM_USER+14;
    private const int WM_WMPINLIST = WM_USER+15;
    private const int WM_WMPSKIN   = WM_USER+16;
    private const int WM_WMPPLAYING= WM_USER+17;
    private const int WM_WMPDELIDX = WM_USER+18;
    private const int WM_WMPERROR  = WM_USER+19;
    private const int WM_WMPKEYDOWN= WM_USER+20;
    private const int WM_WMPKEYUP  = WM_USER+21;
    private const int WM_WMPMOUSEDOWN=WM_USER+22;
    private const int WM_WMPMOUSEMOVE=WM_USER+23;
    private const int WM_WMPMOUSEUP=WM_USER+24;
    private const int WM_WMPMOUSEKEYS=WM_USER+25;
    private const int WM_WMPDBLCLICK=WM_USER+26;
    private const int WM_WMPPAYURL = WM_USER+27;
    private const int WM_WMPCLEAR  = WM_USER+28;
    private const int WM_WMPLISTCOUNT=WM_USER+29;
    private const int WM_WMPLISTNAME=WM_USER+30;
    private const int WM_WMPPLAYER=WM_USER+31;
    private const int WM_WMPATTNAMES=WM_USER+32;
    private const int WM_WMPATTVALUE=WM_USER+33;
    private const int WM_WMPATTCOUNT=WM_USER+34;
    private const int WM_WMPATTNV   =WM_USER+35;
    private const int WM_WMPCURIDX  =WM_USER+36;
    private const int WM_WMPCLICK=WM_USER+37;
    private const int WM_WMPATTRS=WM_USER+38;
    private const int WM_WMPCURURL=WM_USER+39;
    private const int WM_WMPGETATTRS=WM_USER+40;

    //slots in bReturns used while waiting for a response
    private const int ACT_GetItemCount = 3;
    private const int ACT_Ready = 4;
    private const int ACT_GetURL = 7;
    /// <summary>
    /// ACT_OpCode is the common completion slot. Only the WM_WMPRET handler sets it (or timer1_Tick
    /// on timeout), yet most commands wait on it, even when their data arrives under a different
    /// message.
    /// </summary>
    private const int ACT_OpCode = 11;
    private const int ACT_IsInList = 12;
    private const int ACT_PlayStatus = 14;
    private const int ACT_PlayListCount = 26;
    private const int ACT_GetPlayListName = 27;

    //play states
    private const int Undefined = 0;
    /// <summary>
    /// Play-state codes carried in the lParam of WM_WMPPLAYSTATE and WM_WMPPLAYING; FirePlayState
    /// and IsPlaying compare against them.
    /// </summary>
    private const int Stopped = 1;
    private const int Paused = 2;
    private const int Playing = 3;
    private const int ScanForward = 4;
    private const int ScanReverse = 5;
    private const int Buffering = 6;
    private const int Waiting = 7;
    private const int MediaEnded = 8;
    private const int Transitioning = 9;
    private const int Ready = 10;
    private const int Reconnecting = 11;

    //open states
    private const int OpenStateUndefined = 0;
    /// <summary>
    /// Open-state codes carried in the lParam of WM_WMPOPENSTATE. FireOpenState acts on
    /// MediaChanging, MediaOpen and PlaylistChanged, has an empty case for PlaylistOpenNoMedia, and
    /// ignores all other codes.
    /// </summary>
    private const int PlaylistChanging = 1;
    private const int PlaylistLocating = 2;
    private const int PlaylistConnecting = 3;
    private const int PlaylistLoading = 4;
    private const int PlaylistOpening = 5;
    private const int PlaylistOpenNoMedia = 6;
    private const int PlaylistChanged = 7;
    private const int MediaChanging = 8;
    private const int MediaLocating = 9;
    private const int MediaConnecting = 10;
    private const int MediaLoading = 11;
    private const int MediaOpening = 12;
    private const int MediaOpen = 13;
    private const int BeginCodecAcquisition = 14;
    private const int EndCodecAcquisition = 15;
    private const int BeginLicenseAcquisition = 16;
    private const int EndLicenseAcquisition = 17;
    private const int BeginIndividualization = 18;
    private const int EndIndividualization = 19;
    private const int MediaWaiting = 20;
    private const int OpeningUnknownURL = 21;

    /// <summary>
    /// Handle of the player window, taken from the wParam of WM_WMPWIN. It stays IntPtr.Zero until
    /// that message arrives, and every request, the resize calls and onShutDown use it.
    /// </summary>
    private IntPtr hwndWMP1 = IntPtr.Zero;//the handle of the media player object

    /// <summary>
    /// Text of the last failure, such as "Error code: -1" after a timeout or "File not found: ..."
    /// from loadWMP. Callers copy it into the Error property and then raise the Error event.
    /// </summary>
    private string sError = "";

    //these are used to indicate the return value state after a session to
    //send message and receive response
    private int nCalling=-1;//-1 means ready for next calling.
    //this is set to false before calling to send/recv message
    //while waiting, timer1 is on
    //if timer times out, it sets bReturns[nCalling] to true and nRet to -1
    //otherwise, some WM_ message handler sets bReturns[nCalling] to true.

    //utility variables
    private bool bClosing = false;//flag indicating this object is shutting down
    /// <summary>
    /// Last keyboard and mouse report from the helper, filled in by WndProc. FormKeyEventArgs and
    /// FormMouseEventArgs read these fields, and so do the X, Y, LeftDown, RightDown and MiddleDown
    /// properties.
    /// </summary>
    private short nKeyCode = 0;
    private short nShiftState= 0;
    private short nButton = 0;
    private bool  bFlag = false;
    /// <summary>
    /// Reply string for several requests (add, attribute value, attribute list, item record). It is
    /// read from Text when the reply message arrives.
    /// </summary>
    private string sCurrent = "";
    private int nItemIndex=0;
    private int fX = 0;
    private int fY = 0;
    private bool bSHIFT = false;
    private bool bCTRL = false;
    private bool bALT = false;
    /// <summary>
    /// URL replies (WM_WMPGET and WM_WMPCURURL) land in sMedia. FireOpenState also copies sMedia
    /// into CurMedia when media opens.
    /// </summary>
    private string sMedia="";
    private string sListName="";
    private int nPlayStatus=0;
    /// <summary>
    /// Item count reported by WM_WMPCONT; GetAllAttributesByLoopThroughIndex loops over this many
    /// indexes.
    /// </summary>
    private int nCount=0;
    private int nPlayListCount=0;
    private int nAttrCount=0;
    /// <summary>
    /// Result code of the current request. waitForResponse resets it to 0, WM_WMPRET overwrites it
    /// with the code reported, and a timeout sets it to -1. Callers treat any nonzero value as
    /// failure.
    /// </summary>
    private int nRet=0;
    /// <summary>
    /// Set whenever the current media may have changed (MediaChanging, Next, Prev, SetItemIndex).
    /// It makes the next read of CurMedia ask the player again instead of returning the stored
    /// value.
    /// </summary>
    private bool bItemChanged=true;
    /// <summary>
    /// Set by PlaylistChanged, ClearList and ImportFolder. GetList reloads the whole playlist only
    /// while this is true, then clears it, so repeated reads of ItemCount or PlayList reuse the
    /// cached array.
    /// </summary>
    private bool bListChanged=true;
    /// <summary>
    /// True while GetAttrs waits for a reply. During that wait DoEvents can run other actions, and
    /// Next and Prev refuse to start at that time.
    /// </summary>
    private bool bGettingItemAttrs=false;
    /// <summary>
    /// Set between a mouse-down and a mouse-up report. While it is set, WM_WMPMOUSEKEYS is ignored,
    /// so the buttons captured before the press stay in nButton until release.
    /// </summary>
    private bool bMouseDown=false;
    //

    public WMP10()
    {
      Init();
    }

    /// <summary>
    /// Builds the timers first, then every property descriptor, then the event table. The
    /// serialization constructor chains to the public constructor, so deserialized instances run
    /// this same setup before loading their values.
    /// </summary>
    private void Init()
    {
      InitializeComponent();
      initPropertyTypes();
      initEvents();
    }

    /// <summary>
    /// Moves a window without resizing it; with SWP_NOSIZE set, cx and cy are ignored. With
    /// SWP_NOZORDER set, hWndInsertAfter is ignored too.
    /// </summary>
    public static void MoveWhnd(IntPtr hWnd, int x, int y)
    {
      SetWindowPos(hWnd, IntPtr.Zero, x, y, 0, 0, (uint)(SWP_NOSIZE | SWP_NOZORDER));
    }

    /// <summary>
    /// Resizes a window to x by y pixels, keeping its position. The resize handler and the startup
    /// paths call it with the control's ClientSize so that the player fills the control.
    /// </summary>
    public static void SizeWhnd(IntPtr hWnd, int x, int y)
    {
      SetWindowPos(hWnd, IntPtr.Zero, 0, 0, x, y, (uint)(SWP_NOMOVE | SWP_NOZORDER));
    }

    //the send and wait mechanism
    private void waitForResponse()
    {
      // Blocks until bReturns[nCalling] becomes true. The caller must have set nCalling and
      // cleared that slot before posting the request. Either the reply handler sets the slot, or
      // timer1_Tick sets it after 3000 ms with nRet = -1. Only one request can be pending at a
      // time, because nCalling and nRet are single fields.
      nRet=0;
      timer1.Enabled=true;
      while (!bReturns[nCalling])
      {
        System.Threading.Thread.Sleep(50);
        // DoEvents lets WndProc receive the reply while this loop holds the UI thread. It also
        // runs other UI events and timer ticks, so code reached from here that starts another
        // request replaces nCalling and nRet for the outer wait.
        Application.DoEvents();
        timer1.Enabled=true;
      }
      timer1.Enabled=false;
    }
    //helper functions
    public KeyEventArgs FormKeyEventArgs()
    {
      // The event arguments carry only the key code. The Shift, Control and Alt bits from the same
      // message go to bSHIFT, bCTRL and bALT and are not merged in here.
      return new KeyEventArgs((Keys)nKeyCode);
    }

    public MouseEventArgs FormMouseEventArgs()
    {
      MouseButtons mb = MouseButtons.None;

      // nButton is a bit mask: 1 is left, 2 is right and 4 is middle. For example, nButton = 3
      // yields Left | Right, and 0 yields None. The click count is fixed at 1 and the wheel delta
      // at 0.
      if ((nButton & 1)!=0)
        {	mb|=MouseButtons.Left;}

      if ((nButton & 2)!=0)
        {	mb|=MouseButtons.Right;}

      if ((nButton & 4)!=0)
        {	mb|=MouseButtons.Middle;}

      return new MouseEventArgs(mb, 1, fX, fY, 0);
    }
    //end of helper functions

    private void WMP10_Resize(object sender, System.EventArgs e)
    {
      // Keeps the player window the same size as the control's client area every time the control
      // is resized.
      SizeWhnd(hwndWMP1, ClientSize.Width, ClientSize.Height);
    }

    /// <summary>
    /// Entry point for every message from the helper. Each case stores the message parameters or
    /// the Text reply into a field, marks the matching bReturns slot so a waiting request can
    /// finish, or raises an event.
    /// </summary>
    protected override void WndProc( ref Message m )
    {
      // bClosing gates all protocol handling. base.WndProc at the end runs in every case, so
      // normal window messages are never lost.
      if (!bClosing)
      {
      try
      {

	    switch ( m.Msg ) 
	    {
        // The helper announces its player window here. All later PostMessage calls and the
        // SetParent on WM_READY depend on this value.
        case WM_WMPWIN:
          hwndWMP1 = m.WParam;
          break;
        case WM_WMPOPENSTATE:
          FireOpenState(m.LParam.ToInt32());
          break;
        case WM_WMPPLAYSTATE:
          FirePlayState(m.LParam.ToInt32());
          break;
        case WM_WMPCONT:
          
          // The count comes in wParam, and this case ends both GetItemCount and the first step of
          // GetAllAttributesByLoopThroughIndex.
          nCount = m.WParam.ToInt32();

          bReturns[ACT_GetItemCount]=true;
          break;

        case WM_READY:
          bReturns[ACT_Ready]=true;
          // Reparents the player window under this control. If ClearOnStart is true in run mode,
          // the playlist is cleared right away; ClearList posts a request and waits inside this
          // handler.
          SetParent(hwndWMP1, this.Handle);
          if (clsAppGlobals.RunMode && clsProperty.ToBool(propDescs[ID_ClearOnStart].objProperty.getCoreValue()))
          {
            ClearList();
          }
          break;
        // Generic reply: wParam is the result code (0 means success), and marking ACT_OpCode ends
        // the wait of every command that uses that slot.
        case WM_WMPRET:
          nRet = m.WParam.ToInt32();
          bReturns[ACT_OpCode]=true;
          break;

        // The URL reply is read from this control's Text, which serves as the string channel for
        // replies. Marking ACT_GetURL ends GetURL.
        case WM_WMPGET:
          sMedia = this.Text;
          bReturns[ACT_GetURL]=true;
          break;
        case WM_WMPPLAYING:
          nPlayStatus = m.LParam.ToInt32();
          bReturns[ACT_PlayStatus]=true;
          break;
        case WM_WMPINLIST:
          // The ACT_IsInList slot holds the answer itself (true when wParam is nonzero) rather
          // than a completion mark. IsInList waits on ACT_OpCode and reads this slot afterwards.
          bReturns[ACT_IsInList]=(m.WParam!=IntPtr.Zero);
          break;

        case WM_WMPERROR:
          FireError();
          break;
        case WM_WMPKEYDOWN:
          // wParam is the key code and lParam is the modifier mask: 1 is Shift, 2 is Ctrl and 4 is
          // Alt. For example, a mask of 5 sets bSHIFT and bALT.
          nKeyCode = (short)m.WParam.ToInt32();
          nShiftState = (short)m.LParam.ToInt32();

          bSHIFT = !((nShiftState & 1)==0);
          bCTRL = !((nShiftState & 2)==0);
          bALT = !((nShiftState & 4)==0);

          FireKeyEvent(0, FormKeyEventArgs());
          break;
        case WM_WMPKEYUP:
          nKeyCode = (short)m.WParam.ToInt32();
          nShiftState = (short)m.LParam.ToInt32();

          bSHIFT = !((nShiftState & 1)==0);
          bCTRL = !((nShiftState & 2)==0);
          bALT = !((nShiftState & 4)==0);

          FireKeyEvent(1, FormKeyEventArgs());
          break;

        // wParam and lParam carry the X and Y position. The button state comes from the earlier
        // WM_WMPMOUSEKEYS report stored in nButton.
        case WM_WMPMOUSEDOWN:
          bMouseDown=true;
          fX = m.WParam.ToInt32();
          fY = m.LParam.ToInt32();
          FireMouseEvent(0, FormMouseEventArgs());
          break;
        case WM_WMPMOUSEMOVE:
          fX = m.WParam.ToInt32();
          fY = m.LParam.ToInt32();
          FireMouseEvent(1, FormMouseEventArgs());
          break;
        case WM_WMPMOUSEUP:
          bMouseDown=false;
          // nButton is cleared before the event arguments are built, so the MouseUp event always
          // reports MouseButtons.None.
          nButton=0;
          fX = m.WParam.ToInt32();
          fY = m.LParam.ToInt32();
          FireMouseEvent(2, FormMouseEventArgs());
          break;
        case WM_WMPMOUSEKEYS:
          // Button and modifier state is recorded only while no press is active, so the state seen
          // at mouse-down stays in place until mouse-up.
          if (!bMouseDown)
          {
          nButton = (short)m.WParam.ToInt32();
          nShiftState = (short)m.LParam.ToInt32();

          bSHIFT = !((nShiftState & 1)==0);
          bCTRL = !((nShiftState & 2)==0);
          bALT = !((nShiftState & 4)==0);
          }
          break;
        // Click and double-click events are raised with null arguments. The position is still
        // stored in fX and fY, where the X and Y properties can read it.
        case WM_WMPDBLCLICK:
          fX = m.WParam.ToInt32();
          fY = m.LParam.ToInt32();
          FireMouseEvent(4, null);
          break;
        case WM_WMPCLICK:
          fX = m.WParam.ToInt32();
          fY = m.LParam.ToInt32();
          FireMouseEvent(3, null);
          break;

        case WM_WMPLISTCOUNT:
          nPlayListCount=m.LParam.ToInt32();
          bReturns[ACT_PlayListCount]=true;
          break;
        case WM_WMPLISTNAME:
          sListName = this.Text;
          bReturns[ACT_GetPlayListName]=true;
          break;
        case WM_WMPPLAYER:
          bFlag = (m.LParam.ToInt32()!=0);
          break;

        // These replies only store data and mark no bReturns slot. A caller waiting on ACT_OpCode
        // therefore finishes only when WM_WMPRET arrives or the timeout fires, and reads the
        // stored value after that.
        case WM_WMPCUR:
          sCurrent = this.Text;
          break;
        case WM_WMPATTVALUE:
          sCurrent = this.Text;
          break;
        case WM_WMPATTCOUNT:
          nAttrCount = m.WParam.ToInt32();
          break;
        case WM_WMPATTNV:
          sCurrent = this.Text;
          break;
        case WM_WMPCURIDX:
          nItemIndex = m.WParam.ToInt32();
          break;
        case WM_WMPATTRS:
          sCurrent = this.Text;
          break;
        case WM_WMPCURURL:
          sMedia = this.Text;
          break;
        case WM_WMPGETATTRS:
          sCurrent = this.Text;
          break;
        case WM_WMPADD:
          sCurrent = this.Text;
          break;

        default:
          break;
	    }
      }
      catch (Exception ex)
      {
        // A failing handler is reported to the host and does not stop base.WndProc from running.
        clsAppGlobals.NotifyException(this, ex);
      }
      }

      base.WndProc( ref m );
    }

    public bool loadWMP(string sSkinFile)
    {
      // Looks for the helper executable in the same folder as the running application.
      // DistributionFiles names the same file so that it is deployed with the application.
      string sExe = Path.GetDirectoryName(Application.ExecutablePath);

      sExe = Path.Combine(sExe, "RemoteSkin.exe");

      if (File.Exists(sExe))
      {
        Process pRemote = new Process();
        // The only command-line argument is this control's window handle as a decimal number; the
        // helper sends its messages back to that handle.
        pRemote.StartInfo = new ProcessStartInfo(sExe, Handle.ToString());
        try
        {
          if (File.Exists(sSkinFile))
            this.Text="file://"+sSkinFile;
          else
            this.Text="";

          // Clears every completion slot so that no flag left from an earlier session ends a new
          // wait early.
          for (int i=0;i<bReturns.Length; i++)
            bReturns[i]=false;

          // The design-mode overlay is hidden while the process starts and shown again only if
          // Start succeeds.
          if (designer!=null)
            designer.Hide();

          // If ClearOnStart is true in run mode, the list is cleared here right after the start,
          // and again when WM_READY arrives.
          if (pRemote.Start())
          {
            if (designer!=null)
              designer.Show();

            if (clsAppGlobals.RunMode)
            {
              if (clsProperty.ToBool(propDescs[ID_ClearOnStart].objProperty.getCoreValue()))
              {
                  ClearList();
              }
            }

            return true;
          }
          else
            sError = "Error starting "+sExe;
        }
        catch (Exception ex)
        {
          sError = ex.Message;
        }
        finally
        {
          // Disposing the Process object only releases the local handle; the helper keeps running
          // until onShutDown posts WM_CLOSE to its window.
          pRemote.Dispose();
        }
      }
      else
      {
        // A missing executable is also reported to the host through NotifyException. A start that
        // fails or throws only sets sError.
        sError = "File not found: "+sExe;
        clsAppGlobals.NotifyException(this, new Exception(sError));
      }

      return false;
    }

    public bool GetCurrentURL(ref string sURL)
    {
      // The URL arrives through WM_WMPCURURL into sMedia, and completion arrives through
      // WM_WMPRET. sMedia is cleared first, so after a timeout sURL is empty.
      nCalling = ACT_OpCode;

      sMedia="";

      bReturns[nCalling]=false;

      PostMessage(hwndWMP1, WM_WMPCURURL, 0,0);
      waitForResponse();

      // sURL is assigned before the result check, so a failed call still overwrites the caller's
      // string.
      sURL = sMedia;
      if (nRet != 0)
      {
        sError = "Error code: "+nRet.ToString();
        return false;
      }

      return true;    
   }

   /// <summary>
   /// Every transport command follows the same pattern: select the ACT_OpCode slot, clear it, post
   /// WM_WMPPLAYCMD with a PLAY_ code, wait, then turn a nonzero nRet into sError and return false.
   /// </summary>
   public bool FastForward()
    {
      nCalling = ACT_OpCode;

      bReturns[nCalling]=false;

      PostMessage(hwndWMP1, WM_WMPPLAYCMD, PLAY_FF, 0);
      waitForResponse();

      if (nRet != 0)
      {
        sError = "Error code: "+nRet.ToString();
        return false;
      }

      return true;    
    }

    public bool FastBack()
    {
      nCalling = ACT_OpCode;

      bReturns[nCalling]=false;

      PostMessage(hwndWMP1, WM_WMPPLAYCMD, PLAY_FBK, 0);
      waitForResponse();

      if (nRet != 0)
      {
        sError = "Error code: "+nRet.ToString();
        return false;
      }

      return true;    
    }

    public bool ToBegin()
    {
      nCalling = ACT_OpCode;

      bReturns[nCalling]=false;

      PostMessage(hwndWMP1, WM_WMPPLAYCMD, PLAY_BEGIN, 0);
      waitForResponse();

      if (nRet != 0)
      {
        sError = "Error code: "+nRet.ToString();
        return false;
      }

      return true;    
    }

    public bool ToEnd()
    {
      nCalling = ACT_OpCode;

      bReturns[nCalling]=false;

      PostMessage(hwndWMP1, WM_WMPPLAYCMD, PLAY_END, 0);
      waitForResponse();

      if (nRet != 0)
      {
        sError = "Error code: "+nRet.ToString();
        return false;
      }

      return true;    
    }

    public bool Prev()
    {
      // Returns false without touching sError while GetAttrs is waiting, so the Error property
      // keeps its previous text.
      if (bGettingItemAttrs)
        return false;

      nCalling = ACT_OpCode;

      bReturns[nCalling]=false;

      PostMessage(hwndWMP1, WM_WMPPLAYCMD, PLAY_PREV, 0);
      waitForResponse();

      if (nRet != 0)
      {
        sError = "Error code: "+nRet.ToString();
        return false;
      }

       // After a successful move the current media may differ, so the next read of CurMedia asks
       // the player again.
       bItemChanged=true;

      return true;    
    }

    public bool Next()
    {
      if (bGettingItemAttrs)
        return false;

      nCalling = ACT_OpCode;

      bReturns[nCalling]=false;

      PostMessage(hwndWMP1, WM_WMPPLAYCMD, PLAY_NEXT, 0);
      waitForResponse();

      if (nRet != 0)
      {
        sError = "Error code: "+nRet.ToString();
        return false;
      }

       bItemChanged=true;

      return true;    
    }

    /// <summary>
    /// The file or URL to open is passed through Text, and WM_WMPPAYURL tells the helper to play
    /// it.
    /// </summary>
    public bool LaunchURL(string sFile)
    {
      this.Text=sFile;

      nCalling = ACT_OpCode;

      bReturns[nCalling]=false;

      PostMessage(hwndWMP1, WM_WMPPAYURL, 0, 0);
      waitForResponse();

      if (nRet != 0)
      {
        sError = "Error code: "+nRet.ToString();
        return false;
      }

      return true;    
    }

    public bool Play()
    {
      nCalling = ACT_OpCode;

      bReturns[nCalling]=false;

      PostMessage(hwndWMP1, WM_WMPPLAYCMD, PLAY_PLAY, 0);
      waitForResponse();

      if (nRet != 0)
      {
        sError = "Error code: "+nRet.ToString();
        return false;
      }

      return true;    
    }

    public bool Pause()
    {
      nCalling = ACT_OpCode;

      bReturns[nCalling]=false;

      PostMessage(hwndWMP1, WM_WMPPLAYCMD, PLAY_PAUSE, 0);
      waitForResponse();

      if (nRet != 0)
      {
        sError = "Error code: "+nRet.ToString();
        return false;
      }

      return true;    
    }

    public bool Stop()
    {
      nCalling = ACT_OpCode;

      bReturns[nCalling]=false;

      PostMessage(hwndWMP1, WM_WMPPLAYCMD, PLAY_STOP, 0);
      waitForResponse();

      if (nRet != 0)
      {
        sError = "Error code: "+nRet.ToString();
        return false;
      }

      return true;    
    }

    /// <summary>
    /// The path goes out through Text. The helper's WM_WMPADD reply puts a string into sCurrent,
    /// and WM_WMPRET ends the wait. On success the local list gains one item built from that reply
    /// string, not from sFile.
    /// </summary>
    public bool AddToPlayList(string sFile)
    {
      this.Text = sFile;

      nCalling = ACT_OpCode;

      bReturns[nCalling]=false;

      PostMessage(hwndWMP1, WM_WMPADD, 0, 0);
      waitForResponse();

      if (nRet !=0)
      {
        sError = "Error code: "+nRet.ToString();
        return false;
      }

      // nCount follows the local list length, and refreshDS rebuilds the bound table and raises
      // OnRequery.
      array.Add(new MediaItem(sCurrent));
      nCount=array.Count;

      refreshDS();
      return true;    
    }

    /// <summary>
    /// Finds the first item not marked as deleted whose MediaFile equals sFile exactly, using a
    /// case-sensitive comparison. If no item matches, it returns false without changing sError.
    /// </summary>
    public bool DelFromPlayListByName(string sFile, bool bMarkOnly)
    {
      int nIdx=-1;
      for (int i=0; i<array.Count; i++)
      {
        MediaItem item = array[i] as MediaItem;
        if (item!=null)
        {
          if (!item.Delete)
          {
            if (item.MediaFile==sFile)
              {
                nIdx = i;
                break;
              }
          }
        }
      }

      if (nIdx>=0)
        return DelFromPlayListByIndex(nIdx, bMarkOnly);

      return false;
    }

    /// <summary>
    /// n is an index into the local array, which still contains items marked as deleted. The same
    /// index is sent to the helper, so the two lists must stay aligned.
    /// </summary>
    public bool DelFromPlayListByIndex(int n, bool bMarkOnly)
    {
      if (n>=0 && n<array.Count)
      {
        MediaItem item = array[n] as MediaItem;
        if (item!=null)
        {
          // The item is marked as deleted before any remote call and stays marked even if the
          // remote deletion then fails. Marked items drop out of the bound table and of
          // MediaCountNotDeleted.
          item.Delete = true;
        }

        // With bMarkOnly false, the helper removes the item and the local entry is removed too.
        // For example, deleting index 1 of [A, B, C] leaves [A, C], and nCount becomes 2.
        if (!bMarkOnly)
        {
          nCalling = ACT_OpCode;

          bReturns[nCalling]=false;

          PostMessage(hwndWMP1, WM_WMPDELIDX, n, 0);
          waitForResponse();

          if (nRet != 0)
          {
            sError = "Error code: "+nRet.ToString();
            return false;
          }

          if (n>=0 && n<array.Count)
            array.RemoveAt(n);

          nCount = array.Count;
        }

        // The table is rebuilt in both modes, so a mark-only delete disappears from data binding
        // at once.
        refreshDS();
        
        return true;
      }
      else
        sError = "Invalid item index.";

      return false;    
    }

    public bool ClearList()
    {
      nCalling = ACT_OpCode;
      bReturns[nCalling]=false;

      PostMessage(hwndWMP1, WM_WMPCLEAR, 0, 0);
      waitForResponse();
      // bListChanged is set whatever the result, so the next GetList reloads from the player even
      // after a failed clear.
      bListChanged=true;

      if (nRet != 0)
      {
        sError = "Error code: "+nRet.ToString();
        return false;
      }			

      // The local list is emptied only after the helper reports success.
      array.Clear();

      refreshDS();

      return true;    
    }

    /// <summary>
    /// Posting WM_WMPCURIDX with lParam 0 asks for the current index. The reply handler stores the
    /// index from wParam in nItemIndex, and WM_WMPRET ends the wait.
    /// </summary>
    public bool GetItemIndex(ref int nIndex)
    {
      nCalling = ACT_OpCode;

      bReturns[nCalling]=false;

      PostMessage(hwndWMP1, WM_WMPCURIDX, 0, 0);
      waitForResponse();
      if (nRet == 0)
      {
        nIndex = nItemIndex;
        return true;
      }
      else
        sError = "Error code: "+nRet.ToString();

      return false;    
    }

    public bool SetItemIndex(int nIndex)
    {
      bItemChanged = true;

      nCalling = ACT_OpCode;

      bReturns[nCalling]=false;

      // The same message with lParam 1 and the index in wParam sets the current item.
      PostMessage(hwndWMP1, WM_WMPCURIDX, nIndex, 1);
      waitForResponse();

      if (nRet != 0)
      {
        sError = "Error code: "+nRet.ToString();
        return false;
      }			

      // The MediaChanged event is raised only when the helper reports success.
      eMediaChanged.epHandler(this, null);
      return true;    
    }

    /// <summary>
    /// The attribute name goes out through Text, and the value comes back into sCurrent through
    /// WM_WMPATTVALUE. The method returns only success or failure, so callers read sCurrent
    /// afterwards.
    /// </summary>
    public bool GetAttVal(string sAttName)
    {
      this.Text = sAttName;
      sCurrent ="";
      nCalling = ACT_OpCode;

      bReturns[nCalling]=false;

      PostMessage(hwndWMP1, WM_WMPATTVALUE, 0, 0);
      waitForResponse();

      if (nRet != 0)
      {
        sError = "Error code: "+nRet.ToString();
        return false;
      }			

      return true;    
    }

    /// <summary>
    /// Waits on its own slot, which WM_WMPPLAYING marks after storing the state from lParam in
    /// nPlayStatus. nRet becomes nonzero only on timeout.
    /// </summary>
    public bool GetPlayStatus()
    {
      nCalling = ACT_PlayStatus;

      bReturns[nCalling]=false;

      PostMessage(hwndWMP1, WM_WMPPLAYING, 0, 0);
      waitForResponse();

      if (nRet != 0)
      {
        sError = "Error code: "+nRet.ToString();
        return false;
      }			

      return true;    
    }

    public bool GetItemCount()
    {
      // nCount is reset first, so a timed-out request leaves the count at 0.
      nCount=0;
      nCalling = ACT_GetItemCount;

      bReturns[nCalling]=false;

      PostMessage(hwndWMP1, WM_WMPCONT, 0, 0);
      waitForResponse();
      
      if (nRet != 0)
      {
        sError = "Error code: "+nRet.ToString();
        return false;
      }

      return true;    
    }

    /// <summary>
    /// k is the item index sent in wParam. The URL comes back through WM_WMPGET, which also marks
    /// the ACT_GetURL slot.
    /// </summary>
    public bool GetURL(int k, ref string sURL)
    {
      sMedia="";
      nCalling = ACT_GetURL;

      bReturns[nCalling]=false;

      PostMessage(hwndWMP1, WM_WMPGET, k, 0);
      waitForResponse();

      if (nRet != 0)
      {
        sError = "Error code: "+nRet.ToString();
        return false;
      }
      
      sURL = sMedia;
      
      return true;    
    }

    public bool SetSkin(string sSkinFile)
    {
      if (sSkinFile==null)
        this.Text="";
      else
        if (sSkinFile.Length==0)
        this.Text="";
      else
        if (File.Exists(sSkinFile))
        this.Text="file://"+sSkinFile;
      else
        this.Text="";

      nCalling = ACT_OpCode;

      bReturns[nCalling]=false;

      PostMessage(hwndWMP1, WM_WMPSKIN, 4, 0);
      waitForResponse();

      if (nRet != 0)
      {
        sError = "Error code: "+nRet.ToString();
        return false;
      }			

      return true;    
    }

    public bool SetUIMode()
    {
      int nUIMode = PropWMUIMode.ToWMUIMode(propDescs[ID_UIMode].objProperty.getCoreValue());

      if (nUIMode>3)//user skin set here
      {
        string sSkinFile = clsProperty.ToString(propDescs[ID_Skin].objProperty.getCoreValue());

        if (sSkinFile.Length>0)		
          sSkinFile=clsPropFile.GetFilePath(sSkinFile);

          this.Text="file://"+sSkinFile;
      }

      nCalling = ACT_OpCode;

      bReturns[nCalling]=false;

      PostMessage(hwndWMP1, WM_WMPSKIN, nUIMode, 0);
      waitForResponse();

      if (nRet != 0)
      {
        sError = "Error code: "+nRet.ToString();
        return false;
      }			

      return true;    
    }

    public bool IsInList(string sFile, ref bool bInList)
    {
      this.Text=sFile;

         nCalling = ACT_OpCode;

         // Both slots are cleared: ACT_OpCode receives the completion, and ACT_IsInList receives
         // the yes/no answer from WM_WMPINLIST. If the answer never comes, bInList stays false.
         bReturns[ACT_IsInList]=false;
      bReturns[nCalling]=false;

      PostMessage(hwndWMP1, WM_WMPINLIST, 0, 0);
      waitForResponse();

      bInList=bReturns[ACT_IsInList];
      if (nRet != 0)
      {
        sError = "Error code: "+nRet.ToString();
        return false;
      }			

      return true;    
    }

    /// <summary>
    /// Fires once, 3000 ms after waitForResponse enables it, and disables itself. If the awaited
    /// slot is still false, nRet becomes -1 before the slot is set, so the waiting caller sees a
    /// failure.
    /// </summary>
    private void timer1_Tick(object sender, System.EventArgs e)
    {
      timer1.Enabled=false;
      // When nCalling is -1 nothing is touched, so a tick with no request selected is harmless.
      if (nCalling>=0 && !bReturns[nCalling])
        nRet=-1;//no response: the request failed
      if (nCalling>=0)
        bReturns[nCalling]=true;
    }

    /// <summary>
    /// Posts WM_CLOSE to the player window, then checks up to 10 times at 200 ms intervals, about
    /// two seconds at most. It stops early once IsWindow reports that the window is gone, and pumps
    /// messages between checks.
    /// </summary>
    private void onShutDown()
    {
      //Send a WM_CLOSE to remote media player to terminate it. Otherwise when host exits remote media player does not know it.
      PostMessage(hwndWMP1, WM_CLOSE, 0, 0);

      for (int i=0; i<10; i++)
      {
        System.Threading.Thread.Sleep(200);
        if (!IsWindow(hwndWMP1))
          break;

        Application.DoEvents();
      }
    }
    //

    //global functions
    public static string popString(ref string s, string sep)
    {
      // Removes and returns the text before the first sep and leaves the remainder in s. For
      // example, with s = "a~!~b~!~c" and sep "~!~", the calls return "a", then "b", then "c",
      // after which s is "". A null s becomes "" and the call returns "".
      if (s==null)
			{
				s="";
				return "";
			}

      string rt;
		if (s.Length==0)
			{
        rt=s;
        s="";
				return rt;
			}

		// With no separator left, the whole string is returned and s is emptied. An empty sep is
		// found at 0, so that call returns "" and leaves s unchanged.
		int n = s.IndexOf(sep);
		if (n<0)
		{
      rt=s;
      s="";
			return rt;
		}

		// A leading separator yields an empty field: "~!~x" returns "" and leaves "x".
		if (n==0)
		{
			s = s.Substring(sep.Length);
			return "";
		}

    rt = s.Substring(0, n);
    // A trailing separator empties s. For example, "a~!~" returns "a" with s = "", because 1 + 3
    // >= 4.
    if (n+sep.Length >= s.Length)
      {
        s = "";
      }
		else
			s = s.Substring(n+sep.Length);

		return rt;
    }

    /// <summary>
    /// Copies sError into the Error property and raises the Error event.
    /// </summary>
    public void SetError()
    {
      propDescs[ID_Error].objProperty.setProperty(sError);
			eError.epHandler(this, null);
		}

    /// <summary>
    /// The ACT_GetList and ACT_Exec values here are action types stored in nActionType. They are
    /// not bReturns slots, even though the names share the prefix.
    /// </summary>
    public void StopActionTimer()
		{
			tmAct.Enabled=false;

			if (nActionType==ACT_GetList)
			{
				propDescs[ID_ListReady].objProperty.setProperty(true);
				eListReady.epHandler(this, null);
			}
			else
			if (nActionType==ACT_Exec)
			{
				eExecDone.epHandler(this, null);
			}
		}

		/// <summary>
		/// Does nothing while bInAction is set, or while bListChanged is false. Otherwise it
		/// reloads every item from the player, marks PlayListReady, rebuilds the bound table and
		/// raises PlayListReady.
		/// </summary>
		void GetList()
		{
			if (bInAction)
				return;

			{

      if (bListChanged)
      {
        GetAllAttributesByLoopThroughIndex();

        bListChanged=false;
        propDescs[ID_ListReady].objProperty.setProperty(true);
        refreshDS();
        eListReady.epHandler(this, null);
      }
			}
		}
		//

		//retrieves the item count and then the attributes of every item by index
		private void GetAllAttributesByLoopThroughIndex()
		{
      // Two phases: first the count through WM_WMPCONT, then one WM_WMPGETATTRS request per index
      // from 0 to nCount - 1. Each request blocks until a reply or a timeout, so N items can take
      // up to N times three seconds.
      try
      {
      nCount=0; 
      nCalling = ACT_GetItemCount;

      bReturns[nCalling]=false;

      PostMessage(hwndWMP1, WM_WMPCONT, 0, 0);
      waitForResponse();

      // The local list is emptied after the count is known. If the count request timed out, nCount
      // is 0 and the list stays empty.
      array.Clear();
      nCalling = ACT_GetURL;

      for (int k=0; k<nCount ; k++)
      {
        sCurrent = "";

        bReturns[nCalling]=false;

        // Each wait ends when WM_WMPGET marks the ACT_GetURL slot or when timer1 expires. The
        // record itself comes from sCurrent, which the WM_WMPGETATTRS handler fills. nRet is not
        // checked, so each index adds one item, and an item whose request timed out is built from
        // an empty string.
        PostMessage(hwndWMP1, WM_WMPGETATTRS, k, 0);
        waitForResponse();

        array.Add(new MediaItem(sCurrent));
      }
      }
      catch (Exception ex)
      {
        clsAppGlobals.NotifyException(this, ex);
      }
		}

    /// <summary>
    /// Runs only when the current media may have changed and no other attribute request is pending.
    /// It requests one record for the current item and splits it with popString into CurMedia,
    /// Title, Artist, Genre and Duration, in that order.
    /// </summary>
    private void GetAttrs()
    {
      if (bItemChanged)
      {
        if (!bGettingItemAttrs)
        {
          bGettingItemAttrs=true;          
          sCurrent = "";

          nCalling = ACT_OpCode;

          bReturns[nCalling]=false;

          PostMessage(hwndWMP1, WM_WMPATTRS, 0, 0);
          waitForResponse();

          // The field order is fixed by the reply format: for example,
          // "a.mp3~!~Song~!~Band~!~Rock~!~215" fills those five properties in turn. Missing
          // trailing fields become empty strings.
          propDescs[ID_CurMedia].objProperty.setProperty(popString(ref sCurrent, "~!~"));
          propDescs[ID_Title].objProperty.setProperty(popString(ref sCurrent, "~!~"));
          propDescs[ID_Artist].objProperty.setProperty(popString(ref sCurrent, "~!~"));
          propDescs[ID_Genre].objProperty.setProperty(popString(ref sCurrent, "~!~"));
          propDescs[ID_Duration].objProperty.setProperty(popString(ref sCurrent, "~!~"));

          bItemChanged=false;
          bGettingItemAttrs=false;
        }
      }
    }

    /// <summary>
    /// sEndMedia is what the EndMedia property reports. sNewEndMedia holds a media that opened
    /// while the previous one had not yet ended, and it takes over when that one ends.
    /// </summary>
    string sNewEndMedia = "";
    string sEndMedia = "";
    /// <summary>
    /// Called on every MediaOpen, after CurMedia has been updated. For example, if A opens, then
    /// sEndMedia = A. If B opens before A ends, sNewEndMedia = B. When A ends, FirePlayState moves
    /// B into sEndMedia. If A had ended first, sEndMedia would be cleared and B would fill it on
    /// open.
    /// </summary>
    private void onMediaStart()
    {
      string sTemp = clsProperty.ToString(propDescs[ID_CurMedia].objProperty.getCoreValue());
      if (sEndMedia.Length==0)
      {
        sEndMedia = sTemp;
        sNewEndMedia="";
      }
      else
      if (sEndMedia!=sTemp)
      {
        sNewEndMedia = sTemp;
      }
      else
      {
        sEndMedia = sTemp;
        sNewEndMedia="";
      }
    }

    /// <summary>
    /// Local mirror of the playlist as MediaItem objects, in the player's order, including items
    /// marked as deleted. OnDeserializeFirst0 or setDefault assign it from the PlayList property;
    /// most list code assumes it is not null.
    /// </summary>
    private ArrayList array = null;
    /// <summary>
    /// Armed on every MediaOpen and disarmed whenever AllFinish is raised, so a Ready state raises
    /// AllFinish at most once after each opened media.
    /// </summary>
    private bool bPlaylistOpenNoMediaFired = false;
    /// <summary>
    /// Translates open-state codes from WM_WMPOPENSTATE. MediaChanging marks the current item as
    /// stale, MediaOpen records the media and raises MediaOpen, and PlaylistChanged forces the next
    /// GetList to reload.
    /// </summary>
    public void FireOpenState(int nState)
    {
      switch (nState)
      {
        case MediaChanging:
          bItemChanged=true;
          eMchange.epHandler(this, null);
          break;
        case MediaOpen:
          bPlaylistOpenNoMediaFired = true;
          // CurMedia takes sMedia, the last URL reply, and bItemChanged is cleared, so a read of
          // CurMedia does not query the player again until the next change.
          propDescs[ID_CurMedia].objProperty.setProperty(sMedia);
          bItemChanged=false;
          onMediaStart();
          eMopen.epHandler(this, null);
          break;

        case PlaylistChanged:
          bListChanged=true;
          break;
        case PlaylistOpenNoMedia:
          break;
      }
    }

    /// <summary>
    /// Translates play-state codes from WM_WMPPLAYSTATE into events. It also runs a watchdog:
    /// Transitioning starts the 3000 ms tmMediaChange timer, and any other state stops it.
    /// </summary>
    public void FirePlayState(int nState)
		{
      // If no other play state arrives within three seconds of Transitioning, tmMediaChange_Tick
      // removes the current media from the list and tries to play again.
      if (nState==Transitioning)
      {
        tmMediaChange.Enabled=true;
        //Let tmMediaChange check
      }
      else
        tmMediaChange.Enabled=false;
        
      switch (nState)
      {
        case MediaEnded:
          eMend.epHandler(this, null);
          // The MediaEnd event is raised first, so its handlers read the EndMedia of the media
          // that just ended. After that, sEndMedia advances to the overlapping media, or is
          // cleared when there is none.
          if (sNewEndMedia.Length>0)
          {
            sEndMedia = sNewEndMedia;
            sNewEndMedia="";
          }
          else
            sEndMedia="";

          // When no undeleted item is left in the local list, the end of a media also counts as
          // the end of all play.
          if (this.MediaCountNotDeleted()<1)
          {
            bPlaylistOpenNoMediaFired=false;
            eAllFinish.epHandler(this, null);
          }
          break;

        case Stopped:
          eStopped.epHandler(this, null);
          break;
        case Paused:
          ePaused.epHandler(this, null);
          break;
        case Playing:
          ePlaying.epHandler(this, null);
          break;

        // Ready raises AllFinish only if a MediaOpen has happened since the last AllFinish.
        case Ready:
          eReady.epHandler(this, null);
          if (bPlaylistOpenNoMediaFired)
          {
            bPlaylistOpenNoMediaFired=false;
            eAllFinish.epHandler(this, null);
          }
          break;
      }
    }

    public void FireError()
		{
					eError.epHandler(this, null);
		}

    /// <summary>
    /// nType selects the event: 0 is MouseDown, 1 is MouseMove, 2 is MouseUp, 3 is Click and 4 is
    /// DblClick. Any other value raises nothing. Only the first three use the arguments.
    /// </summary>
    public void FireMouseEvent(int nType, MouseEventArgs e)
    {
      switch (nType)
      {
        case 0:
          eMouseDown.epMouseHandler(this, e);
          break;
        case 1:
          eMouseMove.epMouseHandler(this, e);
          break;
        case 2:
          eMouseUp.epMouseHandler(this, e);
          break;
        case 3:
          eClick.epHandler(this, null);
          break;
        case 4:
          eDblClick.epHandler(this, null);
          break;
      }
    }

    /// <summary>
    /// nType 0 is key down and nType 1 is key up. Key down also raises the general KeyPress event
    /// and then the separate per-key event, if actions are assigned to that key.
    /// </summary>
    public void FireKeyEvent(int nType, KeyEventArgs e)
    {
      switch (nType)
      {
        case 0:
          eKeyDown.epKeyHandler(this, e);
          //
          emKeyPress.epHandler(this, e);
          // The per-key event gets EPKeyEventArgs with parameters 0 to 3 holding the key code,
          // Alt, Control and Shift, read from e. FormKeyEventArgs builds e without modifiers, so
          // those three parameters are false for keys reported by the helper.
          IEvent ie = emKeyPress.GetKeyEventForFiring(e.KeyCode);
          if (ie!=null)
          {
            EPKeyEventArgs ee = new EPKeyEventArgs();
            ee.setParameter(0, e.KeyCode);
            ee.setParameter(1, e.Alt);
            ee.setParameter(2, e.Control);
            ee.setParameter(3, e.Shift);
            ee.e = e;
            ie.getBaseEvent().FireEvent(this, ee);
          }
          //
          break;
        case 1:
          eKeyUp.epKeyHandler(this, e);
          break;
      }
    }
    /// <summary>
    /// Playing, Buffering and Transitioning count as playing for the Playing property; every other
    /// state, including Paused, counts as not playing.
    /// </summary>
    private bool IsPlaying(int n)
    {
      switch (n)
      {
        case Playing:
        case Buffering:
        case Transitioning:
          return true;
      }
      return false;
    }

    /// <summary>
    /// Adds every file in sDir that matches one pattern. A failed add sets Error and raises the
    /// Error event but does not stop the loop. Directory exceptions propagate to the caller.
    /// </summary>
    private void _ImportFolder(string sDir, string sPatterns, bool bIncludeSubFolder)
    {
      string[] files = Directory.GetFiles(sDir, sPatterns);
      if (files!=null)
      {
        for (int i=0; i<files.Length; i++)
        {
          if (!this.AddToPlayList(files[i]))
          {
            propDescs[ID_Error].objProperty.setProperty(sError);
            eError.epHandler(this, null);
          }
        }
      }

      // Subfolders are walked recursively with the same single pattern.
      if (bIncludeSubFolder)
      {
        files = Directory.GetDirectories(sDir);
        if (files!=null)
        {
          for (int i=0; i<files.Length; i++)
            _ImportFolder(files[i], sPatterns, bIncludeSubFolder);
        }
      }
    }

    private void ImportFolder(string sDir, string sPatterns, bool bIncludeSubFolder)
    {
      // Patterns are split on semicolons, so "*.wav;*.mp3" runs two full passes over the folder
      // tree. A file that matches two patterns is added once for each.
      string[] ptns = sPatterns.Split(new char[] {';'});
      bListChanged=true;

      if (ptns==null)
      {
        ptns = new string[] { "*.*" };
      }
      else
      {
        if (ptns.Length==0)
        {
          ptns = new string[] { "*.*" };
        }
      }

      for (int i=0; i<ptns.Length; i++)
      {
        _ImportFolder(sDir, ptns[i], bIncludeSubFolder);
      }
    }
    //end of global functions

    protected override void OnMouseDown(MouseEventArgs e)
    {
      // Mouse and key input on the control itself, outside the player window, goes to the same
      // event objects as the input reported by the helper.
      base.OnMouseDown (e);
      eMouseDown.epMouseHandler(this, e);
    }

    protected override void OnMouseMove(MouseEventArgs e)
    {
      base.OnMouseMove (e);
      eMouseMove.epMouseHandler(this, e);
    }

    protected override void OnMouseUp(MouseEventArgs e)
    {
      base.OnMouseUp (e);
      eMouseUp.epMouseHandler(this, e);
    }

    protected override void OnKeyDown(KeyEventArgs e)
    {
      base.OnKeyDown (e);

      eKeyDown.epKeyHandler(this, e);
    }

    protected override void OnKeyUp(KeyEventArgs e)
    {
      base.OnKeyUp (e);

      eKeyUp.epKeyHandler(this, e);
    }
    //end of WMP methods

    #region implementaion of IPerformer

    private bool bInAction=false;
    private int nActionType=-1;


    private ExecObject objExec = new ExecObject();

    private bool bLoaded = false;

    /// <summary>
    /// One-shot: it disables itself and runs one second after setDefault or OnDeserialize2 enable
    /// it. Then it sizes the player, applies the UI mode and loads the playlist.
    /// </summary>
    private void timer2_Tick(object sender, System.EventArgs e)
    {
      timer2.Enabled=false;

      SizeWhnd(hwndWMP1, ClientSize.Width, ClientSize.Height);

      if (!SetUIMode())
      {
        propDescs[ID_Error].objProperty.setProperty(sError);
        eError.epHandler(this, null);
      }

      GetList();
    }

    /// <summary>
    /// Executes one task once for every local list item. Before each run it sets ItemIndex to the
    /// item's position directly on the property object, so OnPropertyChange and its row-change
    /// notice do not run. Items marked as deleted are included. ExecDone is raised only if the list
    /// is ready.
    /// </summary>
    protected void actOnAll(clsPerformerActions acts, object sender, EPSTDEventArgs e)
    {
			if (clsAppGlobals.OnLoadEventHandler!=null && !bInAction)
			{
        clsTask task = clsAppGlobals.OnLoadEventHandler(!acts.bIsTask, acts.ActionID);
				if (task==null)
					return;

				{
					GetList();
					if (clsProperty.ToBool(propDescs[ID_ListReady].objProperty.getCoreValue()))
					{
						for (int i=0; i<array.Count; i++)
						{
							// The task runs synchronously, so ItemIndex has the value i for the
							// whole run.
							propDescs[ID_ItemIndex].objProperty.setProperty(i);
							clsTask.OnExecuteTask(task, sender, e, e.EventID, null);
						}
						eExecDone.epHandler(this, null);
					}
				}
			}
		}
    #endregion //implementation of IPerformer

    #region implementation of IProperties

    //the description object for the perfomer, every property described here
    private IEPUIDesigner grpOwner = null;
    private bool bDirty = false;
    /// <summary>
    /// One descriptor per property, indexed by the ID_ constants. Both the indexer and
    /// OnPropertyChange read and write values through these objects.
    /// </summary>
    private clsPropertyDesc[] propDescs = new clsPropertyDesc[PropertyCount];

    #endregion//implementation of IProperties

    #region implementation of ISerializable
    /// <summary>
    /// Chains to the public constructor so timers, descriptors and events exist before the
    /// serializer loads stored values into them.
    /// </summary>
    protected WMP10(SerializationInfo info, StreamingContext context):
      this()
    {
      clsPerformerSerializer pSer = new clsPerformerSerializer(this);

      pSer.Load(info, context);
    }
    #endregion //implementation of ISerializable

    #region implementation of IUIResource

		private static  clsUIMessages objUIType;
		private static  clsUIMessages objUIProperty;
		private static  clsUIMessages objUIPropertyDesc;
		private static  clsUIMessages objUIEvent;
		private static  clsUIMessages objUIEventDesc;
		private static  clsUIMessages objUIMethod;
		private static  clsUIMessages objUIMethodDesc;

    /// <summary>
    /// Builds seven shared text tables: type, property names and descriptions, event names and
    /// descriptions, and method names and descriptions. Each is filled with default text per index.
    /// The name arrays and objMethods must be filled before this runs.
    /// </summary>
    private static void InitUIRes()
    {
      //add the type UI resource instance: 0-type, 1-typedesc, local, othertype
      objUIType = new clsUIMessages(2, CatID, TYPENAME, 0, TYPENAME);
      objUIType.SetDefault(0, TYPENAME);
      objUIType.SetDefault(1, sDesc);

      objUIProperty = new clsUIMessages(PropertyCount, CatID, TYPENAME, 100, "Properties");
      objUIPropertyDesc = new clsUIMessages(PropertyCount, CatID, TYPENAME, 300, "Property descriptions");
			for (ushort i=0; i<PropertyCount; i++)
			{
				objUIProperty.SetDefault(i, PROPNames[i]);
				objUIPropertyDesc.SetDefault(i, PROPDescs[i]);
			}

      //add the uimessage instances, one event is an instance
      objUIEvent = new clsUIMessages((ushort)eventCount, CatID, TYPENAME, 600, "Events");
      objUIEventDesc = new clsUIMessages((ushort)eventCount, CatID, TYPENAME, 800, "Event descriptions");
      for (ushort i=0; i<eventCount; i++)
      {
        objUIEvent.SetDefault(i, EventNames[i]);
        objUIEventDesc.SetDefault(i, EventDescs[i]);
      }

      //method UI text
      objUIMethod = new clsUIMessages(MethodCount, CatID, TYPENAME, 1000, "Method");
      objUIMethodDesc = new clsUIMessages(MethodCount, CatID, TYPENAME, 1200, "Method descriptions");
      for (ushort i=0; i<MethodCount; i++)
      {
        objUIMethod.SetDefault(i, objMethods[i].MethodName);
        objUIMethodDesc.SetDefault(i, objMethods[i].MethodDesc);
      }
    }

    /// <summary>
    /// The order of the array is fixed; GetText lookups elsewhere use the same objects directly.
    /// </summary>
    public IUIText[] GetUITexts()
    {
      IUIText[] rt = new IUIText[7];
      rt[0] = objUIType;
      rt[1] = objUIProperty; rt[2] = objUIPropertyDesc;
      rt[3] = objUIEvent; rt[4] = objUIEventDesc;
      rt[5] = objUIMethod; rt[6] = objUIMethodDesc;
      return rt;
    }

    #endregion//implementation of IUIResource

    #region implementation of IDeserialize2

    /// <summary>
    /// Converts the stored PlayList value to an ArrayList, writes it back so the property holds
    /// exactly the object used as array, and builds the bound table.
    /// </summary>
    public void OnDeserializeFirst0()
    {
      array = PropArrayList.ToArrayList(propDescs[ID_PlayList].objProperty.getCoreValue());
      propDescs[ID_PlayList].objProperty.setTypeAndValue(array);
      createDataSource();
    }

    public void ResetDeserialize()
    {
    }
    /// <summary>
    /// Only starts timer2; the player is sized, given its UI mode and has its list loaded one
    /// second later.
    /// </summary>
    public void OnDeserialize2()
    {
      timer2.Enabled=true;
    }

    #endregion //IDeserialize2

    /// <summary>
    /// timer1 is the 3000 ms reply timeout, timer2 the one-second start-up step, and tmMediaChange
    /// the 3000 ms Transitioning watchdog.
    /// </summary>
    private System.Windows.Forms.Timer timer1;
    private System.ComponentModel.IContainer components;
    private System.Windows.Forms.Timer timer2;
    private System.Windows.Forms.Timer tmAct;
    private System.Windows.Forms.Timer tmMediaChange;
    #region csSuper-generated code -ignore

    private int nParentID = 0;

    private System.Drawing.Image instImg = null;
    private static string TYPENAME;
    private static string sDesc;
    private int nID = 0;
    private static System.Drawing.Image DefImg;
    /// <summary>
    /// Sized from the static eventCount. The static constructor sets that to 20 before any instance
    /// field initializer runs.
    /// </summary>
    private EPControl.IEvent[] EPevents = new EPControl.IEvent[eventCount];
    private static short eventCount;
    private static string[] EventNames;
    private static string[] EventDescs;
    private static clsMethod[] objMethods;
    private static string[] PROPNames;
    private static string[] PROPDescs;

    /// <summary>
    /// Semi-transparent overlay form that exists only in design mode, placed over the control by
    /// OnMoveSize.
    /// </summary>
    private frmDesign designer = null;

    /// <summary>
    /// Mouse and key events use IDs 0 to 4, which EventIDtoIndex maps to the same slots.
    /// </summary>
    private clsEPMouseEvent eMouseDown = new clsEPMouseEvent(0);
    private clsEPMouseEvent eMouseMove = new clsEPMouseEvent(1);
    private clsEPMouseEvent eMouseUp = new clsEPMouseEvent(2);
    private clsEPKeyEvent eKeyDown = new clsEPKeyEvent(3);
    private clsEPKeyEvent eKeyUp = new clsEPKeyEvent(4);
    /// <summary>
    /// Event IDs from 100 upward; EventIDtoIndex turns them into slots by subtracting 95. For
    /// example, IDE_Click (100) maps to slot 5.
    /// </summary>
    private clsEPEvent eClick = new clsEPEvent(IDE_Click);
    private clsEPEvent eDblClick = new clsEPEvent(IDE_DblClick);
    private clsEPEvent eMchange = new clsEPEvent(IDE_MediaChg);
    private clsEPEvent eMopen = new clsEPEvent(IDE_MediaOpen);
    private clsEPEvent eMend = new clsEPEvent(IDE_MediaEnd);
    private clsEPEvent eStopped = new clsEPEvent(IDE_Stopped);
    private clsEPEvent ePaused = new clsEPEvent(IDE_Paused);
    private clsEPEvent ePlaying = new clsEPEvent(IDE_Playing);
    private clsEPEvent eReady = new clsEPEvent(IDE_Ready);
    private clsEPEvent eError = new clsEPEvent(IDE_Error);
    private clsEPEvent eListReady = new clsEPEvent(IDE_ListReady);
    private clsEPEvent eExecDone = new clsEPEvent(IDE_ExecDone);
    private clsEPEvent eMediaChanged = new clsEPEvent(IDE_MediaChgd);
    private clsEPEvent eAllFinish = new clsEPEvent(IDE_AllFinish);

    /// <summary>
    /// Holds one event per key. Its IDs start at BaseEventID (1000), and the key code is added to
    /// that base.
    /// </summary>
    private KeyEvents emKeyPress = new KeyEvents(IDE_KeyPress);//

    private const short VERSION = 2;

    private const int IDE_Click=100;
    private const int IDE_DblClick=101;
    private const int IDE_MediaChg=102;
    private const int IDE_MediaOpen=103;
    private const int IDE_MediaEnd=104;
    private const int IDE_Stopped=105;
    private const int IDE_Paused=106;
    private const int IDE_Playing=107;
    private const int IDE_Ready=108;
    private const int IDE_Error=109;
    private const int IDE_ListReady=110;
    private const int IDE_ExecDone=111;
    private const int IDE_MediaChgd=112;
    private const int IDE_AllFinish=113;
    private const int IDE_KeyPress=114;

    /// <summary>
    /// Method IDs are indexes into objMethods and the nMethodID values that DO dispatches on; each
    /// entry must sit at the index equal to its ID.
    /// </summary>
    private const int IDM_SetProp = 0;
    private const int IDM_AssignActs = 1;
    private const int IDM_Move=2;

    /// <summary>
    /// Values for nActionType, checked by StopActionTimer.
    /// </summary>
    private const int ACT_GetList=1;
    private const int ACT_Exec=2;

    private const int IDM_FastFor=3;
    private const int IDM_FastRev=4;
    private const int IDM_ToBegin=5;
    private const int IDM_ToEnd=6;
    private const int IDM_Next=7;
    private const int IDM_Prev=8;


    private const int IDM_Open=9;//act
    private const int IDM_Play=10;//act
    private const int IDM_Pause=11;//act
    private const int IDM_Stop=12;//act


    private const int IDM_AddToPlayList=13;
    private const int IDM_DelFromPlayListByName=14;
    private const int IDM_DelFromPlayListByIndex=15;

    private const int IDM_ClearPlayList=16;

    private const int IDM_InPlayList=17;
    private const int IDM_ImportFolder=18;

    private const int IDM_Execute=19;
    private const int IDM_SelNext=20;
    private const int IDM_SelPrev=21;
    private const int IDM_SelFirst=22;
    private const int IDM_SelLast=23;
    private const int IDM_PlaySel=24;
    private const int IDM_MoveToSel=25;

    /// <summary>
    /// Must equal the highest IDM_ value plus one (IDM_MoveToSel is 25).
    /// </summary>
    private const int MethodCount=26;

    /// <summary>
    /// Property IDs index propDescs, PROPNames and PROPDescs alike; PropertyCount must be the
    /// highest ID plus one.
    /// </summary>
    private const short ID_Name = 0;
    private const short ID_Left = 1;
    private const short ID_Top = 2;
    private const short ID_Width = 3;
    private const short ID_Height = 4;
    private const short ID_Enabled = 5;
    private const short ID_Visible = 6;
    private const short ID_TabOrder = 7;
    private const short ID_UIMode = 8;
    private const short ID_Skin = 9;

    private const short ID_ItemIndex = 10;
    private const short ID_MediaFile = 11;
    private const short ID_Title = 12;
    private const short ID_Artist = 13;
    private const short ID_Genre = 14;
    private const short ID_Duration = 15;
    private const short ID_Playing = 16;
    private const short ID_CurMedia = 17;
    private const short ID_EndMedia = 18;
    private const short ID_ItemCount = 19;
    private const short ID_PlayList = 20;
    private const short ID_InPlayList = 21;
    private const short ID_Error = 22;
    private const short ID_ErrorFlag = 23;
    private const short ID_X = 24;
    private const short ID_Y = 25;
    private const short ID_LBUTTDOWN = 26;
    private const short ID_RBUTTDOWN = 27;
    private const short ID_MBUTTDOWN = 28;
    private const short ID_ListReady = 29;
    private const short ID_ClearOnStart = 30;
    private const short ID_Dock = 31;

    private const short PropertyCount = 32;

    private const ushort CatID = 83;

    /// <summary>
    /// components owns the four timers, so disposing it stops and releases them.
    /// </summary>
    protected override void Dispose( bool disposing )
    {
      if (disposing && components!=null)
        components.Dispose();
      base.Dispose( disposing );
    }
    #endregion //generated code

    #region windows generated code -ignore

    /// <summary>
    /// timer1 (3000 ms) times out replies, timer2 (1000 ms) runs the one-time start-up, tmAct (500
    /// ms) is only stopped by StopActionTimer, and tmMediaChange (3000 ms) watches the
    /// Transitioning state. The resize handler keeps the player window sized to the control.
    /// </summary>
    private void InitializeComponent()
    {
      this.components = new System.ComponentModel.Container();
      this.timer1 = new System.Windows.Forms.Timer(this.components);
      this.timer2 = new System.Windows.Forms.Timer(this.components);
      this.tmAct = new System.Windows.Forms.Timer(this.components);
      this.tmMediaChange = new System.Windows.Forms.Timer(this.components);
      // 
      // timer1
      // 
      this.timer1.Interval = 3000;
      this.timer1.Tick += new System.EventHandler(this.timer1_Tick);
      // 
      // timer2
      // 
      this.timer2.Interval = 1000;
      this.timer2.Tick += new System.EventHandler(this.timer2_Tick);
      // 
      // tmAct
      // 
      this.tmAct.Interval = 500;
      this.tmAct.Tick += new System.EventHandler(this.tmAct_Tick);
      // 
      // tmMediaChange
      // 
      this.tmMediaChange.Interval = 3000;
      this.tmMediaChange.Tick += new System.EventHandler(this.tmMediaChange_Tick);
      // 
      // WMP10
      // 
      this.Name = "WMP10";
      this.Resize += new System.EventHandler(this.WMP10_Resize);
    }//-ignore

    #endregion //windows generated code

    #region definitions of variables
    #region static definitions
    static WMP10()
    {
      TYPENAME = "WMP10";
      sDesc = "Media player performer hosting a remote media player window.";
      eventCount = 20;
      EventNames = new string[eventCount];
      EventDescs = new string[eventCount];
      objMethods = new clsMethod[MethodCount];
      PROPNames = new string[PropertyCount];
      PROPDescs = new string[PropertyCount];
      // The name arrays must be filled before InitUIRes copies them into the text tables.
      initMethodEventNames();
      initPropertyNames();
      InitUIRes();

      // The default icon comes from a resource form, which must contain a PictureBox named
      // picWMP10. Otherwise the lookup returns null and the cast fails while the type is being
      // initialized.
      FRMRESwmp frm = new FRMRESwmp();
      DefImg = ((PictureBox)frm.Controls["picWMP10"]).Image;
    }

    /// <summary>
    /// Event names and descriptions at index i must match EPevents[i] from initEvents. Each method
    /// is stored at the index equal to its IDM_ constant.
    /// </summary>
    private static void initMethodEventNames()
    {
      //Methods must be after Events in the following arraies

      EventNames[0] = "MouseDown"; EventDescs[0] = "Mouse key pressed";
      EventNames[1] = "MouseMove"; EventDescs[1] = "Mouse moving";
      EventNames[2] = "MouseUp"; EventDescs[2] = "Mouse key released";
      EventNames[3] = "KeyDown"; EventDescs[3] = "Key pressed";
      EventNames[4] = "KeyUp"; EventDescs[4] = "Key released";
      EventNames[5] = "Click"; EventDescs[5] = "Mouse click on the media player";
      EventNames[6] = "DblClick"; EventDescs[6] = "Double click on the media player";
      EventNames[7] = "MediaChanging"; EventDescs[7] = "The media is changing";
      EventNames[8] = "MediaOpen"; EventDescs[8] = "The media has opened";
      EventNames[9] = "MediaEnd"; EventDescs[9] = "The media has ended";
      EventNames[10] = "Stopped"; EventDescs[10] = "The media has stopped";
      EventNames[11] = "Paused"; EventDescs[11] = "The media has paused";
      EventNames[12] = "Playing"; EventDescs[12] = "The media is playing";
      EventNames[13] = "Ready"; EventDescs[13] = "The play list is ready (usually the play has finished)";
      EventNames[14] = "Error"; EventDescs[14] = "An error occured.";
      EventNames[15] = "PlayListReady"; EventDescs[15] = "The PlayList property is prepared.";
      EventNames[16] = "BatchExecute"; EventDescs[16] = "BatchExecute has finished execution on all items for the play list.";
      EventNames[17] = "MediaChanged"; EventDescs[17] = "The media has changed via setting ItemIndex property";
      EventNames[18] = "AllFinish"; EventDescs[18] = "It occurs when the play list finishes playing all the medias. ";
      EventNames[19] = "KeyPress"; EventDescs[19] = "Occurs when a keyboard key is pressed. Each key is one event. You may assign actions to each key.";
      //

      //define the methods (performer actions)
      objMethods[IDM_SetProp] = new clsMethodSetProp("Set property", "Change the property of this object", IDM_SetProp, 2);

      // Parameter 0 of "Set property" lists only properties that belong to this performer, and it
      // cannot be edited in place.
      objMethods[IDM_SetProp].setParamDesc(0, "Property", "The property to change");

      clsPropPerformerPropDesc pppd = new clsPropPerformerPropDesc();
      pppd.bRestrictToOwner = true; pppd.nAttributes = 2; pppd.bAllowInPlaceEdit = false;
      objMethods[IDM_SetProp].setParameterType(0, pppd);

      objMethods[IDM_SetProp].setParamDesc(1, "Value", "The value to set the property to");

      objMethods[IDM_SetProp].setParameterType(1, new clsPropertyDesc());


      //actions
      objMethods[IDM_AssignActs] = new clsMethod("AssignActions", "Assign actions to an event.", IDM_AssignActs, 2);
      objMethods[IDM_AssignActs].setParamDesc(0, "Event", "The event to assign the actions to.");
      clsEventID eid;
      clsPerformer prfmr;
      // The default value of the event parameter points at the Click event of a performer with
      // page and control ID 0.
      eid = new clsEventID();
      prfmr = new clsPerformer();
      prfmr.ControlID = 0;
      prfmr.PageID = 0;
      eid.EventID = IDE_Click;
      eid.EventOwner = prfmr;

      clsPropEventDesc clsped = new clsPropEventDesc(0, false, eid);
      clsped.bWritableEvent = false;
      objMethods[IDM_AssignActs].setParameterType(0, clsped);

      objMethods[IDM_AssignActs].setParamDesc(1, "Actions", "The action(s) to be assigned to the event.");

      objMethods[IDM_AssignActs].setParameterType(1, new clsPropActionsDesc(1, false, null));

			objMethods[IDM_Move] = new clsMethod("Move", "Move it to a new position.", IDM_Move, 1);
			objMethods[IDM_Move].setParamDesc(0, "Point", "The new location.");
			objMethods[IDM_Move].setParameterType(0, new clsPropPointDesc(0, false, new System.Drawing.Point(0, 0)));

      objMethods[IDM_FastFor] = new clsMethod("FastForward", "Starts fast play of the media item in the forward direction.", IDM_FastFor, 0);

      objMethods[IDM_FastRev] = new clsMethod("FastReverse", "Starts fast play of the media item in the reverse direction.", IDM_FastRev, 0);

      objMethods[IDM_ToBegin] = new clsMethod("ToBegin", "Move to the beginning of the current media.", IDM_ToBegin, 0);

      objMethods[IDM_ToEnd] = new clsMethod("ToEnd", "Move to the end of the current media.", IDM_ToEnd, 0);

      objMethods[IDM_Next] = new clsMethod("Next", "Sets the current item to the next item in the playlist.", IDM_Next, 0);

      objMethods[IDM_Prev] = new clsMethod("Previous", "Sets the current item to the previous item in the playlist.", IDM_Prev, 0);

      objMethods[IDM_Open] = new clsMethod("Open", "Open a media file", IDM_Open, 1);
      objMethods[IDM_Open].setParamDesc(0, "Filename", "The file to be opened, or the URL to connect to");
      objMethods[IDM_Open].setParameterType(0, new clsPropFileDesc(0, false, ""));

      objMethods[IDM_Play] = new clsMethod("Play", "Causes the media item to start playing.", IDM_Play, 0);

      objMethods[IDM_Pause] = new clsMethod("Pause", "Pauses the playing of the media item.", IDM_Pause, 0);

      objMethods[IDM_Stop] = new clsMethod("Stop", "Stops the playing of the media item.", IDM_Stop, 0);

      objMethods[IDM_AddToPlayList] = new clsMethod("AddToPlayList", "Add a media to the current play list.", IDM_AddToPlayList, 1);
      objMethods[IDM_AddToPlayList].DefineParameter(0, "Media", "The media to be added to the current play list", new clsPropertyDesc(0, false, ""));

      objMethods[IDM_DelFromPlayListByName] = new clsMethod("DeleteFromPlayListByName", "Delete a media from the current play list.", IDM_DelFromPlayListByName, 2);
      objMethods[IDM_DelFromPlayListByName].DefineParameter(0, "MediaFileName", "The file name of the media to be deleted from the current play list", new clsPropFileDesc(0, false, ""));
      objMethods[IDM_DelFromPlayListByName].DefineParameter(1, "MarkOnly", "If this parameter is True then the media will only be marked as Deleted but only really be deleted from the play list. Event when it is not deleted from the play list, the media will not appear in the data source for data binding. When the Media Player is playing, doing actual deletion will interfer the playing. You may set this parameter to True to avoid the interference.", new clsPropBoolDesc(1, false, false));

      objMethods[IDM_DelFromPlayListByIndex] = new clsMethod("DelFromPlayListByIndex", "Delete a media from the current play list.", IDM_DelFromPlayListByIndex, 2);
      objMethods[IDM_DelFromPlayListByIndex].DefineParameter(0, "MediaIndex", "The index of the media to be deleted from the current play list. 0 indicates the first media, 1 indicates the second media, ...", new clsPropertyDesc(0, false, 0));
      objMethods[IDM_DelFromPlayListByIndex].DefineParameter(1, "MarkOnly", "If this parameter is True then the media will only be marked as Deleted but only really be deleted from the play list. Event when it is not deleted from the play list, the media will not appear in the data source for data binding. When the Media Player is playing, doing actual deletion will interfer the playing. You may set this parameter to True to avoid the interference.", new clsPropBoolDesc(1, false, false));

      objMethods[IDM_ClearPlayList] = new clsMethod("ClearPlayList", "Clear all media items from the current play list.", IDM_ClearPlayList, 0);

      objMethods[IDM_InPlayList] = new clsMethod("InPlayList", "Check a media against the play list to see whether the media is in the play list. After calling this method the result is placed at InPlayList property. It is True if the media is in the play list. It is False if the media is not in the play list.", IDM_InPlayList, 1);
      objMethods[IDM_InPlayList].DefineParameter(0, "Media", "This is the media name to be checked against the play list.", new clsPropertyDesc(0, false, ""));

      objMethods[IDM_ImportFolder] = new clsMethod("ImportFolder", "Import all media files in a folder into the current play list.", IDM_ImportFolder, 3);
      objMethods[IDM_ImportFolder].DefineParameter(0, "Folder", "The folder to look for media files.", new clsPropFolderDesc(0, false, ""));
      objMethods[IDM_ImportFolder].DefineParameter(1, "FilePattern", "The pattern of the media files. You may use semi-colons to separate multiple file patterns, for example, *.wav;*.mp3.", new clsPropertyDesc(0, false, "*.*"));
      objMethods[IDM_ImportFolder].DefineParameter(2, "IncludeSubFolder", "If this parameter is True then the media files in all the sub-folders will be imported as well.", new clsPropBoolDesc(0, false, true));

      objMethods[IDM_Execute] = new clsMethod("BatchExecute", "Execute actions on all items. It goes from the first item to the last item, select each item and executes the actions.", IDM_Execute, 1);
      objMethods[IDM_Execute].setParamDesc(0, "Actions", "The actions to be executed for every item.");
      objMethods[IDM_Execute].setParameterType(0, new clsPropActionsDesc());

      objMethods[IDM_SelNext] = new clsMethod("SelectNext", "Increase the ItemIndex property by 1 if ItemIndex is less than the last index. ", IDM_SelNext, 0);
      objMethods[IDM_SelPrev] = new clsMethod("SelectPrevious", "Decrease the ItemIndex property by 1 if ItemIndex is larger than 0.", IDM_SelPrev, 0);
      objMethods[IDM_SelFirst] = new clsMethod("SelectFirst", "Set ItemIndex property to 0 if ItemCount property is larger than 0.", IDM_SelFirst, 0);
      objMethods[IDM_SelLast] = new clsMethod("SelectLast", "Set ItemIndex property to ItemCount-1.", IDM_SelLast, 0);
      objMethods[IDM_PlaySel] = new clsMethod("PlaySelected", "Play the media indicated by ItemIndex property. This method is the combination of MoveToSelected and Play methods.", IDM_PlaySel, 0);
      objMethods[IDM_MoveToSel] = new clsMethod("MoveToSelected", "Make the media indicated by ItemIndex property to the current media to be played.", IDM_MoveToSel, 0);
    }

    //this routine converts the event ID to the index of the event object in all the storage used for events.
    public static int EventIDtoIndex(int ID)
    {
      // IDs 0 to 4 map to themselves. Larger IDs map to ID - 95: for example, 100 maps to 5 and
      // 114 maps to 19, while 115 gives 20, which is not below eventCount and yields -1.
      int nRet=-1;
      switch (ID)
      {
        case 0: nRet=0; break;
        case 1: nRet=1; break;
        case 2: nRet=2; break;
        case 3: nRet=3; break;
        case 4: nRet=4; break;
        // IDs below 95 other than 0 to 4 give negative indexes, which every caller rejects through
        // its index >= 0 check.
        default: nRet = ID-95; 
          if (nRet>=eventCount)
          nRet=-1;
        break;
      }
      return nRet;
    }

    /// <summary>
    /// Slot order must match EventNames. The per-key event goes in slot 19, and its base ID of 1000
    /// is set here.
    /// </summary>
    private void initEvents()
		{
      EPevents[0] = eMouseDown; EPevents[1] = eMouseMove; EPevents[2] = eMouseUp;
      EPevents[3] = eKeyDown; EPevents[4] = eKeyUp;
			EPevents[5] = eClick; EPevents[6] = eDblClick;
			EPevents[7] = eMchange; EPevents[8] = eMopen; EPevents[9] = eMend;
			EPevents[10] = eStopped; EPevents[11] = ePaused; EPevents[12] = ePlaying;
			EPevents[13] = eReady; EPevents[14] = eError; EPevents[15] = eListReady;
			EPevents[16] = eExecDone; EPevents[17] = eMediaChanged;
      EPevents[18] = eAllFinish;
      //
      EPevents[19] = emKeyPress;
      emKeyPress.BaseEventID=1000;
      //
    }

    /// <summary>
    /// Replaces the event object at index; there is no range check, so an index outside 0 to 19
    /// throws.
    /// </summary>
    public void SetEventObject(int index, IEvent ev)
    {
      EPevents[index]= ev;
    }

    #endregion //static definitions
  
    #region Property implementations
    public short Version
    {
      get
      {
        return VERSION;
      }
    }

    public int ParentID
    {
      get
      {
        return nParentID;
      }
      set
      {
        nParentID = value;
      }
    }

    public void OnLanguageChange()
    {
    }

    #region setDefault-not using casting
    /// <summary>
    /// Start-up path for a newly created instance. It fills in the name, builds the table, takes
    /// the list from the PlayList property, starts the helper with no skin, then switches to the
    /// current mode. If the load fails, the Error event is raised and timer2 is never started.
    /// </summary>
    public void setDefault()
    {
      string sName = InstanceName;
      propDescs[ID_Name].objProperty.setProperty(sName);

      // The table is created before array exists; refreshDS runs only later, once array has been
      // assigned.
      createDataSource();

      array = PropArrayList.ToArrayList(
        propDescs[ID_PlayList].objProperty.getCoreValue());
      propDescs[ID_PlayList].objProperty.setTypeAndValue(array);

      bLoaded = loadWMP("");
      if (!bLoaded)
      {
        propDescs[ID_Error].objProperty.setProperty(sError);
        eError.epHandler(this, null);
      }
      else
      {
        SizeWhnd(hwndWMP1, ClientSize.Width, ClientSize.Height);
        timer2.Enabled=true;
      }
      OnModeChange(clsAppGlobals.RunMode);
    }

    #endregion //setDefault-not using casting

    #region setProperty & getProperty
    /// <summary>
    /// Start-up path after deserialization. It starts the helper with the saved skin when the UI
    /// mode is above 3, sizes the player, then reapplies every property except Name through
    /// OnPropertyChange.
    /// </summary>
    public void OnDeserialize()//Host ie
    {
      try
      {
        bool bReload=false;

        string sSkinFile="";
        // Below mode 4 the skin path stays empty, so loadWMP sends an empty Text.
        if (PropWMUIMode.ToWMUIMode(propDescs[ID_UIMode].objProperty.getCoreValue())>3)//user skin set here
        {
          sSkinFile = clsProperty.ToString(propDescs[ID_Skin].objProperty.getCoreValue());
        }

        if (sSkinFile.Length>0)		
          sSkinFile=clsPropFile.GetFilePath(sSkinFile);

        bool bTemp = loadWMP(sSkinFile);
        if (!bTemp)
        {
          propDescs[ID_Error].objProperty.setProperty(sError);
          eError.epHandler(this, null);
        }

        SizeWhnd(hwndWMP1, ClientSize.Width, ClientSize.Height);
        // bLoaded is still false during this loop on a first load, so the UIMode and Skin cases
        // skip SetUIMode; timer2_Tick applies the mode later. The ItemIndex case reads
        // array.Count, so array must already be assigned.
        for (int i=ID_Left; i<PropertyCount;i++)
        {
          OnPropertyChange(i, null, ref bReload);
        }
          OnModeChange(clsAppGlobals.RunMode);

          // bLoaded is set only after the properties are applied. DO and the playing and list
          // properties stay inactive if the helper failed to start.
          bLoaded=bTemp;
      }
      catch (Exception ex)
      {
        clsAppGlobals.NotifyException(this, ex);
      }
    }

    public void setRunData(string dataName, object data)
    {
    }
    public object getRunData(string dataName){return null;}

    #endregion //setProperty & getProperty

    #region OnModeChange
    /// <summary>
    /// Run mode shows the control and removes the overlay along with its Move hooks on every
    /// parent. Design mode creates the overlay once, routes its mouse and key input to the event
    /// objects, hooks Move on every parent so the overlay follows, and places it over the control.
    /// </summary>
    public void OnModeChange(bool bRun)
    {
      if (bRun)
      {
        Show();
        if (designer!=null)
        {
          designer.Close(); designer=null;
          // Removing a new delegate for the same method and target detaches the one added in
          // design mode.
          for (Control c = Parent; c!=null; c=c.Parent)
            c.Move -=new EventHandler(this.ctrl_Move);
        }
      }
      else
      {
        if (designer==null)
        {
          designer = new frmDesign();
          designer.SetOwner2(this);
          designer.MouseDown +=new MouseEventHandler(eMouseDown.epMouseHandler);
          designer.MouseMove +=new MouseEventHandler(eMouseMove.epMouseHandler);
          designer.MouseUp +=new MouseEventHandler(eMouseUp.epMouseHandler);
          designer.KeyDown +=new KeyEventHandler(eKeyDown.epKeyHandler);
          designer.KeyUp +=new KeyEventHandler(eKeyUp.epKeyHandler);

          // Every ancestor is hooked, because moving any of them shifts the control's screen
          // position.
          Control c = Parent;
          while (c!=null)
          {
            c.Move +=new EventHandler(this.ctrl_Move);
            c=c.Parent;
          }
        }
        // An opacity of 0.3 keeps the player visible beneath the overlay.
        designer.Opacity=0.3;
        designer.Show();

        OnMoveSize();
      }
    }
    #endregion //OnModeChange

    
    #region onClosing
    /// <summary>
    /// Stops all four timers first so no tick starts a request during shutdown. It then closes the
    /// overlay, ignoring errors, and asks the helper to close its window.
    /// </summary>
    public void OnClosing()
    {
      tmMediaChange.Enabled=false;
      timer1.Enabled=false;
      timer2.Enabled=false;
      tmAct.Enabled=false;

      if (designer!=null)
      {
        try
        {
          designer.Close();
        }
        catch
        {
        }
        designer=null;
      }
      onShutDown();
    }

    #endregion //OnClosing

    #region OnRebindData
    public void OnRebindData()
    {
    }

    #endregion //OnRebindData

    #region GroupKeep
    //

    public IEPUIDesigner GroupOwner
    {
      get
      {
        return grpOwner;
      }
      set
      {
        grpOwner = value;
      }
    }
    #endregion //GroupKeep

    #region Methods

    public int getMethodCount()
    {
      return MethodCount;
    }

    /// <summary>
    /// objMethods is static, so every instance shares these method objects. Each call points owner
    /// and the parameter owners at the calling instance and refreshes the localized name and
    /// description. An index outside 0 to 25 returns null.
    /// </summary>
    public clsMethod getMethod(int index)
    {
      if ( (index>=0) && (index<MethodCount) )
      {
        objMethods[index].owner=this;

        for (int i=0; i<objMethods[index].ParamCount; i++)
				{
          objMethods[index].getParameterType(i).SetOwner(this);
				}

        objMethods[index].SetDescription(clsAppGlobals.objUIText.GetText(objUIMethod, (ushort)index), clsAppGlobals.objUIText.GetText(objUIMethodDesc, (ushort)index));
        return objMethods[index];
      }
      return null;
    }

    public System.Windows.Forms.DialogResult SetActionParameters(clsMethod Method, clsAction objAct)
		{
      return System.Windows.Forms.DialogResult.Retry;
		}


    public void OnSetMethodParameter(clsMethod Method)
		{
		}
		
    //DO function for actions
    public void DO(clsAction objAction, object sender, EPSTDEventArgs e)
    {
      // The whole dispatch is wrapped, so exceptions from any action go to NotifyException rather
      // than to the caller.
      try
      {
      // Before the helper has loaded, every action is ignored silently.
      if (!bLoaded)
        return;
      // Error is reset to "OK" before each action. Actions that fail replace it with sError and
      // set ErrorFlag.
      propDescs[ID_Error].objProperty.setProperty("OK");
      int nIndex;
      string s;

      switch (objAction.nMethodID)
      {
        case IDM_SetProp:
        {
          // Runs only if parameter 0 is a property-picker value whose value is a clsPerformerProp.
          // The new value is read with that property's additional key, so multi-valued properties
          // get the right entry.
          clsPropPerformerProp p1 = objAction.methodParams[0] as clsPropPerformerProp;

          clsPerformerProp p2 = objAction.methodParams[0].getValue() as clsPerformerProp;
          if (p2!=null && p1!=null)
            setProperty(p2.PropertyID, p2.AdditionalID, objAction.methodParams[1].getCoreValue(p2.AdditionalID));
        }
        break;
        case IDM_AssignActs:
          {
            // Resolves the actions parameter into a task through the host's loader and attaches it
            // to the chosen event, which can be a per-key event with an ID of 1000 or more.
            // Nothing happens if the event or the loader is missing.
            clsEventID aDesc = objAction.methodParams[0].getCoreValue() as clsEventID;

            if (aDesc!=null)
            {
              clsPerformerActions value = objAction.methodParams[1].getCoreValue() as clsPerformerActions;

              if (value!=null)
              {
                IEvent oEvent = getEventByID(aDesc.EventID);
                if (oEvent!=null)
								{
                  if (clsAppGlobals.OnLoadEventHandler!=null)
									{
									  clsTask task = clsAppGlobals.OnLoadEventHandler(!value.bIsTask, value.ActionID);
									  oEvent.getBaseEvent().setTask(task);
									}
								}
              }
            }
          }
          break;

        case IDM_Move:
          // A parameter that is not a Point throws on the cast and is ignored.
          try
          {
            Point p = (Point) objAction.methodParams[0].getCoreValue();
            this.Location=p;

            this.Refresh();
          }
          catch{}
          break;
          // The transport actions share one pattern: on success ErrorFlag is false; on failure
          // ErrorFlag is true, Error takes sError and the Error event is raised.
          case IDM_FastFor:
            if (FastForward())
              propDescs[ID_ErrorFlag].objProperty.setProperty(false);
            else
            {
              propDescs[ID_ErrorFlag].objProperty.setProperty(true);
              propDescs[ID_Error].objProperty.setProperty(sError);
              eError.epHandler(this, null);
            }
            break;
          case IDM_FastRev:
            if (FastBack())
              propDescs[ID_ErrorFlag].objProperty.setProperty(false);
            else
            {
              propDescs[ID_ErrorFlag].objProperty.setProperty(true);
              propDescs[ID_Error].objProperty.setProperty(sError);
              eError.epHandler(this, null);
            }
            break;
          case IDM_ToBegin:
            if (ToBegin())
              propDescs[ID_ErrorFlag].objProperty.setProperty(false);
            else
            {
              propDescs[ID_ErrorFlag].objProperty.setProperty(true);
              propDescs[ID_Error].objProperty.setProperty(sError);
              eError.epHandler(this, null);
            }
            break;
          case IDM_ToEnd:
            if (ToEnd())
              propDescs[ID_ErrorFlag].objProperty.setProperty(false);
            else
            {
              propDescs[ID_ErrorFlag].objProperty.setProperty(true);
              propDescs[ID_Error].objProperty.setProperty(sError);
              eError.epHandler(this, null);
            }
            break;
          case IDM_Next:
            if (Next())
              propDescs[ID_ErrorFlag].objProperty.setProperty(false);
            else
            {
              propDescs[ID_ErrorFlag].objProperty.setProperty(true);
              propDescs[ID_Error].objProperty.setProperty(sError);
              eError.epHandler(this, null);
            }
            break;
          case IDM_Prev:
            if (Prev())
              propDescs[ID_ErrorFlag].objProperty.setProperty(false);
            else
            {
              propDescs[ID_ErrorFlag].objProperty.setProperty(true);
              propDescs[ID_Error].objProperty.setProperty(sError);
              eError.epHandler(this, null);
            }
            break;
          case IDM_Open:
            s = clsProperty.ToString(objAction.methodParams[0].getCoreValue());
            // An empty file name does nothing, leaving ErrorFlag as it was. A non-empty one is
            // resolved through GetFilePath before being sent.
            if (s.Length>0)
            {
              s=clsPropFile.GetFilePath(s);
              if (LaunchURL(s))
                propDescs[ID_ErrorFlag].objProperty.setProperty(false);
              else
              {
                propDescs[ID_ErrorFlag].objProperty.setProperty(true);
                propDescs[ID_Error].objProperty.setProperty(sError);
                eError.epHandler(this, null);
              }
            }
            break;
          case IDM_Play:
            if (Play())
              propDescs[ID_ErrorFlag].objProperty.setProperty(false);
            else
            {
              propDescs[ID_ErrorFlag].objProperty.setProperty(true);
              propDescs[ID_Error].objProperty.setProperty(sError);
              eError.epHandler(this, null);
            }
            break;
          case IDM_Pause:
            if (Pause())
              propDescs[ID_ErrorFlag].objProperty.setProperty(false);
            else
            {
              propDescs[ID_ErrorFlag].objProperty.setProperty(true);
              propDescs[ID_Error].objProperty.setProperty(sError);
              eError.epHandler(this, null);
            }
            break;
          case IDM_Stop:
            if (Stop())
              propDescs[ID_ErrorFlag].objProperty.setProperty(false);
            else
            {
              propDescs[ID_ErrorFlag].objProperty.setProperty(true);
              propDescs[ID_Error].objProperty.setProperty(sError);
              eError.epHandler(this, null);
            }
            break;
          case IDM_AddToPlayList:
            s = clsProperty.ToString(objAction.methodParams[0].getCoreValue());
            if (s.Length>0)
            {
              s=clsPropFile.GetFilePath(s);
              if (AddToPlayList(s))
                propDescs[ID_ErrorFlag].objProperty.setProperty(false);
              else
              {
                propDescs[ID_ErrorFlag].objProperty.setProperty(true);
                propDescs[ID_Error].objProperty.setProperty(sError);
                eError.epHandler(this, null);
              }
            }
            break;
          case IDM_DelFromPlayListByName:
            s = clsProperty.ToString(objAction.methodParams[0].getCoreValue());
            if (s.Length>0)
            {
              s=clsPropFile.GetFilePath(s);
              if (DelFromPlayListByName(s, clsProperty.ToBool(objAction.methodParams[1].getCoreValue())))
                propDescs[ID_ErrorFlag].objProperty.setProperty(false);
              else
              {
                propDescs[ID_ErrorFlag].objProperty.setProperty(true);
                propDescs[ID_Error].objProperty.setProperty(sError);
                eError.epHandler(this, null);
              }
            }
            break;
          case IDM_DelFromPlayListByIndex:
            // Negative indexes are skipped without an error; indexes past the end fail inside
            // DelFromPlayListByIndex with "Invalid item index.".
            nIndex = clsProperty.ToInt(objAction.methodParams[0].getCoreValue());

            if (nIndex>=0)
            {
              if (DelFromPlayListByIndex(nIndex, clsProperty.ToBool(objAction.methodParams[1].getCoreValue())))
                propDescs[ID_ErrorFlag].objProperty.setProperty(false);
              else
              {
                propDescs[ID_ErrorFlag].objProperty.setProperty(true);
                propDescs[ID_Error].objProperty.setProperty(sError);
                eError.epHandler(this, null);
              }
            }
            break;
          case IDM_ClearPlayList:
            if (ClearList())
              propDescs[ID_ErrorFlag].objProperty.setProperty(false);
            else
            {
              propDescs[ID_ErrorFlag].objProperty.setProperty(true);
              propDescs[ID_Error].objProperty.setProperty(sError);
              eError.epHandler(this, null);
            }
            break;
          case IDM_InPlayList:
            s = clsProperty.ToString(objAction.methodParams[0].getCoreValue());
            // With an empty media name the result is simply false and no request is made.
            if (s.Length>0)
            {
              bool bInList = false;
              s=clsPropFile.GetFilePath(s);
              if (!IsInList(s, ref bInList))
              {
                propDescs[ID_ErrorFlag].objProperty.setProperty(true);
                propDescs[ID_Error].objProperty.setProperty(sError);
                eError.epHandler(this, null);
              }
              else
              {
                propDescs[ID_ErrorFlag].objProperty.setProperty(false);
                propDescs[ID_InPlayList].objProperty.setProperty(bInList);
              }
            }
            else
				propDescs[ID_InPlayList].objProperty.setProperty(false);
            break;
          // ImportFolder reports only per-file failures, through the Error event; ErrorFlag is not
          // updated.
          case IDM_ImportFolder:
            ImportFolder(clsProperty.ToString(objAction.methodParams[0].getCoreValue()),
                         clsProperty.ToString(objAction.methodParams[1].getCoreValue()),
                         clsProperty.ToBool(objAction.methodParams[2].getCoreValue()));
            break;
          case IDM_Execute:
            {
          clsPerformerActions act2 = objAction.methodParams[0].getValue() as clsPerformerActions;
          if (act2!=null)
            actOnAll(act2, sender, e);
            }
            break;
          // The move happens only if the new index is inside the list. For example, with 5 items,
          // ItemIndex 4 stays at 4, while -1 moves to 0.
          case IDM_SelNext:
            nIndex = clsProperty.ToInt(propDescs[ID_ItemIndex].objProperty.getCoreValue());
            nIndex++;
            if (nIndex>=0 && nIndex<array.Count)
            {
				propDescs[ID_ItemIndex].objProperty.setProperty(nIndex);
              FireOnRowIndexChange();
            }
            break;
          case IDM_SelPrev:
            nIndex = clsProperty.ToInt(propDescs[ID_ItemIndex].objProperty.getCoreValue());
            nIndex--;
            if (nIndex>=0 && nIndex<array.Count)
            {
				propDescs[ID_ItemIndex].objProperty.setProperty(nIndex);
              FireOnRowIndexChange();
            }
            break;
          // ItemIndex is written directly and then data-bound controls are told about the row
          // change; the player's current item is not changed.
          case IDM_SelFirst:
            if (array.Count>0)
            {
				propDescs[ID_ItemIndex].objProperty.setProperty(0);
              FireOnRowIndexChange();
            }
            break;
          case IDM_SelLast:
            if (array.Count>0)
            {
            int n = array.Count-1;
				propDescs[ID_ItemIndex].objProperty.setProperty(n);
              FireOnRowIndexChange();
            }
            break;
          // Makes the item at ItemIndex the player's current item, then plays it. An ItemIndex out
          // of range does nothing.
          case IDM_PlaySel:

            {
            nIndex = clsProperty.ToInt(propDescs[ID_ItemIndex].objProperty.getCoreValue());
            if (nIndex>=0 && nIndex<array.Count)
            {
            // bItemChanged is set again so that CurMedia is queried afresh after the switch.
            if (SetItemIndex(nIndex))
            {
              bItemChanged=true;

              if (this.Play())
                propDescs[ID_ErrorFlag].objProperty.setProperty(false);
              else
              {
                propDescs[ID_ErrorFlag].objProperty.setProperty(true);
                propDescs[ID_Error].objProperty.setProperty(sError);
                eError.epHandler(this, null);
              }
            }
            else
            {
              propDescs[ID_ErrorFlag].objProperty.setProperty(true);
              propDescs[ID_Error].objProperty.setProperty(sError);
              eError.epHandler(this, null);
            }
            }
            }
            break;
          // Same as PlaySelected without starting playback.
          case IDM_MoveToSel:
            {
            nIndex = clsProperty.ToInt(propDescs[ID_ItemIndex].objProperty.getCoreValue());
            if (nIndex>=0 && nIndex<array.Count)
            {
            if (SetItemIndex(nIndex))
            {
              bItemChanged=true;
              propDescs[ID_ErrorFlag].objProperty.setProperty(false);
            }
            else
            {
              propDescs[ID_ErrorFlag].objProperty.setProperty(true);
              propDescs[ID_Error].objProperty.setProperty(sError);
              eError.epHandler(this, null);
            }
            }
            }
            break;
          default:break;
        }
      }
      catch (Exception ex)
      {
        clsAppGlobals.NotifyException(this, ex);
      }
    }
    #endregion

    #region event procedures

    public int getEventCount()
    {
      return eventCount;
    }
    
    /// <summary>
    /// Index lookup into EPevents; an index out of range returns null.
    /// </summary>
    public IEvent getEventByIndex(int Index)
    {
      if ( (Index>=0) && (Index<EPevents.Length) )
        return EPevents[Index];
      else
        return null;
    }

    public IEvent getEventByID(int eventID)
    {
      if (eventID>=emKeyPress.BaseEventID)
      {
        // IDs from 1000 upward stand for single keys: the key code is the ID minus 1000, and
        // KeyEvents returns that key's own event.
        return emKeyPress.GetKeyEvent((Keys)(eventID-emKeyPress.BaseEventID));
      }

      int index = EventIDtoIndex(eventID);

      if ( (index>=0) && (index<EPevents.Length) )
        return EPevents[index];
      else
        return null;
    }
    
    /// <summary>
    /// Per-key IDs take their names from KeyEvents. Other IDs go through EventIDtoIndex, and an
    /// unknown ID returns "".
    /// </summary>
    public string getEventNameByID(int eventID)
    {
      if (eventID>=emKeyPress.BaseEventID)
      {
        int n = eventID-emKeyPress.BaseEventID;
        return KeyEvents.GetKeyNameByKeyCode(n);
      }

      int index = EventIDtoIndex(eventID);

      if ( (index>=0) && (index<EventNames.Length) )
        return clsAppGlobals.objUIText.GetText(objUIEvent, (ushort)index);
      else
        return "";
    }

    public string getEventDescByID(int eventID)
    {
      if (eventID>=emKeyPress.BaseEventID)
      {
        int nt = eventID-emKeyPress.BaseEventID;
        return KeyEvents.GetKeyDescriptionByKeyCode(nt);
      }
      else
      {
        int index = EventIDtoIndex(eventID);

        if ( (index>=0) && (index<EventDescs.Length) )
          return clsAppGlobals.objUIText.GetText(objUIEventDesc, (ushort)index);
        else
          return "";
      }
    }
    #endregion //event procedures

    /////////////////////////////////////////define properties
    #region the StaticDescription process
    //Performer description
    public string StaticTypeName
    {
      // The getter returns the localized type text, while the setter writes the shared static
      // TYPENAME.
      get
      {
        return clsAppGlobals.objUIText.GetText(objUIType, 0);
      }
      set
      {
        TYPENAME = value;
      }
    }
    public string StaticCategory
    {
      get
      {
        return clsAppGlobals.objUIText.GetText(ep.objCtrlTypes, 2);
      }
    }
    public string StaticParentCategory
    {
      get
      {
        return "";
      }
    }
    public string StaticDescription
    {
      get
      {
        return clsAppGlobals.objUIText.GetText(objUIType, 1);
      }
      set
      {
        sDesc = value;
      }
    }

    /// <summary>
    /// A per-instance image, when set, replaces the shared default icon.
    /// </summary>
    public System.Drawing.Image ImageIcon
    {
      get
      {
        if (instImg!=null)
          return instImg;

        return DefImg;
      }
      set
      {
        instImg = value;
      }
    }

    /// <summary>
    /// Setting the name also marks the performer as changed, which takes effect only in design
    /// mode.
    /// </summary>
    public string InstanceName
    {
      get
      {
        object oName=propDescs[ID_Name].objProperty.getCoreValue();
        if (oName==null)
          return "";
        return oName.ToString();
      }
      set
      {
        propDescs[ID_Name].objProperty.setProperty(value);
        Changed = true;
      }
    }

    public int ID
    {
      get
      {
        return nID;
      }
      set
      {
        nID = value;
      }
    }

    #endregion //the StaticDescription process

    #region the IProperties process
    //Property description
    private static void initPropertyNames()
    {
      // Default English names and descriptions, indexed by the ID_ constants and copied into the
      // text tables by InitUIRes.
      PROPNames[ID_Name] = "Name";
      PROPDescs[ID_Name] = "The performer name";
      PROPNames[ID_Left] = "Left";
      PROPDescs[ID_Left] = "Left side position";
      PROPNames[ID_Top] = "Top";
      PROPDescs[ID_Top] = "Top side position";
      PROPNames[ID_Width] = "Width";
      PROPDescs[ID_Width] = "Width";
      PROPNames[ID_Height] = "Height";
      PROPDescs[ID_Height] = "Height";
      PROPNames[ID_Visible] = "Visible";
      PROPDescs[ID_Visible] = "Determines whether it is visible or hidden";
      PROPNames[ID_Enabled] = "Enabled";
      PROPDescs[ID_Enabled] = "Indicates whether it is enabled.";
      PROPNames[ID_TabOrder] = "TabOrder";
      PROPDescs[ID_TabOrder] = "Determines the order it gets focus when the user press TAB key.";
      PROPNames[ID_UIMode] = "UIMode";
      PROPDescs[ID_UIMode] = "This property indicates how to show the user interface.";
      PROPNames[ID_Skin] = "Skin";
      PROPDescs[ID_Skin] = "When UIMode property is 'Use skin', this property indicates the skin file for the Media Player.";
      PROPNames[ID_ItemIndex] = "ItemIndex";
      PROPDescs[ID_ItemIndex] = "The Index for the media in the play list for retrieving. 0 indicates the first media; 1 indicates the second media, and so on. ";
      PROPNames[ID_MediaFile] = "MediaFile";
      PROPDescs[ID_MediaFile] = "The media file for the media indicated by ItemIndex property.";
      PROPNames[ID_Title] = "Title";
      PROPDescs[ID_Title] = "The title for the media indicated by ItemIndex property.";
      PROPNames[ID_Artist] = "Artist";
      PROPDescs[ID_Artist] = "The artis of the media indicated by ItemIndex property.";
      PROPNames[ID_Genre] = "Genre";
      PROPDescs[ID_Genre] = "The Genre of the media indicated by ItemIndex property.";
      PROPNames[ID_Duration] = "Duration";
      PROPDescs[ID_Duration] = "The length of the media indicated by ItemIndex property.";
      PROPNames[ID_Playing] = "Playing";
      PROPDescs[ID_Playing] = "Indicates whether the playing is still going on.";
      PROPNames[ID_CurMedia] = "CurMedia";
      PROPDescs[ID_CurMedia] = "The file name of the current playing media.";
      PROPNames[ID_EndMedia] = "EndMedia";
      PROPDescs[ID_EndMedia] = "This is the media finishing the playing. When cross-fade is enabled the EndingMedia and CurrentMedia may not be the same.";
      PROPNames[ID_ItemCount] = "ItemCount";
      PROPDescs[ID_ItemCount] = "The number of medias in the current play list.";
      PROPNames[ID_PlayList] = "PlayList";
      PROPDescs[ID_PlayList] = "This is an ArrayList containing all the media file names in current play list. You may assign this property to Items property of another performer to manipulate it, for example, an Array performer, a ListBox performer, or a Combo box performer.";
      PROPNames[ID_InPlayList] = "InPlayList";
      PROPDescs[ID_InPlayList] = "This property is the result of calling InPlayList method. It is True if the media is in the play list. It is False if the media is not in the play list.";
      PROPNames[ID_Error] = "Error";
      PROPDescs[ID_Error] = "Error message for the last media operation.";
      PROPNames[ID_ErrorFlag] = "ErrorFlag";
      PROPDescs[ID_ErrorFlag] = "Error flag indicating whether the last media operation failed or not. If it is True then the last operation failed.";
      PROPNames[ID_X] = "X";
      PROPDescs[ID_X] = "X-position of the mouse.";
      PROPNames[ID_Y] = "Y";
      PROPDescs[ID_Y] = "Y-position of the mouse.";
      PROPNames[ID_LBUTTDOWN] = "LeftDown";
      PROPDescs[ID_LBUTTDOWN] = "The left mouse button pressed";
      PROPNames[ID_RBUTTDOWN] = "RightDown";
      PROPDescs[ID_RBUTTDOWN] = "The right mouse button pressede.";
      PROPNames[ID_MBUTTDOWN] = "MiddleDown";
      PROPDescs[ID_MBUTTDOWN] = "The middle mouse button pressede.";
      PROPNames[ID_ListReady] = "PlayListReady";
      PROPDescs[ID_ListReady] = "This property indicates whether the PlayList property is valid. If there are lots of medias in the play list then it takes some time to load PlayList property when this Performer is loaded.";
      PROPNames[ID_ClearOnStart] = "ClearOnStart";
      PROPDescs[ID_ClearOnStart] = "This property indicates whether to clear the play list when this Performer is loaded. If there are lots of medias in the play list then it takes a long time to load PlayList property at the time of loading this Performer. Setting this property to true will remove all medias from the play list instead of loading them into PlayList property.";
      PROPNames[ID_Dock] = "Dock";
      PROPDescs[ID_Dock] = "Specifies the position and manner in which a control is docked.";
    }

    /// <summary>
    /// Creates the descriptor and default value of every property. Media and status properties are
    /// read-only in both modes, because the indexer or player replies fill them in.
    /// </summary>
    private void initPropertyTypes()
    {
      propDescs[ID_Name] = new clsPropertyDesc(ID_Name, false, "");
      propDescs[ID_Name].bRuntimeReadOnly = true;
      propDescs[ID_Name].nAttributes=1;
      propDescs[ID_Left] = new clsPropertyDesc(ID_Left, true, 0);
      propDescs[ID_Top] = new clsPropertyDesc(ID_Top, true, 0);
      propDescs[ID_Width] = new clsPropertyDesc(ID_Width, true, 100);
      propDescs[ID_Height] = new clsPropertyDesc(ID_Height, true, 100);
      propDescs[ID_Enabled] = new clsPropBoolDesc(ID_Enabled, true, true);
      propDescs[ID_Visible] = new clsPropBoolDesc(ID_Visible, true, true);
      propDescs[ID_TabOrder] = new clsPropertyDesc(ID_TabOrder, true, 0);
      //
      propDescs[ID_UIMode] = new PropWMUIModeDesc(ID_UIMode, false, 3);
      propDescs[ID_Skin] = new clsPropFileDesc(ID_Skin, false, "");
      // ItemIndex starts at -1, meaning no item is selected; OnPropertyChange and
      // FireOnRowIndexChange correct values out of range.
      propDescs[ID_ItemIndex] = new clsPropertyDesc(ID_ItemIndex, false, -1);
      propDescs[ID_MediaFile] = new clsPropertyDesc(ID_MediaFile, false, "");
      propDescs[ID_MediaFile].bReadOnly = true; propDescs[ID_MediaFile].bRuntimeReadOnly = true;
      propDescs[ID_Title] = new clsPropertyDesc(ID_Title, false, "");
      propDescs[ID_Title].bReadOnly = true; propDescs[ID_Title].bRuntimeReadOnly = true;
      propDescs[ID_Artist] = new clsPropertyDesc(ID_Artist, false, "");
      propDescs[ID_Artist].bReadOnly = true; propDescs[ID_Artist].bRuntimeReadOnly = true;
      propDescs[ID_Genre] = new clsPropertyDesc(ID_Genre, false, "");
      propDescs[ID_Genre].bReadOnly = true; propDescs[ID_Genre].bRuntimeReadOnly = true;
      propDescs[ID_Duration] = new clsPropertyDesc(ID_Duration, false, (double)0);
      propDescs[ID_Duration].bReadOnly = true; propDescs[ID_Duration].bRuntimeReadOnly = true;
      propDescs[ID_Playing] = new clsPropBoolDesc(ID_Playing, false, false);
      propDescs[ID_Playing].bReadOnly = true; propDescs[ID_Playing].bRuntimeReadOnly = true;
      //
      propDescs[ID_CurMedia] = new clsPropertyDesc(ID_CurMedia, false, "");//only need for browsing
      propDescs[ID_CurMedia].bReadOnly = true; propDescs[ID_CurMedia].bRuntimeReadOnly = true;
      propDescs[ID_EndMedia] = new clsPropertyDesc(ID_EndMedia, false, "");
      propDescs[ID_EndMedia].bReadOnly = true; propDescs[ID_EndMedia].bRuntimeReadOnly = true;
      //
      propDescs[ID_ItemCount] = new clsPropertyDesc(ID_ItemCount, false, 0);
      propDescs[ID_ItemCount].bReadOnly = true; propDescs[ID_ItemCount].bRuntimeReadOnly = true;
      // The PlayList value is replaced by the array object in OnDeserializeFirst0 and setDefault.
      propDescs[ID_PlayList] = new PropArrayListDesc(ID_PlayList, false, false);
      propDescs[ID_PlayList].bReadOnly = true; propDescs[ID_PlayList].bRuntimeReadOnly = true;
      propDescs[ID_InPlayList] = new clsPropBoolDesc(ID_InPlayList, false, false);
      propDescs[ID_InPlayList].bReadOnly = true; propDescs[ID_InPlayList].bRuntimeReadOnly = true;
      propDescs[ID_Error] = new clsPropertyDesc(ID_Error, false, "");
      propDescs[ID_Error].bReadOnly = true; propDescs[ID_Error].bRuntimeReadOnly = true;
      propDescs[ID_ErrorFlag] = new clsPropBoolDesc(ID_ErrorFlag, false, false);
      propDescs[ID_ErrorFlag].bReadOnly = true; propDescs[ID_ErrorFlag].bRuntimeReadOnly = true;

      //
      propDescs[ID_X] = new clsPropertyDesc(ID_X, false, 0);
      propDescs[ID_X].bReadOnly = true;
      propDescs[ID_Y] = new clsPropertyDesc(ID_Y, false, 0);
      propDescs[ID_Y].bReadOnly = true;
      propDescs[ID_LBUTTDOWN] = new clsPropBoolDesc(ID_LBUTTDOWN, false, false);
      propDescs[ID_LBUTTDOWN].bReadOnly = true; propDescs[ID_LBUTTDOWN].bRuntimeReadOnly = true;
      propDescs[ID_RBUTTDOWN] = new clsPropBoolDesc(ID_RBUTTDOWN, false, false);
      propDescs[ID_RBUTTDOWN].bReadOnly = true; propDescs[ID_RBUTTDOWN].bRuntimeReadOnly = true;
      propDescs[ID_MBUTTDOWN] = new clsPropBoolDesc(ID_MBUTTDOWN, false, false);
      propDescs[ID_MBUTTDOWN].bReadOnly = true; propDescs[ID_MBUTTDOWN].bRuntimeReadOnly = true;

      propDescs[ID_ListReady] = new clsPropBoolDesc(ID_ListReady, false, false);
      propDescs[ID_ListReady].bReadOnly = true; propDescs[ID_ListReady].bRuntimeReadOnly = true;

      propDescs[ID_ClearOnStart] = new clsPropBoolDesc(ID_ClearOnStart, false, false);

      propDescs[ID_Dock]=new PropDockStyleDesc(ID_Dock, false, DockStyle.None);
      //
      clsProperty.AssignOwner(this);
    }
		#endregion //the IProperties process

		#region the IProperties 
		//implementation
		public int Count
		{
			get
			{
				return PropertyCount;
			}
		}

		public string GetPropertyName(int index)
		{
      if ( (index>=0) && (index<PROPNames.Length) )
        return clsAppGlobals.objUIText.GetText(objUIProperty, (ushort)index);
      else
        return "";
		}

		public string GetPropertyDesc(int index)
		{
      if ( (index>=0) && (index<PROPDescs.Length) )
        return clsAppGlobals.objUIText.GetText(objUIPropertyDesc, (ushort)index);
      else
        return "";
		}
		
    /// <summary>
    /// Reading a property here has side effects. It resets Error to "OK" unless Error itself is
    /// read, refreshes layout values from the control, and may post blocking requests to the player
    /// (Playing, CurMedia) or reload the whole list (ItemCount, PlayList). An index out of range
    /// returns null.
    /// </summary>
    public clsPropertyDesc this[int index]
		{
      get
      {
        clsPropertyDesc rt=null;
        if ((index>=0) && (index<propDescs.Length))
        {
          // Error keeps its text only when it is the property being read, so read Error before any
          // other property.
          if (index!=ID_Error) propDescs[ID_Error].objProperty.setProperty("OK");
          rt = propDescs[index];

          switch (index)
          {
            // Layout values always come from the live control. Visible and Enabled are read back
            // only in run mode, so design mode keeps the stored values.
            case ID_Left:
              rt.objProperty.setProperty(this.Location.X);
              break;
            case ID_Top:
             rt.objProperty.setProperty(this.Location.Y);
              break;
            case ID_Width:
              rt.objProperty.setProperty(this.Size.Width);
              break;
            case ID_Height:
              rt.objProperty.setProperty(this.Size.Height);
              break;
            case ID_Visible:
              if (clsAppGlobals.RunMode)
                rt.objProperty.setProperty(this.Visible);
              break;
            case ID_Enabled:
              if (clsAppGlobals.RunMode)
                rt.objProperty.setProperty(this.Enabled);
              break;
            case ID_TabOrder:
              rt.objProperty.setProperty(this.TabIndex);
              break;
            // Media fields come from the local list item at ItemIndex. If ItemIndex is outside the
            // list, or the entry is not a MediaItem, the descriptor keeps its previous value.
            case ID_MediaFile:
            {
              int n = clsProperty.ToInt(propDescs[ID_ItemIndex].objProperty.getCoreValue());
              if (n<0 || n>=array.Count)
                break;
              MediaItem item = array[n] as MediaItem;
              if (item==null)
                break;

              rt.objProperty.setProperty(item.MediaFile);
            }
              break;
            case ID_Title:
            {
              int n = clsProperty.ToInt(propDescs[ID_ItemIndex].objProperty.getCoreValue());
              if (n<0 || n>=array.Count)
                break;
              MediaItem item = array[n] as MediaItem;
              if (item==null)
                break;

              rt.objProperty.setProperty(item.Title);
            }
              break;
            case ID_Artist:
            {
              int n = clsProperty.ToInt(propDescs[ID_ItemIndex].objProperty.getCoreValue());
              if (n<0 || n>=array.Count)
                break;
              MediaItem item = array[n] as MediaItem;
              if (item==null)
                break;

              rt.objProperty.setProperty(item.Artist);
            }
              break;
            case ID_Genre:
            {
              int n = clsProperty.ToInt(propDescs[ID_ItemIndex].objProperty.getCoreValue());
              if (n<0 || n>=array.Count)
                break;
              MediaItem item = array[n] as MediaItem;
              if (item==null)
                break;

              rt.objProperty.setProperty(item.Genre);
            }
              break;
            case ID_Duration:
            {
              int n = clsProperty.ToInt(propDescs[ID_ItemIndex].objProperty.getCoreValue());
              if (n<0 || n>=array.Count)
                break;
              MediaItem item = array[n] as MediaItem;
              if (item==null)
                break;

              rt.objProperty.setProperty(item.Duration);
            }
              break;
            // Asks the player for its state on every read in run mode. A failed query keeps the
            // old value and raises the Error event.
            case ID_Playing:
              if (bLoaded && clsAppGlobals.RunMode)
              {
              if (GetPlayStatus())
                rt.objProperty.setProperty(IsPlaying(nPlayStatus));
              else
              {
                propDescs[ID_Error].objProperty.setProperty(sError);
                eError.epHandler(this, null);
              }
              }
              break;
            // The player is queried only when the item may have changed. A successful query clears
            // bItemChanged, so later reads return the stored URL.
            case ID_CurMedia:
              if (bLoaded && bItemChanged)
              {
                string sURL="";
                if (GetCurrentURL(ref sURL))
                {
                  bItemChanged=false;
                  rt.objProperty.setProperty(sURL);
                }
                else
                {
                  propDescs[ID_Error].objProperty.setProperty(sError);
                  eError.epHandler(this, null);
                }
              }

              break;
            // Returns the tracked ending media kept by onMediaStart and FirePlayState.
            case ID_EndMedia:
              rt.objProperty.setProperty(sEndMedia);
              
              break;
            // Loads the list first if it has changed, then reports the local count, which includes
            // items marked as deleted.
            case ID_ItemCount:
              if (!bLoaded)
                break;

              GetList();

              rt.objProperty.setProperty(array.Count);
              break;
            case ID_PlayList:
              if (!bLoaded)
                break;
              GetList();

              break;
            default:
              break;
				
				// These cases come after default but are still matched by value. X and Y are the
				// last reported position; the button flags test bits 1, 2 and 4 of nButton.
				case ID_X:
				  rt.objProperty.setProperty(fX);
				  break;
				case ID_Y:
				  rt.objProperty.setProperty(fY);
				  break;
				case ID_LBUTTDOWN:
				  rt.objProperty.setProperty(!((nButton&1)==0));
				  break;
				case ID_RBUTTDOWN:
				  rt.objProperty.setProperty(!((nButton&2)==0));
				  break;
				case ID_MBUTTDOWN:
				  rt.objProperty.setProperty(!((nButton&4)==0));
				  break;
          }
        }
        return rt;
      }
    }

    /// <summary>
    /// Returns the descriptor without the refresh and side effects of the indexer.
    /// </summary>
    public clsPropertyDesc GetDescObject(int index)
    {
      if ( (propDescs!=null) && (index>=0) && (index<propDescs.Length) )
        return propDescs[index];
      else
        return null;
    }

    /// <summary>
    /// Applies a stored property value to the control or the player. rawData is not used, the value
    /// is read back from the descriptor, and a null value stops processing before anything is
    /// marked changed.
    /// </summary>
    public void OnPropertyChange(int index, object rawData, ref bool bReload)
    {
      if ( (index>=0)&&(index<PropertyCount))
      {
        try
        {
        object obj = propDescs[index].objProperty.getCoreValue();
        if (obj==null)
          return;
        int n;
        switch (index)
        {
			
          case ID_Left:
            Left = clsProperty.ToInt(obj);
            break;
          case ID_Top:
            Top = clsProperty.ToInt(obj);
            break;
          // Zero or negative sizes are ignored, so the control keeps its current width or height.
          case ID_Width:
            if (obj!=null)
            {
              n = clsProperty.ToInt(obj);

              if (n>0)
                Width = n;
            }
            break;
          case ID_Height:
            if (obj!=null)
            {
              n = clsProperty.ToInt(obj);

              if (n>0)
                Height = n;
            }
            break;
          // Visible and Enabled take effect only in run mode, so a hidden or disabled performer
          // stays visible and usable in the designer.
          case ID_Visible:
            if (clsAppGlobals.RunMode)
              Visible = clsProperty.ToBool(obj);
            break;
          case ID_Enabled:
            if (clsAppGlobals.RunMode)
              Enabled = clsProperty.ToBool(obj);
            break;
          case ID_TabOrder:
			  TabIndex = clsProperty.ToInt(obj);
            break;
          case ID_UIMode:
          {
            // Resends the UI mode only after the helper has loaded; before that, timer2_Tick
            // applies it.
            if (bLoaded)
            {
            if (!SetUIMode())
            {
              propDescs[ID_Error].objProperty.setProperty(sError);
              eError.epHandler(this, null);
            }
            }
          }
            break;
          // A new skin is sent only when the current UI mode uses skins, meaning a mode value
          // above 3.
          case ID_Skin:
            if (bLoaded)
            {
            int nUIMode = PropWMUIMode.ToWMUIMode(propDescs[ID_UIMode].objProperty.getCoreValue());

            if (nUIMode>3)
            if (!SetUIMode())
            {
              propDescs[ID_Error].objProperty.setProperty(sError);
              eError.epHandler(this, null);
            }
            }
            break;
          case ID_ItemIndex:
            n = clsProperty.ToInt(obj);

            // A value out of range is corrected in the descriptor. For example, with 3 items a
            // value of 7 becomes 0, and with no items it becomes -1.
            if (n<0 || n>=array.Count)
            {
              if (array.Count>0)
                propDescs[index].objProperty.setProperty(0);
              else
              {
                propDescs[index].objProperty.setProperty(-1);
              }
            }

            // Bound controls are moved to the row for the new index.
            FireOnRowIndexChange();
            
            break;
			
          case ID_Dock:
            this.Dock=PropDockStyle.ToDockStyle(obj);
            break;
		  
          default:break;
        }
        // Every applied change marks the performer as changed, which counts only in design mode.
        Changed = true;
        }
        catch (Exception ex)
        {
          clsAppGlobals.NotifyException(this, ex);
        }
      }
    }

    /// <summary>
    /// Changes are tracked only in design mode; in run mode the setter ignores the new value.
    /// </summary>
    public bool Changed
    {
      get
      {
        return bDirty;
      }
      set
      {
        if (!clsAppGlobals.RunMode)
        bDirty = value;
      }
    }
		//


    public void setProperty(int index, object key, object oValue)
    {
      // Stores the value, using the key for multi-valued properties, and calls OnPropertyChange
      // only when the descriptor reports a real change.
      if ((index>=0) && (index<propDescs.Length))
      {
        bool bChanged;
        //

        switch (index)
        {
          default:

            if (propDescs[index].objProperty.IsMultipleValued())
              bChanged = propDescs[index].objProperty.setProperty(key, oValue);
            else
              bChanged = propDescs[index].objProperty.setProperty(oValue);

            if (bChanged)
            {
              bool bReload = false;
              OnPropertyChange(index, oValue, ref bReload);
            }
            break;
        }
      }
    }

    public object getProperty(int index, object key)
    {
      // Goes through the indexer, so every read refreshes the value first and resets Error.
      clsPropertyDesc pd = this[index];
      if (pd!=null)
      {
        if (pd.objProperty.IsMultipleValued())
          return pd.objProperty.getCoreValue(key);
        else
          return pd.objProperty.getCoreValue();
      }
      return null;
    }
    #endregion //the IProperties process
    #endregion //Property implementations
    #region the ISerializable process
    /// <summary>
    /// Saving is delegated to the performer serializer; the protected constructor loads through the
    /// same class.
    /// </summary>
    public void GetObjectData(SerializationInfo info, StreamingContext context)
		{
      clsPerformerSerializer pSer = new clsPerformerSerializer(this);

      pSer.Save(info, context);
    }
    #endregion //the ISerializable implementation!
    #endregion //definitions of variables

    #region the data binding process

    //the following code adds the IDataBinder implementation
    public event EventHandler OnRequery;

    public event fnOnRowIndexChange OnRowIndexChange;

    

    /// <summary>
    /// Defines five string columns in a table named "PlayList". The column order must match the
    /// value order in refreshDS, and DataSize becomes each column's MaxLength; for example,
    /// MediaFile allows 300 characters.
    /// </summary>
    private void createDataSource()
    {
      EPField field = new EPField(0, "MediaFile");
      field.OleDbType=OleDbType.VarChar;
      field.DataSize=300;
      fields.AddField(field);

      field = new EPField(0, "Title");
      field.OleDbType=OleDbType.VarChar;
      field.DataSize=100;
      fields.AddField(field);

      // The column is named "Author", but refreshDS fills it with the item's Artist.
      field = new EPField(0, "Author");
      field.OleDbType=OleDbType.VarChar;
      field.DataSize=100;
      fields.AddField(field);

      field = new EPField(0, "Genre");
      field.OleDbType=OleDbType.VarChar;
      field.DataSize=30;
      fields.AddField(field);

      field = new EPField(0, "Duration");
      field.OleDbType=OleDbType.VarChar;
      field.DataSize=30;
      fields.AddField(field);

      ds = new DataSet("PlayList");
      ds.Tables.Add("PlayList");
      for (int i=0; i<fields.Count; i++)
      {
        ds.Tables[0].Columns.Add(fields[i].Name, typeof(string));
        ds.Tables[0].Columns[i].MaxLength = fields[i].DataSize;
      }
    }

    protected FieldList fields = new FieldList();
    public FieldList Fields
    {
      get
      {
        return fields;
      }
    }

    /// <summary>
    /// Counts list entries that are MediaItem objects not marked as deleted; FirePlayState uses it
    /// to decide whether all play has finished.
    /// </summary>
    private int MediaCountNotDeleted()
    {
      int n=0;
      for (int i=0; i<array.Count; i++)
      {
        MediaItem item = array[i] as MediaItem;
        if (item!=null)
        {
          if (!item.Delete)
            n++;
        }
      }
      return n;
    }

    /// <summary>
    /// Rebuilds every table row from the local list, skipping deleted items, then raises OnRequery
    /// and the row-change notice. Because deleted items are skipped, a row index can differ from
    /// the list index after a mark-only delete.
    /// </summary>
    private void refreshDS()
    {
      try
      {
        ds.Tables[0].Rows.Clear();
        for (int i=0; i<array.Count; i++)
        {
          MediaItem item = array[i] as MediaItem;
          if (item!=null)
          {
            // Values are added in column order: MediaFile, Title, Artist (into Author), Genre,
            // Duration.
            if (!item.Delete)
            {
              object[] vals = new object[5];
              vals[0] = item.MediaFile;
              vals[1] = item.Title;
              vals[2] = item.Artist;
              vals[3] = item.Genre;
              vals[4] = item.Duration;

              ds.Tables[0].Rows.Add(vals);
            }
          }
        }
        if (OnRequery!=null)
          OnRequery(this, new EventArgs());

        FireOnRowIndexChange();
      }
      catch (Exception ex)
      {
        clsAppGlobals.NotifyException(this, ex);
      }
    }

    protected bool bRowChanging = false;
    public bool RowChanging
    {
      get
      {
        return bRowChanging;
      }
    }

#region legacy code
    public void SetOnQuery(EventHandler eh)
    {
      OnRequery+=eh;
    }

    //the following code is not defined by IDataBinder, 
    //because it is specific for file data source
    public void SetFieldAsFile(string fieldName)
    {
    }

    public void RemoveOnQuery(EventHandler eh)
    {
      OnRequery-=eh;
    }

#endregion //legacy code

    protected DataSet ds = null;
    /// <summary>
    /// Sends the row at ItemIndex to row-change listeners. Nothing happens without a table,
    /// listeners or rows; an ItemIndex out of range is reset to 0 first. For example, ItemIndex -1
    /// with 2 rows becomes row 0.
    /// </summary>
    public void FireOnRowIndexChange()
    {
      if (ds!=null && OnRowIndexChange!=null)
      if (ds.Tables.Count>0 && ds.Tables[0].Rows.Count>0)
      {
        int nRowIndex = clsProperty.ToInt(propDescs[ID_ItemIndex].objProperty.getCoreValue());
        if (nRowIndex<0 || nRowIndex>=ds.Tables[0].Rows.Count)
        {
          propDescs[ID_ItemIndex].objProperty.setProperty(0);
          nRowIndex=0;
        }
        OnRowIndexChange(this, ds.Tables[0].Rows[nRowIndex], null);
      }
    }

    /// <summary>
    /// The data comes from the in-memory playlist table, so there is no database connection.
    /// </summary>
    public EPConnectionString DatabaseConnection
    {
      get
      {
        return null;
      }
    }

    public bool AutoNavigate
    {
      get
      {
        return false;
      }
    }

    public void RemoveOnRowIndexChange(fnOnRowIndexChange eh)
    {
      OnRowIndexChange-=eh;
    }

    public void SetOnRowChange(fnOnRowIndexChange eh)
    {
      OnRowIndexChange+=eh;
    }

    /// <summary>
    /// The setter writes the descriptor directly, so unlike OnPropertyChange it neither checks the
    /// range nor raises the row-change notice.
    /// </summary>
    public int RowIndex
    {
      get
      {
        return clsProperty.ToInt(propDescs[ID_ItemIndex].objProperty.getCoreValue());
      }
      set
      {
        propDescs[ID_ItemIndex].objProperty.setProperty(value);
      }
    }

    /// <summary>
    /// The table name matches the one created in createDataSource and looked up in GetDataSource.
    /// </summary>
    public string DataMemberTable
    {
      get
      {
        return "PlayList";
      }
    }

    public DataSet SourceDataSet
    {
      get
      {
        return ds;
      }
    }

    //used only by host
    public object GetDataSource()
    {
      // Returns null until createDataSource has built the DataSet.
      if (ds!=null)
        return ds.Tables[DataMemberTable];
      return null;
    }

    //Deployment configuration
    public string DistributionFiles()
    {
      // The helper that loadWMP starts from the application folder, so it has to be deployed
      // there.
      return "RemoteSkin.exe";
    }
    #endregion //data binding process

    /// <summary>
    /// Exposes the design-mode overlay, which is null in run mode.
    /// </summary>
    public Control desiner
    {
      get
      {
        return designer;
      }
    }

    /// <summary>
    /// Converts the control's position from the parent's client coordinates to screen coordinates
    /// and places the overlay exactly over the control. Parent must not be null while the overlay
    /// exists.
    /// </summary>
    public void OnMoveSize()
    {
      if (designer!=null)
      {
        Point pt = Parent.PointToScreen(new Point(Left, Top));
        designer.SetBounds(pt.X, pt.Y, Width, Height);
      }
    }
    /// <summary>
    /// Removes and then re-adds the Move hook on every ancestor, so each one ends up with exactly
    /// one hook even if it already had one.
    /// </summary>
    public void OnChangeContainer()
    {
      if (designer!=null)
      {
        Control c = Parent;
        while (c!=null)
        {
          c.Move -=new EventHandler(this.ctrl_Move);
          c.Move +=new EventHandler(this.ctrl_Move);
          c=c.Parent;
        }
        OnMoveSize();
      }
    }

    private void ctrl_Move(object sender, EventArgs e)
    {
      OnMoveSize();
    }

    /// <summary>
    /// The overlay follows the host's visibility unless it has already been disposed.
    /// </summary>
    public void OnHostVisibleChange(bool bVisible)
    {
      if (designer!=null && !designer.IsDisposed)
        designer.Visible=bVisible;
    }

    /// <summary>
    /// The overlay hides when the control loses focus and shows again when it regains focus.
    /// </summary>
    private void ctrl_LostFocus(object sender, EventArgs e)
    {
      if (designer!=null)
        designer.Hide();
    }

    private void ctrl_GotFocus(object sender, EventArgs e)
    {
      if (designer!=null)
        designer.Show();
    }

    private void tmAct_Tick(object sender, System.EventArgs e)
    {
    }

    //
    private void tmMediaChange_Tick(object sender, System.EventArgs e)
    {
      // Reached when the player stays in Transitioning for three seconds. The timer is stopped
      // first, because the requests below pump messages and could let it fire again.
      tmMediaChange.Enabled=false;

      string sCurrentURL="";
      bool b = GetCurrentURL(ref sCurrentURL);
      if (b)
      {
        // Removes the current media from the list for real, not just marks it, and then starts
        // playback again.
        b = DelFromPlayListByName(sCurrentURL, false);
        if (b)
          b=Play();
      }

      // If any step fails, including a timeout, the whole playlist is cleared.
      if (!b)
        ClearList();
      }
    //

  }
}
