using Antlr4.Runtime.Misc;
using IParseTreeListener = Antlr4.Runtime.Tree.IParseTreeListener;
using IToken = Antlr4.Runtime.IToken;

/// <summary>
/// This interface defines a complete listener for a parse tree produced by
/// <see cref="IpsParser"/>.
/// </summary>
[System.CodeDom.Compiler.GeneratedCode("ANTLR", "4.7.2")]
[System.CLSCompliant(false)]
public interface IIpsParserListener : IParseTreeListener {
	/// <summary>
	/// Enter a parse tree produced by <see cref="IpsParser.devName"/>.
	/// </summary>
	/// <param name="context">The parse tree.</param>
	void EnterDevName([NotNull] IpsParser.DevNameContext context);
	/// <summary>
	/// Exit a parse tree produced by <see cref="IpsParser.devName"/>.
	/// </summary>
	/// <param name="context">The parse tree.</param>
	void ExitDevName([NotNull] IpsParser.DevNameContext context);

	/// <summary>
	/// Enter a parse tree produced by <see cref="IpsParser.fileName"/>.
	/// </summary>
	/// <param name="context">The parse tree.</param>
	void EnterFileName([NotNull] IpsParser.FileNameContext context);
	/// <summary>
	/// Exit a parse tree produced by <see cref="IpsParser.fileName"/>.
	/// </summary>
	/// <param name="context">The parse tree.</param>
	void ExitFileName([NotNull] IpsParser.FileNameContext context);

	/// <summary>
	/// Enter a parse tree produced by <see cref="IpsParser.signalName"/>.
	/// </summary>
	/// <param name="context">The parse tree.</param>
	void EnterSignalName([NotNull] IpsParser.SignalNameContext context);
	/// <summary>
	/// Exit a parse tree produced by <see cref="IpsParser.signalName"/>.
	/// </summary>
	/// <param name="context">The parse tree.</param>
	void ExitSignalName([NotNull] IpsParser.SignalNameContext context);

	/// <summary>
	/// Enter a parse tree produced by <see cref="IpsParser.devNamePath"/>.
	/// </summary>
	/// <param name="context">The parse tree.</param>
	void EnterDevNamePath([NotNull] IpsParser.DevNamePathContext context);
	/// <summary>
	/// Exit a parse tree produced by <see cref="IpsParser.devNamePath"/>.
	/// </summary>
	/// <param name="context">The parse tree.</param>
	void ExitDevNamePath([NotNull] IpsParser.DevNamePathContext context);

	/// <summary>
	/// Enter a parse tree produced by <see cref="IpsParser.devNameSignal"/>.
	/// </summary>
	/// <param name="context">The parse tree.</param>
	void EnterDevNameSignal([NotNull] IpsParser.DevNameSignalContext context);
	/// <summary>
	/// Exit a parse tree produced by <see cref="IpsParser.devNameSignal"/>.
	/// </summary>
	/// <param name="context">The parse tree.</param>
	void ExitDevNameSignal([NotNull] IpsParser.DevNameSignalContext context);

	/// <summary>
	/// Enter a parse tree produced by <see cref="IpsParser.number"/>.
	/// </summary>
	/// <param name="context">The parse tree.</param>
	void EnterNumber([NotNull] IpsParser.NumberContext context);
	/// <summary>
	/// Exit a parse tree produced by <see cref="IpsParser.number"/>.
	/// </summary>
	/// <param name="context">The parse tree.</param>
	void ExitNumber([NotNull] IpsParser.NumberContext context);

	/// <summary>
	/// Enter a parse tree produced by <see cref="IpsParser.nameParam"/>.
	/// </summary>
	/// <param name="context">The parse tree.</param>
	void EnterNameParam([NotNull] IpsParser.NameParamContext context);
	/// <summary>
	/// Exit a parse tree produced by <see cref="IpsParser.nameParam"/>.
	/// </summary>
	/// <param name="context">The parse tree.</param>
	void ExitNameParam([NotNull] IpsParser.NameParamContext context);

	/// <summary>
	/// Enter a parse tree produced by <see cref="IpsParser.useFileParam"/>.
	/// </summary>
	/// <param name="context">The parse tree.</param>
	void EnterUseFileParam([NotNull] IpsParser.UseFileParamContext context);
	/// <summary>
	/// Exit a parse tree produced by <see cref="IpsParser.useFileParam"/>.
	/// </summary>
	/// <param name="context">The parse tree.</param>
	void ExitUseFileParam([NotNull] IpsParser.UseFileParamContext context);

	/// <summary>
	/// Enter a parse tree produced by <see cref="IpsParser.useInputParam"/>.
	/// </summary>
	/// <param name="context">The parse tree.</param>
	void EnterUseInputParam([NotNull] IpsParser.UseInputParamContext context);
	/// <summary>
	/// Exit a parse tree produced by <see cref="IpsParser.useInputParam"/>.
	/// </summary>
	/// <param name="context">The parse tree.</param>
	void ExitUseInputParam([NotNull] IpsParser.UseInputParamContext context);

	/// <summary>
	/// Enter a parse tree produced by <see cref="IpsParser.use_toggle"/>.
	/// </summary>
	/// <param name="context">The parse tree.</param>
	void EnterUse_toggle([NotNull] IpsParser.Use_toggleContext context);
	/// <summary>
	/// Exit a parse tree produced by <see cref="IpsParser.use_toggle"/>.
	/// </summary>
	/// <param name="context">The parse tree.</param>
	void ExitUse_toggle([NotNull] IpsParser.Use_toggleContext context);

	/// <summary>
	/// Enter a parse tree produced by <see cref="IpsParser.b0Param"/>.
	/// </summary>
	/// <param name="context">The parse tree.</param>
	void EnterB0Param([NotNull] IpsParser.B0ParamContext context);
	/// <summary>
	/// Exit a parse tree produced by <see cref="IpsParser.b0Param"/>.
	/// </summary>
	/// <param name="context">The parse tree.</param>
	void ExitB0Param([NotNull] IpsParser.B0ParamContext context);

	/// <summary>
	/// Enter a parse tree produced by <see cref="IpsParser.b1Param"/>.
	/// </summary>
	/// <param name="context">The parse tree.</param>
	void EnterB1Param([NotNull] IpsParser.B1ParamContext context);
	/// <summary>
	/// Exit a parse tree produced by <see cref="IpsParser.b1Param"/>.
	/// </summary>
	/// <param name="context">The parse tree.</param>
	void ExitB1Param([NotNull] IpsParser.B1ParamContext context);

	/// <summary>
	/// Enter a parse tree produced by <see cref="IpsParser.b2Param"/>.
	/// </summary>
	/// <param name="context">The parse tree.</param>
	void EnterB2Param([NotNull] IpsParser.B2ParamContext context);
	/// <summary>
	/// Exit a parse tree produced by <see cref="IpsParser.b2Param"/>.
	/// </summary>
	/// <param name="context">The parse tree.</param>
	void ExitB2Param([NotNull] IpsParser.B2ParamContext context);

	/// <summary>
	/// Enter a parse tree produced by <see cref="IpsParser.a1Param"/>.
	/// </summary>
	/// <param name="context">The parse tree.</param>
	void EnterA1Param([NotNull] IpsParser.A1ParamContext context);
	/// <summary>
	/// Exit a parse tree produced by <see cref="IpsParser.a1Param"/>.
	/// </summary>
	/// <param name="context">The parse tree.</param>
	void ExitA1Param([NotNull] IpsParser.A1ParamContext context);

	/// <summary>
	/// Enter a parse tree produced by <see cref="IpsParser.a2Param"/>.
	/// </summary>
	/// <param name="context">The parse tree.</param>
	void EnterA2Param([NotNull] IpsParser.A2ParamContext context);
	/// <summary>
	/// Exit a parse tree produced by <see cref="IpsParser.a2Param"/>.
	/// </summary>
	/// <param name="context">The parse tree.</param>
	void ExitA2Param([NotNull] IpsParser.A2ParamContext context);

	/// <summary>
	/// Enter a parse tree produced by <see cref="IpsParser.use_coeff"/>.
	/// </summary>
	/// <param name="context">The parse tree.</param>
	void EnterUse_coeff([NotNull] IpsParser.Use_coeffContext context);
	/// <summary>
	/// Exit a parse tree produced by <see cref="IpsParser.use_coeff"/>.
	/// </summary>
	/// <param name="context">The parse tree.</param>
	void ExitUse_coeff([NotNull] IpsParser.Use_coeffContext context);

