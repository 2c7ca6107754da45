/*
 * Builds a floating menu anchored to the bottom-right of its area. A main button made from
 * MainButtonTemplate sits above a grid of item views, which are generated from ItemsSource with
 * ItemTemplate or ItemTemplateSelector. Each tap on the button calls OpenCloseMenu, which runs the
 * staggered item animations, a short scale pulse and a full-turn rotation at the same time.
 * AnimateMenuItems picks open or close from _isOpened and flips that flag only after its last item
 * has started. Items added to or removed from an observable ItemsSource are mirrored into the item
 * grid.
 */
using System;
using System.Collections;
using System.Collections.Specialized;
using System.Collections.Generic;
using Xamarin.Forms;
using System.Threading.Tasks;

namespace TalraNix.UI.CustomControls
{
    public class CircularMenu : ContentView
    {
        /// <summary>
        /// Root layout. It holds the item grid and, added after it, the main button, so the button
        /// draws above the items in the same cell.
        /// </summary>
        private readonly Grid _mainGrid;
        /// <summary>
        /// Holds one view per ItemsSource entry. Child index i sets the item's angle, spacing and
        /// stagger order.
        /// </summary>
        private readonly Grid _menuItemsGrid;
        private FeedbackButton _mainButton;
        /// <summary>
        /// Tells AnimateMenuItems and OpenCloseMenu which direction the next tap goes.
        /// </summary>
        private bool _isOpened;
        /// <summary>
        /// Full tap pulse in milliseconds, split into two 50 ms halves.
        /// </summary>
        private uint _mainButtonScaleAnimationLength = 100;

