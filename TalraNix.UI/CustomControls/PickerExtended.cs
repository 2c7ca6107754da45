/*
 * Picker that fills its string Items from an object collection and keeps an object SelectedItem in
 * step with SelectedIndex. Setting ItemsSource subscribes to the source's change notifications and
 * builds one display string per element, from ToString or from the property named by
 * DisplayMember. A choice made by the user flows through SelectedIndexChanged into SelectedItem
 * and then runs Command. A SelectedItem set from a binding flows through UpdateSelectedItem back
 * into SelectedIndex, matched by equality or by the property named in SelectedValuePath.
 */
namespace TalraNix.UI.CustomControls
{
    using System;
    using System.Collections;
    using System.Collections.ObjectModel;
    using System.Collections.Specialized;
    using System.Linq;
    using System.Linq.Expressions;
    using System.Reflection;
    using System.Windows.Input;
    using TalraNix.UI.ExtensionMethods;
    using TalraNix.UI.Helpers;
    using Xamarin.Forms;

    public class PickerExtended : Picker
    {
        public static readonly BindableProperty ItemsSourceProperty = BindableProperty.Create<PickerExtended, IEnumerable>(p => p.ItemsSource, default(IEnumerable), propertyChanged: OnItemsSourcePropertyChanged);
        /// <summary>
        /// Two-way by default, so a choice made in the picker is written back to the bound source.
        /// </summary>
        public static readonly BindableProperty SelectedItemProperty = BindableProperty.Create<PickerExtended, object>(p => p.SelectedItem, default(object), propertyChanged: OnSelectedItemPropertyChanged, defaultBindingMode: BindingMode.TwoWay);
        public static readonly BindableProperty CommandProperty = BindableProperty.Create<PickerExtended, ICommand>(p => p.Command, null);
        public static readonly BindableProperty ResetCommandProperty = BindableProperty.Create<PickerExtended, ICommand>(p => p.ResetCommand, null);

        /// <summary>
        /// Name of a property on each element whose value is displayed; when it is empty, the
        /// element's ToString is shown, and a null element shows as an empty string.
        /// </summary>
        public string DisplayMember { get; set; }

        /// <summary>
        /// Name of a property compared between SelectedItem and the elements to find the index;
        /// when it is empty, the element itself is looked up.
        /// </summary>
        public string SelectedValuePath { get; set; }

        public IEnumerable ItemsSource
        {
            get { return (IEnumerable)GetValue(ItemsSourceProperty); }
            set { SetValue(ItemsSourceProperty, value); }
        }

        public object SelectedItem
        {
            get { return GetValue(SelectedItemProperty); }
            set { SetValue(SelectedItemProperty, value); }
        }

        public ICommand Command
        {
            get { return (ICommand)GetValue(CommandProperty); }
            set { SetValue(CommandProperty, value); }
        }

        public ICommand ResetCommand
        {
            get { return (ICommand)GetValue(ResetCommandProperty); }
            set { SetValue(ResetCommandProperty, value); }
        }

        public PickerExtended()
            : base()
        {
            // At construction ItemsSource still holds its null default, so this does nothing;
            // items are built later, when ItemsSource is set.
            this.SubscribeCollectionChange();
            this.SelectedIndexChanged += this.PickerExtended_SelectedIndexChanged;
        }

        private void PickerExtended_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (this.ItemsSource != null)
            {
                // The copy gives positional access: index i of Items matches element i of the
                // source as long as both were filled in the same order.
                var collectionBind = new ObservableCollection<object>(this.ItemsSource.Cast<object>());
                if (collectionBind != null)
                {
                    if (this.SelectedIndex >= 0)
                    {
                        this.SelectedItem = collectionBind.ElementAt(this.SelectedIndex);
                        // Command runs with a null parameter and only for a non-negative index;
                        // clearing the selection sets SelectedItem to null without running it.
                        if (this.Command != null)
                            this.Command.Execute(null);
                    }
                    else
                    {
                        this.SelectedItem = null;
                    }
                }
            }
            else
            {
                // With no source there is nothing to map the index to, so the display strings are
                // cleared.
                if (this.Items != null)
                    this.Items.Clear();
            }
        }

        private static void OnItemsSourcePropertyChanged(BindableObject bindable, IEnumerable oldValue, IEnumerable newValue)
        {
            if (oldValue is INotifyCollectionChanged oldSource)
                oldSource.CollectionChanged -= ((PickerExtended)bindable).ItemsSource_CollectionChanged;
            ((PickerExtended)bindable).SubscribeCollectionChange();
        }

        private void SubscribeCollectionChange()
        {
            if (this.ItemsSource != null)
            {
                // Only sources that raise change notifications are followed after this point; any
                // other source is read once by BuildItems.
                var collectionBind = this.ItemsSource as INotifyCollectionChanged;
                if (collectionBind != null)
                {
                    collectionBind.CollectionChanged += this.ItemsSource_CollectionChanged;
                }

                // A new source replaces the entries; the selection is looked up again in it by BuildItems.
                this.SelectedIndexChanged -= this.PickerExtended_SelectedIndexChanged;
                this.Items.Clear();
                this.SelectedIndexChanged += this.PickerExtended_SelectedIndexChanged;
                this.BuildItems();
            }
        }

