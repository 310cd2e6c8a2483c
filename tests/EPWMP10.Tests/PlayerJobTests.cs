/*
 * Each test drives the start program through clsHostRunner.Run and checks the text it printed,
 * using substring and count assertions on that text. Every test gets a fresh temp folder, holding
 * a.wav and b.wav (files containing only "RIFF"), and the folder is passed to the program as
 * TMPDIR. Tests that call Run twice on the same folder (Job01, Job25) therefore see the play list
 * the player kept there from the first run. Commands and their printed answers share one stream,
 * so the order of expected lines inside an assertion also checks the order of the replies.
 */
using System.IO;
using Xunit;

namespace EPWMP10.Tests
{
  //the jobs that play or list media, through the start program and the player stand-in
  public class PlayerJobTests
  {
    /// <summary>
    /// The reply to a command that succeeded; assertions put it in front of the next expected line
    /// so the command right before that line is also checked to have succeeded.
    /// </summary>
    private const string OK = "ErrorFlag = False, Error = OK\n";
    /// <summary>
    /// xUnit builds a new instance for every test, so this initializer makes a separate folder, and
    /// with it a separate play list, for each test.
    /// </summary>
    private string sTmp = clsHostRunner.NewFolder();
    private string a, b;

    public PlayerJobTests()
    {
      a = clsHostRunner.Media(sTmp, "a.wav");
      b = clsHostRunner.Media(sTmp, "b.wav");
    }

    //the commands after the performer has loaded its play list
    private string Run(params string[] commands)
    {
      // One slot more than given: "wait 1500" goes first and the commands are copied from index 1,
      // so Run("quit") sends "wait 1500" then "quit".
      string[] all = new string[commands.Length+1];
      all[0] = "wait 1500";
      commands.CopyTo(all, 1);
      return clsHostRunner.Run(sTmp, all);
    }

    [Fact]
    public void Job01_NewPerformerLoadsThePlayersList()
    {
      // The first run only leaves a in the list kept in sTmp; the second run starts a new program
      // on the same folder and must load it.
      Run("AddToPlayList "+a);
      string s = Run("get PlayListReady", "get PlayList");
      Assert.Contains("event PlayListReady\n", s);
      Assert.Contains("PlayListReady = True\nPlayList = ["+a+"]\n", s);
    }

    [Fact]
    public void Job03_ClosingEndsThePlayer()
    {
      string s = Run("quit");
      Assert.EndsWith("closed\n", s);
      // PlayerRunning scans /proc for a RemoteSkin.exe process whose environment holds TMPDIR set
      // to this folder.
      Assert.False(clsHostRunner.PlayerRunning(sTmp));
    }

    [Fact]
    public void Job06_PlayPauseStop()
    {
      string s = Run("AddToPlayList "+a, "Play", "wait 500", "Pause", "wait 300", "Stop", "wait 300");
      Assert.Contains("event Playing\n", s);
      Assert.Contains("event Paused\n", s);
      Assert.Contains("event Stopped\n", s);
      Assert.DoesNotContain("ErrorFlag = True", s);
    }

    [Fact]
    public void Job07_FastForwardReverseBeginEnd()
    {
      string s = Run("AddToPlayList "+a, "Play", "FastForward", "get Playing", "FastReverse", "ToBegin", "Play", "ToEnd", "wait 700");
      // The only "get Playing" is the one right after FastForward, so this checks that playing is
      // reported off at that point.
      Assert.Contains("Playing = False\n", s);
      Assert.Contains("event MediaEnd\n", s);
      Assert.DoesNotContain("ErrorFlag = True", s);
    }

    [Fact]
    public void Job08_NextAndPrevious()
    {
      string s = Run("AddToPlayList "+a, "AddToPlayList "+b, "Play", "Next", "wait 300", "get CurMedia", "Previous", "wait 300", "get CurMedia");
      Assert.Contains("CurMedia = "+b+"\n", s);
      // The search starts at the first report of b, so a must be reported after Previous, not
      // earlier.
      Assert.Contains("CurMedia = "+a+"\n", s.Substring(s.IndexOf("CurMedia = "+b)));
    }

