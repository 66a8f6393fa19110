/*
 * Shows a bell as two stacked touch images that fill the layout, with the up image visible and the
 * down image transparent. A touch-down on either image swaps their opacities, sets Ringing and
 * raises TouchDown, but only while the bell is Active and not already Ringing. A touch-up swaps
 * them back. Setting Note maps the pitch to a colour and picks file names for both images and the
 * WaveImage string, which differ by platform. Aspect and Scale are passed on to both images
 * whenever they change.
 */
using System;
using MusicalBells.Controls;
using Xamarin.Forms;

namespace MusicalBells.Views
{
    public class BellImage : AbsoluteLayout
    {
        protected Scale _Scale;
        /// <summary>
        /// The setter assigns both images' sources, so they must already exist; the Scale
        /// constructor sets Note last, after creating them.
        /// </summary>
        public Scale Note { 
            get { return _Scale; }
            set {
                _Scale = value;
                string LowerCaseNote = "";
                string UpperCaseNote = "";
                // Cases are written as MusicalBells.Scale because inside this class the bare name
                // Scale means the double property. Any pitch not listed leaves both names empty,
                // which gives "Bell" and "ic_bell_.png".
                switch (_Scale) {
                    case MusicalBells.Scale.C5:
                        UpperCaseNote = "Red";
                        LowerCaseNote = "red";
                    break;
                    case MusicalBells.Scale.D5:
                        UpperCaseNote = "Orange";
                        LowerCaseNote = "orange";
                    break;
                    case MusicalBells.Scale.E5:
                        UpperCaseNote = "Yellow";
                        LowerCaseNote = "yellow";
                    break;
                    case MusicalBells.Scale.F5:
                        UpperCaseNote = "Green";
                        LowerCaseNote = "green";
                    break;
                    case MusicalBells.Scale.G5:
                        UpperCaseNote = "Blue";
                        LowerCaseNote = "blue";
                    break;
                    case MusicalBells.Scale.A6:
                        UpperCaseNote = "Purple";
                        LowerCaseNote = "purple";
                    break;
                }
                // iOS gets names without an extension and other platforms get .png files; for D5
                // off iOS the results are ic_bell_orange.png, ic_bell_away_orange.png and
                // ic_wave_orange.png.
                Device.OnPlatform(iOS: () => {
                    BellUpImage.Source = string.Format("Bell{0}", UpperCaseNote);
                    BellDownImage.Source = string.Format("Bell{0}Away", UpperCaseNote);
                    WaveImage = string.Format("Wave{0}", UpperCaseNote);
                }, Default: () => {
                    BellUpImage.Source = string.Format("ic_bell_{0}.png", LowerCaseNote);
                    BellDownImage.Source = string.Format("ic_bell_away_{0}.png", LowerCaseNote);
                    WaveImage = string.Format("ic_wave_{0}.png", LowerCaseNote);
                });
            }
        }
        /// <summary>
        /// Until this is set to true, HandleDown ignores every touch-down.
        /// </summary>
        public bool Active { get; set; }
        /// <summary>
        /// True from an accepted touch-down until the next HandleUp, and it blocks further
        /// touch-downs in between.
        /// </summary>
        public bool Ringing { get; private set; }
        /// <summary>
        /// Only stores the name built by Note; nothing in this class displays it.
        /// </summary>
        public string WaveImage { get; set; }
        protected TouchImage BellUpImage { get; set; }
        protected TouchImage BellDownImage { get; set; }

        /// <summary>
        /// The callback runs only when the value changes, so this property never pushes the default
        /// Aspect to the images.
        /// </summary>
        public static readonly BindableProperty AspectProperty =
                BindableProperty.Create (
                    propertyName: "Aspect", 
                    returnType: typeof(Aspect), 
                    declaringType: typeof(BellImage), 
                    defaultValue: default(Aspect), 
                    defaultBindingMode: BindingMode.OneWay, 
                    propertyChanged: (bindable, oldValue, newValue) => {
                    var control = bindable as BellImage;
                    control.BellUpImage.Aspect = (Aspect)newValue;
                    control.BellDownImage.Aspect = (Aspect)newValue;
                });

        public Aspect Aspect {
            get { return (Aspect)GetValue (AspectProperty); }
            set { SetValue (AspectProperty, value); }
        }

        /// <summary>
        /// Together with the property below, this hides the inherited Scale, so setting it through
        /// a BellImage reference scales the two child images rather than the layout itself.
        /// </summary>
        public static readonly BindableProperty ScaleProperty =
                BindableProperty.Create (
                    propertyName: "Scale", 
                    returnType: typeof(double), 
                    declaringType: typeof(BellImage), 
                    defaultValue: 1.0, 
                    defaultBindingMode: BindingMode.OneWay, 
                    propertyChanged: (bindable, oldValue, newValue) => {
                    var control = bindable as BellImage;
                    control.BellUpImage.Scale = (double)newValue;
                    control.BellDownImage.Scale = (double)newValue;
                });

