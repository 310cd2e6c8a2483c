using System.IO;
using Xunit;

namespace EPWMP10.Tests
{
  //the jobs through the start program, with the player stand-in
  public class HostJobTests
  {
    /// <summary>
    /// xUnit makes a new instance for each test, so each test gets its own folder.
    /// </summary>
    private string sTmp = clsHostRunner.NewFolder();

    private string Run(params string[] commands)
    {
      return clsHostRunner.Run(sTmp, commands);
    }

    [Fact]
    public void Job02_SavedPerformerLoadsBackWithItsValues()
    {
      string sFile = Path.Combine(sTmp, "p.bin");
      // Width is set to 100 after saving, so the expected 280 can only come from the loaded file.
      string s = Run("set UIMode 2", "set Width 280", "save "+sFile, "set Width 100", "load "+sFile, "get UIMode", "get Width");
      Assert.Contains("loaded "+sFile+"\nUIMode = 2 (Basic controls)\nWidth = 280\n", s);
    }

    [Fact]
    public void Job04_DesignModeLaysTheOverlayAndRunRemovesIt()
    {
      string s = Run("Move 30 40", "design", "run");
      // Only the overlay's size, 320x240, is checked; its X and Y may be any numbers.
      Assert.Matches(@"mode design, designer shown at \{X=\d+,Y=\d+,Width=320,Height=240\}", s);
      Assert.Contains("mode run, designer none", s);
    }

    [Fact]
    public void Job05_InfoGivesDesignerTextsAndIcon()
    {
      string s = Run("info");
      Assert.Contains("type WMP10\ndescription Media player performer hosting a remote media player window.\ncategory Multimedia\nicon 16x16\nfiles RemoteSkin.exe\n", s);
      Assert.Contains("texts Events 20\n", s);
      Assert.Contains("property ClearOnStart: This property indicates whether to clear", s);
      Assert.Contains("event KeyPress: Occurs when a keyboard key is pressed.", s);
      Assert.Contains("method DelFromPlayListByIndex/2: Delete a media from the current play list.", s);
    }

    [Fact]
    public void Job19_SetPropertyAndMoveActions()
    {
      // NoSuch names no property; the test asks only that the run prints no "error:" line.
      string s = Run("Set property Width 300", "get Width", "Move 10 20", "get Left", "get Top", "Set property NoSuch 1");
      Assert.Contains("Width = 300\n", s);
      Assert.Contains("Left = 10\nTop = 20\n", s);
      Assert.DoesNotContain("error:", s);
    }

    [Fact]
    public void Job24_LayoutProperties()
    {
      // A Height of 0 is expected to leave 240. After Dock Fill, Width reads 640 instead of the
      // 400 set before.
      string s = Run("set Width 400", "set Height 0", "get Height", "set TabOrder 3", "set Dock Fill", "get Width", "set Visible false");
      Assert.Contains("Width = 400\n", s);
      Assert.Contains("Height = 240\n", s);
      Assert.Contains("Visible = False\n", s);
      Assert.Contains("TabOrder = 3\n", s);
      Assert.Contains("Dock = Fill\nWidth = 640\n", s);
    }

    [Fact]
    public void Job29_PlayListTableForDataBinding()
    {
      string a = clsHostRunner.Media(sTmp, "a.wav"), b = clsHostRunner.Media(sTmp, "b.wav");
      string s = Run("wait 1500", "AddToPlayList "+a, "AddToPlayList "+b, "rows", "SelectNext");
      Assert.Contains("requery 2\n", s);
      Assert.Contains(a+" | a |  |  | 3\n"+b+" | b |  |  | 3\nRowIndex = 0\n", s);
      // SelectNext moves from row 0 to the second media, and the output reports that row change.
      Assert.Contains("row "+b+"\n", s);
    }
  }
}
