// Stand-in for the EP host library: the fields of a performer's data source.
using System;
using System.Collections;
using System.Data;
using System.Data.OleDb;

namespace EPControl
{
  public delegate void fnOnRowIndexChange(object sender, DataRow row, EventArgs e);

  public class EPField
  {
    public int Index;
    public string Name;
    public OleDbType OleDbType = OleDbType.VarChar;
    public int DataSize = 0;

    public EPField(int index, string name)
    {
      Index = index;
      Name = name;
    }
  }

  public class FieldList
  {
    private ArrayList fields = new ArrayList();

    public void AddField(EPField f)
    {
      fields.Add(f);
    }

    public int Count
    {
      get
      {
        return fields.Count;
      }
    }

    public EPField this[int index]
    {
      get
      {
        return (EPField)fields[index];
      }
    }
  }

  /// <summary>
  /// a database connection (a performer without a database gives none)
  /// </summary>
  public class EPConnectionString
  {
  }
}
