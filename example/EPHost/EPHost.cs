// The start program: a short host that does the EP host's part for the WMP10 performer.
// It puts a new WMP10 on a page, then reads commands from standard input (see README.md).
using System;
using System.Collections;
using System.Data;
using System.Drawing;
using System.IO;
using System.Reflection;
using System.Runtime.Serialization.Formatters.Binary;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using EPControl;
using EPWMP10;

namespace EPHost
{
  /// <summary>
  /// Hosts one WMP10 control on a form and drives it from text commands read on standard input,
  /// printing every result to standard output. Main builds the form and the performer, then starts
  /// a background reader thread while the UI thread runs the message loop. The reader sends each
  /// command except "wait" to the UI thread with Invoke, so all calls on the performer happen on
  /// the form's thread and one at a time. RunLine picks the handler from the first word of the
  /// line; lines stored with "task" are turned into clsTask objects when clsAppGlobals asks
  /// LoadTask for them. The static perf field is shared by every handler and is replaced by Load.
  /// </summary>
  public class clsHost
  {
    private static Form frmPage;
    private static WMP10 perf;
    /// <summary>
    /// A "task" command stores the rest of its line under its number, and a later "task" with the
    /// same number replaces it; LoadTask reads the line back.
    /// </summary>
    private static Hashtable tasks = new Hashtable();//task number -> command line

    [STAThread]
    public static void Main(string[] args)
    {
      clsWindowTextFilter.Install();
      // AutoFlush sends each line out as it is written, so a process reading the output sees it at
      // once instead of when a buffer fills.
      Console.SetOut(new StreamWriter(Console.OpenStandardOutput()) { AutoFlush = true });

      clsAppGlobals.RunMode = true;
      clsAppGlobals.OnLoadEventHandler = new fnOnLoadEventHandler(LoadTask);

      frmPage = new Form();
      frmPage.Text = "EPHost";
      frmPage.ClientSize = new Size(640, 480);
      // The handler is attached before Show, so the first show happens while perf is still null
      // and the null check in frmPage_VisibleChanged skips it.
      frmPage.VisibleChanged += new EventHandler(frmPage_VisibleChanged);
      frmPage.Show();

      perf = new WMP10();
      perf.SetBounds(10, 10, 320, 240);
      perf.InstanceName = "WMP1";
      PutOnPage(perf);
      perf.setDefault();

      Thread reader = new Thread(new ThreadStart(ReadCommands));
      // As a background thread, the reader, which may be blocked in ReadLine, does not keep the
      // process alive after the form's message loop ends.
      reader.IsBackground = true;
      reader.Start();
      Application.Run(frmPage);
    }

    private static void ReadCommands()
    {
      string sLine;
      // The loop ends at end of input or at "quit", with or without spaces around it. A blank line
      // splits into no words and is skipped.
      while ((sLine = Console.ReadLine())!=null && sLine.Trim()!="quit")
      {
        string[] a = Split(sLine);
        // The sleep runs on the reader thread, so the UI thread keeps handling messages and
        // performer events during the pause.
        if (a.Length==2 && a[0]=="wait")
          Thread.Sleep(int.Parse(a[1]));
        else if (a.Length>0)
          frmPage.Invoke(new RunLineHandler(RunLine), new object[] {sLine});
      }
      frmPage.Invoke(new MethodInvoker(Quit));
    }

    private static void Quit()
    {
      perf.OnClosing();
      // "closed" is printed only after OnClosing returns.
      Console.WriteLine("closed");
      Application.Exit();
    }

    private static void frmPage_VisibleChanged(object sender, EventArgs e)
    {
      if (perf!=null)
        ((IEPDesign)perf).OnHostVisibleChange(frmPage.Visible);
    }

