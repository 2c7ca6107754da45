/*
 * Turns any content into a tappable button. When Content is set, a tap recognizer is attached to
 * it. A tap plays the chosen short animation, runs Command with CommandParameter, then flips
 * IsChecked if the button is a toggle. Change callbacks on IsChecked and Enabled repaint the
 * background and the opacity, and the constructor applies both once. Any exception in the tap
 * handler is swallowed.
 */
namespace TalraNix.UI.CustomControls
{
    using System;
    using System.Runtime.CompilerServices;
    using System.Windows.Input;
    using Xamarin.Forms;

    public class FeedbackButton : ContentView
    {
        #region BINDABLE PROPERTIES

        public static readonly BindableProperty CommandProperty = BindableProperty.Create(nameof(Command), typeof(ICommand), typeof(FeedbackButton));
        public ICommand Command
        {
            get { return (ICommand)GetValue(CommandProperty); }
            set { SetValue(CommandProperty, value); }
        }

        public static readonly BindableProperty CommandParameterProperty = BindableProperty.Create(nameof(CommandParameter), typeof(Object), typeof(FeedbackButton));
        public Object CommandParameter
        {
            get { return GetValue(CommandParameterProperty); }
            set { SetValue(CommandParameterProperty, value); }
        }

        public static readonly BindableProperty IsToggleButtonProperty = BindableProperty.Create(nameof(IsToggleButton), typeof(bool), typeof(FeedbackButton), false);
        public bool IsToggleButton
        {
            get { return (bool)GetValue(IsToggleButtonProperty); }
            set { SetValue(IsToggleButtonProperty, value); }
        }

        /// <summary>
        /// Two-way by default, so a bound source sees the toggle made by a tap. Every change runs
        /// IsCheckedChanged to recolor the background.
        /// </summary>
        public static readonly BindableProperty IsCheckedProperty = BindableProperty.Create(nameof(IsChecked), typeof(bool), typeof(FeedbackButton), false,
            BindingMode.TwoWay, null, IsCheckedChanged);
        public bool IsChecked
        {
            get { return (bool)GetValue(IsCheckedProperty); }
            set { SetValue(IsCheckedProperty, value); }
        }

        /// <summary>
        /// A separate flag from the inherited IsEnabled. Only this one stops taps and dims the
        /// button, and it defaults to true.
        /// </summary>
        public static readonly BindableProperty EnabledProperty = BindableProperty.Create(nameof(Enabled), typeof(bool), typeof(FeedbackButton), true,
            BindingMode.TwoWay, null, EnabledChanged);
        public bool Enabled
        {
            get { return (bool)GetValue(EnabledProperty); }
            set { SetValue(EnabledProperty, value); }
        }

        /// <summary>
        /// Read only when Enabled changes, so a new value takes effect on the next Enabled change.
        /// At the default of 0.5, a disabled button is drawn at half opacity.
        /// </summary>
        public static readonly BindableProperty DisabledOpacityProperty = BindableProperty.Create(nameof(DisabledOpacity), typeof(double), typeof(FeedbackButton), 0.5, 
            BindingMode.TwoWay);
        public double DisabledOpacity
        {
            get { return (double)GetValue(DisabledOpacityProperty); }
            set { SetValue(DisabledOpacityProperty, value); }
        }

        public static readonly BindableProperty CheckedBackgroundColorProperty = BindableProperty.Create(nameof(CheckedBackgroundColor), typeof(Color), typeof(FeedbackButton), Color.Gray);
        public Color CheckedBackgroundColor
        {
            get { return (Color)GetValue(CheckedBackgroundColorProperty); }
            set { SetValue(CheckedBackgroundColorProperty, value); }
        }

        public static readonly BindableProperty FeedbackButtonAnimationOnClickProperty = BindableProperty.Create(nameof(FeedbackButtonAnimationOnClick), typeof(FeedbackButtonAnimation), typeof(FeedbackButton), FeedbackButtonAnimation.Opacity);
        public FeedbackButtonAnimation FeedbackButtonAnimationOnClick
        {
            get { return (FeedbackButtonAnimation)GetValue(FeedbackButtonAnimationOnClickProperty); }
            set { SetValue(FeedbackButtonAnimationOnClickProperty, value); }
        }
        #endregion
        #region SAVED PROPERTIES

        /// <summary>
        /// The background while not checked, kept up to date as BackgroundColor is set; unchecking
        /// restores it.
        /// </summary>
        Color _savedBackgroundColor;
        #endregion
        #region INIT
        public FeedbackButton()
        {
            _savedBackgroundColor = BackgroundColor;
            UpdateEnabledOpacity();
            UpdateIsCheckedBackground();
        }
        #endregion
        #region PROPERTY METHODS

