/*
 * Hosts a Syncfusion image editor where the user attaches a camera photo, a gallery image or a
 * drawing, all driven by an AddPhotoViewModel built from the navigation parameter. The constructor
 * creates the view model, starts the acquisition that the parameter flags select through Init, and
 * swaps two toolbar sub-item icons. OnAppearing subscribes to view-model messages that toggle the
 * busy indicator and handle the user's next step after an attachment. OnDisappearing removes those
 * same subscriptions and closes the timing that OnAppearing started.
 */
using AuditManager.Behaviors;
using Syncfusion.SfImageEditor.XForms;
using System;
using AuditManager.Models;
using AuditManager.Helpers;
using AuditManager.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using AuditManager.Resx;
using System.Linq;
using System.Reflection;
using System.IO;

namespace AuditManager.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class AddPhotoPage : BasePage
    {
        private AddPhotoViewModel Modello { get; set; }
        private NavigationParameterModel Parametro { get; set; }

        public AddPhotoPage(NavigationParameterModel parametro)
        {
            Parametro = parametro;
            InitializeComponent();

            Modello = new AddPhotoViewModel(Parametro);
            BindingContext = Modello;

            // Init runs after BindingContext is set so the commands act on the bound view model,
            // and ShowHideElements needs the content and busyindicator elements that
            // InitializeComponent creates.
            Init();
            ShowHideElements(false);

            var assembly = typeof(AddPhotoPage).GetTypeInfo().Assembly;
            foreach (var item in imageEditor.ToolbarSettings.ToolbarItems)
            {
                // Only FooterToolbarItem entries are checked, and the null test skips any item
                // that has no Colors or TextColor sub-item.
                if (item is FooterToolbarItem)
                {
                    if (((FooterToolbarItem)item).SubItems.Where(w => w.Name == "Colors").FirstOrDefault() != null)
                    {
                        ((FooterToolbarItem)item).SubItems.Where(w => w.Name == "Colors").FirstOrDefault().Icon = ImageSource.FromResource("AuditManager.icon_edit_colors.png", assembly);
                    }

                    if (((FooterToolbarItem)item).SubItems.Where(w => w.Name == "TextColor").FirstOrDefault() != null)
                    {
                        ((FooterToolbarItem)item).SubItems.Where(w => w.Name == "TextColor").FirstOrDefault().Icon = ImageSource.FromResource("AuditManager.icon_edit_colors.png", assembly);
                    }
                }
            }




        }

        protected override void OnAppearing()
        {
            base.OnAppearing();

            // On iOS the HomePage gesture stays disabled while this page is shown and is
            // re-enabled in OnDisappearing.
            if (Device.RuntimePlatform == "iOS")
            {
                ((HomePage)App.Current.MainPage).IsGestureEnabled = false;
            }

            // These subscriptions are paired with the Unsubscribe calls in OnDisappearing, so the
            // handlers live only while the page is visible.
            MessagingCenter.Subscribe<AddPhotoViewModel, ConfirmModel>(this, Models.Messages.DisplayAlertMessage.ToString(), async (sender, obj) =>
            {
                string action = await App.ShowActionsAlert(obj);

                if (action.Equals(AppResources.StringAltroAllegatoStessoTipo))
                {
                    // Choosing the same type gives the view model a new file name, then Init
                    // repeats the acquisition that the parameter flags select.
                    Modello.SetNomeFile();
                    Init();
                }
                else if (action.Equals(AppResources.StringAltroAllegatoAltroTipo))
                {
                    await Navigation.PopAsync();
                }

                else if (action.Equals(AppResources.StringAltroAllegatoTornaIndietro))
                {
                    if (Parametro.NavigationFrom == NavigationFrom.Domanda || Parametro.NavigationFrom == NavigationFrom.ListaLavori)
                    {
                        await Navigation.PopAsync();
                    }
                    if (Parametro.NavigationFrom == NavigationFrom.Dettaglio)
                    {
                        // The loop body runs once, for counter 1. It removes the page below this
                        // one and then pops, so navigation goes back two levels.
                        for (int counter = 1; counter < 2; counter++)
                        {
                            Navigation.RemovePage(Navigation.NavigationStack[Navigation.NavigationStack.Count - 2]);
                            await Navigation.PopAsync();
                        }
                    }
                }

                // After any choice, including one that matches none of the strings, the content is
                // shown again.
                ShowHideElements(false);
            });

            // The view model brackets long operations with OperationStarted and OperationFinished,
            // which show and then hide the busy indicator.
            MessagingCenter.Subscribe<AddPhotoViewModel>(this, Models.Messages.OperationStarted.ToString(), (sender) =>
            {
                ShowHideElements(true);
            });
            MessagingCenter.Subscribe<AddPhotoViewModel>(this, Models.Messages.OperationFinished.ToString(), (sender) =>
            {
                ShowHideElements(false);
            });

            // Outside drawing mode, Reset and Save stay hidden until Editor_ImageLoaded shows
            // them.
            if (!Parametro.Drawing)
            {
                imageEditor.SetToolbarItemVisibility("Reset,Save", false);

            }

            // The value kept here goes to DispatcherTimerEnd in OnDisappearing, together with the
            // audit id and the page name.
            StartTime = AuditManager.Helpers.FunctionsHelper.DispatcherTimerSetup();
        }
        protected override void OnDisappearing()
        {
            MessagingCenter.Unsubscribe<AddPhotoViewModel, ConfirmModel>(this, Models.Messages.DisplayAlertMessage.ToString());
            MessagingCenter.Unsubscribe<AddPhotoViewModel>(this, Models.Messages.OperationStarted.ToString());
            MessagingCenter.Unsubscribe<AddPhotoViewModel>(this, Models.Messages.OperationFinished.ToString());

            Modello.OnDisappearing();
            base.OnDisappearing();

            if (Device.RuntimePlatform == "iOS")
            {
                ((HomePage)App.Current.MainPage).IsGestureEnabled = true;
            }

            AuditManager.Helpers.FunctionsHelper.DispatcherTimerEnd(StartTime, Modello.Audit.IdAudit, "AddPhotoPage");



        }

        private void Init()
        {
            // The flags are tested independently, so more than one acquisition can start.
            if (Parametro.Photo)
            {
                Modello.TakePhotoCommand.Execute(null);
            }
            if (Parametro.Drawing)
            {
                var assembly = typeof(AddPhotoPage).GetTypeInfo().Assembly;

                // Drawing mode uses a bundled background image as its canvas.
                Modello.Immagine = ImageSource.FromResource("AuditManager.sfondo_immagine.png", assembly);
            }
            if (Parametro.Gallery)
            {
                Modello.AddGalleryCommand.Execute(null);
            }
        }

        private void ShowHideElements(bool value)
        {
            // The content and the busy indicator are never visible together: true shows the
            // indicator.
            content.IsVisible = !value;
            busyindicator.IsVisible = value;
            busyindicator.IsEnabled = value;
        }

        private void ToolbarSettings_ToolbarItemSelected(object sender, ToolbarItemSelectedEventArgs e)
        {
            if (e.ToolbarItem.Name.Equals("Reset"))
            {
                // Reset also clears the view model's image, not only the editor's.
                Modello.Immagine = null;
            }
        }

        private void Editor_ImageLoaded(object sender, ImageLoadedEventArgs args)
        {
            // Every loaded image gets a circle shape and makes Reset and Save visible, in drawing
            // mode or not.
            imageEditor.AddShape(ShapeType.Circle, null);
            imageEditor.SetToolbarItemVisibility("Reset,Save", true);

            if (Parametro.HideEdit)
            {
                // HideEdit hides the editing tools but leaves Reset and Save visible.
                imageEditor.SetToolbarItemVisibility("Text, Path, Shape, Transform, Effects, Undo, Redo", false);
            }

        }



    }
}
