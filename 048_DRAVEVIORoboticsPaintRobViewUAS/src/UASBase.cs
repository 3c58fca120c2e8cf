using System;
using System.Collections;
using System.Xml;
using System.IO;
using System.Collections.Generic;
using System.Reflection;
using System.Security.Cryptography;
using System.Linq;

using DRAVEVIO.Robotics.Paint.RobView.PluginAPI;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Plugins;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.UAS;
using DRAVEVIO.Robotics.Paint.XML;

namespace DRAVEVIO.Robotics.Paint.RobView.UAS
{
	public class UASBase : IUAS
	{
		private User _currentUser;
		private UserList _userList = new UserList();
		private User _hiddenUser;
		private static User _adminUser;
		private GroupList _groupList = new GroupList();
		private ProductList _productList = new ProductList();
		private List<RobotUser> _robotUsers = new List<RobotUser>();
		// Events

        public delegate void UASLogEvent(Severity severity, string msg);

		public event UASLogEvent OnUASLogEvent;
    	public void FireUASLogEvent(Severity severity, string msg, params object[] args)
		{
            if (severity == Severity.Debug)
            {
                Logger.Internal.LogDebugMessage("UAS", string.Format(msg, args));
            }
            else
            {
                Logger.Operator.LogMessage(severity != Severity.Operator, severity, "UAS", msg, args);
            }

            if (this.OnUASLogEvent != null)
            {
                this.OnUASLogEvent(severity, string.Format(msg, args));
            }
        }

		private event UserLoginChanged m_OnUserLoginChanged = null;
	    public event UserLoginChanged OnUserLoginChanged
	    {
		    add
		    {
			    this.m_OnUserLoginChanged += value;
		    }
		    remove
		    {
                this.m_OnUserLoginChanged -= value;
		    }
	    }

        private void FireUserLoginChangedEvent()
        {
            PluginAPI.RobView.API.BeginInvoke(new Action(() =>
            {
                if (this.m_OnUserLoginChanged != null)
                {
                    this.m_OnUserLoginChanged();
                }
            }));
        }

		internal static void RemoveAccess(AccessList accessList, Function func, string strOwnerName) 
		{
			Access access = accessList.FindAccessByFunction(func);

			if(access != null)
			{
                accessList.Remove(access);
			}
		}

		internal static void SetAccess(AccessList accessList, Function func, AccessLevel access, string strOwnerName) 
		{
			Access acc = accessList.FindAccessByFunction(func);

			if(acc == null)
			{
				acc = new Access(func ,access, strOwnerName);
				accessList.Add(acc);
			}
			else
			{
				acc.AccessLevel = access;
			}
		} // SetAccess

		internal static string ComputeHash(string OriginalString)
		{
			SHA1CryptoServiceProvider sha = new SHA1CryptoServiceProvider();
			byte[] ha = sha.ComputeHash(System.Text.Encoding.UTF8.GetBytes(OriginalString));
			string hash = System.Convert.ToBase64String(ha);

			return hash;
		}

		public UASBase()
		{
			_adminUser = new User("admin", "admin", "en", "Built-in Administrator account");
		}

	    public static User AdminUser
	    {
		    get
		    {
			    return _adminUser;
		    }
	    }

		public IUser CurrentUser
	    {
		    get
		    {
                return _currentUser;
		    }
	    }

		public User GetCurrentUser()
		{
			return _currentUser;
		}

		public User AddUser(string UserName, string Description, string Language, string Password) 
		{
            User user = this._userList.FindUserByName(UserName);
			
		    if(user != null)
			{
				return user;
			}
		    
			user = new User(UserName, Password, Language, Description);
			_userList.Add(user);

			FireUASLogEvent(Severity.Debug, "A new user named '{0}' was added", UserName);
			return user;
		}

        public IRobotUser GetRobotUserBySystemId(string systemId)
        {
            return _robotUsers.Where(x => x.SystemId == systemId).FirstOrDefault();
        }

