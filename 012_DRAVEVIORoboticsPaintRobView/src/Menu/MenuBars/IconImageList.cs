using System.Xml.Serialization;
using System.Collections.Generic;
using System.Windows.Controls;


using DRAVEVIO.Robotics.Paint.RobView.PluginAPI;
using DRAVEVIO.Robotics.Paint.RobView.PluginAPI.GUI;

using DRAVEVIO.Robotics.Paint.RobView.Menu.MenuBars;

using RobViewGUI = DRAVEVIO.Robotics.Paint.RobView;


namespace DRAVEVIO.Robotics.Paint.RobView.Menu.MenuBars 
{
    /// <summary>
    /// Contains an IconImageList which contains the status icon images
    /// </summary>
    internal class IconImageList : Dictionary<IconType, Image>
     {
        #region Construction and destructions

        /// <summary>
        /// The construction of this object, inits all the available images
        /// </summary>
        public IconImageList() 
        {
            // The image sources are read from MainForm.theApp, so those images must exist before
            // this list is built.
            AddImageType(IconType.OK);
            AddImageType(IconType.Info);
            AddImageType(IconType.Warning);
            AddImageType(IconType.Error);
            AddImageType(IconType.Disabled);
        }

        /// <summary>
        /// Adds an image of a specific type in the list
        /// </summary>
        /// <param name="type"></param>
        private void AddImageType(IconType type)
        {
            Image image = CreateImage();

            switch (type)
            {
                case IconType.Info:
                    image.Source = MainForm.theApp.InfoImage;
                    break;

                case IconType.Warning:
                    image.Source = MainForm.theApp.WarningImage;
                    break;

                case IconType.Error:
                    image.Source = MainForm.theApp.ErrorImage;
                    break;

                case IconType.OK:
                    image.Source = MainForm.theApp.OkImage;
                    break;

                case IconType.Disabled:
                    // Disabled replaces the 11 px image with a 15 px one. The first image is
                    // discarded.
                    image = CreateLargeImage();
                    image.Source = MainForm.theApp.DisabledImage;
                    break;
            }   
            this.Add(type, image);
         }
            
        /// <summary>
        /// Creates a normal size status icon image
        /// </summary>
        /// <returns>Normal size status icon image</returns>
        private Image CreateImage()
        {
            Image image = new Image();
            image.Width = 11;
            image.Height = 11;

            // Pins the overlay to the bottom right corner of its canvas. Z-index 2 draws it over
            // children with a lower z-index.
            image.SetValue(Canvas.RightProperty, 0.0);
            image.SetValue(Canvas.BottomProperty, 0.0);
            image.SetValue(Canvas.ZIndexProperty, 2);

            return image;
        }

        /// <summary>
        /// Creates a large status icon image
        /// </summary>
        /// <returns>Large status icon</returns>
        private Image CreateLargeImage()
        {
            Image image = new Image();
            image.Width = 15;
            image.Height = 15;

            // The 15 px image is inset 2.5 px from the right and bottom edges.
            image.SetValue(Canvas.RightProperty, 2.5);
            image.SetValue(Canvas.BottomProperty, 2.5);
            image.SetValue(Canvas.ZIndexProperty, 2);

            return image;
        }
        #endregion      
     }
}
