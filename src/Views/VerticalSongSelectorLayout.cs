/*
 * A vertical scroll view over a centred, zero-spacing stack. The stack is rebuilt with one
 * templated view per item each time ItemsSource is assigned a different value.
 */
using System.Collections;
using System.Collections.Generic;
using Xamarin.Forms;
using MusicalBells.Controls;

namespace MusicalBells.Views
{
    public class VerticalSongSelectorLayout : ScrollView
    {
        private readonly StackLayout _stack;

        /// <summary>
        /// Only a reassignment triggers a rebuild; adding to or removing from the same list, or
        /// assigning it again, leaves the stack unchanged.
        /// </summary>
        public static readonly BindableProperty ItemsSourceProperty =
            BindableProperty.Create<VerticalSongSelectorLayout, IList>(
                view => view.ItemsSource, null, defaultValueCreator: null, coerceValue: null,
                validateValue: null, propertyChanged: (bindableObject, oldValue, newValue) => {((VerticalSongSelectorLayout)bindableObject).ItemsSourceChanged();}, 
                propertyChanging: (bindableObject, oldValue, newValue) => {((VerticalSongSelectorLayout)bindableObject).ItemsSourceChanging();});

        public VerticalSongSelectorLayout()
        {
            Orientation = ScrollOrientation.Vertical;
            _stack = new StackLayout
            {
                Orientation = StackOrientation.Vertical,
                VerticalOptions = LayoutOptions.Center,
                HorizontalOptions = LayoutOptions.Center,
                Spacing = 0
            };
            Content = _stack;
        }

        /// <summary>
        /// This is the stack's own child list, so edits made here last until the next ItemsSource
        /// change clears it.
        /// </summary>
        public IList<View> Children
        {
            get { return _stack.Children; }
        }

        public IList ItemsSource {
            get { return (IList)GetValue (ItemsSourceProperty); }
            set { SetValue (ItemsSourceProperty, value); }
        }

        void ItemsSourceChanging ()
        {
        }

        void ItemsSourceChanged ()
        {
            // ItemTemplate is read here, so it must be set before ItemsSource. A non-empty list
            // with no template throws, and later template changes have no effect until ItemsSource
            // changes.
            _stack.Children.Clear ();
            if (ItemsSource == null)
                return;
            foreach (var item in ItemsSource) {
                // The template must produce a View, or the cast throws.
                var view = (View)ItemTemplate.CreateContent ();
                var bo = view as BindableObject;
                if (bo != null)
                    bo.BindingContext = item;
                _stack.Children.Add (view);
            }
        }

        public DataTemplate ItemTemplate { get; set; }
    }
}