        public IRobotUser GetRobotUserByIpAddress(string ipAddress)
        {
            return _robotUsers.Where(x => x.IpAddress == ipAddress).FirstOrDefault();
        }

        public RobotUser AddRobotUserInternal(string systemId, string ipAddress, string username, string password)
        {
            RobotUser robotUser = _robotUsers.Where(x => x.SystemId == systemId).FirstOrDefault();

            if (robotUser != null)
            {
                return robotUser;
            }

            robotUser = new RobotUser(systemId, ipAddress, username, password);
            _robotUsers.Add(robotUser);

            FireUASLogEvent(Severity.Debug, "A new robotUser named '{0}' was added", systemId);
            return robotUser;
        }

        public IRobotUser AddRobotUser(string systemId, string ipAddress, string username, string password)
        {
            RobotUser robotUser = _robotUsers.Where(x => x.SystemId == systemId).FirstOrDefault();
            if (robotUser != null)
            {
                robotUser.IpAddress = ipAddress;
                robotUser.User = username;
                robotUser.Password = password;
                SaveConfig();
                return robotUser;
            }

            robotUser = new RobotUser(systemId, ipAddress, username, password);
            _robotUsers.Add(robotUser);
            SaveConfig();

            FireUASLogEvent(Severity.Debug, "A new robotUser named '{0}' was added", systemId);
            return robotUser;
        }

        public void RemoveRobotUserBySystemId(string systemId)
        {
            RobotUser robotUser = _robotUsers.Where(x => x.SystemId == systemId).FirstOrDefault();
            if (robotUser != null)
            {
                lock (_robotUsers)
                {
                    _robotUsers.Remove(robotUser);
                }
                SaveConfig();
            }
        }

        public void RemoveRobotUserByIpAddress(string ipAddress)
        {
            RobotUser robotUser = _robotUsers.Where(x => x.IpAddress == ipAddress).FirstOrDefault();
            if (robotUser != null)
            {
                lock (_robotUsers)
                {
                    _robotUsers.Remove(robotUser);
                }
                SaveConfig();
            }
        }

		public Group AddGroup(string GroupName, string Description) 
		{
			if(string.IsNullOrEmpty(GroupName))
			{
				Logger.Operator.LogWarningMessage("UAS", "Adding a group without a valid name is not allowed.");

				return null;
			}

			Group group = this._groupList.FindGroupByName(GroupName);

		    if(group != null)
			{
				return group;
			}
		    
			group = new Group(GroupName, Description);
			_groupList.Add(group);

			FireUASLogEvent(Severity.Debug, "A new group named '{0}' was added", GroupName);
			return group;
		}

		public Product AddProduct(string ProductName, string Description) 
		{
            Product product = this._productList.FindProductByName(ProductName);

		    if(product != null)
			{
				return product;
			}
		    
			product = new Product(ProductName, Description);
			_productList.Add(product);
			FireUASLogEvent(Severity.Debug, "A new product named '{0}' was added", ProductName);
			return product;
		}

		public void RemoveUser(ref User user) 
		{
			if(user == null)
			{
				return;
			}

		    if(user == _adminUser)
			{
				FireUASLogEvent(Severity.Debug , "You cannot remove the Administrator user", user.Name);
				return;
			}

            foreach(Group group in user.Groups)
			{
				group.Users.Remove(user);
			}

            _userList.Remove(user);
			FireUASLogEvent(Severity.Debug, "The user named '{0}' was removed", user.Name);
		    user = null;
		}

		public void RemoveGroup(ref Group group) 
		{
			if(group == null)
			{
				return;
			}

            foreach(User user in group.Users)
			{
				user.Groups.Remove(group);
			}

            this._groupList.Remove(group);
			this.FireUASLogEvent(Severity.Debug, "The group named '{0}' was removed", group.Name);
		    group = null;
		}