        private DataTemplate _mainButtonTemplate;
        public IList ItemsSource
        {
            get { return (IList)GetValue(ItemsSourceProperty); }
            set { SetValue(ItemsSourceProperty, value); }
        }
        public double Distance
        {
            get { return (double)GetValue(DistanceProperty); }
            set { SetValue(DistanceProperty, value); }
        }
        public uint AnimationLength
        {
            get { return (uint)GetValue(AnimationLengthProperty); }
            set { SetValue(AnimationLengthProperty, value); }
        }
        public DataTemplate MainButtonTemplate
        {
            get { return _mainButtonTemplate; }
            // Each assignment builds a new button and adds it to the root grid. The template must
            // be non-null because CreateContent is called on it at once.
            set
            {
                _mainButtonTemplate = value;
                _mainButton = new FeedbackButton
                {
                    Command = new Command(() =>
                    {
                        OpenCloseMenu();
                    }),
                    Content = (View)value.CreateContent()
                };
                _mainGrid.Children.Add(_mainButton);
            }
        }
        public bool AnimateFromCenter
        {
            get { return (bool)GetValue(AnimateFromCenterProperty); }
            set { SetValue(AnimateFromCenterProperty, value); }
        }
        public bool IsLinear
        {
            get { return (bool)GetValue(IsLinearProperty); }
            set { SetValue(IsLinearProperty, value); }
        }
        public bool AreItemAnimationsReversed
        {
            get { return (bool)GetValue(AreItemAnimationsReversedProperty); }
            set { SetValue(AreItemAnimationsReversedProperty, value); }
        }
        public bool IsAnimationLinear
        {
            get { return (bool)GetValue(IsAnimationLinearProperty); }
            set { SetValue(IsAnimationLinearProperty, value); }
        }
        /// <summary>
        /// These are plain properties, not bindable ones, and are read only while item views are
        /// built, so set them before ItemsSource is assigned.
        /// </summary>
        public DataTemplate ItemTemplate { get; set; }
        public DataTemplateSelector ItemTemplateSelector { get; set; }
        public CircularMenu()
        {
            _mainGrid = new Grid
            {
                HorizontalOptions = LayoutOptions.End,
                VerticalOptions = LayoutOptions.End,
            };
            _menuItemsGrid = new Grid
            {
                HorizontalOptions = LayoutOptions.End,
                VerticalOptions = LayoutOptions.End,
            };
            _mainGrid.Children.Add(_menuItemsGrid);
            Content = _mainGrid;
        }
        /// <summary>
        /// Rebuilds the item grid from scratch on every ItemsSource assignment, then listens for
        /// changes if the list is observable.
        /// </summary>
        private void ItemsSourceChanged()
        {
            _menuItemsGrid.Children.Clear();
            foreach (var item in ItemsSource ?? new object[0])
            {
                View itemToAdd = GenerateMenuItem(item);
                _menuItemsGrid.Children.Add(itemToAdd);
            }
            var obsc = ItemsSource as INotifyCollectionChanged;
            if (obsc != null)
            {
                obsc.CollectionChanged += Obsc_CollectionChanged;
            }
        }
        private View GenerateMenuItem(object item)
        {
            View itemToAdd = null;
            // A selector, when set, takes precedence over ItemTemplate.
            if (ItemTemplateSelector != null)
            {
                // The container argument is null, so a selector cannot rely on it.
                itemToAdd = (View)ItemTemplateSelector.SelectTemplate(item, null).CreateContent();
            }
            else
            {
                itemToAdd = (View)ItemTemplate.CreateContent();
            }
            itemToAdd.BindingContext = item;
            itemToAdd.Opacity = 0;
            itemToAdd.InputTransparent = true;
            // Items start hidden, ignore touches and sit Distance above the anchor, the same place
            // a close leaves them when AnimateFromCenter is false.
            itemToAdd.TranslationY = -Distance;
            return itemToAdd;
        }
        /// <summary>
        /// Only Add and Remove are mirrored, and added items are always appended whatever their
        /// list index.
        /// </summary>
        private void Obsc_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            if (e.Action == NotifyCollectionChangedAction.Add)
            {
                foreach (var item in e.NewItems)
                {
                    View itemToAdd = GenerateMenuItem(item);
                    _menuItemsGrid.Children.Add(itemToAdd);
                }
            }
            else if (e.Action == NotifyCollectionChangedAction.Remove)
            {
                // Matches are collected first, because removing from Children while enumerating it
                // would break the enumeration.
                List<BindableObject> toRemove = new List<BindableObject>();
                foreach (var item in e.OldItems)
                {
                    foreach (var existing in _menuItemsGrid.Children)
                    {
                        // The object == here compares by reference.
                        if (existing.BindingContext == item)
                        {
                            toRemove.Add(existing);
                        }
                    }
                }
                foreach (var item in toRemove)
                {
                    _menuItemsGrid.Children.Remove(item as View);
                }
            }
        }