    //the performer on the page, with a task on every event and the data binding hooked
    private static void PutOnPage(WMP10 p)
    {
      frmPage.Controls.Add(p);
      for (int i=0; i<p.getEventCount(); i++)
      {
        IEvent ev = p.getEventByIndex(i);
        string sName = p.getEventNameByID(ev.EventID);
        // sName is declared inside the loop, so each delegate keeps its own event's name. Every
        // event gets a task with id -1 that only prints that name.
        ev.getBaseEvent().setTask(new clsTask(-1, delegate(clsTask t, object sender, EPSTDEventArgs e)
        {
          Console.WriteLine("event "+sName);
        }));
      }
      ((IDataBinder)p).SetOnQuery(delegate(object sender, EventArgs e)
      {
        // This reads the field perf rather than p. Load assigns the new performer to perf before
        // it calls PutOnPage, so both are the same object.
        Console.WriteLine("requery "+((DataTable)((IDataBinder)perf).GetDataSource()).Rows.Count);
      });
      ((IDataBinder)p).SetOnRowChange(delegate(object sender, DataRow row, EventArgs e)
      {
        Console.WriteLine("row "+row["MediaFile"]);
      });
    }

    private static clsTask LoadTask(bool bAction, int nID)
    {
      // Ids never stored with "task" give null. Otherwise the stored line is run through RunLine
      // each time the returned task runs, so a task line can hold any command.
      string sLine = tasks[nID] as string;
      if (sLine==null)
        return null;
      return new clsTask(nID, delegate(clsTask t, object sender, EPSTDEventArgs e)
      {
        RunLine(sLine);
      });
    }

    private delegate void RunLineHandler(string sLine);

    private static void RunLine(string sLine)
    {
      string[] a = Split(sLine);
      try
      {
        switch (a[0])
        {
          case "task":
            // The stored text is whatever follows the number. The search starts at index 4 so that
            // "task" itself is not matched. Example: "task 5 play" gives a[1]="5"; IndexOf("5",4)
            // is 5, plus the length 1 gives 6, and Substring(6).Trim() gives "play".
            tasks[int.Parse(a[1])] = sLine.Substring(sLine.IndexOf(a[1], 4)+a[1].Length).Trim();
            break;
          case "get":
            PrintProperty(PropertyIndex(a[1]));
            break;
          case "set":
          {
            int n = PropertyIndex(a[1]);
            ((IProperties)perf).setProperty(n, null, a[2]);
            PrintProperty(n);
          }
            break;
          case "save":
            using (FileStream fs = File.Create(a[1]))
              new BinaryFormatter().Serialize(fs, perf);
            Console.WriteLine("saved "+a[1]);
            break;
          case "load":
            Load(a[1]);
            break;
          case "design":
          case "run":
            clsAppGlobals.RunMode = (a[0]=="run");
            perf.OnModeChange(clsAppGlobals.RunMode);
            // OnChangeContainer is called only when switching to design mode.
            if (!clsAppGlobals.RunMode)
              ((IEPDesign)perf).OnChangeContainer();
            Console.WriteLine("mode "+a[0]+", designer "+(perf.desiner!=null && perf.desiner.Visible ? "shown at "+perf.desiner.Bounds : "none"));
            break;
          case "rows":
            foreach (DataRow row in ((DataTable)((IDataBinder)perf).GetDataSource()).Rows)
              Console.WriteLine(string.Join(" | ", Array.ConvertAll(row.ItemArray, new Converter<object, string>(Convert.ToString))));
            Console.WriteLine("RowIndex = "+((IDataBinder)perf).RowIndex);
            break;
          case "info":
            Info();
            break;
          case "call":
            Call(a);
            break;
          default:
            DoMethod(sLine);
            break;
        }
      }
      catch (Exception ex)
      {
        // Any exception from a command is printed as one "error:" line and does not stop the
        // reader.
        Console.WriteLine("error: "+ex.Message);
      }
    }

