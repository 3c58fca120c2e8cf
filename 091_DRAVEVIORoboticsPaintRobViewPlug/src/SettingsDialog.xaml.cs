/*
 * Modal settings window for the ShopFloor Editor plugin. The constructor keeps the settings store,
 * Databind attaches a SettingsDialogViewModel as DataContext, and Translate relabels every tab and
 * asks each embedded sub-view to relabel itself. Controls edit the view model, not the store; only
 * OK runs SaveSettings, which copies every section of the view model back into the store and then
 * sets DialogResult. The bead-data generation buttons swap a new record list into the view model,
 * so that change also reaches the store only through OK. Databind must run before OK can be
 * pressed, because SaveSettings reads the view model it stores.
 */
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Util;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Localization;
using System.ComponentModel;
using System.Windows.Interop;

using DRAVEVIO.Robotics.Paint.RobView.SFE_DrawableComponents;

namespace DRAVEVIO.Robotics.Paint.RobView.Plugin.ShopFloorEditor
{
  public partial class SettingsDialog : Window
  {
    #region Members

    /// <summary>
    /// Settings store that SaveSettings writes each section into when OK is pressed; this window
    /// never reads from it.
    /// </summary>
    private ShopFloorEditorSettings _settings;

    /// <summary>
    /// View model set by Databind and null until then; every save and every bead-data change goes
    /// through it.
    /// </summary>
    private SettingsDialogViewModel _settingsDialogVm;

    #endregion


    #region Constructor

    /// <summary>
    /// Only keeps the store; nothing is loaded or bound here, so the caller builds the view model
    /// and passes it to Databind.
    /// </summary>
    public SettingsDialog ( ShopFloorEditorSettings settings )
    {
      InitializeComponent();

      _settings = settings;
    }

    #endregion


    #region Internal methods

    /// <summary>
    /// Binding this instance as DataContext lets the XAML bindings edit it directly, and keeping
    /// the same instance means SaveSettings reads whatever the controls changed.
    /// </summary>
    internal void Databind ( SettingsDialogViewModel settingsDialogVm )
    {
      _settingsDialogVm = settingsDialogVm;
      this.DataContext = _settingsDialogVm;
    }


