// Stand-in for the Xamarin.Forms Android platform (it needs Mono.Android): Forms.Init, the
// activity that shows the app's pages, the renderer base class. The pages, navigation, alerts and
// dependency service are the real Xamarin.Forms; this part only shows them on the stand-in phone.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using Xamarin.Forms.Internals;

namespace Xamarin.Forms
{
    [AttributeUsage(AttributeTargets.Assembly, AllowMultiple = true)]
    public sealed class ExportRendererAttribute : HandlerAttribute
    {
        public ExportRendererAttribute(Type handler, Type target) : base(handler, target) { }
    }

    public static class Forms
    {
        public static global::Android.Content.Context Context { get; private set; }

        public static bool IsInitialized { get; private set; }

        public static void Init(global::Android.Content.Context activity, global::Android.OS.Bundle bundle)
        {
            Context = activity;
            if (IsInitialized) return;
            Device.PlatformServices = new PlatformServices();
            DependencyService.Register<ISystemResourcesProvider, SystemResourcesProvider>();
            Registrar.RegisterAll(new[] { typeof(ExportRendererAttribute) });
            IsInitialized = true;
        }

        class SystemResourcesProvider : ISystemResourcesProvider
        {
            public IResourceDictionary GetSystemResources() => new ResourceDictionary();
        }

        /// <summary>Main-thread work runs inline on the calling thread.</summary>
        class PlatformServices : IPlatformServices
        {
            public bool IsInvokeRequired => false;
            public string RuntimePlatform => Device.Android;
            /// <summary>
            /// Fixed to light, where Xamarin.Forms reports the device's dark or light setting.
            /// </summary>
            public OSAppTheme RequestedTheme => OSAppTheme.Light;

            public void BeginInvokeOnMainThread(Action action) => action();
            public Assembly[] GetAssemblies() => AppDomain.CurrentDomain.GetAssemblies();

            public void StartTimer(TimeSpan interval, Func<bool> callback)
            {
                Timer timer = null;
                // The callback runs on a thread-pool thread, not on the main thread as on Android.
                timer = new Timer(_ => { if (!callback()) timer.Dispose(); }, null, interval, interval);
            }

            /// <summary>
            /// Throws, so Xamarin.Forms animations cannot run here, unlike on Android, which
            /// supplies a ticker.
            /// </summary>
            public Ticker CreateTicker() => throw new NotSupportedException();
            /// <summary>
            /// Uses string.GetHashCode, which .NET randomizes per process, so hashes change between
            /// runs; GetMD5Hash returns this too rather than an MD5 digest.
            /// </summary>
            public string GetHash(string input) => input.GetHashCode().ToString("x");
            public string GetMD5Hash(string input) => GetHash(input);
            /// <summary>
            /// Every named size is 14 here, where Android maps each NamedSize to its own size.
            /// </summary>
            public double GetNamedSize(NamedSize size, Type targetElementType, bool useOldSizes) => 14;
            public Color GetNamedColor(string name) => Color.Default;
            public Task<Stream> GetStreamAsync(Uri uri, CancellationToken cancellationToken) => throw new NotSupportedException();
            public IIsolatedStorageFile GetUserStoreForApplication() => throw new NotSupportedException();
            /// <summary>
            /// The address is only printed; on Android it opens in another app.
            /// </summary>
            public void OpenUriAction(Uri uri) => Console.WriteLine("[phone] opens " + uri);
            public void QuitApplication() { }
            /// <summary>
            /// Returns the constraints themselves as the size, without measuring the view as
            /// Android does.
            /// </summary>
            public SizeRequest GetNativeSize(VisualElement view, double widthConstraint, double heightConstraint) => new SizeRequest(new Size(widthConstraint, heightConstraint));
        }
    }
}

namespace Xamarin.Forms.Platform.Android
{
    public class ElementChangedEventArgs<TElement> : EventArgs where TElement : Element
    {
        public ElementChangedEventArgs(TElement oldElement, TElement newElement)
        {
            OldElement = oldElement;
            NewElement = newElement;
        }

        public TElement OldElement { get; }
        public TElement NewElement { get; }
    }

