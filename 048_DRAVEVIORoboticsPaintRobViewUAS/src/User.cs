using System;
using System.Collections.Generic;
using System.Text;
using System.IO;
using System.Security.Cryptography;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.UAS;

using DRAVEVIO.Robotics.Paint.RobView.PluginAPI;

namespace DRAVEVIO.Robotics.Paint.RobView.UAS
{
	/// <summary>
	/// The integrity hash covers the name, lock flag, group names and access entries; password,
	/// language, description, bitmap path and remote user are left out of it.
	/// </summary>
	public class User: IUser
	{
		private AccessList mAccessList = new AccessList();
		private GroupList mGroupList = new GroupList();

		private const string m_InitVector = "INIT_VECTOR_HERE";
		
		private const string m_Salt = "SALT_PLACEHOLDER";
		
		private const string m_PassPhrase = "PASSPHRASE_PLACEHOLDER";
		
		private const int m_KeySize = 192;
		
		private const int m_Iterations = 2;

		//Fields
		string _name;
		string _password;
		string _language;
		string _description;
		string _hash; 
		string _bitmapPath;
		string _remoteUser;
		bool m_bLocked;

		public User(string userName, string password, string language, string description)
		{
			_name = userName;
			_password = password;
			_language = language;
			_description = description;
			// The lists are still empty here, so the first hash covers only the name and the
			// unlocked flag.
			HashUser();
		}
		public string RemoteUser
		{
			get
			{
				return _remoteUser;
			}
			set
			{
				_remoteUser = value;
			}
		}
		public string Name
		{
			get
			{
				return _name;
			}
			set
			{
				_name = value;
				//
				// Update access list because the user name has changed
				//
				foreach (Access access in mAccessList)
				{
					// Owner names are rewritten before rehashing because HashUser folds each
					// OwnerName into the hash.
					access.OwnerName = _name;
				}
				// hash user to check for integrity
				HashUser();
			}
		}
		internal void SetEncryptedPassword(string encryptedPassword)
		{
			// A failed decryption stores null, after which CheckPassword rejects every input.
			_password = DecryptPassword(encryptedPassword);
		}
		internal string GetEncryptedPassword()
		{
			return EncryptPassword(_password);
		}
		public string Password
		{
			get
			{
				return _password;
			}
			set
			{
				// The password is not part of the hash, so no rehash is needed.
				_password = value;
			}
		}
		public string Language
		{
			get
			{
				return _language;
			}
			set
			{
				_language = value;
			}
		}

		public string Description
		{
			get
			{
				return _description;
			}
			set
			{
				_description = value;
			}
		}
		public string Hash
		{
			get
			{
				return _hash;
			}
		}
		public bool Locked
		{
			get
			{
				return m_bLocked;
			}
			set
			{
				m_bLocked = value;
				// hash user to check for integrity
				HashUser();
			}
		}
		public string BitmapPath
		{
			get
			{
				return _bitmapPath;
			}
			set
			{
				_bitmapPath = value;
			}
		}

		public AccessList Access
		{
			get
			{
				return mAccessList;
			}
		}

		public GroupList Groups
		{
			get
			{
				return mGroupList;
			}
		}

		public override string ToString()
		{
			return Name;
		}

		/// <summary>
		/// Decrypts a user password string with the Rijndael algorithm.
		/// </summary>
		/// <param name="cryptedPassword">Encrypted password.</param>
		/// <returns>The decrypted password.</returns>
		internal static string DecryptPassword(string cryptedPassword)
		{
			try
			{
				byte[] InitVectorBytes;
				byte[] SaltValueBytes;
				byte[] CipherTextBytes;
				byte[] PasswordBytes;
				string PlainText;
				int MaxLength;
				int DecryptedByteCount;

				InitVectorBytes = Encoding.ASCII.GetBytes(m_InitVector);
				SaltValueBytes = Encoding.ASCII.GetBytes(m_Salt);
				// Null or non-Base64 input throws here and ends in the null return.
				CipherTextBytes = Convert.FromBase64String(cryptedPassword);

				// Passphrase, salt, hash name and iteration count must match EncryptPassword
				// exactly, or the derived key differs and decryption fails.
				PasswordDeriveBytes password = new PasswordDeriveBytes(m_PassPhrase, SaltValueBytes, "SHA1", m_Iterations);

				// 192 / 8 = 24 key bytes. The IV bytes must equal the block size (16 bytes by
				// default), or CreateDecryptor throws.
				byte[] KeyBytes = password.GetBytes(m_KeySize / 8);

				RijndaelManaged SymmetricKey = new RijndaelManaged();
				SymmetricKey.Mode = CipherMode.CBC;

				ICryptoTransform Decryptor = SymmetricKey.CreateDecryptor(KeyBytes, InitVectorBytes);

				MemoryStream MemStream = new MemoryStream(CipherTextBytes);
				CryptoStream CryptoStream = new CryptoStream(MemStream, Decryptor, CryptoStreamMode.Read);

				// With block padding the plaintext is never longer than the ciphertext, so this
				// buffer is large enough.
				MaxLength = CipherTextBytes.Length;

				PasswordBytes = new byte[MaxLength];

				DecryptedByteCount = CryptoStream.Read(PasswordBytes, 0, PasswordBytes.Length);

				MemStream.Close();

				CryptoStream.Close();

				// Only the bytes actually read are decoded, which leaves out the unused buffer
				// tail.
				PlainText = Encoding.UTF8.GetString(PasswordBytes, 0, DecryptedByteCount);

				return PlainText;
			}
			catch (Exception ex)
			{
				Logger.Internal.LogException(ex);
				return null;
			}
		}

