/*
 * Adapts a language-settings model for binding. The selected user language is read from the model,
 * and a real change is written back, flags the content as modified and restart-required, and
 * raises a change notification. A command picks the model's supported match for the installed
 * system UI culture.
 */
namespace Evvovik.Presentation.SiteManagement
{
	using VelnoLin.Presentation.Common;
	using VelnoLin.Presentation.Common.Commands;
	using VelnoLin.Presentation.Common.Contracts;
	using VelnoLin.Tools.Extensions;
	using Evvovik.Business.SiteManagement.Contracts;
	using Evvovik.Presentation.SiteManagement.Contracts;
	using System;
	using System.Collections.Generic;
	using System.Globalization;
	using System.Linq.Expressions;

	public sealed class LanguageSettingsConfigViewModel : ViewModelBase<ILanguageSettingsConfigModel>, ILanguageSettingsConfigViewModel
	{
		/// <summary>
		/// Used while no model is set, so the culture list still holds the current UI culture.
		/// </summary>
		private readonly IReadOnlyList<CultureInfo> _fallbackCultures = new List<CultureInfo>
		{
			CultureInfo.CurrentUICulture
		};

		private string _globalInfoString = string.Empty;

		/// <summary>
		/// The command can always execute.
		/// </summary>
		public LanguageSettingsConfigViewModel() => AdoptSystemCultureCommand = new OwsUICommand(
			o =>
			{
				AdoptSystemCulture();
			}, o => true);

		public IOwsUICommand AdoptSystemCultureCommand { get; }

		public IReadOnlyList<CultureInfo> AvailableCultures => Model?.AvailableCultures ?? _fallbackCultures;

		public string GlobalInfoString
		{
			get => _globalInfoString;
			set => CompareSetRaiseProperty(ref _globalInfoString, value, () => GlobalInfoString);
		}

		public CultureInfo SelectedUserLanguage
		{
			get => Model?.SelectedUserLanguage;

			set
			{
				// Null, a missing model or an unchanged value return early, so the modified and
				// restart flags are set only on a real change.
				if ((value is null)
				|| (Model is null)
				|| value.Equals(Model?.SelectedUserLanguage)) return;

				Model.SelectedUserLanguage = value;
				Model.Content.IsModified = true;
				Model.Content.IsRestartRequired = true;
				RaisePropertyChanged(nameof(SelectedUserLanguage));
			}
		}

		private void AdoptSystemCulture()
		{
			// With no model or no supported match, the current selection is reassigned, and the
			// setter ignores it as unchanged or null.
			SelectedUserLanguage = Model?.GetSupportedCulture(CultureInfo.InstalledUICulture) ?? SelectedUserLanguage;
		}

		protected override void ModelChanged(ILanguageSettingsConfigModel oldModel, ILanguageSettingsConfigModel newModel)
		{
			base.ModelChanged(oldModel, newModel);
			// SelectedUserLanguage reads through the model, so bindings must refresh after the
			// model is swapped.
			RaisePropertyChanged(nameof(SelectedUserLanguage));
		}
	}
}
