using System;

namespace DRAVEVIO.Robotics.Controllers.RapidDomain
{
    /// <summary>
    /// Represents a routine in a rapid task
    /// </summary>
    public sealed class Routine : SDKControllerBoundBase, IRapidSymbol, INamedObject
    {
        #region fields
        private DRAVEVIO.Robotics.Controllers.Internal.RapidRoutineInternal _routine;
        #endregion
        #region Constructors
        internal Routine(Controller controller, DRAVEVIO.Robotics.Controllers.Internal.RapidRoutineInternal routine)
            : base(controller, routine.Name)
        {
            _routine = routine;
        }
        #endregion

        #region IRapidSymbol Members

        /// <summary>
        /// Gets a String indicating the type of rapid object. This will be rapid type for this symbol which is <see cref="SymbolTypes.Routine"/>. 
        /// </summary>
        public SymbolTypes Type
        {
            get { return SymbolTypes.Routine; }
        }
        #endregion

        #region Methods
        /// <summary>
        /// Gets a <see cref="RapidData"/> object representing this <see cref="RapidData"/>.
        /// </summary>
        /// <param name="rapidData">
        /// The string-array containing strings which represents rapid data names i.e. record/array names
        /// for the intended data.
        /// </param>
        /// <returns>
        /// A <see cref="RapidData"/> representing the data.
        /// </returns>
        public RapidData GetRapidData(params string[] rapidData)
        {
            // The data URL is the task, module and routine names followed by the caller's record
            // or array names. This pins the lookup to symbols declared in this routine.
            string[] urlParts = new string[rapidData.Length + 3];
            urlParts[0] = _routine.Task.Name;
            urlParts[1] = _routine.Module.Name;
            urlParts[2] = _routine.Name;
            Array.Copy(rapidData, 0, urlParts, 3, rapidData.Length);

            using (CurrentContext)
            {
                // Looks up a symbol of data type, then wraps it without checking the result.
                RapidSymbol rs = InternalController.Rapid.GetSymbol(urlParts, SymbolTypes.Data);
                return new RapidData(_controller, rs);
            }
        }
        /// <summary>
        /// Searches a RAPID routine for all RAPID symbols that articles to the <paramref name="dataType"/>
        /// and <paramref name="searchExpression"/> input.
        /// Passing null or empty string as argument for <paramref name="dataType"/> or <paramref name="searchExpression"/>
        /// will result in an ArgumentException.
        /// </summary>
        /// <param name="searchProperties">
        /// Defines the search. E.g. If block symbols should be considered: 
        /// <see cref="RapidSymbolSearchProperties.SearchMethod"/>.
        /// </param>
        /// <param name="dataType">
        /// The type name of the symbol.
        /// </param>
        /// <param name="searchExpression">
        /// Search expression.
        /// By setting search expression to &quot;Var.*&quot; all rapid symbol named Var on any level in this
        /// block will be found. Letters like ? and # can be used in the searchExpression.
        /// ? char matches any character. # char matches any digit (0-9).
        /// </param>
        /// <returns>The <see cref="RapidSymbol"/> that articles to the search criteria</returns>
        /// <example>
        /// Generated from examples file 'RabRoutineDataSearch.cs'
        /// <code language="CS">
        ///  using System;
        ///  using System.Collections.Generic;
        ///  using System.Linq;
        ///  using System.Text;
        ///  using DRAVEVIO.Robotics.Controllers;
        ///  using DRAVEVIO.Robotics.Controllers.RapidDomain;
        /// 
        ///  public partial class RabRoutineDataSearch
        ///  {
        ///
        /// 	public void Example(Controller controller)
        /// 	{
        /// 		//get the task named T_ROB1
        /// 		using (Task tRob1 = controller.Rapid.GetTask("T_ROB1"))
        /// 		{
        /// 			//get routine rWorkObject in module WorkObject
        /// 			Routine rWorkObject = tRob1.GetRapidData().GetModule("WorkObject").GetRoutine("rWorkObject");
        /// 	
        /// 			// search criteria type num
        /// 			String dataType = "num";
        /// 
        /// 			//search criteria search expression matches all rapid symbols containig the string Fram on any level
        /// 			String searchExpression = "*Fram*";
        /// 
        /// 			// Properties to be used for search
        /// 			RapidSymbolSearchProperties searchProperties = RapidSymbolSearchProperties.CreateDefaultForData(false);
        /// 	
        /// 			//Search the symbol blocks for matching symbols
        /// 			RapidSymbol[] rapidSymbols = rWorkObject.SearchRapidSymbol(searchProperties, dataType, searchExpression);
        /// 	
        /// 			if ( rapidSymbols != null )
        /// 			{	
        /// 				//write name and url for all symbols found.
        /// 				foreach ( RapidSymbol symbol in rapidSymbols)
        /// 				{
        /// 					Console.WriteLine(" Name:  " + symbol.Name);
        /// 					Console.WriteLine(" Url:   " + symbol.Url);
        /// 				}
        /// 		
        /// 				//Convert RapidSymbol to RapidData
        /// 				Console.WriteLine(" Create RapidData \n");
        /// 		
        /// 				//Get next match
        /// 				RapidSymbol rapidSymbol = rapidSymbols[0];
        /// 		
        /// 				//Assuming the rapidSymbol is a rapid data
        /// 				if (RapidSymbol.IsData(rapidSymbol) )
        /// 				{
        /// 					//create RapidData object
        /// 					RapidData rapidData = new RapidData(controller, rapidSymbol);
        /// 					//read and write value				
        /// 		}
        /// }
        ///  }
        /// 	}
        ///  }
        /// </code>
        /// </example>
        public RapidSymbol[] SearchRapidSymbol(RapidSymbolSearchProperties searchProperties, string dataType,
                                               string searchExpression)
        {
            // Only null is checked. Despite the summary, an empty dataType or searchExpression
            // reaches the controller search unchanged.
            Argument.CheckString(dataType, "dataType", ArgumentStringChecks.Null);
            Argument.CheckString(searchExpression, "searchExpression",
                                                        ArgumentStringChecks.Null);
            using (CurrentContext)
            {
                // The search is scoped to this routine, and searchProperties is passed through as
                // given.
                return InternalController.Rapid.SearchSymbols(_routine, searchProperties, dataType, searchExpression);
            }
        }

        #endregion
    }
}
