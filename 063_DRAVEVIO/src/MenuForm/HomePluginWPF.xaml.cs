using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Threading;
using System.Windows;
using System.Windows.Media;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI;
using DRAVEVIO.Robotics.Paint.RobView.WebServices;
using Rss;
using System.Windows.Controls;
using DRAVEVIO.Robotics.Paint.RobView.Plugin.HomePlugin;
using System.Windows.Input;
using System.Diagnostics;

namespace MenuForm
{
  public partial class HomePluginWPF : System.Windows.Controls.UserControl, INotifyPropertyChanged
  {
    #region Fields

    // Flag used to check to see if a newer version is available
    private bool _updateFound = false;

    // String to write updated information status, Not updated etc.
    private string _updateInfo;
    private string _newVersion;
    private RssManager _rssReader;
    /// <summary>
    /// These names are passed unchanged to ActivatePlugin to choose the page to open.
    /// </summary>
    private readonly string _plantstructurePluginName = "Plantstructure Setup";
    private readonly string _userScreensPluginName = "User Screens";
    private readonly string _brushEditorPluginName = "Brush Editor";
    private readonly string _IRC5DocPluginName = "IRC5 Documentation";
    private object _lockObject = new object();
    /// <summary>
    /// URL to use when downloading the news list.
    /// </summary>
    private const string RSS_URL = "http://www.product-homepage.example/rss/rss.xml";
    #endregion

    #region Constructor
    public HomePluginWPF()
    {
      InitializeComponent();

      // A single RssManager is reused for every download.
      _rssReader = new RssManager();
    }
    #endregion


    #region Properties

    /// <summary>
    /// Sets the version number of a possibe new update
    /// </summary>
    public string NewVersion
    {
      get { return _newVersion; }
      set
      {
        _newVersion = value;
        SetTextLayout();
        FirePropertyChanged("NewVersion");
      }
    }

    /// <summary>
    /// Sets the string describing wether a new version is found.
    /// </summary>
    public string UpdateInfo
    {
      get { return _updateInfo; }
      set 
      { 
        _updateInfo = value; 
        // This can be raised from the pool thread in CheckForUpdates, not only from the UI thread.
        FirePropertyChanged("UpdateInfo"); 
      }
    }
    #endregion

    #region Private methods
    /// <summary>
    /// Relayout text if new version is found
    /// </summary>
    private void SetTextLayout()
    {
      // NewVersion is set from a thread-pool thread in CheckForUpdates. The restyling is therefore
      // queued on the dispatcher and runs later.
      if (!checkForUpdatesButton.Dispatcher.CheckAccess()) // check if calling thread is Dispatcher thread
      {
        checkForUpdatesButton.Dispatcher.BeginInvoke(new InvokeMethodDelegate(SetTextLayout));
        return;
      }
      
      TextBlock text = FindName("newVersion") as TextBlock;

      if (text != null)
      {
        // Set new text attributes

        // check if newer version found
        if (_updateFound)
        {
          // The fixed colour and underline make the version number look like a link only when a
          // newer version was found.
          text.Foreground = new SolidColorBrush(System.Windows.Media.Color.FromRgb(191, 69, 0));
          text.TextDecorations = System.Windows.TextDecorations.Underline;
        }
        else
        {
          text.Foreground = System.Windows.Media.Brushes.Black;
          text.TextDecorations = null;
        }
      }
    } 
    #endregion

    #region Event handlers

    /// <summary>
    /// Handles the MouseLeftButtonDown event of the robviewcom control.
    /// Visit the RobView homepage
    /// </summary>
    /// <param name="sender">The source of the event.</param>
    /// <param name="e">The <see cref="System.Windows.Input.MouseButtonEventArgs"/> instance containing the event data.</param>
    private void robviewcom_MouseLeftButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
    {
      Process.Start("http://www.product-homepage.example/");
    }
    
    private void plantstructureButton_Click(object sender, RoutedEventArgs e)
    {
      DRAVEVIO.Robotics.Paint.RobView.PluginAPI.RobView.API.Plugins.ActivatePlugin(_plantstructurePluginName, null);
    }