	/// <summary>
	/// Enter a parse tree produced by <see cref="IpsParser.size"/>.
	/// </summary>
	/// <param name="context">The parse tree.</param>
	void EnterSize([NotNull] IpsParser.SizeContext context);
	/// <summary>
	/// Exit a parse tree produced by <see cref="IpsParser.size"/>.
	/// </summary>
	/// <param name="context">The parse tree.</param>
	void ExitSize([NotNull] IpsParser.SizeContext context);

	/// <summary>
	/// Enter a parse tree produced by <see cref="IpsParser.offset"/>.
	/// </summary>
	/// <param name="context">The parse tree.</param>
	void EnterOffset([NotNull] IpsParser.OffsetContext context);
	/// <summary>
	/// Exit a parse tree produced by <see cref="IpsParser.offset"/>.
	/// </summary>
	/// <param name="context">The parse tree.</param>
	void ExitOffset([NotNull] IpsParser.OffsetContext context);

	/// <summary>
	/// Enter a parse tree produced by <see cref="IpsParser.factor"/>.
	/// </summary>
	/// <param name="context">The parse tree.</param>
	void EnterFactor([NotNull] IpsParser.FactorContext context);
	/// <summary>
	/// Exit a parse tree produced by <see cref="IpsParser.factor"/>.
	/// </summary>
	/// <param name="context">The parse tree.</param>
	void ExitFactor([NotNull] IpsParser.FactorContext context);

	/// <summary>
	/// Enter a parse tree produced by <see cref="IpsParser.unit"/>.
	/// </summary>
	/// <param name="context">The parse tree.</param>
	void EnterUnit([NotNull] IpsParser.UnitContext context);
	/// <summary>
	/// Exit a parse tree produced by <see cref="IpsParser.unit"/>.
	/// </summary>
	/// <param name="context">The parse tree.</param>
	void ExitUnit([NotNull] IpsParser.UnitContext context);

	/// <summary>
	/// Enter a parse tree produced by <see cref="IpsParser.use_curve"/>.
	/// </summary>
	/// <param name="context">The parse tree.</param>
	void EnterUse_curve([NotNull] IpsParser.Use_curveContext context);
	/// <summary>
	/// Exit a parse tree produced by <see cref="IpsParser.use_curve"/>.
	/// </summary>
	/// <param name="context">The parse tree.</param>
	void ExitUse_curve([NotNull] IpsParser.Use_curveContext context);

	/// <summary>
	/// Enter a parse tree produced by <see cref="IpsParser.use_prsens"/>.
	/// </summary>
	/// <param name="context">The parse tree.</param>
	void EnterUse_prsens([NotNull] IpsParser.Use_prsensContext context);
	/// <summary>
	/// Exit a parse tree produced by <see cref="IpsParser.use_prsens"/>.
	/// </summary>
	/// <param name="context">The parse tree.</param>
	void ExitUse_prsens([NotNull] IpsParser.Use_prsensContext context);

	/// <summary>
	/// Enter a parse tree produced by <see cref="IpsParser.use_dpsens"/>.
	/// </summary>
	/// <param name="context">The parse tree.</param>
	void EnterUse_dpsens([NotNull] IpsParser.Use_dpsensContext context);
	/// <summary>
	/// Exit a parse tree produced by <see cref="IpsParser.use_dpsens"/>.
	/// </summary>
	/// <param name="context">The parse tree.</param>
	void ExitUse_dpsens([NotNull] IpsParser.Use_dpsensContext context);

	/// <summary>
	/// Enter a parse tree produced by <see cref="IpsParser.orif_diam"/>.
	/// </summary>
	/// <param name="context">The parse tree.</param>
	void EnterOrif_diam([NotNull] IpsParser.Orif_diamContext context);
	/// <summary>
	/// Exit a parse tree produced by <see cref="IpsParser.orif_diam"/>.
	/// </summary>
	/// <param name="context">The parse tree.</param>
	void ExitOrif_diam([NotNull] IpsParser.Orif_diamContext context);

	/// <summary>
	/// Enter a parse tree produced by <see cref="IpsParser.tube_diam"/>.
	/// </summary>
	/// <param name="context">The parse tree.</param>
	void EnterTube_diam([NotNull] IpsParser.Tube_diamContext context);
	/// <summary>
	/// Exit a parse tree produced by <see cref="IpsParser.tube_diam"/>.
	/// </summary>
	/// <param name="context">The parse tree.</param>
	void ExitTube_diam([NotNull] IpsParser.Tube_diamContext context);

	/// <summary>
	/// Enter a parse tree produced by <see cref="IpsParser.scale_fac"/>.
	/// </summary>
	/// <param name="context">The parse tree.</param>
	void EnterScale_fac([NotNull] IpsParser.Scale_facContext context);
	/// <summary>
	/// Exit a parse tree produced by <see cref="IpsParser.scale_fac"/>.
	/// </summary>
	/// <param name="context">The parse tree.</param>
	void ExitScale_fac([NotNull] IpsParser.Scale_facContext context);

	/// <summary>
	/// Enter a parse tree produced by <see cref="IpsParser.out_side"/>.
	/// </summary>
	/// <param name="context">The parse tree.</param>
	void EnterOut_side([NotNull] IpsParser.Out_sideContext context);
	/// <summary>
	/// Exit a parse tree produced by <see cref="IpsParser.out_side"/>.
	/// </summary>
	/// <param name="context">The parse tree.</param>
	void ExitOut_side([NotNull] IpsParser.Out_sideContext context);

	/// <summary>
	/// Enter a parse tree produced by <see cref="IpsParser.use_output"/>.
	/// </summary>
	/// <param name="context">The parse tree.</param>
	void EnterUse_output([NotNull] IpsParser.Use_outputContext context);
	/// <summary>
	/// Exit a parse tree produced by <see cref="IpsParser.use_output"/>.
	/// </summary>
	/// <param name="context">The parse tree.</param>
	void ExitUse_output([NotNull] IpsParser.Use_outputContext context);

	/// <summary>
	/// Enter a parse tree produced by <see cref="IpsParser.use_brake"/>.
	/// </summary>
	/// <param name="context">The parse tree.</param>
	void EnterUse_brake([NotNull] IpsParser.Use_brakeContext context);
	/// <summary>
	/// Exit a parse tree produced by <see cref="IpsParser.use_brake"/>.
	/// </summary>
	/// <param name="context">The parse tree.</param>
	void ExitUse_brake([NotNull] IpsParser.Use_brakeContext context);

	/// <summary>
	/// Enter a parse tree produced by <see cref="IpsParser.type"/>.
	/// </summary>
	/// <param name="context">The parse tree.</param>
	void EnterType([NotNull] IpsParser.TypeContext context);
	/// <summary>
	/// Exit a parse tree produced by <see cref="IpsParser.type"/>.
	/// </summary>
	/// <param name="context">The parse tree.</param>
	void ExitType([NotNull] IpsParser.TypeContext context);

	/// <summary>
	/// Enter a parse tree produced by <see cref="IpsParser.path"/>.
	/// </summary>
	/// <param name="context">The parse tree.</param>
	void EnterPath([NotNull] IpsParser.PathContext context);
	/// <summary>
	/// Exit a parse tree produced by <see cref="IpsParser.path"/>.
	/// </summary>
	/// <param name="context">The parse tree.</param>
	void ExitPath([NotNull] IpsParser.PathContext context);

	/// <summary>
	/// Enter a parse tree produced by <see cref="IpsParser.use_filter"/>.
	/// </summary>
	/// <param name="context">The parse tree.</param>
	void EnterUse_filter([NotNull] IpsParser.Use_filterContext context);
	/// <summary>
	/// Exit a parse tree produced by <see cref="IpsParser.use_filter"/>.
	/// </summary>
	/// <param name="context">The parse tree.</param>
	void ExitUse_filter([NotNull] IpsParser.Use_filterContext context);

	/// <summary>
	/// Enter a parse tree produced by <see cref="IpsParser.use_compa"/>.
	/// </summary>
	/// <param name="context">The parse tree.</param>
	void EnterUse_compa([NotNull] IpsParser.Use_compaContext context);
	/// <summary>
	/// Exit a parse tree produced by <see cref="IpsParser.use_compa"/>.
	/// </summary>
	/// <param name="context">The parse tree.</param>
	void ExitUse_compa([NotNull] IpsParser.Use_compaContext context);

	/// <summary>
	/// Enter a parse tree produced by <see cref="IpsParser.use_compb"/>.
	/// </summary>
	/// <param name="context">The parse tree.</param>
	void EnterUse_compb([NotNull] IpsParser.Use_compbContext context);
	/// <summary>
	/// Exit a parse tree produced by <see cref="IpsParser.use_compb"/>.
	/// </summary>
	/// <param name="context">The parse tree.</param>
	void ExitUse_compb([NotNull] IpsParser.Use_compbContext context);

