using System.Drawing.Drawing2D;

namespace DRAVEVIO.Robotics.Paint.RobView.Controls.IPSCurveView
{
	/// <summary>
	/// Class IPSCurve.
	/// </summary>
	public class IPSCurve : Curve
	{
		/// <summary>
		/// The m_ absolute limit.
		/// </summary>
		private AbsLimit m_AbsLimit;
		/// <summary>
		/// The m_ rel limit.
		/// </summary>
		private RelLimit m_RelLimit;
		/// <summary>
		/// The m_ warn limit.
		/// </summary>
		private WarnLimit m_WarnLimit;

		/// <summary>
		/// Gets or sets the absolute limit.
		/// </summary>
		/// <value>The absolute limit.</value>
		public AbsLimit AbsLimit
		{
			// Each limit object is shared by reference with whoever assigns or reads it, so
			// changes made through one reference appear in the other.
			get { return m_AbsLimit; }
			set { m_AbsLimit = value; }
		}
		/// <summary>
		/// Gets or sets the rel limit.
		/// </summary>
		/// <value>The rel limit.</value>
		public RelLimit RelLimit
		{
			get { return m_RelLimit; }
			set { m_RelLimit = value; }
		}
		/// <summary>
		/// Gets or sets the warn limit.
		/// </summary>
		/// <value>The warn limit.</value>
		public WarnLimit WarnLimit
		{
			get { return m_WarnLimit; }
			set { m_WarnLimit = value; }
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="IPSCurve"/> class.
		/// </summary>
		public IPSCurve()
		{
			// All three limits are created up front so a new process curve never starts with a
			// null limit; the setters still accept null.
			m_AbsLimit = new AbsLimit();
			m_RelLimit = new RelLimit();
			m_WarnLimit = new WarnLimit();
		}
	}
}
