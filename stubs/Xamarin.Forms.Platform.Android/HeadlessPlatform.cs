// Stand-in for the Xamarin.Forms Android platform services (Xamarin.Forms.Platform.Android): a
// headless platform. The main thread is Android.OS.Looper.MainLooper; alerts and action sheets
// are answered as a user tapping the accept (or only) button / the first button would, each
// written to standard output; pages are shown by sending them Appearing and Disappearing as they
// come and go, and their views with a registered renderer get one. Nothing is drawn.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Reflection;
using System.Reflection.Metadata;
using System.Reflection.PortableExecutable;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using global::Android.Content;
using global::Android.OS;
using Xamarin.Forms.Internals;

namespace Xamarin.Forms.Platform.Android
{
    public static class HeadlessPlatform
    {
        static readonly object subscriber = new object();
        static readonly List<Func<IEnumerable<Page>>> overlays = new List<Func<IEnumerable<Page>>>();
        static readonly System.Runtime.CompilerServices.ConditionalWeakTable<Element, object> renderers = new System.Runtime.CompilerServices.ConditionalWeakTable<Element, object>();
        static List<Page> visible = new List<Page>();
        static bool quit;

        // The activity hosting the app (set by LoadApplication).
        public static FormsAppCompatActivity Activity { get; internal set; }

        // Each dialog answered, as written to standard output, oldest first.
        public static List<string> Dialogs { get; } = new List<string>();

        // The page the user sees (the last of the pages on screen, outermost first).
        public static Page CurrentPage => visible.LastOrDefault();

        // True once the app asked to quit (Device quit / activity finished).
        public static bool QuitRequested => quit || (Activity?.IsFinishing ?? false);

        public static event Action<Page> PageAppeared;

        // Runs the main-thread queue until it is empty; returns how many items ran.
        public static int RunUntilIdle()
        {
            return Looper.MainLooper.RunUntilIdle();
        }

        // Runs the main-thread loop until stop returns true or the app quits.
        public static void Run(Func<bool> stop)
        {
            Looper.MainLooper.Loop(() => QuitRequested || stop());
        }

        // Pages shown above the app's pages (e.g. a popup stack), listed bottom to top.
        public static void AddOverlay(Func<IEnumerable<Page>> pages)
        {
            overlays.Add(pages);
        }

        internal static void Start(Context context)
        {
            Device.PlatformServices = new Services();
            Device.Info = new Info(context.Resources.DisplayMetrics);
            Device.SetIdiom(TargetIdiom.Phone);
            Looper.MainLooper.Idle += Refresh;
            MessagingCenter.Subscribe<Page, AlertArguments>(subscriber, Page.AlertSignalName, (page, args) =>
            {
                var tapped = args.Accept ?? args.Cancel;
                Show("ALERT: " + args.Title + " | " + args.Message + " | " + tapped);
                args.SetResult(args.Accept != null);
            });
            MessagingCenter.Subscribe<Page, ActionSheetArguments>(subscriber, Page.ActionSheetSignalName, (page, args) =>
            {
                var buttons = (args.Buttons ?? Enumerable.Empty<string>()).Where(b => b != null).ToList();
                var tapped = buttons.FirstOrDefault() ?? args.Destruction ?? args.Cancel;
                Show("ACTION SHEET: " + args.Title + " | " + string.Join(", ", buttons) + " | " + tapped);
                args.SetResult(tapped);
            });
        }

        static void Show(string line)
        {
            line = line.Replace("\r", "").Replace("\n", " ");
            lock (Dialogs)
            {
                Dialogs.Add(line);
            }
            Console.WriteLine(line);
        }

        // Brings the shown pages up to date one page at a time (what a page's handlers do may
        // change what is shown): a page that left gets Disappearing; a page that came raises
        // PageAppeared, is marked as on the platform and gets Appearing. Runs whenever the queue
        // is idle.
        public static void Refresh()
        {
            while (true)
            {
                var now = Shown().ToList();
                var gone = visible.LastOrDefault(p => !now.Contains(p));
                if (gone != null)
                {
                    visible = visible.Where(p => p != gone).ToList();
                    gone.SendDisappearing();
                    continue;
                }
                var came = now.FirstOrDefault(p => !visible.Contains(p));
                if (came == null)
                {
                    return;
                }
                visible = now.Where(p => p == came || visible.Contains(p)).ToList();
                PageAppeared?.Invoke(came);
                came.IsPlatformEnabled = true;
                AddRenderers(came);
                came.SendAppearing();
            }
        }

