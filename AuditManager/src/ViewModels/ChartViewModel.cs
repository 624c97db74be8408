/*
 * Builds the data for up to four audit charts and the visibility flags that say which charts are
 * shown. The constructor stores the audit and its image, then reads two global parameters that
 * switch the third and fourth charts on. GetChartData must then be awaited to fill the charts: the
 * answer-status breakdown, non-conformity counts per state and, when enabled, the third and fourth
 * charts built from one shared query. The series and colour collections are replaced with new
 * instances on each load without a change notification, so bindings see them only when read after
 * load, when IsViewModelLoaded turns true and the OperationFinished message is sent.
 */
using AuditManager.Models;
using AuditManager.Models.Tables;
using AuditManager.Resx;
using AuditManager.Services;
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace AuditManager.ViewModels
{
    public class ChartViewModel : BaseViewModel
    {
        #region Properties
        /// <summary>
        /// GetChartData queries everything by this audit's IdAudit, so it has to be set, as the
        /// audit constructor does, before that call.
        /// </summary>
        public Models.Tables.Audit Audit { get; set; }
        /// <summary>
        /// Percentage of questions that are not in the DV state. The setter also rebuilds
        /// ProgressoDomandeString in the current culture's format and raises both notifications.
        /// For example, 80 becomes "80 %" and 100/3 becomes "33.33 %".
        /// </summary>
        public double ProgressoDomande
        {
            get { return progressoDomande; }
            set
            {
                progressoDomande = value;
                OnPropertyChanged(nameof(ProgressoDomande));
                progressoDomandeString = progressoDomande.ToString("0.##") + " %";

                OnPropertyChanged(nameof(ProgressoDomandeString));
            }
        }
        public double TotaleSecondoGrafico
        {
            get
            {
                return totaleSecondoGrafico;
            }
            set
            {
                totaleSecondoGrafico = value;
                OnPropertyChanged(nameof(TotaleSecondoGrafico));
            }
        }

        public double TotaleTerzoGrafico
        {
            get
            {
                return totaleTerzoGrafico;
            }
            set
            {
                totaleTerzoGrafico = value;
                OnPropertyChanged(nameof(TotaleTerzoGrafico));
            }
        }

        /// <summary>
        /// Sum of Conteggio over rows flagged IsNoIQ, which are kept out of ThirdSeriesData and
        /// reported only as this total.
        /// </summary>
        public double TotaleTerzoGraficoNoIQ
        {
            get
            {
                return totaleTerzoGraficoNoIQ;
            }
            set
            {
                totaleTerzoGraficoNoIQ = value;
                OnPropertyChanged(nameof(TotaleTerzoGraficoNoIQ));
            }
        }

        public double TotaleQuartoGrafico
        {
            get
            {
                return totaleQuartoGrafico;
            }
            set
            {
                totaleQuartoGrafico = value;
                OnPropertyChanged(nameof(TotaleQuartoGrafico));
            }
        }

        /// <summary>
        /// Sum of Valore over IsNoIQ rows, the fourth chart's counterpart to
        /// TotaleTerzoGraficoNoIQ.
        /// </summary>
        public double TotaleQuartoGraficoNoIQ
        {
            get
            {
                return totaleQuartoGraficoNoIQ;
            }
            set
            {
                totaleQuartoGraficoNoIQ = value;
                OnPropertyChanged(nameof(TotaleQuartoGraficoNoIQ));
            }
        }

        private string progressoDomandeString = string.Empty;
        /// <summary>
        /// Normally written through the ProgressoDomande setter rather than set directly.
        /// </summary>
        public string ProgressoDomandeString
        {
            get => progressoDomandeString;
            set
            {
                progressoDomandeString = value;
                this.OnPropertyChanged(nameof(ProgressoDomandeString));
            }
        }

        /// <summary>
        /// False from construction until GetChartData has filled every collection and total.
        /// </summary>
        public bool IsViewModelLoaded
        {
            get
            {
                return isViewModelLoaded;
            }
            set
            {
                isViewModelLoaded = value;
                this.OnPropertyChanged(nameof(IsViewModelLoaded));
            }
        }
        public bool IsThirdChartVisible
        {
            get
            {
                return isThirdChartVisible;
            }
            set
            {
                isThirdChartVisible = value;
                this.OnPropertyChanged(nameof(IsThirdChartVisible));
            }
        }

        public bool IsFourthChartVisible
        {
            get
            {
                return isFourthChartVisible;
            }
            set
            {
                isFourthChartVisible = value;
                this.OnPropertyChanged(nameof(IsFourthChartVisible));
            }
        }

        /// <summary>
        /// Always recomputed as IsThirdChartVisible or IsFourthChartVisible, so it is true when at
        /// least one chart of that row is on.
        /// </summary>
        public bool IsSecondLineChartVisible
        {
            get
            {
                return isSecondLineChartVisible;
            }
            set
            {
                isSecondLineChartVisible = value;
                this.OnPropertyChanged(nameof(IsSecondLineChartVisible));
            }
        }
        /// <summary>
        /// Running integer sum of the per-state non-conformity counts. TotaleSecondoGrafico
        /// receives it as a double once the loop ends.
        /// </summary>
        public int TotaleNcSecondoGrafico
        {
            get
            {
                return totaleNcSecondoGrafico;
            }
            set
            {
                totaleNcSecondoGrafico = value;
                OnPropertyChanged(nameof(TotaleNcSecondoGrafico));
            }
        }

        public string ImmagineGrafico { get => immagineGrafico; set { immagineGrafico = value; OnPropertyChanged(); } }
        #endregion
        #region parameters
        double progressoDomande;
        double totaleSecondoGrafico;
        double totaleTerzoGrafico;
        double totaleTerzoGraficoNoIQ;
        double totaleQuartoGrafico;
        double totaleQuartoGraficoNoIQ;
        bool isViewModelLoaded;
        bool isThirdChartVisible;
        bool isFourthChartVisible;
        bool isSecondLineChartVisible;
        int totaleNcSecondoGrafico;
        string immagineGrafico;
        #endregion
        /// <summary>
        /// Each series is built in step with its colour collection of the same number, so item i of
        /// a series is drawn with colour i.
        /// </summary>
        public ObservableCollection<ChartDataModel> FirstSeriesData { get; set; }
        public ObservableCollection<ChartDataModel> SecondSeriesData { get; set; }
        public ObservableCollection<ChartDataModel> ThirdSeriesData { get; set; }
        public ObservableCollection<ChartDataModel> FourthSeriesData { get; set; }
        public ObservableCollection<Color> FirstColorCollection { get; set; }
        public ObservableCollection<Color> SecondColorCollection { get; set; }
        public ObservableCollection<Color> ThirdColorCollection { get; set; }
        public ObservableCollection<Color> FourthColorCollection { get; set; }
        #region Constructor
        public ChartViewModel() { }
        /// <summary>
        /// Setting ProgressoDomande to 0 here makes the progress text read "0 %" before any data is
        /// loaded. Chart data itself is not loaded here.
        /// </summary>
        public ChartViewModel(Models.Tables.Audit audit)
        {
            IsViewModelLoaded = false;

            Audit = audit;

            ProgressoDomande = 0;

            ImmagineGrafico = Audit.Immagine;

            GetChartVisibility();
        }
        #endregion

        /// <summary>
        /// A missing parameter leaves its flag unchanged, which is false on a new instance.
        /// </summary>
        private void GetChartVisibility()
        {
            var thirdVisibility = App.Database.GetParametroGlobale(Shared.Constants.Constants.ConstTerzoGrafico);
            var fourthVisibility = App.Database.GetParametroGlobale(Shared.Constants.Constants.ConstQuartoGrafico);

            if (thirdVisibility != null)
                IsThirdChartVisible = thirdVisibility.ValoreParametroBool == true;

            if (fourthVisibility != null)
                IsFourthChartVisible = fourthVisibility.ValoreParametroBool == true;

            IsSecondLineChartVisible = IsThirdChartVisible || IsFourthChartVisible;
        }

        #region Methods
        /// <summary>
        /// The database calls are awaited one after another. Calling the method again rebuilds all
        /// collections and totals from scratch.
        /// </summary>
        public async Task GetChartData()
        {
            FirstSeriesData = new ObservableCollection<ChartDataModel>();
            SecondSeriesData = new ObservableCollection<ChartDataModel>();
            ThirdSeriesData = new ObservableCollection<ChartDataModel>();
            FourthSeriesData = new ObservableCollection<ChartDataModel>();

            FirstColorCollection = new ObservableCollection<Color>();
            SecondColorCollection = new ObservableCollection<Color>();
            ThirdColorCollection = new ObservableCollection<Color>();
            FourthColorCollection = new ObservableCollection<Color>();

            // The totals are zeroed because the loops below only add to them. Without this, a
            // second load would double-count.
            TotaleNcSecondoGrafico = 0;

            TotaleSecondoGrafico = 0;
            TotaleTerzoGrafico = 0;
            TotaleTerzoGraficoNoIQ = 0;
            TotaleQuartoGrafico = 0;
            TotaleQuartoGraficoNoIQ = 0;

            //Primo Grafico
            var datiPrimoGrafico = await App.Database.GetAuditTotaliRisposteAsync(Audit.IdAudit);

            // Slices are added in the order KO, OK, NA, NT, DV, with labels such as "KO (3)". The
            // database colours have "#" stripped before Color.FromHex.
            FirstSeriesData.Add(new ChartDataModel(string.Format("{0} ({1})", datiPrimoGrafico.LabelKO, datiPrimoGrafico.RisposteKO), datiPrimoGrafico.RisposteKO, ""));
            FirstColorCollection.Add(Color.FromHex(datiPrimoGrafico.ColoreKO.Replace("#", "")));

            FirstSeriesData.Add(new ChartDataModel(string.Format("{0} ({1})", datiPrimoGrafico.LabelOK, datiPrimoGrafico.RisposteOK), datiPrimoGrafico.RisposteOK, ""));
            FirstColorCollection.Add(Color.FromHex(datiPrimoGrafico.ColoreOK.Replace("#", "")));

            FirstSeriesData.Add(new ChartDataModel(string.Format("{0} ({1})", datiPrimoGrafico.LabelNA, datiPrimoGrafico.RisposteNA), datiPrimoGrafico.RisposteNA, ""));
            FirstColorCollection.Add(Color.FromHex(datiPrimoGrafico.ColoreNA.Replace("#", "")));

            FirstSeriesData.Add(new ChartDataModel(string.Format("{0} ({1})", datiPrimoGrafico.LabelNT, datiPrimoGrafico.RisposteNT), datiPrimoGrafico.RisposteNT, ""));
            FirstColorCollection.Add(Color.FromHex(datiPrimoGrafico.ColoreNT.Replace("#", "")));

            // The DV slice takes its label and colour from app resources instead of the query
            // result.
            FirstSeriesData.Add(new ChartDataModel(string.Format("{0} ({1})", AppResources.LabelStatoDV, datiPrimoGrafico.RisposteDV), datiPrimoGrafico.RisposteDV, ""));
            FirstColorCollection.Add(Helpers.FunctionsHelper.GetColorFromResource("ColoreDV"));

            // Example: DV 2, KO 3, OK 4, NA 1, NT 0 gives a total of 10 and progress (10 - 2) *
            // 100 / 10 = 80. A total of 0 yields 0, where a double division would give NaN.
            double numeroTotaleDomande = datiPrimoGrafico.RisposteDV + datiPrimoGrafico.RisposteKO + datiPrimoGrafico.RisposteNA + datiPrimoGrafico.RisposteNT + datiPrimoGrafico.RisposteOK;
            ProgressoDomande = numeroTotaleDomande > 0 ? ((numeroTotaleDomande - datiPrimoGrafico.RisposteDV) * 100) / numeroTotaleDomande : 0;

            var statiNC = await App.Database.GetStatiNCAsync(Audit.IdAudit);

            foreach (var stato in statiNC)
            {
                // Runs one count query per state, awaited in sequence, so the query count grows
                // with the number of states.
                var totRisposteStato = await App.Database.GetCountersAuditNc(Audit.IdAudit, null, stato.IdStatoNC);

                this.TotaleNcSecondoGrafico = this.TotaleNcSecondoGrafico + totRisposteStato;

                // An Italian UI culture uses DescStatoNC and any other culture uses DescStatoEng.
                // A null description becomes an empty label.
                if (App.CultureInfo.TwoLetterISOLanguageName == "it")
                    SecondSeriesData.Add(new ChartDataModel(stato.DescStatoNC ?? "", totRisposteStato, ""));
                else
                    SecondSeriesData.Add(new ChartDataModel(stato.DescStatoEng ?? "", totRisposteStato, ""));

                SecondColorCollection.Add(Color.FromHex(stato.ColoreStatoNC.Replace("#", "")));
            }

            TotaleSecondoGrafico = TotaleNcSecondoGrafico;

            // Skips the chart query entirely when neither the third nor the fourth chart is
            // enabled.
            if (IsSecondLineChartVisible)
            {
                var datiChart = await App.Database.GetChartData(Audit.IdAudit);

                // One row feeds both charts with the same code and colour. The third chart uses
                // Conteggio and the fourth uses Valore. Example: rows A (5, 2.5) and B (3, 1) plus
                // a NoIQ row (2, 4) give TotaleTerzoGrafico 8, TotaleQuartoGrafico 3.5, and NoIQ
                // totals 2 and 4.
                foreach (var serie in datiChart.Where(w => w.IsNoIQ == false))
                {
                    if (IsThirdChartVisible == true)
                    {
                        ThirdSeriesData.Add(new ChartDataModel(serie.Codice ?? "", serie.Conteggio, ""));
                        ThirdColorCollection.Add(Color.FromHex(serie.Colore.Replace("#", "")));
                        TotaleTerzoGrafico = TotaleTerzoGrafico + serie.Conteggio;
                    }

                    if (IsFourthChartVisible == true)
                    {
                        FourthSeriesData.Add(new ChartDataModel(serie.Codice ?? "", serie.Valore, ""));
                        FourthColorCollection.Add(Color.FromHex(serie.Colore.Replace("#", "")));
                        TotaleQuartoGrafico = TotaleQuartoGrafico + serie.Valore;
                    }
                }

                // NoIQ rows are summed separately, so they appear in the totals but not as slices.
                TotaleTerzoGraficoNoIQ = datiChart.Where(w => w.IsNoIQ == true).Sum(s => s.Conteggio);
                TotaleQuartoGraficoNoIQ = datiChart.Where(w => w.IsNoIQ == true).Sum(s => s.Valore);
                // After loading, a chart stays visible only if its global parameter enables it
                // and rows came back.
                IsThirdChartVisible = IsThirdChartVisible && datiChart.Count > 0;
                IsFourthChartVisible = IsFourthChartVisible && datiChart.Count > 0;
                // Recomputed because the two flags above may have just turned off.
                IsSecondLineChartVisible = IsThirdChartVisible || IsFourthChartVisible;
            }

            IsViewModelLoaded = true;

            if (IsViewModelLoaded == true)
            {
                // Subscribers to the OperationFinished message on ChartViewModel are notified once
                // all data is in place.
                MessagingCenter.Send<ChartViewModel>(this, Models.Messages.OperationFinished.ToString());
            }
        }
        #endregion
    }
}
