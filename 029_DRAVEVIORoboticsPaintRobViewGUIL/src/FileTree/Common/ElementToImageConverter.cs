using System;
using System.IO;
using System.Windows.Data;
using System.Windows.Media.Imaging;
using System.Globalization;

namespace DRAVEVIO.Robotics.Paint.RobView.GUILibrary.FileTree.Common
{
    /// <summary>
    /// WPF value converter that picks a tree icon for an IFileItem. The item's own image is
    /// preferred over the icon for its element type.
    /// </summary>
    public class ElementToImageConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            BitmapImage image = new BitmapImage();
            IFileItem file = value as IFileItem;
            // Any value that is not an IFileItem, null included, gets an empty BitmapImage rather
            // than null.
            if (file != null)
            {
                if (file.Image != null)
                {
                    image = GetItemImage(file);
                }
                else
                {
                    image = GetImageFromItemType(file);
                }
            }
            return image;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // Only one-way bindings can use this converter, since converting back always throws.
            throw new Exception("The method or operation is not implemented.");
        }

        /// <summary>
        /// Retrieves an image for the specified file item.
        /// </summary>
        /// <param name="file">The file item to retrieve the image for.</param>
        private BitmapImage GetItemImage(IFileItem file)
        {
            BitmapImage image = new BitmapImage();
            System.Drawing.Image elementImage = file.Image;

            try
            {
                MemoryStream memorystream = new MemoryStream();
                // The GDI+ image is PNG-encoded into memory so that WPF can decode it.
                elementImage.Save(memorystream, System.Drawing.Imaging.ImageFormat.Png);
                // Save leaves the stream at its end. Rewinding lets the decoder read from the
                // first byte.
                memorystream.Seek(0, SeekOrigin.Begin);
                image.BeginInit();
                image.StreamSource = memorystream;
                image.EndInit();
            }
            catch (Exception e)
            {
                // A failed conversion is logged and replaced by the element type icon, so the tree
                // still shows an entry.
                DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Logger.Internal.LogWarningMessage("File Manager", "Failed to get element image for " + file.Element + " with exception: " + e.Message);
                image = GetImageFromItemType(file);
            }
            return image;
        }

        private BitmapImage GetImageFromItemType(IFileItem file)
        {
            BitmapImage image = null;
            switch (file.Element)
            {
                case ElementType.Machine:
                    image = GetMachineImage();
                    break;
                case ElementType.Controller:
                    image = GetControllerImage();
                    break;
                case ElementType.IPS:
                    image = GetIPSImage();
                    break;
                case ElementType.Server:
                    image = GetServerImage();
                    break;
                case ElementType.AccessDenied:
                    image = GetAccessDeniedImage();
                    break;
                case ElementType.Drive:
                    image = GetDriveImage();
                    break;
                case ElementType.Directory:
                    image = GetDirectoryImage();
                    break;
                // Any element type without a case of its own gets the plain document icon.
                default:
                    image = GetFileImage();
                    break;
            }
            return image;
        }

        /// <summary>
        /// Retrieves the image for representing a machine element.
        /// </summary>
        /// <returns>A bitmap image that represents a machine element.</returns>
        private BitmapImage GetMachineImage()
        {
            // Pack URIs load files built as resources into the named assembly. Renaming the
            // assembly or moving a file under Resources breaks the lookup. Each call creates a new
            // BitmapImage, so no instance is shared between items.
            return new BitmapImage(new Uri("pack://application:,,,/DRAVEVIO.Robotics.Paint.RobView.GUILibrary;component/filetree/common/Resources/EmptyMachine24.png"));
        }

        /// <summary>
        /// Retrieves the image for representing a controller element.
        /// </summary>
        /// <returns>A bitmap image that represents a controller element.</returns>
        private BitmapImage GetControllerImage()
        {
            return new BitmapImage(new Uri("pack://application:,,,/DRAVEVIO.Robotics.Paint.RobView.GUILibrary;component/filetree/common/Resources/Robot24.png"));
        }

        /// <summary>
        /// Retrieves the image for representing an IPS element.
        /// </summary>
        /// <returns>A bitmap image that represents an IPS element.</returns>
        private BitmapImage GetIPSImage()
        {
            return new BitmapImage(new Uri("pack://application:,,,/DRAVEVIO.Robotics.Paint.RobView.GUILibrary;component/filetree/common/Resources/Ips24.png"));
        }

        /// <summary>
        /// Retrieves the image for representing a server element.
        /// </summary>
        /// <returns>A bitmap image that represents a server element.</returns>
        private BitmapImage GetServerImage()
        {
            return new BitmapImage(new Uri("pack://application:,,,/DRAVEVIO.Robotics.Paint.RobView.GUILibrary;component/filetree/common/Resources/data_copy24.png"));
        }

        /// <summary>
        /// Retrieves the image for representing an access denied element.
        /// </summary>
        /// <returns>A bitmap image that represents an access denied element.</returns>
        private BitmapImage GetAccessDeniedImage()
        {
            return new BitmapImage(new Uri("pack://application:,,,/DRAVEVIO.Robotics.Paint.RobView.GUILibrary;component/filetree/common/Resources/sign_forbidden32.png"));
        }

        /// <summary>
        /// Retrieves the image for representing a drive element.
        /// </summary>
        /// <returns>A bitmap image that represents a drive element.</returns>
        private BitmapImage GetDriveImage()
        {
            return new BitmapImage(new Uri("pack://application:,,,/DRAVEVIO.Robotics.Paint.RobView.GUILibrary;component/filetree/common/Resources/hard_drive24.png"));
        }

        /// <summary>
        /// Retrieves the image for representing a directory element.
        /// </summary>
        /// <returns>A bitmap image that represents a directory element.</returns>
        private BitmapImage GetDirectoryImage()
        {
            return new BitmapImage(new Uri("pack://application:,,,/DRAVEVIO.Robotics.Paint.RobView.GUILibrary;component/filetree/common/Resources/folder32.png"));
        }

        /// <summary>
        /// Retrieves the image for representing a file element.
        /// </summary>
        /// <returns>A bitmap image that represents a file element.</returns>
        private BitmapImage GetFileImage()
        {
            return new BitmapImage(new Uri("pack://application:,,,/DRAVEVIO.Robotics.Paint.RobView.GUILibrary;component/filetree/common/Resources/document_plain32.png"));
        }

    }
}
