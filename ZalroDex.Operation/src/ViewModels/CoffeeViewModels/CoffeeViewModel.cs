/*
 * Backs a WPF editor for one coffee. At construction it loads the style, varietal and producer
 * catalogs from the dashboard service, then receives the coffee, or the producer of a new coffee,
 * through mediator messages; GotoCoffee or GotoCoffeeProducer has to run before any command that
 * reads Coffee. Catalog edits open modal child windows that get their item by mediator message.
 * When an update message comes back, the matching list is reloaded, and the reload callback
 * applies the pending selection and closes the child window. Varietal rows live in their own
 * observable collection, which feeds the percentage total; saving validates the coffee, writes the
 * rows, style and collaborators onto it and posts it.
 */
#region Using Directives

using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel.Composition;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using ZalroDex.Common.Models;
using ZalroDex.Common.Models.CoffeeModels;
using ZalroDex.Operation.Controls;
using ZalroDex.Operation.LocalState;
using ZalroDex.Operation.Models;
using ZalroDex.Operation.Utilities;
using ZalroDex.Operation.Views.CoffeeViews;
using ZalroDex.Services.ServiceInterfaces;
using ImageProcessor;
using ImageProcessor.Imaging.Formats;
using log4net;

using Microsoft.Win32;

using WPF.MVVMFramework.Common;
using WPF.MVVMFramework.Services.CommonServices;
using WPF.MVVMFramework.Services.Contracts;
using WPF.MVVMFramework.ViewModelLocator;

using Control = System.Windows.Controls.Control;

#endregion

namespace ZalroDex.Operation.ViewModels.CoffeeViewModels
{
  /// <summary>
  /// Properties raise change notifications through OnPropertyChanged so bound controls refresh, and
  /// several setters also derive editing flags from the value just set.
  /// </summary>
  [ExportViewModel("CoffeeViewModel")]
  public class CoffeeViewModel : NotifyPropertyChangedBase
  {
    private static readonly ILog Log =
      LogManager.GetLogger( typeof( CoffeeViewModel ) );
    private readonly IDashboardService _dashboardService;

    private readonly IMediator _mediator;
    private readonly CurrentLocalState _currentLocalState;

    /// <summary>
    /// The chosen producer's existing beverages, set by the "selectbeveragelist" message;
    /// SaveCoffee checks a new coffee's name against them.
    /// </summary>
    private List<Beverage> _coffeeProducerCoffees;
    /// <summary>
    /// The three child windows are kept in fields so the list-reload callbacks can close one that
    /// is still open.
    /// </summary>
    private CoffeeProducerWindow _coffeeProducerWindow;
    private CoffeeStyleWindow _coffeeStyleWindow;
    private CoffeeVarietalWindow _coffeeVarietalWindow;

    private Coffee _coffee;
    private CoffeeProducer _coffeeProducer;
    /// <summary>
    /// Editable varietal rows, kept apart from Coffee.Varietal until SaveCoffee assigns the
    /// filtered rows back.
    /// </summary>
    private ObservableCollection<VarietalMakeup> _coffeeVarietal;
    private bool _okToEditVarietal;
    private ObservableCollection<int>
      _whiteCoffeeColors;
    private ObservableCollection<int>
      _redCoffeeColors;

    /// <summary>
    /// Sum of row percentages, written only by RecalculateVarietalTotal.
    /// </summary>
    private double _varietalTotal;

    private CoffeeStyle _coffeeStyle;
    private ObservableCollection<CoffeeStyle> _coffeeStyles;
    private bool _styleEditingAllowed;
    /// <summary>
    /// Style delivered by the "updatebeveragestyle" message, held until the reloaded list arrives
    /// so SetCoffeeStyles can select it.
    /// </summary>
    private CoffeeStyle _selectedCoffeeStyle;

    private ObservableCollection<CoffeeVarietal> _coffeeVarietals;
    private VarietalMakeup _selectedCoffeeVarietal;

    private CoffeeProducer _collaboratingCoffeeProducer;
    private ObservableCollection<CoffeeProducer> _collaboratingCoffeeProducers;
    private ObservableCollection<CoffeeProducer> _coffeeProducers;
    /// <summary>
    /// Producer delivered by "updatebeverageproducer", held until SetCoffeeries can select it from
    /// the reloaded list.
    /// </summary>
    private CoffeeProducer _selectedCoffeeProducer;

    /// <summary>
    /// Set to true each time the producer list arrives.
    /// </summary>
    private bool _collaboratingCoffeeProducerListLoaded;

    private bool _collaboratingCoffeeProducerEditingAllowed;
    private bool _companyManaged;
    private bool _canSave;
    private bool _closeWindow;