	/// <summary>
	/// Enter a parse tree produced by <see cref="IpsParser.use_compb_actual"/>.
	/// </summary>
	/// <param name="context">The parse tree.</param>
	void EnterUse_compb_actual([NotNull] IpsParser.Use_compb_actualContext context);
	/// <summary>
	/// Exit a parse tree produced by <see cref="IpsParser.use_compb_actual"/>.
	/// </summary>
	/// <param name="context">The parse tree.</param>
	void ExitUse_compb_actual([NotNull] IpsParser.Use_compb_actualContext context);

	/// <summary>
	/// Enter a parse tree produced by <see cref="IpsParser.use_compa_actual"/>.
	/// </summary>
	/// <param name="context">The parse tree.</param>
	void EnterUse_compa_actual([NotNull] IpsParser.Use_compa_actualContext context);
	/// <summary>
	/// Exit a parse tree produced by <see cref="IpsParser.use_compa_actual"/>.
	/// </summary>
	/// <param name="context">The parse tree.</param>
	void ExitUse_compa_actual([NotNull] IpsParser.Use_compa_actualContext context);

	/// <summary>
	/// Enter a parse tree produced by <see cref="IpsParser.supervise2"/>.
	/// </summary>
	/// <param name="context">The parse tree.</param>
	void EnterSupervise2([NotNull] IpsParser.Supervise2Context context);
	/// <summary>
	/// Exit a parse tree produced by <see cref="IpsParser.supervise2"/>.
	/// </summary>
	/// <param name="context">The parse tree.</param>
	void ExitSupervise2([NotNull] IpsParser.Supervise2Context context);

	/// <summary>
	/// Enter a parse tree produced by <see cref="IpsParser.supervise"/>.
	/// </summary>
	/// <param name="context">The parse tree.</param>
	void EnterSupervise([NotNull] IpsParser.SuperviseContext context);
	/// <summary>
	/// Exit a parse tree produced by <see cref="IpsParser.supervise"/>.
	/// </summary>
	/// <param name="context">The parse tree.</param>
	void ExitSupervise([NotNull] IpsParser.SuperviseContext context);

	/// <summary>
	/// Enter a parse tree produced by <see cref="IpsParser.notifyParam"/>.
	/// </summary>
	/// <param name="context">The parse tree.</param>
	void EnterNotifyParam([NotNull] IpsParser.NotifyParamContext context);
	/// <summary>
	/// Exit a parse tree produced by <see cref="IpsParser.notifyParam"/>.
	/// </summary>
	/// <param name="context">The parse tree.</param>
	void ExitNotifyParam([NotNull] IpsParser.NotifyParamContext context);

	/// <summary>
	/// Enter a parse tree produced by <see cref="IpsParser.use_needle"/>.
	/// </summary>
	/// <param name="context">The parse tree.</param>
	void EnterUse_needle([NotNull] IpsParser.Use_needleContext context);
	/// <summary>
	/// Exit a parse tree produced by <see cref="IpsParser.use_needle"/>.
	/// </summary>
	/// <param name="context">The parse tree.</param>
	void ExitUse_needle([NotNull] IpsParser.Use_needleContext context);

	/// <summary>
	/// Enter a parse tree produced by <see cref="IpsParser.use_fluid"/>.
	/// </summary>
	/// <param name="context">The parse tree.</param>
	void EnterUse_fluid([NotNull] IpsParser.Use_fluidContext context);
	/// <summary>
	/// Exit a parse tree produced by <see cref="IpsParser.use_fluid"/>.
	/// </summary>
	/// <param name="context">The parse tree.</param>
	void ExitUse_fluid([NotNull] IpsParser.Use_fluidContext context);

	/// <summary>
	/// Enter a parse tree produced by <see cref="IpsParser.use_atom"/>.
	/// </summary>
	/// <param name="context">The parse tree.</param>
	void EnterUse_atom([NotNull] IpsParser.Use_atomContext context);
	/// <summary>
	/// Exit a parse tree produced by <see cref="IpsParser.use_atom"/>.
	/// </summary>
	/// <param name="context">The parse tree.</param>
	void ExitUse_atom([NotNull] IpsParser.Use_atomContext context);

	/// <summary>
	/// Enter a parse tree produced by <see cref="IpsParser.use_shape"/>.
	/// </summary>
	/// <param name="context">The parse tree.</param>
	void EnterUse_shape([NotNull] IpsParser.Use_shapeContext context);
	/// <summary>
	/// Exit a parse tree produced by <see cref="IpsParser.use_shape"/>.
	/// </summary>
	/// <param name="context">The parse tree.</param>
	void ExitUse_shape([NotNull] IpsParser.Use_shapeContext context);

	/// <summary>
	/// Enter a parse tree produced by <see cref="IpsParser.use_highvolt"/>.
	/// </summary>
	/// <param name="context">The parse tree.</param>
	void EnterUse_highvolt([NotNull] IpsParser.Use_highvoltContext context);
	/// <summary>
	/// Exit a parse tree produced by <see cref="IpsParser.use_highvolt"/>.
	/// </summary>
	/// <param name="context">The parse tree.</param>
	void ExitUse_highvolt([NotNull] IpsParser.Use_highvoltContext context);

	/// <summary>
	/// Enter a parse tree produced by <see cref="IpsParser.from"/>.
	/// </summary>
	/// <param name="context">The parse tree.</param>
	void EnterFrom([NotNull] IpsParser.FromContext context);
	/// <summary>
	/// Exit a parse tree produced by <see cref="IpsParser.from"/>.
	/// </summary>
	/// <param name="context">The parse tree.</param>
	void ExitFrom([NotNull] IpsParser.FromContext context);

	/// <summary>
	/// Enter a parse tree produced by <see cref="IpsParser.to"/>.
	/// </summary>
	/// <param name="context">The parse tree.</param>
	void EnterTo([NotNull] IpsParser.ToContext context);
	/// <summary>
	/// Exit a parse tree produced by <see cref="IpsParser.to"/>.
	/// </summary>
	/// <param name="context">The parse tree.</param>
	void ExitTo([NotNull] IpsParser.ToContext context);

	/// <summary>
	/// Enter a parse tree produced by <see cref="IpsParser.tolerance"/>.
	/// </summary>
	/// <param name="context">The parse tree.</param>
	void EnterTolerance([NotNull] IpsParser.ToleranceContext context);
	/// <summary>
	/// Exit a parse tree produced by <see cref="IpsParser.tolerance"/>.
	/// </summary>
	/// <param name="context">The parse tree.</param>
	void ExitTolerance([NotNull] IpsParser.ToleranceContext context);

	/// <summary>
	/// Enter a parse tree produced by <see cref="IpsParser.use_table"/>.
	/// </summary>
	/// <param name="context">The parse tree.</param>
	void EnterUse_table([NotNull] IpsParser.Use_tableContext context);
	/// <summary>
	/// Exit a parse tree produced by <see cref="IpsParser.use_table"/>.
	/// </summary>
	/// <param name="context">The parse tree.</param>
	void ExitUse_table([NotNull] IpsParser.Use_tableContext context);

	/// <summary>
	/// Enter a parse tree produced by <see cref="IpsParser.value"/>.
	/// </summary>
	/// <param name="context">The parse tree.</param>
	void EnterValue([NotNull] IpsParser.ValueContext context);
	/// <summary>
	/// Exit a parse tree produced by <see cref="IpsParser.value"/>.
	/// </summary>
	/// <param name="context">The parse tree.</param>
	void ExitValue([NotNull] IpsParser.ValueContext context);

	/// <summary>
	/// Enter a parse tree produced by <see cref="IpsParser.default_arg"/>.
	/// </summary>
	/// <param name="context">The parse tree.</param>
	void EnterDefault_arg([NotNull] IpsParser.Default_argContext context);
	/// <summary>
	/// Exit a parse tree produced by <see cref="IpsParser.default_arg"/>.
	/// </summary>
	/// <param name="context">The parse tree.</param>
	void ExitDefault_arg([NotNull] IpsParser.Default_argContext context);

	/// <summary>
	/// Enter a parse tree produced by <see cref="IpsParser.use_syncsig"/>.
	/// </summary>
	/// <param name="context">The parse tree.</param>
	void EnterUse_syncsig([NotNull] IpsParser.Use_syncsigContext context);
	/// <summary>
	/// Exit a parse tree produced by <see cref="IpsParser.use_syncsig"/>.
	/// </summary>
	/// <param name="context">The parse tree.</param>
	void ExitUse_syncsig([NotNull] IpsParser.Use_syncsigContext context);

