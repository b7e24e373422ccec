// The host: starts the app as Android does (the launcher activity is created, then OnCreate) and
// prints what the app then shows.
using System;
using System.Threading;
using Android.App;
using bridetix.Droid;
using Xamarin.Forms;

new Instrumentation().CallActivityOnCreate(new MainActivity(), null);
Thread.Sleep(TimeSpan.FromSeconds(1));

var page = Shell.Current.CurrentPage;
Console.WriteLine($"route: {Shell.Current.CurrentState.Location}");
Console.WriteLine($"page: {page.Title}");
if (page is bridetix.Views.RegisterPage)
{
    Console.WriteLine($"設備ID: {page.FindByName<Label>("LblDeviceID").Text}");
    Console.WriteLine($"軟體ID: {page.FindByName<Label>("lblPelriRelGann9ID").Text}");
    Console.WriteLine($"email: {page.FindByName<Entry>("TxtRegisterEmail").Text}");
}
