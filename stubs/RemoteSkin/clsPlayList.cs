// Part of the stand-in for RemoteSkin.exe / Windows Media Player (see
// RemoteSkin.cs): the now-playing list and what it tells of a media. The list
// is kept in a file in the temp folder, so that it is still there at the next
// start, as the real player's list was.
using System;
using System.Collections.Generic;
using System.IO;

namespace RemoteSkin
{
  public class clsPlayList
  {
    //how long every media that can be opened "plays"
    public const int PlaySeconds = 3;

    private List<string> items = new List<string>();
    private string sFile = Path.Combine(Path.GetTempPath(), "RemoteSkin.playlist");

    public clsPlayList()
    {
      try
      {
        if (File.Exists(sFile))
        {
          foreach (string s in File.ReadAllLines(sFile))
          {
            if (s.Length > 0)
              items.Add(s);
          }
        }
      }
      catch
      {
      }
    }

    public int Count
    {
      get
      {
        return items.Count;
      }
    }

    public string this[int n]
    {
      get
      {
        return items[n];
      }
    }

    public bool Contains(string sUrl)
    {
      return items.Contains(sUrl);
    }

    public void Add(string sUrl)
    {
      items.Add(sUrl);
      save();
    }

    public void RemoveAt(int n)
    {
      items.RemoveAt(n);
      save();
    }

    public void Clear()
    {
      items.Clear();
      save();
    }

    private void save()
    {
      try
      {
        File.WriteAllLines(sFile, items.ToArray());
      }
      catch
      {
      }
    }

    //a local file that is missing cannot be opened; any other URL "plays"
    public static bool CanOpen(string sUrl)
    {
      if (sUrl.StartsWith("file://"))
        return File.Exists(sUrl.Substring(7));
      if (sUrl.IndexOf("://") > 0)
        return true;
      return File.Exists(sUrl);
    }

    public static string Title(string sUrl)
    {
      return Path.GetFileNameWithoutExtension(sUrl);
    }

    public static string Duration(string sUrl)
    {
      return CanOpen(sUrl) ? PlaySeconds.ToString() : "0";
    }

    //"url~!~title~!~artist~!~genre~!~duration", as the performer's MediaItem reads it
    public static string Attributes(string sUrl)
    {
      return sUrl + "~!~" + Title(sUrl) + "~!~~!~~!~" + Duration(sUrl);
    }

    //an attribute by its Windows Media name; null for a name it does not know
    public static string Attribute(string sUrl, string sName)
    {
      switch (sName.ToLowerInvariant())
      {
        case "sourceurl":
        case "url":
          return sUrl;
        case "title":
          return Title(sUrl);
        case "author":
        case "artist":
        case "wm/genre":
        case "genre":
          return "";
        case "duration":
          return Duration(sUrl);
      }
      return null;
    }
  }
}