	/// <summary>
	/// Enter a parse tree produced by <see cref="IpsParser.lcmMode"/>.
	/// </summary>
	/// <param name="context">The parse tree.</param>
	void EnterLcmMode([NotNull] IpsParser.LcmModeContext context);
	/// <summary>
	/// Exit a parse tree produced by <see cref="IpsParser.lcmMode"/>.
	/// </summary>
	/// <param name="context">The parse tree.</param>
	void ExitLcmMode([NotNull] IpsParser.LcmModeContext context);

	/// <summary>
	/// Enter a parse tree produced by <see cref="IpsParser.lcmvariant"/>.
	/// </summary>
	/// <param name="context">The parse tree.</param>
	void EnterLcmvariant([NotNull] IpsParser.LcmvariantContext context);
	/// <summary>
	/// Exit a parse tree produced by <see cref="IpsParser.lcmvariant"/>.
	/// </summary>
	/// <param name="context">The parse tree.</param>
	void ExitLcmvariant([NotNull] IpsParser.LcmvariantContext context);

	/// <summary>
	/// Enter a parse tree produced by <see cref="IpsParser.limit"/>.
	/// </summary>
	/// <param name="context">The parse tree.</param>
	void EnterLimit([NotNull] IpsParser.LimitContext context);
	/// <summary>
	/// Exit a parse tree produced by <see cref="IpsParser.limit"/>.
	/// </summary>
	/// <param name="context">The parse tree.</param>
	void ExitLimit([NotNull] IpsParser.LimitContext context);

	/// <summary>
	/// Enter a parse tree produced by <see cref="IpsParser.iircoeff"/>.
	/// </summary>
	/// <param name="context">The parse tree.</param>
	void EnterIircoeff([NotNull] IpsParser.IircoeffContext context);
	/// <summary>
	/// Exit a parse tree produced by <see cref="IpsParser.iircoeff"/>.
	/// </summary>
	/// <param name="context">The parse tree.</param>
	void ExitIircoeff([NotNull] IpsParser.IircoeffContext context);

	/// <summary>
	/// Enter a parse tree produced by <see cref="IpsParser.iirFilter"/>.
	/// </summary>
	/// <param name="context">The parse tree.</param>
	void EnterIirFilter([NotNull] IpsParser.IirFilterContext context);
	/// <summary>
	/// Exit a parse tree produced by <see cref="IpsParser.iirFilter"/>.
	/// </summary>
	/// <param name="context">The parse tree.</param>
	void ExitIirFilter([NotNull] IpsParser.IirFilterContext context);

	/// <summary>
	/// Enter a parse tree produced by <see cref="IpsParser.meanFilter"/>.
	/// </summary>
	/// <param name="context">The parse tree.</param>
	void EnterMeanFilter([NotNull] IpsParser.MeanFilterContext context);
	/// <summary>
	/// Exit a parse tree produced by <see cref="IpsParser.meanFilter"/>.
	/// </summary>
	/// <param name="context">The parse tree.</param>
	void ExitMeanFilter([NotNull] IpsParser.MeanFilterContext context);

	/// <summary>
	/// Enter a parse tree produced by <see cref="IpsParser.linearcurve"/>.
	/// </summary>
	/// <param name="context">The parse tree.</param>
	void EnterLinearcurve([NotNull] IpsParser.LinearcurveContext context);
	/// <summary>
	/// Exit a parse tree produced by <see cref="IpsParser.linearcurve"/>.
	/// </summary>
	/// <param name="context">The parse tree.</param>
	void ExitLinearcurve([NotNull] IpsParser.LinearcurveContext context);

	/// <summary>
	/// Enter a parse tree produced by <see cref="IpsParser.indextable"/>.
	/// </summary>
	/// <param name="context">The parse tree.</param>
	void EnterIndextable([NotNull] IpsParser.IndextableContext context);
	/// <summary>
	/// Exit a parse tree produced by <see cref="IpsParser.indextable"/>.
	/// </summary>
	/// <param name="context">The parse tree.</param>
	void ExitIndextable([NotNull] IpsParser.IndextableContext context);

	/// <summary>
	/// Enter a parse tree produced by <see cref="IpsParser.strobedevice"/>.
	/// </summary>
	/// <param name="context">The parse tree.</param>
	void EnterStrobedevice([NotNull] IpsParser.StrobedeviceContext context);
	/// <summary>
	/// Exit a parse tree produced by <see cref="IpsParser.strobedevice"/>.
	/// </summary>
	/// <param name="context">The parse tree.</param>
	void ExitStrobedevice([NotNull] IpsParser.StrobedeviceContext context);

	/// <summary>
	/// Enter a parse tree produced by <see cref="IpsParser.sensor"/>.
	/// </summary>
	/// <param name="context">The parse tree.</param>
	void EnterSensor([NotNull] IpsParser.SensorContext context);
	/// <summary>
	/// Exit a parse tree produced by <see cref="IpsParser.sensor"/>.
	/// </summary>
	/// <param name="context">The parse tree.</param>
	void ExitSensor([NotNull] IpsParser.SensorContext context);

	/// <summary>
	/// Enter a parse tree produced by <see cref="IpsParser.venturisensor"/>.
	/// </summary>
	/// <param name="context">The parse tree.</param>
	void EnterVenturisensor([NotNull] IpsParser.VenturisensorContext context);
	/// <summary>
	/// Exit a parse tree produced by <see cref="IpsParser.venturisensor"/>.
	/// </summary>
	/// <param name="context">The parse tree.</param>
	void ExitVenturisensor([NotNull] IpsParser.VenturisensorContext context);

	/// <summary>
	/// Enter a parse tree produced by <see cref="IpsParser.actuator"/>.
	/// </summary>
	/// <param name="context">The parse tree.</param>
	void EnterActuator([NotNull] IpsParser.ActuatorContext context);
	/// <summary>
	/// Exit a parse tree produced by <see cref="IpsParser.actuator"/>.
	/// </summary>
	/// <param name="context">The parse tree.</param>
	void ExitActuator([NotNull] IpsParser.ActuatorContext context);

	/// <summary>
	/// Enter a parse tree produced by <see cref="IpsParser.regulator"/>.
	/// </summary>
	/// <param name="context">The parse tree.</param>
	void EnterRegulator([NotNull] IpsParser.RegulatorContext context);
	/// <summary>
	/// Exit a parse tree produced by <see cref="IpsParser.regulator"/>.
	/// </summary>
	/// <param name="context">The parse tree.</param>
	void ExitRegulator([NotNull] IpsParser.RegulatorContext context);

	/// <summary>
	/// Enter a parse tree produced by <see cref="IpsParser.bellregulator"/>.
	/// </summary>
	/// <param name="context">The parse tree.</param>
	void EnterBellregulator([NotNull] IpsParser.BellregulatorContext context);
	/// <summary>
	/// Exit a parse tree produced by <see cref="IpsParser.bellregulator"/>.
	/// </summary>
	/// <param name="context">The parse tree.</param>
	void ExitBellregulator([NotNull] IpsParser.BellregulatorContext context);

	/// <summary>
	/// Enter a parse tree produced by <see cref="IpsParser.hvdController"/>.
	/// </summary>
	/// <param name="context">The parse tree.</param>
	void EnterHvdController([NotNull] IpsParser.HvdControllerContext context);
	/// <summary>
	/// Exit a parse tree produced by <see cref="IpsParser.hvdController"/>.
	/// </summary>
	/// <param name="context">The parse tree.</param>
	void ExitHvdController([NotNull] IpsParser.HvdControllerContext context);

	/// <summary>
	/// Enter a parse tree produced by <see cref="IpsParser.filterassign"/>.
	/// </summary>
	/// <param name="context">The parse tree.</param>
	void EnterFilterassign([NotNull] IpsParser.FilterassignContext context);
	/// <summary>
	/// Exit a parse tree produced by <see cref="IpsParser.filterassign"/>.
	/// </summary>
	/// <param name="context">The parse tree.</param>
	void ExitFilterassign([NotNull] IpsParser.FilterassignContext context);

	/// <summary>
	/// Enter a parse tree produced by <see cref="IpsParser.selector"/>.
	/// </summary>
	/// <param name="context">The parse tree.</param>
	void EnterSelector([NotNull] IpsParser.SelectorContext context);
	/// <summary>
	/// Exit a parse tree produced by <see cref="IpsParser.selector"/>.
	/// </summary>
	/// <param name="context">The parse tree.</param>
	void ExitSelector([NotNull] IpsParser.SelectorContext context);

	/// <summary>
	/// Enter a parse tree produced by <see cref="IpsParser.mixer"/>.
	/// </summary>
	/// <param name="context">The parse tree.</param>
	void EnterMixer([NotNull] IpsParser.MixerContext context);
	/// <summary>
	/// Exit a parse tree produced by <see cref="IpsParser.mixer"/>.
	/// </summary>
	/// <param name="context">The parse tree.</param>
	void ExitMixer([NotNull] IpsParser.MixerContext context);

