// Stand-in for the EP host library: the host's globals and its designer text tables.
using System;

namespace EPControl
{
  /// <summary>
  /// gives the host's task for an action (bAction) or a task, by its id
  /// </summary>
  public delegate clsTask fnOnLoadEventHandler(bool bAction, int nID);

  /// <summary>
  /// what the host sets up for all performers
  /// </summary>
  public class clsAppGlobals
  {
    public static bool RunMode = false;
    public static fnOnLoadEventHandler OnLoadEventHandler = null;
    public static clsUIText objUIText = new clsUIText();

    public static void NotifyException(object sender, Exception ex)
    {
      Console.Error.WriteLine("{0}: {1}", sender==null ? "" : sender.GetType().Name, ex.Message);
    }
  }

  /// <summary>
  /// the host's own texts
  /// </summary>
  public class ep
  {
    public static clsUIMessages objCtrlTypes;

    static ep()
    {
      string[] sCats = new string[] {"Standard", "Data", "Multimedia"};
      objCtrlTypes = new clsUIMessages((ushort)sCats.Length, 0, "ep", 0, "Categories");
      for (ushort i=0; i<sCats.Length; i++)
        objCtrlTypes.SetDefault(i, sCats[i]);
    }
  }

  /// <summary>
  /// the UI text table: the text of the current language, here the default text
  /// </summary>
  public class clsUIText
  {
    public string GetText(IUIText texts, ushort index)
    {
      if (texts==null)
        return "";
      return texts.GetDefault(index);
    }
  }

  /// <summary>
  /// a table of designer texts with their defaults
  /// </summary>
  public class clsUIMessages : IUIText
  {
    private string[] sTexts;
    private string sDesc;

    public clsUIMessages(int count, ushort catID, string typeName, ushort firstID, string desc)
    {
      sTexts = new string[count];
      sDesc = desc;
    }

    public void SetDefault(ushort index, string sText)
    {
      sTexts[index] = sText;
    }

    public string Description
    {
      get
      {
        return sDesc;
      }
    }

    public int Count
    {
      get
      {
        return sTexts.Length;
      }
    }

    public string GetDefault(int index)
    {
      if (index<0 || index>=sTexts.Length || sTexts[index]==null)
        return "";
      return sTexts[index];
    }
  }
}
