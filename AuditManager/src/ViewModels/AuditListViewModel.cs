/*
 * Holds the state and commands for an audit list screen. Audits come from the local database,
 * filtered by three app-wide selections (App.TipiAuditSelezionati, App.SoggettiSelezionati,
 * App.MotivazioniSelezionate). Each audit is prepared for display, and on tablet or desktop the
 * audits are also grouped under their status. GetFiltersData copies those selections into
 * IsSelected flags on the filter lists, and ExecuteToggleFilterListCommand writes the flags back.
 * RefreshList is the main refresh path: an optional sync, then GetFiltersData, then LoadData.
 * LoadData must fill Audits before GetStati runs, because status groups and counts are derived
 * from Audits. Deleting audits only marks them inactive and unsynced, then reloads.
 */
using AuditManager.Helpers;
using AuditManager.Models;
using static AuditManager.Models.Messages;
using AuditManager.Models.Tables;
using AuditManager.Resx;
using AuditManager.Shared.Constants;
using AuditManager.Shared.Extensions;
using AuditManager.Views;
using Syncfusion.XForms.TabView;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace AuditManager.ViewModels
{
  /// <summary>
  /// Tells the Xamarin linker to keep every member, including those reached only through bindings.
  /// </summary>
  [Xamarin.Forms.Internals.Preserve(AllMembers = true)]
  public class AuditListViewModel : BaseViewModel
  {
    private ObservableCollection<Stati> listaStati;

    public ObservableCollection<Stati> ListaStati
    {
      get => listaStati;
      set {
        listaStati = value;
        OnPropertyChanged("ListaStati");
      }
    }

    private ObservableCollection<Audit> audits;

    public ObservableCollection<Audit> Audits
    {
      get => audits;
      set {
        audits = value;
        OnPropertyChanged("Audits");
      }
    }

    private ObservableCollection<Audit> auditSelezionati;

    public ObservableCollection<Audit> AuditSelezionati
    {
      get => auditSelezionati;
      set {
        auditSelezionati = value;
        OnPropertyChanged("AuditSelezionati");
      }
    }

    private int tabItemSelezionato;

    public int TabItemSelezionato
    {
      get => tabItemSelezionato;
      set {
        tabItemSelezionato = value;
        OnPropertyChanged("TabItemSelezionato");
      }
    }

    private bool isOpen;

    public bool IsOpen
    {
      get => isOpen;
      set {
        isOpen = value;
        OnPropertyChanged("IsOpen");
      }
    }

    private Audit selectedItem;

    /// <summary>
    /// A one-shot trigger rather than stored state: a non-null value runs SelectedItemCommand, then
    /// the recursive assignment of null stops at the early return. This setter never raises
    /// OnPropertyChanged.
    /// </summary>
    public Audit SelectedItem
    {
      get => selectedItem;
      set {
        selectedItem = value;

        if (selectedItem == null) return;

        SelectedItemCommand.Execute(selectedItem);
        SelectedItem = null;
      }
    }

    private bool filtroTipiAuditSelezionati;

    public bool FiltroTipiAuditSelezionati
    {
      get => filtroTipiAuditSelezionati;
      set {
        filtroTipiAuditSelezionati = value;
        OnPropertyChanged("FiltroTipiAuditSelezionati");
      }
    }

    private bool filtroSoggettiSelezionati;

    public bool FiltroSoggettiSelezionati
    {
      get => filtroSoggettiSelezionati;
      set {
        filtroSoggettiSelezionati = value;
        OnPropertyChanged("FiltroSoggettiSelezionati");
      }
    }

    private bool filtroMotivazioniSelezionati;

    public bool FiltroMotivazioniSelezionati
    {
      get => filtroMotivazioniSelezionati;
      set {
        filtroMotivazioniSelezionati = value;
        OnPropertyChanged("FiltroMotivazioniSelezionati");
      }
    }

    private TabItemCollection listaTab;

    public TabItemCollection ListaTab
    {
      get => listaTab;
      set {
        listaTab = value;
        OnPropertyChanged("ListaTab");
      }
    }

    public Command<Audit> SelectedItemCommand { get; set; }

    public Command DeleteAuditsCommand { get; set; }

    public AuditListViewModel()
    {
      IsVisible = true;
      IsOnline = Settings.IsAppOnline;

      Audits = new ObservableCollection<Audit>();
      AuditSelezionati = new ObservableCollection<Audit>();
      ListaStati = new ObservableCollection<Stati>();
      ListaTab = new TabItemCollection();
      TabItemSelezionato = 0;
      // Safe only because null returns early; SelectedItemCommand is not assigned until below, so
      // a non-null value here would fail.
      SelectedItem = null;

      SyncCommand = new Command(async () => await ExecuteSyncCommand());
      SearchCommand = new Command(async () => await ExecuteSearchCommand());
      OpenFiltersCommand = new Command<string>((item) => ExecuteOpenFiltersCommand(item));
      ToggleFilterListCommand = new Command<string>((string s) => ExecuteToggleFilterListCommand(s));
      SelectedItemCommand = new Command<Audit>((Audit item) => ExecuteSelectedItemCommand(item));
      DeleteAuditsCommand = new Command(() => ExecuteDeleteAuditsCommand());

      LabelFilter = string.Empty;
      // Both visibility flags are read from the database by fixed ids.
      AddAuditVisible = App.Database.GetFunzioniAppById(37);
      FilterHomeVisible = App.Database.GetFunzioniAppById(1);
      SearchVisible = false;
    }

    /// <summary>
    /// Builds a new ListaStati instance on every call. On tablet or desktop, each status also gets
    /// its own sub-list of matching audits, a count, a title-cased description and an inner list
    /// height. On phone, statuses are added unchanged. Audits must already be loaded.
    /// </summary>
    private async Task GetStati()
    {
      ListaStati = new ObservableCollection<Stati>();
      List<Stati> stati = await App.Database.GetStati();
      var i = 0;
      foreach (var item in stati)
      {
        if (Device.Idiom == TargetIdiom.Tablet || Device.Idiom == TargetIdiom.Desktop)
        {
          item.Immagine = item.Immagine.ReplaceWithNullControl("light", "dark");
          item.DescStato = item.DescStato.ToTitleCase();
          item.Audits = new ObservableCollection<Audit>(Audits.Where(w => w.IdStato == item.IdStato).ToList());
          item.ContaAudit = item.Audits.Count();
          // Example: a status matching 3 audits gets ContaAudit 3 and height 235; a status with no
          // audits gets height 0.
          if (item.Audits.Count > 0)
          {
            item.InnerListHeight = 235;
          }
          else
          {
            item.InnerListHeight = 0;
          }

          item.Immagine = FunctionsHelper.SetImageString(item.Immagine);
        }

        ListaStati.Add(item);

        i++;
      }
    }

    /// <summary>
    /// Recomputes only ContaAudit from the current Audits; it does not rebuild each status's Audits
    /// sub-list. It keeps counts correct when LoadData skips GetStati.
    /// </summary>
    private void RefreshCounterAuditStati()
    {
      foreach (var item in ListaStati)
      {
        item.ContaAudit = Audits.Where(w => w.IdStato == item.IdStato).Count();
      }
    }

    /// <summary>
    /// Clears and refills the existing Audits instance instead of replacing it, so anything bound
    /// to it sees the change. Rows come pre-filtered by the three app-wide selections.
    /// </summary>
    private async Task GetAudits()
    {
      Audits.Clear();
      List<Audit> auditList = await App.Database.GetAuditFilteredAsync(App.TipiAuditSelezionati, App.SoggettiSelezionati, App.MotivazioniSelezionate);

      foreach (Audit item in auditList)
      {
        if (Device.Idiom == TargetIdiom.Tablet || Device.Idiom == TargetIdiom.Desktop)
        {
          item.BloccoApp1 = item.BloccoApp1.ReplaceNewlines(" - ");
          item.BloccoApp3 = item.BloccoApp3.ReplaceNewlines(" - ");
        }

        // Audits whose image is not yet stored locally get a download URL in Immagine instead.
        if (!item.ImmagineScaricata)
        {
          item.Immagine = FunctionsHelper.GetFileDownloadUrl(item.Immagine);
        }

        item.DataInizioAuditString = item.DataInizioAudit.ToString(Constants.DateTimeFormat);
        // Takes only the first reason and the first checklist; either stays null when the audit
        // has none, because of the ?. operator.
        item.Motivazione = App.Database.GetAuditMotivi(item.IdAudit).FirstOrDefault()?.DescMotivazione;
        item.Checklist = (await App.Database.GetAuditChecklistByAuditAsync(item.IdAudit)).FirstOrDefault()?.DescChecklist;

        Audits.Add(item);
      }
    }

    /// <summary>
    /// Rebuilds the three filter lists, then marks items whose id appears in the matching app-wide
    /// selection. The filter icon switches to its on image if any selection is non-empty.
    /// </summary>
    public async Task GetFiltersData()
    {
      List<TipiAudit> tipiAudit = await App.Database.GetTipiAuditAsync();
      ListaTipiAudit = new ObservableCollection<TipiAudit>(tipiAudit);

      List<AuditSoggetti> soggetti = await App.Database.GetSoggettiFilterAsync();
      ListaSoggetti = new ObservableCollection<AuditSoggetti>(soggetti);

      List<Motivazioni> motivazioni = await App.Database.GetMotivazioniAsync();
      ListaMotivazioni = new ObservableCollection<Motivazioni>(motivazioni);

      // When a selection is empty this loop is skipped, so items keep whatever IsSelected value
      // the database returned.
      if (App.TipiAuditSelezionati.Count() > 0)
      {
        foreach (var item in ListaTipiAudit)
        {
          item.IsSelected = App.TipiAuditSelezionati.Select(s => s.IdTipoAudit).Contains(item.IdTipoAudit);
        }
      }

      if (App.SoggettiSelezionati.Count() > 0)
      {
        foreach (var item in ListaSoggetti)
        {
          item.IsSelected = App.SoggettiSelezionati.Select(s => s.IdSoggetto).Contains(item.IdSoggetto);
        }
      }

      if (App.MotivazioniSelezionate.Count() > 0)
      {
        foreach (var item in ListaMotivazioni)
        {
          item.IsSelected = App.MotivazioniSelezionate.Select(s => s.IdMotivazione).Contains(item.IdMotivazione);
        }
      }

      FiltroTipiAuditSelezionati = App.TipiAuditSelezionati.Count() > 0;
      FiltroSoggettiSelezionati = App.SoggettiSelezionati.Count() > 0;
      FiltroMotivazioniSelezionati = App.MotivazioniSelezionate.Count() > 0;

      if (FiltroTipiAuditSelezionati || FiltroSoggettiSelezionati || FiltroMotivazioniSelezionati)
      {
        ImmagineFiltro = FunctionsHelper.SetImageString(Constants.ImmagineFiltroAcceso);
      }
      else
      {
        ImmagineFiltro = FunctionsHelper.SetImageString(Constants.ImmagineFiltroSpentoLight);
      }
    }

    /// <summary>
    /// With reLoad false on a phone, GetStati is skipped and the existing status list keeps its
    /// items; only the counts are refreshed. Tablet and desktop always rebuild the statuses.
    /// </summary>
    public async Task LoadData(bool reLoad = true)
    {
      await GetAudits();

      if (reLoad || Device.Idiom == TargetIdiom.Tablet || Device.Idiom == TargetIdiom.Desktop)
        await GetStati();

      RefreshCounterAuditStati();

      // Sent before any image download starts, so listeners learn the list is ready without
      // waiting for that phase.
      MessagingCenter.Send(this, OperationFinished.ToString(), reLoad);

      // Downloads run one audit at a time. The first exception ends the remaining downloads; it is
      // logged and not rethrown.
      if (reLoad && Settings.IsDeviceConnected && Settings.IsAppOnline)
      {
        try
        {
          foreach (var item in Audits)
          {
            await FunctionsHelper.DownloadImagesAudit(item.IdAudit);
          }
        }
        catch (Exception ex)
        {
          await FunctionsHelper.Log("LoadData", ex.Message, true);
        }
      }
    }

    /// <summary>
    /// OperationStarted is sent first, and LoadData later sends OperationFinished. The sync must
    /// finish before filters and audits are re-read, so the reload sees synced data.
    /// </summary>
    public async Task RefreshList(bool doSync = true)
    {
      MessagingCenter.Send(this, OperationStarted.ToString());

      if (doSync)
        await ToggleSync(() => SyncDB(false));

      await GetFiltersData();
      await LoadData();
    }

    public async Task ExecuteSyncCommand()
    {
      await FunctionsHelper.Log("ExecuteSyncCommand", string.Empty, true);
      await RefreshList();
    }

    /// <summary>
    /// Only logs; no search is performed.
    /// </summary>
    private async Task ExecuteSearchCommand()
    {
      await FunctionsHelper.Log("ExecuteSearchCommand", string.Empty, true);
    }

    /// <summary>
    /// Clear codes: "RT", "RS" and "RM" clear one list each, and "ALL" clears all three. Any other
    /// non-null code clears nothing and just commits the current IsSelected flags. s must not be
    /// null, since StartsWith is called on it.
    /// </summary>
    private void ExecuteToggleFilterListCommand(string s)
    {
      if (s.StartsWith("R"))
      {
        if (s.Equals("RT"))
        {
          var listRemover = ListaTipiAudit.Where(w => w.IsSelected == true).ToList();
          foreach (var item in listRemover)
          {
            item.IsSelected = false;
          }
        }

        if (s.Equals("RS"))
        {
          var listRemover = ListaSoggetti.Where(w => w.IsSelected == true).ToList();
          foreach (var item in listRemover)
          {
            item.IsSelected = false;
          }
        }

        if (s.Equals("RM"))
        {
          var listRemover = ListaMotivazioni.Where(w => w.IsSelected == true).ToList();
          foreach (var item in listRemover)
          {
            item.IsSelected = false;
          }
        }
      }

      if (s.Equals("ALL"))
      {
        var tipiAuditRemover = ListaTipiAudit.Where(w => w.IsSelected == true).ToList();
        foreach (var item in tipiAuditRemover)
        {
          item.IsSelected = false;
        }

        var soggettiRemover = ListaSoggetti.Where(w => w.IsSelected == true).ToList();
        foreach (var item in soggettiRemover)
        {
          item.IsSelected = false;
        }

        var motivazioniRemover = ListaMotivazioni.Where(w => w.IsSelected == true).ToList();
        foreach (var item in motivazioniRemover)
        {
          item.IsSelected = false;
        }
      }

      // Commits the on-screen flags as the new app-wide selection; GetAudits reads it the next
      // time data is loaded.
      App.TipiAuditSelezionati = ListaTipiAudit.Where(w => w.IsSelected == true).ToList();
      App.SoggettiSelezionati = ListaSoggetti.Where(w => w.IsSelected == true).ToList();
      App.MotivazioniSelezionate = ListaMotivazioni.Where(w => w.IsSelected == true).ToList();

      FiltroTipiAuditSelezionati = App.TipiAuditSelezionati.Count() > 0;
      FiltroSoggettiSelezionati = App.SoggettiSelezionati.Count() > 0;
      FiltroMotivazioniSelezionati = App.MotivazioniSelezionate.Count() > 0;

      if (FiltroTipiAuditSelezionati || FiltroSoggettiSelezionati || FiltroMotivazioniSelezionati)
      {
        ImmagineFiltro = FunctionsHelper.SetImageString(Constants.ImmagineFiltroAcceso);
      }
      else
      {
        ImmagineFiltro = FunctionsHelper.SetImageString(Constants.ImmagineFiltroSpentoLight);
      }

      // Closes the filter panel. The code is sent back with ClosedFilterMessage so listeners know
      // which action closed it.
      IsOpenFiltersList = false;
      MessagingCenter.Send(this, ClosedFilterMessage.ToString(), s);
    }

    /// <summary>
    /// Chooses which filter list is visible by comparing the label with the localized filter
    /// labels. A label that matches none leaves all lists hidden, with the panel still open. item
    /// must not be null.
    /// </summary>
    private void ExecuteOpenFiltersCommand(string item)
    {
      IsOpenFiltersList = true;
      IsVisibleListTipiAudit = item.Equals(AppResources.LabelFilterTipoAudit);
      IsVisibleListSoggetti = item.Equals(AppResources.LabelFilterSoggetto);
      IsVisibleListMotivazioni = item.Equals(AppResources.LabelFilterMotivo);
      IsVisibleListaValoriRisposte = false;
      IsVisibleListaStatiNC = false;
      LabelFilter = item.ToTitleCase();
    }

    /// <summary>
    /// Example: an audit with exactly 1 checklist opens CategoriePage with that checklist preset;
    /// an audit with 0 or 2 checklists opens ChecklistPage. Being async void, any exception here is
    /// not returned to the command that started it.
    /// </summary>
    private async void ExecuteSelectedItemCommand(Audit item)
    {
      if (item != null)
      {
        MessagingCenter.Send(this, OperationStarted.ToString());

        NavigationParameterModel navigationParameterModel = new NavigationParameterModel
        {
          Audit = item
        };

        List<AuditChecklist> auditChecklists = await App.Database.GetAuditChecklistByAuditAsync(item.IdAudit);
        if (auditChecklists.Count == 1)
        {
          navigationParameterModel.TargetType = typeof(CategoriePage);
          navigationParameterModel.Checklist = auditChecklists.FirstOrDefault();
        }
        else
        {
          navigationParameterModel.TargetType = typeof(ChecklistPage);
        }

        // An audit in status 1 is moved to status 2 before the navigation message is sent.
        if (item.IdStato == 1)
        {
          await FunctionsHelper.UpdateStatoAudit(item, 2);
        }

        MessagingCenter.Send<object, NavigationParameterModel>(this, NavigationMessage.Categorie.ToString(), navigationParameterModel);

        SelectedItem = null;
      }
    }

    /// <summary>
    /// A soft delete: with an empty selection it only logs. Otherwise, after confirmation, each
    /// selected audit is marked inactive, stamped with the deletion time and flagged unsynced, so a
    /// later sync can send the change.
    /// </summary>
    private async void ExecuteDeleteAuditsCommand()
    {
      await FunctionsHelper.Log("ExecuteDeleteAuditsCommand", string.Empty, true);
      if (AuditSelezionati.Count() > 0)
      {
        var result = await App.ShowConfirmAlert(new ConfirmModel
        {
          Title = AppResources.StringConfirmDeleteTitle,
          Description = AppResources.StringConfirmDeleteAuditDescription,
          OkButton = AppResources.ConfirmButtonText,
          KoButton = AppResources.CancelButtonText
        });

        if (result)
        {
          foreach (var item in AuditSelezionati)
          {
            item.Attivo = false;
            item.DataCancellazione = DateTime.Now;
            item.Sincronizzato = false;
            item.DataSincronizzato = null;

            await App.Database.UpdateAudit(item);
          }

          // Reloads with reLoad true, so statuses are rebuilt and the deleted audits drop out of
          // the list. This assumes the database query leaves out audits marked inactive.
          await LoadData(true);
          SetImmagineSync();

          // The selection is cleared only after every update and the reload have finished.
          AuditSelezionati.Clear();
        }
      }
    }
  }
}