	/// <summary>
	/// Enter a parse tree produced by <see cref="IpsParser.potlifealarm"/>.
	/// </summary>
	/// <param name="context">The parse tree.</param>
	void EnterPotlifealarm([NotNull] IpsParser.PotlifealarmContext context);
	/// <summary>
	/// Exit a parse tree produced by <see cref="IpsParser.potlifealarm"/>.
	/// </summary>
	/// <param name="context">The parse tree.</param>
	void ExitPotlifealarm([NotNull] IpsParser.PotlifealarmContext context);

	/// <summary>
	/// Enter a parse tree produced by <see cref="IpsParser.deviationalarm"/>.
	/// </summary>
	/// <param name="context">The parse tree.</param>
	void EnterDeviationalarm([NotNull] IpsParser.DeviationalarmContext context);
	/// <summary>
	/// Exit a parse tree produced by <see cref="IpsParser.deviationalarm"/>.
	/// </summary>
	/// <param name="context">The parse tree.</param>
	void ExitDeviationalarm([NotNull] IpsParser.DeviationalarmContext context);

	/// <summary>
	/// Enter a parse tree produced by <see cref="IpsParser.limitalarm"/>.
	/// </summary>
	/// <param name="context">The parse tree.</param>
	void EnterLimitalarm([NotNull] IpsParser.LimitalarmContext context);
	/// <summary>
	/// Exit a parse tree produced by <see cref="IpsParser.limitalarm"/>.
	/// </summary>
	/// <param name="context">The parse tree.</param>
	void ExitLimitalarm([NotNull] IpsParser.LimitalarmContext context);

	/// <summary>
	/// Enter a parse tree produced by <see cref="IpsParser.peakdetectalarm"/>.
	/// </summary>
	/// <param name="context">The parse tree.</param>
	void EnterPeakdetectalarm([NotNull] IpsParser.PeakdetectalarmContext context);
	/// <summary>
	/// Exit a parse tree produced by <see cref="IpsParser.peakdetectalarm"/>.
	/// </summary>
	/// <param name="context">The parse tree.</param>
	void ExitPeakdetectalarm([NotNull] IpsParser.PeakdetectalarmContext context);

	/// <summary>
	/// Enter a parse tree produced by <see cref="IpsParser.applicator"/>.
	/// </summary>
	/// <param name="context">The parse tree.</param>
	void EnterApplicator([NotNull] IpsParser.ApplicatorContext context);
	/// <summary>
	/// Exit a parse tree produced by <see cref="IpsParser.applicator"/>.
	/// </summary>
	/// <param name="context">The parse tree.</param>
	void ExitApplicator([NotNull] IpsParser.ApplicatorContext context);

	/// <summary>
	/// Enter a parse tree produced by <see cref="IpsParser.interlocker"/>.
	/// </summary>
	/// <param name="context">The parse tree.</param>
	void EnterInterlocker([NotNull] IpsParser.InterlockerContext context);
	/// <summary>
	/// Exit a parse tree produced by <see cref="IpsParser.interlocker"/>.
	/// </summary>
	/// <param name="context">The parse tree.</param>
	void ExitInterlocker([NotNull] IpsParser.InterlockerContext context);

	/// <summary>
	/// Enter a parse tree produced by <see cref="IpsParser.partlogger"/>.
	/// </summary>
	/// <param name="context">The parse tree.</param>
	void EnterPartlogger([NotNull] IpsParser.PartloggerContext context);
	/// <summary>
	/// Exit a parse tree produced by <see cref="IpsParser.partlogger"/>.
	/// </summary>
	/// <param name="context">The parse tree.</param>
	void ExitPartlogger([NotNull] IpsParser.PartloggerContext context);

	/// <summary>
	/// Enter a parse tree produced by <see cref="IpsParser.brushdevice"/>.
	/// </summary>
	/// <param name="context">The parse tree.</param>
	void EnterBrushdevice([NotNull] IpsParser.BrushdeviceContext context);
	/// <summary>
	/// Exit a parse tree produced by <see cref="IpsParser.brushdevice"/>.
	/// </summary>
	/// <param name="context">The parse tree.</param>
	void ExitBrushdevice([NotNull] IpsParser.BrushdeviceContext context);

	/// <summary>
	/// Enter a parse tree produced by <see cref="IpsParser.batchengine"/>.
	/// </summary>
	/// <param name="context">The parse tree.</param>
	void EnterBatchengine([NotNull] IpsParser.BatchengineContext context);
	/// <summary>
	/// Exit a parse tree produced by <see cref="IpsParser.batchengine"/>.
	/// </summary>
	/// <param name="context">The parse tree.</param>
	void ExitBatchengine([NotNull] IpsParser.BatchengineContext context);

	/// <summary>
	/// Enter a parse tree produced by <see cref="IpsParser.mcengine"/>.
	/// </summary>
	/// <param name="context">The parse tree.</param>
	void EnterMcengine([NotNull] IpsParser.McengineContext context);
	/// <summary>
	/// Exit a parse tree produced by <see cref="IpsParser.mcengine"/>.
	/// </summary>
	/// <param name="context">The parse tree.</param>
	void ExitMcengine([NotNull] IpsParser.McengineContext context);

	/// <summary>
	/// Enter a parse tree produced by <see cref="IpsParser.variabledevice"/>.
	/// </summary>
	/// <param name="context">The parse tree.</param>
	void EnterVariabledevice([NotNull] IpsParser.VariabledeviceContext context);
	/// <summary>
	/// Exit a parse tree produced by <see cref="IpsParser.variabledevice"/>.
	/// </summary>
	/// <param name="context">The parse tree.</param>
	void ExitVariabledevice([NotNull] IpsParser.VariabledeviceContext context);

	/// <summary>
	/// Enter a parse tree produced by <see cref="IpsParser.logicdevice"/>.
	/// </summary>
	/// <param name="context">The parse tree.</param>
	void EnterLogicdevice([NotNull] IpsParser.LogicdeviceContext context);
	/// <summary>
	/// Exit a parse tree produced by <see cref="IpsParser.logicdevice"/>.
	/// </summary>
	/// <param name="context">The parse tree.</param>
	void ExitLogicdevice([NotNull] IpsParser.LogicdeviceContext context);

	/// <summary>
	/// Enter a parse tree produced by <see cref="IpsParser.filterdevice"/>.
	/// </summary>
	/// <param name="context">The parse tree.</param>
	void EnterFilterdevice([NotNull] IpsParser.FilterdeviceContext context);
	/// <summary>
	/// Exit a parse tree produced by <see cref="IpsParser.filterdevice"/>.
	/// </summary>
	/// <param name="context">The parse tree.</param>
	void ExitFilterdevice([NotNull] IpsParser.FilterdeviceContext context);

	/// <summary>
	/// Enter a parse tree produced by <see cref="IpsParser.ipolaxis"/>.
	/// </summary>
	/// <param name="context">The parse tree.</param>
	void EnterIpolaxis([NotNull] IpsParser.IpolaxisContext context);
	/// <summary>
	/// Exit a parse tree produced by <see cref="IpsParser.ipolaxis"/>.
	/// </summary>
	/// <param name="context">The parse tree.</param>
	void ExitIpolaxis([NotNull] IpsParser.IpolaxisContext context);

	/// <summary>
	/// Enter a parse tree produced by <see cref="IpsParser.selectorfilter"/>.
	/// </summary>
	/// <param name="context">The parse tree.</param>
	void EnterSelectorfilter([NotNull] IpsParser.SelectorfilterContext context);
	/// <summary>
	/// Exit a parse tree produced by <see cref="IpsParser.selectorfilter"/>.
	/// </summary>
	/// <param name="context">The parse tree.</param>
	void ExitSelectorfilter([NotNull] IpsParser.SelectorfilterContext context);

	/// <summary>
	/// Enter a parse tree produced by <see cref="IpsParser.parameter"/>.
	/// </summary>
	/// <param name="context">The parse tree.</param>
	void EnterParameter([NotNull] IpsParser.ParameterContext context);
	/// <summary>
	/// Exit a parse tree produced by <see cref="IpsParser.parameter"/>.
	/// </summary>
	/// <param name="context">The parse tree.</param>
	void ExitParameter([NotNull] IpsParser.ParameterContext context);

	/// <summary>
	/// Enter a parse tree produced by <see cref="IpsParser.connection"/>.
	/// </summary>
	/// <param name="context">The parse tree.</param>
	void EnterConnection([NotNull] IpsParser.ConnectionContext context);
	/// <summary>
	/// Exit a parse tree produced by <see cref="IpsParser.connection"/>.
	/// </summary>
	/// <param name="context">The parse tree.</param>
	void ExitConnection([NotNull] IpsParser.ConnectionContext context);

