// IPS configuration parser. The rule set is fixed by IIpsParserListener (no labelled alternatives).
// File: the header IPS:CFG_<major>.<minor>::, options, then sections '<KEYWORD>:' each followed by
// devices, one a line, written as arguments such as -name "<devName>".
// Regenerate (ANTLR 4.7.2): see Generate.sh in this folder.
parser grammar IpsParser;

options { tokenVocab=IpsLexer; }

devName : QUOTE IDENT QUOTE ;
fileName : QUOTE (IDENT | NUMLITERAL | SLASH | COLON | MINUS)+ QUOTE ;
signalName : IDENT (LPAREN NUMLITERAL (MINUS NUMLITERAL)? RPAREN)? ;
devNamePath : QUOTE signalName (SLASH signalName)* QUOTE ;
devNameSignal : QUOTE signalName ((SLASH | COLON) signalName)* QUOTE ;
number : MINUS? NUMLITERAL ;
nameParam : NAME devName ;
useFileParam : USE_FILE fileName ;
useInputParam : USE_INPUT devNameSignal ;
use_toggle : USE_TOGGLE devNameSignal ;
b0Param : B0 number ;
b1Param : B1 number ;
b2Param : B2 number ;
a1Param : A1 number ;
a2Param : A2 number ;
use_coeff : USE_COEFF devNamePath ;
size : SIZE number ;
offset : OFFSET number ;
factor : FACTOR number ;
unit : UNIT fileName ;
use_curve : USE_CURVE devNamePath ;
use_prsens : USE_PRSENS devNamePath ;
use_dpsens : USE_DPSENS devNamePath ;
orif_diam : ORIF_DIAM number ;
tube_diam : TUBE_DIAM number ;
scale_fac : SCALE_FAC number ;
out_side : OUT_SIDE number ;
use_output : USE_OUTPUT devNameSignal ;
use_brake : USE_BRAKE devNameSignal ;
type : TYPE fileName ;
path : PATH fileName ;
use_filter : USE_FILTER devNamePath ;
use_compa : USE_COMPA devNamePath ;
use_compb : USE_COMPB devNamePath ;
use_compb_actual : USE_COMPB_ACTUAL devNamePath ;
use_compa_actual : USE_COMPA_ACTUAL devNamePath ;
supervise2 : SUPERVISE devNameSignal ;
supervise : SUPERVISE devNamePath ;
notifyParam : NOTIFY devNamePath ;
use_needle : USE_NEEDLE devNamePath ;
use_fluid : USE_FLUID devNamePath ;
use_atom : USE_ATOM devNamePath ;
use_shape : USE_SHAPE devNamePath ;
use_highvolt : USE_HIGHVOLT devNamePath ;
from : FROM devNameSignal ;
to : TO devNameSignal ;
tolerance : TOLERANCE number ;
use_table : USE_TABLE devNamePath ;
value : VALUE (number | fileName) ;
default_arg : DEFAULT number ;
use_syncsig : USE_SYNCSIG devNameSignal ;
lcmMode : LCMMODE number ;
lcmvariant : LCMVARIANT number ;
limit : LIMIT number ;

iircoeff : (nameParam | b0Param | b1Param | b2Param | a1Param | a2Param)+ ;
iirFilter : (nameParam | use_coeff)+ ;
meanFilter : (nameParam | size)+ ;
linearcurve : (nameParam | factor | offset)+ ;
indextable : (nameParam | useFileParam | default_arg)+ ;
strobedevice : nameParam use_output* ;
sensor : (nameParam | unit | useInputParam | use_curve)+ ;
venturisensor : (nameParam | orif_diam | tube_diam | scale_fac | out_side | use_prsens | use_dpsens)+ ;
actuator : (nameParam | unit | useInputParam | use_curve | use_output)+ ;
regulator : (nameParam | useInputParam | use_output | use_toggle)+ ;
bellregulator : (nameParam | useInputParam | use_output | use_brake | use_toggle | SAF_DISABLE)+ ;
hvdController : (nameParam | type)+ ;
filterassign : (path | use_filter)+ ;
selector : (nameParam | use_output)+ ;
mixer : (nameParam | use_compa | use_compb)+ ;
potlifealarm : (nameParam | supervise)+ ;
deviationalarm : (nameParam | supervise2 | useInputParam | tolerance)+ ;
limitalarm : (nameParam | supervise2 | notifyParam)+ ;
peakdetectalarm : (nameParam | supervise2)+ ;
applicator : (nameParam | use_needle | use_fluid | use_atom | use_shape | use_highvolt)+ ;
interlocker : nameParam+ ;
partlogger : (nameParam | useInputParam)+ ;
brushdevice : (nameParam | useFileParam)+ ;
batchengine : (nameParam | useFileParam)+ ;
mcengine : (nameParam | useFileParam)+ ;
variabledevice : (nameParam | unit)+ ;
logicdevice : (nameParam | useInputParam)+ ;
filterdevice : (nameParam | use_output)+ ;
ipolaxis : (nameParam | use_output)+ ;
selectorfilter : nameParam useInputParam* ;
parameter : (path | value)+ ;
connection : (from | to | use_curve | use_table | INVERT)+ ;
conveyortracker : (nameParam | useInputParam | use_syncsig)+ ;
pwmdevice : (nameParam | use_output)+ ;
pulseMixer : (nameParam | use_compa | use_compb | use_compa_actual | use_compb_actual)+ ;
coarseencoder : (nameParam | useInputParam)+ ;
imsdevice : (nameParam | path)+ ;
lcm : (lcmMode | lcmvariant | limit)* supervise2 (lcmMode | lcmvariant | limit)* ;
elog : (nameParam | useFileParam)+ ;

