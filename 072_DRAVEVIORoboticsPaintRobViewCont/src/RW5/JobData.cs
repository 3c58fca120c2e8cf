using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Process.Paint;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Process.Paint.JobQueue;

namespace DRAVEVIO.Robotics.Paint.RobView.Controller.IRC5.RW5
{
  /// <summary>
  /// Store container for queued job.
  /// </summary>
  internal class JobData : IJobData
  {
    private int m_program;
    private int m_material;
    private int m_option;
    /// <summary>
    /// Defaults to one process, but the constructor always overwrites it.
    /// </summary>
    private int m_quantity = 1;
    private int m_id;
    private IPaint m_Paint;

    /// <summary>
    /// Constructs new instance.
    /// </summary>
    /// <param name="paint">A request handler interface.</param>
    /// <param name="program">Program number if any otherwise -1.</param>
    /// <param name="material">Material number if any otherwise -1.</param>
    /// <param name="option">Misc option number if any otherwise -1.</param>
    /// <param name="quantity">Number of processes.</param>
    /// <param name="id">The unique Product ID.</param>
    internal JobData(IPaint paint, int program, int material, int option, int quantity, int id)
    {
      m_Paint = paint;
      m_program = program;
      m_material = material;
      m_option = option;
      m_quantity = quantity;
      m_id = id;
    }

    /// <summary>
    /// Gets program.
    /// </summary>
    public int Program
    {
      get { return m_program; }
      set { m_program = value; }
    }

    /// <summary>
    /// Gets material type.
    /// </summary>
    public int Material
    {
      get { return m_material; }
      set { m_material = value; }
    }

    /// <summary>
    /// Gets miscellaneous options.
    /// </summary>
    public int Option
    {
      get { return m_option; }
      set { m_option = value; }
    }

    /// <summary>
    /// Gets number of processes.
    /// </summary>
    public int Quantity
    {
      get { return m_quantity; }
      set { m_quantity = value; }
    }

    /// <summary>
    /// Gets unique ID.
    /// </summary>
    public int ID
    {
      get { return m_id; }
    }

    /// <summary>
    /// Compares job data.
    /// </summary>
    /// <param name="job">The other job.</param>
    /// <returns>True if equals otherwise false.</returns>
    public bool Equals(IJobData job)
    {
      // Every compared field, ID included, must match; Position and the paint handler are ignored.
      // A null job throws.
      if (this.ID != job.ID)
        return false;
      if (this.Program != job.Program)
        return false;
      if (this.Material != job.Material)
        return false;
      if (this.Option != job.Option)
        return false;
      if (this.Quantity != job.Quantity)
        return false;
      return true;
    }

    /// <summary>
    /// Gets program object.
    /// </summary>
    /// <returns>Program object.</returns>
    public IProgram GetProgram()
    {
      // -1 marks that no program is set, giving null instead of a program object.
      if (m_program != -1)
        return new Program(m_program, m_Paint.AliasMapping["Program"]);
      return null;
    }

    /// <summary>
    /// Gets material object.
    /// </summary>
    /// <returns>Material object.</returns>
    public IMaterial GetMaterial()
    {
      // -1 marks that no material is set, giving null.
      if (m_material != -1)
        return new Material(m_material, m_Paint.AliasMapping.GetAlias(typeof(IMaterial), m_material));
      return null;
    }

    /// <summary>
    /// -1 until a queue position is assigned; the constructor does not set it.
    /// </summary>
    private int m_position = -1;
    public int Position
    {
      get
      {
        return m_position;
      }
      set
      {
        m_position = value;
      }
    }
  }
}