		public void RemoveProduct(Product product) 
		{
			if(product == null)
			{
				return;
			}

            _productList.Remove(product);

			FireUASLogEvent(Severity.Debug, "The product named '{0}' was removed", product.Name);
		}

		public bool Login(string UserName, string Password) 
		{
            return Login(UserName, Password, null);
		}

		public bool Login(string UserName, string Password, string remoteUser) 
		{
			string errorMessage = "";
			return Login(UserName, Password, remoteUser, out errorMessage);
		}
        
		public bool Login(string UserName, string Password, string remoteUser, out string errorMessage) 
		{
            errorMessage = string.Empty;
			if(!_uasEnabled)
			{
				errorMessage = "UAS has been disabled. Login was not needed";
				FireUASLogEvent(Severity.Debug, errorMessage);
				FireUserLoginChangedEvent();

				return true;
			}

            if(_currentUser != null)
			{
				errorMessage = string.Format("The login of '{0}' failed, because the user named '{1}' is already logged in", UserName, _currentUser.Name);
				
				FireUASLogEvent(Severity.Debug, errorMessage);
				return false;
			}

			if(_adminUser != null && _adminUser.Name == UserName && _adminUser.CheckPassword(Password))
			{
				_currentUser = _adminUser;
				errorMessage = "Successful login by built-in Administrator.";

				FireUASLogEvent(Severity.Operator, errorMessage);
				FireUserLoginChangedEvent();
                SetRemoteUser(remoteUser);
                return true;
			}

			if(_hiddenUser != null && _hiddenUser.Name == UserName && _hiddenUser.CheckPassword(Password))
			{
				_currentUser = _hiddenUser;
				errorMessage = string.Format("Successful login by '{0}' (hidden user).", UserName);
				
				FireUASLogEvent(Severity.Operator, errorMessage);
				FireUserLoginChangedEvent();
                SetRemoteUser(remoteUser);
                return true;
			}

            User user = this._userList.FindUserByName(UserName);

		    if(user == null)
			{
				errorMessage = string.Format("The login of '{0}' failed. Wrong UserName", UserName);
				Logger.Operator.LogWarningMessage(true, "UAS", errorMessage);
				FireUserLoginChangedEvent();
				return false;
			}

            if(user.Locked)
			{
				errorMessage = string.Format("The login of '{0}' failed. User has been locked. Please contact the administrator to unlock it.", UserName);
				Logger.Operator.LogWarningMessage(true, "UAS", errorMessage);
				return false;
			}

            if(!user.CheckPassword(Password))
			{
				errorMessage = string.Format("The login of '{0}' failed. Wrong password", UserName);
				Logger.Operator.LogWarningMessage(true, "UAS", errorMessage);
				return false;
			}

            foreach(Group group in user.Groups)
			{
                if(group.Locked)
				{
					errorMessage = string.Format("User named {0} is member of group named {1}. This group is locked and all rights have been removed for this group.", user.Name, group.Name);
					Logger.Operator.LogWarningMessage(true, "UAS", errorMessage);
				}
			}

			_currentUser = user;
            SetRemoteUser(remoteUser);

            if(string.IsNullOrWhiteSpace(errorMessage))
            {
                errorMessage = string.Format("Successful login by '{0}'.", UserName);
            }
            else
            {
                errorMessage = errorMessage + "\n" + string.Format("Successful login by '{0}'.", UserName);
            }

            FireUASLogEvent(Severity.Operator, "Successful login by '{0}'.", UserName);
			FireUserLoginChangedEvent();

			return true;
		} // Login

        private void SetRemoteUser(string remoteUser)
        {
            if(remoteUser != null)
            {
                _currentUser.RemoteUser = remoteUser;
            }
        }

		public bool ChangeRemoteUser(string remoteUser)
		{
			if (_currentUser != null) 
			{
				_currentUser.RemoteUser = remoteUser;
				return true;
			}
			return false;
		}

