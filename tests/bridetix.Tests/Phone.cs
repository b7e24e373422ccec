/*
 * Drives the app for every test. Start resets the app's statics and points the data folder at a
 * new temp directory. It then runs optional setup, such as saving a profile, creates MainActivity
 * and waits until the current page has a width. Find, All and Click reach into the shell's current
 * page, and Until polls a condition for up to 15 seconds. LicenceServer hosts a gRPC server on a
 * free localhost port with only the handlers given and writes that port to App.ServerPort; tests
 * create it before calling Start.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Android.App;
using bridetix.Droid;
using Google.Protobuf;
using Grpc.Core;
using PelriRelAuthServer;
using Xamarin.Forms;

// The app keeps its state in statics, as on a phone: one test at a time.
[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

namespace bridetix.Tests
{
    /// <summary>Starts the app on the stand-in device as the launch example does, each time on a fresh data folder.</summary>
    static class Phone
    {
        /// <summary>
        /// beforeStart receives the new data folder path and runs after the reset but before the
        /// activity exists, so anything it saves is in place when the app starts.
        /// </summary>
        public static MainActivity Start(Action<string> beforeStart = null)
        {
            var data = Directory.CreateTempSubdirectory("bridetix-").FullName;
            // On .NET under Linux the local application data folder follows XDG_DATA_HOME, so each
            // Start begins with an empty folder.
            Environment.SetEnvironmentVariable("XDG_DATA_HOME", data);
            // A new process would start with these.
            App.DeviceID = string.Empty;
            App.flaglogonstatus = false;
            // Tests that want an alert declined must set AlertAnswer after calling Start.
            Forms.AlertAnswer = true;
            Forms.Alerts.Clear();
            Xamarin.Essentials.Launcher.Opened.Clear();
            Android.Content.Context.StartedActivities.Clear();
            beforeStart?.Invoke(data);
            var activity = new MainActivity();
            // Runs OnCreate with a null bundle, as on a first launch.
            new Instrumentation().CallActivityOnCreate(activity, null);
            // The ?. keeps the check false while there is no current page, so polling continues
            // instead of throwing.
            Until(() => Shell.Current.CurrentPage?.Width > 0);
            return activity;
        }

        // The saved registration logs in from the register page, which stops its indicator once the Shell has finished going to the main page.
        public static void UntilLoggedIn()
        {
            Until(() => Shell.Current.CurrentPage is bridetix.Views.MainPage);
            // Reaches the register page through the first shell item even though the main page is
            // now current.
            var register = ((IShellContentController)Shell.Current.Items[0].CurrentItem.CurrentItem).Page;
            Until(() => !register.FindByName<ActivityIndicator>("defaultActivityIndicator").IsRunning);
        }

        /// <summary>
        /// Either id may be null; tests pass null for the one that should be unset.
        /// </summary>
        public static void SaveProfile(string registerID, string tmpID)
        {
            var storage = new RedCorners.Components.ObjectStorage<Profile>();
            storage.Data.registerID = registerID;
            storage.Data.tmpID = tmpID;
            storage.Save();
        }

        /// <summary>
        /// Returns whatever FindByName gives for the name on the current page, cast to T.
        /// </summary>
        public static T Find<T>(string name) => Shell.Current.CurrentPage.FindByName<T>(name);

        /// <summary>
        /// Depth-first walk over logical children, starting at the current page when no element is
        /// given. It is lazy, so the tree is read while the caller enumerates.
        /// </summary>
        public static IEnumerable<T> All<T>(Element element = null)
        {
            foreach (var child in ((IElementController)(element ?? Shell.Current.CurrentPage)).LogicalChildren)
            {
                if (child is T found)
                    yield return found;
                foreach (var inner in All<T>(child))
                    yield return inner;
            }
        }

        /// <summary>
        /// Raises the button's click through its controller, with no rendered tap.
        /// </summary>
        public static void Click(string name) => ((IButtonController)Find<Button>(name)).SendClicked();

        /// <summary>
        /// Checks every 20 ms; after 15 seconds it throws a TimeoutException that names the current
        /// route.
        /// </summary>
        public static void Until(Func<bool> condition)
        {
            var clock = Stopwatch.StartNew();
            while (!condition())
            {
                if (clock.Elapsed > TimeSpan.FromSeconds(15))
                    throw new TimeoutException($"the app did not get there; it is on {Route}");
                Thread.Sleep(20);
            }
        }

        public static string Route => Shell.Current.CurrentState.Location.ToString();

        /// <summary>
        /// Null when no alert has been shown since Start.
        /// </summary>
        public static string LastAlert => Forms.Alerts.LastOrDefault()?.Message;
    }

    /// <summary>The test's own licence server: answers as the test says, and App.ServerPort points at it.</summary>
    sealed class LicenceServer : IDisposable
    {
        readonly Server server;

        /// <summary>
        /// A handler left null is not registered, so the gRPC server answers a call to it with
        /// Unimplemented.
        /// </summary>
        public LicenceServer(Func<AuthRequest, AuthReply> auth = null, Func<BigScaleRequest, BigScaleReply> bigScale = null)
        {
            var service = ServerServiceDefinition.CreateBuilder();
            if (auth != null)
                service.AddMethod(Method<AuthRequest, AuthReply>("RallaFen", "Gann9SquareAuth"), (request, context) => Task.FromResult(auth(request)));
            if (bigScale != null)
                service.AddMethod(Method<BigScaleRequest, BigScaleReply>("ECAuth", "BigScale"), (request, context) => Task.FromResult(bigScale(request)));
            // Port 0 lets the system choose a free port; its number is read from BoundPort after
            // Start.
            server = new Server { Services = { service.Build() }, Ports = { new ServerPort("localhost", 0, ServerCredentials.Insecure) } };
            server.Start();
            App.ServerPort = server.Ports.Single().BoundPort;
        }

        /// <summary>
        /// The full service name becomes PelriRelAuthServer.RallaFen or PelriRelAuthServer.ECAuth.
        /// It must match what the app's client calls, or the call finds no method.
        /// </summary>
        static Method<TRequest, TReply> Method<TRequest, TReply>(string service, string name)
            where TRequest : IMessage<TRequest>, new() where TReply : IMessage<TReply>, new() =>
            new Method<TRequest, TReply>(MethodType.Unary, "PelriRelAuthServer." + service, name, Marshal<TRequest>(), Marshal<TReply>());

        /// <summary>
        /// Serialises messages to protobuf bytes and parses them back with a parser for T.
        /// </summary>
        static Marshaller<T> Marshal<T>() where T : IMessage<T>, new() =>
            Marshallers.Create(message => message.ToByteArray(), new MessageParser<T>(() => new T()).ParseFrom);

        /// <summary>
        /// KillAsync cancels calls still running; Wait blocks until the server has stopped before
        /// the next test begins.
        /// </summary>
        public void Dispose() => server.KillAsync().Wait();
    }
}