    /// <summary>
    /// Registering with the mediator is what routes messages to the MediatorMessageSink methods
    /// below.
    /// </summary>
    [ImportingConstructor]
    public CoffeeViewModel( IDashboardService dashboardService,
                            IMediator mediator )
    {
      log4net.Config.XmlConfigurator.Configure(
        new System.IO.FileInfo( "ZalroDex.Operation.exe.log4net" ) );
      _dashboardService = dashboardService;
      _dashboardService.IsAdminMode = true;
      _mediator = mediator;
      _mediator.Register( this );
      _currentLocalState = CurrentLocalState.GetCurrentLocalState();

      NewCoffeeStyleCommand =
        new DelegateCommand( NewCoffeeStyle );

      EditCoffeeStyleCommand =
        new DelegateCommand( EditCoffeeStyle );

      NewCoffeeVarietalCommand =
        new DelegateCommand( NewCoffeeVarietal );

      EditCoffeeVarietalCommand =
        new DelegateCommand( EditCoffeeVarietal );

      EditCultureSpecificNameCommand =
        new DelegateCommand( EditCultureSpecificName );

      SaveCommand =
        new DelegateCommand( SaveCoffee );

      ChangeLogoCommand =
        new DelegateCommand( ChangeLogo );

      ClearLogoCommand =
        new DelegateCommand( ClearLogo );

      NewCoffeeProducerCommand =
        new DelegateCommand( NewCoffeeProducer );

      EditCoffeeProducerCommand =
        new DelegateCommand( EditCoffeeProducer );

      UpdateVarietalTotalCommand =
        new DelegateCommand( UpdateVarietalTotal );

      // Each request passes false, so its callback only fills the list and selects nothing,
      // because no coffee is open yet.
      GetVarietals( false );
      GetStyles( false );
      GetCoffeeries( false );
      // Starts empty; GotoCoffee replaces it with the opened coffee's collaborators.
      CollaboratingCoffeeProducers =
        new ObservableCollection<CoffeeProducer>();
    }

    public DelegateCommand NewCoffeeStyleCommand { get; set; }

    public DelegateCommand EditCoffeeStyleCommand { get; set; }

    public DelegateCommand NewCoffeeVarietalCommand { get; set; }

    public DelegateCommand EditCoffeeVarietalCommand { get; set; }

    public DelegateCommand EditCultureSpecificNameCommand { get; set; }

    public DelegateCommand SaveCommand { get; set; }

    public DelegateCommand<RoutedEventArgs> SetStandardColorCommand
    {
      get;
      set;
    }

    public DelegateCommand ChangeLogoCommand { get; set; }
    public DelegateCommand ClearLogoCommand { get; set; }

    public DelegateCommand NewCoffeeProducerCommand { get; set; }

    public DelegateCommand EditCoffeeProducerCommand { get; set; }

    public DelegateCommand UpdateVarietalTotalCommand { get; set; }

    public Coffee Coffee
    {
      get
      {
        return _coffee;
      }
      set
      {
        _coffee = value;
        OnPropertyChanged( () => Coffee );
        // At this point CoffeeVarietal may still hold the previous coffee's rows, so the total can
        // be briefly stale; setting CoffeeVarietal afterwards computes it again.
        RecalculateVarietalTotal( this, null );
      }
    }

    public CoffeeProducer CoffeeProducer
    {
      get
      {
        return _coffeeProducer;
      }
      set
      {
        _coffeeProducer = value;
        OnPropertyChanged( () => CoffeeProducer );
      }
    }

    public ObservableCollection<VarietalMakeup> CoffeeVarietal
    {
      get
      {
        return _coffeeVarietal;
      }
      set
      {
        _coffeeVarietal = value;
        OnPropertyChanged( () => CoffeeVarietal );
        RecalculateVarietalTotal( this, null );
      }
    }

    public bool OkToEditVarietal
    {
      get
      {
        return _okToEditVarietal;
      }
      set
      {
        _okToEditVarietal = value;
        OnPropertyChanged( () => OkToEditVarietal );
      }
    }

    public ObservableCollection<int>
      WhiteCoffeeColors
    {
      get
      {
        return _whiteCoffeeColors;
      }
      set
      {
        _whiteCoffeeColors = value;
        OnPropertyChanged( () => WhiteCoffeeColors );
      }
    }

    public ObservableCollection<int>
      RedCoffeeColors
    {
      get
      {
        return _redCoffeeColors;
      }
      set
      {
        _redCoffeeColors = value;
        OnPropertyChanged( () => RedCoffeeColors );
      }
    }

    public double VarietalTotal
    {
      get
      {
        return _varietalTotal;
      }
      set
      {
        _varietalTotal = value;
        OnPropertyChanged( () => VarietalTotal );
      }
    }

    public StyleColors StyleColors
    {
      get;
      private set;
    }

