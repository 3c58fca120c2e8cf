using System;
using Antlr4.Runtime.Misc;
using Antlr4.Runtime.Tree;

/// <summary>
/// This class provides an empty implementation of <see cref="IIpsParserListener"/>,
/// which can be extended to create a listener which only needs to handle a subset
/// of the available methods.
/// </summary>
[System.CodeDom.Compiler.GeneratedCode("ANTLR", "4.7.2")]
[System.CLSCompliant(false)]
public  class IpsParserBaseListener : IIpsParserListener {

	/// <summary>
	/// Enter a parse tree produced by <see cref="IpsParser.devName"/>.
	/// <para>
	/// The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void EnterDevName([NotNull] IpsParser.DevNameContext context) { }
	/// <summary>
	/// Exit a parse tree produced by <see cref="IpsParser.devName"/>.
	/// <para>
	/// The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void ExitDevName([NotNull] IpsParser.DevNameContext context) { }
	/// <summary>
	/// Enter a parse tree produced by <see cref="IpsParser.fileName"/>.
	/// <para>
	/// The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void EnterFileName([NotNull] IpsParser.FileNameContext context) { }
	/// <summary>
	/// Exit a parse tree produced by <see cref="IpsParser.fileName"/>.
	/// <para>
	/// The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void ExitFileName([NotNull] IpsParser.FileNameContext context) { }
	/// <summary>
	/// Enter a parse tree produced by <see cref="IpsParser.signalName"/>.
	/// <para>
	/// The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void EnterSignalName([NotNull] IpsParser.SignalNameContext context) { }
	/// <summary>
	/// Exit a parse tree produced by <see cref="IpsParser.signalName"/>.
	/// <para>
	/// The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void ExitSignalName([NotNull] IpsParser.SignalNameContext context) { }
	/// <summary>
	/// Enter a parse tree produced by <see cref="IpsParser.devNamePath"/>.
	/// <para>
	/// The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void EnterDevNamePath([NotNull] IpsParser.DevNamePathContext context) { }
	/// <summary>
	/// Exit a parse tree produced by <see cref="IpsParser.devNamePath"/>.
	/// <para>
	/// The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void ExitDevNamePath([NotNull] IpsParser.DevNamePathContext context) { }
	/// <summary>
	/// Enter a parse tree produced by <see cref="IpsParser.devNameSignal"/>.
	/// <para>
	/// The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void EnterDevNameSignal([NotNull] IpsParser.DevNameSignalContext context) { }
	/// <summary>
	/// Exit a parse tree produced by <see cref="IpsParser.devNameSignal"/>.
	/// <para>
	/// The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void ExitDevNameSignal([NotNull] IpsParser.DevNameSignalContext context) { }
	/// <summary>
	/// Enter a parse tree produced by the <c>number</c>
	/// labeled alternative in <see cref="IpsParser.value"/>.
	/// <para>
	/// The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void EnterNumber([NotNull] IpsParser.NumberContext context) { }
	/// <summary>
	/// Exit a parse tree produced by the <c>number</c>
	/// labeled alternative in <see cref="IpsParser.value"/>.
	/// <para>
	/// The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void ExitNumber([NotNull] IpsParser.NumberContext context) { }
	/// <summary>
	/// Enter a parse tree produced by the <c>nameParam</c>
	/// labeled alternative in <see cref="IpsParser.value"/>.
	/// <para>
	/// The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void EnterNameParam([NotNull] IpsParser.NameParamContext context) { }
	/// <summary>
	/// Exit a parse tree produced by the <c>nameParam</c>
	/// labeled alternative in <see cref="IpsParser.value"/>.
	/// <para>
	/// The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void ExitNameParam([NotNull] IpsParser.NameParamContext context) { }
	/// <summary>
	/// Enter a parse tree produced by the <c>useFileParam</c>
	/// labeled alternative in <see cref="IpsParser.value"/>.
	/// <para>
	/// The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void EnterUseFileParam([NotNull] IpsParser.UseFileParamContext context) { }
	/// <summary>
	/// Exit a parse tree produced by the <c>useFileParam</c>
	/// labeled alternative in <see cref="IpsParser.value"/>.
	/// <para>
	/// The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void ExitUseFileParam([NotNull] IpsParser.UseFileParamContext context) { }
	/// <summary>
	/// Enter a parse tree produced by the <c>useInputParam</c>
	/// labeled alternative in <see cref="IpsParser.value"/>.
	/// <para>
	/// The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void EnterUseInputParam([NotNull] IpsParser.UseInputParamContext context) { }
	/// <summary>
	/// Exit a parse tree produced by the <c>useInputParam</c>
	/// labeled alternative in <see cref="IpsParser.value"/>.
	/// <para>
	/// The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void ExitUseInputParam([NotNull] IpsParser.UseInputParamContext context) { }
	/// <summary>
	/// Enter a parse tree produced by <see cref="IpsParser.use_toggle"/>.
	/// <para>
	/// The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void EnterUse_toggle([NotNull] IpsParser.Use_toggleContext context) { }
	/// <summary>
	/// Exit a parse tree produced by <see cref="IpsParser.use_toggle"/>.
	/// <para>
	/// The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void ExitUse_toggle([NotNull] IpsParser.Use_toggleContext context) { }
	/// <summary>
	/// Enter a parse tree produced by <see cref="IpsParser.b0Param"/>.
	/// <para>
	/// The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void EnterB0Param([NotNull] IpsParser.B0ParamContext context) { }
	/// <summary>
	/// Exit a parse tree produced by <see cref="IpsParser.b0Param"/>.
	/// <para>
	/// The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void ExitB0Param([NotNull] IpsParser.B0ParamContext context) { }
	/// <summary>
	/// Enter a parse tree produced by <see cref="IpsParser.b1Param"/>.
	/// <para>
	/// The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void EnterB1Param([NotNull] IpsParser.B1ParamContext context) { }
	/// <summary>
	/// Exit a parse tree produced by <see cref="IpsParser.b1Param"/>.
	/// <para>
	/// The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void ExitB1Param([NotNull] IpsParser.B1ParamContext context) { }
	/// <summary>
	/// Enter a parse tree produced by <see cref="IpsParser.b2Param"/>.
	/// <para>
	/// The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void EnterB2Param([NotNull] IpsParser.B2ParamContext context) { }
	/// <summary>
	/// Exit a parse tree produced by <see cref="IpsParser.b2Param"/>.
	/// <para>
	/// The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void ExitB2Param([NotNull] IpsParser.B2ParamContext context) { }
	/// <summary>
	/// Enter a parse tree produced by <see cref="IpsParser.a1Param"/>.
	/// <para>
	/// The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void EnterA1Param([NotNull] IpsParser.A1ParamContext context) { }
	/// <summary>
	/// Exit a parse tree produced by <see cref="IpsParser.a1Param"/>.
	/// <para>
	/// The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void ExitA1Param([NotNull] IpsParser.A1ParamContext context) { }
	/// <summary>
	/// Enter a parse tree produced by <see cref="IpsParser.a2Param"/>.
	/// <para>
	/// The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void EnterA2Param([NotNull] IpsParser.A2ParamContext context) { }
	/// <summary>
	/// Exit a parse tree produced by <see cref="IpsParser.a2Param"/>.
	/// <para>
	/// The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void ExitA2Param([NotNull] IpsParser.A2ParamContext context) { }
	/// <summary>
	/// Enter a parse tree produced by <see cref="IpsParser.use_coeff"/>.
	/// <para>
	/// The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void EnterUse_coeff([NotNull] IpsParser.Use_coeffContext context) { }
	/// <summary>
	/// Exit a parse tree produced by <see cref="IpsParser.use_coeff"/>.
	/// <para>
	/// The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void ExitUse_coeff([NotNull] IpsParser.Use_coeffContext context) { }
	/// <summary>
	/// Enter a parse tree produced by <see cref="IpsParser.size"/>.
	/// <para>
	/// The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void EnterSize([NotNull] IpsParser.SizeContext context) { }
	/// <summary>
	/// Exit a parse tree produced by <see cref="IpsParser.size"/>.
	/// <para>
	/// The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void ExitSize([NotNull] IpsParser.SizeContext context) { }
	/// <summary>
	/// Enter a parse tree produced by <see cref="IpsParser.offset"/>.
	/// <para>
	/// The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void EnterOffset([NotNull] IpsParser.OffsetContext context) { }
	/// <summary>
	/// Exit a parse tree produced by <see cref="IpsParser.offset"/>.
	/// <para>
	/// The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void ExitOffset([NotNull] IpsParser.OffsetContext context) { }
	/// <summary>
	/// Enter a parse tree produced by <see cref="IpsParser.factor"/>.
	/// <para>
	/// The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void EnterFactor([NotNull] IpsParser.FactorContext context) { }
	/// <summary>
	/// Exit a parse tree produced by <see cref="IpsParser.factor"/>.
	/// <para>
	/// The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void ExitFactor([NotNull] IpsParser.FactorContext context) { }
	/// <summary>
	/// Enter a parse tree produced by <see cref="IpsParser.unit"/>.
	/// <para>
	/// The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void EnterUnit([NotNull] IpsParser.UnitContext context) { }
	/// <summary>
	/// Exit a parse tree produced by <see cref="IpsParser.unit"/>.
	/// <para>
	/// The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void ExitUnit([NotNull] IpsParser.UnitContext context) { }
	/// <summary>
	/// Enter a parse tree produced by <see cref="IpsParser.use_curve"/>.
	/// <para>
	/// The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void EnterUse_curve([NotNull] IpsParser.Use_curveContext context) { }
	/// <summary>
	/// Exit a parse tree produced by <see cref="IpsParser.use_curve"/>.
	/// <para>
	/// The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void ExitUse_curve([NotNull] IpsParser.Use_curveContext context) { }
	/// <summary>
	/// Enter a parse tree produced by <see cref="IpsParser.use_prsens"/>.
	/// <para>
	/// The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void EnterUse_prsens([NotNull] IpsParser.Use_prsensContext context) { }
	/// <summary>
	/// Exit a parse tree produced by <see cref="IpsParser.use_prsens"/>.
	/// <para>
	/// The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void ExitUse_prsens([NotNull] IpsParser.Use_prsensContext context) { }
	/// <summary>
	/// Enter a parse tree produced by <see cref="IpsParser.use_dpsens"/>.
	/// <para>
	/// The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void EnterUse_dpsens([NotNull] IpsParser.Use_dpsensContext context) { }
	/// <summary>
	/// Exit a parse tree produced by <see cref="IpsParser.use_dpsens"/>.
	/// <para>
	/// The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void ExitUse_dpsens([NotNull] IpsParser.Use_dpsensContext context) { }
	/// <summary>
	/// Enter a parse tree produced by <see cref="IpsParser.orif_diam"/>.
	/// <para>
	/// The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void EnterOrif_diam([NotNull] IpsParser.Orif_diamContext context) { }
	/// <summary>
	/// Exit a parse tree produced by <see cref="IpsParser.orif_diam"/>.
	/// <para>
	/// The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void ExitOrif_diam([NotNull] IpsParser.Orif_diamContext context) { }
	/// <summary>
	/// Enter a parse tree produced by <see cref="IpsParser.tube_diam"/>.
	/// <para>
	/// The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void EnterTube_diam([NotNull] IpsParser.Tube_diamContext context) { }
	/// <summary>
	/// Exit a parse tree produced by <see cref="IpsParser.tube_diam"/>.
	/// <para>
	/// The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void ExitTube_diam([NotNull] IpsParser.Tube_diamContext context) { }
	/// <summary>
	/// Enter a parse tree produced by <see cref="IpsParser.scale_fac"/>.
	/// <para>
	/// The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void EnterScale_fac([NotNull] IpsParser.Scale_facContext context) { }
	/// <summary>
	/// Exit a parse tree produced by <see cref="IpsParser.scale_fac"/>.
	/// <para>
	/// The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void ExitScale_fac([NotNull] IpsParser.Scale_facContext context) { }
	/// <summary>
	/// Enter a parse tree produced by <see cref="IpsParser.out_side"/>.
	/// <para>
	/// The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void EnterOut_side([NotNull] IpsParser.Out_sideContext context) { }
	/// <summary>
	/// Exit a parse tree produced by <see cref="IpsParser.out_side"/>.
	/// <para>
	/// The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void ExitOut_side([NotNull] IpsParser.Out_sideContext context) { }
	/// <summary>
	/// Enter a parse tree produced by <see cref="IpsParser.use_output"/>.
	/// <para>
	/// The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void EnterUse_output([NotNull] IpsParser.Use_outputContext context) { }
	/// <summary>
	/// Exit a parse tree produced by <see cref="IpsParser.use_output"/>.
	/// <para>
	/// The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void ExitUse_output([NotNull] IpsParser.Use_outputContext context) { }
	/// <summary>
	/// Enter a parse tree produced by <see cref="IpsParser.use_brake"/>.
	/// <para>
	/// The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void EnterUse_brake([NotNull] IpsParser.Use_brakeContext context) { }
	/// <summary>
	/// Exit a parse tree produced by <see cref="IpsParser.use_brake"/>.
	/// <para>
	/// The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void ExitUse_brake([NotNull] IpsParser.Use_brakeContext context) { }
	/// <summary>
	/// Enter a parse tree produced by <see cref="IpsParser.type"/>.
	/// <para>
	/// The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void EnterType([NotNull] IpsParser.TypeContext context) { }
	/// <summary>
	/// Exit a parse tree produced by <see cref="IpsParser.type"/>.
	/// <para>
	/// The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void ExitType([NotNull] IpsParser.TypeContext context) { }
	/// <summary>
	/// Enter a parse tree produced by <see cref="IpsParser.path"/>.
	/// <para>
	/// The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void EnterPath([NotNull] IpsParser.PathContext context) { }
	/// <summary>
	/// Exit a parse tree produced by <see cref="IpsParser.path"/>.
	/// <para>
	/// The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void ExitPath([NotNull] IpsParser.PathContext context) { }
	/// <summary>
	/// Enter a parse tree produced by <see cref="IpsParser.use_filter"/>.
	/// <para>
	/// The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void EnterUse_filter([NotNull] IpsParser.Use_filterContext context) { }
	/// <summary>
	/// Exit a parse tree produced by <see cref="IpsParser.use_filter"/>.
	/// <para>
	/// The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void ExitUse_filter([NotNull] IpsParser.Use_filterContext context) { }
	/// <summary>
	/// Enter a parse tree produced by <see cref="IpsParser.use_compa"/>.
	/// <para>
	/// The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void EnterUse_compa([NotNull] IpsParser.Use_compaContext context) { }
	/// <summary>
	/// Exit a parse tree produced by <see cref="IpsParser.use_compa"/>.
	/// <para>
	/// The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void ExitUse_compa([NotNull] IpsParser.Use_compaContext context) { }
	/// <summary>
	/// Enter a parse tree produced by <see cref="IpsParser.use_compb"/>.
	/// <para>
	/// The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void EnterUse_compb([NotNull] IpsParser.Use_compbContext context) { }
	/// <summary>
	/// Exit a parse tree produced by <see cref="IpsParser.use_compb"/>.
	/// <para>
	/// The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void ExitUse_compb([NotNull] IpsParser.Use_compbContext context) { }
	/// <summary>
	/// Enter a parse tree produced by <see cref="IpsParser.use_compb_actual"/>.
	/// <para>
	/// The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void EnterUse_compb_actual([NotNull] IpsParser.Use_compb_actualContext context) { }
	/// <summary>
	/// Exit a parse tree produced by <see cref="IpsParser.use_compb_actual"/>.
	/// <para>
	/// The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void ExitUse_compb_actual([NotNull] IpsParser.Use_compb_actualContext context) { }
	/// <summary>
	/// Enter a parse tree produced by <see cref="IpsParser.use_compa_actual"/>.
	/// <para>
	/// The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void EnterUse_compa_actual([NotNull] IpsParser.Use_compa_actualContext context) { }
	/// <summary>
	/// Exit a parse tree produced by <see cref="IpsParser.use_compa_actual"/>.
	/// <para>
	/// The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void ExitUse_compa_actual([NotNull] IpsParser.Use_compa_actualContext context) { }
	/// <summary>
	/// Enter a parse tree produced by <see cref="IpsParser.supervise2"/>.
	/// <para>
	/// The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void EnterSupervise2([NotNull] IpsParser.Supervise2Context context) { }
	/// <summary>
	/// Exit a parse tree produced by <see cref="IpsParser.supervise2"/>.
	/// <para>
	/// The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void ExitSupervise2([NotNull] IpsParser.Supervise2Context context) { }
	/// <summary>
	/// Enter a parse tree produced by <see cref="IpsParser.supervise"/>.
	/// <para>
	/// The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void EnterSupervise([NotNull] IpsParser.SuperviseContext context) { }
	/// <summary>
	/// Exit a parse tree produced by <see cref="IpsParser.supervise"/>.
	/// <para>
	/// The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void ExitSupervise([NotNull] IpsParser.SuperviseContext context) { }
	/// <summary>
	/// Enter a parse tree produced by <see cref="IpsParser.notifyParam"/>.
	/// <para>
	/// The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void EnterNotifyParam([NotNull] IpsParser.NotifyParamContext context) { }
	/// <summary>
	/// Exit a parse tree produced by <see cref="IpsParser.notifyParam"/>.
	/// <para>
	/// The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void ExitNotifyParam([NotNull] IpsParser.NotifyParamContext context) { }
	/// <summary>
	/// Enter a parse tree produced by <see cref="IpsParser.use_needle"/>.
	/// <para>
	/// The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void EnterUse_needle([NotNull] IpsParser.Use_needleContext context) { }
	/// <summary>
	/// Exit a parse tree produced by <see cref="IpsParser.use_needle"/>.
	/// <para>
	/// The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void ExitUse_needle([NotNull] IpsParser.Use_needleContext context) { }
	/// <summary>
	/// Enter a parse tree produced by <see cref="IpsParser.use_fluid"/>.
	/// <para>
	/// The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void EnterUse_fluid([NotNull] IpsParser.Use_fluidContext context) { }
	/// <summary>
	/// Exit a parse tree produced by <see cref="IpsParser.use_fluid"/>.
	/// <para>
	/// The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void ExitUse_fluid([NotNull] IpsParser.Use_fluidContext context) { }
	/// <summary>
	/// Enter a parse tree produced by <see cref="IpsParser.use_atom"/>.
	/// <para>
	/// The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void EnterUse_atom([NotNull] IpsParser.Use_atomContext context) { }
	/// <summary>
	/// Exit a parse tree produced by <see cref="IpsParser.use_atom"/>.
	/// <para>
	/// The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void ExitUse_atom([NotNull] IpsParser.Use_atomContext context) { }
	/// <summary>
	/// Enter a parse tree produced by <see cref="IpsParser.use_shape"/>.
	/// <para>
	/// The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void EnterUse_shape([NotNull] IpsParser.Use_shapeContext context) { }
	/// <summary>
	/// Exit a parse tree produced by <see cref="IpsParser.use_shape"/>.
	/// <para>
	/// The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void ExitUse_shape([NotNull] IpsParser.Use_shapeContext context) { }
	/// <summary>
	/// Enter a parse tree produced by <see cref="IpsParser.use_highvolt"/>.
	/// <para>
	/// The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void EnterUse_highvolt([NotNull] IpsParser.Use_highvoltContext context) { }
	/// <summary>
	/// Exit a parse tree produced by <see cref="IpsParser.use_highvolt"/>.
	/// <para>
	/// The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void ExitUse_highvolt([NotNull] IpsParser.Use_highvoltContext context) { }
	/// <summary>
	/// Enter a parse tree produced by <see cref="IpsParser.from"/>.
	/// <para>
	/// The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void EnterFrom([NotNull] IpsParser.FromContext context) { }
	/// <summary>
	/// Exit a parse tree produced by <see cref="IpsParser.from"/>.
	/// <para>
	/// The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void ExitFrom([NotNull] IpsParser.FromContext context) { }
	/// <summary>
	/// Enter a parse tree produced by <see cref="IpsParser.to"/>.
	/// <para>
	/// The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void EnterTo([NotNull] IpsParser.ToContext context) { }
	/// <summary>
	/// Exit a parse tree produced by <see cref="IpsParser.to"/>.
	/// <para>
	/// The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void ExitTo([NotNull] IpsParser.ToContext context) { }
	/// <summary>
	/// Enter a parse tree produced by <see cref="IpsParser.tolerance"/>.
	/// <para>
	/// The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void EnterTolerance([NotNull] IpsParser.ToleranceContext context) { }
	/// <summary>
	/// Exit a parse tree produced by <see cref="IpsParser.tolerance"/>.
	/// <para>
	/// The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void ExitTolerance([NotNull] IpsParser.ToleranceContext context) { }
	/// <summary>
	/// Enter a parse tree produced by <see cref="IpsParser.use_table"/>.
	/// <para>
	/// The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void EnterUse_table([NotNull] IpsParser.Use_tableContext context) { }
	/// <summary>
	/// Exit a parse tree produced by <see cref="IpsParser.use_table"/>.
	/// <para>
	/// The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void ExitUse_table([NotNull] IpsParser.Use_tableContext context) { }
	/// <summary>
	/// Enter a parse tree produced by <see cref="IpsParser.value"/>.
	/// <para>
	/// The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void EnterValue([NotNull] IpsParser.ValueContext context) { }
	/// <summary>
	/// Exit a parse tree produced by <see cref="IpsParser.value"/>.
	/// <para>
	/// The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void ExitValue([NotNull] IpsParser.ValueContext context) { }
	/// <summary>
	/// Enter a parse tree produced by <see cref="IpsParser.default_arg"/>.
	/// <para>
	/// The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void EnterDefault_arg([NotNull] IpsParser.Default_argContext context) { }
	/// <summary>
	/// Exit a parse tree produced by <see cref="IpsParser.default_arg"/>.
	/// <para>
	/// The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void ExitDefault_arg([NotNull] IpsParser.Default_argContext context) { }
	/// <summary>
	/// Enter a parse tree produced by <see cref="IpsParser.use_syncsig"/>.
	/// <para>
	/// The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void EnterUse_syncsig([NotNull] IpsParser.Use_syncsigContext context) { }
	/// <summary>
	/// Exit a parse tree produced by <see cref="IpsParser.use_syncsig"/>.
	/// <para>
	/// The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void ExitUse_syncsig([NotNull] IpsParser.Use_syncsigContext context) { }
	/// <summary>
	/// Enter a parse tree produced by <see cref="IpsParser.lcmMode"/>.
	/// <para>
	/// The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void EnterLcmMode([NotNull] IpsParser.LcmModeContext context) { }
	/// <summary>
	/// Exit a parse tree produced by <see cref="IpsParser.lcmMode"/>.
	/// <para>
	/// The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void ExitLcmMode([NotNull] IpsParser.LcmModeContext context) { }
	/// <summary>
	/// Enter a parse tree produced by <see cref="IpsParser.lcmvariant"/>.
	/// <para>
	/// The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void EnterLcmvariant([NotNull] IpsParser.LcmvariantContext context) { }
	/// <summary>
	/// Exit a parse tree produced by <see cref="IpsParser.lcmvariant"/>.
	/// <para>
	/// The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void ExitLcmvariant([NotNull] IpsParser.LcmvariantContext context) { }
	/// <summary>
	/// Enter a parse tree produced by <see cref="IpsParser.limit"/>.
	/// <para>
	/// The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void EnterLimit([NotNull] IpsParser.LimitContext context) { }
	/// <summary>
	/// Exit a parse tree produced by <see cref="IpsParser.limit"/>.
	/// <para>
	/// The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void ExitLimit([NotNull] IpsParser.LimitContext context) { }
	/// <summary>
	/// Enter a parse tree produced by <see cref="IpsParser.iircoeff"/>.
	/// <para>
	/// The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void EnterIircoeff([NotNull] IpsParser.IircoeffContext context) { }
	/// <summary>
	/// Exit a parse tree produced by <see cref="IpsParser.iircoeff"/>.
	/// <para>
	/// The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void ExitIircoeff([NotNull] IpsParser.IircoeffContext context) { }
	/// <summary>
	/// Enter a parse tree produced by <see cref="IpsParser.iirFilter"/>.
	/// <para>
	/// The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void EnterIirFilter([NotNull] IpsParser.IirFilterContext context) { }
	/// <summary>
	/// Exit a parse tree produced by <see cref="IpsParser.iirFilter"/>.
	/// <para>
	/// The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void ExitIirFilter([NotNull] IpsParser.IirFilterContext context) { }
	/// <summary>
	/// Enter a parse tree produced by <see cref="IpsParser.meanFilter"/>.
	/// <para>
	/// The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void EnterMeanFilter([NotNull] IpsParser.MeanFilterContext context) { }
	/// <summary>
	/// Exit a parse tree produced by <see cref="IpsParser.meanFilter"/>.
	/// <para>
	/// The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void ExitMeanFilter([NotNull] IpsParser.MeanFilterContext context) { }
	/// <summary>
	/// Enter a parse tree produced by <see cref="IpsParser.linearcurve"/>.
	/// <para>
	/// The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void EnterLinearcurve([NotNull] IpsParser.LinearcurveContext context) { }
	/// <summary>
	/// Exit a parse tree produced by <see cref="IpsParser.linearcurve"/>.
	/// <para>
	/// The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void ExitLinearcurve([NotNull] IpsParser.LinearcurveContext context) { }
	/// <summary>
	/// Enter a parse tree produced by <see cref="IpsParser.indextable"/>.
	/// <para>
	/// The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void EnterIndextable([NotNull] IpsParser.IndextableContext context) { }
	/// <summary>
	/// Exit a parse tree produced by <see cref="IpsParser.indextable"/>.
	/// <para>
	/// The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void ExitIndextable([NotNull] IpsParser.IndextableContext context) { }
	/// <summary>
	/// Enter a parse tree produced by <see cref="IpsParser.strobedevice"/>.
	/// <para>
	/// The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void EnterStrobedevice([NotNull] IpsParser.StrobedeviceContext context) { }
	/// <summary>
	/// Exit a parse tree produced by <see cref="IpsParser.strobedevice"/>.
	/// <para>
	/// The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void ExitStrobedevice([NotNull] IpsParser.StrobedeviceContext context) { }
	/// <summary>
	/// Enter a parse tree produced by <see cref="IpsParser.sensor"/>.
	/// <para>
	/// The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void EnterSensor([NotNull] IpsParser.SensorContext context) { }
	/// <summary>
	/// Exit a parse tree produced by <see cref="IpsParser.sensor"/>.
	/// <para>
	/// The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void ExitSensor([NotNull] IpsParser.SensorContext context) { }
	/// <summary>
	/// Enter a parse tree produced by <see cref="IpsParser.venturisensor"/>.
	/// <para>
	/// The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void EnterVenturisensor([NotNull] IpsParser.VenturisensorContext context) { }
	/// <summary>
	/// Exit a parse tree produced by <see cref="IpsParser.venturisensor"/>.
	/// <para>
	/// The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void ExitVenturisensor([NotNull] IpsParser.VenturisensorContext context) { }
	/// <summary>
	/// Enter a parse tree produced by <see cref="IpsParser.actuator"/>.
	/// <para>
	/// The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void EnterActuator([NotNull] IpsParser.ActuatorContext context) { }
	/// <summary>
	/// Exit a parse tree produced by <see cref="IpsParser.actuator"/>.
	/// <para>
	/// The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void ExitActuator([NotNull] IpsParser.ActuatorContext context) { }
	/// <summary>
	/// Enter a parse tree produced by <see cref="IpsParser.regulator"/>.
	/// <para>
	/// The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void EnterRegulator([NotNull] IpsParser.RegulatorContext context) { }
	/// <summary>
	/// Exit a parse tree produced by <see cref="IpsParser.regulator"/>.
	/// <para>
	/// The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void ExitRegulator([NotNull] IpsParser.RegulatorContext context) { }
	/// <summary>
	/// Enter a parse tree produced by <see cref="IpsParser.bellregulator"/>.
	/// <para>
	/// The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void EnterBellregulator([NotNull] IpsParser.BellregulatorContext context) { }
	/// <summary>
	/// Exit a parse tree produced by <see cref="IpsParser.bellregulator"/>.
	/// <para>
	/// The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void ExitBellregulator([NotNull] IpsParser.BellregulatorContext context) { }
	/// <summary>
	/// Enter a parse tree produced by <see cref="IpsParser.hvdController"/>.
	/// <para>
	/// The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void EnterHvdController([NotNull] IpsParser.HvdControllerContext context) { }
	/// <summary>
	/// Exit a parse tree produced by <see cref="IpsParser.hvdController"/>.
	/// <para>
	/// The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void ExitHvdController([NotNull] IpsParser.HvdControllerContext context) { }
	/// <summary>
	/// Enter a parse tree produced by <see cref="IpsParser.filterassign"/>.
	/// <para>
	/// The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void EnterFilterassign([NotNull] IpsParser.FilterassignContext context) { }
	/// <summary>
	/// Exit a parse tree produced by <see cref="IpsParser.filterassign"/>.
	/// <para>
	/// The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void ExitFilterassign([NotNull] IpsParser.FilterassignContext context) { }
	/// <summary>
	/// Enter a parse tree produced by <see cref="IpsParser.selector"/>.
	/// <para>
	/// The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void EnterSelector([NotNull] IpsParser.SelectorContext context) { }
	/// <summary>
	/// Exit a parse tree produced by <see cref="IpsParser.selector"/>.
	/// <para>
	/// The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void ExitSelector([NotNull] IpsParser.SelectorContext context) { }
	/// <summary>
	/// Enter a parse tree produced by <see cref="IpsParser.mixer"/>.
	/// <para>
	/// The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void EnterMixer([NotNull] IpsParser.MixerContext context) { }
	/// <summary>
	/// Exit a parse tree produced by <see cref="IpsParser.mixer"/>.
	/// <para>
	/// The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void ExitMixer([NotNull] IpsParser.MixerContext context) { }
	/// <summary>
	/// Enter a parse tree produced by <see cref="IpsParser.potlifealarm"/>.
	/// <para>
	/// The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void EnterPotlifealarm([NotNull] IpsParser.PotlifealarmContext context) { }
	/// <summary>
	/// Exit a parse tree produced by <see cref="IpsParser.potlifealarm"/>.
	/// <para>
	/// The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void ExitPotlifealarm([NotNull] IpsParser.PotlifealarmContext context) { }
	/// <summary>
	/// Enter a parse tree produced by <see cref="IpsParser.deviationalarm"/>.
	/// <para>
	/// The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void EnterDeviationalarm([NotNull] IpsParser.DeviationalarmContext context) { }
	/// <summary>
	/// Exit a parse tree produced by <see cref="IpsParser.deviationalarm"/>.
	/// <para>
	/// The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void ExitDeviationalarm([NotNull] IpsParser.DeviationalarmContext context) { }
	/// <summary>
	/// Enter a parse tree produced by <see cref="IpsParser.limitalarm"/>.
	/// <para>
	/// The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void EnterLimitalarm([NotNull] IpsParser.LimitalarmContext context) { }
	/// <summary>
	/// Exit a parse tree produced by <see cref="IpsParser.limitalarm"/>.
	/// <para>
	/// The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void ExitLimitalarm([NotNull] IpsParser.LimitalarmContext context) { }
	/// <summary>
	/// Enter a parse tree produced by <see cref="IpsParser.peakdetectalarm"/>.
	/// <para>
	/// The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void EnterPeakdetectalarm([NotNull] IpsParser.PeakdetectalarmContext context) { }
	/// <summary>
	/// Exit a parse tree produced by <see cref="IpsParser.peakdetectalarm"/>.
	/// <para>
	/// The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void ExitPeakdetectalarm([NotNull] IpsParser.PeakdetectalarmContext context) { }
	/// <summary>
	/// Enter a parse tree produced by <see cref="IpsParser.applicator"/>.
	/// <para>
	/// The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void EnterApplicator([NotNull] IpsParser.ApplicatorContext context) { }
	/// <summary>
	/// Exit a parse tree produced by <see cref="IpsParser.applicator"/>.
	/// <para>
	/// The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void ExitApplicator([NotNull] IpsParser.ApplicatorContext context) { }
	/// <summary>
	/// Enter a parse tree produced by <see cref="IpsParser.interlocker"/>.
	/// <para>
	/// The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void EnterInterlocker([NotNull] IpsParser.InterlockerContext context) { }
	/// <summary>
	/// Exit a parse tree produced by <see cref="IpsParser.interlocker"/>.
	/// <para>
	/// The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void ExitInterlocker([NotNull] IpsParser.InterlockerContext context) { }
	/// <summary>
	/// Enter a parse tree produced by <see cref="IpsParser.partlogger"/>.
	/// <para>
	/// The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void EnterPartlogger([NotNull] IpsParser.PartloggerContext context) { }
	/// <summary>
	/// Exit a parse tree produced by <see cref="IpsParser.partlogger"/>.
	/// <para>
	/// The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void ExitPartlogger([NotNull] IpsParser.PartloggerContext context) { }
	/// <summary>
	/// Enter a parse tree produced by <see cref="IpsParser.brushdevice"/>.
	/// <para>
	/// The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void EnterBrushdevice([NotNull] IpsParser.BrushdeviceContext context) { }
	/// <summary>
	/// Exit a parse tree produced by <see cref="IpsParser.brushdevice"/>.
	/// <para>
	/// The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void ExitBrushdevice([NotNull] IpsParser.BrushdeviceContext context) { }
	/// <summary>
	/// Enter a parse tree produced by <see cref="IpsParser.batchengine"/>.
	/// <para>
	/// The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void EnterBatchengine([NotNull] IpsParser.BatchengineContext context) { }
	/// <summary>
	/// Exit a parse tree produced by <see cref="IpsParser.batchengine"/>.
	/// <para>
	/// The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void ExitBatchengine([NotNull] IpsParser.BatchengineContext context) { }
	/// <summary>
	/// Enter a parse tree produced by <see cref="IpsParser.mcengine"/>.
	/// <para>
	/// The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void EnterMcengine([NotNull] IpsParser.McengineContext context) { }
	/// <summary>
	/// Exit a parse tree produced by <see cref="IpsParser.mcengine"/>.
	/// <para>
	/// The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void ExitMcengine([NotNull] IpsParser.McengineContext context) { }
	/// <summary>
	/// Enter a parse tree produced by <see cref="IpsParser.variabledevice"/>.
	/// <para>
	/// The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void EnterVariabledevice([NotNull] IpsParser.VariabledeviceContext context) { }
	/// <summary>
	/// Exit a parse tree produced by <see cref="IpsParser.variabledevice"/>.
	/// <para>
	/// The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void ExitVariabledevice([NotNull] IpsParser.VariabledeviceContext context) { }
	/// <summary>
	/// Enter a parse tree produced by <see cref="IpsParser.logicdevice"/>.
	/// <para>
	/// The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void EnterLogicdevice([NotNull] IpsParser.LogicdeviceContext context) { }
	/// <summary>
	/// Exit a parse tree produced by <see cref="IpsParser.logicdevice"/>.
	/// <para>
	/// The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void ExitLogicdevice([NotNull] IpsParser.LogicdeviceContext context) { }
	/// <summary>
	/// Enter a parse tree produced by <see cref="IpsParser.filterdevice"/>.
	/// <para>
	/// The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void EnterFilterdevice([NotNull] IpsParser.FilterdeviceContext context) { }
	/// <summary>
	/// Exit a parse tree produced by <see cref="IpsParser.filterdevice"/>.
	/// <para>
	/// The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void ExitFilterdevice([NotNull] IpsParser.FilterdeviceContext context) { }
	/// <summary>
	/// Enter a parse tree produced by <see cref="IpsParser.ipolaxis"/>.
	/// <para>
	/// The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void EnterIpolaxis([NotNull] IpsParser.IpolaxisContext context) { }
	/// <summary>
	/// Exit a parse tree produced by <see cref="IpsParser.ipolaxis"/>.
	/// <para>
	/// The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void ExitIpolaxis([NotNull] IpsParser.IpolaxisContext context) { }
	/// <summary>
	/// Enter a parse tree produced by <see cref="IpsParser.selectorfilter"/>.
	/// <para>
	/// The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void EnterSelectorfilter([NotNull] IpsParser.SelectorfilterContext context) { }
	/// <summary>
	/// Exit a parse tree produced by <see cref="IpsParser.selectorfilter"/>.
	/// <para>
	/// The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void ExitSelectorfilter([NotNull] IpsParser.SelectorfilterContext context) { }
	/// <summary>
	/// Enter a parse tree produced by <see cref="IpsParser.parameter"/>.
	/// <para>
	/// The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void EnterParameter([NotNull] IpsParser.ParameterContext context) { }
	/// <summary>
	/// Exit a parse tree produced by <see cref="IpsParser.parameter"/>.
	/// <para>
	/// The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void ExitParameter([NotNull] IpsParser.ParameterContext context) { }
	/// <summary>
	/// Enter a parse tree produced by <see cref="IpsParser.connection"/>.
	/// <para>
	/// The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void EnterConnection([NotNull] IpsParser.ConnectionContext context) { }
	/// <summary>
	/// Exit a parse tree produced by <see cref="IpsParser.connection"/>.
	/// <para>
	/// The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void ExitConnection([NotNull] IpsParser.ConnectionContext context) { }
	/// <summary>
	/// Enter a parse tree produced by <see cref="IpsParser.conveyortracker"/>.
	/// <para>
	/// The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void EnterConveyortracker([NotNull] IpsParser.ConveyortrackerContext context) { }
	/// <summary>
	/// Exit a parse tree produced by <see cref="IpsParser.conveyortracker"/>.
	/// <para>
	/// The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void ExitConveyortracker([NotNull] IpsParser.ConveyortrackerContext context) { }
	/// <summary>
	/// Enter a parse tree produced by <see cref="IpsParser.pwmdevice"/>.
	/// <para>
	/// The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void EnterPwmdevice([NotNull] IpsParser.PwmdeviceContext context) { }
	/// <summary>
	/// Exit a parse tree produced by <see cref="IpsParser.pwmdevice"/>.
	/// <para>
	/// The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void ExitPwmdevice([NotNull] IpsParser.PwmdeviceContext context) { }
	/// <summary>
	/// Enter a parse tree produced by <see cref="IpsParser.pulseMixer"/>.
	/// <para>
	/// The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void EnterPulseMixer([NotNull] IpsParser.PulseMixerContext context) { }
	/// <summary>
	/// Exit a parse tree produced by <see cref="IpsParser.pulseMixer"/>.
	/// <para>
	/// The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void ExitPulseMixer([NotNull] IpsParser.PulseMixerContext context) { }
	/// <summary>
	/// Enter a parse tree produced by <see cref="IpsParser.coarseencoder"/>.
	/// <para>
	/// The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void EnterCoarseencoder([NotNull] IpsParser.CoarseencoderContext context) { }
	/// <summary>
	/// Exit a parse tree produced by <see cref="IpsParser.coarseencoder"/>.
	/// <para>
	/// The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void ExitCoarseencoder([NotNull] IpsParser.CoarseencoderContext context) { }
	/// <summary>
	/// Enter a parse tree produced by <see cref="IpsParser.imsdevice"/>.
	/// <para>
	/// The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void EnterImsdevice([NotNull] IpsParser.ImsdeviceContext context) { }
	/// <summary>
	/// Exit a parse tree produced by <see cref="IpsParser.imsdevice"/>.
	/// <para>
	/// The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void ExitImsdevice([NotNull] IpsParser.ImsdeviceContext context) { }
	/// <summary>
	/// Enter a parse tree produced by <see cref="IpsParser.lcm"/>.
	/// <para>
	/// The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void EnterLcm([NotNull] IpsParser.LcmContext context) { }
	/// <summary>
	/// Exit a parse tree produced by <see cref="IpsParser.lcm"/>.
	/// <para>
	/// The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void ExitLcm([NotNull] IpsParser.LcmContext context) { }
	/// <summary>
	/// Enter a parse tree produced by <see cref="IpsParser.elog"/>.
	/// <para>
	/// The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void EnterElog([NotNull] IpsParser.ElogContext context) { }
	/// <summary>
	/// Exit a parse tree produced by <see cref="IpsParser.elog"/>.
	/// <para>
	/// The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void ExitElog([NotNull] IpsParser.ElogContext context) { }
	/// <summary>
	/// Enter a parse tree produced by <see cref="IpsParser.elogSection"/>.
	/// <para>
	/// The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void EnterElogSection([NotNull] IpsParser.ElogSectionContext context) { }
	/// <summary>
	/// Exit a parse tree produced by <see cref="IpsParser.elogSection"/>.
	/// <para>
	/// The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void ExitElogSection([NotNull] IpsParser.ElogSectionContext context) { }
	/// <summary>
	/// Enter a parse tree produced by <see cref="IpsParser.iircoeffSection"/>.
	/// <para>
	/// The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void EnterIircoeffSection([NotNull] IpsParser.IircoeffSectionContext context) { }
	/// <summary>
	/// Exit a parse tree produced by <see cref="IpsParser.iircoeffSection"/>.
	/// <para>
	/// The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void ExitIircoeffSection([NotNull] IpsParser.IircoeffSectionContext context) { }
	/// <summary>
	/// Enter a parse tree produced by <see cref="IpsParser.iirFilterSection"/>.
	/// <para>
	/// The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void EnterIirFilterSection([NotNull] IpsParser.IirFilterSectionContext context) { }
	/// <summary>
	/// Exit a parse tree produced by <see cref="IpsParser.iirFilterSection"/>.
	/// <para>
	/// The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void ExitIirFilterSection([NotNull] IpsParser.IirFilterSectionContext context) { }
	/// <summary>
	/// Enter a parse tree produced by <see cref="IpsParser.linearcurveSection"/>.
	/// <para>
	/// The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void EnterLinearcurveSection([NotNull] IpsParser.LinearcurveSectionContext context) { }
	/// <summary>
	/// Exit a parse tree produced by <see cref="IpsParser.linearcurveSection"/>.
	/// <para>
	/// The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void ExitLinearcurveSection([NotNull] IpsParser.LinearcurveSectionContext context) { }
	/// <summary>
	/// Enter a parse tree produced by <see cref="IpsParser.indexTableSection"/>.
	/// <para>
	/// The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void EnterIndexTableSection([NotNull] IpsParser.IndexTableSectionContext context) { }
	/// <summary>
	/// Exit a parse tree produced by <see cref="IpsParser.indexTableSection"/>.
	/// <para>
	/// The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void ExitIndexTableSection([NotNull] IpsParser.IndexTableSectionContext context) { }
	/// <summary>
	/// Enter a parse tree produced by <see cref="IpsParser.meanFilterSection"/>.
	/// <para>
	/// The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void EnterMeanFilterSection([NotNull] IpsParser.MeanFilterSectionContext context) { }
	/// <summary>
	/// Exit a parse tree produced by <see cref="IpsParser.meanFilterSection"/>.
	/// <para>
	/// The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void ExitMeanFilterSection([NotNull] IpsParser.MeanFilterSectionContext context) { }
	/// <summary>
	/// Enter a parse tree produced by <see cref="IpsParser.strobedeviceSection"/>.
	/// <para>
	/// The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void EnterStrobedeviceSection([NotNull] IpsParser.StrobedeviceSectionContext context) { }
	/// <summary>
	/// Exit a parse tree produced by <see cref="IpsParser.strobedeviceSection"/>.
	/// <para>
	/// The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void ExitStrobedeviceSection([NotNull] IpsParser.StrobedeviceSectionContext context) { }
	/// <summary>
	/// Enter a parse tree produced by <see cref="IpsParser.sensorSection"/>.
	/// <para>
	/// The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void EnterSensorSection([NotNull] IpsParser.SensorSectionContext context) { }
	/// <summary>
	/// Exit a parse tree produced by <see cref="IpsParser.sensorSection"/>.
	/// <para>
	/// The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void ExitSensorSection([NotNull] IpsParser.SensorSectionContext context) { }
	/// <summary>
	/// Enter a parse tree produced by <see cref="IpsParser.venturiSensorSection"/>.
	/// <para>
	/// The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void EnterVenturiSensorSection([NotNull] IpsParser.VenturiSensorSectionContext context) { }
	/// <summary>
	/// Exit a parse tree produced by <see cref="IpsParser.venturiSensorSection"/>.
	/// <para>
	/// The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void ExitVenturiSensorSection([NotNull] IpsParser.VenturiSensorSectionContext context) { }
	/// <summary>
	/// Enter a parse tree produced by <see cref="IpsParser.actuatorSection"/>.
	/// <para>
	/// The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void EnterActuatorSection([NotNull] IpsParser.ActuatorSectionContext context) { }
	/// <summary>
	/// Exit a parse tree produced by <see cref="IpsParser.actuatorSection"/>.
	/// <para>
	/// The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void ExitActuatorSection([NotNull] IpsParser.ActuatorSectionContext context) { }
	/// <summary>
	/// Enter a parse tree produced by <see cref="IpsParser.regulatorSection"/>.
	/// <para>
	/// The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void EnterRegulatorSection([NotNull] IpsParser.RegulatorSectionContext context) { }
	/// <summary>
	/// Exit a parse tree produced by <see cref="IpsParser.regulatorSection"/>.
	/// <para>
	/// The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void ExitRegulatorSection([NotNull] IpsParser.RegulatorSectionContext context) { }
	/// <summary>
	/// Enter a parse tree produced by <see cref="IpsParser.bellregulatorSection"/>.
	/// <para>
	/// The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void EnterBellregulatorSection([NotNull] IpsParser.BellregulatorSectionContext context) { }
	/// <summary>
	/// Exit a parse tree produced by <see cref="IpsParser.bellregulatorSection"/>.
	/// <para>
	/// The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void ExitBellregulatorSection([NotNull] IpsParser.BellregulatorSectionContext context) { }
	/// <summary>
	/// Enter a parse tree produced by <see cref="IpsParser.hvdControllerSection"/>.
	/// <para>
	/// The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void EnterHvdControllerSection([NotNull] IpsParser.HvdControllerSectionContext context) { }
	/// <summary>
	/// Exit a parse tree produced by <see cref="IpsParser.hvdControllerSection"/>.
	/// <para>
	/// The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void ExitHvdControllerSection([NotNull] IpsParser.HvdControllerSectionContext context) { }
	/// <summary>
	/// Enter a parse tree produced by <see cref="IpsParser.filterassignSection"/>.
	/// <para>
	/// The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void EnterFilterassignSection([NotNull] IpsParser.FilterassignSectionContext context) { }
	/// <summary>
	/// Exit a parse tree produced by <see cref="IpsParser.filterassignSection"/>.
	/// <para>
	/// The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void ExitFilterassignSection([NotNull] IpsParser.FilterassignSectionContext context) { }
	/// <summary>
	/// Enter a parse tree produced by <see cref="IpsParser.selectorSection"/>.
	/// <para>
	/// The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void EnterSelectorSection([NotNull] IpsParser.SelectorSectionContext context) { }
	/// <summary>
	/// Exit a parse tree produced by <see cref="IpsParser.selectorSection"/>.
	/// <para>
	/// The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void ExitSelectorSection([NotNull] IpsParser.SelectorSectionContext context) { }
	/// <summary>
	/// Enter a parse tree produced by <see cref="IpsParser.mixerSection"/>.
	/// <para>
	/// The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void EnterMixerSection([NotNull] IpsParser.MixerSectionContext context) { }
	/// <summary>
	/// Exit a parse tree produced by <see cref="IpsParser.mixerSection"/>.
	/// <para>
	/// The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void ExitMixerSection([NotNull] IpsParser.MixerSectionContext context) { }
	/// <summary>
	/// Enter a parse tree produced by <see cref="IpsParser.potlifealarmSection"/>.
	/// <para>
	/// The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void EnterPotlifealarmSection([NotNull] IpsParser.PotlifealarmSectionContext context) { }
	/// <summary>
	/// Exit a parse tree produced by <see cref="IpsParser.potlifealarmSection"/>.
	/// <para>
	/// The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void ExitPotlifealarmSection([NotNull] IpsParser.PotlifealarmSectionContext context) { }
	/// <summary>
	/// Enter a parse tree produced by <see cref="IpsParser.deviationalarmSection"/>.
	/// <para>
	/// The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void EnterDeviationalarmSection([NotNull] IpsParser.DeviationalarmSectionContext context) { }
	/// <summary>
	/// Exit a parse tree produced by <see cref="IpsParser.deviationalarmSection"/>.
	/// <para>
	/// The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void ExitDeviationalarmSection([NotNull] IpsParser.DeviationalarmSectionContext context) { }
	/// <summary>
	/// Enter a parse tree produced by <see cref="IpsParser.limitalarmSection"/>.
	/// <para>
	/// The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void EnterLimitalarmSection([NotNull] IpsParser.LimitalarmSectionContext context) { }
	/// <summary>
	/// Exit a parse tree produced by <see cref="IpsParser.limitalarmSection"/>.
	/// <para>
	/// The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void ExitLimitalarmSection([NotNull] IpsParser.LimitalarmSectionContext context) { }
	/// <summary>
	/// Enter a parse tree produced by <see cref="IpsParser.peakdetectalarmSection"/>.
	/// <para>
	/// The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void EnterPeakdetectalarmSection([NotNull] IpsParser.PeakdetectalarmSectionContext context) { }
	/// <summary>
	/// Exit a parse tree produced by <see cref="IpsParser.peakdetectalarmSection"/>.
	/// <para>
	/// The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void ExitPeakdetectalarmSection([NotNull] IpsParser.PeakdetectalarmSectionContext context) { }
	/// <summary>
	/// Enter a parse tree produced by <see cref="IpsParser.applicatorSection"/>.
	/// <para>
	/// The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void EnterApplicatorSection([NotNull] IpsParser.ApplicatorSectionContext context) { }
	/// <summary>
	/// Exit a parse tree produced by <see cref="IpsParser.applicatorSection"/>.
	/// <para>
	/// The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void ExitApplicatorSection([NotNull] IpsParser.ApplicatorSectionContext context) { }
	/// <summary>
	/// Enter a parse tree produced by <see cref="IpsParser.interlockerSection"/>.
	/// <para>
	/// The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void EnterInterlockerSection([NotNull] IpsParser.InterlockerSectionContext context) { }
	/// <summary>
	/// Exit a parse tree produced by <see cref="IpsParser.interlockerSection"/>.
	/// <para>
	/// The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void ExitInterlockerSection([NotNull] IpsParser.InterlockerSectionContext context) { }
	/// <summary>
	/// Enter a parse tree produced by <see cref="IpsParser.partloggerSection"/>.
	/// <para>
	/// The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void EnterPartloggerSection([NotNull] IpsParser.PartloggerSectionContext context) { }
	/// <summary>
	/// Exit a parse tree produced by <see cref="IpsParser.partloggerSection"/>.
	/// <para>
	/// The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void ExitPartloggerSection([NotNull] IpsParser.PartloggerSectionContext context) { }
	/// <summary>
	/// Enter a parse tree produced by <see cref="IpsParser.brushdeviceSection"/>.
	/// <para>
	/// The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void EnterBrushdeviceSection([NotNull] IpsParser.BrushdeviceSectionContext context) { }
	/// <summary>
	/// Exit a parse tree produced by <see cref="IpsParser.brushdeviceSection"/>.
	/// <para>
	/// The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void ExitBrushdeviceSection([NotNull] IpsParser.BrushdeviceSectionContext context) { }
	/// <summary>
	/// Enter a parse tree produced by <see cref="IpsParser.batchengineSection"/>.
	/// <para>
	/// The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void EnterBatchengineSection([NotNull] IpsParser.BatchengineSectionContext context) { }
	/// <summary>
	/// Exit a parse tree produced by <see cref="IpsParser.batchengineSection"/>.
	/// <para>
	/// The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void ExitBatchengineSection([NotNull] IpsParser.BatchengineSectionContext context) { }
	/// <summary>
	/// Enter a parse tree produced by <see cref="IpsParser.mcengineSection"/>.
	/// <para>
	/// The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void EnterMcengineSection([NotNull] IpsParser.McengineSectionContext context) { }
	/// <summary>
	/// Exit a parse tree produced by <see cref="IpsParser.mcengineSection"/>.
	/// <para>
	/// The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void ExitMcengineSection([NotNull] IpsParser.McengineSectionContext context) { }
	/// <summary>
	/// Enter a parse tree produced by <see cref="IpsParser.variabledeviceSection"/>.
	/// <para>
	/// The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void EnterVariabledeviceSection([NotNull] IpsParser.VariabledeviceSectionContext context) { }
	/// <summary>
	/// Exit a parse tree produced by <see cref="IpsParser.variabledeviceSection"/>.
	/// <para>
	/// The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void ExitVariabledeviceSection([NotNull] IpsParser.VariabledeviceSectionContext context) { }
	/// <summary>
	/// Enter a parse tree produced by <see cref="IpsParser.logicdeviceSection"/>.
	/// <para>
	/// The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void EnterLogicdeviceSection([NotNull] IpsParser.LogicdeviceSectionContext context) { }
	/// <summary>
	/// Exit a parse tree produced by <see cref="IpsParser.logicdeviceSection"/>.
	/// <para>
	/// The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void ExitLogicdeviceSection([NotNull] IpsParser.LogicdeviceSectionContext context) { }
	/// <summary>
	/// Enter a parse tree produced by <see cref="IpsParser.filterdeviceSection"/>.
	/// <para>
	/// The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void EnterFilterdeviceSection([NotNull] IpsParser.FilterdeviceSectionContext context) { }
	/// <summary>
	/// Exit a parse tree produced by <see cref="IpsParser.filterdeviceSection"/>.
	/// <para>
	/// The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void ExitFilterdeviceSection([NotNull] IpsParser.FilterdeviceSectionContext context) { }
	/// <summary>
	/// Enter a parse tree produced by <see cref="IpsParser.ipolaxisSection"/>.
	/// <para>
	/// The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void EnterIpolaxisSection([NotNull] IpsParser.IpolaxisSectionContext context) { }
	/// <summary>
	/// Exit a parse tree produced by <see cref="IpsParser.ipolaxisSection"/>.
	/// <para>
	/// The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void ExitIpolaxisSection([NotNull] IpsParser.IpolaxisSectionContext context) { }
	/// <summary>
	/// Enter a parse tree produced by <see cref="IpsParser.selectorfilterSection"/>.
	/// <para>
	/// The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void EnterSelectorfilterSection([NotNull] IpsParser.SelectorfilterSectionContext context) { }
	/// <summary>
	/// Exit a parse tree produced by <see cref="IpsParser.selectorfilterSection"/>.
	/// <para>
	/// The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void ExitSelectorfilterSection([NotNull] IpsParser.SelectorfilterSectionContext context) { }
	/// <summary>
	/// Enter a parse tree produced by <see cref="IpsParser.parameterSection"/>.
	/// <para>
	/// The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void EnterParameterSection([NotNull] IpsParser.ParameterSectionContext context) { }
	/// <summary>
	/// Exit a parse tree produced by <see cref="IpsParser.parameterSection"/>.
	/// <para>
	/// The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void ExitParameterSection([NotNull] IpsParser.ParameterSectionContext context) { }
	/// <summary>
	/// Enter a parse tree produced by <see cref="IpsParser.connectionSection"/>.
	/// <para>
	/// The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void EnterConnectionSection([NotNull] IpsParser.ConnectionSectionContext context) { }
	/// <summary>
	/// Exit a parse tree produced by <see cref="IpsParser.connectionSection"/>.
	/// <para>
	/// The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void ExitConnectionSection([NotNull] IpsParser.ConnectionSectionContext context) { }
	/// <summary>
	/// Enter a parse tree produced by <see cref="IpsParser.conveyortrackerSection"/>.
	/// <para>
	/// The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void EnterConveyortrackerSection([NotNull] IpsParser.ConveyortrackerSectionContext context) { }
	/// <summary>
	/// Exit a parse tree produced by <see cref="IpsParser.conveyortrackerSection"/>.
	/// <para>
	/// The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void ExitConveyortrackerSection([NotNull] IpsParser.ConveyortrackerSectionContext context) { }
	/// <summary>
	/// Enter a parse tree produced by <see cref="IpsParser.pwmdeviceSection"/>.
	/// <para>
	/// The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void EnterPwmdeviceSection([NotNull] IpsParser.PwmdeviceSectionContext context) { }
	/// <summary>
	/// Exit a parse tree produced by <see cref="IpsParser.pwmdeviceSection"/>.
	/// <para>
	/// The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void ExitPwmdeviceSection([NotNull] IpsParser.PwmdeviceSectionContext context) { }
	/// <summary>
	/// Enter a parse tree produced by <see cref="IpsParser.pulseMixerSection"/>.
	/// <para>
	/// The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void EnterPulseMixerSection([NotNull] IpsParser.PulseMixerSectionContext context) { }
	/// <summary>
	/// Exit a parse tree produced by <see cref="IpsParser.pulseMixerSection"/>.
	/// <para>
	/// The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void ExitPulseMixerSection([NotNull] IpsParser.PulseMixerSectionContext context) { }
	/// <summary>
	/// Enter a parse tree produced by <see cref="IpsParser.coarseencoderSection"/>.
	/// <para>
	/// The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void EnterCoarseencoderSection([NotNull] IpsParser.CoarseencoderSectionContext context) { }
	/// <summary>
	/// Exit a parse tree produced by <see cref="IpsParser.coarseencoderSection"/>.
	/// <para>
	/// The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void ExitCoarseencoderSection([NotNull] IpsParser.CoarseencoderSectionContext context) { }
	/// <summary>
	/// Enter a parse tree produced by <see cref="IpsParser.imsdeviceSection"/>.
	/// <para>
	/// The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void EnterImsdeviceSection([NotNull] IpsParser.ImsdeviceSectionContext context) { }
	/// <summary>
	/// Exit a parse tree produced by <see cref="IpsParser.imsdeviceSection"/>.
	/// <para>
	/// The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void ExitImsdeviceSection([NotNull] IpsParser.ImsdeviceSectionContext context) { }
	/// <summary>
	/// Enter a parse tree produced by <see cref="IpsParser.lcmSection"/>.
	/// <para>
	/// The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void EnterLcmSection([NotNull] IpsParser.LcmSectionContext context) { }
	/// <summary>
	/// Exit a parse tree produced by <see cref="IpsParser.lcmSection"/>.
	/// <para>
	/// The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void ExitLcmSection([NotNull] IpsParser.LcmSectionContext context) { }
	/// <summary>
	/// Enter a parse tree produced by <see cref="IpsParser.configOption"/>.
	/// <para>
	/// The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void EnterConfigOption([NotNull] IpsParser.ConfigOptionContext context) { }
	/// <summary>
	/// Exit a parse tree produced by <see cref="IpsParser.configOption"/>.
	/// <para>
	/// The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void ExitConfigOption([NotNull] IpsParser.ConfigOptionContext context) { }
	/// <summary>
	/// Enter a parse tree produced by <see cref="IpsParser.configFile"/>.
	/// <para>
	/// The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void EnterConfigFile([NotNull] IpsParser.ConfigFileContext context) { }
	/// <summary>
	/// Exit a parse tree produced by <see cref="IpsParser.configFile"/>.
	/// <para>
	/// The default implementation does nothing.</para>
	/// </summary>
	/// <param name="context">The parse tree.</param>
	public virtual void ExitConfigFile([NotNull] IpsParser.ConfigFileContext context) { }

	/// <inheritdoc/>
	/// <remarks>The default implementation does nothing.</remarks>
	public virtual void EnterEveryRule([NotNull] Antlr4.Runtime.ParserRuleContext context) { }
	/// <inheritdoc/>
	/// <remarks>The default implementation does nothing.</remarks>
	public virtual void ExitEveryRule([NotNull] Antlr4.Runtime.ParserRuleContext context) { }
	/// <inheritdoc/>
	/// <remarks>The default implementation does nothing.</remarks>
	public virtual void VisitTerminal([NotNull] ITerminalNode node) { }
	/// <inheritdoc/>
	/// <remarks>The default implementation does nothing.</remarks>
	public virtual void VisitErrorNode([NotNull] IErrorNode node) { }
}
