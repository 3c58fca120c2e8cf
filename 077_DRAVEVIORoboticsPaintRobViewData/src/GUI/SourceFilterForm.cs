/*
 * Lets the user choose which event-log sources and severities to include in a histogram. The
 * caller hands over its current selections through Databind. OnLoad then shows a progress
 * indicator and queues LoadSourcesFromDatabase on the thread pool, which fetches source names from
 * the event-log broker and passes them to DatabindSources on the UI thread. That method fills both
 * checked lists, pre-checking entries from the earlier selection, and hides the indicator.
 * ConfigureMenuAndButton keeps the context menu and toggle button in step with how many sources
 * are checked.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using System.Threading;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Plugins;

namespace DRAVEVIO.Robotics.Paint.RobView.Database.EventLog.GUI
{
    public partial class SourceFilterForm : Form
    {
        /// <summary>
        /// Source names selected before the form opened; null means every loaded source starts
        /// checked.
        /// </summary>
        List<string> m_sources;
        /// <summary>
        /// Severities selected before the form opened; null means every offered severity starts
        /// checked.
        /// </summary>
        List<Severity> m_severities;
        /// <summary>
        /// Set only by ConfigureMenuAndButton: true when no source is checked, so the toggle button
        /// checks all next time; false otherwise.
        /// </summary>
        bool m_selectAll;
        private IPlugin _plugin;

        
        /// <summary>
        /// Lets DatabindSources re-post itself to the UI thread when called from the pool thread.
        /// </summary>
        private delegate void DatabindSourcesDelegate(IList<string> sources);

        /// <summary>
        /// Ctor
        /// </summary>
        public SourceFilterForm( IPlugin plugin )
        {
            InitializeComponent();

            _plugin = plugin;
        }

        /// <summary>
        /// Has an effect only if called before DatabindSources runs, because the lists are read
        /// once while the checked lists are filled.
        /// </summary>
        public void Databind( List<string> sources, List<Severity> severities )
        {
            m_sources = sources;
            m_severities = severities;
        }

        private delegate void OnLoadDelegate( EventArgs e );
        protected override void OnLoad( EventArgs e )
        {
            // Re-posts the call to the UI thread and returns, so the controls are touched only on
            // the thread that owns them.
            if( this.InvokeRequired )
            {
                this.BeginInvoke( new OnLoadDelegate( OnLoad ), e );
                return;
            }

           int numberOfDots = -1;
            this.progressControl1.ShowProgressIndicator( "Loading...", _plugin, this,
                numberOfDots );
            // Centres the indicator over the source list. At designer sizes, X = (397 - 450) / 2 =
            // -26 and Y = 25 + 229/2 - 160/2 = 59.
            this.progressControl1.Location = new System.Drawing.Point(( this.ClientSize.Width - this.progressControl1.Width ) / 2, 
                this.chkSources.Location.Y + this.chkSources.Height/2 - this.progressControl1.Height/2);
           

            base.OnLoad( e );

           
            // The broker query runs on a pool thread so the form can paint its progress indicator
            // meanwhile.
            ThreadPool.QueueUserWorkItem( new WaitCallback( LoadSourcesFromDatabase ) );
        }

        private void LoadSourcesFromDatabase( object obj )
        {

            // When the broker factory reports an error, nothing is loaded or bound.
            if( EventLogBrokerFactory.Current.Error ) return;
            IEventLogMessageBroker broker = EventLogBrokerFactory.Current.GetEventLogMessageBroker();

            IList<string> sources = new List<string>();
            try
            {
                sources = broker.GetSources();
            }
            catch( Exception e )
            {
                Logger.Internal.LogException( e );
                // The placeholder becomes the only list entry; it is checked only if m_sources is
                // null or contains it.
                sources.Add( "Error loading sources, see internal log" );
                
            }
            

            // Still on the pool thread here; DatabindSources marshals itself to the UI thread.
            DatabindSources( sources );
        }

        private void DatabindSources( IList<string> sources )
        {
            if( this.InvokeRequired )
            {
                this.BeginInvoke( new DatabindSourcesDelegate( DatabindSources ), sources );
                return;
            }
            

            // Clearing first keeps index equal to each new item's position, so SetItemChecked
            // targets the item just added.
            chkSources.Items.Clear();
            int index = 0;
            foreach( string source in sources )
            {
                chkSources.Items.Add( source );
                if( m_sources == null || m_sources.Contains( source ) )
                {
                    chkSources.SetItemChecked( index, true );
                }
                
                index++;
            }

            index = 0; 
            foreach( Severity severity in Enum.GetValues( typeof( Severity ) ) )
            {
                // Severity values of zero or below are never offered, and index counts only the
                // items actually added.
                if( (int)severity <= 0 ) continue;
                chkSeverity.Items.Add( severity );
                if( m_severities == null || m_severities.Contains( severity ) )
                {
                    chkSeverity.SetItemChecked( index, true );
                }

                index++;
            }

            // Sets menu and button state for the initial check marks before the indicator is
            // hidden.
            ConfigureMenuAndButton();
            this.progressControl1.HideProgressIndicator( _plugin );

        }

        #region Public properties
        public List<Severity> Severities
        {
            get
            {
                // Returns null for both none checked and all checked, meaning no filtering; for
                // example, 3 of 3 checked gives null.
                if( chkSeverity.CheckedItems.Count == 0 || chkSeverity.CheckedItems.Count == chkSeverity.Items.Count )
                {
                    // no filtering
                    return null;
                }

                List<Severity> severites = new List<Severity>();
                foreach( Severity severity in chkSeverity.CheckedItems )
                {
                    severites.Add( severity );
                }

                return severites;
            }
        }

        public List<string> Sources
        {
            get
            {
                // Same rule as Severities: an empty or full selection gives null rather than a
                // list.
                if( chkSources.CheckedItems.Count == 0 || chkSources.CheckedItems.Count == chkSources.Items.Count )
                {
                    // no filtering
                    return null;
                }

                List<string> sources = new List<string>();
                foreach( string source in chkSources.CheckedItems )
                {
                    sources.Add( source );
                }

                return sources;
            }
        }

        #endregion

        #region UI event handling

        private void chkSources_SelectedValueChanged( object sender, EventArgs e )
        {
            // Refreshes the menu and button after the user clicks a source.
            ConfigureMenuAndButton();
        }

        private void mnuDeselectAll_Click( object sender, EventArgs e )
        {
            DeselectAllSources();
        }

        private void mnuSelectAll_Click( object sender, EventArgs e )
        {
            SelectAllSources();
        }


        private void btnSelectAll_Click( object sender, EventArgs e )
        {
            // m_selectAll is true only when nothing is checked, so one button toggles between
            // checking and unchecking everything.
            if( m_selectAll )
            {
                SelectAllSources();
                return;
            }
            
            DeselectAllSources();
        }
        #endregion

        #region Helper methods

        private void SelectAllSources()
        {
            SetSourcesChecked( true );
        }

        private void DeselectAllSources()
        {
            SetSourcesChecked( false );
        }

        private void SetSourcesChecked( bool value )
        {
            for( int i = 0 ; i < chkSources.Items.Count ; i++ )
            {
                chkSources.SetItemChecked( i, value );
            }

            // The loop changes checks programmatically, so menu and button state is refreshed
            // here.
            ConfigureMenuAndButton();

        }

        private void ConfigureMenuAndButton()
        {
            // In a mixed state both menu items are visible. An empty list counts as fully checked
            // and as having none checked, which hides both items and labels the button Select all.
            if( chkSources.CheckedItems.Count != chkSources.Items.Count )
            {
                // some unchecked, enable select all
                mnuSelectAll.Visible = true;
            }
            else
            {
                mnuSelectAll.Visible = false;
            }

            if( chkSources.CheckedItems.Count == 0 )
            {
                mnuDeselectAll.Visible = false;
                m_selectAll = true; // next time we should select all
                btnSelectAll.Text = "Select all";
            }
            else
            {
                mnuDeselectAll.Visible = true;
                m_selectAll = false; // next time we should unselect all
                btnSelectAll.Text = "Deselect all";
            }

        }


        #endregion

    
    }
}