        public void Logout()
		{
			if(_currentUser != null)
			{
				FireUASLogEvent(Severity.Operator , "'{0}' has logged out.", _currentUser.Name);

				_currentUser = null;
				FireUserLoginChangedEvent();
			}
		} // Logout

		public AccessLevel GetAccessLevel(Function func) 
		{
			try
			{
				if(_uasEnabled == false)
				{
					return AccessLevel.FullAccess;
				}

				User user = this.GetCurrentUser();

				if(user == null)
				{
					return AccessLevel.NoAccess;
				}

				if (user == _hiddenUser)
				{
					return AccessLevel.FullAccess;
				}

                return user.GetAccessLevel(func);
			} 
			catch(Exception exc)
			{
                Logger.Internal.LogException(exc);
                return AccessLevel.NoAccess;
			}
		} // GetAccessLevel(Function func)
		
		public AccessLevel GetAccessLevel(string productName, string functionName) 
		{
			try
			{
				Product product = this.Products.FindProductByName(productName);

                if(product == null)
				{
					Logger.Internal.LogWarningMessage("UAS", "There is no product named {0}, returns NONE accesslevel", productName);
                    return AccessLevel.NoAccess;
				}

                Function func = product.FindFunctionByName(functionName);

                if(func == null)
				{
					Logger.Internal.LogWarningMessage("UAS", "There is no function named {0} in product {1}, returns NONE accesslevel", functionName, productName);
                    return AccessLevel.NoAccess;
				}

				return this.GetAccessLevel(func);
			} 
			catch(Exception exc)
			{
                Logger.Internal.LogException(exc);
                return AccessLevel.NoAccess;
			}
		} // GetAccessLevel(string productName, string functionName)

		public AccessLevel GetAccessLevel(IPlugin plugin, string FunctionName) 
		{
			try
			{
                string productName = plugin.Name;
				Product product = Products.FindProductByName(productName);

                if(product == null)
				{
					Logger.Internal.LogWarningMessage("UAS", "There is no product named {0}, returns NONE accesslevel", productName);
                    return AccessLevel.NoAccess;
				}
                
                Function func = product.FindFunctionByName(FunctionName);

                if(func == null)
				{
					Logger.Internal.LogWarningMessage("UAS", "There is no function named {0} in product {1}, returns NONE accesslevel", FunctionName, productName);
                    return AccessLevel.NoAccess;
				}

				return this.GetAccessLevel(func);
			} 
			catch(Exception exc)
			{
                Logger.Internal.LogException(exc);
                return AccessLevel.NoAccess;
			}
		} // GetAccessLevel

		public User SetHiddenUser(string UserName, string Password, string HiddenUserBitmapPath)
		{
			this._hiddenUser = new User(UserName, Password, "EN", "This is a hidden user account for the application architect");
	        this._hiddenUser.BitmapPath = HiddenUserBitmapPath;
			return this._hiddenUser;
		} // SetHiddenUserAccount

	    public UserList Users
	    {
		    get 
		    {
    			return this._userList;
		    }
	    }

	    public GroupList Groups
	    {
		    get 
		    {
			    return this._groupList;
		    }
	    }

	    public ProductList Products
	    {
		    get 
		    {
			    return this._productList;
		    }
	    }

        public IEnumerable<IRobotUser> RobotUsers
        {
            get
            {
                return this._robotUsers;
            }
        }

	    private bool _uasEnabled = true;
	    private bool _autoLogout = true;
	    private int _autoLogoutTime = 10;

	    public bool UASEnabled
	    {
		    get
		    {
				return _uasEnabled ;
		    }
		    set
		    {
				if (_uasEnabled != value)
				{
					_uasEnabled = value;
                    FireUserLoginChangedEvent();
                }
		    }
	    }

        public bool AutoLogout
        {
            get
            {
				return _autoLogout ;
		    }
		    set
		    {
				    _autoLogout = value;
            }
        }