    /// <summary>What the activity needs of a renderer: the element handed in, the native view made.</summary>
    public interface IVisualElementRenderer
    {
        void SetElement(VisualElement element);
        object NativeView { get; }
    }

    public class ViewRenderer<TView, TNativeView> : IVisualElementRenderer where TView : View where TNativeView : class
    {
        public TView Element { get; private set; }
        public TNativeView Control { get; private set; }
        public object NativeView => Control;

        protected virtual void OnElementChanged(ElementChangedEventArgs<TView> e) { }

        protected void SetNativeControl(TNativeView control) { Control = control; }

        public void SetElement(VisualElement element)
        {
            TView old = Element;
            Element = (TView)element;
            OnElementChanged(new ElementChangedEventArgs<TView>(old, Element));
        }
    }

    /// <summary>Shows the app's pages: the page on top of the navigation stack gets its native views.</summary>
    public class FormsAppCompatActivity : global::Android.App.Activity
    {
        static FormsAppCompatActivity loaded;
        readonly Dictionary<Page, List<object>> shown = new Dictionary<Page, List<object>>();
        Application application;

        /// <summary>The page on screen.</summary>
        public Page CurrentPage => application?.MainPage?.Navigation.NavigationStack.LastOrDefault() ?? application?.MainPage;

        /// <summary>The native web view of the page on screen, if it has one.</summary>
        public global::Android.Webkit.WebView CurrentWebView => WebViewOf(CurrentPage);

        /// <summary>The native web view shown for a page, if it has one.</summary>
        public global::Android.Webkit.WebView WebViewOf(Page page)
        {
            lock (shown)
            {
                return page != null && shown.TryGetValue(page, out var views) ? views.OfType<global::Android.Webkit.WebView>().FirstOrDefault() : null;
            }
        }

        protected void LoadApplication(Application app)
        {
            application = app;
            loaded = this;
            MessagingCenter.Subscribe<Page, AlertArguments>(this, Page.AlertSignalName, (page, args) =>
            {
                if (loaded != this) return;
                var builder = new global::Android.App.AlertDialog.Builder(this).SetTitle(args.Title).SetMessage(args.Message);
                builder.SetPositiveButton(args.Accept, (s, e) => args.SetResult(true));
                builder.SetNegativeButton(args.Cancel, (s, e) => args.SetResult(false));
                builder.Show();
            });
            if (app.MainPage is NavigationPage navigation)
            {
                navigation.Pushed += (s, e) => Show(e.Page);
                navigation.Popped += (s, e) => Console.WriteLine("[phone] back on " + CurrentPage?.GetType().Name);
            }
            Show(CurrentPage);
        }

        void Show(Page page)
        {
            page.IsPlatformEnabled = true;
            var views = new List<object>();
            lock (shown) shown[page] = views;
            foreach (View view in Views((page as ContentPage)?.Content))
            {
                if (view is WebView webView)
                {
                    var native = new global::Android.Webkit.WebView(this);
                    ((IWebViewController)webView).GoBackRequested += (s, e) => native.GoBack();
                    lock (shown) views.Add(native);
                    native.LoadUrl((webView.Source as UrlWebViewSource)?.Url);
                    continue;
                }
                Type rendererType = Registrar.Registered.GetHandlerType(view.GetType());
                if (rendererType != null && typeof(IVisualElementRenderer).IsAssignableFrom(rendererType))
                {
                    var renderer = (IVisualElementRenderer)Activator.CreateInstance(rendererType);
                    renderer.SetElement(view);
                    lock (shown) views.Add(renderer.NativeView);
                }
            }
        }

        static IEnumerable<View> Views(View view)
        {
            if (view == null) yield break;
            yield return view;
            if (view is ILayoutController layout)
            {
                foreach (View child in layout.Children.OfType<View>().SelectMany(Views))
                    yield return child;
            }
        }

        public override void OnBackPressed()
        {
            if (application?.MainPage?.SendBackButtonPressed() == true) return;
            base.OnBackPressed();
        }

        protected override void OnStart() { base.OnStart(); application?.SendStart(); }
        protected override void OnPause() { base.OnPause(); application?.SendSleep(); }
        protected override void OnResume() { base.OnResume(); application?.SendResume(); }
    }
}
