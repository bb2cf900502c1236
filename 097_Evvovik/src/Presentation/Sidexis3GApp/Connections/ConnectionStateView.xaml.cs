namespace Evvovik.Presentation.Sidexis3GApp.Connections
{
	/// <summary>
	/// Interaction logic for ConnectionStateView.
	/// </summary>
	public partial class ConnectionStateView
	{
		/// <summary>
		/// Initializes a new instance of the <see cref="ConnectionStateView"/> class.
		/// </summary>
		public ConnectionStateView()
		{
			InitializeComponent();
		}

		/// <summary>
		/// Gets or sets the view model of the connection status view.
		/// </summary>
		public ConnectionStateViewModel ViewModel
		{
			// Returns null when the DataContext is unset or is some other type.
			get => DataContext as ConnectionStateViewModel;
			// Setting DataContext also makes the view model inherited by child elements.
			set => DataContext = value;
		}
	}
}