    //the performer's method whose name starts the line, run through DO
    private static void DoMethod(string sLine)
    {
      for (int i=0; i<perf.getMethodCount(); i++)
      {
        clsMethod m = perf.getMethod(i);
        // A name matches only the whole line or a line where a space follows it, so a method name
        // that is a prefix of a longer word is not picked.
        if (sLine!=m.MethodName && !sLine.StartsWith(m.MethodName+" "))
          continue;

        string[] a = Split(sLine.Substring(m.MethodName.Length));
        clsAction act = new clsAction(m);
        // k counts the words used so far. A Point parameter takes two words, and every other kind
        // takes one.
        int k = 0;
        for (int j=0; j<m.ParamCount; j++)
        {
          clsPropertyDesc pd = m.getParameterType(j);
          if (pd is clsPropActionsDesc)
          {
            clsPerformerActions acts = new clsPerformerActions();
            acts.ActionID = int.Parse(a[k++]);
            act.methodParams[j].setProperty(acts);
          }
          else if (pd is clsPropEventDesc)
          {
            clsEventID eid = new clsEventID();
            // An unknown name throws in Enum.Parse or gives -1; see EventID.
            eid.EventID = EventID(a[k++]);
            act.methodParams[j].setProperty(eid);
          }
          else if (pd is clsPropPointDesc)
          {
            act.methodParams[j].setProperty(new Point(int.Parse(a[k]), int.Parse(a[k+1])));
            k += 2;
          }
          else
            act.methodParams[j].setProperty(a[k++]);
        }
        perf.DO(act, perf, new EPSTDEventArgs());
        //Error first: reading another property sets it back to OK
        string sError = Value(((IProperties)perf).getProperty(PropertyIndex("Error"), null));
        Console.WriteLine("ErrorFlag = "+Value(((IProperties)perf).getProperty(PropertyIndex("ErrorFlag"), null))+", Error = "+sError);
        return;
      }
      Console.WriteLine("unknown command: "+sLine);
    }

    //an event's id by its name, or a key's event by the key's name
    private static int EventID(string sName)
    {
      // The first pass matches event names exactly. The second pass reads the name as a Keys
      // member and adds it to the base id of the first KeyEvents event. Example: "A" is Keys.A =
      // 65, giving BaseEventID+65. An unknown key name makes Enum.Parse throw, which RunLine
      // prints as an error.
      for (int i=0; i<perf.getEventCount(); i++)
      {
        if (perf.getEventNameByID(perf.getEventByIndex(i).EventID)==sName)
          return perf.getEventByIndex(i).EventID;
      }
      for (int i=0; i<perf.getEventCount(); i++)
      {
        KeyEvents ke = perf.getEventByIndex(i) as KeyEvents;
        if (ke!=null)
          return ke.BaseEventID+(int)Enum.Parse(typeof(Keys), sName);
      }
      return -1;
    }

    private static int PropertyIndex(string sName)
    {
      for (int i=0; i<((IProperties)perf).Count; i++)
      {
        if (((IProperties)perf).GetPropertyName(i)==sName)
          return i;
      }
      // RunLine prints this as "error: no property <name>".
      throw new ArgumentException("no property "+sName);
    }

    private static void PrintProperty(int n)
    {
      IProperties props = perf;
      string s = props.GetPropertyName(n)+" = "+Value(props.getProperty(n, null));
      clsPropertyDesc pd = props.GetDescObject(n);
      if (pd.GetSelectionList()!=null)
        s += " ("+pd.ToDispString()+")";
      Console.WriteLine(s);
    }

    private static string Value(object v)
    {
      // Collections print as "[a, b]". A string is not an ICollection, so it prints whole.
      ICollection c = v as ICollection;
      if (c==null)
        return Convert.ToString(v);
      ArrayList a = new ArrayList();
      foreach (object o in c)
        a.Add(Convert.ToString(o));
      return "["+string.Join(", ", (string[])a.ToArray(typeof(string)))+"]";
    }

    //the loaded performer in place of the old one, then the host's steps after loading
    private static void Load(string sFile)
    {
      WMP10 p;
      // The file is deserialized first, so a missing or bad file throws before the old performer
      // is touched.
      using (FileStream fs = File.OpenRead(sFile))
        p = (WMP10)new BinaryFormatter().Deserialize(fs);

      perf.OnClosing();
      frmPage.Controls.Remove(perf);
      perf.Dispose();
      perf = p;
      PutOnPage(perf);
      ((IDeserialize2)perf).OnDeserializeFirst0();
      perf.OnDeserialize();
      ((IDeserialize2)perf).OnDeserialize2();
      Console.WriteLine("loaded "+sFile);
    }