    [Fact]
    public void Job09_OpenMakesTheFileTheList()
    {
      string s = Run("AddToPlayList "+a, "Open "+b, "wait 500", "get CurMedia", "call GetItemCount", "get PlayList");
      Assert.Contains("event MediaOpen\n", s);
      Assert.Contains("CurMedia = "+b+"\n", s);
      // The list ends up holding b alone, so Open dropped a rather than adding b after it.
      Assert.Contains("PlayList = ["+b+"]\n", s);
    }

    [Fact]
    public void Job10_AddToPlayListTakesThePlayersAttributes()
    {
      string s = Run("AddToPlayList "+a, "get ItemCount", "set ItemIndex 0", "get Title");
      // OK comes from AddToPlayList, and one item is counted.
      Assert.Contains(OK+"ItemCount = 1\n", s);
      Assert.Contains("Title = a\n", s);
    }

    [Fact]
    public void Job11_DeleteByNameMarksOrDeletes()
    {
      string s = Run("AddToPlayList "+a, "AddToPlayList "+b, "DeleteFromPlayListByName "+a+" true", "rows",
        "DeleteFromPlayListByName "+b+" false", "call GetItemCount", "DeleteFromPlayListByName "+a+" true");
      // After a is deleted with true, the single row left is b (file, title, two empty fields,
      // duration 3) and the selected row is 0.
      Assert.Contains(OK+b+" | b |  |  | 3\nRowIndex = 0\n", s);
      Assert.Contains("requery 0\n", s);
      // Deleting a a second time, when it is no longer listed, is the last command, and it sets
      // the error flag with an empty error text.
      Assert.EndsWith("ErrorFlag = True, Error = \nclosed\n", s);
    }

    [Fact]
    public void Job12_DeleteByIndexChecksTheIndex()
    {
      string s = Run("AddToPlayList "+a, "AddToPlayList "+b, "DelFromPlayListByIndex 0 false", "get PlayList", "DelFromPlayListByIndex 1 true");
      // Deleting index 0 leaves only b, so index 1 is out of range for the following delete.
      Assert.Contains(OK+"PlayList = ["+b+"]\n", s);
      Assert.Contains("event Error\nErrorFlag = True, Error = Invalid item index.\n", s);
    }

    [Fact]
    public void Job13_ClearPlayList()
    {
      string s = Run("AddToPlayList "+a, "ClearPlayList", "rows", "get ItemCount");
      Assert.Contains("requery 0\n"+OK+"RowIndex = ", s);
      Assert.Contains("ItemCount = 0\n", s);
    }

    [Fact]
    public void Job14_InPlayList()
    {
      string s = Run("AddToPlayList "+a, "InPlayList "+a, "get InPlayList", "InPlayList "+b, "get InPlayList", "call IsInList "+a);
      Assert.Contains("InPlayList = True\n", s);
      Assert.Contains("InPlayList = False\n", s);
      Assert.Contains("IsInList = True, bInList = True, Error = OK\n", s);
    }

    [Fact]
    public void Job15_ImportFolderByPatternsWithSubFolders()
    {
      string sDir = Path.Combine(sTmp, "m");
      Directory.CreateDirectory(Path.Combine(sDir, "sub"));
      clsHostRunner.Media(sDir, "c.wav");
      clsHostRunner.Media(sDir, "d.txt");
      clsHostRunner.Media(Path.Combine(sDir, "sub"), "e.mp3");
      // The first import counts c.wav and sub/e.mp3 but not d.txt, giving 2; the second, without
      // sub folders and *.mp3 only, finds nothing at the top level, giving 0.
      string s = Run("ImportFolder "+sDir+" *.wav;*.mp3 true", "get ItemCount", "ClearPlayList", "ImportFolder "+sDir+" *.mp3 false", "get ItemCount");
      Assert.Contains("ItemCount = 2\n", s);
      Assert.Contains("ItemCount = 0\n", s);
    }

