/*
 * WPF window for editing Preferences, which is set during construction: fresh defaults, or a new
 * instance built from the preferences passed in.
 */
using System.Windows;
using System.Windows.Controls;

using Window = System.Windows.Window;

namespace MelsaVio.Views;

/// <summary>
/// Interaction logic for PreferencesView.xaml
/// </summary>
public partial class PreferencesView : Window
{
	public Preferences Preferences { get; init; }

	public PreferencesView()
	{
		Preferences = new Preferences();
		InitializeComponent();
	}

	public PreferencesView(Preferences preferences)
	{
		// Preferences is assigned before InitializeComponent, so it is already set while the XAML
		// components are created.
		Preferences = new Preferences(preferences);
		InitializeComponent();
	}
}