        #region Circular Animation
        /// <summary>
        /// Example: 150 degrees gives 5π/6, about 2.618.
        /// </summary>
        private double DegreesToRadians(double degrees)
        {
            return (degrees * Math.PI) / 180;
        }
        /// <summary>
        /// Both helpers are async void and run alongside the rotation. While items are still being
        /// staggered, _isOpened still holds its state from before this tap.
        /// </summary>
        private async void OpenCloseMenu()
        {
            AnimateMenuItems();
            MainButtonClickEffectAnimation();
            if (!_isOpened)
            {
                // Opening turns to -360 over 1.5 × AnimationLength, e.g. 225 ms for 150.
                await _mainButton.RotateTo(_isOpened ? 0 : -360, AnimationLength + AnimationLength / 2);
            }
            else
            {
                // Closing turns back to 0 across the whole stagger. The last item starts (Count -
                // 1) × AnimationLength / 2 in and runs AnimationLength, so 4 items at 150 ms give
                // 150 + 225 = 375 ms.
                await _mainButton.RotateTo(_isOpened ? 0 : -360, (uint)(AnimationLength + ((_menuItemsGrid.Children.Count - 1) * AnimationLength / 2)));
            }
        }
        private async void MainButtonClickEffectAnimation()
        {
            await _mainButton.ScaleTo(1.2, _mainButtonScaleAnimationLength / 2);
            await _mainButton.ScaleTo(1d, _mainButtonScaleAnimationLength / 2);
        }
        /// <summary>
        /// Opening walks items forward, or backward when reversed, and closing walks the opposite
        /// way, so the last item out is first back. Each item waits AnimationLength / 2 after the
        /// previous, so neighbours overlap by half.
        /// </summary>
        private async void AnimateMenuItems()
        {
            if (!_isOpened)
            {
                for (int i = AreItemAnimationsReversed ? _menuItemsGrid.Children.Count - 1 : 0; AreItemAnimationsReversed ? i >= 0 : i < _menuItemsGrid.Children.Count; i = AreItemAnimationsReversed ? i - 1 : i + 1)
                {
                    var item = _menuItemsGrid.Children[i];
                    item.InputTransparent = false;
                    int startAngle = 180;
                    // Integer math spreads angles from 180 toward 90. With 4 items the step is 90
                    // / 3 = 30, giving 180, 150, 120, 90. With 5 items the step is 90 / 4 = 22, so
                    // the last item lands at 92.
                    int angle = startAngle - ((startAngle / 2) / Math.Max(1, _menuItemsGrid.Children.Count - 1)) * i;

                    double targetX = 0, targetY = 0;
                    if (IsLinear)
                    {
                        // Items are spaced evenly to the left and Y stays 0. With Distance 80 and
                        // 4 items they go to -20, -40, -60, -80.
                        targetX = -(Distance / _menuItemsGrid.Children.Count * (i + 1));
                    }
                    else
                    {
                        // Angle 180 puts an item Distance to the left and 90 puts it straight up,
                        // filling the upper-left quarter.
                        targetX = Distance * Math.Cos(DegreesToRadians(angle));
                        targetY = -(Distance * Math.Sin(DegreesToRadians(angle)));
                    }

                    Animation animation = new Animation();
                    // For the first 10% TranslationX runs from the item's width to 0. Then X and Y
                    // move to the target while opacity rises across the whole run. Different X and
                    // Y easings curve the path unless IsAnimationLinear is set.
                    Animation hideAnimation = new Animation(v => item.TranslationX = v, item.Width, 0, Easing.Linear);
                    Animation animationX = new Animation(v => item.TranslationX = v, 0, targetX, IsAnimationLinear ? Easing.Linear : Easing.SinOut);
                    // Starts from 0 when AnimateFromCenter is set, otherwise from the -Distance
                    // resting offset.
                    Animation animationY = new Animation(v => item.TranslationY = v, AnimateFromCenter ? 0 : -Distance, targetY, IsAnimationLinear ? Easing.Linear : Easing.SinIn);
                    Animation opacityAnimation = new Animation(v => item.Opacity = v, 0, 1, Easing.Linear);

                    animation.Add(0, 0.1, hideAnimation);
                    animation.Add(0.1, 1, animationX);
                    animation.Add(0.1, 1, animationY);
                    animation.Add(0, 1, opacityAnimation);

                    // Uses 16 ms frames and lasts AnimationLength. Open and close share this name
                    // on each item.
                    animation.Commit(item, "Animation", 16, AnimationLength);
                    // With the default of 150 ms, the next item starts 75 ms later.
                    await Task.Delay((int)AnimationLength / 2);
                }
            }
            else
            {
                for (int i = AreItemAnimationsReversed ? 0 : _menuItemsGrid.Children.Count - 1; AreItemAnimationsReversed ? i < _menuItemsGrid.Children.Count : i >= 0; i = AreItemAnimationsReversed ? i + 1 : i - 1)
                {
                    var item = _menuItemsGrid.Children[i];
                    item.InputTransparent = true;
                    int startAngle = 180;
                    int angle = startAngle - ((startAngle / 2) / Math.Max(1, _menuItemsGrid.Children.Count - 1)) * i;

                    double targetX = 0, targetY = 0;
                    if (IsLinear)
                    {
                        targetX = -(Distance / _menuItemsGrid.Children.Count * (i + 1));
                    }
                    else
                    {
                        targetX = Distance * Math.Cos(DegreesToRadians(angle));
                        targetY = -(Distance * Math.Sin(DegreesToRadians(angle)));
                    }

                    Animation animation = new Animation();
                    // Its start value is read here, so it begins from TranslationX as it stands
                    // when closing starts.
                    Animation showAnimation = new Animation(v => item.TranslationX = v, item.TranslationX, item.Width, Easing.Linear);
                    // Easings are swapped from opening, so over the first 90% each axis retraces
                    // its outbound curve in reverse. Opacity stays at 1 until the last 10%.
                    Animation animationX = new Animation(v => item.TranslationX = v, targetX, 0, IsAnimationLinear ? Easing.Linear : Easing.SinIn);
                    Animation animationY = new Animation(v => item.TranslationY = v, targetY, AnimateFromCenter ? 0 : -Distance, IsAnimationLinear ? Easing.Linear : Easing.SinOut);
                    Animation opacityAnimation = new Animation(v => item.Opacity = v, 1, 0, Easing.Linear);

                    animation.Add(0.9, 1, showAnimation);
                    animation.Add(0, 0.9, animationX);
                    animation.Add(0, 0.9, animationY);
                    animation.Add(0.9, 1, opacityAnimation);

                    animation.Commit(item, "Animation", 16, AnimationLength);
                    await Task.Delay((int)AnimationLength / 2);
                }
            }
            // The flag flips only after every item has started and the final delay has passed.
            _isOpened = !_isOpened;
        }
        #endregion

