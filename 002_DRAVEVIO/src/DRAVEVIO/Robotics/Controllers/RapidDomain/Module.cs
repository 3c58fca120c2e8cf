namespace DRAVEVIO.Robotics.Controllers.RapidDomain
{
    using System;
	using System.IO;
	using DRAVEVIO.Robotics.Controllers.Properties;
	using DRAVEVIO.Robotics.Controllers.FileSystemDomain;
	using DRAVEVIO.Robotics.Controllers.Internal;

	/// <summary>
	/// Represents a RAPID module.
	/// </summary>
	public sealed class Module : SDKControllerBoundBase, IRapidSymbol, INamedObject
	{
		internal Module(Controller controller, RapidModuleInternal module)
			: base(controller, module.Name)
		{
			_module = module;
		}

        /// <summary>
        /// Gets the attributes of this module.
        /// </summary>
        public ModuleAttributes Attributes
        {
            get
            {
                // Each controller access runs inside CurrentContext, which is disposed when the
                // access ends.
                using (CurrentContext)
                {
                    return _module.Attributes;
                }
            }
        }

		/// <summary>
		/// Gets a value indicating whether this module is encoded.
		/// </summary>
		public bool IsEncoded
		{
			// Attributes is read again from the controller on every flag property.
			get { return (Attributes & ModuleAttributes.Encoded) == ModuleAttributes.Encoded; }
		}

		/// <summary>
		/// Gets a value indicating whether this module cannot be shown on the FlexPendant.
		/// </summary>
		public bool IsNoView
		{
			get { return (Attributes & ModuleAttributes.NoView) == ModuleAttributes.NoView; }
		}

		/// <summary>
		/// Gets a value indicating whether this module is not stepped into.
		/// </summary>
		public bool IsNoStepIn
		{
			get { return (Attributes & ModuleAttributes.NoStepIn) == ModuleAttributes.NoStepIn; }
		}

		/// <summary>
		/// Gets a value indicating whether this module cannot be modified.
		/// </summary>
		public bool IsViewOnly
		{
			get { return (Attributes &  ModuleAttributes.ViewOnly) == ModuleAttributes.ViewOnly; }
		}

		/// <summary>
		/// Gets a value indicating whether this module cannot be viewed or modified.
		/// </summary>
		public bool IsReadOnly
		{
			get { return (Attributes & ModuleAttributes.ReadOnly) == ModuleAttributes.ReadOnly; }
		}

		/// <summary>
		/// Gets a value indicating whether this module is a system module.
		/// </summary>
		public bool IsSystem
		{
			get { return (Attributes & ModuleAttributes.System) == ModuleAttributes.System; }
		}

		/// <summary>
		/// Gets a value indicating the type of symbol.
		/// </summary>
		public SymbolTypes Type
		{
			get { return SymbolTypes.Module; }
		}

		/// <summary>
		/// Deletes a RAPID module from the controller.
		/// </summary>
		public void Delete()
		{
			using (CurrentContext)
			{               
                    _module.Delete();
			}
		}

		/// <summary>
		/// Gets some RAPID data from the controller.
		/// </summary>
		/// <param name="rapidData">Path to the RAPID data as defined by Task, Module, and Data.</param>
		/// <returns>RapidData. The given RAPID data.</returns>
		public RapidData GetRapidData(params string[] rapidData)
		{
			// Prefixes the task and module names, so callers pass only the data path inside this
			// module.
			string[] arsData = new string[rapidData.Length + 2];
			arsData[0] = _module.Task.Name;
			arsData[1] = this.Name;
			Array.Copy(rapidData, 0, arsData, 2, rapidData.Length);
		
			using (CurrentContext)
			{
				RapidSymbol symbol = InternalController.Rapid.GetSymbol(arsData, SymbolTypes.Data);
				return new RapidData(this.Controller, symbol);
			}
		}

        /// <summary>
        /// Gets some RAPID data from the controller.
        /// </summary>
        /// <param name="symbol">If the specified symbol is not RAPID data, an ArgumentException exception gets thrown.</param>
        /// <returns>RapidData. The given RAPID data.</returns>
        public RapidData GetRapidData(RapidSymbol symbol)
        {
            if (RapidSymbol.IsData(symbol))
            {
                using (CurrentContext)
                {
                    return new RapidData(this.Controller, symbol);
                }
            }
            else
            {
                throw new ArgumentException(Resources.CanOnlyGetDataForData, nameof(symbol));
            }
        }

		/// <summary>
		/// Gets all the RAPID routines included in this module.
		/// </summary>
		/// <returns>Routine array. All RAPID routines included in this module.</returns>
		public Routine[] GetRoutines()
		{
			using (CurrentContext)
			{
				RapidRoutineInternal[] routines = _module.GetRoutines();
				return this.CreateRoutines(routines);
			}
		}

		/// <summary>
		/// Gets the RAPID routine with the specified name.
		/// </summary>
		/// <param name="name">Name of the routine to return.</param>
		/// <returns>Routine. The routine with the specified name.</returns>
		public Routine GetRoutine(string name)
		{
			Argument.CheckString(name, "name", "BadRoutineName");
			foreach (Routine routine in GetRoutines())
			{
				// The comparison is exact and case-sensitive. Every call fetches all routines
				// again, and the method returns null when none match.
				if (routine.Name == name)
				{
					return routine;
				}
			}
			return null;
		}
		/// <summary>
		/// Saves the RAPID module to a file.
		/// </summary>
		/// <param name="filePath">Path and filename of the file to which the module is saved.</param>
        /// <returns>Nothing</returns>
		public void SaveToFile(string filePath)
		{
			Argument.CheckString(filePath, "filePath", "BadSaveModulePath");
			// The path is converted to controller form before the call.
			filePath = FileSystemPath.EnsureCtrlPathFormat(filePath);
			using (CurrentContext)
			{
				// The extension depends on the system flag and on the controller's Unicode
				// support: .sysx/.sys or .modx/.mod.
				string extension = IsSystem ? (InternalController.HasUnicodeSupport? 
                     ".sysx" : ".sys"):
                     (InternalController.HasUnicodeSupport? ".modx": ".mod");
				_module.Save(filePath, extension);
			}
		}

		
		#region Symbol search
		// SearchRapidSymbol - Module
		/// <summary>
		/// Allows you to search for controller RAPID symbols according to the defined search properties.
		/// </summary>
		/// <param name="searchProperties">Fields to include in the search.</param>
		/// <param name="dataType">Name of the data type to search for.</param>
		/// <param name="searchExpression">Regular expression pattern to look for in data names and values.</param>
		/// <returns>RapidSymbol array. Existing RapidSymbol objects that match the search terms.</returns>
		public RapidSymbol[] SearchRapidSymbol(RapidSymbolSearchProperties searchProperties, string dataType, string searchExpression)
		{
			Argument.CheckString(dataType, "dataType", ArgumentStringChecks.Null);
			Argument.CheckString(searchExpression, "searchExpression", ArgumentStringChecks.Null);
			using (CurrentContext)
			{
				return InternalController.Rapid.SearchSymbols(_module, searchProperties, dataType, searchExpression);
			}
		}

        /// <summary>
        /// Allows you to search for controller RAPID symbols according to the defined search properties.
        /// </summary>
        /// <param name="searchProperties">Fields to include in the search.</param>
        /// <param name="searchExpression">Regular expression pattern to look for in data names and values.</param>
        /// <returns>RapidSymbol array. Existing RapidSymbol objects that match the search terms.</returns>
        public RapidSymbol[] SearchRapidSymbol(RapidSymbolSearchProperties searchProperties, string searchExpression)
        {
            // An empty data type and an empty expression are passed on as they are to the
            // controller search.
            return this.SearchRapidSymbol(searchProperties, String.Empty, searchExpression);
        }

        /// <summary>
        /// Allows you to search for controller RAPID symbols according to the defined search properties.
        /// </summary>
        /// <param name="searchProperties">Fields to include in the search.</param>
        /// <param name="type">RAPID data type that should be searched for.</param>
        /// <param name="searchExpression">Regular expression pattern to look for in data names and values.</param>
        /// <returns>RapidSymbol array. Existing RapidSymbol objects that match the search terms.</returns>
        public RapidSymbol[] SearchRapidSymbol(RapidSymbolSearchProperties searchProperties, RapidDataType type, string searchExpression)
        {
            return this.SearchRapidSymbol(searchProperties, type.Name, searchExpression);
        }

        /// <summary>
        /// Allows you to search for controller RAPID symbols according to the defined search properties.
        /// </summary>
        /// <param name="searchProperties">Fields to include in the search.</param>
        /// <param name="type">RAPID data type that should be searched for.</param>
        /// <returns>RapidSymbol array. Existing RapidSymbol objects that match the search terms.</returns>
        public RapidSymbol[] SearchRapidSymbol(RapidSymbolSearchProperties searchProperties, RapidDataType type)
        {
            return this.SearchRapidSymbol(searchProperties, type, String.Empty);
        }

        /// <summary>
        /// Allows you to search for controller RAPID symbols according to the defined search properties.
        /// </summary>
        /// <param name="searchProperties">Fields to include in the search.</param>
        /// <returns>RapidSymbol array. Existing RapidSymbol objects that match the search terms.</returns>
        public RapidSymbol[] SearchRapidSymbol(RapidSymbolSearchProperties searchProperties)
        {
            return this.SearchRapidSymbol(searchProperties, String.Empty, String.Empty);
        }
        #endregion Symbol search

        private Routine[] CreateRoutines(RapidRoutineInternal []routines)
		{
			Routine[] arsRoutines = new Routine[routines.Length];
			for (int i = 0; i < arsRoutines.Length; i++)
			{
				arsRoutines[i] = new Routine(this.Controller, routines[i]);
			}
			return arsRoutines;
		}

		#region Instance fields

		RapidModuleInternal _module;

		#endregion
	}
}
