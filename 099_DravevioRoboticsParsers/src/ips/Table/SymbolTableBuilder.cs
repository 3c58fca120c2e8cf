/*
 * Walks an Ips parse tree as a listener and, for each device statement it meets, registers the
 * named device in a GlobalScope and checks how often each argument appears and whether devices it
 * refers to exist with the right type. Each handler follows the same path: count the -name
 * arguments, define a DeviceSymbol, then run the count helpers and, where an argument names
 * another device, CheckArgumentSymbol or CheckDevNamePath. No check throws; each problem,
 * including a ParserException from Define, is appended to one error list that GetErrors exposes.
 * References are resolved against the scope as it stands when a handler runs, so the order in
 * which handlers are called decides which devices are already visible.
 */
using Dravevio.Robotics.Parsers.ips.Table;
using Antlr4.Runtime.Misc;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace Dravevio.Robotics.Parsers.ips.Table
{
    /// <summary>
    /// Overrides only Enter callbacks, so every check runs when a statement's node is entered,
    /// before its children are visited; nothing is done on exit. A handler that is not overridden
    /// leaves its statement unchecked and undefined.
    /// </summary>
    public class SymbolTableBuilder : IpsParserBaseListener
    {
        /// <summary>
        /// Symbol table shared by every handler: each -name definition is added here and each
        /// device reference is looked up here, so a lookup only finds devices defined before it,
        /// either by an earlier handler or already present in a scope passed to the constructor.
        /// </summary>
        GlobalScope _scope;
        public GlobalScope Scope { get { return _scope; } }
        /// <summary>
        /// Accumulates every problem found during the walk, in the order the handlers hit them;
        /// nothing here clears it, so one builder reports the errors of every tree it has listened
        /// to.
        /// </summary>
        List<ErrorMessage> _errors = new List<ErrorMessage>();

        /// <summary>
        /// Uses the caller's GlobalScope as is, so devices already defined in it resolve for
        /// references here, and devices defined by this walk are added to that same object.
        /// </summary>
        public SymbolTableBuilder(GlobalScope scope)
        {
            _scope = scope;
        }

        /// <summary>
        /// Starts from a fresh GlobalScope of its own, so only devices defined during this
        /// builder's walk can be resolved.
        /// </summary>
        public SymbolTableBuilder()
        {
            _scope = new GlobalScope();
        }


        /// <summary>
        /// If more than 1 instance create error at contextArray[1].Start.
        /// Return true if exactly one.
        /// </summary>
        bool CheckArgumentArrayFor1MaxInstance(Antlr4.Runtime.ParserRuleContext[] contextArray, string argName, Antlr4.Runtime.IToken start)
        {
            // Zero copies fall through to return false as well, so a true result means exactly one
            // copy and callers may then index [0] safely. Example: three copies give one error
            // placed at the second copy's token and return false.
            if (contextArray.Length > 1)
                _errors.Add(ErrorMessageFactory.Create(string.Format("{0} argument can only be given once", argName), contextArray[1].Start));
            else if (contextArray.Length == 1)
                return true;
            return false;
        }
         /// <summary>
        /// If more than 1 instance create error at start.
        /// Otherwise return true.
        /// </summary>
        bool CheckArgumentArrayFor1MaxInstance(Antlr4.Runtime.Tree.ITerminalNode[] contextArray, string argName, Antlr4.Runtime.IToken start)
        {
            // Unlike the context overload, zero terminal nodes also return true, and a repeat is
            // reported at the supplied start token rather than at the second node, because a
            // terminal node has no Start property.
            if (contextArray.Length > 1)
                _errors.Add(ErrorMessageFactory.Create(string.Format("{0} argument can only be given once", argName), start));
            else 
                return true;
            return false;
        }
        /// <summary>
        /// If not 1 instances create error at parent.Start NOT if to many then at contextArray[1].Start
        /// If exact 1 instances, return true.
        /// </summary>
        bool CheckArgumentArrayFor1Instance(Antlr4.Runtime.ParserRuleContext[] contextArray, string argName, Antlr4.Runtime.IToken start)
        {
            // Example: no copy gives "-name argument is missing" at the statement start; three
            // copies give one "is given twice" error at the second copy, whatever the real count.
            // Only a true result makes indexing [0] safe in callers.
            if (contextArray.Length == 0)
                _errors.Add(ErrorMessageFactory.Create(string.Format("{0} argument is missing", argName), start));
            else if (contextArray.Length > 1)
                _errors.Add(ErrorMessageFactory.Create(string.Format("{0} argument is given twice", argName), contextArray[1].Start));
            else 
                return true;

            return false;

        }
        /// <summary>
        /// If not existant error at start
        /// if not the expected types error at start
        /// </summary>
        void CheckArgumentSymbol(string symbName, System.Collections.Generic.List<DeviceType> expectedTypes, Antlr4.Runtime.IToken start)
        {
            //Try get build type for error msg.
            var sb = new StringBuilder(); 
            // Builds the expected-type list for the messages by comma-joining the enum names; e.g.
            // {linearcurve, indextable} becomes "linearcurve,indextable". A comma is added before
            // every entry that is not equal to the first one.
            foreach (DeviceType type in expectedTypes)
            {
                if (expectedTypes.First() != type)
                    sb.Append(",");
                sb.Append(type.ToString());
            }


            // The 'as' cast yields null both when the name is not defined and when it resolves to
            // a symbol that is not a DeviceSymbol, so both cases get the same "Could not find
            // device" message.
            DeviceSymbol foundDevice = _scope.Resolve(symbName) as DeviceSymbol;
            // Only one error is added: a missing device skips the type check, and a found device
            // of an allowed type adds nothing.
            if (foundDevice == null)
                _errors.Add(ErrorMessageFactory.Create(
                    string.Format("Could not find device: {1}  of type {0} in this file", sb.ToString(), symbName),
                    start, 2)); //2 is got errorRelatedToPrev, since you could use a none defined device string
            else if (!expectedTypes.Contains(foundDevice.Devicetype))
                _errors.Add(ErrorMessageFactory.Create(
                    string.Format("{0} is define as {1} can not be used, expected {2}", symbName, foundDevice.Devicetype.ToString(), sb.ToString()),
                    start));
        }

        /// <summary>
        /// Checks a device reference written as one or more signalName parts. A single part must
        /// name a device already in the scope; with several parts the first part is read as a
        /// remote node prefix and only its number range is checked. The later parts are not looked
        /// at.
        /// </summary>
        void CheckDevNamePath(IpsParser.DevNamePathContext devNamePathContext, String argName)
        {
            // Only the first signalName's identifier is used in every branch below; this indexes
            // [0] without a length check, so the grammar must give at least one signalName.
            var path = devNamePathContext.signalName()[0].IDENT().GetText();

            // A bare name with no further parts is a local device and must resolve to a
            // DeviceSymbol; any other symbol kind or an unknown name gives the same error.
            if (devNamePathContext.signalName().Length == 1)
            {
                if (!(_scope.Resolve(path) is DeviceSymbol))
                    _errors.Add(ErrorMessageFactory.Create(
                        string.Format("Could not find device: {1}  used in arg {0} in this file", argName, path),
                        devNamePathContext.Start, 2)); //2 is got errorRelatedToPrev, since you could use a none defined device string
            }
            else if (path.StartsWith("MAC", StringComparison.OrdinalIgnoreCase))
            {
                // Strips the three-letter prefix, so "Mac12" leaves "12". The prefix test ignores
                // case, so "mac12" and "MAC12" are treated alike.
                var numString = path.Substring(3);
                int mac = -1;
                // int.TryParse accepts a leading sign and surrounding whitespace, so "Mac-1"
                // parses to -1 and then fails the range check, while "Mac" alone or "Mac1a" fails
                // to parse; both paths give the same message.
                if (int.TryParse(numString, out mac))
                {
                    // DeviceNet node numbers are accepted from 0 through 63; e.g. "Mac63" passes
                    // and "Mac64" is reported.
                    if (mac < 0 || mac>63)
                        _errors.Add(ErrorMessageFactory.Create(string.Format(
                            "Devices on other DeviceNet nodes must be on format 'Mac??' where ?? is a number from 0 to 63, but found {0}", path),
                            devNamePathContext.Start)); 
                }
                else
                    _errors.Add(ErrorMessageFactory.Create(string.Format(
                            "Devices on other DeviceNet nodes must be on format 'Mac??' where ?? is a number from 0 to 63, but found {0}", path),
                            devNamePathContext.Start)); 
            }
            else if (path.StartsWith("NODE", StringComparison.OrdinalIgnoreCase))
            {
                // Strips the four-letter prefix, so "Node7" leaves "7"; the prefix test ignores
                // case.
                var numString = path.Substring(4);
                int mac = -1;
                if (int.TryParse(numString, out mac))
                {
                    // LAN node numbers start at 1, not 0 as for the Mac prefix, so "Node0" is
                    // reported while "Node1" through "Node63" pass.
                    if (mac < 1 || mac > 63)
                        _errors.Add(ErrorMessageFactory.Create(string.Format(
                            "Devices on other LAN nodes must be on format 'Node??' where ?? is a number from 1 to 63, but found {0}", path),
                            devNamePathContext.Start));
                }
                else
                    _errors.Add(ErrorMessageFactory.Create(string.Format(
                            "Devices on other LAN nodes must be on format 'Node??' where ?? is a number from 1 to 63, but found {0}", path),
                            devNamePathContext.Start));
            }
        }

        /// <summary>
        /// Same checks as the DevNamePathContext overload, for the grammar's devNameSignal form;
        /// the two bodies must be changed together to keep the rules the same for both argument
        /// forms.
        /// </summary>
        void CheckDevNamePath(IpsParser.DevNameSignalContext devNameSignalContext, String argName)
        {
            // As in the other overload, only the first part's identifier is examined and a
            // multi-part path whose first part is neither a Mac nor a Node prefix passes without
            // any check.
            var path = devNameSignalContext.signalName()[0].IDENT().GetText();

            // A single part must resolve to a DeviceSymbol in the scope; otherwise the error is
            // added with the extra argument 2.
            if (devNameSignalContext.signalName().Length == 1)
            {
                if (!(_scope.Resolve(path) is DeviceSymbol))
                    _errors.Add(ErrorMessageFactory.Create(
                        string.Format("Could not find device: {1}  used in arg {0} in this file", argName, path),
                        devNameSignalContext.Start, 2)); //2 is got errorRelatedToPrev, since you could use a none defined device string
            }
            else if (path.StartsWith("MAC", StringComparison.OrdinalIgnoreCase))
            {
                // "Mac" prefix branch: the remainder after three characters must parse as an
                // integer in 0..63.
                var numString = path.Substring(3);
                int mac = -1;
                if (int.TryParse(numString, out mac))
                {
                    // Example: "MAC05" parses to 5 and passes; "MAC99" parses to 99 and is
                    // reported.
                    if (mac < 0 || mac > 63)
                        _errors.Add(ErrorMessageFactory.Create(string.Format(
                            "Devices on other DeviceNet nodes must be on format 'Mac??' where ?? is a number from 0 to 63, but found {0}", path),
                            devNameSignalContext.Start));
                }
                else
                    _errors.Add(ErrorMessageFactory.Create(string.Format(
                            "Devices on other DeviceNet nodes must be on format 'Mac??' where ?? is a number from 0 to 63, but found {0}", path),
                            devNameSignalContext.Start));
            }
            else if (path.StartsWith("NODE", StringComparison.OrdinalIgnoreCase))
            {
                // "Node" prefix branch: the remainder after four characters must parse as an
                // integer in 1..63.
                var numString = path.Substring(4);
                int mac = -1;
                if (int.TryParse(numString, out mac))
                {
                    // Example: "node12" passes; "Node0" and "Node64" are reported with the LAN
                    // message.
                    if (mac < 1 || mac > 63)
                        _errors.Add(ErrorMessageFactory.Create(string.Format(
                            "Devices on other LAN nodes must be on format 'Node??' where ?? is a number from 1 to 63, but found {0}", path),
                            devNameSignalContext.Start));
                }
                else
                    _errors.Add(ErrorMessageFactory.Create(string.Format(
                            "Devices on other LAN nodes must be on format 'Node??' where ?? is a number from 1 to 63, but found {0}", path),
                            devNameSignalContext.Start));
            }
        }

        /// <summary>
        /// Returns the list itself typed as IEnumerable, not a copy, so errors added by later
        /// handler calls show up through an enumerable obtained earlier.
        /// </summary>
        public System.Collections.Generic.IEnumerable<ErrorMessage> GetErrors()
        {
            return _errors;
        }

        #region signaldevices
        /// <summary>
        /// Runs for every signalName node, including those inside device references, so the
        /// grouping rules apply wherever a signal name is written.
        /// </summary>
        public override void EnterSignalName([NotNull] IpsParser.SignalNameContext context)
        {
            // Numeric literals after the identifier mark a grouping of digital signals; a plain
            // name with no literal skips both checks.
            if (context.NUMLITERAL().Length != 0)
            {
                // One error at most for the whole name, even if several literals contain a '.'.
                if (context.NUMLITERAL().Any(x => x.GetText().Contains("."))) _errors.Add(ErrorMessageFactory.Create(
            "Unexpected '.' in port assignment", context.Start));


                // Grouping is allowed only when the identifier begins with doport or diport,
                // ignoring case; because this is a prefix test, "DIport2" passes while "aoport" is
                // reported.
                var idText = context.IDENT().GetText();
                if (!(idText.StartsWith("doport", StringComparison.OrdinalIgnoreCase) 
                    || idText.StartsWith("diport", StringComparison.OrdinalIgnoreCase)))
                _errors.Add(ErrorMessageFactory.Create(string.Format(
                        "Found signal grouping on device:'{0}'.Grouping of digital signals is only allowed on doport and diport", idText),
                        context.Start));
                
            }
        }
        #region Correction
        /// <summary>
        /// Defines an iircoeff device when exactly one -name is given; -b0 must appear exactly
        /// once, while -b1, -b2, -a1 and -a2 may each appear at most once. Count checks still run
        /// when the name check fails, so one statement can add several errors.
        /// </summary>
        public override void EnterIircoeff([NotNull] IpsParser.IircoeffContext context)
        {
            var nameParams = context.nameParam();
            if (CheckArgumentArrayFor1Instance(nameParams, "-name", context.Start))
            {
                // Takes the identifier from the single devName, so the symbol key is the bare name
                // that later -use_coeff references are resolved by.
                DeviceSymbol deviceSymbol = new DeviceSymbol(context.nameParam().First().devName().IDENT().GetText(), DeviceType.iircoeff);
                try
                {
                    // A ParserException from Define becomes an error at the statement start
                    // instead of ending the walk.
                    _scope.Define(deviceSymbol);
                }
                catch (ParserException e)
                {
                    _errors.Add(ErrorMessageFactory.Create(e.Message, context.Start));
                }
            }

            var b0ParamContextArray = context.b0Param();
            CheckArgumentArrayFor1Instance(b0ParamContextArray, "-b0", context.Start);
            var b1ParamContextArray = context.b1Param();
            CheckArgumentArrayFor1MaxInstance(b1ParamContextArray, "-b1", context.Start);
            var b2ParamContextArray = context.b2Param();
            CheckArgumentArrayFor1MaxInstance(b2ParamContextArray, "-b2", context.Start);
            var a1ParamContextArray = context.a1Param();
            CheckArgumentArrayFor1MaxInstance(a1ParamContextArray, "-a1", context.Start);
            var a2ParamContextArray = context.a2Param();
            CheckArgumentArrayFor1MaxInstance(a2ParamContextArray, "-a2", context.Start);

        }

        /// <summary>
        /// Defines an iirFilter device and requires exactly one -use_coeff, which must name a
        /// device already defined with type iircoeff.
        /// </summary>
        public override void EnterIirFilter([NotNull] IpsParser.IirFilterContext context)
        {
            var nameParams = context.nameParam();

            if (CheckArgumentArrayFor1Instance(nameParams, "-name", context.Start))
            {
                DeviceSymbol deviceSymbol = new DeviceSymbol(context.nameParam().First().devName().IDENT().GetText(), DeviceType.iirFilter);
                try
                {
                    _scope.Define(deviceSymbol);
                }
                catch (ParserException e)
                {
                    _errors.Add(ErrorMessageFactory.Create(e.Message, context.Start));
                }
            }

            var useCoeffContextArray = context.use_coeff();
            if (CheckArgumentArrayFor1Instance(useCoeffContextArray, "-use_coeff", context.Start))
            {
                // Only the first part of the -use_coeff path is checked, and it is checked by type
                // through CheckArgumentSymbol rather than through CheckDevNamePath, so Mac and
                // Node prefixes get no range check here.
                var deviceName = context.use_coeff()[0].devNamePath().signalName()[0].IDENT().GetText();
                CheckArgumentSymbol(deviceName, new  System.Collections.Generic.List<DeviceType>() { DeviceType.iircoeff }, context.Start);
            }

        }

        /// <summary>
        /// Only the -name count is checked before defining the meanFilter device; no other argument
        /// of this statement is validated.
        /// </summary>
        public override void EnterMeanFilter([NotNull] IpsParser.MeanFilterContext context)
        {
            var nameParams = context.nameParam();

            if (CheckArgumentArrayFor1Instance(nameParams, "-name", context.Start))
            {
                DeviceSymbol deviceSymbol = new DeviceSymbol(context.nameParam().First().devName().IDENT().GetText(), DeviceType.meanFilter);
                try
                {
                    _scope.Define(deviceSymbol);
                }
                catch (ParserException e)
                {
                    _errors.Add(ErrorMessageFactory.Create(e.Message, context.Start));
                }
            }
        }

        /// <summary>
        /// Defines a linearcurve device, which sensors and actuators may later reference through
        /// -use_curve; -factor is required once and -offset is optional but may not repeat.
        /// </summary>
        public override void EnterLinearcurve([NotNull] IpsParser.LinearcurveContext context)
        {
            var nameParams = context.nameParam();

            if (CheckArgumentArrayFor1Instance(nameParams, "-name", context.Start))
            {
                DeviceSymbol deviceSymbol = new DeviceSymbol(context.nameParam().First().devName().IDENT().GetText(), DeviceType.linearcurve);
                try
                {
                    _scope.Define(deviceSymbol);
                }
                catch (ParserException e)
                {
                    _errors.Add(ErrorMessageFactory.Create(e.Message, context.Start));
                }
            }

            var offsetContextArray = context.offset();
            CheckArgumentArrayFor1MaxInstance(offsetContextArray, "-offset", context.Start);
            var factorContextArray = context.factor();
            CheckArgumentArrayFor1Instance(factorContextArray, "-factor", context.Start);
        }

        /// <summary>
        /// Defines a pulsemixer device. -use_compa is optional, while -use_compb, -use_compa_actual
        /// and -use_compb_actual must each appear exactly once; the referenced names are counted
        /// but not resolved.
        /// </summary>
        public override void EnterPulseMixer([NotNull] IpsParser.PulseMixerContext context)
        {
            var nameParams = context.nameParam();

            if (CheckArgumentArrayFor1Instance(nameParams, "-name", context.Start))
            {
                DeviceSymbol deviceSymbol = new DeviceSymbol(context.nameParam().First().devName().IDENT().GetText(), DeviceType.pulsemixer);
                try
                {
                    _scope.Define(deviceSymbol);
                }
                catch (ParserException e)
                {
                    _errors.Add(ErrorMessageFactory.Create(e.Message, context.Start));
                }
            }

            var compaContextArray = context.use_compa();
            CheckArgumentArrayFor1MaxInstance(compaContextArray, "-use_compa", context.Start);
            var compbContextArray = context.use_compb();
            CheckArgumentArrayFor1Instance(compbContextArray, "-use_compb", context.Start);
            var compaActualContextArray = context.use_compa_actual();
            CheckArgumentArrayFor1Instance(compaActualContextArray, "-use_compa_actual", context.Start);
            var compbActualContextArray = context.use_compb_actual();
            CheckArgumentArrayFor1Instance(compbActualContextArray, "-use_compb_actual", context.Start);
        }

        /// <summary>
        /// Defines an indextable device, the other type accepted by -use_curve; -use_file is
        /// required once and -default may appear at most once.
        /// </summary>
        public override void EnterIndextable([NotNull] IpsParser.IndextableContext context)
        {
            var nameParams = context.nameParam();

            if (CheckArgumentArrayFor1Instance(nameParams, "-name", context.Start))
            {
                DeviceSymbol deviceSymbol = new DeviceSymbol(context.nameParam().First().devName().IDENT().GetText(), DeviceType.indextable);
                try
                {
                    _scope.Define(deviceSymbol);
                }
                catch (ParserException e)
                {
                    _errors.Add(ErrorMessageFactory.Create(e.Message, context.Start));
                }
            }

            var useFileContextArray = context.useFileParam();
            CheckArgumentArrayFor1Instance(useFileContextArray, "-use_file", context.Start);
            var defaultContextArray = context.default_arg();
            CheckArgumentArrayFor1MaxInstance(defaultContextArray, "-default", context.Start);
        }

        #endregion
        #region IO
        /// <summary>
        /// Defines the strobedevice without counting -name: the symbol key is the whole text of the
        /// single nameParam node, unlike the other handlers, which take only the devName
        /// identifier.
        /// </summary>
        public override void EnterStrobedevice([NotNull] IpsParser.StrobedeviceContext context)
        {
            DeviceSymbol deviceSymbol = new DeviceSymbol(context.nameParam().GetText(), DeviceType.strobedevice);
            try
            {
                _scope.Define(deviceSymbol);
            }
            catch (ParserException e)
            {
                _errors.Add(ErrorMessageFactory.Create(e.Message, context.Start));
            }
        }
        #region Sensors
        /// <summary>
        /// Defines a sensor device, then requires exactly one input signal, allows one -unit and
        /// one optional curve reference.
        /// </summary>
        public override void EnterSensor([NotNull] IpsParser.SensorContext context)
        {
            //Check NameArgument 
            var nameParams = context.nameParam();

            if (CheckArgumentArrayFor1Instance(nameParams, "-name", context.Start))
            {
                DeviceSymbol deviceSymbol = new DeviceSymbol(context.nameParam().First().devName().IDENT().GetText(), DeviceType.sensor);
                try
                {
                    _scope.Define(deviceSymbol);
                }
                catch (ParserException e)
                {
                    _errors.Add(ErrorMessageFactory.Create(e.Message, context.Start));
                }
            }
            //Check InputArgument 
            var inputContextArray = context.useInputParam();
            // The input reference is validated only when exactly one is present, so a missing or
            // repeated input produces only the count error and no lookup.
            if (CheckArgumentArrayFor1Instance(inputContextArray, "-useInputParam", context.Start))
                CheckDevNamePath(inputContextArray[0].devNameSignal(), "-useInputParam");

            //Check UnitArgument 
            var unitContextArray = context.unit();
            CheckArgumentArrayFor1MaxInstance(unitContextArray, "-unit", context.Start);

            //CheckCurveArgument 
            var curveContextArray = context.use_curve();
            // -use_curve is optional: with zero copies the helper returns false and no lookup
            // runs, with one copy the curve must already be defined as a linearcurve or an
            // indextable.
            if (CheckArgumentArrayFor1MaxInstance(curveContextArray, "-use_curve", context.Start))
            {
                var curveName = context.use_curve()[0].devNamePath().signalName()[0].IDENT().GetText();
                CheckArgumentSymbol(curveName, new System.Collections.Generic.List<DeviceType>() { DeviceType.linearcurve, DeviceType.indextable }, context.Start);
            }
        }

        /// <summary>
        /// Defines a venturisensor and requires a pressure-sensor and a differential-pressure
        /// reference, each checked through CheckDevNamePath, plus exactly one of each numeric
        /// argument; -out_side is optional.
        /// </summary>
        public override void EnterVenturisensor([NotNull] IpsParser.VenturisensorContext context)
        {
            //Check NameArgument 
            var nameParams = context.nameParam();

            if (CheckArgumentArrayFor1Instance(nameParams, "-name", context.Start))
            {
                DeviceSymbol deviceSymbol = new DeviceSymbol(context.nameParam().First().devName().IDENT().GetText(), DeviceType.venturisensor);
                try
                {
                    _scope.Define(deviceSymbol);
                }
                catch (ParserException e)
                {
                    _errors.Add(ErrorMessageFactory.Create(e.Message, context.Start));
                }
            }


            //Check use_prsens 
            var use_prsensContextArray = context.use_prsens();
            // The -use_prsens path must be a defined device or a well-formed Mac/Node remote path;
            // it is only checked when it appears exactly once.
            if (CheckArgumentArrayFor1Instance(use_prsensContextArray, "-use_prsens", context.Start))
                CheckDevNamePath(use_prsensContextArray[0].devNamePath(), "-use_prsens");

            //Check use_dpsens 
            var use_dpsensContextArray = context.use_dpsens();
            if (CheckArgumentArrayFor1Instance(use_dpsensContextArray, "-use_dpsens", context.Start))
                CheckDevNamePath(use_dpsensContextArray[0].devNamePath(), "-use_dpsens");

            //CheckDiameterArg 
            var diameterContextArray = context.orif_diam();
            // The three size arguments below are only counted; their values are not checked here.
            CheckArgumentArrayFor1Instance(diameterContextArray, "-orif_diam", context.Start);

            //Check tube_diam 
            var tube_diamContextArray = context.tube_diam();
            CheckArgumentArrayFor1Instance(tube_diamContextArray, "-tube_diam", context.Start);

            //Check scale_fac 
            var scale_facContextArray = context.scale_fac();
            CheckArgumentArrayFor1Instance(scale_facContextArray, "-scale_fac", context.Start);

            //CheckOutsideArg 
            var outsideContextArray = context.out_side();
            CheckArgumentArrayFor1MaxInstance(outsideContextArray, "-out_side", context.Start);
            
        }
        #endregion
        #region Actuators
        /// <summary>
        /// Defines an actuator, requires exactly one output reference, and allows at most one each
        /// of -unit, -use_curve and an input argument.
        /// </summary>
        public override void EnterActuator([NotNull] IpsParser.ActuatorContext context)
        {
            //Check NameArgument 
            var nameParams = context.nameParam();

            if (CheckArgumentArrayFor1Instance(nameParams, "-name", context.Start))
            {
                DeviceSymbol deviceSymbol = new DeviceSymbol(context.nameParam().First().devName().IDENT().GetText(), DeviceType.actuator);
                try
                {
                    _scope.Define(deviceSymbol);
                }
                catch (ParserException e)
                {
                    _errors.Add(ErrorMessageFactory.Create(e.Message, context.Start));
                }
            }

            var use_outputArrayContext = context.use_output();
            // A single -use_output must be a defined local device or a valid Mac/Node path; zero
            // or several copies only give the count error.
            if (CheckArgumentArrayFor1Instance(use_outputArrayContext, "-use_output", context.Start))
                CheckDevNamePath(use_outputArrayContext[0].devNameSignal(), "-use_output");

            var unitArrayContext = context.unit();
            CheckArgumentArrayFor1MaxInstance(unitArrayContext, "-unit", context.Start);

            var curveArguments = context.use_curve();
            // An optional curve is checked only when given exactly once, and must resolve to a
            // linearcurve or an indextable.
            if (CheckArgumentArrayFor1MaxInstance(curveArguments, "-use_curve", context.Start))
                CheckArgumentSymbol(curveArguments[0].devNamePath().signalName()[0].IDENT().GetText(), 
                    new System.Collections.Generic.List<DeviceType>() { DeviceType.linearcurve, DeviceType.indextable }, context.Start);
           
            var useInputArgument = context.useInputParam();
            // The input argument is only limited to one copy and is never resolved for actuators.
            CheckArgumentArrayFor1MaxInstance(useInputArgument, "-useInputParam", context.Start);
        }

        /// <summary>
        /// Defines a regulator with one required output reference and optional, non-repeating input
        /// and toggle arguments; only the output is resolved.
        /// </summary>
        public override void EnterRegulator([NotNull] IpsParser.RegulatorContext context)
        {
            //Check NameArgument 
            var nameParams = context.nameParam();

            if (CheckArgumentArrayFor1Instance(nameParams, "-name", context.Start))
            {
                DeviceSymbol deviceSymbol = new DeviceSymbol(context.nameParam().First().devName().IDENT().GetText(), DeviceType.regulator);
                try
                {
                    _scope.Define(deviceSymbol);
                }
                catch (ParserException e)
                {
                    _errors.Add(ErrorMessageFactory.Create(e.Message, context.Start));
                }
            }

            var use_outputArrayContext = context.use_output();
            if (CheckArgumentArrayFor1Instance(use_outputArrayContext, "-use_output", context.Start))
                CheckDevNamePath(use_outputArrayContext[0].devNameSignal(), "-use_output");

            var useInputArgument = context.useInputParam();
            CheckArgumentArrayFor1MaxInstance(useInputArgument, "-useInputParam", context.Start);
            
            var useToggleContextArray = context.use_toggle();
            CheckArgumentArrayFor1MaxInstance(useToggleContextArray, "-use_toggle", context.Start);
        }

        /// <summary>
        /// Same shape as the regulator, except the input argument is required exactly once and
        /// -use_brake may be given at most once.
        /// </summary>
        public override void EnterBellregulator([NotNull] IpsParser.BellregulatorContext context)
        {
            //Check NameArgument 
            var nameParams = context.nameParam();

            if (CheckArgumentArrayFor1Instance(nameParams, "-name", context.Start))
            {
                DeviceSymbol deviceSymbol = new DeviceSymbol(context.nameParam().First().devName().IDENT().GetText(), DeviceType.bellregulator);
                try
                {
                    _scope.Define(deviceSymbol);
                }
                catch (ParserException e)
                {
                    _errors.Add(ErrorMessageFactory.Create(e.Message, context.Start));
                }
            }

            var use_outputArrayContext = context.use_output();
            if (CheckArgumentArrayFor1Instance(use_outputArrayContext, "-use_output", context.Start))
                CheckDevNamePath(use_outputArrayContext[0].devNameSignal(), "-use_output");

            var useInputArgument = context.useInputParam();
            CheckArgumentArrayFor1Instance(useInputArgument, "-useInputParam", context.Start);

            var useBrakeArg = context.use_brake();
            CheckArgumentArrayFor1MaxInstance(useBrakeArg, "-use_brake", context.Start);

            var useToggleContextArray = context.use_toggle();
            CheckArgumentArrayFor1MaxInstance(useToggleContextArray, "-use_toggle", context.Start);

            // Any -saf_disable token adds an error, so a statement carrying it always reports at
            // least one problem even if every other argument is valid.
            var safArg = context.SAF_DISABLE();
            if (safArg.Any())
                _errors.Add(ErrorMessageFactory.Create(
                    "'-saf_disable' argument shall only be used for test purpose",
                    context.Start));

        }

        /// <summary>
        /// Defines an hvdController and requires exactly one -type argument; the type value itself
        /// is not checked.
        /// </summary>
        public override void EnterHvdController([NotNull] IpsParser.HvdControllerContext context)
        {
            //Check NameArgument 
            var nameParams = context.nameParam();

            if (CheckArgumentArrayFor1Instance(nameParams, "-name", context.Start))
            {
                DeviceSymbol deviceSymbol = new DeviceSymbol(context.nameParam().First().devName().IDENT().GetText(), DeviceType.hvdController);
                try
                {
                    _scope.Define(deviceSymbol);
                }
                catch (ParserException e)
                {
                    _errors.Add(ErrorMessageFactory.Create(e.Message, context.Start));
                }
            }

            var typeContextArray = context.type();
            CheckArgumentArrayFor1Instance(typeContextArray, "-type", context.Start);

        }

        /// <summary>
        /// Defines nothing; it only checks that -path and -use_filter each appear exactly once.
        /// </summary>
        public override void EnterFilterassign([NotNull] IpsParser.FilterassignContext context)
        {
            //Check PathArgument 
            var pathContextArray = context.path();
            CheckArgumentArrayFor1Instance(pathContextArray, "-path", context.Start);

            var useFilterArgument = context.use_filter();
            CheckArgumentArrayFor1Instance(useFilterArgument, "-use_filter", context.Start);

        }


        #region Handling
        /// <summary>
        /// Defines a selector device; its output reference is optional, and is resolved only when
        /// given exactly once, since the context overload returns false for zero.
        /// </summary>
        public override void EnterSelector([NotNull] IpsParser.SelectorContext context)
        {
            //Check NameArgument 
            var nameParams = context.nameParam();

            if (CheckArgumentArrayFor1Instance(nameParams, "-name", context.Start))
            {
                DeviceSymbol deviceSymbol = new DeviceSymbol(context.nameParam().First().devName().IDENT().GetText(), DeviceType.selector);
                try
                {
                    _scope.Define(deviceSymbol);
                }
                catch (ParserException e)
                {
                    _errors.Add(ErrorMessageFactory.Create(e.Message, context.Start));
                }
            }

            var use_outputArrayContext = context.use_output();
            if (CheckArgumentArrayFor1MaxInstance(use_outputArrayContext, "-use_output", context.Start))
                CheckDevNamePath(use_outputArrayContext[0].devNameSignal(), "-use_output");

        }

        /// <summary>
        /// Defines a mixer and requires exactly one -use_compa and one -use_compb; unlike
        /// pulsemixer, -use_compa is mandatory here, and neither name is resolved.
        /// </summary>
        public override void EnterMixer([NotNull] IpsParser.MixerContext context)
        {
            //Check NameArgument 
            var nameParams = context.nameParam();

            if (CheckArgumentArrayFor1Instance(nameParams, "-name", context.Start))
            {
                DeviceSymbol deviceSymbol = new DeviceSymbol(context.nameParam().First().devName().IDENT().GetText(), DeviceType.mixer);
                try
                {
                    _scope.Define(deviceSymbol);
                }
                catch (ParserException e)
                {
                    _errors.Add(ErrorMessageFactory.Create(e.Message, context.Start));
                }
            }


            var use_compaContextArray = context.use_compa();
            CheckArgumentArrayFor1Instance(use_compaContextArray, "-use_compa", context.Start);

            var use_compbContextArray = context.use_compb();
            CheckArgumentArrayFor1Instance(use_compbContextArray, "-use_compb", context.Start);

        }
        #endregion
        #region Quality Control
        /// <summary>
        /// Defines a potlifealarm and requires one supervised device, which must exist or be a
        /// valid remote path; this statement uses the devNamePath form of -supervise.
        /// </summary>
        public override void EnterPotlifealarm([NotNull] IpsParser.PotlifealarmContext context)
        {
            //Check NameArgument 
            var nameParams = context.nameParam();

            if (CheckArgumentArrayFor1Instance(nameParams, "-name", context.Start))
            {
                DeviceSymbol deviceSymbol = new DeviceSymbol(context.nameParam().First().devName().IDENT().GetText(), DeviceType.potlifealarm);
                try
                {
                    _scope.Define(deviceSymbol);
                }
                catch (ParserException e)
                {
                    _errors.Add(ErrorMessageFactory.Create(e.Message, context.Start));
                }
            }

            var superviseContextArray = context.supervise();
            if (CheckArgumentArrayFor1Instance(superviseContextArray, "-supervise", context.Start))
                CheckDevNamePath(superviseContextArray[0].devNamePath(), "-supervise");
            


        }

        /// <summary>
        /// Defines a deviationalarm; -supervise here is the supervise2 form carrying a
        /// devNameSignal, checked through the signal overload. The input argument may appear at
        /// most once and is not resolved.
        /// </summary>
        public override void EnterDeviationalarm([NotNull] IpsParser.DeviationalarmContext context)
        {
            //Check NameArgument 
            var nameParams = context.nameParam();

            if (CheckArgumentArrayFor1Instance(nameParams, "-name", context.Start))
            {
                DeviceSymbol deviceSymbol = new DeviceSymbol(context.nameParam().First().devName().IDENT().GetText(), DeviceType.deviationalarm);
                try
                {
                    _scope.Define(deviceSymbol);
                }
                catch (ParserException e)
                {
                    _errors.Add(ErrorMessageFactory.Create(e.Message, context.Start));
                }
            }


            var superviseContextArray = context.supervise2();
            if (CheckArgumentArrayFor1Instance(superviseContextArray, "-supervise", context.Start))
                CheckDevNamePath(superviseContextArray[0].devNameSignal(), "-supervise");

            var inputArgument = context.useInputParam();
            CheckArgumentArrayFor1MaxInstance(inputArgument, "--use_input", context.Start);




        }

        /// <summary>
        /// Defines a limitalarm with one required supervised signal; every -notify argument is then
        /// checked, any number of them, including none.
        /// </summary>
        public override void EnterLimitalarm([NotNull] IpsParser.LimitalarmContext context)
        {
            //Check NameArgument
            var nameParams = context.nameParam();
            if (CheckArgumentArrayFor1Instance(nameParams, "-name", context.Start))
            {
                DeviceSymbol deviceSymbol = new DeviceSymbol(context.nameParam().First().devName().IDENT().GetText(), DeviceType.limitalarm);
                try
                {
                    _scope.Define(deviceSymbol);
                }
                catch (ParserException e)
                {
                    _errors.Add(ErrorMessageFactory.Create(e.Message, context.Start));
                }
            }

            var superviseContextArray = context.supervise2();
            if (CheckArgumentArrayFor1Instance(superviseContextArray, "-supervise", context.Start))
                CheckDevNamePath(superviseContextArray[0].devNameSignal(), "-supervise");

            // -notify has no count limit, so each copy is resolved on its own and each bad one
            // adds its own error.
            foreach (var notifyParam in context.notifyParam())
            {
                CheckDevNamePath(notifyParam.devNamePath(), "-notify");
            }

        }

        /// <summary>
        /// Defines a peakdetectalarm whose only validated argument is exactly one supervised
        /// signal.
        /// </summary>
        public override void EnterPeakdetectalarm([NotNull] IpsParser.PeakdetectalarmContext context)
        {
            //Check NameArgument 
            var nameParams = context.nameParam();

            if (CheckArgumentArrayFor1Instance(nameParams, "-name", context.Start))
            {
                DeviceSymbol deviceSymbol = new DeviceSymbol(context.nameParam().First().devName().IDENT().GetText(), DeviceType.peakdetectalarm);
                try
                {
                    _scope.Define(deviceSymbol);
                }
                catch (ParserException e)
                {
                    _errors.Add(ErrorMessageFactory.Create(e.Message, context.Start));
                }
            }

            var superviseContextArray = context.supervise2();
            if (CheckArgumentArrayFor1Instance(superviseContextArray, "-supervise", context.Start))
                CheckDevNamePath(superviseContextArray[0].devNameSignal(), "-supervise");


        }

        /// <summary>
        /// Defines an applicator; needle and fluid references are required once each, atomizing-air
        /// and high-voltage references are optional, and each reference present exactly once is
        /// resolved through CheckDevNamePath.
        /// </summary>
        public override void EnterApplicator([NotNull] IpsParser.ApplicatorContext context)
        {
            //Check NameArgument 
            var nameParams = context.nameParam();

            if (CheckArgumentArrayFor1Instance(nameParams, "-name", context.Start))
            {
                DeviceSymbol deviceSymbol = new DeviceSymbol(context.nameParam().First().devName().IDENT().GetText(), DeviceType.applicator);
                try
                {
                    _scope.Define(deviceSymbol);
                }
                catch (ParserException e)
                {
                    _errors.Add(ErrorMessageFactory.Create(e.Message, context.Start));
                }
            }

            var needleContextArray = context.use_needle();
            if (CheckArgumentArrayFor1Instance(needleContextArray, "-use_needle", context.Start))
                CheckDevNamePath(needleContextArray[0].devNamePath(), "-use_needle");

            var use_fluidContextArray = context.use_fluid();
            if (CheckArgumentArrayFor1Instance(use_fluidContextArray, "-use_fluid", context.Start))
                CheckDevNamePath(use_fluidContextArray[0].devNamePath(), "-use_fluid");

            var use_atomContextArray = context.use_atom();
            if (CheckArgumentArrayFor1MaxInstance(use_atomContextArray, "-use_atom", context.Start))
                CheckDevNamePath(use_atomContextArray[0].devNamePath(), "-use_atom");

            var use_shapeContextArray = context.use_shape();
            // -use_shape is counted here instead of through a helper, and a repeat is reported
            // with its real count; e.g. three copies give "-use_shape argument is given 3 times"
            // with the extra argument 2. Zero or one copy adds nothing.
            if (use_shapeContextArray.Length < 0)
                _errors.Add(ErrorMessageFactory.Create(string.Format("{0} argument is missing", "-use_shape"), context.Start, 2)); //2 is check previus errors else it wil say to many last file maybe
            else if (use_shapeContextArray.Length > 1)
                _errors.Add(ErrorMessageFactory.Create(string.Format("{0} argument is given {1} times", "-use_shape", use_shapeContextArray.Length), context.Start, 2)); //2 is check previus errors else it wil say to many last file maybe


            // An optional high-voltage reference is resolved only when given exactly once.
            var use_highVoltContextArray = context.use_highvolt();
            if (CheckArgumentArrayFor1MaxInstance(use_highVoltContextArray, "-use_highvolt", context.Start))
                CheckDevNamePath(use_highVoltContextArray[0].devNamePath(), "-use_highvolt");


        }

        #endregion
        #region Schedulers
        /// <summary>
        /// Only defines the interlocker after the -name count; no other argument of this statement
        /// is validated.
        /// </summary>
        public override void EnterInterlocker([NotNull] IpsParser.InterlockerContext context)
        {
            //Check NameArgument 
            var nameParams = context.nameParam();

            if (CheckArgumentArrayFor1Instance(nameParams, "-name", context.Start))
            {
                DeviceSymbol deviceSymbol = new DeviceSymbol(context.nameParam().First().devName().IDENT().GetText(), DeviceType.interlocker);
                try
                {
                    _scope.Define(deviceSymbol);
                }
                catch (ParserException e)
                {
                    _errors.Add(ErrorMessageFactory.Create(e.Message, context.Start));
                }
            }


        }

        #endregion
        #endregion
        #region Bacthing devices
        /// <summary>
        /// Defines a partlogger and requires one input signal, which must exist or be a valid
        /// Mac/Node path.
        /// </summary>
        public override void EnterPartlogger([NotNull] IpsParser.PartloggerContext context)
        {
            //Check NameArgument 
            var nameParams = context.nameParam();

            if (CheckArgumentArrayFor1Instance(nameParams, "-name", context.Start))
            {
                DeviceSymbol deviceSymbol = new DeviceSymbol(context.nameParam().First().devName().IDENT().GetText(), DeviceType.partlogger);
                try
                {
                    _scope.Define(deviceSymbol);
                }
                catch (ParserException e)
                {
                    _errors.Add(ErrorMessageFactory.Create(e.Message, context.Start));
                }
            }

            var inputContextArray = context.useInputParam();
            if (CheckArgumentArrayFor1Instance(inputContextArray, "-useInputParam", context.Start))
                CheckDevNamePath(inputContextArray[0].devNameSignal(), "-useInputParam");


        }
        #endregion

        #region Devices with file
        /// <summary>
        /// Defines a brushdevice and requires exactly one file argument; the file name is counted,
        /// never opened or resolved.
        /// </summary>
        public override void EnterBrushdevice([NotNull] IpsParser.BrushdeviceContext context)
        {
            //Check NameArgument 
            var nameParams = context.nameParam();

            if (CheckArgumentArrayFor1Instance(nameParams, "-name", context.Start))
            {
                DeviceSymbol deviceSymbol = new DeviceSymbol(context.nameParam().First().devName().IDENT().GetText(), DeviceType.brushdevice);
                try
                {
                    _scope.Define(deviceSymbol);
                }
                catch (ParserException e)
                {
                    _errors.Add(ErrorMessageFactory.Create(e.Message, context.Start));
                }
            }

            var contextArray = context.useFileParam();
            CheckArgumentArrayFor1Instance(contextArray, "-useFileParam", context.Start);
        }

        /// <summary>
        /// Defines a batchengine; as for brushdevice, only the file argument's count is checked.
        /// </summary>
        public override void EnterBatchengine([NotNull] IpsParser.BatchengineContext context)
        {
            //Check NameArgument 
            var nameParams = context.nameParam();

            if (CheckArgumentArrayFor1Instance(nameParams, "-name", context.Start))
            {
                DeviceSymbol deviceSymbol = new DeviceSymbol(context.nameParam().First().devName().IDENT().GetText(), DeviceType.batchengine);
                try
                {
                    _scope.Define(deviceSymbol);
                }
                catch (ParserException e)
                {
                    _errors.Add(ErrorMessageFactory.Create(e.Message, context.Start));
                }
            }

            var contextArray = context.useFileParam();
            CheckArgumentArrayFor1Instance(contextArray, "-useFileParam", context.Start);

        }

        /// <summary>
        /// Defines an mcengine; the file argument must appear exactly once.
        /// </summary>
        public override void EnterMcengine([NotNull] IpsParser.McengineContext context)
        {
            //Check NameArgument 
            var nameParams = context.nameParam();

            if (CheckArgumentArrayFor1Instance(nameParams, "-name", context.Start))
            {
                DeviceSymbol deviceSymbol = new DeviceSymbol(context.nameParam().First().devName().IDENT().GetText(), DeviceType.mcengine);
                try
                {
                    _scope.Define(deviceSymbol);
                }
                catch (ParserException e)
                {
                    _errors.Add(ErrorMessageFactory.Create(e.Message, context.Start));
                }
            }
            var contextArray = context.useFileParam();
            CheckArgumentArrayFor1Instance(contextArray, "-useFileParam", context.Start);
        }
        #endregion
        #region Devices with var
        /// <summary>
        /// Defines a variabledevice with at most one -unit.
        /// </summary>
        public override void EnterVariabledevice([NotNull] IpsParser.VariabledeviceContext context)
        {
            //Check NameArgument 
            var nameParams = context.nameParam();

            if (CheckArgumentArrayFor1Instance(nameParams, "-name", context.Start))
            {
                DeviceSymbol deviceSymbol = new DeviceSymbol(context.nameParam().First().devName().IDENT().GetText(), DeviceType.variabledevice);
                try
                {
                    _scope.Define(deviceSymbol);
                }
                catch (ParserException e)
                {
                    _errors.Add(ErrorMessageFactory.Create(e.Message, context.Start));
                }
            }
            var unitContextArray = context.unit();
            CheckArgumentArrayFor1MaxInstance(unitContextArray, "-unit", context.Start);
        }
        #endregion
        #region Devices with connections
        /// <summary>
        /// Defines a logicdevice and requires at least two input arguments; the inputs are counted
        /// but not resolved.
        /// </summary>
        public override void EnterLogicdevice([NotNull] IpsParser.LogicdeviceContext context)
        {
            //Check NameArgument
            var nameParams = context.nameParam();

            if (CheckArgumentArrayFor1Instance(nameParams, "-name", context.Start))
            {
                DeviceSymbol deviceSymbol = new DeviceSymbol(context.nameParam().First().devName().IDENT().GetText(), DeviceType.logicdevice);
                try
                {
                    _scope.Define(deviceSymbol);
                }
                catch (ParserException e)
                {
                    _errors.Add(ErrorMessageFactory.Create(e.Message, context.Start));
                }
            }
            // Zero or one input gives the same single error; there is no upper limit on the number
            // of inputs.
            if (context.useInputParam().Length < 2)
            {
                _errors.Add(ErrorMessageFactory.Create("need to define more -useInput arguments", context.Start));
            }
        }

        /// <summary>
        /// Defines a filterdevice with exactly one output, which must exist or be a valid remote
        /// path.
        /// </summary>
        public override void EnterFilterdevice([NotNull] IpsParser.FilterdeviceContext context)
        {
            //Check NameArgument
            var nameParams = context.nameParam();

            if (CheckArgumentArrayFor1Instance(nameParams, "-name", context.Start))
            {
                DeviceSymbol deviceSymbol = new DeviceSymbol(context.nameParam().First().devName().IDENT().GetText(), DeviceType.filterdevice);
                try
                {
                    _scope.Define(deviceSymbol);
                }
                catch (ParserException e)
                {
                    _errors.Add(ErrorMessageFactory.Create(e.Message, context.Start));
                }
            }


            var use_outputsContextArray = context.use_output();
            if (CheckArgumentArrayFor1Instance(use_outputsContextArray, "-use_output", context.Start))
                CheckDevNamePath(use_outputsContextArray[0].devNameSignal(), "-use_output");
        }

        /// <summary>
        /// Defines an ipolaxis with exactly one output, checked the same way as for filterdevice.
        /// </summary>
        public override void EnterIpolaxis([NotNull] IpsParser.IpolaxisContext context)
        {
            //Check NameArgument
            var nameParams = context.nameParam();

            if (CheckArgumentArrayFor1Instance(nameParams, "-name", context.Start))
            {
                DeviceSymbol deviceSymbol = new DeviceSymbol(context.nameParam().First().devName().IDENT().GetText(), DeviceType.ipolaxis);
                try
                {
                    _scope.Define(deviceSymbol);
                }
                catch (ParserException e)
                {
                    _errors.Add(ErrorMessageFactory.Create(e.Message, context.Start));
                }
            }


            var use_outputsContextArray = context.use_output();
            if (CheckArgumentArrayFor1Instance(use_outputsContextArray, "-use_output", context.Start))
                CheckDevNamePath(use_outputsContextArray[0].devNameSignal(), "-use_output");
        }


        /// <summary>
        /// Like strobedevice, the symbol key is the full text of the single nameParam node and no
        /// -name count check is made.
        /// </summary>
        public override void EnterSelectorfilter([NotNull] IpsParser.SelectorfilterContext context)
        {

            //Check NameArgument 
            DeviceSymbol deviceSymbol = new DeviceSymbol(context.nameParam().GetText(), DeviceType.selectorfilter);
            try
            {
                _scope.Define(deviceSymbol);
            }
            catch (ParserException e)
            {
                _errors.Add(ErrorMessageFactory.Create(e.Message, context.Start));
            }

        }
        #endregion

        #region SensorListener
        /// <summary>
        /// Defines an elogcatcher device and requires exactly one file argument.
        /// </summary>
        public override void EnterElog([NotNull] IpsParser.ElogContext context)
        {
            //Check NameArgument
            var nameParams = context.nameParam();
            if (CheckArgumentArrayFor1Instance(nameParams, "-name", context.Start))
            {
                DeviceSymbol deviceSymbol = new DeviceSymbol(context.nameParam().First().devName().IDENT().GetText(), DeviceType.elogcatcher);
                try
                {
                    _scope.Define(deviceSymbol);
                }
                catch (ParserException e)
                {
                    _errors.Add(ErrorMessageFactory.Create(e.Message, context.Start));
                }
            }


            var inputContextArray = context.useFileParam();
            CheckArgumentArrayFor1Instance(inputContextArray, "-useFileParam", context.Start);
        }
        #endregion

        /// <summary>
        /// Defines a conveyortracker and requires one input and one sync signal, each resolved
        /// through the devNameSignal overload when present exactly once.
        /// </summary>
        public override void EnterConveyortracker([NotNull] IpsParser.ConveyortrackerContext context)
        {
            //Check NameArgument
            var nameParams = context.nameParam();
            if (CheckArgumentArrayFor1Instance(nameParams, "-name", context.Start))
            {
                DeviceSymbol deviceSymbol = new DeviceSymbol(context.nameParam().First().devName().IDENT().GetText(), DeviceType.conveyortracker);
                try
                {
                    _scope.Define(deviceSymbol);
                }
                catch (ParserException e)
                {
                    _errors.Add(ErrorMessageFactory.Create(e.Message, context.Start));
                }
            }


            var inputContextArray = context.useInputParam();
            if (CheckArgumentArrayFor1Instance(inputContextArray, "-use_input", context.Start))
                CheckDevNamePath(inputContextArray[0].devNameSignal(), "-use_input");

            var syncContextArray = context.use_syncsig();
            if (CheckArgumentArrayFor1Instance(syncContextArray, "-use_syncsig", context.Start))
                CheckDevNamePath(syncContextArray[0].devNameSignal(), "-use_syncsig");
        }

        /// <summary>
        /// Defines a pwmdevice with exactly one output signal, checked through CheckDevNamePath.
        /// </summary>
        public override void EnterPwmdevice([NotNull] IpsParser.PwmdeviceContext context)
        {
            //Check NameArgument
            var nameParams = context.nameParam();
            if (CheckArgumentArrayFor1Instance(nameParams, "-name", context.Start))
            {
                DeviceSymbol deviceSymbol = new DeviceSymbol(context.nameParam().First().devName().IDENT().GetText(), DeviceType.pwmdevice);
                try
                {
                    _scope.Define(deviceSymbol);
                }
                catch (ParserException e)
                {
                    _errors.Add(ErrorMessageFactory.Create(e.Message, context.Start));
                }
            }


            var outputContextArray = context.use_output();
            if (CheckArgumentArrayFor1Instance(outputContextArray, "-use_output", context.Start))
                CheckDevNamePath(outputContextArray[0].devNameSignal(), "-use_output");
        }

        /// <summary>
        /// Defines a coarseencoder with exactly one input signal, checked through CheckDevNamePath.
        /// </summary>
        public override void EnterCoarseencoder([NotNull] IpsParser.CoarseencoderContext context)
        {
            //Check NameArgument
            var nameParams = context.nameParam();
            if (CheckArgumentArrayFor1Instance(nameParams, "-name", context.Start))
            {
                DeviceSymbol deviceSymbol = new DeviceSymbol(context.nameParam().First().devName().IDENT().GetText(), DeviceType.coarseencoder);
                try
                {
                    _scope.Define(deviceSymbol);
                }
                catch (ParserException e)
                {
                    _errors.Add(ErrorMessageFactory.Create(e.Message, context.Start));
                }
            }


            var inputContextArray = context.useInputParam();
            if (CheckArgumentArrayFor1Instance(inputContextArray, "-use_input", context.Start))
                CheckDevNamePath(inputContextArray[0].devNameSignal(), "-use_input");
        }

        /// <summary>
        /// Defines an imsdevice and requires exactly one -path; the path text is not resolved.
        /// </summary>
        public override void EnterImsdevice([NotNull] IpsParser.ImsdeviceContext context)
        {
            //Check NameArgument 
            var nameParams = context.nameParam();

            if (CheckArgumentArrayFor1Instance(nameParams, "-name", context.Start))
            {
                DeviceSymbol deviceSymbol = new DeviceSymbol(context.nameParam().First().devName().IDENT().GetText(), DeviceType.imsdevice);
                try
                {
                    _scope.Define(deviceSymbol);
                }
                catch (ParserException e)
                {
                    _errors.Add(ErrorMessageFactory.Create(e.Message, context.Start));
                }
            }

            var use_pathContextArray = context.path();
            CheckArgumentArrayFor1Instance(use_pathContextArray, "-path", context.Start);
        }

        /// <summary>
        /// Defines nothing: it resolves the single supervised signal directly, with no count check,
        /// and then requires exactly one mode and one variant while allowing at most one -limit.
        /// </summary>
        public override void EnterLcm([NotNull] IpsParser.LcmContext context)
        {
            CheckDevNamePath(context.supervise2().devNameSignal(), "-supervise");

            var lcmmodeContextArray = context.lcmMode();
            CheckArgumentArrayFor1Instance(lcmmodeContextArray, "-lcmmode", context.Start);

            var lcmvariantContextArray = context.lcmvariant();
            CheckArgumentArrayFor1Instance(lcmvariantContextArray, "-lcmvariant", context.Start);

            var limitContextArray = context.limit();
            CheckArgumentArrayFor1MaxInstance(limitContextArray, "-limit", context.Start);
        }

        /// <summary>
        /// Defines nothing; each parameter statement must have exactly one -path and one -value,
        /// neither of which is resolved.
        /// </summary>
        public override void EnterParameter([NotNull] IpsParser.ParameterContext context)
        {
            //Check PathArgument 
            var pathContextArray = context.path();
            CheckArgumentArrayFor1Instance(pathContextArray, "-path", context.Start);

            //Check ValueArgument 
            var valueContextArray = context.value();
            CheckArgumentArrayFor1Instance(valueContextArray, "-value", context.Start);
        }
        #endregion
        #region Connections
        /// <summary>
        /// Defines nothing and resolves nothing: -from and -to must each appear exactly once, while
        /// the invert flag, -use_table and -use_curve may appear at most once.
        /// </summary>
        public override void EnterConnection([NotNull] IpsParser.ConnectionContext context)
        {
            var fromArray = context.from();
            CheckArgumentArrayFor1Instance(fromArray, "-from", context.Start);
            var toArray = context.to();
            CheckArgumentArrayFor1Instance(toArray, "-to", context.Start);
            // INVERT is a token, not a rule, so the terminal-node overload is used; it accepts
            // zero copies and reports a repeat at the connection's start rather than at the second
            // token.
            var invertArray = context.INVERT();
            CheckArgumentArrayFor1MaxInstance(invertArray, "-INVERT", context.Start);

            var useTableArray = context.use_table();
            CheckArgumentArrayFor1MaxInstance(useTableArray, "-use_table", context.Start);
            var useCurveArray = context.use_curve();
            CheckArgumentArrayFor1MaxInstance(useCurveArray, "-use_curve", context.Start);

        }
        #endregion
        #endregion


    }

}
