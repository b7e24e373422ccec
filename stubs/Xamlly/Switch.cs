// Stand-in for Xamlly.XamllyControls.Switch (package not served here): a rounded button that shows
// OnText on OnColor or OffText on OffColor; a tap toggles IsOn.
using Xamarin.Forms;

namespace Xamlly.XamllyControls
{
    public class Switch : ContentView
    {
        public static readonly BindableProperty IsOnProperty = Create(nameof(IsOn), typeof(bool), false, BindingMode.TwoWay);
        public static readonly BindableProperty CornerRadiusProperty = Create(nameof(CornerRadius), typeof(float), 0f);
        public static readonly BindableProperty ButtonWidthProperty = Create(nameof(ButtonWidth), typeof(double), -1d);
        public static readonly BindableProperty OnColorProperty = Create(nameof(OnColor), typeof(Color), Color.Default);
        public static readonly BindableProperty OffColorProperty = Create(nameof(OffColor), typeof(Color), Color.Default);
        public static readonly BindableProperty OnTextProperty = Create(nameof(OnText), typeof(string), null);
        public static readonly BindableProperty OffTextProperty = Create(nameof(OffText), typeof(string), null);

        readonly Label label = new Label { HorizontalTextAlignment = TextAlignment.Center, VerticalTextAlignment = TextAlignment.Center, TextColor = Color.White };
        readonly Frame frame = new Frame { Padding = 0, HasShadow = false };

        public bool IsOn { get => (bool)GetValue(IsOnProperty); set => SetValue(IsOnProperty, value); }
        public float CornerRadius { get => (float)GetValue(CornerRadiusProperty); set => SetValue(CornerRadiusProperty, value); }
        public double ButtonWidth { get => (double)GetValue(ButtonWidthProperty); set => SetValue(ButtonWidthProperty, value); }
        public Color OnColor { get => (Color)GetValue(OnColorProperty); set => SetValue(OnColorProperty, value); }
        public Color OffColor { get => (Color)GetValue(OffColorProperty); set => SetValue(OffColorProperty, value); }
        public string OnText { get => (string)GetValue(OnTextProperty); set => SetValue(OnTextProperty, value); }
        public string OffText { get => (string)GetValue(OffTextProperty); set => SetValue(OffTextProperty, value); }

        public Switch()
        {
            frame.Content = label;
            Content = frame;
            GestureRecognizers.Add(new TapGestureRecognizer { Command = new Command(() => IsOn = !IsOn) });
        }

        static BindableProperty Create(string name, System.Type type, object defaultValue, BindingMode mode = BindingMode.OneWay) =>
            BindableProperty.Create(name, type, typeof(Switch), defaultValue, mode, propertyChanged: Refresh);

        static void Refresh(BindableObject bindable, object oldValue, object newValue)
        {
            var view = (Switch)bindable;
            view.label.Text = view.IsOn ? view.OnText : view.OffText;
            view.frame.BackgroundColor = view.IsOn ? view.OnColor : view.OffColor;
            view.frame.CornerRadius = view.CornerRadius;
            view.frame.WidthRequest = view.ButtonWidth;
        }
    }
}
