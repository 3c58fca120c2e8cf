namespace DRAVEVIO.Robotics.Internal
{  
/// <summary>
  /// Description of instance in RAPID
  /// </summary>
  public struct CfgInstance
  {
    /// <summary>
    /// The fields are public and mutable. A default instance has a null Name and an Id of 0.
    /// </summary>
    public string Name;
    public int Id;
    
    /// <summary>
    /// Constructor of struct Cfg Instance
    /// </summary>
    /// <param name="name">Instance name</param>
    /// <param name="id">Id of the instance</param>
    public CfgInstance(string name, int id)
    {
      Name = name;
      Id = id;
    }
  }
}