    /// <summary>
    /// Each caption is fetched by a key named after the control and property it fills, with the
    /// English text as the second argument, and the whole block runs inside a delegate handed to
    /// BindableBase.BeginInvoke.
    /// </summary>
    public void Translate ()
    {
      BindableBase.BeginInvoke( delegate(){

        this.Title = Translation.GetString( "SettingsCaption",
                                                  "Settings" );
        this.btnOK.Content = Translation.GetString( "btnOK",
                                                    "OK" );
        this.btnCancel.Content = Translation.GetString( "btnCancel",
                                                        "Cancel" );

        this.tiRobotFilesAndFolders.Header = Translation.GetString( "tiRobotFilesAndFolders.Header",
                                                                    "Robot Files and Folders");
        this.lblRobotFilesAndFoldersLine1.Content = Translation.GetString( "lblRobotFilesAndFoldersLine1.Content",
                                                                           "Files and folders on the robot.");
        this.lblRobotFilesAndFoldersLine2.Content = Translation.GetString( "lblRobotFilesAndFoldersLine2.Content",
                                                                           "Used to tell ShopFloor Editor which files and folders to use.");

        this.lblRobotModuleFolder.Content = Translation.GetString( "lblRobotModuleFolder.Content",
                                                                   "Default robot module folder:");
        this.lblRobotModuleFolderDetails.Content = Translation.GetString( "lblRobotModuleFolderDetails.Content",
                                                                   "Used when open from and save as to robot.");

        this.lblRobotMotionDataFile.Content = Translation.GetString( "lblRobotMotionDataFile.Content",
                                                                     "User robot motion data file:");
        this.lblRobotMotionDataFileDetails.Content = Translation.GetString( "lblRobotMotionDataFileDetails.Content",
                                                                            "Used when handling user motion data from robot.");

        this.tiTextEditor.Header = Translation.GetString( "tiTextEditor.Header",
                                                          "Text Editor");
        this.lblTextEditorLine1.Content = Translation.GetString( "lblTextEditorLine1.Content",
                                                                 "Settings for text editor.");
        this.lblTextEditorLine2.Content = Translation.GetString( "lblTextEditorLine2.Content",
                                                                 "Used in text editor.");
        // The tab's inner control labels its own fields; this dialog sets only the tab header and
        // the two description lines.
        this.viewTextEditor.Translate();
  
        this.tiRobtargetNameFormat.Header = Translation.GetString( "tiRobtargetNameFormat.Header",
                                                                   "Robtarget Name Format");
        this.lblRobtargetNameFormatLine1.Content = Translation.GetString( "lblRobtargetNameFormatLine1.Content",
                                                                           "Format of the robtarget name.");
        this.lblRobtargetNameFormatLine2.Content = Translation.GetString( "lblRobtargetNameFormatLine2.Content",
                                                                           "Used when converting to named robtargets.");
        this.viewRobtargetNameFormat.Translate();

        this.tiBrushColors.Header = Translation.GetString( "tiBrushColors.Header",
                                                           "Brush Colors");
        this.lblBrushColorsLine1.Content = Translation.GetString( "lblBrushColorsLine1.Content",
                                                                  "Edit brush colors.");
        this.lblBrushColorsLine2.Content = Translation.GetString( "lblBrushColorsLine2.Content",
                                                                  "Used when displaying brush strokes in graphical editor. The same colors are also used for bead strokes.");
        this.viewBrushColors.Translate();

        
        this.tiBeadDataDefinition.Header = Translation.GetString( "tiBeadDataDefinition.Header",
                                                                  "Bead Data Definition");

        this.lblBeadDataDefinitionLine1.Content = Translation.GetString( "lblBeadDataDefinitionLine1.Content",
                                                                         "Definition of bead data.");
        this.lblBeadDataDefinitionLine2.Content = Translation.GetString( "lblBeadDataDefinitionLine2.Content",
                                                                         "Used for bead data editor. DisplayName and Editable may be changed.");

        this.lblDefaultBeadDataRecord.Content = Translation.GetString( "lblDefaultBeadDataRecord.Content",
                                                                       "Set default beaddata record:");
        // Only the captions of the two generation buttons are set here; their click handlers are
        // further below.
        this.btnBeadDataGeneration1.Content = Translation.GetString( "btnBeadDataGeneration1.Content",
                                                                     "IDFP generation 1");
        this.btnBeadDataGeneration2.Content = Translation.GetString( "btnBeadDataGeneration2.Content",
                                                                     "IDFP generation 2");
        this.viewBeadDataDefinition.Translate();


        this.tiUserMotionData.Header = Translation.GetString( "tiUserMotionData.Header",
                                                                    "User Motion Data");
        this.lblUserMotionDataLine1.Content = Translation.GetString( "lblUserMotionDataLine1.Content",
                                                                     "Definition of user defined motion data lists.");
        this.lblUserMotionDataLine2.Content = Translation.GetString( "lblUserMotionDataLine2.Content",
                                                                     "Used in dropdowns in move instruction editor when machine is not selected.");
        this.viewUserMotionData.Translate();


        this.tiUserMoveInstructions.Header = Translation.GetString( "tiUserMoveInstructions.Header",
                                                                    "User Move Instructions");
        this.lblUserMoveInstructionsLine1.Content = Translation.GetString( "lblUserMoveInstructionsLine1.Content",
                                                                           "Definition of user defined move instructions.");
        this.lblUserMoveInstructionsLine2.Content = Translation.GetString( "lblUserMoveInstructionsLine2.Content",
                                                                           "Used when parsing and syntax checking of program modules.");
        this.viewUserMoveInstructions.Translate();
      });
    }

    #endregion


    #region Private methods

