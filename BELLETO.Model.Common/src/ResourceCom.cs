using System.Windows;
using System.Windows.Media;

namespace BELLETO.Model.Common
{
    /// <summary>
    /// Looks up the application's resources (strings, images and brushes of the loaded resource dictionaries) by key.
    /// </summary>
    public static class ResourceCom
    {
        private static object FindResource(string key)
        {
            return Application.Current == null ? null : Application.Current.TryFindResource(key);
        }

        /// <summary>
        /// The string resource under key, or the key itself when there is none.
        /// </summary>
        public static string GetString(string key)
        {
            return FindResource(key) as string ?? key;
        }

        public static ImageSource GetImageSource(string key)
        {
            return FindResource(key) as ImageSource;
        }

        public static Brush GetBrush(string key)
        {
            return FindResource(key) as Brush;
        }
    }
}