	/// <summary>
	/// Enter a parse tree produced by <see cref="IpsParser.conveyortracker"/>.
	/// </summary>
	/// <param name="context">The parse tree.</param>
	void EnterConveyortracker([NotNull] IpsParser.ConveyortrackerContext context);
	/// <summary>
	/// Exit a parse tree produced by <see cref="IpsParser.conveyortracker"/>.
	/// </summary>
	/// <param name="context">The parse tree.</param>
	void ExitConveyortracker([NotNull] IpsParser.ConveyortrackerContext context);

	/// <summary>
	/// Enter a parse tree produced by <see cref="IpsParser.pwmdevice"/>.
	/// </summary>
	/// <param name="context">The parse tree.</param>
	void EnterPwmdevice([NotNull] IpsParser.PwmdeviceContext context);
	/// <summary>
	/// Exit a parse tree produced by <see cref="IpsParser.pwmdevice"/>.
	/// </summary>
	/// <param name="context">The parse tree.</param>
	void ExitPwmdevice([NotNull] IpsParser.PwmdeviceContext context);

	/// <summary>
	/// Enter a parse tree produced by <see cref="IpsParser.pulseMixer"/>.
	/// </summary>
	/// <param name="context">The parse tree.</param>
	void EnterPulseMixer([NotNull] IpsParser.PulseMixerContext context);
	/// <summary>
	/// Exit a parse tree produced by <see cref="IpsParser.pulseMixer"/>.
	/// </summary>
	/// <param name="context">The parse tree.</param>
	void ExitPulseMixer([NotNull] IpsParser.PulseMixerContext context);

	/// <summary>
	/// Enter a parse tree produced by <see cref="IpsParser.coarseencoder"/>.
	/// </summary>
	/// <param name="context">The parse tree.</param>
	void EnterCoarseencoder([NotNull] IpsParser.CoarseencoderContext context);
	/// <summary>
	/// Exit a parse tree produced by <see cref="IpsParser.coarseencoder"/>.
	/// </summary>
	/// <param name="context">The parse tree.</param>
	void ExitCoarseencoder([NotNull] IpsParser.CoarseencoderContext context);

	/// <summary>
	/// Enter a parse tree produced by <see cref="IpsParser.imsdevice"/>.
	/// </summary>
	/// <param name="context">The parse tree.</param>
	void EnterImsdevice([NotNull] IpsParser.ImsdeviceContext context);
	/// <summary>
	/// Exit a parse tree produced by <see cref="IpsParser.imsdevice"/>.
	/// </summary>
	/// <param name="context">The parse tree.</param>
	void ExitImsdevice([NotNull] IpsParser.ImsdeviceContext context);

	/// <summary>
	/// Enter a parse tree produced by <see cref="IpsParser.lcm"/>.
	/// </summary>
	/// <param name="context">The parse tree.</param>
	void EnterLcm([NotNull] IpsParser.LcmContext context);
	/// <summary>
	/// Exit a parse tree produced by <see cref="IpsParser.lcm"/>.
	/// </summary>
	/// <param name="context">The parse tree.</param>
	void ExitLcm([NotNull] IpsParser.LcmContext context);

	/// <summary>
	/// Enter a parse tree produced by <see cref="IpsParser.elog"/>.
	/// </summary>
	/// <param name="context">The parse tree.</param>
	void EnterElog([NotNull] IpsParser.ElogContext context);
	/// <summary>
	/// Exit a parse tree produced by <see cref="IpsParser.elog"/>.
	/// </summary>
	/// <param name="context">The parse tree.</param>
	void ExitElog([NotNull] IpsParser.ElogContext context);

	/// <summary>
	/// Enter a parse tree produced by <see cref="IpsParser.elogSection"/>.
	/// </summary>
	/// <param name="context">The parse tree.</param>
	void EnterElogSection([NotNull] IpsParser.ElogSectionContext context);
	/// <summary>
	/// Exit a parse tree produced by <see cref="IpsParser.elogSection"/>.
	/// </summary>
	/// <param name="context">The parse tree.</param>
	void ExitElogSection([NotNull] IpsParser.ElogSectionContext context);

	/// <summary>
	/// Enter a parse tree produced by <see cref="IpsParser.iircoeffSection"/>.
	/// </summary>
	/// <param name="context">The parse tree.</param>
	void EnterIircoeffSection([NotNull] IpsParser.IircoeffSectionContext context);
	/// <summary>
	/// Exit a parse tree produced by <see cref="IpsParser.iircoeffSection"/>.
	/// </summary>
	/// <param name="context">The parse tree.</param>
	void ExitIircoeffSection([NotNull] IpsParser.IircoeffSectionContext context);

	/// <summary>
	/// Enter a parse tree produced by <see cref="IpsParser.iirFilterSection"/>.
	/// </summary>
	/// <param name="context">The parse tree.</param>
	void EnterIirFilterSection([NotNull] IpsParser.IirFilterSectionContext context);
	/// <summary>
	/// Exit a parse tree produced by <see cref="IpsParser.iirFilterSection"/>.
	/// </summary>
	/// <param name="context">The parse tree.</param>
	void ExitIirFilterSection([NotNull] IpsParser.IirFilterSectionContext context);

	/// <summary>
	/// Enter a parse tree produced by <see cref="IpsParser.linearcurveSection"/>.
	/// </summary>
	/// <param name="context">The parse tree.</param>
	void EnterLinearcurveSection([NotNull] IpsParser.LinearcurveSectionContext context);
	/// <summary>
	/// Exit a parse tree produced by <see cref="IpsParser.linearcurveSection"/>.
	/// </summary>
	/// <param name="context">The parse tree.</param>
	void ExitLinearcurveSection([NotNull] IpsParser.LinearcurveSectionContext context);

	/// <summary>
	/// Enter a parse tree produced by <see cref="IpsParser.indexTableSection"/>.
	/// </summary>
	/// <param name="context">The parse tree.</param>
	void EnterIndexTableSection([NotNull] IpsParser.IndexTableSectionContext context);
	/// <summary>
	/// Exit a parse tree produced by <see cref="IpsParser.indexTableSection"/>.
	/// </summary>
	/// <param name="context">The parse tree.</param>
	void ExitIndexTableSection([NotNull] IpsParser.IndexTableSectionContext context);

	/// <summary>
	/// Enter a parse tree produced by <see cref="IpsParser.meanFilterSection"/>.
	/// </summary>
	/// <param name="context">The parse tree.</param>
	void EnterMeanFilterSection([NotNull] IpsParser.MeanFilterSectionContext context);
	/// <summary>
	/// Exit a parse tree produced by <see cref="IpsParser.meanFilterSection"/>.
	/// </summary>
	/// <param name="context">The parse tree.</param>
	void ExitMeanFilterSection([NotNull] IpsParser.MeanFilterSectionContext context);

	/// <summary>
	/// Enter a parse tree produced by <see cref="IpsParser.strobedeviceSection"/>.
	/// </summary>
	/// <param name="context">The parse tree.</param>
	void EnterStrobedeviceSection([NotNull] IpsParser.StrobedeviceSectionContext context);
	/// <summary>
	/// Exit a parse tree produced by <see cref="IpsParser.strobedeviceSection"/>.
	/// </summary>
	/// <param name="context">The parse tree.</param>
	void ExitStrobedeviceSection([NotNull] IpsParser.StrobedeviceSectionContext context);

	/// <summary>
	/// Enter a parse tree produced by <see cref="IpsParser.sensorSection"/>.
	/// </summary>
	/// <param name="context">The parse tree.</param>
	void EnterSensorSection([NotNull] IpsParser.SensorSectionContext context);
	/// <summary>
	/// Exit a parse tree produced by <see cref="IpsParser.sensorSection"/>.
	/// </summary>
	/// <param name="context">The parse tree.</param>
	void ExitSensorSection([NotNull] IpsParser.SensorSectionContext context);

	/// <summary>
	/// Enter a parse tree produced by <see cref="IpsParser.venturiSensorSection"/>.
	/// </summary>
	/// <param name="context">The parse tree.</param>
	void EnterVenturiSensorSection([NotNull] IpsParser.VenturiSensorSectionContext context);
	/// <summary>
	/// Exit a parse tree produced by <see cref="IpsParser.venturiSensorSection"/>.
	/// </summary>
	/// <param name="context">The parse tree.</param>
	void ExitVenturiSensorSection([NotNull] IpsParser.VenturiSensorSectionContext context);