    public CoffeeStyle CoffeeStyle
    {
      get
      {
        return _coffeeStyle;
      }
      set
      {
        _coffeeStyle = value;
        OnPropertyChanged( () => CoffeeStyle );
        // A locked style can still be selected but not edited, and a null style disables editing
        // as well.
        StyleEditingAllowed = CoffeeStyle != null && !CoffeeStyle.LockedForEditing;
      }
    }

    public ObservableCollection<CoffeeStyle> CoffeeStyles
    {
      get
      {
        return _coffeeStyles;
      }
      set
      {
        _coffeeStyles = value;
        OnPropertyChanged( () => CoffeeStyles );
      }
    }

    public bool StyleEditingAllowed
    {
      get
      {
        return _styleEditingAllowed;
      }
      set
      {
        _styleEditingAllowed = value;
        OnPropertyChanged( () => StyleEditingAllowed );
      }
    }

    public ObservableCollection<CoffeeVarietal> CoffeeVarietals
    {
      get
      {
        return _coffeeVarietals;
      }
      set
      {
        _coffeeVarietals = value;
        OnPropertyChanged( () => CoffeeVarietals );
      }
    }

    public VarietalMakeup SelectedCoffeeVarietal
    {
      get
      {
        return _selectedCoffeeVarietal;
      }
      set
      {
        _selectedCoffeeVarietal = value;
        OnPropertyChanged( () => SelectedCoffeeVarietal );
        // Editing is allowed only when a catalog varietal has the row's name and is unlocked. For
        // example, a row "Bourbon" against a locked catalog "Bourbon" gives false, and a row
        // naming a varietal missing from the catalog also gives false.
        OkToEditVarietal = _selectedCoffeeVarietal != null &&
                           CoffeeVarietals.Any(
                             gv =>
                             gv.Name == _selectedCoffeeVarietal.Varietal &&
                             !gv.LockedForEditing );
      }
    }

    public CoffeeProducer CollaboratingCoffeeProducer
    {
      get
      {
        return _collaboratingCoffeeProducer;
      }
      set
      {
        _collaboratingCoffeeProducer = value;
        OnPropertyChanged( () => CollaboratingCoffeeProducer );
        // Same rule as for styles: null or locked disables editing.
        CollaboratingCoffeeProducerEditingAllowed =
          CollaboratingCoffeeProducer != null &&
          !CollaboratingCoffeeProducer.LockedForEditing;
      }
    }

    public ObservableCollection<CoffeeProducer>
      CollaboratingCoffeeProducers
    {
      get
      {
        return _collaboratingCoffeeProducers;
      }
      set
      {
        _collaboratingCoffeeProducers = value;
        OnPropertyChanged( () => CollaboratingCoffeeProducers );
      }
    }

    public ObservableCollection<CoffeeProducer> CoffeeProducers
    {
      get
      {
        return _coffeeProducers;
      }
      set
      {
        _coffeeProducers = value;
        OnPropertyChanged( () => CoffeeProducers );
      }
    }

    public bool CollaboratingCoffeeProducerListLoaded
    {
      get
      {
        return _collaboratingCoffeeProducerListLoaded;
      }
      set
      {
        _collaboratingCoffeeProducerListLoaded = value;
        OnPropertyChanged( () => CollaboratingCoffeeProducerListLoaded );
      }
    }

    public bool CollaboratingCoffeeProducerEditingAllowed
    {
      get
      {
        return _collaboratingCoffeeProducerEditingAllowed;
      }
      set
      {
        _collaboratingCoffeeProducerEditingAllowed = value;
        OnPropertyChanged( () => CollaboratingCoffeeProducerEditingAllowed );
      }
    }

    public bool CompanyManaged
    {
      get
      {
        return _companyManaged;
      }
      set
      {
        _companyManaged = value;
        OnPropertyChanged( () => CompanyManaged );
      }
    }

    public bool CanSave
    {
      get
      {
        return _canSave;
      }
      set
      {
        _canSave = value;
        OnPropertyChanged( () => CanSave );
      }
    }

    public bool CloseWindow
    {
      get
      {
        return _closeWindow;
      }
      set
      {
        _closeWindow = value;
        OnPropertyChanged( () => CloseWindow );
      }
    }

    /// <summary>
    /// Requests the "CoffeeStyle" list; the callback casts the result and passes it, with the flag,
    /// to SetCoffeeStyles.
    /// </summary>
    private void GetStyles( bool updateCoffeeStyle )
    {
      _dashboardService.CallDashboardGetMethod(
        "CoffeeStyle",
        typeof( IEnumerable<CoffeeStyle> ),
        o => SetCoffeeStyles( (IEnumerable<CoffeeStyle>)o, updateCoffeeStyle ) );
    }

