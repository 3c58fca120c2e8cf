/*
 * Reads an address from the controller's disk over FTP so the controller can be paired with its
 * PIB. GetAddress connects to the /hd0a root, using the controller's stored credentials or default
 * ones. It reads the first line of system.dir as a folder name, then reads the first line of that
 * folder's internal/pibip.txt as the address. A missing file is logged as a warning and gives
 * null. FTP errors reach the caller, while any other exception is logged and also gives null.
 */
using System;
using DRAVEVIO.Robotics.Controllers;
using System.IO;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.PlantStructure;
using DRAVEVIO.Robotics.Paint.IO.FileSystem.FTP;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI;
using DRAVEVIO.Robotics.Paint.IO.FileSystem;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Logger;

namespace DRAVEVIO.Robotics.Paint.RobView.Controller.IRC5.RW5
{
    internal class IpsIp : IIpsIp
    {
        private IRC5Controller _controller;
        internal IpsIp(IRC5Controller controller)
        {
            this._controller = controller;
        }

        public string GetAddress()
        {
            string address = null;
            
            try 
	        {	        		
                string username = "PIBcheck";
                string password = "<password>";
                // The stored credentials are used only when both the user name and the password
                // are non-blank; if either is blank, both defaults are kept, so the two are never
                // mixed.
                if (!string.IsNullOrWhiteSpace(_controller.UserName) && !string.IsNullOrWhiteSpace(_controller.Password))
                {
                    username = _controller.UserName;
                    password = _controller.Password;
                }
                // LOGIN is not mandatory, so when we don't know remote credentials we use default ones
                FileService service = new FtpFileService(_controller.IPAddress, username, password, "/hd0a");
                Stream stream = service.GetFile("system.dir");
                // A null stream is treated as a missing file.
                if (stream != null)
                {
                    StreamReader reader = new StreamReader(stream);                    
                    string folder = reader.ReadLine();
                    reader.Close();
                    // Only the first line of system.dir counts; if it reads "X", the second
                    // request is for "X/internal/pibip.txt" on the same /hd0a service.
                    string path = folder + "/internal/pibip.txt";
                    

                    stream = service.GetFile(path);
                    if (stream != null)
                    {
                        reader = new StreamReader(stream);
                        address = reader.ReadLine();
                        reader.Close();
                    }
                    else
                    {
                        Logger.Internal.LogWarningMessage(_controller.Name, "Unable to find '{0}' while trying to pair controller and PIB", path);
                    }
                }
                else
                {
                    Logger.Internal.LogWarningMessage(_controller.Name, "Unable to find '/hd0a/system.dir' while trying to pair controller and PIB");
                }

			}
			catch (FtpException)
			{
                // FTP failures are rethrown unchanged, so callers can tell connection or login
                // problems apart from a missing PIB.
                throw;
            }
            catch (Exception ex)
            {
                Logger.Internal.LogException(ex);
                //ignore,  could  not get a ftp session through 
                //no  PIB  at this time
            }
            // Stays null unless both files were found and read.
            return address;
            
        }


    }
}
