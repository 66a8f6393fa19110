/*
 * Shows a main image that fills the layout, with a small overlay in its top-right corner that
 * Locked shows or hides; the overlay is a lock icon by default. Taps on either image are re-raised
 * as Tapped, with this control as sender. Aspect and Scale are passed on to both images, Source to
 * the main image and OverlaySource to the overlay. HandleDown raises TouchDown and drops any call
 * that arrives while an earlier one is still being handled.
 */
using System;
using Xamarin.Forms;

namespace MusicalBells.Views
{
    public class UnlockableImage : AbsoluteLayout
    {
        protected Image MainImage { get; set; }
        protected Image OverlayImage{ get; set; }
        protected bool _Locked;
        /// <summary>
        /// The setter touches OverlayImage, so it may only run once the images exist, as in the
        /// constructor.
        /// </summary>
        public bool Locked
        {
            get { return _Locked; }
            set
            {
                _Locked = value;
                OverlayImage.IsVisible = _Locked;
            }
        }

        public static readonly BindableProperty AspectProperty =
			BindableProperty.Create (
				propertyName: "Aspect", 
				returnType: typeof(Aspect), 
				declaringType: typeof(UnlockableImage), 
				defaultValue: default(Aspect), 
				defaultBindingMode: BindingMode.OneWay, 
				propertyChanged: (bindable, oldValue, newValue) => {
                    var control = bindable as UnlockableImage;
                    control.MainImage.Aspect = (Aspect)newValue;
                    control.OverlayImage.Aspect = (Aspect)newValue;
				});

        public Aspect Aspect {
			get { return (Aspect)GetValue (AspectProperty); }
			set { SetValue (AspectProperty, value); }
		}

        /// <summary>
        /// The default is 1, so both images start unscaled.
        /// </summary>
        public static readonly BindableProperty ScaleProperty =
			BindableProperty.Create (
				propertyName: "Scale", 
				returnType: typeof(double), 
				declaringType: typeof(UnlockableImage), 
				defaultValue: 1.0, 
				defaultBindingMode: BindingMode.OneWay, 
				propertyChanged: (bindable, oldValue, newValue) => {
                    var control = bindable as UnlockableImage;
                    control.MainImage.Scale = (double)newValue;
                    control.OverlayImage.Scale = (double)newValue;
				});

		public double Scale {
			get { return (double)GetValue (ScaleProperty); }
			set { SetValue (ScaleProperty, value); }
		}

		public static readonly BindableProperty SourceProperty =
			BindableProperty.Create (
				propertyName: "Source", 
				returnType: typeof(ImageSource), 
				declaringType: typeof(UnlockableImage), 
				defaultValue: null, 
				defaultBindingMode: BindingMode.OneWay, 
				propertyChanged: (bindable, oldValue, newValue) => {
                    var control = bindable as UnlockableImage;
                    control.MainImage.Source = (ImageSource)newValue;
				});

		public ImageSource Source {
			get { return (ImageSource)GetValue (SourceProperty); }
			set { SetValue (SourceProperty, value); }
		}

        /// <summary>
        /// The callback fires only on change, and the default is null. Assigning null first
        /// therefore leaves ic_lock.png in place, while a null assigned after another value clears
        /// the overlay.
        /// </summary>
        public static readonly BindableProperty OverlaySourceProperty =
			BindableProperty.Create (
				propertyName: "OverlaySource", 
				returnType: typeof(ImageSource), 
				declaringType: typeof(UnlockableImage), 
				defaultValue: null, 
				defaultBindingMode: BindingMode.OneWay, 
				propertyChanged: (bindable, oldValue, newValue) => {
                    var control = bindable as UnlockableImage;
                    control.OverlayImage.Source = (ImageSource)newValue;
				});

		public ImageSource OverlaySource {
			get { return (ImageSource)GetValue (OverlaySourceProperty); }
			set { SetValue (OverlaySourceProperty, value); }
		}

        public event EventHandler Tapped;

		public UnlockableImage()
		{
            MainImage = new Image();
            OverlayImage = new Image();

            OverlayImage.Source = "ic_lock.png";

            // This runs the Locked setter, so the overlay starts hidden.
            Locked = false;

            // Tap gesture handlers
            var tap = new TapGestureRecognizer() { Command = null };
            // Each image gets its own recognizer, so a tap on either the overlay or the main image
            // reaches OnTapped.
            tap.Tapped += OnTapped;
            MainImage.GestureRecognizers.Add(tap);
            tap = new TapGestureRecognizer() { Command = null };
            tap.Tapped += OnTapped;
            OverlayImage.GestureRecognizers.Add(tap);

			//Bounds and flags
            AbsoluteLayout.SetLayoutBounds(MainImage, new Rectangle(0, 0, 1, 1));
            AbsoluteLayout.SetLayoutFlags(MainImage, AbsoluteLayoutFlags.All);

            // With All flags, x = 1 right-aligns the overlay, and 0.2 sizes it to a fifth of the
            // layout's width and height.
            AbsoluteLayout.SetLayoutBounds(OverlayImage, new Rectangle(1, 0, .2, .2));
            AbsoluteLayout.SetLayoutFlags(OverlayImage, AbsoluteLayoutFlags.All);

			// add child elements to the layout
			Children.Add(MainImage);
			// Added last, so the overlay is drawn on top of the main image.
			Children.Add(OverlayImage);
		}

		/// <summary>
		/// Replaces the inner Image as sender with this control.
		/// </summary>
		private void OnTapped(object sender, EventArgs e)
		{
            if (Tapped != null)
            {
                Tapped(this, e);
            }
		}

        private bool touchEnabled = true;
        internal void DisableTouch()
        {
            touchEnabled = false;
        }
        internal void EnableTouch()
        {
            touchEnabled = true;
        }
        public event EventHandler TouchDown;
        /// <summary>
        /// Guards TouchInProgress so that two concurrent HandleDown calls cannot both pass the
        /// check.
        /// </summary>
        private object touchLock = new object();
        public void HandleDown (object sender, EventArgs args) {
            // The check and the set happen under one lock. The event is raised outside the lock,
            // so handlers do not hold it, and a HandleDown reached from inside a handler returns
            // at once.
            lock (touchLock) {
                if (TouchInProgress) {
                    return;
                }
                TouchInProgress = true;
            }
            TouchDown?.Invoke(this, args);
            lock (touchLock) {
                // Cleared only after every TouchDown handler has returned.
                TouchInProgress = false;
            }
        }
        protected bool TouchInProgress = false;

        public void HandleUp (object sender, EventArgs args) {
            // Do Nothing
        }
    }
}
