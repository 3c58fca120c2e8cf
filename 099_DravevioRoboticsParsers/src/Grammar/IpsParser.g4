// IPS configuration parser. The rule set is fixed by IIpsParserListener (no labelled alternatives).
// File: the header IPS:CFG_<major>.<minor>::, options, then sections '<KEYWORD>:' each followed by
// devices, one a line (ended by a newline or the end of the file), written as arguments such as
// -name "<devName>".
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

elogSection : ELOG_SECTION (NL+ | EOF) (elog (NL+ | EOF))* ;
iircoeffSection : IIRCOEFF_SECTION (NL+ | EOF) (iircoeff (NL+ | EOF))* ;
iirFilterSection : IIRFILTER_SECTION (NL+ | EOF) (iirFilter (NL+ | EOF))* ;
linearcurveSection : LINEARCURVE_SECTION (NL+ | EOF) (linearcurve (NL+ | EOF))* ;
indexTableSection : INDEXTABLE_SECTION (NL+ | EOF) (indextable (NL+ | EOF))* ;
meanFilterSection : MEANFILTER_SECTION (NL+ | EOF) (meanFilter (NL+ | EOF))* ;
strobedeviceSection : STROBEDEVICE_SECTION (NL+ | EOF) (strobedevice (NL+ | EOF))* ;
sensorSection : SENSOR_SECTION (NL+ | EOF) (sensor (NL+ | EOF))* ;
venturiSensorSection : VENTURISENSOR_SECTION (NL+ | EOF) (venturisensor (NL+ | EOF))* ;
actuatorSection : ACTUATOR_SECTION (NL+ | EOF) (actuator (NL+ | EOF))* ;
regulatorSection : REGULATOR_SECTION (NL+ | EOF) (regulator (NL+ | EOF))* ;
bellregulatorSection : BELLREGULATOR_SECTION (NL+ | EOF) (bellregulator (NL+ | EOF))* ;
hvdControllerSection : HVDCONTROLLER_SECTION (NL+ | EOF) (hvdController (NL+ | EOF))* ;
filterassignSection : FILTERASSIGN_SECTION (NL+ | EOF) (filterassign (NL+ | EOF))* ;
selectorSection : SELECTOR_SECTION (NL+ | EOF) (selector (NL+ | EOF))* ;
mixerSection : MIXER_SECTION (NL+ | EOF) (mixer (NL+ | EOF))* ;
potlifealarmSection : POTLIFEALARM_SECTION (NL+ | EOF) (potlifealarm (NL+ | EOF))* ;
deviationalarmSection : DEVIATIONALARM_SECTION (NL+ | EOF) (deviationalarm (NL+ | EOF))* ;
limitalarmSection : LIMITALARM_SECTION (NL+ | EOF) (limitalarm (NL+ | EOF))* ;
peakdetectalarmSection : PEAKDETECTALARM_SECTION (NL+ | EOF) (peakdetectalarm (NL+ | EOF))* ;
applicatorSection : APPLICATOR_SECTION (NL+ | EOF) (applicator (NL+ | EOF))* ;
interlockerSection : INTERLOCKER_SECTION (NL+ | EOF) (interlocker (NL+ | EOF))* ;
partloggerSection : PARTLOGGER_SECTION (NL+ | EOF) (partlogger (NL+ | EOF))* ;
brushdeviceSection : BRUSHDEVICE_SECTION (NL+ | EOF) (brushdevice (NL+ | EOF))* ;
batchengineSection : BATCHENGINE_SECTION (NL+ | EOF) (batchengine (NL+ | EOF))* ;
mcengineSection : MCENGINE_SECTION (NL+ | EOF) (mcengine (NL+ | EOF))* ;
variabledeviceSection : VARIABLEDEVICE_SECTION (NL+ | EOF) (variabledevice (NL+ | EOF))* ;
logicdeviceSection : LOGICDEVICE_SECTION (NL+ | EOF) (logicdevice (NL+ | EOF))* ;
filterdeviceSection : FILTERDEVICE_SECTION (NL+ | EOF) (filterdevice (NL+ | EOF))* ;
ipolaxisSection : IPOLAXIS_SECTION (NL+ | EOF) (ipolaxis (NL+ | EOF))* ;
selectorfilterSection : SELECTORFILTER_SECTION (NL+ | EOF) (selectorfilter (NL+ | EOF))* ;
parameterSection : PARAMETER_SECTION (NL+ | EOF) (parameter (NL+ | EOF))* ;
connectionSection : CONNECTION_SECTION (NL+ | EOF) (connection (NL+ | EOF))* ;
conveyortrackerSection : CONVEYORTRACKER_SECTION (NL+ | EOF) (conveyortracker (NL+ | EOF))* ;
pwmdeviceSection : PWMDEVICE_SECTION (NL+ | EOF) (pwmdevice (NL+ | EOF))* ;
pulseMixerSection : PULSEMIXER_SECTION (NL+ | EOF) (pulseMixer (NL+ | EOF))* ;
coarseencoderSection : COARSEENCODER_SECTION (NL+ | EOF) (coarseencoder (NL+ | EOF))* ;
imsdeviceSection : IMSDEVICE_SECTION (NL+ | EOF) (imsdevice (NL+ | EOF))* ;
lcmSection : LCM_SECTION (NL+ | EOF) (lcm (NL+ | EOF))* ;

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
