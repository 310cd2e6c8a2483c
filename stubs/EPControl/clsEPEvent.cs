// Stand-in for the EP host library: performer events, each running the task that is set on it.
using System;
using System.Collections;
using System.Windows.Forms;

namespace EPControl
{
  public class clsEPEvent : IEvent
  {
    protected int nEventID;
    protected clsTask task = null;

    public clsEPEvent(int id)
    {
      nEventID = id;
    }

    public int EventID
    {
      get
      {
        return nEventID;
      }
    }

    public clsEPEvent getBaseEvent()
    {
      return this;
    }

    public void setTask(clsTask t)
    {
      task = t;
    }

    public void FireEvent(object sender, EventArgs e)
    {
      clsTask.OnExecuteTask(task, sender, e as EPSTDEventArgs, nEventID, e);
    }

    public void epHandler(object sender, EventArgs e)
    {
      FireEvent(sender, e);
    }
  }

  public class clsEPMouseEvent : clsEPEvent
  {
    public clsEPMouseEvent(int id) : base(id)
    {
    }

    public void epMouseHandler(object sender, MouseEventArgs e)
    {
      FireEvent(sender, e);
    }
  }

  public class clsEPKeyEvent : clsEPEvent
  {
    public clsEPKeyEvent(int id) : base(id)
    {
    }

    public void epKeyHandler(object sender, KeyEventArgs e)
    {
      FireEvent(sender, e);
    }
  }

  /// <summary>
  /// the key press event, and one event for each key (id BaseEventID + key code)
  /// </summary>
  public class KeyEvents : clsEPEvent
  {
    private int nBaseEventID = 1000;
    private Hashtable keyEvents = new Hashtable();

    public KeyEvents(int id) : base(id)
    {
    }

    public int BaseEventID
    {
      get
      {
        return nBaseEventID;
      }
      set
      {
        nBaseEventID = value;
      }
    }

    public IEvent GetKeyEvent(Keys key)
    {
      IEvent ev = keyEvents[key] as IEvent;
      if (ev==null)
      {
        ev = new clsEPEvent(nBaseEventID+(int)key);
        keyEvents[key] = ev;
      }
      return ev;
    }

    //the key's event where one has been made for it
    public IEvent GetKeyEventForFiring(Keys key)
    {
      return keyEvents[key] as IEvent;
    }

    public static string GetKeyNameByKeyCode(int n)
    {
      return ((Keys)n).ToString();
    }

    public static string GetKeyDescriptionByKeyCode(int n)
    {
      return "Key "+GetKeyNameByKeyCode(n)+" pressed";
    }
  }
}