    private void GetVarietals( bool updateCoffeeVarietal )
    {
      _dashboardService.CallDashboardGetMethod(
        "CoffeeVarietal",
        typeof( IEnumerable<CoffeeVarietal> ),
        o => SetCoffeeVarietals(
          (IEnumerable<CoffeeVarietal>)o, updateCoffeeVarietal ) );
    }

    /// <summary>
    /// Replaces the style list sorted by name and, when asked to, reselects the style that the last
    /// update message delivered.
    /// </summary>
    private void SetCoffeeStyles(
      IEnumerable<CoffeeStyle> coffeeStyles, bool updateCoffeeStyle )
    {
      CoffeeStyles = new ObservableCollection<CoffeeStyle>(
        coffeeStyles.OrderBy( b => b.StyleName ) );
      if( updateCoffeeStyle && _selectedCoffeeStyle != null )
      {
        // A style that already has an Id is taken as it is. One without an Id is looked up by name
        // in the new list, and the last match wins. For example, two styles both named "Espresso"
        // resolve to whichever comes later after the stable sort.
        if( _selectedCoffeeStyle.Id != null )
        {
          CoffeeStyle = _selectedCoffeeStyle;
        }
        else
        {
          var cs = CoffeeStyles.LastOrDefault(
            s => s.StyleName == _selectedCoffeeStyle.StyleName );
          if( cs != null )
          {
            CoffeeStyle = cs;
          }
        }
        // Refreshes bindings on Coffee because the chosen style has changed.
        OnPropertyChanged( () => Coffee );
      }
      // Ends the modal style dialog opened by NewCoffeeStyle or EditCoffeeStyle once the refreshed
      // list is in place.
      if( _coffeeStyleWindow != null && _coffeeStyleWindow.IsVisible )
      {
        _coffeeStyleWindow.Close();
      }
    }

    /// <summary>
    /// Replaces the varietal catalog sorted by name; the flag does not change the result.
    /// </summary>
    private void SetCoffeeVarietals(
      IEnumerable<CoffeeVarietal> coffeeVarietals, bool updateCoffeeVarietal )
    {
      CoffeeVarietals = new ObservableCollection<CoffeeVarietal>(
        coffeeVarietals.OrderBy( b => b.Name ) );
    }

    /// <summary>
    /// Starts a new coffee for the given producer. Added-by fields come from the current user and
    /// the current time. It gets an empty varietal list wired to the total, the collaborator
    /// selection is cleared and saving is enabled.
    /// </summary>
    [MediatorMessageSink(
      "selectbeverageproducerCoffee",
      ParameterType = typeof( CoffeeProducer ) )]
    public void GotoCoffeeProducer( CoffeeProducer coffeeProducer )
    {
      // Once a coffee is open, this message comes from this editor's own New/Edit producer.
      if( Coffee != null ) return;
      CoffeeProducer = coffeeProducer;

      // The same producer object fills both CoffeeProducer and BeverageProducer, and BeverageType
      // is fixed to "Coffee".
      Coffee = new Coffee
      {
        CoffeeProducer = CoffeeProducer,
        BeverageProducer = CoffeeProducer, BeverageProducerId = CoffeeProducer.Id, BeverageType = "Coffee",
        AddedBy = _currentLocalState.CurrentUser.DisplayName,
        AddedById = _currentLocalState.CurrentUser.Id,
        DateAdded = DateTime.Now
      };
      CoffeeVarietal = new ObservableCollection<VarietalMakeup>();
      CoffeeVarietal.CollectionChanged +=
        RecalculateVarietalTotal;
      CollaboratingCoffeeProducer = null;
      CanSave = true;
    }

    /// <summary>
    /// SaveCoffee reads this list for coffees without an Id, so it needs to be set before a new
    /// coffee is saved.
    /// </summary>
    [MediatorMessageSink(
      "selectbeveragelist",
      ParameterType = typeof( List<Beverage> ) )]
    public void SetCoffeeProducerList(
      List<Beverage> producerBeverages )
    {
      _coffeeProducerCoffees = producerBeverages;
    }

    /// <summary>
    /// Opens an existing coffee for editing and enables saving.
    /// </summary>
    [MediatorMessageSink(
      "selectbeverageCoffee", ParameterType = typeof( Coffee ) )]
    public void GotoCoffee( Coffee coffee )
    {
      Coffee = coffee;
      CoffeeStyle = Coffee.CoffeeStyle;
      // The rows are copied into a new collection, so adding or removing rows leaves
      // Coffee.Varietal untouched until SaveCoffee assigns them back; the row objects themselves
      // are shared.
      CoffeeVarietal = new ObservableCollection<VarietalMakeup>(
        Coffee.Varietal );
      CoffeeVarietal.CollectionChanged +=
        RecalculateVarietalTotal;
      // Only collaborators that are CoffeeProducer instances are kept; other BeverageProducer
      // types are dropped from the editable list.
      CollaboratingCoffeeProducers = new ObservableCollection<CoffeeProducer>(
        Coffee.Collaborators.OfType<CoffeeProducer>() );

      CanSave = true;
    }

