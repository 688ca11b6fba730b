// Stand-in for the phone itself: its main thread, starting and closing the app, a person's taps and typing (the commands), and the push service and camera handing in what they receive.
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Runtime.ExceptionServices;
using System.Text.RegularExpressions;
using System.Threading;
using Plugin.FirebasePushNotification;
using Telvitra.DependencyServices;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using ZXing.Net.Mobile.Forms;

namespace Phone
{
    public class Handset
    {
        // The app is idle once its main thread has had nothing to do for this long and no async handler is still running.
        public static int QuietMilliseconds = 500;
        public static TimeSpan MostWait = TimeSpan.FromSeconds(10);

        static readonly object subscriber = new object();
        static bool booted;

        internal readonly MainLoop Loop = new MainLoop();
        internal readonly string Build;
        readonly ServiceThread services = new ServiceThread();
        readonly List<object> alerts = new List<object>();
        List<Page> shown = new List<Page>();
        Application app;

        Handset(string build)
        {
            Build = build;
        }

        public static Handset Current { get; private set; }

        // Exceptions the app let through (a real phone would have closed it).
        public List<Exception> Errors { get; } = new List<Exception>();

        public bool Ended { get; private set; }

        public Page VisiblePage => Display.Chain(app).LastOrDefault();

        // The open alert, permission prompt or action sheet as shown, or null.
        public string Alert
        {
            get
            {
                // The sheet's destruction button is not listed here, though a real action sheet
                // shows it beside the other buttons.
                lock (alerts)
                {
                    switch (alerts.FirstOrDefault())
                    {
                        case AlertArguments alert:
                            return $"ALERT: {alert.Title}\n{alert.Message}\n" + (alert.Accept == null ? $"[answer: {alert.Cancel}]" : $"[answer yes: {alert.Accept}] [answer no: {alert.Cancel}]");
                        case ActionSheetArguments sheet:
                            return $"CHOICE: {sheet.Title}\n[answer BUTTON: {string.Join(" | ", sheet.Buttons)}] [answer no: {sheet.Cancel}]";
                        default:
                            return null;
                    }
                }
            }
        }

        public string Screen => Ended ? "(the app has ended)" : Loop.Call(() => Display.Print(app), true) + (Alert == null ? "" : "\n" + Alert);

        // A new phone: HOME (the app's data folder) is dataDir; the build is build, else $PHONE_BUILD, else "50". Returns once the app is idle.
        public static Handset Start(string dataDir = null, string build = null)
        {
            if (dataDir != null)
            {
                Environment.SetEnvironmentVariable("HOME", dataDir);
            }
            // A phone always has the app's data folder (MyDocuments: $HOME/Documents on .NET here).
            Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments, Environment.SpecialFolderOption.Create);
            if (Current != null && !Current.Ended)
            {
                Current.End();
            }
            Boot();
            var phone = Current = new Handset(build ?? Environment.GetEnvironmentVariable("PHONE_BUILD") ?? "50");
            phone.Loop.Call(() =>
            {
                phone.app = new Telvitra.App();
                phone.app.SendStart();
                return true;
            });
            phone.WaitIdle();
            return phone;
        }