    private void userScreensButton_Click(object sender, RoutedEventArgs e)
    {
      DRAVEVIO.Robotics.Paint.RobView.PluginAPI.RobView.API.Plugins.ActivatePlugin(_userScreensPluginName, null);
    }

    private void brushEditorButton_Click(object sender, RoutedEventArgs e)
    {
      DRAVEVIO.Robotics.Paint.RobView.PluginAPI.RobView.API.Plugins.ActivatePlugin(_brushEditorPluginName, null);
    }

    private void IRC5DocButton_Click(object sender, RoutedEventArgs e)
    {
      DRAVEVIO.Robotics.Paint.RobView.PluginAPI.RobView.API.Plugins.ActivatePlugin(_IRC5DocPluginName, null);
    }

    /// <summary>
    /// Handles the Click event of the tutorialsButton control.
    /// Access to info/RobView tutorial page
    /// </summary>
    /// <param name="sender">The source of the event.</param>
    /// <param name="e">The <see cref="System.Windows.RoutedEventArgs"/> instance containing the event data.</param>
    private void tutorialsButton_Click(object sender, RoutedEventArgs e)
    {
      Process.Start("http://www.product-homepage.example/?page=Tutorials");
    }

    /// <summary>
    /// Handles the Click event of the checkForUpdatesButton control.
    /// Checks for updates and writes in the textbox of the result.
    /// If updates are found the status box (UpdateText) behind the textbox
    /// will color up.
    /// </summary>
    /// <param name="sender">The source of the event.</param>
    /// <param name="e">The <see cref="System.Windows.RoutedEventArgs"/> instance containing the event data.</param>
    private void checkForUpdatesButton_Click(object sender, RoutedEventArgs e)
    {
      try
      {
        CheckForUpdates();
      }
      catch (Exception ex)
      {
        UpdateInfo = "Update check failed";
        Logger.Internal.LogException(ex);
      }
    }

    private void newVersion_MouseLeftButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
    {
      // The text only acts as a link while an update is pending. After it opens the download page,
      // the flag and both texts are reset, so it turns back to plain black.
      if (_updateFound)
      {
        Process.Start("http://www.product-homepage.example/?page=RVDownload");
        _updateFound = false;
        UpdateInfo = "";
        NewVersion = "";
      }
      // Marking the event handled stops the click from bubbling to the parent panels.
      e.Handled = true;
    }

    /// <summary>
    /// Handles the MouseEnter and MouseLeave events of buttons.
    /// Changes the cursor.
    /// </summary>
    /// <param name="sender">The source of the event.</param>
    /// <param name="e">The <see cref="System.Windows.Input.MouseEventArgs"/> instance containing the event data.</param>
    private void button_MouseOver(object sender, System.Windows.Input.MouseEventArgs e)
    {
      FrameworkElement element = (sender as FrameworkElement);

      // Special case for checkForUpdates text, only change mouse cursor if update has been found
      if (element.Name == "newVersion" && !_updateFound)
      {
        return;
      }

      if (element != null)
      {
        if (element.IsMouseOver)
        {
          element.Cursor = System.Windows.Input.Cursors.Hand;
        }
        else
        {
          element.Cursor = System.Windows.Input.Cursors.Arrow;
        }
      }
    }
    #endregion

    #region Private methods
    /// <summary>
    /// Checks for updates.
    /// </summary>
    private void CheckForUpdates()
    {
      // Check for updates in different thread / taks
      ThreadPool.QueueUserWorkItem(obj =>
      {
        try
        {
        // This runs on a pool thread, so the version lookup does not block the page. The try in
        // checkForUpdatesButton_Click covers only the queuing; this work has its own.
        Version version = RobViewVersionChecker.Current.GetLatestRobViewVersion();

        // Only a version strictly greater than the running one counts as an update. A null result
        // is reported as no new version.
        if (version != null && DRAVEVIO.Robotics.Paint.RobView.PluginAPI.RobView.API.Version.CompareTo(version) < 0)
        {
         
          // _updateFound must be set before NewVersion, because the NewVersion setter leads to
          // SetTextLayout, which reads the flag to choose the style.
          _updateFound = true;
          UpdateInfo = " - New version available:";
          NewVersion = version.ToString();
        }
        else
        {
          _updateFound = false;
          UpdateInfo = " - No new version found";
          NewVersion = "";
        }
        }
        catch (Exception ex)
        {
          UpdateInfo = "Update check failed";
          Logger.Internal.LogException(ex);
        }
      });
    }
    #endregion