        private static void IsCheckedChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var tb = bindable as FeedbackButton;
            tb.UpdateIsCheckedBackground();
        }


        private void UpdateIsCheckedBackground()
        {
            if (IsChecked)
                BackgroundColor = CheckedBackgroundColor;
            else
                BackgroundColor = _savedBackgroundColor;
        }

        private static void EnabledChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var tb = bindable as FeedbackButton;
            tb.UpdateEnabledOpacity();
        }


        private void UpdateEnabledOpacity()
        {
            if (Enabled)
                Opacity = 1;
            else Opacity = DisabledOpacity;
        }
        #endregion
        #region OTHER METHODS

        /// <summary>
        /// Content belongs to the base class, so its change arrives here by name. Each non-null
        /// assignment adds a fresh recognizer to the new content, and a recognizer on replaced
        /// content stays on that content.
        /// </summary>
        protected override void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            base.OnPropertyChanged(propertyName);
            if (propertyName == nameof(BackgroundColor) && !IsChecked)
                _savedBackgroundColor = BackgroundColor;
            if (propertyName == "Content" && Content != null)
            {
                AddTapGesture();
            }
        }

        void AddTapGesture()
        {
            var tapGesture = new TapGestureRecognizer();
            // Enabled is checked at tap time, so disabling the button after its content is set
            // still blocks taps. Nothing awaits this async handler.
            tapGesture.Tapped += async (sender, e) =>
            {
                if (!Enabled)
                    return;

                // Any exception from the command or from the awaited animations is caught and
                // dropped. If it happens before the toggle step, IsChecked is left unchanged.
                try
                {
                    switch (FeedbackButtonAnimationOnClick)
                    {
                        case FeedbackButtonAnimation.None:
                            if (Command != null)
                                Command.Execute(CommandParameter);
                            break;
                        // Fades from the current opacity to 0.3 over 100 ms in 16 ms steps. Commit
                        // returns at once, so the command runs only in the finished callback, once
                        // Opacity is put back to the enabled value of 1.
                        case FeedbackButtonAnimation.Opacity:
                            var opacityAnimation = new Xamarin.Forms.Animation(
                                                       f => Opacity = f, Opacity, 0.3,
                                                       Easing.Linear
                                                   );

                            opacityAnimation.Commit(this, "Opacity", 16, 100, null,
                                (d, f) =>
                                {
                                    try
                                    {
                                        Opacity = 1;

                                        if (Command != null)
                                            Command.Execute(CommandParameter);
                                    }
                                    catch { }
                                });

                            break;
                        case FeedbackButtonAnimation.Rotation:

                            // A centered anchor makes the spin turn about the middle of the
                            // button.
                            AnchorX = 0.5;
                            AnchorY = 0.5;
                            // Spins from the current rotation to 360 degrees. Resetting Rotation
                            // to 0 afterwards lets the next tap again turn a full circle.
                            var ani = new Xamarin.Forms.Animation(
                                                      f => Rotation = f, Rotation, 360,
                                                      Easing.Linear
                                                  );

                            ani.Commit(this, "Rotation", 16, 100, null,
                                (d, f) =>
                                {
                                    try
                                    {
                                        Rotation = 0;

                                        if (Command != null)
                                            Command.Execute(CommandParameter);
                                    }
                                    catch { }
                                });

                            break;
                        case FeedbackButtonAnimation.Translation:
                            // Nudges 2 units right and 2 up, then back, taking 50 ms each. Both
                            // moves are awaited, so the command runs only once the content is back
                            // in place.
                            await this.TranslateTo(2, -2, 50);
                            await this.TranslateTo(0, 0, 50);

                            if (Command != null)
                                Command.Execute(CommandParameter);
                            break;
                        case FeedbackButtonAnimation.Scale:
                            // Shrinks to 97% in 50 ms and regrows in 100 ms before the command
                            // runs.
                            await this.ScaleTo(0.97, 50, Easing.Linear);
                            await this.ScaleTo(1, 100, Easing.Linear);
                            if (Command != null)
                                Command.Execute(CommandParameter);
                            break;
                    }

                    // For Opacity and Rotation the animation was only started, so this toggle
                    // happens before the command runs in the finished callback. In the other cases
                    // it follows the command.
                    if (IsToggleButton)
                        IsChecked = !IsChecked;
                }
                catch
                {
                }
            };
            // The recognizer goes on the content view rather than on this ContentView itself.
            Content.GestureRecognizers.Add(tapGesture);
        }
        #endregion
    }
}
