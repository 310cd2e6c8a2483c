/*
 * Unit tests that call the library's types directly, with no host process involved. The assembly
 * attribute turns off parallel runs for the whole test assembly, so the host processes and xdotool
 * input of PlayerJobTests never overlap. RoundTrip writes a value with BinaryFormatter into memory
 * and reads it back, so that saving and loading can be checked.
 */
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;
using EPWMP10;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace EPWMP10.Tests
{
  //popString, MediaItem and the UIMode property
  public class SetupTests
  {
    public static T RoundTrip<T>(T o)
    {
      MemoryStream ms = new MemoryStream();
      new BinaryFormatter().Serialize(ms, o);
      // The stream must be rewound, otherwise reading would start at its end.
      ms.Position = 0;
      return (T)new BinaryFormatter().Deserialize(ms);
    }

    [Fact]
    public void PopStringTakesEachPieceAndLeavesTheRest()
    {
      string s = null;
      // A null input counts as empty: the result is "" and s is set to "".
      Assert.Equal("", WMP10.popString(ref s, "~!~"));
      Assert.Equal("", s);

      // "a~!~~!~b~!~" yields "a", then "" for the empty piece between the two separators, then
      // "b", and the trailing separator leaves "".
      s = "a~!~~!~b~!~";
      Assert.Equal("a", WMP10.popString(ref s, "~!~"));
      Assert.Equal("~!~b~!~", s);
      Assert.Equal("", WMP10.popString(ref s, "~!~"));
      Assert.Equal("b", WMP10.popString(ref s, "~!~"));
      Assert.Equal("", s);

      s = "last";
      Assert.Equal("last", WMP10.popString(ref s, "~!~"));
      Assert.Equal("", s);
    }

    [Fact]
    public void MediaItemParsesAttributesAndSurvivesSaving()
    {
      // Fields split on ~!~ in the order file, title, artist, genre, duration; ToString gives the
      // file.
      MediaItem item = new MediaItem("/m/a.wav~!~a~!~~!~Pop~!~3");
      Assert.Equal(new[] {"/m/a.wav", "a", "", "Pop", "3"}, new[] {item.MediaFile, item.Title, item.Artist, item.Genre, item.Duration});
      Assert.Equal("/m/a.wav", item.ToString());

      MediaItem copy = RoundTrip(item);
      Assert.Equal(new[] {"/m/a.wav", "a", "", "Pop", "3"}, new[] {copy.MediaFile, copy.Title, copy.Artist, copy.Genre, copy.Duration});
    }

    [Fact]
    public void UIModeTakesOnlyListedModes()
    {
      PropWMUIMode p = new PropWMUIMode();
      // A new property starts at mode 3.
      Assert.Equal(3, p.getCoreValue());
      Assert.True(p.setProperty("4"));
      // The string "4" is accepted but the int 5 is refused, so the value stays at 4.
      Assert.False(p.setProperty(5));
      Assert.False(p.setProperty("skin"));
      Assert.False(p.setProperty(null));
      Assert.Equal(4, p.getCoreValue());
      Assert.Equal("Use skin", p.ToDispString());
      Assert.Equal("full", PropWMUIModeDesc.ToString(7));

      Assert.Equal(4, RoundTrip(p).getCoreValue());
    }

    [Fact]
    public void UIModeDescListsModesForTheEditor()
    {
      PropWMUIModeDesc d = new PropWMUIModeDesc(8, false, 1);
      Assert.IsType<PropWMUIMode>(d.objProperty);
      // Index 1 of the list, "No controls", is the one selected.
      Assert.Equal(1, d.SelectIndex());
      Assert.Equal("No controls", d.ToDispString());
      Assert.Equal(5, d.GetSelectionList().Length);
      Assert.Equal("Invisible", d.GetSelectionList()[0].sName);
      Assert.False(d.allowInPlaceEditing());
    }
  }
}