    /// <summary>
    /// Command entry point that recomputes the total on demand.
    /// </summary>
    private void UpdateVarietalTotal()
    {
      RecalculateVarietalTotal( this, null );
    }

    /// <summary>
    /// Example: rows Bourbon 60, Typica with no percentage, and a blank varietal at 40 give 60 + 0
    /// = 60. With no row collection the total is 0.
    /// </summary>
    private void RecalculateVarietalTotal(
      object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e )
    {
      // Rows without a varietal are left out, as the save drops them.
      VarietalTotal = CoffeeVarietal != null
        ? CoffeeVarietal.Where( wv => !String.IsNullOrEmpty( wv.Varietal ) ).Sum( wv => wv.Percentage ?? 0 )
        : 0;
    }

    /// <summary>
    /// Requests the "CoffeeProducer" list; the callback hands it, with the flag, to SetCoffeeries.
    /// </summary>
    private void GetCoffeeries( bool updateCoffeeProducer )
    {
      _dashboardService.CallDashboardGetMethod(
        "CoffeeProducer",
        typeof( IEnumerable<CoffeeProducer> ),
        o => SetCoffeeries( (IEnumerable<CoffeeProducer>)o, updateCoffeeProducer ) );
    }

    /// <summary>
    /// Fills CoffeeProducers sorted by name and, when asked to, sets CollaboratingCoffeeProducer
    /// from the producer held by the last update message. It uses the same Id-or-last-name-match
    /// rule as SetCoffeeStyles.
    /// </summary>
    private void SetCoffeeries(
      IEnumerable<CoffeeProducer> softDrinkMakers, bool updateCoffeeProducer )
    {
      CoffeeProducers = new ObservableCollection<CoffeeProducer>(
        softDrinkMakers.OrderBy( b => b.CoffeeProducerName ) );
      CollaboratingCoffeeProducerListLoaded = true;
      if( updateCoffeeProducer && _selectedCoffeeProducer != null )
      {
        if( _selectedCoffeeProducer.Id != null )
        {
          CollaboratingCoffeeProducer = _selectedCoffeeProducer;
        }
        else
        {
          var cs = CoffeeProducers.LastOrDefault(
            s => s.CoffeeProducerName == _selectedCoffeeProducer.CoffeeProducerName );
          if( cs != null )
          {
            CollaboratingCoffeeProducer = cs;
          }
        }
      }
      // Ends the modal producer dialog once the refreshed list is in place.
      if( _coffeeProducerWindow != null && _coffeeProducerWindow.IsVisible )
      {
        _coffeeProducerWindow.Close();
      }
    }

    /// <summary>
    /// Opens a dialog for the coffee's localized names, seeded from the current dictionary, and
    /// writes back only what the dialog accepts.
    /// </summary>
    private void EditCultureSpecificName()
    {
      var cultureSpecificNames =
        new ObservableCollection<CultureSpecificValue>();
      foreach( var kp in Coffee.CultureSpecificCoffeeNames )
      {
        cultureSpecificNames.Add(
          new CultureSpecificValue
          {
            Culture = kp.Key,
            Value = kp.Value
          } );
      }

      // If the store location has a default culture override with no row yet, an empty row is
      // added for it. For example, override "fr-FR" with only a "de-DE" entry adds a blank "fr-FR"
      // row; the empty value is then dropped again on accept unless it is filled in.
      if( !String.IsNullOrEmpty(
        _currentLocalState.StoreLocation.DefaultCultureOverride ) &&
          cultureSpecificNames.All( en =>
            en.Culture !=
            _currentLocalState.StoreLocation.DefaultCultureOverride ) )
      {
        cultureSpecificNames.Add(
          new CultureSpecificValue
          {
            Culture =
              _currentLocalState.StoreLocation.DefaultCultureOverride,
            Value = ""
          } );
      }

      // The dialog shows the trimmed coffee name as the default.
      var cntw = new CultureSpecificNameWindow
      {
        DefaultName = Coffee.CoffeeName.Trim(),
        CultureSpecificNames = cultureSpecificNames
      };
      var dialogResult = cntw.ShowDialog();
      // If the dialog is cancelled or closed, the existing dictionary stays as it was; if
      // accepted, it is replaced as a whole.
      if( dialogResult.HasValue && dialogResult.Value )
      {
        // Rows with an empty culture or an empty value are dropped. Of two rows with the same
        // culture, the last one is kept.
        Coffee.CultureSpecificCoffeeNames =
          cntw.CultureSpecificNames.Where(
            cs =>
            !String.IsNullOrEmpty( cs.Culture ) &&
            !String.IsNullOrEmpty( cs.Value ) )
              .GroupBy( cs => cs.Culture ).ToDictionary( g => g.Key, g => g.Last().Value );
      }
    }