    /// <summary>
    /// Saving runs before DialogResult is set, because setting DialogResult on a window shown with
    /// ShowDialog closes it.
    /// </summary>
    private void btnOK_Click ( object sender,
                               RoutedEventArgs e )
    {
      SaveSettings();
      this.DialogResult = true;
    }


    /// <summary>
    /// Copies each section from the view model into the store with one Save call per section.
    /// List-backed sections are rebuilt into fresh definition objects in the current list order, so
    /// the items added, removed or reordered in the view model are exactly what gets saved. For
    /// example, three brush color view models produce a BrushColorDefinition that holds those three
    /// colors in that order.
    /// </summary>
    private void SaveSettings ()
    {
      _settings.SaveModuleDirectoryRobot( _settingsDialogVm.ModuleDirectoryRobot );
      _settings.SaveMotionDataFileRobot( _settingsDialogVm.MotionDataFileRobot );

      // TextEditorOptions here is the view model's own copy, so the dialog's edits are what gets
      // saved, not the object that was loaded.
      _settings.SaveTextEditorOptions( _settingsDialogVm.TextEditorVm.TextEditorOptions );

      _settings.SaveRobtargetNameFormat( _settingsDialogVm.RobtargetNameFormatVm.RobtargetNameFormat );

      BrushColorDefinition brushColorDef = new BrushColorDefinition();
      foreach ( BrushColorViewModel brushColorVm in _settingsDialogVm.BrushColorVmList )
      {
        brushColorDef.BrushColors.Add( brushColorVm.BrushColor );
      }
      _settings.SaveBrushColorDef( brushColorDef );

      
      BeadDataDefinition beadDataDef = new BeadDataDefinition();
      foreach ( BeadDataDefinitionRecordItemViewModel itemVm in _settingsDialogVm.BeadDataDefRecItemVmList )
      {
        beadDataDef.RecordItems.Add( itemVm.RecordItem );
      }
      _settings.SaveBeadDataDef( beadDataDef );

      // User motion data is saved from what its view model's GetMotionData returns, rather than
      // being rebuilt here.
      _settings.SaveUserMotionData( _settingsDialogVm.UserMotionDataVm.GetMotionData() );

      UserMoveInstructions userMoveInstructions = new UserMoveInstructions();
      foreach ( UserMoveInstructionViewModel beadDataDefinitionRecordItemVm in _settingsDialogVm.UserMoveInstructionVmList )
      {
        userMoveInstructions.Instructions.Add( beadDataDefinitionRecordItemVm.UserMoveInstruction );
      }
      _settings.SaveUserMoveInstructions( userMoveInstructions );
    }



    /// <summary>
    /// Clears and refills the existing collection instead of assigning a new one. The view model
    /// exposes the collection read-only, and ObservableCollection raises change events on Clear and
    /// Add, so bound views refresh. The store is untouched until OK.
    /// </summary>
    private void ChangeBeadDataDef ( BeadDataDefinition beaddataDef )
    {
      _settingsDialogVm.BeadDataDefRecItemVmList.Clear();

      foreach ( RecordItem recordItem in beaddataDef.RecordItems )
      {
        _settingsDialogVm.BeadDataDefRecItemVmList.Add( new BeadDataDefinitionRecordItemViewModel( recordItem ) );
      }
    }


    /// <summary>
    /// Replaces the listed bead-data records with those of a definition built from the arguments
    /// true and 1; closing the window without OK leaves the stored definition as it was.
    /// </summary>
    private void btnBeadDataGeneration1_Click ( object sender, RoutedEventArgs e )
    {
      BeadDataDefinition beaddataDef = new BeadDataDefinition( true, 1 );
      ChangeBeadDataDef( beaddataDef );
    }


    /// <summary>
    /// Same as the generation 1 handler, but with the arguments true and 2.
    /// </summary>
    private void btnBeadDataGeneration2_Click ( object sender, RoutedEventArgs e )
    {
      BeadDataDefinition beaddataDef = new BeadDataDefinition( true, 2 );
      ChangeBeadDataDef( beaddataDef );
    }
    #endregion
  }
}
