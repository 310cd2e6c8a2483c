// Stand-in for the EP host library: the interfaces a performer implements, with the members
// that WMP10 calls through them and that the start program (example/EPHost) calls.
using System;
using System.Windows.Forms;

namespace EPControl
{
  /// <summary>
  /// a performer that the host puts on a page
  /// </summary>
  public interface IPerformer
  {
    void setDefault();
    void OnDeserialize();
    void OnModeChange(bool bRun);
    void OnClosing();
    int getMethodCount();
    clsMethod getMethod(int index);
    void DO(clsAction objAction, object sender, EPSTDEventArgs e);
    int getEventCount();
    IEvent getEventByIndex(int Index);
    IEvent getEventByID(int eventID);
    string getEventNameByID(int eventID);
    string getEventDescByID(int eventID);
    string StaticTypeName { get; set; }
    string StaticDescription { get; set; }
    string StaticCategory { get; }
    System.Drawing.Image ImageIcon { get; set; }
    short Version { get; }
  }

  /// <summary>
  /// a performer's name on its page
  /// </summary>
  public interface Iepid
  {
    string InstanceName { get; set; }
  }

  /// <summary>
  /// the performer's properties, by index
  /// </summary>
  public interface IProperties
  {
    int Count { get; }
    clsPropertyDesc this[int index] { get; }
    clsPropertyDesc GetDescObject(int index);
    string GetPropertyName(int index);
    string GetPropertyDesc(int index);
    void setProperty(int index, object key, object oValue);
    object getProperty(int index, object key);
    void OnPropertyChange(int index, object rawData, ref bool bReload);
    bool Changed { get; set; }
  }

  /// <summary>
  /// the texts that the designer shows for a performer
  /// </summary>
  public interface IUIResource
  {
    IUIText[] GetUITexts();
  }

  /// <summary>
  /// one table of designer texts
  /// </summary>
  public interface IUIText
  {
    string Description { get; }
    int Count { get; }
    string GetDefault(int index);
  }

  /// <summary>
  /// the steps the host calls after a performer has been loaded
  /// </summary>
  public interface IDeserialize2
  {
    void OnDeserializeFirst0();
    void OnDeserialize2();
  }

  /// <summary>
  /// a performer whose design-mode overlay follows the host
  /// </summary>
  public interface IEPDesign
  {
    void OnChangeContainer();
    void OnHostVisibleChange(bool bVisible);
  }

  /// <summary>
  /// the group designer a performer belongs to (nothing here uses it)
  /// </summary>
  public interface IEPUIDesigner
  {
  }

  /// <summary>
  /// a performer that offers a data source for binding
  /// </summary>
  public interface IDataBinder
  {
    void SetOnQuery(EventHandler eh);
    void SetOnRowChange(fnOnRowIndexChange eh);
    object GetDataSource();
    string DistributionFiles();
    int RowIndex { get; set; }
  }

  /// <summary>
  /// an event of a performer
  /// </summary>
  public interface IEvent
  {
    int EventID { get; }
    clsEPEvent getBaseEvent();
  }
}
