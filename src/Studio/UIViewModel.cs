/*
 * Keeps the application's default font in one shared instance. Setting FontSize builds a new Font
 * in the same family. Each change of the font raises change notifications for both DefaultFont and
 * FontSize, so bindings to either property refresh.
 */
using MelsaVio.ViewModel;

namespace MelsaVio
{
    internal class UIViewModel : BaseVM
    {
        public static readonly UIViewModel Instance = new UIViewModel();

        public float FontSize
        {
            get { return defaultFont.Size; }
            set { DefaultFont = new Font(defaultFont.FontFamily, value); }
        }

        public Font DefaultFont
        {
            get { return defaultFont; }
            set
            {
                defaultFont = value;
                Raise(nameof(DefaultFont));
                Raise(nameof(FontSize));
            }
        }

        Font defaultFont = new Font("Microsoft Sans Serif", 9.0f);

        /// <summary>
        /// The private constructor leaves Instance as the only object of this type.
        /// </summary>
        private UIViewModel() { }
    }
}
