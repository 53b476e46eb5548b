using System.CodeDom.Compiler;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.Globalization;
using System.Resources;
using System.Runtime.CompilerServices;

namespace SmartCounter.Properties
{
    [GeneratedCode("System.Resources.Tools.StronglyTypedResourceBuilder", "17.0.0.0")]
    [DebuggerNonUserCode]
    internal class Resources
    {
        private static ResourceManager resourceMan;

        private static CultureInfo resourceCulture;

        internal static Bitmap about_24 => (Bitmap)ResourceManager.GetObject("about_24", resourceCulture);

        internal static Bitmap arrow => (Bitmap)ResourceManager.GetObject("arrow", resourceCulture);

        internal static Bitmap cctv_32px => (Bitmap)ResourceManager.GetObject("cctv_32px", resourceCulture);

        internal static Bitmap check_error_32 => (Bitmap)ResourceManager.GetObject("check_error_32", resourceCulture);

        internal static Bitmap check_mark_32 => (Bitmap)ResourceManager.GetObject("check_mark_32", resourceCulture);

        internal static Bitmap cloud_gray => (Bitmap)ResourceManager.GetObject("cloud_gray", resourceCulture);

        internal static Bitmap cloud_green => (Bitmap)ResourceManager.GetObject("cloud_green", resourceCulture);

        internal static Bitmap cloud_red => (Bitmap)ResourceManager.GetObject("cloud_red", resourceCulture);

        internal static Bitmap cog => (Bitmap)ResourceManager.GetObject("cog", resourceCulture);

        internal static Bitmap cog_24 => (Bitmap)ResourceManager.GetObject("cog_24", resourceCulture);

        internal static Bitmap crop_32 => (Bitmap)ResourceManager.GetObject("crop_32", resourceCulture);

        internal static Bitmap excel_32 => (Bitmap)ResourceManager.GetObject("excel_32", resourceCulture);

        internal static Bitmap exchange => (Bitmap)ResourceManager.GetObject("exchange", resourceCulture);

        internal static Bitmap find32 => (Bitmap)ResourceManager.GetObject("find32", resourceCulture);

        internal static Bitmap folder_32px => (Bitmap)ResourceManager.GetObject("folder_32px", resourceCulture);

        internal static Bitmap furgo => (Bitmap)ResourceManager.GetObject("furgo", resourceCulture);

        internal static Bitmap gmail_32 => (Bitmap)ResourceManager.GetObject("gmail_32", resourceCulture);

        internal static Bitmap history_32 => (Bitmap)ResourceManager.GetObject("history_32", resourceCulture);

        internal static Bitmap picture_32 => (Bitmap)ResourceManager.GetObject("picture_32", resourceCulture);

        internal static Bitmap save_32 => (Bitmap)ResourceManager.GetObject("save_32", resourceCulture);

        internal static Bitmap search32 => (Bitmap)ResourceManager.GetObject("search32", resourceCulture);

        internal static Bitmap sorting_asc_32 => (Bitmap)ResourceManager.GetObject("sorting_asc_32", resourceCulture);

        internal static Bitmap sorting_desc_32 => (Bitmap)ResourceManager.GetObject("sorting_desc_32", resourceCulture);

        internal static Bitmap take_photo_icon_32 => (Bitmap)ResourceManager.GetObject("take-photo-icon-32", resourceCulture);

        internal static Bitmap take_picture_32 => (Bitmap)ResourceManager.GetObject("take_picture_32", resourceCulture);

        internal static Bitmap user => (Bitmap)ResourceManager.GetObject("user", resourceCulture);

        internal static Bitmap users => (Bitmap)ResourceManager.GetObject("users", resourceCulture);

        internal static Bitmap webcam_32 => (Bitmap)ResourceManager.GetObject("webcam_32", resourceCulture);

        [EditorBrowsable(EditorBrowsableState.Advanced)]
        internal static ResourceManager ResourceManager
        {
            get
            {
                if (object.ReferenceEquals(resourceMan, null))
                {
                    resourceMan = new ResourceManager("SmartCounter.Properties.Resources", typeof(Resources).Assembly);
                }
                return resourceMan;
            }
        }

        [EditorBrowsable(EditorBrowsableState.Advanced)]
        internal static CultureInfo Culture
        {
            get
            {
                return resourceCulture;
            }
            set
            {
                resourceCulture = value;
            }
        }

        internal Resources()
        {
        }
    }
}