    [Fact]
    public void Job16_BatchExecuteRunsTheTaskOnEveryItem()
    {
      string s = Run("AddToPlayList "+a, "AddToPlayList "+b, "task 1 get MediaFile", "BatchExecute 1");
      // Task 1 runs once for each item in list order, and the BatchExecute event follows both
      // answers.
      Assert.Contains("MediaFile = "+a+"\nMediaFile = "+b+"\nevent BatchExecute\n", s);
      Assert.Single(System.Text.RegularExpressions.Regex.Matches(s, "event BatchExecute"));
    }

    [Fact]
    public void Job17_SelectFirstLastNextPrevious()
    {
      string s = Run("AddToPlayList "+a, "AddToPlayList "+b, "SelectLast", "SelectNext", "SelectPrevious", "get ItemIndex");
      // SelectLast prints b's row; SelectNext on the last row prints only OK; SelectPrevious
      // prints a's row, leaving index 0.
      Assert.Contains("row "+b+"\n"+OK+OK+"row "+a+"\n"+OK+"ItemIndex = 0\n", s);
    }

    [Fact]
    public void Job18_MoveToAndPlaySelected()
    {
      string s = Run("AddToPlayList "+a, "AddToPlayList "+b, "set ItemIndex 1", "MoveToSelected", "call GetItemIndex", "PlaySelected", "wait 300", "get CurMedia");
      Assert.Contains("event MediaChanged\n"+OK+"GetItemIndex = True, nIndex = 1, Error = OK\n", s);
      // MoveToSelected and PlaySelected each raise MediaChanged, so there must be exactly two.
      Assert.Equal(2, System.Text.RegularExpressions.Regex.Matches(s, "event MediaChanged").Count);
      Assert.Contains("event Playing\n", s);
      Assert.Contains("CurMedia = "+b+"\n", s);
    }

    [Fact]
    public void Job20_AssignedActionsRunWhenTheEventFires()
    {
      string s = Run("task 2 get CurMedia", "AssignActions MediaOpen 2", "AddToPlayList "+a, "Play", "wait 500");
      Assert.Contains("CurMedia = "+a+"\n", s);
      // Once an action is assigned to MediaOpen, the task's output appears in place of the event
      // line.
      Assert.DoesNotContain("event MediaOpen", s);
    }

    [Fact]
    public void Job21_PlayListProperties()
    {
      string s = Run("AddToPlayList "+a, "AddToPlayList "+b, "set ItemIndex 1", "get MediaFile", "get Artist", "get Genre", "get Duration", "set ItemIndex 5");
      Assert.Contains("MediaFile = "+b+"\nArtist = \nGenre = \nDuration = 3\n", s);
      // Setting index 5 with only two items is expected to report index 0.
      Assert.Contains("ItemIndex = 0\n", s);
    }

    [Fact]
    public void Job22_PlayerStateProperties()
    {
      string s = Run("AddToPlayList "+a, "get Playing", "Play", "wait 300", "get Playing", "get CurMedia", "get EndMedia");
      Assert.Contains("Playing = False\n", s);
      Assert.Contains("Playing = True\nCurMedia = "+a+"\nEndMedia = "+a+"\n", s);
    }

    [Fact]
    public void Job23_UIModeAndSkin()
    {
      string sSkin = clsHostRunner.Media(sTmp, "blue.wmz");
      string s = Run("set UIMode 2", "set UIMode 7", "set Skin "+sSkin, "set UIMode 4", "get Error",
        "task 5 get Error", "AssignActions Error 5", "set Skin "+Path.Combine(sTmp, "none.wmz"), "call SetSkin "+sSkin);
      // Setting 7 is refused, so the reply still shows mode 2.
      Assert.Contains("UIMode = 2 (Basic controls)\nUIMode = 2 (Basic controls)\n", s);
      Assert.Contains("UIMode = 4 (Use skin)\nError = OK\n", s);
      // The missing skin file raises Error, task 5 prints its text, and Skin still reports the
      // path that was set.
      Assert.Contains("Error = Error code: 4\nSkin = "+Path.Combine(sTmp, "none.wmz")+"\n", s);
      Assert.Contains("SetSkin = True", s);
    }

