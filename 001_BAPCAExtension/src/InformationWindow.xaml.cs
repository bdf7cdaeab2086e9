/*
 * Code-behind for a WPF window that shows the system Information icon, converted through
 * IconUtilities, and closes when its button is clicked.
 */
using System.Windows;

namespace dalraRa.Analysis
{
	public partial class InformationWindow : Window
	{

		public InformationWindow()
		{
			this.InitializeComponent();
			this.m_image.Source = IconUtilities.ToImageSource(System.Drawing.SystemIcons.Information);
		} //InformationWindow()  


		private void Button_Click(object sender, System.Windows.RoutedEventArgs e)
		{
			this.Close();
		} //Button_Click

	} //InformationWindow

} //dalraRa.Analysis