	/// <summary>
	/// Enter a parse tree produced by <see cref="IpsParser.actuatorSection"/>.
	/// </summary>
	/// <param name="context">The parse tree.</param>
	void EnterActuatorSection([NotNull] IpsParser.ActuatorSectionContext context);
	/// <summary>
	/// Exit a parse tree produced by <see cref="IpsParser.actuatorSection"/>.
	/// </summary>
	/// <param name="context">The parse tree.</param>
	void ExitActuatorSection([NotNull] IpsParser.ActuatorSectionContext context);

	/// <summary>
	/// Enter a parse tree produced by <see cref="IpsParser.regulatorSection"/>.
	/// </summary>
	/// <param name="context">The parse tree.</param>
	void EnterRegulatorSection([NotNull] IpsParser.RegulatorSectionContext context);
	/// <summary>
	/// Exit a parse tree produced by <see cref="IpsParser.regulatorSection"/>.
	/// </summary>
	/// <param name="context">The parse tree.</param>
	void ExitRegulatorSection([NotNull] IpsParser.RegulatorSectionContext context);

	/// <summary>
	/// Enter a parse tree produced by <see cref="IpsParser.bellregulatorSection"/>.
	/// </summary>
	/// <param name="context">The parse tree.</param>
	void EnterBellregulatorSection([NotNull] IpsParser.BellregulatorSectionContext context);
	/// <summary>
	/// Exit a parse tree produced by <see cref="IpsParser.bellregulatorSection"/>.
	/// </summary>
	/// <param name="context">The parse tree.</param>
	void ExitBellregulatorSection([NotNull] IpsParser.BellregulatorSectionContext context);

	/// <summary>
	/// Enter a parse tree produced by <see cref="IpsParser.hvdControllerSection"/>.
	/// </summary>
	/// <param name="context">The parse tree.</param>
	void EnterHvdControllerSection([NotNull] IpsParser.HvdControllerSectionContext context);
	/// <summary>
	/// Exit a parse tree produced by <see cref="IpsParser.hvdControllerSection"/>.
	/// </summary>
	/// <param name="context">The parse tree.</param>
	void ExitHvdControllerSection([NotNull] IpsParser.HvdControllerSectionContext context);

	/// <summary>
	/// Enter a parse tree produced by <see cref="IpsParser.filterassignSection"/>.
	/// </summary>
	/// <param name="context">The parse tree.</param>
	void EnterFilterassignSection([NotNull] IpsParser.FilterassignSectionContext context);
	/// <summary>
	/// Exit a parse tree produced by <see cref="IpsParser.filterassignSection"/>.
	/// </summary>
	/// <param name="context">The parse tree.</param>
	void ExitFilterassignSection([NotNull] IpsParser.FilterassignSectionContext context);

	/// <summary>
	/// Enter a parse tree produced by <see cref="IpsParser.selectorSection"/>.
	/// </summary>
	/// <param name="context">The parse tree.</param>
	void EnterSelectorSection([NotNull] IpsParser.SelectorSectionContext context);
	/// <summary>
	/// Exit a parse tree produced by <see cref="IpsParser.selectorSection"/>.
	/// </summary>
	/// <param name="context">The parse tree.</param>
	void ExitSelectorSection([NotNull] IpsParser.SelectorSectionContext context);

	/// <summary>
	/// Enter a parse tree produced by <see cref="IpsParser.mixerSection"/>.
	/// </summary>
	/// <param name="context">The parse tree.</param>
	void EnterMixerSection([NotNull] IpsParser.MixerSectionContext context);
	/// <summary>
	/// Exit a parse tree produced by <see cref="IpsParser.mixerSection"/>.
	/// </summary>
	/// <param name="context">The parse tree.</param>
	void ExitMixerSection([NotNull] IpsParser.MixerSectionContext context);

	/// <summary>
	/// Enter a parse tree produced by <see cref="IpsParser.potlifealarmSection"/>.
	/// </summary>
	/// <param name="context">The parse tree.</param>
	void EnterPotlifealarmSection([NotNull] IpsParser.PotlifealarmSectionContext context);
	/// <summary>
	/// Exit a parse tree produced by <see cref="IpsParser.potlifealarmSection"/>.
	/// </summary>
	/// <param name="context">The parse tree.</param>
	void ExitPotlifealarmSection([NotNull] IpsParser.PotlifealarmSectionContext context);

	/// <summary>
	/// Enter a parse tree produced by <see cref="IpsParser.deviationalarmSection"/>.
	/// </summary>
	/// <param name="context">The parse tree.</param>
	void EnterDeviationalarmSection([NotNull] IpsParser.DeviationalarmSectionContext context);
	/// <summary>
	/// Exit a parse tree produced by <see cref="IpsParser.deviationalarmSection"/>.
	/// </summary>
	/// <param name="context">The parse tree.</param>
	void ExitDeviationalarmSection([NotNull] IpsParser.DeviationalarmSectionContext context);

	/// <summary>
	/// Enter a parse tree produced by <see cref="IpsParser.limitalarmSection"/>.
	/// </summary>
	/// <param name="context">The parse tree.</param>
	void EnterLimitalarmSection([NotNull] IpsParser.LimitalarmSectionContext context);
	/// <summary>
	/// Exit a parse tree produced by <see cref="IpsParser.limitalarmSection"/>.
	/// </summary>
	/// <param name="context">The parse tree.</param>
	void ExitLimitalarmSection([NotNull] IpsParser.LimitalarmSectionContext context);

	/// <summary>
	/// Enter a parse tree produced by <see cref="IpsParser.peakdetectalarmSection"/>.
	/// </summary>
	/// <param name="context">The parse tree.</param>
	void EnterPeakdetectalarmSection([NotNull] IpsParser.PeakdetectalarmSectionContext context);
	/// <summary>
	/// Exit a parse tree produced by <see cref="IpsParser.peakdetectalarmSection"/>.
	/// </summary>
	/// <param name="context">The parse tree.</param>
	void ExitPeakdetectalarmSection([NotNull] IpsParser.PeakdetectalarmSectionContext context);

	/// <summary>
	/// Enter a parse tree produced by <see cref="IpsParser.applicatorSection"/>.
	/// </summary>
	/// <param name="context">The parse tree.</param>
	void EnterApplicatorSection([NotNull] IpsParser.ApplicatorSectionContext context);
	/// <summary>
	/// Exit a parse tree produced by <see cref="IpsParser.applicatorSection"/>.
	/// </summary>
	/// <param name="context">The parse tree.</param>
	void ExitApplicatorSection([NotNull] IpsParser.ApplicatorSectionContext context);

	/// <summary>
	/// Enter a parse tree produced by <see cref="IpsParser.interlockerSection"/>.
	/// </summary>
	/// <param name="context">The parse tree.</param>
	void EnterInterlockerSection([NotNull] IpsParser.InterlockerSectionContext context);
	/// <summary>
	/// Exit a parse tree produced by <see cref="IpsParser.interlockerSection"/>.
	/// </summary>
	/// <param name="context">The parse tree.</param>
	void ExitInterlockerSection([NotNull] IpsParser.InterlockerSectionContext context);

	/// <summary>
	/// Enter a parse tree produced by <see cref="IpsParser.partloggerSection"/>.
	/// </summary>
	/// <param name="context">The parse tree.</param>
	void EnterPartloggerSection([NotNull] IpsParser.PartloggerSectionContext context);
	/// <summary>
	/// Exit a parse tree produced by <see cref="IpsParser.partloggerSection"/>.
	/// </summary>
	/// <param name="context">The parse tree.</param>
	void ExitPartloggerSection([NotNull] IpsParser.PartloggerSectionContext context);

	/// <summary>
	/// Enter a parse tree produced by <see cref="IpsParser.brushdeviceSection"/>.
	/// </summary>
	/// <param name="context">The parse tree.</param>
	void EnterBrushdeviceSection([NotNull] IpsParser.BrushdeviceSectionContext context);
	/// <summary>
	/// Exit a parse tree produced by <see cref="IpsParser.brushdeviceSection"/>.
	/// </summary>
	/// <param name="context">The parse tree.</param>
	void ExitBrushdeviceSection([NotNull] IpsParser.BrushdeviceSectionContext context);

	/// <summary>
	/// Enter a parse tree produced by <see cref="IpsParser.batchengineSection"/>.
	/// </summary>
	/// <param name="context">The parse tree.</param>
	void EnterBatchengineSection([NotNull] IpsParser.BatchengineSectionContext context);
	/// <summary>
	/// Exit a parse tree produced by <see cref="IpsParser.batchengineSection"/>.
	/// </summary>
	/// <param name="context">The parse tree.</param>
	void ExitBatchengineSection([NotNull] IpsParser.BatchengineSectionContext context);