    [Fact]
    public void Job25_ClearOnStartEmptiesTheLoadedList()
    {
      string sFile = Path.Combine(sTmp, "p.bin");
      // ClearOnStart is stored with the list in p.bin, so the second run sees it after loading.
      Run("AddToPlayList "+a, "set ClearOnStart true", "save "+sFile);
      // The extra wait gives the loaded list time to be cleared before it is counted.
      string s = Run("load "+sFile, "wait 1500", "get ItemCount", "get ClearOnStart");
      Assert.Contains("ItemCount = 0\nClearOnStart = True\n", s);
    }

    [Fact]
    public void Job26_FailedOperationSetsErrorAndFiresError()
    {
      string s = Run("Play", "get ErrorFlag");
      // Play with an empty list fails, fires Error and sets the flag.
      Assert.Contains("event Error\nErrorFlag = True, Error = Error code: 1\n", s);
    }

    [Fact]
    public void Job27_PlayerEventsAndStuckMediaSkipped()
    {
      string sMissing = Path.Combine(sTmp, "gone.wav");
      // gone.wav is never written; the long wait lets the player leave it and play a through to
      // the end.
      string s = Run("AddToPlayList "+sMissing, "AddToPlayList "+a, "Play", "wait 8000", "get PlayList");
      Assert.Contains("event Error\n", s);
      // The final list holds only a, so the missing file was removed from it.
      Assert.EndsWith("PlayList = ["+a+"]\nclosed\n", s);
      Assert.Contains("event MediaChanging\n", s);
      Assert.Contains("event MediaOpen\n", s);
      Assert.Contains("event MediaEnd\n", s);
      Assert.Contains("event AllFinish\n", s);
      Assert.Contains("event Ready\n", s);
    }

    [Fact]
    public void Job28_InputOnThePlayerWindow()
    {
      // This overload runs the delegate on the test thread while the program's output is read in
      // the background.
      string s = clsHostRunner.Run(sTmp, delegate
      {
        // Waits until the program's window is up, after its own 1500 ms wait, before sending
        // input.
        System.Threading.Thread.Sleep(2500);
        // xdotool finds the window titled exactly EPHost and clicks at 150,100 inside it.
        clsHostRunner.XDoTool("search --sync --name ^EPHost$ mousemove --window %1 150 100 click 1");
        clsHostRunner.XDoTool("key a");
      }, "task 3 get LeftDown", "task 4 get X", "AssignActions MouseDown 3", "AssignActions A 4", "wait 4500");
      //off the page, so that no later test's page opens under the pointer
      clsHostRunner.XDoTool("mousemove 1200 1000");
      Assert.Contains("LeftDown = True\n", s);
      Assert.Contains("event Click\n", s);
      Assert.Contains("event MouseUp\n", s);
      // The key events must come in this order, with task 4's answer between KeyPress and KeyUp.
      Assert.Contains("event KeyDown\nevent KeyPress\nX = 140\nevent KeyUp\n", s);
    }

    [Fact]
    public void Job30_PublicCallsForACaller()
    {
      // Each "call" answers with its result, any out values and the error text, which the
      // assertions below match in order.
      string s = Run("AddToPlayList "+a, "AddToPlayList "+b, "call SetItemIndex 1", "call GetItemIndex", "call GetItemCount", "call GetURL 0", "call GetAttVal Title",
        "call GetAttVal Nope", "call GetPlayStatus", "call GetCurrentURL");
      Assert.Contains("SetItemIndex = True, Error = OK\nGetItemIndex = True, nIndex = 1, Error = OK\n", s);
      Assert.Contains("GetItemCount = True, Error = OK\nGetURL = True, sURL = "+a+", Error = OK\n", s);
      // An unknown attribute name returns False yet leaves the error text at OK.
      Assert.Contains("GetAttVal = True, Error = OK\nGetAttVal = False, Error = OK\nGetPlayStatus = True", s);
      Assert.Contains("GetCurrentURL = True, sURL = "+b+", Error = OK\n", s);
    }
  }
}