        private void ItemsSource_CollectionChanged(object sender, NotifyCollectionChangedEventArgs args) => this.UpdateItems(args);

        private void UpdateItems(NotifyCollectionChangedEventArgs args)
        {
            // A reset only clears the display strings; nothing is rebuilt from the source here.
            if (args.Action == NotifyCollectionChangedAction.Reset)
            {
                this.Items.Clear();
                return;
            }

            if (args.NewItems != null)
            {
                // New elements are appended to the end of Items wherever they sit in the source,
                // so the order stays aligned only while the source grows at its end.
                foreach (object item in args.NewItems)
                {
                    if (String.IsNullOrEmpty(this.DisplayMember))
                    {
                        this.Items.Add((item ?? "").ToString());
                    }
                    else
                    {
                        // The property may be declared on a base type of the element, and a null
                        // value shows as an empty string.
                        var prop = ReflectionHelpers.GetProperty(item.GetType().GetTypeInfo(), this.DisplayMember);
                        this.Items.Add((prop.GetValue(item) ?? "").ToString());
                    }
                }
            }

            if (args.OldItems != null)
            {
                foreach (object item in args.OldItems)
                {
                    if (String.IsNullOrEmpty(this.DisplayMember))
                    {
                        // Removal goes by display text, so when two elements show the same text,
                        // the first matching string in Items is removed.
                        this.Items.Remove((item ?? "").ToString());
                    }
                    else
                    {
                        var prop = ReflectionHelpers.GetProperty(item.GetType().GetTypeInfo(), this.DisplayMember);
                        this.Items.Remove((prop.GetValue(item) ?? "").ToString());
                    }
                }
            }
        }

        /// <summary>
        /// Appends to Items without clearing them first; the flag lets UpdateSelectedItem rebuild
        /// without calling back into itself.
        /// </summary>
        private void BuildItems(bool mustUpdateSeletedItem = true)
        {
            if (this.ItemsSource != null)
            {
                foreach (object item in this.ItemsSource)
                {
                    if (String.IsNullOrEmpty(this.DisplayMember))
                    {
                        this.Items.Add((item ?? "").ToString());
                    }
                    else
                    {
                        // If an element's type has no property named by DisplayMember, the build
                        // throws at that element.
                        var prop = ReflectionHelpers.GetProperty(item.GetType().GetTypeInfo(), this.DisplayMember);
                        if (prop != null)
                        {
                            this.Items.Add((prop.GetValue(item) ?? "").ToString());
                        }
                        else
                        {
                            throw new Exception(String.Format("DisplayMember {0} unknown", this.DisplayMember));
                        }
                    }
                }

                // Restores SelectedIndex for a SelectedItem that was assigned before the items
                // existed.
                if (mustUpdateSeletedItem)
                {
                    this.UpdateSelectedItem();
                }
            }
        }

        private static void OnSelectedItemPropertyChanged(BindableObject bindable, object oldValue, object newValue)
        {
            ((PickerExtended)bindable).UpdateSelectedItem();
        }

        private void UpdateSelectedItem()
        {
            // selecteditem bind and changed
            if ((this.ItemsSource != null) && (this.SelectedItem != null))
            {
                if (String.IsNullOrEmpty(this.SelectedValuePath))
                {
                    // Without SelectedValuePath, the element is located through IndexOf on the
                    // source, so SelectedItem has to be found there as an element.
                    this.SelectedIndex = this.ItemsSource.IndexOf(this.SelectedItem);
                }
                else
                {
                    // The property is resolved on SelectedItem's type and then read from every
                    // element, so all elements need a property of that name.
                    var prop = ReflectionHelpers.GetProperty(this.SelectedItem.GetType().GetTypeInfo(), this.SelectedValuePath);
                    if (prop != null)
                    {
                        foreach (var item in this.ItemsSource)
                        {
                            // Example: with SelectedValuePath Id, a SelectedItem whose Id is 3
                            // selects the first element whose Id is also 3, even when it is a
                            // different instance; with no match, SelectedIndex keeps its old
                            // value.
                            if (object.Equals(prop.GetValue(item), prop.GetValue(this.SelectedItem)))
                            {
                                this.SelectedIndex = this.ItemsSource.IndexOf(item);
                                return;
                            }
                        }
                    }
                    else
                    {
                        throw new Exception(String.Format("SelectedValuePath {0} unknown", this.SelectedValuePath));
                    }
                }
            }
            else if ((this.ItemsSource != null) && (this.SelectedItem == null))
            {
                // A null SelectedItem clears and rebuilds the list with the flag false, because
                // true would call back here while SelectedItem is still null and repeat without
                // end.
                this.Items.Clear();
                this.BuildItems(false);
            }
        }
    }
}