        public int AutoLogoutTime
        {
            get
            {
			    return _autoLogoutTime ;
		    }
		    set
		    {
				    _autoLogoutTime = value;
            }
	    }

	    private string GetXMLAttribute(XmlAttribute attrib)
		{
			if(attrib != null)
				return attrib.Value;

		    return null;
		}

	    public void LoadConfig()
	    {
            DRAVEVIO.Robotics.Paint.XML.XmlDocument doc = new DRAVEVIO.Robotics.Paint.XML.XmlDocument();
            doc.XmlResolver = null;
            String xmlFile = System.Reflection.Assembly.GetExecutingAssembly().ManifestModule.FullyQualifiedName;
            xmlFile = System.IO.Path.GetDirectoryName(xmlFile) + "\\UAS.xml";

		    if (File.Exists(xmlFile) == true)
		    {
			    doc.Load(xmlFile);

                //////////////////////////////////////////////////////
                // Enabled status
                string strUASEnabled, hash;
                try
                {
                    strUASEnabled = doc.SelectSingleNode("/UAS").Attributes["Enabled"].Value;
                    hash = doc.SelectSingleNode("/UAS").Attributes["Hash"].Value;

                    if(doc.SelectSingleNode("/UAS").Attributes["AutoLogout"] != null)
                    {
                        string str = doc.SelectSingleNode("/UAS").Attributes["AutoLogout"].Value;
                        this.AutoLogout = bool.Parse(str);
                    }
                    if(doc.SelectSingleNode("/UAS").Attributes["AutoLogoutTime"] != null)
                    {
                        string str1 = doc.SelectSingleNode("/UAS").Attributes["AutoLogoutTime"].Value;
                        this.AutoLogoutTime = Int32.Parse(str1);
                    }

                    string hashtotal = ComputeHash(strUASEnabled);

                    if (hashtotal == hash)
                    {
                        if (strUASEnabled == "True")
                        {
                            this.UASEnabled = true;
                        }
                        else
                        {
                            this.UASEnabled = false;
                        }
                    }
                    else
                    {
                        this.UASEnabled = true;
                        FireUASLogEvent(Severity.Debug, "Loading UAS.xml. Manual edit of UAS.xml detected. UAS is enabled.");
                    }
                }
                catch (Exception)
                {
                    this.UASEnabled = true;
                    FireUASLogEvent(Severity.Debug, "Loading UAS.xml. Failed to read UAS Enabled.");
                }
                //////////////////////////////////////////////////////

                //////////////////////////////////////////////////////
                // Administrator
                string strAdmPassword, strLanguage, strBitmap, strDescription;

                try
                {
                    strAdmPassword = doc.SelectSingleNode("/UAS/Administrator").Attributes["Password"].Value;
                    strDescription = doc.SelectSingleNode("/UAS/Administrator").Attributes["Description"].Value;
                    strLanguage = doc.SelectSingleNode("/UAS/Administrator").Attributes["Language"].Value;
                    strBitmap = doc.SelectSingleNode("/UAS/Administrator").Attributes["Bitmap"].Value;

                    _adminUser.SetEncryptedPassword(strAdmPassword);
                    _adminUser.Description = strDescription;
                    _adminUser.Language = strLanguage;
                    _adminUser.BitmapPath = strBitmap;
                }
                catch (Exception)
                {
                    FireUASLogEvent(Severity.Debug, "Loading UAS.xml. Failed to read built-in Administrator user. Sets to default");
                }
                //////////////////////////////////////////////////////

                //////////////////////////////////////////////////////
                // Groups

                XmlNodeList Nodeslist = doc.SelectNodes("/UAS/Groups/Group");

                string strGroupName, strDesc, strGroupLocked, strGroupHash;
				Group group;

                foreach (XmlNode grp in Nodeslist)
                {
                    strGroupName = GetXMLAttribute(grp.Attributes["Name"]);
                    strDesc = GetXMLAttribute(grp.Attributes["Description"]);
                    strGroupLocked = GetXMLAttribute(grp.Attributes["Locked"]);
                    strGroupHash = GetXMLAttribute(grp.Attributes["Hash"]);

                    group = this.AddGroup(strGroupName, strDesc);

                    if (group == null)
                    {
                        this.FireUASLogEvent(Severity.Debug, "Loading UAS.xml. Unable to add group named {0}.", strGroupName);
                        continue;
                    }

                    XmlNodeList list = grp.SelectNodes("GroupAccess/Access");

                    foreach (XmlNode grp1 in list)
                    {
                        string function = GetXMLAttribute(grp1.Attributes["Function"]);
                        string product = GetXMLAttribute(grp1.Attributes["Product"]);
                        string strAccessLevel = GetXMLAttribute(grp1.Attributes["AccessLevel"]);

                        Product prod = this.Products.FindProductByName(product);
                        if (prod != null)
                        {
                            Function func = prod.Functions.FindFunctionByName(function);
                            if (func != null)
                            {
                                group.SetAccess(func, (AccessLevel)Enum.Parse(typeof(AccessLevel), strAccessLevel, true));
                            }
                            else
                            {
                                this.FireUASLogEvent(Severity.Debug, "Loading UAS.xml. GroupAccess - Unable to find function named {0}", function);
                            }
                        }
                        else
                        {
                            this.FireUASLogEvent(Severity.Debug, "Loading UAS.xml. GroupAccess - Unable to find product named {0}", product);
                        }
                    }

                    group.Locked = (strGroupLocked != null && (strGroupLocked.ToLower() != "false")) ? true : false;	// Lock trigger

                    if (group.Hash != strGroupHash)
                    {
                        group.Locked = true;	// Lock trigger
                        this.FireUASLogEvent(Severity.Debug, "Loading UAS.xml. Detected manual editing of group. The group named {0} has been locked", strGroupName);
                    }
                }
                //////////////////////////////////////////////////////

                //////////////////////////////////////////////////////
                // Users

                Nodeslist = doc.SelectNodes("/UAS/Users/User");
                string strUserName;
                string strUserLanguage;
                string strUserPassword;
                string strUserDesc;
                string strUserBitmap;
                string strUserLocked, strUserHash;
				User user;

                foreach (XmlNode usr in Nodeslist)
                {
                    strUserName = GetXMLAttribute(usr.Attributes["Name"]);
                    strUserLanguage = GetXMLAttribute(usr.Attributes["Language"]);
                    strUserPassword = GetXMLAttribute(usr.Attributes["Password"]);
                    strUserDesc = GetXMLAttribute(usr.Attributes["Description"]);
                    strUserBitmap = GetXMLAttribute(usr.Attributes["Bitmap"]);
                    strUserLocked = GetXMLAttribute(usr.Attributes["Locked"]);
                    strUserHash = GetXMLAttribute(usr.Attributes["Hash"]);

                    user = this.AddUser(strUserName, strUserDesc, strUserLanguage, strUserPassword);
                    if (user != null)
                    {
                        user.BitmapPath = strUserBitmap;

                        XmlNodeList list = usr.SelectNodes("MemberOf/Group");

                        foreach (XmlNode grp in list)
                        {
                            string groupName = GetXMLAttribute(grp.Attributes["Name"]);

                            Group memberGroup = this.Groups.FindGroupByName(groupName);

                            if (memberGroup != null)
                            {
                                user.JoinGroup(memberGroup);
                            }
                            else
                            {
                                if (groupName != null)
                                    FireUASLogEvent(Severity.Debug, "Loading UAS.xml. Unable to add user named {0} to group named {1}. The group does not exist.", strUserName, groupName);
                            }
                        }
                        
                        list = usr.SelectNodes("UserAccess/Access");

                        foreach (XmlNode grp1 in list)
                        {
                            string function = GetXMLAttribute(grp1.Attributes["Function"]);
                            string product = GetXMLAttribute(grp1.Attributes["Product"]);
                            string strAccessLevel = GetXMLAttribute(grp1.Attributes["AccessLevel"]);

                            Product prod = this.Products.FindProductByName(product);
                            if (prod != null)
                            {
                                Function func = prod.Functions.FindFunctionByName(function);
                                if (func != null)
                                {
                                    user.SetAccess(func, (AccessLevel)Enum.Parse(typeof(AccessLevel), strAccessLevel, true));
                                }
                                else
                                {
                                    this.FireUASLogEvent(Severity.Debug, "Loading UAS.xml. UserAccess - Unable to find function named {0} for product named {1}", function, product);
                                }
                            }
                            else
                            {
                                this.FireUASLogEvent(Severity.Debug, "Loading UAS.xml. UserAccess - Unable to find product named {0}", product);
                            }
                        }

                        user.Locked = (strUserLocked != null && (strUserLocked.ToLower() != "false")) ? true : false;	// Lock trigger

                        if (user.Hash != strUserHash)
                        {
                            user.Locked = true; // Lock trigger
                            this.FireUASLogEvent(Severity.Debug, "Loading UAS.xml. Detected manual editing of user. The user named {0} has been locked", strUserName);
                        }
                        user.SetEncryptedPassword(strUserPassword);
                    }
                }
                //////////////////////////////////////////////////////

                //////////////////////////////////////////////////////
                // RobotUsers
                Nodeslist = doc.SelectNodes("/UAS/RobotUsers/RobotUser");
                string strRobotUserSystemId;
                string strRobotUserIpAddress;
                string strRobotUser;
                string strRobotUserPassword;
                foreach (XmlNode usr in Nodeslist)
                {
                    strRobotUserSystemId = GetXMLAttribute(usr.Attributes["SystemId"]);
                    strRobotUserIpAddress = GetXMLAttribute(usr.Attributes["IpAddress"]);
                    strRobotUser = GetXMLAttribute(usr.Attributes["User"]);
                    strRobotUserPassword = GetXMLAttribute(usr.Attributes["Password"]);

                    RobotUser robotUser = this.AddRobotUserInternal(strRobotUserSystemId, strRobotUserIpAddress, strRobotUser, strRobotUserPassword);
                    if (robotUser != null)
                    {
                        robotUser.Password = User.DecryptPassword(strRobotUserPassword);
                    }
                }
                //////////////////////////////////////////////////////
		    }
	    }
	    
