/*
 * Represents one user screen stored as an XML file. The constructor either asks the parent Project
 * for a new unique name and file name, or loads the given file and reads the view name from it. A
 * BasicHostLoader, built lazily on first access, backs the access category and flushing. Save
 * flushes that loader, writes the document and clears the loader's save-needed flag. Delete and
 * ExportView act on the file directly.
 */
using System.IO;
using System.Windows.Forms;
using DRAVEVIO.Robotics.Paint.XML;
using System;
using System.Xml;
using DRAVEVIO.Robotics.Paint.RobView.Plugin.UserScreens.Host;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI;
using XmlDocument = DRAVEVIO.Robotics.Paint.XML.XmlDocument;

namespace DRAVEVIO.Robotics.Paint.RobView.Plugin.UserScreens
{
	/// <summary>
	/// Nine access levels, which View only passes through to its BasicHostLoader.
	/// </summary>
	public enum AccessCategory
	{
		Category_1,
		Category_2,
		Category_3,
		Category_4,
		Category_5,
		Category_6,
		Category_7,
		Category_8,
		Category_9
	}

	internal class View
	{
		#region Private Member Variables
		private Project _parentProject;
		private BasicHostLoader _basicHostLoader;
		private XmlDocument _xmlDoc;
		private string _viewName;
		private string _fileName;
		private SaveNeededCallback _saveNeededCallback;
		private bool _loaded;
		private AccessCategory _viewAccessCategory;
		#endregion Private Member Variables

		#region Internal Constructors
		/// <summary>
		/// A null filename creates a new view, and any other value loads an existing one. Errors
		/// are logged, never thrown, so a View can end up with a null name.
		/// </summary>
		internal View(Project parent, string filename, SaveNeededCallback saveNeededCallback)
		{
			try
			{
				this._parentProject = parent;

				this._xmlDoc = new XmlDocument();
				this._saveNeededCallback = saveNeededCallback;

				if (filename == null) // if creating new user view
				{
					this._viewName = parent.GetUniqueViewName();
					this._fileName = parent.GetUniqueFileName();
				}
				else // if loading existing user view
				{
					// A missing file is not treated as an error: nothing is loaded and the view
					// name stays null.
					this._fileName = UserScreens.MakeAbsolutePath(filename);
					if (File.Exists(this._fileName))
					{
						try
						{
							_xmlDoc.Load(this._fileName);

							// parse the file for viewName
							XmlNode linesNode = _xmlDoc.SelectSingleNode("/UserScreens/Screen");
							// Takes the first child of /UserScreens/Screen that has a Name
							// attribute. If the Screen node is absent, the null reference throws
							// here and is logged below as a syntax warning.
							foreach (XmlNode screenNode in linesNode.ChildNodes)
							{
								XmlAttribute nameAttribute = screenNode.Attributes["Name"];
								if (nameAttribute != null)
								{
									this._viewName = nameAttribute.Value;
									break;
								}
							}
						}
						catch (Exception e)
						{
							Logger.Internal.LogWarningMessage("UserScreens", "There was an XML syntax error while loading view file - {0}\nThe name of the view has to be changed/fixed before this view can be loaded.", _fileName);
							Logger.Internal.LogException(e);
						}
					}
				}
			}
			catch (Exception ex)
			{
				Logger.Internal.LogException(ex);
			}
		}
		#endregion Internal Constructors

		#region Internal Properties
		public AccessCategory ViewAccessCategory
		{
			get
			{
				// Both reading and setting create the BasicHostLoader if it does not exist yet.
				return BasicHostLoader.ViewAccessCategory;
			}
			set
			{
				BasicHostLoader.ViewAccessCategory = value;
			}
		}
		internal BasicHostLoader BasicHostLoader
		{
			get
			{
				// Built on first use from the current file name and the shared property filter.
				// Assigning null makes the next read build a new loader.
				if (this._basicHostLoader == null)
					this._basicHostLoader = new BasicHostLoader(this, this._fileName, UserScreens.m_lstPropertyAttributesFilter, this._saveNeededCallback);
				return this._basicHostLoader;
			}
			set
			{
				this._basicHostLoader = value;
			}
		}

		internal XmlDocument XmlDoc
		{
			get
			{
				return this._xmlDoc;
			}
			set
			{
				this._xmlDoc = value;
			}
		}

		internal bool Loaded
		{
			get
			{
				return this._loaded;
			}
			set
			{
				this._loaded = value;
			}
		}

		internal string ViewName
		{
			get
			{
				return this._viewName;
			}
			set
			{
				this._viewName = value;
			}
		}

		internal string FileName
		{
			get
			{
				return this._fileName;
			}
			set
			{
				this._fileName = value;
			}
		}
		#endregion Internal Properties

		#region Internal Methods
		internal void Flush()
		{
			if (BasicHostLoader != null)
				BasicHostLoader.Flush();
		}

		internal void Save()
		{
			// Going through the Flush property access guarantees that _basicHostLoader exists
			// before its flag is cleared below.
			this.Flush();
			_xmlDoc.Save(this._fileName);
			this._basicHostLoader.SaveNeeded = false;
		}

		internal void Delete()
		{
			// A missing file is skipped quietly, and the View object itself is unchanged.
			if (File.Exists(this._fileName))
				File.Delete(this._fileName);
		}

		internal void ExportView()
		{
			string pathName = UserScreens.ShowDialog(UserScreens.DialogType.BrowseFolder);

			// If the dialog returns a null folder, nothing is exported. Otherwise the file is
			// copied under its own name, overwriting any file already there.
			if (pathName != null)
			{
				string fileName = Path.Combine(pathName, Path.GetFileName(this._fileName));
				File.Copy(this._fileName, fileName, true);
			}
		}
		#endregion Internal Methods
	}
}
