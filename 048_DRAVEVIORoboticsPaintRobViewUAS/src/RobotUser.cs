using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.UAS;

namespace DRAVEVIO.Robotics.Paint.RobView.UAS
{
   /// <summary>
   /// Class to hold Robot User Profile information.
   /// </summary>
   public class RobotUser : IRobotUser
   {
      /// <summary>
      /// Constructor for IRobotUser
      /// </summary>
      /// <param name="systemId">System Id</param>
      /// <param name="ipAddress">IP address of robot system</param>
      /// <param name="userName">Name of user.</param>
      /// <param name="password">Password.</param>
      public RobotUser(string systemId, string ipAddress, string userName, string password)
      {
         // Values are stored as given, with no checks for null or format.
         _systemId = systemId;
         _user = userName;
         // The password is kept as given here and is only encrypted on request.
         _password = password;
         IpAddress = ipAddress;
      }

      #region Properties

      string _systemId;
      /// <summary>
      /// Gets or sets the robot system ID 
      /// </summary>
      public string SystemId
      {
         get { return _systemId; }
         set { _systemId = value; }
      }

      string _user;
      /// <summary>
      /// Gets or sets the Robot user name
      /// </summary>
      public string User
      {
         get { return _user; }
         set { _user = value; }
      }

      string _password;
      /// <summary>
      /// Gets or sets the Robot user password
      /// </summary>
      public string Password
      {
         get { return _password; }
         set { _password = value; }
      }

      /// <summary>
      /// Gets or sets the IP address of the robot system.
      /// </summary>
      public string IpAddress { get; set; }

      #endregion
      /// <summary>
      /// Encrypts the password in this object.
      /// </summary>
      /// <returns>Encrypted password</returns>
      internal string GetEncryptedPassword()
      {
         // Encrypts the current password value each time it is called, and nothing is cached.
         return global::DRAVEVIO.Robotics.Paint.RobView.UAS.User.EncryptPassword(Password);
      }

   }
}
