namespace DRAVEVIO.Robotics.Controllers.Properties {
    using System;
    
    
    /// <summary>
    ///   En stark typad resursklass för att söka efter lokaliserade strängar osv.
    /// </summary>
    // StronglyTypedResourceBuilder genererade automatiskt den här klassen
    // med hjälp av ett verktyg som StronglyTypedResourceBuilder. Du kan ta reda på anledningen
    // genom att använda /str för att generera från en fil som Resources.resx,
    // eller genomödka igen byggprojektet.  För att lägga till eller
    // ta bort en medlem ändrar du .ResX-filen och sen kör om
    // ResGen med /str eller återskapar VS-projektet.
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "17.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    internal class Resources {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal Resources() {
        }
        
        /// <summary>
        ///   Returnerar den cachade ResourceManager-instansen som används av den här klassen.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("DRAVEVIO.Robotics.Controllers.Properties.Resources", typeof(Resources).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }
        
        /// <summary>
        ///   Åsidosätter den aktuella tråd-egenskapen CurrentUICulture för alla
        ///   resurs-uppslagningar med hjälp av den här starkt typade resursklassen.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Globalization.CultureInfo Culture {
            get {
                return resourceCulture;
            }
            set {
                resourceCulture = value;
            }
        }
        
        /// <summary>
        ///   Letar upp en lokaliserad sträng som liknar Attributet %1 är inte tillgängligt för uppgiften %2.
        /// </summary>
        internal static string AttributeNotAvailable {
            get {
                return ResourceManager.GetString("AttributeNotAvailable", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Letar upp en lokaliserad sträng som liknar Försöket att söka tillgängliga backup regenereringsplatser misslyckades, orsak: Restore-operationen för backup hämta-regenereringsplats är inte giltig..
        /// </summary>
        internal static string BackupOperationNotValid {
            get {
                return ResourceManager.GetString("BackupOperationNotValid", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Letar upp en lokaliserad sträng som liknar Sökvägen till backupen existerar redan..
        /// </summary>
        internal static string BackupPathAlreadyExist {
            get {
                return ResourceManager.GetString("BackupPathAlreadyExist", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Letar upp en lokaliserad sträng som liknar Endast jämförelsetypen Numerisk eller Grafisk kan användas próc värde. [%1]..
        /// </summary>
        internal static string BadComparisonType {
            get {
                return ResourceManager.GetString("BadComparisonType", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Letar upp en lokaliserad sträng som liknar Felaktigt katalognamn på lokal dator.
        ///
        ///%1.
        /// </summary>
        internal static string BadDirectoryName {
            get {
                return ResourceManager.GetString("BadDirectoryName", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Letar upp en lokaliserad sträng som liknar Händelsehanteraren som anropas är felaktig..
        /// </summary>
        internal static string BadEventHandler {
            get {
                return ResourceManager.GetString("BadEventHandler", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Letar upp en lokaliserad sträng som liknar Felaktigt fil- eller katalognamn på lokal dator.
        ///
        ///%1.
        /// </summary>
        internal static string BadLocalFile {
            get {
                return ResourceManager.GetString("BadLocalFile", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Letar upp en lokaliserad sträng som liknar Varning: felaktig meddelandetyp..
        /// </summary>
        internal static string BadNotificationType {
            get {
                return ResourceManager.GetString("BadNotificationType", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Letar upp en lokaliserad sträng som liknar Felaktig sökväg: hen/UserAuthorization.cs.
        /// </summary>
        internal static string BadPath {
            get {
                return ResourceManager.GetString("BadPath", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Letar upp en lokaliserad sträng som liknar Strängen innehåller felaktig typinformation. Endast $&lt;ignore&gt;-$ kan finnas med i en tilldelad värdesträng.
        ///
        /// Type: %1, value string: %2 .
        /// </summary>
        internal static string BadRapidData {
            get {
                return ResourceManager.GetString("BadRapidData", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Letar upp en lokaliserad sträng som liknar Strängen ska inledas med $&lt;type&gt;-$. Typen bör i sin tur inledas med REC.
        ///
        ///Felaktig rad: %1.
        /// </summary>
        internal static string BadRapidStringFormat {
            get {
                return ResourceManager.GetString("BadRapidStringFormat", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Letar upp en lokaliserad sträng som liknar Relativt värde kan endast beräknas för numerisk information. . [%1]..
        /// </summary>
        internal static string BadRelativeValue {
            get {
                return ResourceManager.GetString("BadRelativeValue", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Letar upp en lokaliserad sträng som liknar Felaktigt fil- eller katalognamn på fjärrenhet.
        ///
        ///%1.
        /// </summary>
        internal static string BadRemoteFile {
            get {
                return ResourceManager.GetString("BadRemoteFile", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Letar upp en lokaliserad sträng som liknar Felaktig sökväg i systemet för sparande av modul [%1].
        /// </summary>
        internal static string BadSaveModulePath {
            get {
                return ResourceManager.GetString("BadSaveModulePath", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Letar upp en lokaliserad sträng som liknar Felaktigt namn som anropar signal [%1].
        /// </summary>
        internal static string BadSignalName {
            get {
                return ResourceManager.GetString("BadSignalName", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Letar upp en lokaliserad sträng som liknar Felaktigt uppgiftsnamn %1.
        /// </summary>
        internal static string BadTaskName {
            get {
                return ResourceManager.GetString("BadTaskName", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Letar upp en lokaliserad sträng som liknar Systemet är upptaget..
        /// </summary>
        internal static string BlockedByHost {
            get {
                return ResourceManager.GetString("BlockedByHost", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Letar upp en lokaliserad sträng som liknar För egenskapen %1 är det angivna buffertobjektet mindre än egenskapens storlek.
        ///
        /// Egenskapens behov är %2 tecken men efter %3 blockeringar kvarstår det bara en buffertkapacitet på %4..
        /// </summary>
        internal static string BufferToSmall {
            get {
                return ResourceManager.GetString("BufferToSmall", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Letar upp en lokaliserad sträng som liknar Det går bara att begära data för datatyper. %1.
        /// </summary>
        internal static string CanOnlyGetDataForData {
            get {
                return ResourceManager.GetString("CanOnlyGetDataForData", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Letar upp en lokaliserad sträng som liknar Ett objekt kan bara registrera en värddator.
        /// </summary>
        internal static string CanOnlyRegisterASingleHost {
            get {
                return ResourceManager.GetString("CanOnlyRegisterASingleHost", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Letar upp en lokaliserad sträng som liknar Informationen som abonneras på från sensorn, %1, kan inte identifieras..
        /// </summary>
        internal static string CantGetTypeForType {
            get {
                return ResourceManager.GetString("CantGetTypeForType", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Letar upp en lokaliserad sträng som liknar Attributet %1 i konfigurationsfilen är felaktigt.
        /// </summary>
        internal static string CfgAttrbuteTypeNotSupported {
            get {
                return ResourceManager.GetString("CfgAttrbuteTypeNotSupported", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Letar upp en lokaliserad sträng som liknar För olika åtkomsttyper har angivits i konfigurationsfilen. Den åtkomsttyp som ska användas i nästa kommando är %1..
        /// </summary>
        internal static string CfgToManyTypes {
            get {
                return ResourceManager.GetString("CfgToManyTypes", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Letar upp en lokaliserad sträng som liknar Den typ som sökts efter i konfigurationsfilen finns inte med..
        /// </summary>
        internal static string CfgTypeNotFund {
            get {
                return ResourceManager.GetString("CfgTypeNotFund", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Letar upp en lokaliserad sträng som liknar Det gick inte att skapa en kontrollerinstans. %1 .
        /// </summary>
        internal static string ControllerCreationFailed {
            get {
                return ResourceManager.GetString("ControllerCreationFailed", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Letar upp en lokaliserad sträng som liknar Kontrollern är inte ansluten..
        /// </summary>
        internal static string ControllerNotConnected {
            get {
                return ResourceManager.GetString("ControllerNotConnected", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Letar upp en lokaliserad sträng som liknar Värden kan inte anropa begärd funktion på grund av brister i behörigheten..
        /// </summary>
        internal static string DemandGrantRejected {
            get {
                return ResourceManager.GetString("DemandGrantRejected", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Letar upp en lokaliserad sträng som liknar Katalogen finns redan..
        /// </summary>
        internal static string DirectoryAlreadExist {
            get {
                return ResourceManager.GetString("DirectoryAlreadExist", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Letar upp en lokaliserad sträng som liknar Ett fel uppstod vid läsning av ett meddelande från eventloggen med ID %1 och resurs %2..
        /// </summary>
        internal static string EventLogMessageNotFound {
            get {
                return ResourceManager.GetString("EventLogMessageNotFound", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Letar upp en lokaliserad sträng som liknar En okänd konfigurationsfel ledde till att en passande händelsehanterare inte kunde skapas för kontrollern %1..
        /// </summary>
        internal static string EventStrategyCreationFailure {
            get {
                return ResourceManager.GetString("EventStrategyCreationFailure", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Letar upp en lokaliserad sträng som liknar Metoden Fill i DataCollector har inte anropats..
        /// </summary>
        internal static string FillNotCalled {
            get {
                return ResourceManager.GetString("FillNotCalled", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Letar upp en lokaliserad sträng som liknar Värden %1 är redan registrerad i systemet..
        /// </summary>
        internal static string HostAlreadyRegistered {
            get {
                return ResourceManager.GetString("HostAlreadyRegistered", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Letar upp en lokaliserad sträng som liknar Den angivna versionen på värddatorn %1 är ogiltig..
        /// </summary>
        internal static string HostVersionNull {
            get {
                return ResourceManager.GetString("HostVersionNull", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Letar upp en lokaliserad sträng som liknar Åtgärden gick inte att genomföra eftersom instansen är skrivskyddad..
        /// </summary>
        internal static string InstanceWriteProtected {
            get {
                return ResourceManager.GetString("InstanceWriteProtected", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Letar upp en lokaliserad sträng som liknar Det angivna numret %1 måste ligga över %2..
        /// </summary>
        internal static string IntArgumentMustBeLargerThen {
            get {
                return ResourceManager.GetString("IntArgumentMustBeLargerThen", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Letar upp en lokaliserad sträng som liknar Urvalen %1 finns inte med..
        /// </summary>
        internal static string InvalidHostName {
            get {
                return ResourceManager.GetString("InvalidHostName", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Letar upp en lokaliserad sträng som liknar Objektet innehåller information om AsynchronousOperation..
        /// </summary>
        internal static string InvalidIAsyncObject {
            get {
                return ResourceManager.GetString("InvalidIAsyncObject", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Letar upp en lokaliserad sträng som liknar Urvalsmetoden %1.%2(%3) är inte giltig..
        /// </summary>
        internal static string InvalidSearchMethod {
            get {
                return ResourceManager.GetString("InvalidSearchMethod", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Letar upp en lokaliserad sträng som liknar WebSockets URL .
        /// </summary>
        internal static string MalformedUrl {
            get {
                return ResourceManager.GetString("MalformedUrl", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Letar upp en lokaliserad sträng som liknar Begäran kan inte göras eftersom klienten redan har Mastership..
        /// </summary>
        internal static string MastershipAlreadyHeld {
            get {
                return ResourceManager.GetString("MastershipAlreadyHeld", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Letar upp en lokaliserad sträng som liknar Felaktigt värde på räknaren för förvaltningshantering..
        /// </summary>
        internal static string MastershipCounterLessThenZero {
            get {
                return ResourceManager.GetString("MastershipCounterLessThenZero", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Letar upp en lokaliserad sträng som liknar Classen MastershipMonitor har hållit förvaltningshanteringen och en förvaltningshanteringsbegäran ska avräknas men detta kan inte göras om Counter uppgår till noll om inte klassen förvaltningshanteringen har fastställts..
        /// </summary>
        internal static string MastershipInvalidReleaseOperation {
            get {
                return ResourceManager.GetString("MastershipInvalidReleaseOperation", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Letar upp en lokaliserad sträng som liknar Begäran kan inte göras eftersom klienten har godkänt Mastership..
        /// </summary>
        internal static string MastershipNotHeld {
            get {
                return ResourceManager.GetString("MastershipNotHeld", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Letar upp en lokaliserad sträng som liknar Resursen RAPIDExecutionSystem, Mastership stöds inte..
        /// </summary>
        internal static string MastershipResourceNotSupported {
            get {
                return ResourceManager.GetString("MastershipResourceNotSupported", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Letar upp en lokaliserad sträng som liknar Metoden är inte implementerad av kontrollern..
        /// </summary>
        internal static string MethodNotImplementedOnController {
            get {
                return ResourceManager.GetString("MethodNotImplementedOnController", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Letar upp en lokaliserad sträng som liknar Ett användarnamn och ett lösenord finns inte i det aktuella objektet..
        /// </summary>
        internal static string NameOrPwdMissing {
            get {
                return ResourceManager.GetString("NameOrPwdMissing", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Letar upp en lokaliserad sträng som liknar Ingen startpost hittades..
        /// </summary>
        internal static string NoCurrentEntry {
            get {
                return ResourceManager.GetString("NoCurrentEntry", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Letar upp en lokaliserad sträng som liknar Felkoden som anges är inte en COM-felkod..
        /// </summary>
        internal static string NotACOMErrorCode {
            get {
                return ResourceManager.GetString("NotACOMErrorCode", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Letar upp en lokaliserad sträng som liknar Aktuellt händelsetyp stöds inte: %1..
        /// </summary>
        internal static string NotSupportedEvent {
            get {
                return ResourceManager.GetString("NotSupportedEvent", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Letar upp en lokaliserad sträng som liknar Objektet är frikopplat..
        /// </summary>
        internal static string ObjectDisposed {
            get {
                return ResourceManager.GetString("ObjectDisposed", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Letar upp en lokaliserad sträng som liknar Objektet är skrivskyddat..
        /// </summary>
        internal static string ObjectIsReadOnly {
            get {
                return ResourceManager.GetString("ObjectIsReadOnly", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Letar upp en lokaliserad sträng som liknar Parameter har inte tilldelats, %1.
        /// </summary>
        internal static string ParameterValueConversionIsMissing {
            get {
                return ResourceManager.GetString("ParameterValueConversionIsMissing", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Letar upp en lokaliserad sträng som liknar Det gick inte att omvandla texten till %1 utifrån det uttryck som inte finns med [%2].
        /// </summary>
        internal static string RegularExpressionEmpty {
            get {
                return ResourceManager.GetString("RegularExpressionEmpty", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Letar upp en lokaliserad sträng som liknar Det går inte att använda villkoret $&lt;ignore&gt;-$ i en datatyp..
        /// </summary>
        internal static string RestoreIgnoreNotValue {
            get {
                return ResourceManager.GetString("RestoreIgnoreNotValue", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Letar upp en lokaliserad sträng som liknar Operatorn regenereringsinkludera är inte giltig..
        /// </summary>
        internal static string RestoreIncludeNotValid {
            get {
                return ResourceManager.GetString("RestoreIncludeNotValid", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Letar upp en lokaliserad sträng som liknar Operatorn %1 är inte giltig när regenereringsklassens funktion Stop anropas..
        /// </summary>
        internal static string RestoreOperationNotValid {
            get {
                return ResourceManager.GetString("RestoreOperationNotValid", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Letar upp en lokaliserad sträng som liknar Mastership Monitor har inte förvärvat Mastership ännu och en förvaltningshanteringsbegäran ska avräknas .
        /// </summary>
        internal static string RMMPInvalidReleaseOperation {
            get {
                return ResourceManager.GetString("RMMPInvalidReleaseOperation", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Letar upp en lokaliserad sträng som liknar Det gick inte att slutföra förvaltningshanteringsbegäran..
        /// </summary>
        internal static string RMMPRequestTimedOut {
            get {
                return ResourceManager.GetString("RMMPRequestTimedOut", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Letar upp en lokaliserad sträng som liknar Typ av signal kan inte tilldelas automatiskt. Skapa en översändningspost om typen inte kan fastställas.
        ///
        ///%1.
        /// </summary>
        internal static string SignalTypeNotValid {
            get {
                return ResourceManager.GetString("SignalTypeNotValid", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Letar upp en lokaliserad sträng som liknar Ursprungsindexet kan inte ligga högre än det ursprungsindex som ska omarbetats..
        /// </summary>
        internal static string StartIndexLessThenStopIndex {
            get {
                return ResourceManager.GetString("StartIndexLessThenStopIndex", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Letar upp en lokaliserad sträng som liknar Strängen %1 kan inte vara tom..
        /// </summary>
        internal static string StringCantBeEmpty {
            get {
                return ResourceManager.GetString("StringCantBeEmpty", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Letar upp en lokaliserad sträng som liknar Gick inte att hitta systemsökvägen %1..
        /// </summary>
        internal static string SystemPathNotFound {
            get {
                return ResourceManager.GetString("SystemPathNotFound", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Letar upp en lokaliserad sträng som liknar Objektet får inte serieanslutas. %1.
        /// </summary>
        internal static string TypeNotSerializable {
            get {
                return ResourceManager.GetString("TypeNotSerializable", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Letar upp en lokaliserad sträng som liknar Automatisering av attribut är inte möjligt. Lägg till följande attribut [%1] .
        /// </summary>
        internal static string TypeToComplex {
            get {
                return ResourceManager.GetString("TypeToComplex", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Letar upp en lokaliserad sträng som liknar Det gick inte att skapa cachelagringsplatsen för klienten. Förmodligen saknas data i eventloggmeddelandet med ID %1 och resurs %2..
        /// </summary>
        internal static string UnableToCreateCacheStore {
            get {
                return ResourceManager.GetString("UnableToCreateCacheStore", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Letar upp en lokaliserad sträng som liknar Det gick inte att hitta kontrollern %1.
        /// </summary>
        internal static string UnableToFindController {
            get {
                return ResourceManager.GetString("UnableToFindController", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Letar upp en lokaliserad sträng som liknar Okänd kategori.
        /// </summary>
        internal static string UnknownCategory {
            get {
                return ResourceManager.GetString("UnknownCategory", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Letar upp en lokaliserad sträng som liknar Den aktuella urvalsmetoden (%1) känner inte igen %2-kriteriet..
        /// </summary>
        internal static string UnknownSearchCriteria {
            get {
                return ResourceManager.GetString("UnknownSearchCriteria", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Letar upp en lokaliserad sträng som liknar Användaren är inte identifierad.
        /// </summary>
        internal static string UserNotAuthenticated {
            get {
                return ResourceManager.GetString("UserNotAuthenticated", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Letar upp en lokaliserad sträng som liknar Startfas tog för lång tid (%1).
        /// </summary>
        internal static string VCStartTimeout {
            get {
                return ResourceManager.GetString("VCStartTimeout", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Letar upp en lokaliserad sträng som liknar Det felaktiga läget vid byte av kontrollerläge är %1 för ManualRestricted och %2 för Manual. Control Panel (CP) i läge ManualRestricted medan panelen SPC (Service Panel) är i läge Manual..
        /// </summary>
        internal static string VirtualPanelBadControllerMode {
            get {
                return ResourceManager.GetString("VirtualPanelBadControllerMode", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Letar upp en lokaliserad sträng som liknar Operationen är inte möjlig. Kontrollern måste anslutas och vara virtuell..
        /// </summary>
        internal static string VirtualPanelControllerIsNotVirtual {
            get {
                return ResourceManager.GetString("VirtualPanelControllerIsNotVirtual", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Letar upp en lokaliserad sträng som liknar Metoden kan inte göra någon förfrågan till förvaltningshantering på grund av ett fel läge.
        /// </summary>
        internal static string WrongModeForMastershipRequest {
            get {
                return ResourceManager.GetString("WrongModeForMastershipRequest", resourceCulture);
            }
        }
    }
}