        /// <summary>
        /// Assigning a new list rebuilds every item view.
        /// </summary>
        public static readonly BindableProperty ItemsSourceProperty = BindableProperty.Create(nameof(ItemsSource), typeof(IList), typeof(CircularMenu), defaultValue: null, defaultBindingMode: BindingMode.TwoWay, propertyChanged: (bindableObject, oldValue, newValue) =>
        {
            var control = (CircularMenu)bindableObject;
            if (oldValue is INotifyCollectionChanged oldList)
                oldList.CollectionChanged -= control.Obsc_CollectionChanged;
            control.ItemsSourceChanged();
        });

        /// <summary>
        /// The casts make each boxed default match its property type, which the getters' unboxing
        /// casts require. The defaults are 80 and 150 ms.
        /// </summary>
        public static readonly BindableProperty DistanceProperty =
            BindableProperty.Create(nameof(Distance), typeof(double), typeof(CircularMenu), defaultValue: (double)80, defaultBindingMode: BindingMode.TwoWay);
        public static readonly BindableProperty AnimationLengthProperty =
            BindableProperty.Create(nameof(AnimationLength), typeof(uint), typeof(CircularMenu), defaultValue: (uint)150, defaultBindingMode: BindingMode.TwoWay);
        public static readonly BindableProperty AnimateFromCenterProperty =
            BindableProperty.Create(nameof(AnimateFromCenter), typeof(bool), typeof(CircularMenu), defaultValue: false, defaultBindingMode: BindingMode.TwoWay);
        public static readonly BindableProperty IsLinearProperty =
            BindableProperty.Create(nameof(IsLinear), typeof(bool), typeof(CircularMenu), defaultValue: false, defaultBindingMode: BindingMode.TwoWay);
        public static readonly BindableProperty AreItemAnimationsReversedProperty =
            BindableProperty.Create(nameof(AreItemAnimationsReversed), typeof(bool), typeof(CircularMenu), defaultValue: false, defaultBindingMode: BindingMode.TwoWay);
        public static readonly BindableProperty IsAnimationLinearProperty =
            BindableProperty.Create(nameof(IsAnimationLinear), typeof(bool), typeof(CircularMenu), defaultValue: false, defaultBindingMode: BindingMode.TwoWay);
    }
}