        // The views of a page shown that have a registered renderer get one, as the platform
        // makes them for the views it shows.
        static void AddRenderers(Element element)
        {
            foreach (var child in ((IElementController)element).LogicalChildren.ToList())
            {
                var type = Registrar.Registered.GetHandlerType(child.GetType());
                if (type != null && !renderers.TryGetValue(child, out _))
                {
                    var renderer = Activator.CreateInstance(type, (Context)Activity);
                    renderers.Add(child, renderer);
                    type.GetMethod("SetElement").Invoke(renderer, new object[] { child });
                }
                AddRenderers(child);
            }
        }

        static IEnumerable<Page> Shown()
        {
            var app = Application.Current;
            var root = app?.NavigationProxy.ModalStack.LastOrDefault() ?? app?.MainPage;
            for (var page = root; page != null;)
            {
                yield return page;
                if (page is FlyoutPage flyout)
                {
                    if (flyout.Flyout != null)
                    {
                        yield return flyout.Flyout;
                    }
                    page = flyout.Detail;
                }
                else
                {
                    page = (page as IPageContainer<Page>)?.CurrentPage;
                }
            }
            foreach (var overlay in overlays.ToArray())
            {
                foreach (var page in overlay() ?? Enumerable.Empty<Page>())
                {
                    yield return page;
                }
            }
        }

        sealed class Services : IPlatformServices
        {
            static readonly HttpClient http = new HttpClient();

            public bool IsInvokeRequired => !Looper.MainLooper.IsCurrentThread;

            public OSAppTheme RequestedTheme => OSAppTheme.Light;

            public string RuntimePlatform => Device.Android;

            public void BeginInvokeOnMainThread(Action action)
            {
                Looper.MainLooper.Post(action);
            }

            public Ticker CreateTicker()
            {
                return new LooperTicker();
            }

            static bool loaded;

            public Assembly[] GetAssemblies()
            {
                // The app's assemblies: Forms and those built against it, loaded from the app's
                // folder as Android loads them from the package.
                if (!loaded)
                {
                    loaded = true;
                    foreach (var file in Directory.GetFiles(AppContext.BaseDirectory, "*.dll"))
                    {
                        try
                        {
                            using (var pe = new PEReader(File.OpenRead(file)))
                            {
                                var metadata = pe.HasMetadata ? pe.GetMetadataReader() : null;
                                if (metadata != null && metadata.IsAssembly && metadata.AssemblyReferences.Any(r => metadata.GetString(metadata.GetAssemblyReference(r).Name) == "Xamarin.Forms.Core"))
                                {
                                    Assembly.Load(AssemblyName.GetAssemblyName(file));
                                }
                            }
                        }
                        catch (Exception e) when (e is BadImageFormatException || e is IOException)
                        {
                        }
                    }
                }
                return AppDomain.CurrentDomain.GetAssemblies()
                    .Where(a => !a.IsDynamic && (a == typeof(Page).Assembly || a.GetReferencedAssemblies().Any(r => r.Name == "Xamarin.Forms.Core")))
                    .ToArray();
            }

            public string GetHash(string input)
            {
                return GetMD5Hash(input);
            }

            public string GetMD5Hash(string input)
            {
                var hash = MD5.HashData(Encoding.UTF8.GetBytes(input));
                return string.Concat(hash.Select(b => b.ToString("x2")));
            }

            public double GetNamedSize(NamedSize size, Type targetElementType, bool useOldSizes)
            {
                switch (size)
                {
                    case NamedSize.Micro:
                        return 10;
                    case NamedSize.Small:
                    case NamedSize.Caption:
                        return 12;
                    case NamedSize.Medium:
                    case NamedSize.Subtitle:
                        return 16;
                    case NamedSize.Large:
                    case NamedSize.Title:
                        return 20;
                    case NamedSize.Header:
                        return 24;
                    default:
                        return 14;
                }
            }

            public Color GetNamedColor(string name)
            {
                return Color.Default;
            }

            public async Task<Stream> GetStreamAsync(Uri uri, CancellationToken cancellationToken)
            {
                var response = await http.GetAsync(uri, cancellationToken).ConfigureAwait(false);
                return response.IsSuccessStatusCode ? await response.Content.ReadAsStreamAsync().ConfigureAwait(false) : null;
            }

