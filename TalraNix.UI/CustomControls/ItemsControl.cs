/*
 * Renders every element of a bound collection as a view built from ItemTemplate and stacks those
 * views in a StackLayout that becomes the control's content. Setting ItemsSource calls
 * ItemsSourceChanged, which calls BuildStackLayout. BuildStackLayout discards the old layout and
 * calls CreateViewForItem once per element. Each created view gets its element as binding context
 * and a tap recognizer. On a tap the view dims and ItemClickCommand runs with that element, unless
 * IsReadOnly is set.
 */
namespace TalraNix.UI.CustomControls
{
    using System;
    using System.Collections.ObjectModel;
    using System.Linq;
    using System.Windows.Input;
    using Xamarin.Forms;

    public class ItemsControl : ContentView
    {
        public static readonly BindableProperty ItemsSourceProperty = BindableProperty.Create(nameof(ItemsSource), typeof(System.Collections.IEnumerable), typeof(ItemsControl), null, propertyChanged: ItemsSourceChanged);
        public static readonly BindableProperty ItemTemplateProperty = BindableProperty.Create(nameof(ItemTemplate), typeof(DataTemplate), typeof(ItemsControl));
        public static BindableProperty ItemClickCommandProperty = BindableProperty.Create(nameof(ItemClickCommand), typeof(ICommand), typeof(ItemsControl));
        /// <summary>
        /// Checked when a tap happens, so changing it affects rows that already exist without a
        /// rebuild.
        /// </summary>
        public static readonly BindableProperty IsReadOnlyProperty = BindableProperty.Create(nameof(IsReadOnly), typeof(bool), typeof(ItemsControl), false);
        /// <summary>
        /// Read only while the stack is built, as is Spacing, so a change shows up on the next
        /// rebuild of the rows.
        /// </summary>
        public static readonly BindableProperty OrientationProperty = BindableProperty.Create(nameof(Orientation), typeof(StackOrientation), typeof(ItemsControl), StackOrientation.Vertical);
        public static readonly BindableProperty SpacingProperty = BindableProperty.Create(nameof(Spacing), typeof(double), typeof(ItemsControl), (double)0);
        
        public System.Collections.IEnumerable ItemsSource
        {
            get { return (System.Collections.IEnumerable)GetValue(ItemsSourceProperty); }
            set { SetValue(ItemsSourceProperty, value); }
        }

        public DataTemplate ItemTemplate
        {
            get { return (DataTemplate)GetValue(ItemTemplateProperty); }
            set { SetValue(ItemTemplateProperty, value); }
        }

        public ICommand ItemClickCommand
        {
            get { return (ICommand)GetValue(ItemClickCommandProperty); }
            set { SetValue(ItemClickCommandProperty, value); }
        }

        public bool IsReadOnly
        {
            get { return (bool)GetValue(IsReadOnlyProperty); }
            set { SetValue(IsReadOnlyProperty, value); }
        }

        public StackOrientation Orientation
        {
            get { return (StackOrientation)GetValue(OrientationProperty); }
            set { SetValue(OrientationProperty, value); }
        }

        public double Spacing
        {
            get { return (double)GetValue(SpacingProperty); }
            set { SetValue(SpacingProperty, value); }
        }

        public ItemsControl()
        {

        }

        private static void ItemsSourceChanged(BindableObject bindable, object oldValue, object newValue)
        {
            ItemsControl control = bindable as ItemsControl;

            // Only a non-null new value rebuilds the rows; assigning null leaves the views built
            // from the previous source on screen.
            if (control.ItemsSource != null)
            {
                var collectionBind = control.ItemsSource as System.Collections.Specialized.INotifyCollectionChanged ?? new ObservableCollection<object>(control.ItemsSource.Cast<object>());

                if (collectionBind != null)
                {
                    collectionBind.CollectionChanged += (sender, e) => { control.BuildStackLayout(); };
                    // CreateViewForItem reads ItemTemplate for every element, so the template must
                    // already be set when a non-empty source arrives, or the build fails on a null
                    // template.
                    control.BuildStackLayout();
                }
                else
                {
                    throw new Exception("Attention, ItemsSource must be an ObservableCollection");
                }
            }
        }

        private void BuildStackLayout()
        {
            // Clearing Content first detaches the previous rows before the new stack is filled;
            // every rebuild recreates all views rather than updating them in place.
            Content = null;
            var slContainer = new StackLayout()
            {
                Spacing = Spacing,
                Orientation = Orientation
            };

            foreach (var item in this.ItemsSource)
            {
                slContainer.Children.Add(CreateViewForItem(item));
            }

            Content = slContainer;
        }

        protected virtual View CreateViewForItem(object item)
        {
            // Each call creates a fresh view from the template, so no two rows share a view
            // instance.
            var content = ItemTemplate.CreateContent();

            if (!(content is View || content is ViewCell))
            {
                throw new Exception("DataTemplate Invalid");
            }

            // A ViewCell template is unwrapped to its View, so a template written for list cells
            // also works here.
            View view = content as View ?? ((ViewCell)content).View;
            view.BindingContext = item;

            TapGestureRecognizer tapClick = new TapGestureRecognizer();
            tapClick.Tapped += (sender, e) =>
            {
                if (!IsReadOnly)
                {
                    // The dim to 0.3 opacity and the animated fade back to 1 give tap feedback;
                    // the command runs between them and receives the element bound to this row.
                    view.Opacity = 0.3;
                    if (ItemClickCommand != null)
                    {
                        ItemClickCommand.Execute(item);
                    }

                    view.FadeTo(1);
                }
            };

            view.GestureRecognizers.Add(tapClick);

            return view;
        }
    }
}