	/// <summary>
	/// Enter a parse tree produced by <see cref="IpsParser.mcengineSection"/>.
	/// </summary>
	/// <param name="context">The parse tree.</param>
	void EnterMcengineSection([NotNull] IpsParser.McengineSectionContext context);
	/// <summary>
	/// Exit a parse tree produced by <see cref="IpsParser.mcengineSection"/>.
	/// </summary>
	/// <param name="context">The parse tree.</param>
	void ExitMcengineSection([NotNull] IpsParser.McengineSectionContext context);

	/// <summary>
	/// Enter a parse tree produced by <see cref="IpsParser.variabledeviceSection"/>.
	/// </summary>
	/// <param name="context">The parse tree.</param>
	void EnterVariabledeviceSection([NotNull] IpsParser.VariabledeviceSectionContext context);
	/// <summary>
	/// Exit a parse tree produced by <see cref="IpsParser.variabledeviceSection"/>.
	/// </summary>
	/// <param name="context">The parse tree.</param>
	void ExitVariabledeviceSection([NotNull] IpsParser.VariabledeviceSectionContext context);

	/// <summary>
	/// Enter a parse tree produced by <see cref="IpsParser.logicdeviceSection"/>.
	/// </summary>
	/// <param name="context">The parse tree.</param>
	void EnterLogicdeviceSection([NotNull] IpsParser.LogicdeviceSectionContext context);
	/// <summary>
	/// Exit a parse tree produced by <see cref="IpsParser.logicdeviceSection"/>.
	/// </summary>
	/// <param name="context">The parse tree.</param>
	void ExitLogicdeviceSection([NotNull] IpsParser.LogicdeviceSectionContext context);

	/// <summary>
	/// Enter a parse tree produced by <see cref="IpsParser.filterdeviceSection"/>.
	/// </summary>
	/// <param name="context">The parse tree.</param>
	void EnterFilterdeviceSection([NotNull] IpsParser.FilterdeviceSectionContext context);
	/// <summary>
	/// Exit a parse tree produced by <see cref="IpsParser.filterdeviceSection"/>.
	/// </summary>
	/// <param name="context">The parse tree.</param>
	void ExitFilterdeviceSection([NotNull] IpsParser.FilterdeviceSectionContext context);

	/// <summary>
	/// Enter a parse tree produced by <see cref="IpsParser.ipolaxisSection"/>.
	/// </summary>
	/// <param name="context">The parse tree.</param>
	void EnterIpolaxisSection([NotNull] IpsParser.IpolaxisSectionContext context);
	/// <summary>
	/// Exit a parse tree produced by <see cref="IpsParser.ipolaxisSection"/>.
	/// </summary>
	/// <param name="context">The parse tree.</param>
	void ExitIpolaxisSection([NotNull] IpsParser.IpolaxisSectionContext context);

	/// <summary>
	/// Enter a parse tree produced by <see cref="IpsParser.selectorfilterSection"/>.
	/// </summary>
	/// <param name="context">The parse tree.</param>
	void EnterSelectorfilterSection([NotNull] IpsParser.SelectorfilterSectionContext context);
	/// <summary>
	/// Exit a parse tree produced by <see cref="IpsParser.selectorfilterSection"/>.
	/// </summary>
	/// <param name="context">The parse tree.</param>
	void ExitSelectorfilterSection([NotNull] IpsParser.SelectorfilterSectionContext context);

	/// <summary>
	/// Enter a parse tree produced by <see cref="IpsParser.parameterSection"/>.
	/// </summary>
	/// <param name="context">The parse tree.</param>
	void EnterParameterSection([NotNull] IpsParser.ParameterSectionContext context);
	/// <summary>
	/// Exit a parse tree produced by <see cref="IpsParser.parameterSection"/>.
	/// </summary>
	/// <param name="context">The parse tree.</param>
	void ExitParameterSection([NotNull] IpsParser.ParameterSectionContext context);

	/// <summary>
	/// Enter a parse tree produced by <see cref="IpsParser.connectionSection"/>.
	/// </summary>
	/// <param name="context">The parse tree.</param>
	void EnterConnectionSection([NotNull] IpsParser.ConnectionSectionContext context);
	/// <summary>
	/// Exit a parse tree produced by <see cref="IpsParser.connectionSection"/>.
	/// </summary>
	/// <param name="context">The parse tree.</param>
	void ExitConnectionSection([NotNull] IpsParser.ConnectionSectionContext context);

	/// <summary>
	/// Enter a parse tree produced by <see cref="IpsParser.conveyortrackerSection"/>.
	/// </summary>
	/// <param name="context">The parse tree.</param>
	void EnterConveyortrackerSection([NotNull] IpsParser.ConveyortrackerSectionContext context);
	/// <summary>
	/// Exit a parse tree produced by <see cref="IpsParser.conveyortrackerSection"/>.
	/// </summary>
	/// <param name="context">The parse tree.</param>
	void ExitConveyortrackerSection([NotNull] IpsParser.ConveyortrackerSectionContext context);

	/// <summary>
	/// Enter a parse tree produced by <see cref="IpsParser.pwmdeviceSection"/>.
	/// </summary>
	/// <param name="context">The parse tree.</param>
	void EnterPwmdeviceSection([NotNull] IpsParser.PwmdeviceSectionContext context);
	/// <summary>
	/// Exit a parse tree produced by <see cref="IpsParser.pwmdeviceSection"/>.
	/// </summary>
	/// <param name="context">The parse tree.</param>
	void ExitPwmdeviceSection([NotNull] IpsParser.PwmdeviceSectionContext context);

	/// <summary>
	/// Enter a parse tree produced by <see cref="IpsParser.pulseMixerSection"/>.
	/// </summary>
	/// <param name="context">The parse tree.</param>
	void EnterPulseMixerSection([NotNull] IpsParser.PulseMixerSectionContext context);
	/// <summary>
	/// Exit a parse tree produced by <see cref="IpsParser.pulseMixerSection"/>.
	/// </summary>
	/// <param name="context">The parse tree.</param>
	void ExitPulseMixerSection([NotNull] IpsParser.PulseMixerSectionContext context);

	/// <summary>
	/// Enter a parse tree produced by <see cref="IpsParser.coarseencoderSection"/>.
	/// </summary>
	/// <param name="context">The parse tree.</param>
	void EnterCoarseencoderSection([NotNull] IpsParser.CoarseencoderSectionContext context);
	/// <summary>
	/// Exit a parse tree produced by <see cref="IpsParser.coarseencoderSection"/>.
	/// </summary>
	/// <param name="context">The parse tree.</param>
	void ExitCoarseencoderSection([NotNull] IpsParser.CoarseencoderSectionContext context);

	/// <summary>
	/// Enter a parse tree produced by <see cref="IpsParser.imsdeviceSection"/>.
	/// </summary>
	/// <param name="context">The parse tree.</param>
	void EnterImsdeviceSection([NotNull] IpsParser.ImsdeviceSectionContext context);
	/// <summary>
	/// Exit a parse tree produced by <see cref="IpsParser.imsdeviceSection"/>.
	/// </summary>
	/// <param name="context">The parse tree.</param>
	void ExitImsdeviceSection([NotNull] IpsParser.ImsdeviceSectionContext context);

	/// <summary>
	/// Enter a parse tree produced by <see cref="IpsParser.lcmSection"/>.
	/// </summary>
	/// <param name="context">The parse tree.</param>
	void EnterLcmSection([NotNull] IpsParser.LcmSectionContext context);
	/// <summary>
	/// Exit a parse tree produced by <see cref="IpsParser.lcmSection"/>.
	/// </summary>
	/// <param name="context">The parse tree.</param>
	void ExitLcmSection([NotNull] IpsParser.LcmSectionContext context);

	/// <summary>
	/// Enter a parse tree produced by <see cref="IpsParser.configOption"/>.
	/// </summary>
	/// <param name="context">The parse tree.</param>
	void EnterConfigOption([NotNull] IpsParser.ConfigOptionContext context);
	/// <summary>
	/// Exit a parse tree produced by <see cref="IpsParser.configOption"/>.
	/// </summary>
	/// <param name="context">The parse tree.</param>
	void ExitConfigOption([NotNull] IpsParser.ConfigOptionContext context);

	/// <summary>
	/// Enter a parse tree produced by <see cref="IpsParser.configFile"/>.
	/// </summary>
	/// <param name="context">The parse tree.</param>
	void EnterConfigFile([NotNull] IpsParser.ConfigFileContext context);
	/// <summary>
	/// Exit a parse tree produced by <see cref="IpsParser.configFile"/>.
	/// </summary>
	/// <param name="context">The parse tree.</param>
	void ExitConfigFile([NotNull] IpsParser.ConfigFileContext context);
}
