// Stand-in for the EP host library: property objects (a value that keeps its type and converts
// what it is given) and their descriptions.
using System;
using System.Collections;
using System.Globalization;
using System.IO;
using System.Runtime.Serialization;
using System.Windows.Forms;

namespace EPControl
{
  /// <summary>
  /// one entry of a property editor's drop-down list
  /// </summary>
  public struct stPropertySelection
  {
    public string sName;
    public object Value;
  }

  /// <summary>
  /// a property value; once it holds a value it takes only values convertible to that type
  /// </summary>
  [Serializable()]
  public class clsProperty : ISerializable
  {
    protected object oValue = null;
    public object Owner = null;

    //properties made since the last AssignOwner
    private static ArrayList newProps = new ArrayList();

    public clsProperty()
    {
      newProps.Add(this);
    }

    protected clsProperty(SerializationInfo info, StreamingContext context)
    {
      oValue = info.GetValue("v", typeof(object));
    }

    public virtual void GetObjectData(SerializationInfo info, StreamingContext context)
    {
      info.AddValue("v", oValue);
    }

    //gives the properties made since the last call to their owner
    public static void AssignOwner(object owner)
    {
      foreach (clsProperty p in newProps)
        p.Owner = owner;
      newProps.Clear();
    }

    public static bool ToBool(object v)
    {
      if (v==null)
        return false;
      string s = v as string;
      if (s!=null)
      {
        bool b;
        if (bool.TryParse(s.Trim(), out b))
          return b;
        return ToInt(s)!=0;
      }
      try
      {
        return Convert.ToBoolean(v, CultureInfo.InvariantCulture);
      }
      catch
      {
        return false;
      }
    }

    public static int ToInt(object v)
    {
      if (v==null)
        return 0;
      try
      {
        return Convert.ToInt32(v, CultureInfo.InvariantCulture);
      }
      catch
      {
        return 0;
      }
    }

    public static string ToString(object v)
    {
      if (v==null)
        return "";
      return Convert.ToString(v, CultureInfo.InvariantCulture);
    }

    public virtual object getCoreValue()
    {
      return oValue;
    }

    public virtual object getCoreValue(object key)
    {
      return getCoreValue();
    }

    public virtual object getValue()
    {
      return getCoreValue();
    }

    public virtual bool IsMultipleValued()
    {
      return false;
    }

    //takes the value converted to the type of the value held; false when it cannot
    public virtual bool setProperty(object v)
    {
      if (oValue==null || v==null)
      {
        oValue = v;
        return true;
      }
      System.Type t = oValue.GetType();
      try
      {
        if (t.IsInstanceOfType(v))
          oValue = v;
        else if (t.IsEnum)
          oValue = (v is string) ? Enum.Parse(t, (string)v, true) : Enum.ToObject(t, ToInt(v));
        else if (t==typeof(bool))
          oValue = ToBool(v);
        else
          oValue = Convert.ChangeType(v, t, CultureInfo.InvariantCulture);
        return true;
      }
      catch
      {
        return false;
      }
    }

    public virtual bool setProperty(object key, object v)
    {
      return setProperty(v);
    }

    //takes the value and its type
    public virtual void setTypeAndValue(object v)
    {
      oValue = v;
    }

    public virtual clsProperty Clone2()
    {
      return (clsProperty)MemberwiseClone();
    }

    public virtual string ToDispString()
    {
      return ToString(oValue);
    }
  }

  /// <summary>
  /// describes a property: its value object and how the designer treats it
  /// </summary>
  public class clsPropertyDesc
  {
    public clsProperty objProperty = null;
    public bool bReadOnly = false;
    public bool bRuntimeReadOnly = false;
    public int nAttributes = 0;

    public clsPropertyDesc()
    {
      clsInit();
    }

    public clsPropertyDesc(int idx, bool common, object sample)
    {
      clsInit();
      if (sample!=null)
        objProperty.setTypeAndValue(sample);
    }

    protected virtual void clsInit()
    {
      objProperty = new clsProperty();
    }

    public void SetOwner(object o)
    {
      objProperty.Owner = o;
    }

    public virtual clsPropertyDesc Clone2()
    {
      clsPropertyDesc copy = (clsPropertyDesc)MemberwiseClone();
      copy.objProperty = objProperty.Clone2();
      return copy;
    }

    public virtual int SelectIndex()
    {
      return -1;
    }

    public virtual stPropertySelection[] GetSelectionList()
    {
      return null;
    }

    public virtual bool allowInPlaceEditing()
    {
      return true;
    }

    public virtual string ToDispString()
    {
      return objProperty.ToDispString();
    }
  }