        public void SaveConfig()
	    {
            DRAVEVIO.Robotics.Paint.XML.XmlDocument doc = new DRAVEVIO.Robotics.Paint.XML.XmlDocument();

            // Comment
            XmlComment c;
            c = doc.CreateComment("WARNING: Do not edit this XML file manually ! \n Users and Groups will loose access if you change something.");
            doc.AppendChild(c);

            ////////////////////////////////////
            // UAS
            XmlNode uas;
            uas = doc.SetNode("/UAS", "");

            doc.SetAttribute(uas, "Enabled", this.UASEnabled.ToString());
            doc.SetAttribute(uas, "AutoLogout", this.AutoLogout.ToString());
            doc.SetAttribute(uas, "AutoLogoutTime", this.AutoLogoutTime.ToString());
            doc.SetAttribute(uas, "Hash", ComputeHash(this.UASEnabled.ToString()));

            ////////////////////////////////////
            // Administrator
            XmlNode adm;
            if (_adminUser != null)
            {
                adm = doc.SetNode("/UAS/Administrator", "");
                doc.SetAttribute(adm, "Password", _adminUser.GetEncryptedPassword());
                doc.SetAttribute(adm, "Description", _adminUser.Description);
                doc.SetAttribute(adm, "Language", _adminUser.Language);
                doc.SetAttribute(adm, "Bitmap", _adminUser.BitmapPath);
            }
            ////////////////////////////////////
            // RobotUsers
            XmlNode robotUserNode;
            foreach (RobotUser robotUser in this._robotUsers)
            {
                robotUserNode = doc.SetNode("/UAS/RobotUsers/RobotUser[" + this._robotUsers.IndexOf(robotUser).ToString() + "]", "");
                doc.SetAttribute(robotUserNode, "SystemId", robotUser.SystemId);
                doc.SetAttribute(robotUserNode, "IpAddress", robotUser.IpAddress);
                doc.SetAttribute(robotUserNode, "User", robotUser.User);
                doc.SetAttribute(robotUserNode, "Password", robotUser.GetEncryptedPassword());
            }

            ////////////////////////////////////
            // Users
            XmlNode userNode;
            string user_index;
            foreach (User usr in this.Users)
            {
                user_index = "[" + this.Users.IndexOf(usr).ToString() + "]";
                userNode = doc.SetNode("/UAS/Users/User" + user_index, "");
                doc.SetAttribute(userNode, "Name", usr.Name);
                doc.SetAttribute(userNode, "Language", usr.Language);
                doc.SetAttribute(userNode, "Password", usr.GetEncryptedPassword());
                doc.SetAttribute(userNode, "Description", usr.Description);
                doc.SetAttribute(userNode, "Bitmap", usr.BitmapPath);
                doc.SetAttribute(userNode, "Locked", usr.Locked.ToString());
                doc.SetAttribute(userNode, "Hash", usr.Hash);

                foreach (Group grp in usr.Groups)
                {
                    userNode = doc.SetNode("/UAS/Users/User" + user_index + "/MemberOf/Group[" + usr.Groups.IndexOf(grp).ToString() + "]", "");
                    doc.SetAttribute(userNode, "Name", grp.Name);
                }

                foreach (Access acc in usr.Access)
                {
                    userNode = doc.SetNode("/UAS/Users/User" + user_index + "/UserAccess/Access[" + usr.Access.IndexOf(acc).ToString() + "]", "");
                    doc.SetAttribute(userNode, "Product", acc.Function.Product.Name);
                    doc.SetAttribute(userNode, "Function", acc.Function.Name);
                    doc.SetAttribute(userNode, "AccessLevel", acc.AccessLevel.ToString());
				}
	        }

            ////////////////////////////////////
            // Groups
            XmlNode grpNode;
            string grp_index;
            foreach (Group grp in this.Groups)
            {
                grp_index = "[" + this.Groups.IndexOf(grp).ToString() + "]";
                grpNode = doc.SetNode("/UAS/Groups/Group" + grp_index, "");
                doc.SetAttribute(grpNode, "Name", grp.Name);
                doc.SetAttribute(grpNode, "Description", grp.Description);
                doc.SetAttribute(grpNode, "Locked", grp.Locked.ToString());
                doc.SetAttribute(grpNode, "Hash", grp.Hash);

                foreach (Access acc in grp.Access)
                {
                    grpNode = doc.SetNode("/UAS/Groups/Group" + grp_index + "/GroupAccess/Access[" + grp.Access.IndexOf(acc).ToString() + "]", "");
                    doc.SetAttribute(grpNode, "Product", acc.Function.Product.Name);
                    doc.SetAttribute(grpNode, "Function", acc.Function.Name);
                    doc.SetAttribute(grpNode, "AccessLevel", acc.AccessLevel.ToString());
                }
            }


            ////////////////////////////////////
            String xmlFile = System.Reflection.Assembly.GetExecutingAssembly().ManifestModule.FullyQualifiedName;
            xmlFile = System.IO.Path.GetDirectoryName(xmlFile) + "\\UAS.xml";

            if (Users.Count > 0 || Groups.Count > 0 || _adminUser != null)
            {
                doc.Save(xmlFile);
            }
            else
            {
                // should not be any UAS.xml file
                if (File.Exists(xmlFile) == true)
                {
                    File.Delete(xmlFile);
                }
            }
        }

        // translation
		public delegate void UASTranslate();
    }	
}