    /// <summary>
    /// Checks, in order, name, uniqueness for new coffees, style, at least one row and a 100%
    /// total; the first failure shows a warning and returns without changing the coffee.
    /// </summary>
    private void SaveCoffee()
    {
      if( String.IsNullOrWhiteSpace( Coffee.CoffeeName ) )
      {
        MessageBox.Show(
          "A Coffee must have a name",
          "Coffee",
          MessageBoxButton.OK,
          MessageBoxImage.Warning );

        return;
      }

      // Only coffees without an Id are checked. The check ignores case and trims only the entered
      // name, so " Mocha " clashes with an existing "mocha".
      if( string.IsNullOrEmpty( Coffee.Id ) &&
          _coffeeProducerCoffees.Any( brb => brb.BeverageName.ToLowerInvariant() ==
                                            Coffee.CoffeeName.ToLowerInvariant().Trim() ) )
      {
        MessageBox.Show(
          "A Coffee with that name already exists",
          "Coffee",
          MessageBoxButton.OK,
          MessageBoxImage.Warning );

        return;
      }

      if( CoffeeStyle == null )
      {
        MessageBox.Show(
          "A Coffee must have a style specified",
          "Coffee",
          MessageBoxButton.OK,
          MessageBoxImage.Warning );

        return;
      }

      // Rows with a blank varietal still count here. A single blank row passes this check, but its
      // total of 0 then fails the next one.
      if( CoffeeVarietal.Count == 0 )
      {
        MessageBox.Show(
          "A Coffee must have a varietal specified",
          "Coffee",
          MessageBoxButton.OK,
          MessageBoxImage.Warning );

        return;
      }

      // The percentages must sum to exactly 100. Entries with no percentage count as 0, so 60 + 40
      // passes and 60 + 40 + (blank) also passes. Edits within a row do not update the total, so
      // it is worked out again here.
      RecalculateVarietalTotal( this, null );
      if( VarietalTotal != 100 )
      {
        MessageBox.Show(
          "A Coffee's varietals must add up to 100%",
          "Coffee",
          MessageBoxButton.OK,
          MessageBoxImage.Warning );

        return;
      }

      // Detached while the coffee is written so the row handler is not active during the post.
      CoffeeVarietal.CollectionChanged -=
        RecalculateVarietalTotal;
      if( !String.IsNullOrWhiteSpace( Coffee.CoffeeName ) )
      {
        Coffee.CoffeeName = Coffee.CoffeeName.Trim();
        Coffee.CoffeeStyle = CoffeeStyle;
        // Blank-varietal rows are dropped, which matches how the total was computed.
        Coffee.Varietal = CoffeeVarietal.Where(
          wv => !String.IsNullOrEmpty( wv.Varietal ) ).ToList();
        // The editable producer list is cast to BeverageProducer for the coffee; with no list the
        // coffee gets an empty one.
        Coffee.Collaborators = CollaboratingCoffeeProducers != null
          ? CollaboratingCoffeeProducers.ToList<BeverageProducer>()
          : new List<BeverageProducer>();
        Coffee.UpdatedBy = _currentLocalState.CurrentUser.DisplayName;
        Coffee.UpdatedById = _currentLocalState.CurrentUser.Id;
        Coffee.DateUpdated = DateTime.Now;
        // A new coffee gets its Id, in the backend's form, before it is posted, so the program knows it.
        if( String.IsNullOrEmpty( Coffee.Id ) ) Coffee.Id = MongoDB.Bson.ObjectId.GenerateNewId().ToString();
        // A failed save is shown, and the window stays open.
        if( !_dashboardService.CallDashboardPostMethodSync(
          "Coffee", Coffee ) )
        {
          MessageBox.Show(
            "Error Saving Coffee",
            "Coffee",
            MessageBoxButton.OK,
            MessageBoxImage.Error );

          // Re-attached only on failure, where the editor stays open for another try.
          CoffeeVarietal.CollectionChanged += RecalculateVarietalTotal;
          return;
        }
        // After a successful post, bindings refresh and other parts of the program receive the
        // saved coffee through "updatebeverage".
        OnPropertyChanged( () => Coffee );
        _mediator.NotifyColleagues( "updatebeverage", Coffee );

        // Set and then reset, so a change notification for true is raised on each save and the
        // flag does not stay true for the next one.
        CloseWindow = true;
        CloseWindow = false;
      }
    }