            // As on Android: the app's own store (Forms keeps its image cache there).
            public IIsolatedStorageFile GetUserStoreForApplication()
            {
                return new Store();
            }

            // As on Android: a view intent for the URI.
            public void OpenUriAction(Uri uri)
            {
                var intent = new Intent(Intent.ActionView).SetDataAndType(global::Android.Net.Uri.Parse(uri.OriginalString), null);
                (Activity ?? global::Android.App.Application.Context).StartActivity(intent.AddFlags(ActivityFlags.NewTask));
            }

            public void StartTimer(TimeSpan interval, Func<bool> callback)
            {
                void Tick()
                {
                    if (callback())
                    {
                        Looper.MainLooper.PostDelayed(Tick, interval);
                    }
                }
                Looper.MainLooper.PostDelayed(Tick, interval);
            }

            public void QuitApplication()
            {
                quit = true;
                Activity?.Finish();
            }

            public SizeRequest GetNativeSize(VisualElement view, double widthConstraint, double heightConstraint)
            {
                return new SizeRequest(Size.Zero);
            }
        }

        // The app's isolated storage: a folder of its own under the temporary folder.
        sealed class Store : IIsolatedStorageFile
        {
            static readonly string root = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "xf-store-" + System.Environment.ProcessId)).FullName;

            static string Full(string path) => Path.Combine(root, path);

            public Task CreateDirectoryAsync(string path) => Task.FromResult(Directory.CreateDirectory(Full(path)));

            public Task<bool> GetDirectoryExistsAsync(string path) => Task.FromResult(Directory.Exists(Full(path)));

            public Task<bool> GetFileExistsAsync(string path) => Task.FromResult(File.Exists(Full(path)));

            public Task<DateTimeOffset> GetLastWriteTimeAsync(string path) => Task.FromResult(new DateTimeOffset(File.GetLastWriteTimeUtc(Full(path))));

            public Task<Stream> OpenFileAsync(string path, FileMode mode, FileAccess access) => OpenFileAsync(path, mode, access, FileShare.Read);

            public Task<Stream> OpenFileAsync(string path, FileMode mode, FileAccess access, FileShare share) => Task.FromResult<Stream>(new FileStream(Full(path), mode, access, share));
        }

        // Animation frames every 16 ms on the main thread.
        sealed class LooperTicker : Ticker
        {
            bool enabled;

            protected override void EnableTimer()
            {
                if (!enabled)
                {
                    enabled = true;
                    Looper.MainLooper.PostDelayed(Frame, TimeSpan.FromMilliseconds(16));
                }
            }

            protected override void DisableTimer()
            {
                enabled = false;
            }

            void Frame()
            {
                if (enabled)
                {
                    SendSignals();
                    Looper.MainLooper.PostDelayed(Frame, TimeSpan.FromMilliseconds(16));
                }
            }
        }

        sealed class Info : DeviceInfo
        {
            readonly global::Android.Util.DisplayMetrics metrics;

            public Info(global::Android.Util.DisplayMetrics metrics)
            {
                this.metrics = metrics;
                CurrentOrientation = DeviceOrientation.Portrait;
            }

            public override Size PixelScreenSize => new Size(metrics.WidthPixels, metrics.HeightPixels);

            public override Size ScaledScreenSize => new Size(metrics.WidthPixels / metrics.Density, metrics.HeightPixels / metrics.Density);

            public override double ScalingFactor => metrics.Density;
        }
    }

    // The platform's text styles (Device.Styles), sized by the named sizes above.
    public sealed class HeadlessSystemResources : ISystemResourcesProvider
    {
        public IResourceDictionary GetSystemResources()
        {
            var resources = new ResourceDictionary();
            void Add(string key, NamedSize size)
            {
                var style = new Style(typeof(Label));
                style.Setters.Add(new Setter { Property = Label.FontSizeProperty, Value = Device.GetNamedSize(size, typeof(Label)) });
                resources[key] = style;
            }
            Add(Device.Styles.TitleStyleKey, NamedSize.Title);
            Add(Device.Styles.SubtitleStyleKey, NamedSize.Subtitle);
            Add(Device.Styles.BodyStyleKey, NamedSize.Body);
            Add(Device.Styles.CaptionStyleKey, NamedSize.Caption);
            Add(Device.Styles.ListItemTextStyleKey, NamedSize.Default);
            Add(Device.Styles.ListItemDetailTextStyleKey, NamedSize.Small);
            return resources;
        }
    }
}