    private static void Info()
    {
      Console.WriteLine("type "+perf.StaticTypeName);
      Console.WriteLine("description "+perf.StaticDescription);
      Console.WriteLine("category "+perf.StaticCategory);
      Console.WriteLine("icon "+perf.ImageIcon.Width+"x"+perf.ImageIcon.Height);
      Console.WriteLine("files "+((IDataBinder)perf).DistributionFiles());
      foreach (IUIText t in ((IUIResource)perf).GetUITexts())
        Console.WriteLine("texts "+t.Description+" "+t.Count);
      for (int i=0; i<((IProperties)perf).Count; i++)
        Console.WriteLine("property "+((IProperties)perf).GetPropertyName(i)+": "+((IProperties)perf).GetPropertyDesc(i));
      for (int i=0; i<perf.getEventCount(); i++)
      {
        int nID = perf.getEventByIndex(i).EventID;
        Console.WriteLine("event "+perf.getEventNameByID(nID)+": "+perf.getEventDescByID(nID));
      }
      for (int i=0; i<perf.getMethodCount(); i++)
        Console.WriteLine("method "+perf.getMethod(i).MethodName+"/"+perf.getMethod(i).ParamCount+": "+perf.getMethod(i).MethodDesc);
    }

    //one of WMP10's public methods, by reflection; prints what it returns and its ref values
    private static void Call(string[] a)
    {
      // A name that is not found gives null, and GetParameters then throws. An overloaded name
      // throws AmbiguousMatchException. RunLine prints both as errors.
      MethodInfo m = typeof(WMP10).GetMethod(a[1]);
      ParameterInfo[] ps = m.GetParameters();
      object[] vals = new object[ps.Length];
      for (int i=0; i<ps.Length; i++)
      {
        // For ref and out parameters, the value is built from the element type.
        Type t = ps[i].ParameterType.IsByRef ? ps[i].ParameterType.GetElementType() : ps[i].ParameterType;
        // Missing arguments get "" for a string or a default instance otherwise. Example: "call F
        // 3" for F(int, string) gives {3, ""}.
        vals[i] = (i+2<a.Length) ? Convert.ChangeType(a[i+2], t) : (t==typeof(string) ? "" : Activator.CreateInstance(t));
      }
      // Invoke writes ref and out results back into vals, which is why they are read after the
      // call.
      StringBuilder sb = new StringBuilder(a[1]+" = "+m.Invoke(perf, vals));
      for (int i=0; i<ps.Length; i++)
      {
        if (ps[i].ParameterType.IsByRef)
          sb.Append(", "+ps[i].Name+" = "+vals[i]);
      }
      Console.WriteLine(sb.Append(", Error = "+Value(((IProperties)perf).getProperty(PropertyIndex("Error"), null))));
    }

    //the words of a command line; a word with spaces is written in double quotes
    private static string[] Split(string sLine)
    {
      ArrayList a = new ArrayList();
      StringBuilder sb = null;
      bool bQuoted = false;
      // Example: add "my file.wmv" x gives add, my file.wmv and x. Repeated spaces add no empty
      // words, but "" adds an empty word because the quote creates the builder. Quotes inside a
      // word are dropped, and an unclosed quote runs to the end of the line.
      foreach (char c in sLine)
      {
        if (c=='"')
        {
          bQuoted = !bQuoted;
          if (sb==null)
            sb = new StringBuilder();
        }
        else if (c==' ' && !bQuoted)
        {
          if (sb!=null)
            a.Add(sb.ToString());
          sb = null;
        }
        else
        {
          if (sb==null)
            sb = new StringBuilder();
          sb.Append(c);
        }
      }
      if (sb!=null)
        a.Add(sb.ToString());
      return (string[])a.ToArray(typeof(string));
    }
  }
}