    /// <summary>
    /// Lets the user pick an image, pads it onto a 200 by 200 transparent PNG beside the original
    /// file, uploads that file and stores the returned URL on the coffee. A coffee without an Id is
    /// refused, because the Id names the uploaded file.
    /// </summary>
    private void ChangeLogo()
    {
      if( Coffee.Id == null )
      {
        MessageBox.Show(
          "The Coffee must be saved before a logo can be added",
          "Image Upload",
          MessageBoxButton.OK,
          MessageBoxImage.Warning );

        return;
      }
      var sl = new UploadImageControl();
      var dialogResult = sl.ShowDialog();
      if( dialogResult != null && dialogResult == true )
      {
        var fn = sl.imageFileName.Text;
        if( !System.IO.File.Exists( fn ) )
        {
          MessageBox.Show(
            "Unknown Image File",
            "Events",
            MessageBoxButton.OK,
            MessageBoxImage.Warning );
          return;
        }

        // The resized copy gets an "x_" prefix on the file name. For example, C:\img\logo.png
        // becomes C:\img\x_logo.png; with no backslash the index is -1, so the prefix goes at the
        // start.
        var li = fn.LastIndexOf( '\\' );
        var width = 200;
        var height = 200;
        var resizedFn = fn.Insert( li + 1, "x_" );
        Mouse.OverrideCursor = Cursors.Wait;
        try
        {
          var photoBytes = System.IO.File.ReadAllBytes( fn );
          ISupportedImageFormat format;
          // PNG at quality 100 is used whatever the input format is.
          format = new PngFormat { Quality = 100 };
          var size = new System.Drawing.Size( width, height );
          using( var inStream =
                       new System.IO.MemoryStream( photoBytes ) )
          {
            using( var outStream = new System.IO.MemoryStream() )
            {
              using( var imageFactory =
                           new ImageFactory( false ) )
              {
                // Pad mode scales the image to fit within 200 by 200 without cropping and fills
                // the rest with the transparent background.
                imageFactory.Load( inStream )
                            .BackgroundColor( System.Drawing.Color.Transparent )
                            .Resize(
                              new ImageProcessor.Imaging.ResizeLayer(
                                size, ImageProcessor.Imaging.ResizeMode.Pad ) )
                            .Format( format )
                            .Save( outStream );
              }
              System.IO.File.WriteAllBytes( resizedFn, outStream.ToArray() );
            }
          }
          var fi = new System.IO.FileInfo( resizedFn );
          var fu = new S3FileUpload();
          // The upload is named after the coffee's Id plus the resized file's extension, so a
          // later upload for the same coffee reuses the name.
          Coffee.LogoImageUrl = fu.UploadFile(
            resizedFn,
            "selnoniabeveragelogos",
            Coffee.Id + fi.Extension );
          OnPropertyChanged( () => Coffee );
        }
        catch( Exception e )
        {
          MessageBox.Show(
            "Error uploading file:" + e.Message,
            "Image Upload",
            MessageBoxButton.OK,
            MessageBoxImage.Error );
        }
        // Reached after success and after any caught Exception, so the wait cursor is cleared
        // either way.
        Mouse.OverrideCursor = null;
      }
    }

    /// <summary>
    /// Removes the logo URL from the coffee only; the change is stored on the next save.
    /// </summary>
    private void ClearLogo()
    {
      Coffee.LogoImageUrl = null;
      OnPropertyChanged( () => Coffee );
    }

    /// <summary>
    /// Builds a blank style stamped with the current user and time, creates the style window, sends
    /// the style under "selectbeveragestyle" and shows the window modally. SetCoffeeStyles closes
    /// it when the reloaded list arrives.
    /// </summary>
    private void NewCoffeeStyle()
    {
      var coffeeStyle = new CoffeeStyle
      {
        AddedBy = _currentLocalState.CurrentUser.DisplayName,
        AddedById = _currentLocalState.CurrentUser.Id,
        DateAdded = DateTime.Now
      };

      _coffeeStyleWindow = new CoffeeStyleWindow();
      _mediator.NotifyColleagues( "selectbeveragestyle", coffeeStyle );

      _coffeeStyleWindow.ShowDialog();
    }

    /// <summary>
    /// Does nothing when no style is selected; otherwise it sends the selected style object to a
    /// new modal style window.
    /// </summary>
    private void EditCoffeeStyle()
    {
      var coffeeStyle = CoffeeStyle;
      if( coffeeStyle != null )
      {
        _coffeeStyleWindow = new CoffeeStyleWindow();
        _mediator.NotifyColleagues( "selectbeveragestyle", coffeeStyle );

        _coffeeStyleWindow.ShowDialog();
      }
    }

