using System.Windows;

namespace MelsaVio.Views
{
    /// <summary>
    /// Interaction logic for SectionSettingsView.xaml
    /// </summary>
    public partial class SectionSettingsView : Window
    {
        /// <summary>
        /// Only loads the XAML markup; this window holds no code-behind logic.
        /// </summary>
        public SectionSettingsView()
        {
            InitializeComponent();
        }
    }
}
