/*
 * Provides a blue, underlined label that opens its bindable Url with the system launcher when
 * tapped.
 */
using System;
using Xamarin.Forms;
using Xamarin.Essentials;
namespace bridetix
{
    public class HyperlinkLabel : Label
    {
        public static readonly BindableProperty UrlProperty = BindableProperty.Create("Url", typeof(string), typeof(HyperlinkLabel));

        public string Url
        {
            get { return (string)GetValue(UrlProperty); }
            set { SetValue(UrlProperty, value); }
        }

        public HyperlinkLabel()
        {
            TextDecorations = TextDecorations.Underline;
            TextColor = Color.Blue;

            // The command reads Url at tap time, so a value bound after construction is the one
            // opened.
            GestureRecognizers.Add(new TapGestureRecognizer
            {
                Command = new Command(async () => await Launcher.OpenAsync(Url))
            });
        }
    }
}