elogSection : ELOG_SECTION (NL+ elog)* NL* ;
iircoeffSection : IIRCOEFF_SECTION (NL+ iircoeff)* NL* ;
iirFilterSection : IIRFILTER_SECTION (NL+ iirFilter)* NL* ;
linearcurveSection : LINEARCURVE_SECTION (NL+ linearcurve)* NL* ;
indexTableSection : INDEXTABLE_SECTION (NL+ indextable)* NL* ;
meanFilterSection : MEANFILTER_SECTION (NL+ meanFilter)* NL* ;
strobedeviceSection : STROBEDEVICE_SECTION (NL+ strobedevice)* NL* ;
sensorSection : SENSOR_SECTION (NL+ sensor)* NL* ;
venturiSensorSection : VENTURISENSOR_SECTION (NL+ venturisensor)* NL* ;
actuatorSection : ACTUATOR_SECTION (NL+ actuator)* NL* ;
regulatorSection : REGULATOR_SECTION (NL+ regulator)* NL* ;
bellregulatorSection : BELLREGULATOR_SECTION (NL+ bellregulator)* NL* ;
hvdControllerSection : HVDCONTROLLER_SECTION (NL+ hvdController)* NL* ;
filterassignSection : FILTERASSIGN_SECTION (NL+ filterassign)* NL* ;
selectorSection : SELECTOR_SECTION (NL+ selector)* NL* ;
mixerSection : MIXER_SECTION (NL+ mixer)* NL* ;
potlifealarmSection : POTLIFEALARM_SECTION (NL+ potlifealarm)* NL* ;
deviationalarmSection : DEVIATIONALARM_SECTION (NL+ deviationalarm)* NL* ;
limitalarmSection : LIMITALARM_SECTION (NL+ limitalarm)* NL* ;
peakdetectalarmSection : PEAKDETECTALARM_SECTION (NL+ peakdetectalarm)* NL* ;
applicatorSection : APPLICATOR_SECTION (NL+ applicator)* NL* ;
interlockerSection : INTERLOCKER_SECTION (NL+ interlocker)* NL* ;
partloggerSection : PARTLOGGER_SECTION (NL+ partlogger)* NL* ;
brushdeviceSection : BRUSHDEVICE_SECTION (NL+ brushdevice)* NL* ;
batchengineSection : BATCHENGINE_SECTION (NL+ batchengine)* NL* ;
mcengineSection : MCENGINE_SECTION (NL+ mcengine)* NL* ;
variabledeviceSection : VARIABLEDEVICE_SECTION (NL+ variabledevice)* NL* ;
logicdeviceSection : LOGICDEVICE_SECTION (NL+ logicdevice)* NL* ;
filterdeviceSection : FILTERDEVICE_SECTION (NL+ filterdevice)* NL* ;
ipolaxisSection : IPOLAXIS_SECTION (NL+ ipolaxis)* NL* ;
selectorfilterSection : SELECTORFILTER_SECTION (NL+ selectorfilter)* NL* ;
parameterSection : PARAMETER_SECTION (NL+ parameter)* NL* ;
connectionSection : CONNECTION_SECTION (NL+ connection)* NL* ;
conveyortrackerSection : CONVEYORTRACKER_SECTION (NL+ conveyortracker)* NL* ;
pwmdeviceSection : PWMDEVICE_SECTION (NL+ pwmdevice)* NL* ;
pulseMixerSection : PULSEMIXER_SECTION (NL+ pulseMixer)* NL* ;
coarseencoderSection : COARSEENCODER_SECTION (NL+ coarseencoder)* NL* ;
imsdeviceSection : IMSDEVICE_SECTION (NL+ imsdevice)* NL* ;
lcmSection : LCM_SECTION (NL+ lcm)* NL* ;

configOption : size | tolerance ;
configFile : NL* IPSCFG (NL+ configOption)* NL*
    (elogSection
    | iircoeffSection
    | iirFilterSection
    | linearcurveSection
    | indexTableSection
    | meanFilterSection
    | strobedeviceSection
    | sensorSection
    | venturiSensorSection
    | actuatorSection
    | regulatorSection
    | bellregulatorSection
    | hvdControllerSection
    | filterassignSection
    | selectorSection
    | mixerSection
    | potlifealarmSection
    | deviationalarmSection
    | limitalarmSection
    | peakdetectalarmSection
    | applicatorSection
    | interlockerSection
    | partloggerSection
    | brushdeviceSection
    | batchengineSection
    | mcengineSection
    | variabledeviceSection
    | logicdeviceSection
    | filterdeviceSection
    | ipolaxisSection
    | selectorfilterSection
    | parameterSection
    | connectionSection
    | conveyortrackerSection
    | pwmdeviceSection
    | pulseMixerSection
    | coarseencoderSection
    | imsdeviceSection
    | lcmSection
    )* EOF ;