        // What Forms.Init and the phone project do once; a later start is a new process for the app: its static fields go back to their defaults.
        static void Boot()
        {
            if (booted)
            {
                foreach (Type type in typeof(Telvitra.App).Assembly.GetTypes().Where(t => !t.ContainsGenericParameters))
                {
                    // Static readonly fields keep their values from the last start here, where a
                    // new process would run their initializers afresh.
                    foreach (FieldInfo field in type.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly).Where(f => !f.IsInitOnly && !f.IsLiteral))
                    {
                        // Every other static field goes to null or zero rather than to the value
                        // its initializer gives, and no static constructor runs again, unlike a
                        // fresh process.
                        field.SetValue(null, null);
                    }
                }
                // The app's DependencyService singletons (its data stores) are made anew, as in a new process.
                var implementations = (IDictionary)typeof(DependencyService).GetField("DependencyImplementations", BindingFlags.Static | BindingFlags.NonPublic).GetValue(null);
                foreach (object data in implementations.Values.Cast<object>().Where(d => d != null))
                {
                    const BindingFlags member = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;
                    if ((data.GetType().GetProperty("ImplementorType", member).GetValue(data) as Type)?.Assembly == typeof(Telvitra.App).Assembly)
                    {
                        data.GetType().GetField("<GlobalInstance>k__BackingField", member).SetValue(data, null);
                    }
                }
                object push = CrossFirebasePushNotification.Current;
                foreach (FieldInfo field in push.GetType().GetFields(BindingFlags.Instance | BindingFlags.NonPublic).Where(f => typeof(Delegate).IsAssignableFrom(f.FieldType)))
                {
                    field.SetValue(push, null);
                }
                return;
            }
            booted = true;
            Device.PlatformServices = new PlatformServices();
            Device.SetIdiom(TargetIdiom.Phone);
            DependencyService.Register<ISystemResourcesProvider, SystemResources>();
            DependencyService.Register<IDeserializer, PropertyStore>();
            DependencyService.Register<IAppVersionAndBuild, AppVersionAndBuild>();
            DependencyService.Register<ICheckPowerManagment, CheckPowerManagment>();
            DependencyService.Register<ICloseApplication, CloseApplication>();
            MessagingCenter.Subscribe<Page, AlertArguments>(subscriber, Page.AlertSignalName, (page, alert) => Current.Open(alert));
            MessagingCenter.Subscribe<Page, ActionSheetArguments>(subscriber, Page.ActionSheetSignalName, (page, sheet) => Current.Open(sheet));
        }

        void Open(object alert)
        {
            lock (alerts)
            {
                alerts.Add(alert);
            }
        }

        // One command (see Program); returns the screen once the app is idle again.
        public string Do(string command)
        {
            if (Ended)
            {
                throw new PhoneException("the app has ended");
            }
            string[] words = command.Trim().Split(' ', 2);
            string rest = words.Length > 1 ? words[1].Trim() : "";
            switch (words[0])
            {
                case "show":
                    break;
                case "quit":
                    Quit();
                    break;
                case "push":
                    var data = Regex.Matches(rest, "(\\w+)=(?:\"([^\"]*)\"|(\\S*))").ToDictionary(m => m.Groups[1].Value, m => (object)(m.Groups[2].Success ? m.Groups[2].Value : m.Groups[3].Value));
                    services.Run(() => CrossFirebasePushNotification.Current.ReceiveNotification(data));
                    break;
                case "token":
                    services.Run(() => CrossFirebasePushNotification.Current.RefreshToken(rest));
                    break;
                case "scan":
                    var scanner = Loop.Call(() => Display.Walk(VisiblePage).Select(s => s.View).OfType<ZXingScannerView>().FirstOrDefault(), true) ?? throw new PhoneException("no camera view on the screen");
                    bool read = false;
                    services.Run(() => read = scanner.Deliver(new ZXing.Result(rest, null, null, ZXing.BarcodeFormat.QR_CODE)));
                    if (!read)
                    {
                        throw new PhoneException("the camera is not scanning");
                    }
                    break;
                default:
                    Loop.Call(() =>
                    {
                        Action action = Act(words[0], rest);
                        Guard(action);
                        return true;
                    });
                    break;
            }
            WaitIdle();
            return Screen;
        }

        Action Act(string verb, string rest)
        {
            Page page = VisiblePage;
            string[] words = Regex.Match(rest, @"^(\S*(?: #\d+)?) ?(.*)$", RegexOptions.Singleline).Groups.Cast<Group>().Skip(1).Select(g => g.Value).ToArray();
            string value = words[1];
            switch (verb)
            {
                case "tap":
                    return Display.Tap(page, rest);
                case "type":
                    switch (Display.Named(page, words[0]))
                    {
                        case Entry entry:
                            return () =>
                            {
                                // The whole text arrives in one change followed by Completed, so
                                // TextChanged fires once here, where a real keyboard changes Text
                                // one character at a time.
                                entry.Text = value;
                                entry.SendCompleted();
                            };
                        case InputView input:
                            return () => input.Text = value;
                    }
                    break;
                case "toggle":
                    if (Display.Named(page, words[0]) is Switch toggle)
                    {
                        return () => toggle.IsToggled = !toggle.IsToggled;
                    }
                    break;
                case "pick":
                    if (Display.Named(page, words[0]) is Picker picker)
                    {
                        return () => picker.SelectedIndex = Number(value);
                    }
                    break;
                case "select":
                    return Display.Select(page, Display.Named(page, words[0]), Number(value));
                case "menu":
                    Page menu = (app.MainPage as FlyoutPage)?.Flyout ?? throw new PhoneException("the app shows no menu");
                    Element list = Display.Walk(menu).FirstOrDefault(s => s.View is ListView || s.View is ItemsView)?.View;
                    return Display.Select(menu, list, Number(rest));
                case "pinch":
                    if (Display.Pinch(Display.Named(page, words[0]), double.TryParse(value, NumberStyles.Float, CultureInfo.InvariantCulture, out double scale) ? scale : throw new PhoneException($"\"{value}\" is not a number")) is Action pinch)
                    {
                        return pinch;
                    }
                    break;
                case "scroll":
                    return Display.Scroll(Display.Named(page, words[0]), value == "up");
                case "back":
                    return Back;
                case "answer":
                    return Answer(rest);
                default:
                    throw new PhoneException($"unknown command \"{verb}\"");
            }
            throw new PhoneException($"\"{words[0]}\" cannot be {verb}ed");
        }

        static int Number(string text) => int.TryParse(text.Trim(), out int number) ? number : throw new PhoneException($"\"{text}\" is not a number");

        // The phone's back button: the top modal page or the main page is asked first, as the platform does.
        void Back()
        {
            Page modal = app.MainPage.Navigation.ModalStack.LastOrDefault();
            if (modal == null)
            {
                // A press the main page does not handle ends here, whereas Android would then
                // leave the app.
                app.MainPage.SendBackButtonPressed();
            }
            else if (!modal.SendBackButtonPressed())
            {
                app.MainPage.Navigation.PopModalAsync();
            }
        }

        Action Answer(string answer)
        {
            object alert;
            lock (alerts)
            {
                alert = alerts.FirstOrDefault() ?? throw new PhoneException("no alert is open");
                if (alert is AlertArguments && answer != "yes" && answer != "no")
                {
                    throw new PhoneException("answer yes or no");
                }
                alerts.RemoveAt(0);
            }
            if (alert is AlertArguments question)
            {
                return () => question.SetResult(answer == "yes");
            }
            var sheet = (ActionSheetArguments)alert;
            // Any text is taken as the chosen button, even one the sheet does not offer; a real
            // sheet lets only its buttons or cancel be chosen.
            return () => sheet.SetResult(answer == "no" ? sheet.Cancel : answer);
        }

        // Leaving the app as the phone does: OnSleep (which saves Application.Properties), then the app ends.
        public void Quit()
        {
            if (!Ended)
            {
                Loop.Call(() =>
                {
                    Guard(app.SendSleep);
                    return true;
                });
                WaitIdle();
                End();
            }
        }

        internal void End()
        {
            Ended = true;
            Loop.Stop();
        }

        internal void Crash(Exception exception)
        {
            lock (Errors)
            {
                Errors.Add(exception);
            }
            Console.Error.WriteLine("Phone: the app threw " + exception);
        }

        void Guard(Action action)
        {
            try
            {
                action();
            }
            catch (Exception exception)
            {
                Crash(exception);
            }
        }

        // Waits until the main thread has been quiet for QuietMilliseconds with no async handler running (or an alert waits for the person),
        // sending Appearing and Disappearing whenever the visible pages have changed. Gives up after MostWait.
        void WaitIdle()
        {
            DateTime end = DateTime.UtcNow + MostWait;
            while (!Ended && DateTime.UtcNow < end)
            {
                if (Loop.QuietFor(50) && !Loop.Call(SyncPages, true) && Loop.QuietFor(QuietMilliseconds) && (Alert != null || !Loop.Busy && !services.Busy))
                {
                    return;
                }
                Thread.Sleep(20);
            }
        }

        /// <summary>
        /// Appearing and Disappearing are sent only when WaitIdle compares the pages, so they come
        /// after the command's own work, and a page shown and gone again between checks gets
        /// neither, unlike the platform, which sends them as each page appears or leaves.
        /// </summary>
        bool SyncPages()
        {
            List<Page> now = Display.Chain(app);
            if (now.SequenceEqual(shown))
            {
                return false;
            }
            List<Page> before = shown;
            shown = now;
            foreach (Page page in Enumerable.Reverse(before).Where(p => !now.Contains(p)))
            {
                Guard(page.SendDisappearing);
            }
            foreach (Page page in now)
            {
                page.IsPlatformEnabled = true;
                if (!before.Contains(page))
                {
                    Guard(page.SendAppearing);
                }
            }
            Loop.Touch();
            return true;
        }
    }

    // The phone's main (UI) thread: a queue run in order; the app's awaits come back to it.
    class MainLoop : SynchronizationContext
    {
        readonly BlockingCollection<Action> queue = new BlockingCollection<Action>();
        long lastActive = Environment.TickCount64;
        int running;
        int operations;

        public MainLoop()
        {
            Thread = new Thread(Run) { IsBackground = true, Name = "Phone main thread" };
            Thread.Start();
        }

        public Thread Thread { get; }

        // An async void method (an event handler) has started and not yet ended.
        public bool Busy => Volatile.Read(ref operations) > 0;

        public bool QuietFor(int milliseconds) => queue.Count == 0 && Volatile.Read(ref running) == 0 && Environment.TickCount64 - Interlocked.Read(ref lastActive) >= milliseconds;

        void Run()
        {
            SetSynchronizationContext(this);
            foreach (Action action in queue.GetConsumingEnumerable())
            {
                Volatile.Write(ref running, 1);
                action();
                Volatile.Write(ref running, 0);
            }
        }

        public void Touch() => Interlocked.Exchange(ref lastActive, Environment.TickCount64);

        public void Stop() => queue.CompleteAdding();

        bool Add(Action action)
        {
            try
            {
                queue.Add(action);
                return true;
            }
            catch (InvalidOperationException)
            {
                return false;
            }
        }

        // Work posted after the app ended is dropped.
        public override void Post(SendOrPostCallback callback, object state)
        {
            Add(() =>
            {
                try
                {
                    callback(state);
                }
                catch (Exception exception)
                {
                    Handset.Current.Crash(exception);
                }
                Touch();
            });
        }

        public override void Send(SendOrPostCallback callback, object state) => Call(() =>
        {
            callback(state);
            return true;
        });

        public override SynchronizationContext CreateCopy() => this;

        public override void OperationStarted() => Interlocked.Increment(ref operations);

        public override void OperationCompleted() => Interlocked.Decrement(ref operations);

        // Runs function on the main thread and waits for it; quiet work (looking at the screen) does not count as the app being busy.
        public T Call<T>(Func<T> function, bool quiet = false)
        {
            if (Thread.CurrentThread == Thread)
            {
                return function();
            }
            T result = default;
            ExceptionDispatchInfo error = null;
            using (var done = new ManualResetEventSlim())
            {
                bool added = Add(() =>
                {
                    try
                    {
                        result = function();
                    }
                    catch (Exception exception)
                    {
                        error = ExceptionDispatchInfo.Capture(exception);
                    }
                    if (!quiet)
                    {
                        Touch();
                    }
                    done.Set();
                });
                if (!added)
                {
                    throw new PhoneException("the app has ended");
                }
                done.Wait();
            }
            error?.Throw();
            return result;
        }
    }

    // A thread of the phone's push service or camera: what it starts, and the async work that follows, counts until it ends.
    class ServiceThread : SynchronizationContext
    {
        int running;

        public bool Busy => Volatile.Read(ref running) > 0;

        public override void OperationStarted() => Interlocked.Increment(ref running);

        public override void OperationCompleted() => Interlocked.Decrement(ref running);

        public override void Post(SendOrPostCallback callback, object state)
        {
            OperationStarted();
            ThreadPool.QueueUserWorkItem(_ =>
            {
                SetSynchronizationContext(this);
                try
                {
                    callback(state);
                }
                catch (Exception exception)
                {
                    Handset.Current.Crash(exception);
                }
                OperationCompleted();
            });
        }

        // Runs action there and waits for its synchronous part.
        public void Run(Action action)
        {
            using (var done = new ManualResetEventSlim())
            {
                Post(_ =>
                {
                    try
                    {
                        action();
                    }
                    finally
                    {
                        done.Set();
                    }
                }, null);
                done.Wait();
            }
        }
    }
}