        public double Scale {
            get { return (double)GetValue (ScaleProperty); }
            set { SetValue (ScaleProperty, value); }
        }

        /// <summary>
        /// Cleared by DisableTouch, but HandleDown still accepts calls whose sender is a
        /// Pages.MusicPage.
        /// </summary>
        private bool touchEnabled = true;

        /// <summary>
        /// Both images show the generic ic_bell.png until Note is assigned.
        /// </summary>
        public BellImage()
        {
            Ringing = false;
            Active = false;
            BellUpImage = new TouchImage();
            BellDownImage = new TouchImage();

            BellUpImage.Source = "ic_bell.png";
            BellDownImage.Source = "ic_bell.png";

            BellUpImage.TouchDown += HandleDown;
            BellUpImage.TouchUp += HandleUp;
            BellDownImage.TouchDown += HandleDown;
            BellDownImage.TouchUp += HandleUp;

            // Only the up image shows at rest; HandleDown and HandleUp swap these two opacities.
            BellDownImage.Opacity = 0;
            BellUpImage.Opacity = 1;

            //Bounds and flags
            AbsoluteLayout.SetLayoutBounds(BellDownImage, new Rectangle(0, 0, 1, 1));
            // Proportional bounds (0, 0, 1, 1) with All flags make each image fill the whole
            // layout.
            AbsoluteLayout.SetLayoutFlags(BellDownImage, AbsoluteLayoutFlags.All);
            AbsoluteLayout.SetLayoutBounds(BellUpImage, new Rectangle(0, 0, 1, 1));
            AbsoluteLayout.SetLayoutFlags(BellUpImage, AbsoluteLayoutFlags.All);

            // add child elements to the layout
            Children.Add(BellDownImage);
            Children.Add(BellUpImage);
        }

        internal void DisableTouch()
        {
            touchEnabled = false;
        }
        internal void EnableTouch()
        {
            touchEnabled = true;
        }

        /// <summary>
        /// Builds the same layout as the parameterless constructor, minus the generic sources, then
        /// sets Note so both images get their coloured files.
        /// </summary>
        public BellImage(Scale n)
        {
            Ringing = false;
            Active = false;
            BellUpImage = new TouchImage();
            BellDownImage = new TouchImage();

            BellUpImage.TouchDown += HandleDown;
            BellUpImage.TouchUp += HandleUp;
            BellDownImage.TouchDown += HandleDown;
            BellDownImage.TouchUp += HandleUp;

            BellDownImage.Opacity = 0;
            BellUpImage.Opacity = 1;
            
            //Bounds and flags
            AbsoluteLayout.SetLayoutBounds(BellDownImage, new Rectangle(0, 0, 1, 1));
            AbsoluteLayout.SetLayoutFlags(BellDownImage, AbsoluteLayoutFlags.All);
            AbsoluteLayout.SetLayoutBounds(BellUpImage, new Rectangle(0, 0, 1, 1));
            AbsoluteLayout.SetLayoutFlags(BellUpImage, AbsoluteLayoutFlags.All);

            // add child elements to the layout
            Children.Add(BellDownImage);
            Children.Add(BellUpImage);

            this.Note = n;
        }

        /// <summary>
        /// Raised once per accepted touch-down, with this bell as sender and the original args.
        /// </summary>
        public event EventHandler TouchDown;

        /// <summary>
        /// Both images are wired to this handler, but the Ringing check means a second touch-down
        /// from either image raises nothing until HandleUp runs.
        /// </summary>
        public void HandleDown(object sender, EventArgs args) {
            if (Active)
            {
                if (!Ringing)
                {
                    // A call whose sender is a MusicPage rings the bell even after DisableTouch.
                    if (touchEnabled || sender is Pages.MusicPage)
                    {
                        Ringing = true;
                        BellUpImage.Opacity = 0;
                        BellDownImage.Opacity = 1;
                        if (TouchDown != null)
                        {
                            TouchDown(this, args);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Ignores Active and touchEnabled, so a bell that was rung and then deactivated still
        /// returns to rest on touch-up.
        /// </summary>
        public void HandleUp (object sender, EventArgs args) {
            if (Ringing)
            {
                Ringing = false;
                BellUpImage.Opacity = 1;
                BellDownImage.Opacity = 0;
            }
        }
    }
}