  public class clsPropBoolDesc : clsPropertyDesc
  {
    public clsPropBoolDesc(int idx, bool common, object sample) : base(idx, common, sample)
    {
    }
  }

  /// <summary>
  /// a file name or URL
  /// </summary>
  [Serializable()]
  public class clsPropFile : clsProperty
  {
    public clsPropFile()
    {
    }

    protected clsPropFile(SerializationInfo info, StreamingContext context) : base(info, context)
    {
    }

    //a relative file name is taken from the current folder; a URL stays as it is
    public static string GetFilePath(string sFile)
    {
      if (sFile==null || sFile.Length==0 || sFile.IndexOf("://")>0 || Path.IsPathRooted(sFile))
        return sFile;
      return Path.GetFullPath(sFile);
    }
  }

  public class clsPropFileDesc : clsPropertyDesc
  {
    public clsPropFileDesc(int idx, bool common, object sample) : base(idx, common, sample)
    {
    }

    protected override void clsInit()
    {
      objProperty = new clsPropFile();
    }
  }

  public class clsPropFolderDesc : clsPropertyDesc
  {
    public clsPropFolderDesc(int idx, bool common, object sample) : base(idx, common, sample)
    {
    }
  }

  public class clsPropPointDesc : clsPropertyDesc
  {
    public clsPropPointDesc(int idx, bool common, object sample) : base(idx, common, sample)
    {
    }
  }

  /// <summary>
  /// an event of a performer (value: clsEventID)
  /// </summary>
  public class clsPropEventDesc : clsPropertyDesc
  {
    public bool bWritableEvent = true;

    public clsPropEventDesc(int idx, bool common, object sample) : base(idx, common, sample)
    {
    }
  }

  /// <summary>
  /// actions or a task of the host (value: clsPerformerActions)
  /// </summary>
  public class clsPropActionsDesc : clsPropertyDesc
  {
    public clsPropActionsDesc()
    {
    }

    public clsPropActionsDesc(int idx, bool common, object sample) : base(idx, common, sample)
    {
    }
  }

  /// <summary>
  /// a property of a performer, by id
  /// </summary>
  public class clsPerformerProp
  {
    public int PropertyID = 0;
    public object AdditionalID = null;
  }

  /// <summary>
  /// names a property of its owner; takes a clsPerformerProp or the property's name
  /// </summary>
  public class clsPropPerformerProp : clsProperty
  {
    public override bool setProperty(object v)
    {
      string sName = v as string;
      IProperties props = Owner as IProperties;
      if (sName==null || props==null)
        return base.setProperty(v);

      for (int i=0; i<props.Count; i++)
      {
        if (props.GetPropertyName(i)==sName)
        {
          clsPerformerProp p = new clsPerformerProp();
          p.PropertyID = i;
          oValue = p;
          return true;
        }
      }
      return false;
    }
  }

  public class clsPropPerformerPropDesc : clsPropertyDesc
  {
    public bool bRestrictToOwner = false;
    public bool bAllowInPlaceEdit = true;

    protected override void clsInit()
    {
      objProperty = new clsPropPerformerProp();
    }
  }

  /// <summary>
  /// a list of items
  /// </summary>
  [Serializable()]
  public class PropArrayList : clsProperty
  {
    public PropArrayList()
    {
    }

    protected PropArrayList(SerializationInfo info, StreamingContext context) : base(info, context)
    {
    }

    public static ArrayList ToArrayList(object v)
    {
      ArrayList a = v as ArrayList;
      if (a!=null)
        return a;
      a = new ArrayList();
      if (v is ICollection)
        a.AddRange((ICollection)v);
      return a;
    }
  }

  public class PropArrayListDesc : clsPropertyDesc
  {
    public PropArrayListDesc(int idx, bool common, object sample) : base(idx, common, sample)
    {
    }

    protected override void clsInit()
    {
      objProperty = new PropArrayList();
    }
  }

  /// <summary>
  /// how a control is docked
  /// </summary>
  [Serializable()]
  public class PropDockStyle : clsProperty
  {
    public PropDockStyle()
    {
      oValue = DockStyle.None;
    }

    protected PropDockStyle(SerializationInfo info, StreamingContext context) : base(info, context)
    {
    }

    public static DockStyle ToDockStyle(object v)
    {
      if (v is DockStyle)
        return (DockStyle)v;
      if (v is string)
        return (DockStyle)Enum.Parse(typeof(DockStyle), (string)v, true);
      return (DockStyle)ToInt(v);
    }
  }

  public class PropDockStyleDesc : clsPropertyDesc
  {
    public PropDockStyleDesc(int idx, bool common, object sample) : base(idx, common, sample)
    {
    }

    protected override void clsInit()
    {
      objProperty = new PropDockStyle();
    }
  }
}