		/// <summary>
		/// Encrypts a user password string with the Rijndael algorithm.
		/// </summary>
		/// <param name="password">Password.</param>
		/// <returns>The encrypted password.</returns>
		internal static string EncryptPassword(string password)
		{
			try
			{
				byte[] InitVectorBytes;
				byte[] SaltValueBytes;
				byte[] ClearTextBytes;
				string CipherText;

				InitVectorBytes = Encoding.ASCII.GetBytes(m_InitVector);
				SaltValueBytes = Encoding.ASCII.GetBytes(m_Salt);

				// A null password throws here and yields the empty-string return.
				ClearTextBytes = Encoding.UTF8.GetBytes(password);

				PasswordDeriveBytes passwordEncoder = new PasswordDeriveBytes(m_PassPhrase, SaltValueBytes, "SHA1", m_Iterations);

				byte[] KeyBytes = passwordEncoder.GetBytes(m_KeySize / 8);

				RijndaelManaged SymmetricKey = new RijndaelManaged();
				SymmetricKey.Mode = CipherMode.CBC;

				ICryptoTransform Encryptor = SymmetricKey.CreateEncryptor(KeyBytes, InitVectorBytes);

				MemoryStream MemStream = new MemoryStream();

				CryptoStream CryptoStream = new CryptoStream(MemStream, Encryptor, CryptoStreamMode.Write);

				CryptoStream.Write(ClearTextBytes, 0, ClearTextBytes.Length);

				// This writes the padded last block; without it ToArray would miss the final
				// bytes.
				CryptoStream.FlushFinalBlock();

				byte[] CipherTextBytes = MemStream.ToArray();

				MemStream.Close();

				CryptoStream.Close();

				CipherText = Convert.ToBase64String(CipherTextBytes);

				return CipherText;
			}
			catch (Exception ex)
			{
				Logger.Internal.LogException(ex);
				return "";
			}
		}
		private string HashUser()
		{
			// Order matters: the name, the lock flag, the group names in list order, then each
			// owner name and level.
			_hash = Name + Locked.ToString();
			foreach (Group group in mGroupList)
			{
				_hash = _hash + group.Name;
			}

			foreach (Access access in mAccessList)
			{
				_hash = _hash + access.OwnerName + access.AccessLevel.ToString();
			}

			_hash = UASBase.ComputeHash(_hash);

			return _hash;
		}
		public bool IsMemberOfGroup(Group group)
		{
			// Membership is matched by group name, not by reference.
			return !(mGroupList.FindGroupByName(group.Name) == null);
		}
		public void JoinGroup(Group group)
		{
			if (group == null)
				return;

			if (!IsMemberOfGroup(group))
			{
				//
				// Add User to the groups group list
				//
				mGroupList.Add(group);

				//
				// Make the user a member of the group
				//
				if (!group.IsMember(this))
				{
					group.AddGroupUser(this);
				}
				HashUser();
			}
		}
		public void LeaveGroup(Group group)
		{
			if (group == null)
				return;

			if (group.IsMember(this))
			{
				//
				// Remove User from the groups group list
				//
				mGroupList.Remove(group);

				//
				// Remove the user from the group
				//
				group.RemoveGroupUser(this);
			}
			else
			{
				//
				// Remove User from the groups group list
				//
				mGroupList.Remove(group);
			}
			// The hash is recomputed even when nothing was removed.
			HashUser();
		}
		public void SetAccess(Function func, AccessLevel access)
		{
			UASBase.SetAccess(mAccessList, func, access, Name);
			HashUser();
		}
		public void RemoveAccess(Function func)
		{
			UASBase.RemoveAccess(mAccessList, func, Name);
			HashUser();
		}

		/// <summary>
		/// Returns the highest access level to the function, either
		/// by individual user access or by group access.
		/// </summary>
		/// <param name="func"></param>
		/// <returns></returns>
		public AccessLevel GetAccessLevel(Function func)
		{
			//
			// If the user is Administrator his access level is remote admin
			//
			if (this == UASBase.AdminUser)
				return AccessLevel.FullAccess;

			// Get the users individual access rights
			AccessLevel userAccessLevel = AccessLevel.NoAccess;
			Access access = mAccessList.FindAccessByFunction(func);
			if (access != null)
			{
				userAccessLevel = access.AccessLevel;
				if (userAccessLevel >= AccessLevel.FullAccess)
					return userAccessLevel;
			}

			AccessLevel groupsAccessLevel = AccessLevel.NoAccess;
			// Get the users group access rights
			foreach (Group group in this.mGroupList)
			{
				AccessLevel groupTemp = group.GetAccessLevel(func);
				if (groupTemp > groupsAccessLevel)
				{
					groupsAccessLevel = groupTemp;
					//should not get higher than the max achievable and save the trouble
					if (groupsAccessLevel >= AccessLevel.FullAccess)
						return groupsAccessLevel;
				}
			}

			//If the user is not a member of any group, then only return the user's access level
			if (this.mGroupList.Count > 0 && groupsAccessLevel > userAccessLevel)
				return groupsAccessLevel;
			else
				return userAccessLevel;
		}


		public bool CheckPassword(string password)
		{
			// A null stored password never matches, not even a null input.
			return _password != null && _password == password;
		}

	}
}
