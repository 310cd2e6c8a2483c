// Stand-in for the EP host library: performer methods, actions, tasks and event arguments.
using System;
using System.Windows.Forms;

namespace EPControl
{
  /// <summary>
  /// a method (action kind) of a performer, with its parameters' names and types
  /// </summary>
  public class clsMethod
  {
    public object owner = null;
    protected string sName;
    protected string sDesc;
    protected int nMethodID;
    protected string[] sParamNames;
    protected string[] sParamDescs;
    protected clsPropertyDesc[] paramTypes;

    public clsMethod(string name, string desc, int id, int paramCount)
    {
      sName = name;
      sDesc = desc;
      nMethodID = id;
      sParamNames = new string[paramCount];
      sParamDescs = new string[paramCount];
      paramTypes = new clsPropertyDesc[paramCount];
    }

    public string MethodName
    {
      get
      {
        return sName;
      }
    }

    public string MethodDesc
    {
      get
      {
        return sDesc;
      }
    }

    public int MethodID
    {
      get
      {
        return nMethodID;
      }
    }

    public int ParamCount
    {
      get
      {
        return paramTypes.Length;
      }
    }

    public void SetDescription(string name, string desc)
    {
      sName = name;
      sDesc = desc;
    }

    public void setParamDesc(int i, string name, string desc)
    {
      sParamNames[i] = name;
      sParamDescs[i] = desc;
    }

    public void setParameterType(int i, clsPropertyDesc t)
    {
      paramTypes[i] = t;
    }

    public clsPropertyDesc getParameterType(int i)
    {
      return paramTypes[i];
    }

    public void DefineParameter(int i, string name, string desc, clsPropertyDesc t)
    {
      setParamDesc(i, name, desc);
      setParameterType(i, t);
    }
  }

  /// <summary>
  /// the "Set property" method
  /// </summary>
  public class clsMethodSetProp : clsMethod
  {
    public clsMethodSetProp(string name, string desc, int id, int paramCount) : base(name, desc, id, paramCount)
    {
    }
  }

  /// <summary>
  /// one call of a method: its id and a value object for every parameter
  /// </summary>
  public class clsAction
  {
    public int nMethodID;
    public clsProperty[] methodParams;

    public clsAction(clsMethod method)
    {
      nMethodID = method.MethodID;
      methodParams = new clsProperty[method.ParamCount];
      for (int i=0; i<methodParams.Length; i++)
        methodParams[i] = method.getParameterType(i).objProperty.Clone2();
    }
  }

  /// <summary>
  /// actions or a task of the host, by id
  /// </summary>
  public class clsPerformerActions
  {
    public bool bIsTask = true;
    public int ActionID = 0;
  }

  public delegate void fnExecuteTask(clsTask task, object sender, EPSTDEventArgs e);

  /// <summary>
  /// a task of the host; the host gives what it does
  /// </summary>
  public class clsTask
  {
    public int TaskID;
    public fnExecuteTask OnExecute;

    public clsTask(int id, fnExecuteTask exec)
    {
      TaskID = id;
      OnExecute = exec;
    }

    public static void OnExecuteTask(clsTask task, object sender, EPSTDEventArgs e, int eventID, object data)
    {
      if (task==null || task.OnExecute==null)
        return;
      if (e==null)
        e = new EPSTDEventArgs();
      e.EventID = eventID;
      task.OnExecute(task, sender, e);
    }
  }

  public class clsPerformer
  {
    public int ControlID = 0;
    public int PageID = 0;
  }

  /// <summary>
  /// an event of a performer on a page
  /// </summary>
  public class clsEventID
  {
    public int EventID = 0;
    public clsPerformer EventOwner = null;
  }

  public class EPSTDEventArgs : EventArgs
  {
    public int EventID = 0;
  }

  /// <summary>
  /// a key event's arguments: key code, Alt, Control, Shift
  /// </summary>
  public class EPKeyEventArgs : EPSTDEventArgs
  {
    public KeyEventArgs e = null;
    private object[] oParams = new object[4];

    public void setParameter(int i, object v)
    {
      oParams[i] = v;
    }
  }

  /// <summary>
  /// the state of a running execution (nothing here uses it)
  /// </summary>
  public class ExecObject
  {
  }
}
