/*
 * Holds a fixed position (X, Y, Z) and a four-part orientation (W, X, Y, Z) as seven floats. All
 * of them are readonly and set only by the constructor.
 */
namespace DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Controllers
{
	public class Transformation
	{
		#region Fields

		private readonly float _posX;

		private readonly float _posY;

		private readonly float _posZ;

		/// <summary>
		/// W leads the orientation group, as it does in the constructor's parameters.
		/// </summary>
		private readonly float _orientW;

		private readonly float _orientX;

		private readonly float _orientY;

		private readonly float _orientZ;

		#endregion

		#region Properties

		public float PosX
		{
			get { return _posX; }
		}

		public float PosY
		{
			get { return _posY; }
		}

		public float PosZ
		{
			get { return _posZ; }
		}

		public float OrientW
		{
			get { return _orientW; }
		}

		public float OrientX
		{
			get { return _orientX; }
		}

		public float OrientY
		{
			get { return _orientY; }
		}

		public float OrientZ
		{
			get { return _orientZ; }
		}

		#endregion

		#region Constructor

		/// <summary>
		/// Arguments are stored as given: position first, then orientation with W before X, Y and
		/// Z. Nothing checks ranges or normalises the orientation values.
		/// </summary>
		public Transformation(float posX, float posY, float posZ, float orientW, float orientX, float orientY, float orientZ)
		{
			_posX = posX;
			_posY = posY;
			_posZ = posZ;
			_orientW = orientW;
			_orientX = orientX;
			_orientY = orientY;
			_orientZ = orientZ;
		}

		#endregion
	}
}
