/*
 * A view model exposes one startup option, whether planning API v5 is enabled, together with
 * localized label and note texts. Load reads the stored configuration through the model into the
 * flag. Save writes the flag back through the model as a new configuration. Changing the flag
 * marks the settings as modified and as needing a restart, and each change raises PropertyChanged
 * so bound views update.
 */
using System.ComponentModel;
using System.Runtime.CompilerServices;
using Evvovik.Api.Planning.V5.Properties;
using Evvovik.Sidexis.Business.Common.Contracts.Annotations;
using Evvovik.Sidexis.Business.Common.Contracts.Configuration.Startup;

namespace Evvovik.Api.Planning.V5.Internal.Settings
{
	/// <inheritdoc cref="ISidexisStartupSettingsViewModel"/>
	public class SidexisStartupSettingsViewModel : ISidexisStartupSettingsViewModel, INotifyPropertyChanged
	{
		private readonly ISidexisStartupSettingsModel _model;
		private readonly string _extensionModules;
		private readonly string _norvalinSuite;
		private readonly string _isApiV5EnabledChecked;
		private readonly string _isApiV5EnabledUnchecked;
		private bool _isApiV5Enabled;
		private bool _isModified;
		private bool _isRestartRequired;
		private string _noteText;

		/// <summary>
		/// Initializes a new instance of the <see cref="SidexisStartupSettingsViewModel"/> class.
		/// </summary>
		/// <param name="model"> The model. </param>
		public SidexisStartupSettingsViewModel(ISidexisStartupSettingsModel model)
		{
			_model = model;
			_extensionModules = Resources.ExtensionModules;
			_norvalinSuite = Resources.NorvalinSuite;
			_isApiV5EnabledChecked = VelnoLin.Resources.Properties.BasicResources.Yes;
			_isApiV5EnabledUnchecked = VelnoLin.Resources.Properties.BasicResources.No;
			IsApiV5Enabled = true;
			// The field starts false, so setting the flag to true above runs the full setter and
			// marks the settings modified; this resets that mark. The restart flag set there stays
			// true.
			IsModified = false;
			NoteText = Resources.Note;
		}

		/// <inheritdoc />
		public ISidexisStartupSettingsModel Model => _model;

		/// <inheritdoc />
		public string ExtensionModulesText => _extensionModules;

		/// <inheritdoc />
		public string NorvalinSuiteText => _norvalinSuite;

		/// <inheritdoc />
		public string IsApiV5EnabledCheckedText => _isApiV5EnabledChecked;

		/// <inheritdoc />
		public bool IsApiV5Enabled
		{
			get => _isApiV5Enabled;
			set
			{
				// The guard means an unchanged value raises no notification and leaves both flags
				// alone. For example, loading true after the constructor set true changes nothing.
				if (_isApiV5Enabled == value)
				{
					return;
				}

				_isApiV5Enabled = value;

				// These two flags raise their own PropertyChanged notifications.
				IsModified = true;
				IsRestartRequired = true;
				OnPropertyChanged();
			}
		}

		/// <inheritdoc />
		public string IsApiV5EnabledUncheckedText => _isApiV5EnabledUnchecked;

		/// <inheritdoc />
		public bool IsModified
		{
			get => _isModified;
			private set
			{
				_isModified = value;
				OnPropertyChanged();
			}
		}

		/// <inheritdoc />
		public bool IsRestartRequired
		{
			get => _isRestartRequired;
			set
			{
				_isRestartRequired = value;
				OnPropertyChanged();
			}
		}

		/// <inheritdoc />
		public string NoteText
		{
			get => _noteText;
			private set
			{
				// No notification is raised here; the shown code sets this only in the
				// constructor, before any handler can be attached.
				_noteText = value;
			}
		}

		/// <inheritdoc />
		public event PropertyChangedEventHandler PropertyChanged;

		/// <inheritdoc />
		public async void Load()
		{
			var r = await _model.Load();

			IsApiV5Enabled = r.InitializePlanningApiV5;
			// The flag's setter may have marked the settings modified, so the mark is cleared once
			// the stored value is in place.
			IsModified = false;
		}

		/// <inheritdoc />
		public async void Save()
		{
			var r = new SidexisStartupConfiguration();
			r.InitializePlanningApiV5 = IsApiV5Enabled;
			await _model.Save(r);
			// This runs only after the model's save completes, so the settings stay marked
			// modified while the save is pending.
			IsModified = false;
		}

		/// <summary>
		/// Called when [property changed].
		/// </summary>
		/// <param name="propertyName"> Name of the property. </param>
		[NotifyPropertyChangedInvocator]
		protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null)
		{
			// Copying the handler first means a subscriber removed between the null check and the
			// call cannot cause a null invocation.
			var handler = PropertyChanged;
			if (handler == null)
			{
				return;
			}

			handler(this, new PropertyChangedEventArgs(propertyName));
		}
	}
}
