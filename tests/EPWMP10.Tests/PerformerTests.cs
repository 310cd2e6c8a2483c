/*
 * Tests WMP10 inside the test process with no player running: its designer texts and tables, the
 * rules its properties keep, and a save and reload. Prop finds a property's index by name. OnPage
 * gives a performer that sits on a shown form in run mode with its defaults set, which the
 * property and saving tests need.
 */
using System.Windows.Forms;
using EPControl;
using EPWMP10;
using Xunit;

namespace EPWMP10.Tests
{
  //WMP10 in this process, without a player: designer texts, property rules, saving
  public class PerformerTests
  {
    /// <summary>
    /// Returns -1 for a name that is not found, and callers pass that index on as it is.
    /// </summary>
    private static int Prop(IProperties p, string sName)
    {
      for (int i=0; i<p.Count; i++)
        if (p.GetPropertyName(i)==sName)
          return i;
      return -1;
    }

    /// <summary>
    /// RunMode is a static of clsAppGlobals, so once it is set to true it stays true for every
    /// later test in this process.
    /// </summary>
    private static WMP10 OnPage()
    {
      Form frm = new Form();
      WMP10 w = new WMP10();
      frm.Controls.Add(w);
      frm.Show();
      clsAppGlobals.RunMode = true;
      w.InstanceName = "WMP1";
      w.setDefault();
      return w;
    }

    [Fact]
    public void DesignerTextsNameMethodsEventsAndProperties()
    {
      WMP10 w = new WMP10();
      Assert.Equal("WMP10", w.StaticTypeName);
      Assert.Equal("Multimedia", w.StaticCategory);
      Assert.NotNull(w.ImageIcon);
      Assert.Equal(7, w.GetUITexts().Length);

      Assert.Equal(26, w.getMethodCount());
      Assert.Equal("BatchExecute", w.getMethod(19).MethodName);
      Assert.Equal(3, w.getMethod(18).ParamCount);
      // There are 26 methods, indexed 0 to 25, so index 26 gives null.
      Assert.Null(w.getMethod(26));

      Assert.Equal(32, w.Count);
      Assert.Equal("Dock", w.GetPropertyName(31));
      // Index 32 is one past the last property and gives an empty name.
      Assert.Equal("", w.GetPropertyName(32));

      Assert.Equal(0, WMP10.EventIDtoIndex(0));
      Assert.Equal(5, WMP10.EventIDtoIndex(100));
      // The id 0 maps to index 0 and 100 maps to 5; 115 is not an event id and gives -1.
      Assert.Equal(-1, WMP10.EventIDtoIndex(115));
      Assert.Equal("MediaChanged", w.getEventNameByID(112));
      Assert.Equal("The media has changed via setting ItemIndex property", w.getEventDescByID(112));
      Assert.Equal("", w.getEventNameByID(115));
      // Key events have the id 1000 plus the key code and are named after the key. Asking twice
      // gives the same object, because it is made once and kept.
      Assert.Equal("A", w.getEventNameByID(1000+(int)Keys.A));
      Assert.Same(w.getEventByID(1000+(int)Keys.A), w.getEventByID(1000+(int)Keys.A));
      Assert.Same(w.getEventByIndex(19), w.getEventByID(114));
    }

    [Fact]
    public void WithoutPlayerErrorIsSetAndPropertyRulesHold()
    {
      WMP10 w = OnPage();
      IProperties p = w;
      // With no player, the Error property starts with "File not found: ".
      Assert.StartsWith("File not found: ", (string)p.getProperty(Prop(p, "Error"), null));

      p.setProperty(Prop(p, "ItemIndex"), null, "5");
      // A request for item 5 is not kept, and ItemIndex reads -1.
      Assert.Equal(-1, p.getProperty(Prop(p, "ItemIndex"), null));

      p.setProperty(Prop(p, "Width"), null, "300");
      // A Width of 0 is not taken, so the width stays at the 300 set on the line before.
      p.setProperty(Prop(p, "Width"), null, "0");
      p.setProperty(Prop(p, "Left"), null, 12);
      Assert.Equal(300, w.Width);
      Assert.Equal(12, w.Left);
      Assert.Equal(300, p.getProperty(Prop(p, "Width"), null));

      p.setProperty(Prop(p, "Dock"), null, "Fill");
      Assert.Equal(DockStyle.Fill, w.Dock);

      p.setProperty(Prop(p, "UIMode"), null, 9);
      // A UIMode of 9 reads back as 3.
      Assert.Equal(3, p.getProperty(Prop(p, "UIMode"), null));
      w.OnClosing();
    }

    [Fact]
    public void CallWithoutResponseFails()
    {
      WMP10 w = new WMP10();
      string sURL = "";
      // A fresh performer that gets no response gives false from GetURL.
      Assert.False(w.GetURL(0, ref sURL));
    }

    [Fact]
    public void ReloadedPerformerKeepsItsPropertyValues()
    {
      WMP10 w = OnPage();
      IProperties p = w;
      p.setProperty(Prop(p, "UIMode"), null, 2);
      // The string "true" is held as a bool, which the check after the reload compares.
      p.setProperty(Prop(p, "ClearOnStart"), null, "true");
      p.setProperty(Prop(p, "Skin"), null, "/tmp/skin.wmz");
      p.setProperty(Prop(p, "Top"), null, 40);

      WMP10 copy = SetupTests.RoundTrip(w);
      IProperties q = copy;
      // The copy is checked through the stored core values of its descriptors rather than through
      // getProperty.
      Assert.Equal(2, q.GetDescObject(Prop(q, "UIMode")).objProperty.getCoreValue());
      Assert.Equal(true, q.GetDescObject(Prop(q, "ClearOnStart")).objProperty.getCoreValue());
      Assert.Equal("/tmp/skin.wmz", q.GetDescObject(Prop(q, "Skin")).objProperty.getCoreValue());
      Assert.Equal(40, q.GetDescObject(Prop(q, "Top")).objProperty.getCoreValue());
      // The instance name also survives the reload.
      Assert.Equal("WMP1", copy.InstanceName);
      w.OnClosing();
    }
  }
}
