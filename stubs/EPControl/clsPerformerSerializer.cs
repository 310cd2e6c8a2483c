// Stand-in for the EP host library: saves and loads every property of a performer.
using System;
using System.Runtime.Serialization;

namespace EPControl
{
  public class clsPerformerSerializer
  {
    private IProperties owner;
    public short VERSION = 0;

    public clsPerformerSerializer(IProperties p)
    {
      owner = p;
    }

    public void Save(SerializationInfo info, StreamingContext context)
    {
      IPerformer perf = owner as IPerformer;
      if (perf!=null)
        VERSION = perf.Version;
      info.AddValue("VERSION", VERSION);
      for (int i=0; i<owner.Count; i++)
      {
        clsPropertyDesc pd = owner[i];
        if (pd!=null)
          info.AddValue("P"+i, pd.objProperty);
      }
    }

    public void Load(SerializationInfo info, StreamingContext context)
    {
      VERSION = info.GetInt16("VERSION");
      for (int i=0; i<owner.Count; i++)
      {
        clsPropertyDesc pd = owner.GetDescObject(i);
        clsProperty p = info.GetValue("P"+i, typeof(clsProperty)) as clsProperty;
        if (pd!=null && p!=null)
          pd.objProperty.setTypeAndValue(p.getCoreValue());
      }
    }
  }
}