    internal void GetRSSFeed()
    {
      // Creates a Background worker which downloads the news feed,
      // this will not block the dialog.
      BackgroundWorker worker = new BackgroundWorker();
      worker.DoWork += ((s, args) =>
      {
        // This runs on the worker thread. The list is handed over through Result to
        // RunWorkerCompleted.
        args.Result = GetNewsList();
      });

      worker.RunWorkerCompleted += ((s, args) =>
      {
        if (args.Error != null)
        {
          Logger.Internal.LogWarningMessage("HomePlugin", "Exception in GetRSSFeed: " + args.Error.Message);
          return;
        }
        ShowNews(args.Result as List<Rss.Item>);
      });
      worker.RunWorkerAsync();
    }

    private List<Rss.Item> GetNewsList()
    {
      // The URL is assigned before each fetch. RssItems is read only after GetRSSFeed returns.
      _rssReader.Url = RSS_URL;
      _rssReader.GetRSSFeed();

      return _rssReader.RssItems;
    }


    /// <summary>
    /// Show the recieved news in an orderly way, this might not
    /// be an optimal way to show news. But this works!!
    /// </summary>
    /// <param name="list">The list.</param>
    private void ShowNews(List<Rss.Item> list)
    {
      // RunWorkerCompleted may arrive off the UI thread. WPF elements may only be changed on their
      // dispatcher thread, so the call is queued there with the same list and this one returns.
      if (!lstNewsFeed.Dispatcher.CheckAccess()) // check if calling thread is Dispatcher thread
      {
        lstNewsFeed.Dispatcher.BeginInvoke(new ShowNewsDelegate(ShowNews), list);
        return;
      }
      lock (_lockObject)
      {
        // Old items are removed first, so a repeated activation replaces the list instead of
        // appending to it.
        lstNewsFeed.Items.Clear();

        try
        {
          // Each news item becomes a vertical panel. It holds a horizontal title row with the date
          // added after the title, then the wrapped description.
          for (int i = 0; i < list.Count; i++)
          {
            StackPanel stack = new StackPanel();
            StackPanel titleStack = CreateTitle(list[i]);
            TextBlock date = CreateDate(list[i]);
            titleStack.Children.Add(date);
            stack.Children.Add(titleStack);
            TextBlock descr = CreateDescription(list[i]);
            stack.Children.Add(descr);
            lstNewsFeed.Items.Add(stack);
          }
        }
        catch (Exception ex)
        {
          Logger.Internal.LogWarningMessage("HomePlugin", "Exception in ShowNews: " + ex.Message);
        }
      }
    }

    private StackPanel CreateTitle(Rss.Item item)
    {
      StackPanel titleStack = new StackPanel();

      titleStack.Orientation = Orientation.Horizontal;

      TextBlock block = new TextBlock();

      block.Text = item.Title;
      block.FontSize = 12;
      block.FontWeight = System.Windows.FontWeights.DemiBold;

      titleStack.Children.Add(block);
      return titleStack;
    }

    private TextBlock CreateDate(Rss.Item item)
    {
      return new TextBlock()
      {
        Text = "(" + item.Date.ToShortDateString() + ")",
        Margin = new Thickness(3, 0, 0, 0),
        FontStyle = FontStyles.Italic,
        FontSize = 10
      };
    }

    private TextBlock CreateDescription(Rss.Item item)
    {
      return new TextBlock()
      {
        Padding = new Thickness(7, 1, 0, 4),
        Text = item.Description,
        TextWrapping = System.Windows.TextWrapping.Wrap,
        FontSize = 11
      };
    }

    #region INotifyPropertyChanged Members
    public event PropertyChangedEventHandler PropertyChanged;

    private void FirePropertyChanged(string propName)
    {
      // No handler is attached until a binding or another listener subscribes.
      if (this.PropertyChanged != null)
        this.PropertyChanged(this, new PropertyChangedEventArgs(propName));
    }
    #endregion

    private delegate void InvokeMethodDelegate();

    private delegate void ShowNewsDelegate(List<Rss.Item> list);
  }
}