    /// <summary>
    /// Sends a new varietal under the same "selectbeveragestyle" message name used for styles. The
    /// catalog is reloaded when the dialog returns true, and also when VarietalUpdated runs.
    /// </summary>
    private void NewCoffeeVarietal()
    {
      var coffeeVarietal = new CoffeeVarietal
      {
        AddedBy = _currentLocalState.CurrentUser.DisplayName,
        AddedById = _currentLocalState.CurrentUser.Id,
        DateAdded = DateTime.Now
      };

      _coffeeVarietalWindow = new CoffeeVarietalWindow();
      _mediator.NotifyColleagues(
        "selectbeveragestyle", coffeeVarietal );

      var dialogResult = _coffeeVarietalWindow.ShowDialog();
      if( dialogResult != null && dialogResult.Value )
      {
        GetVarietals( true );
      }
    }

    /// <summary>
    /// Finds the catalog varietal whose name matches the selected row's varietal and opens it for
    /// editing; if none matches, nothing opens.
    /// </summary>
    private void EditCoffeeVarietal()
    {
      var coffeeVarietal = CoffeeVarietals.FirstOrDefault(
        gv => gv.Name == SelectedCoffeeVarietal.Varietal );
      if( coffeeVarietal != null )
      {
        _coffeeVarietalWindow = new CoffeeVarietalWindow();
        _mediator.NotifyColleagues(
          "selectbeveragestyle", coffeeVarietal );

        var dialogResult = _coffeeVarietalWindow.ShowDialog();
        if( dialogResult != null && dialogResult.Value )
        {
          GetVarietals( true );
        }
      }
    }

    /// <summary>
    /// Keeps the updated style for the reload, sets the edit flag from it straight away, and
    /// reloads the styles with selection on.
    /// </summary>
    [MediatorMessageSink(
      "updatebeveragestyle", ParameterType = typeof( CoffeeStyle ) )]
    public void StyleUpdated( CoffeeStyle coffeeStyle )
    {
      _selectedCoffeeStyle = coffeeStyle;
      StyleEditingAllowed = _selectedCoffeeStyle != null &&
                            !_selectedCoffeeStyle.LockedForEditing;
      GetStyles( true );
    }

    /// <summary>
    /// Same message name as StyleUpdated, told apart by the CoffeeVarietal parameter type; it only
    /// reloads the catalog.
    /// </summary>
    [MediatorMessageSink(
      "updatebeveragestyle", ParameterType = typeof( CoffeeVarietal ) )]
    public void VarietalUpdated( CoffeeVarietal coffeeVarietal )
    {
      GetVarietals( true );
    }

    /// <summary>
    /// Keeps the updated producer and reloads the producer list so SetCoffeeries can select it as
    /// the collaborating producer.
    /// </summary>
    [MediatorMessageSink(
      "updatebeverageproducer",
      ParameterType = typeof( CoffeeProducer ) )]
    public void CoffeeProducerUpdated( CoffeeProducer winery )
    {
      _selectedCoffeeProducer = winery;
      GetCoffeeries( true );
    }

    /// <summary>
    /// Sends the current producer list first, then a blank producer stamped with the current user
    /// and time, and shows the producer window modally. The blank producer also reaches
    /// GotoCoffeeProducer, which ignores it while a coffee is open.
    /// </summary>
    public void NewCoffeeProducer()
    {
      var coffeeProducer = new CoffeeProducer
      {
        AddedBy = _currentLocalState.CurrentUser.DisplayName,
        AddedById = _currentLocalState.CurrentUser.Id,
        DateAdded = DateTime.Now
      };

      _coffeeProducerWindow = new CoffeeProducerWindow();
      _mediator.NotifyColleagues(
        "selectbeverageproducerlist", CoffeeProducers.ToList<BeverageProducer>() );
      _mediator.NotifyColleagues(
        "selectbeverageproducerCoffee", coffeeProducer );

      _coffeeProducerWindow.ShowDialog();
    }

    /// <summary>
    /// Sends the producer list, then the selected collaborating producer, which may be null, to a
    /// new modal producer window.
    /// </summary>
    public void EditCoffeeProducer()
    {
      _coffeeProducerWindow = new CoffeeProducerWindow();
      _mediator.NotifyColleagues(
        "selectbeverageproducerlist", CoffeeProducers.ToList<BeverageProducer>() );
      _mediator.NotifyColleagues(
        "selectbeverageproducerCoffee", CollaboratingCoffeeProducer );

      _coffeeProducerWindow.ShowDialog();
    }

    private void AddCollaboratingCoffeeProducer()
    {
      if( Coffee.Collaborators == null )
      {
        Coffee.Collaborators = new List<BeverageProducer>();
      }
      Coffee.Collaborators.Add( CollaboratingCoffeeProducer );
      OnPropertyChanged( () => Coffee );
    }

    private void ClearCollaborators()
    {
      Coffee.Collaborators = new List<BeverageProducer>();
      OnPropertyChanged( () => Coffee );
    }
  }
}
