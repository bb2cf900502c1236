/*
 * Builds the text-snippet buttons for an indication editor and splits them into two filtered views
 * over one shared list: a first page and a "more" popup. UpdateTextTemplates picks templates by
 * classification and wraps each in a button whose command appends its long text to the indication.
 * When there are too many, it adds a "..." button, then refreshes both views. Each button's
 * enabled state is checked against the indication's maximum length.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Data;
using VelnoLin.Presentation.Common.Commands;
using VelnoLin.Tools.Extensions;
using Evvovik.Exposure.Client.ViewModels;
using Evvovik.Exposure.Common;
using Evvovik.Sidexis.Business.Common.Contracts.Indication;

namespace Evvovik.Exposure.Client
{
	public sealed class SnippetViewHelper
	{
		/// <summary>
		/// Size of the first page; when the list overflows, one of these slots goes to the "..."
		/// button.
		/// </summary>
		private const int MaxNumberOfTextSnippetsOnFirstPage = 9;

		private readonly SnippetRepository _repo;
		private readonly IList<ButtonViewModel> _textSnippets;

		public SnippetViewHelper()
		{
			_repo = new SnippetRepository( System.Globalization.CultureInfo.CurrentUICulture );
			_textSnippets = new List<ButtonViewModel>();

			FirstTextSnippets = new CollectionViewSource
			{
				Source = _textSnippets,
			};

			MoreTextSnippets = new CollectionViewSource
			{
				Source = _textSnippets,
			};

			// Both filters go by list position, so the views must be refreshed whenever the list
			// changes: indices 0 to 8 show here, 9 and up in the popup.
			FirstTextSnippets.View.Filter = (item) => _textSnippets.IndexOf( (ButtonViewModel) item ) < MaxNumberOfTextSnippetsOnFirstPage;

			MoreTextSnippets.View.Filter = (item) => _textSnippets.IndexOf( (ButtonViewModel) item ) > ( MaxNumberOfTextSnippetsOnFirstPage - 1 );
		}

		public CollectionViewSource FirstTextSnippets { get; }

		public CollectionViewSource MoreTextSnippets { get; }

		public void UpdateTextTemplates( RealIndicationViewModel realIndicationViewModel, string classification )
		{
			_textSnippets.Clear();

			_textSnippets.AddRange( GetRelevantTextTemplates( classification ).Select( item => BuildButtonViewModel( item, realIndicationViewModel ) ) );

			if ( _textSnippets.Count > MaxNumberOfTextSnippetsOnFirstPage )
			{
				// Placing "..." at index 8 pushes the ninth snippet into the popup: with 12
				// snippets the list holds 13 items, so the first eight snippets and "..." show on
				// the first page and the last four snippets in the popup.
				_textSnippets.Insert( MaxNumberOfTextSnippetsOnFirstPage - 1, new ButtonViewModel( "...", new OwsUICommand( () => ExecuteMoreButtonCommand( realIndicationViewModel ), () => CanExecuteMoreButtonCommand( _textSnippets ) ) ) );
			}

			FirstTextSnippets.View.Refresh();
			MoreTextSnippets.View.Refresh();
		}

		private static ButtonViewModel BuildButtonViewModel( IndicationText textTemplate, RealIndicationViewModel realIndicationViewModel )
		{
			// A blank short text gives an empty button label.
			var content = string.IsNullOrWhiteSpace( textTemplate.ShortText ) ? string.Empty : textTemplate.ShortText;

			return new ButtonViewModel( content, new OwsUICommand( () => ExecuteButtonCommand( textTemplate, realIndicationViewModel ), () => CanExecuteButtonCommand( textTemplate, realIndicationViewModel ) ) );
		}

		private static string CreateNewIndicationText( string indication, string textToAdd )
		{
			return indication == null || string.IsNullOrWhiteSpace( indication.Trim() )
				? textToAdd
				: indication + "; " + textToAdd;
		}

		private static void ExecuteButtonCommand( IndicationText textTemplate, RealIndicationViewModel realIndicationViewModel )
		{
			if ( realIndicationViewModel == null )
				return;

			realIndicationViewModel.MorePopupIsOpen = false;

			if ( string.IsNullOrWhiteSpace( textTemplate.LongText ) )
			{
				return;
			}

			var completeIndicationText = CreateNewIndicationText( realIndicationViewModel.Indication, textTemplate.LongText );
			// A negative maximum is treated as zero, and the text is cut to the maximum: "Caries"
			// plus "Control" gives "Caries; Control", which a maximum of 10 cuts to "Caries; Co".
			var substringLength = Math.Min( completeIndicationText.Length, Math.Max( realIndicationViewModel.MaximumLengthIndication, 0 ) );

			realIndicationViewModel.Indication = completeIndicationText.Substring( 0, substringLength );
		}

		private static bool CanExecuteButtonCommand( IndicationText textTemplate, RealIndicationViewModel realIndicationViewModel )
		{
			if ( realIndicationViewModel == null )
				return false;

			if ( string.IsNullOrWhiteSpace( textTemplate.LongText ) )
				return false;

			var completeIndicationText = CreateNewIndicationText( realIndicationViewModel.Indication, textTemplate.LongText );

			// Disables a button whose text would push the indication past its maximum length.
			return completeIndicationText.Length <= realIndicationViewModel.MaximumLengthIndication;
		}

		private static void ExecuteMoreButtonCommand( RealIndicationViewModel realIndicationViewModel )
		{
			if ( realIndicationViewModel == null )
				return;

			realIndicationViewModel.MorePopupIsOpen = true;
		}

		private static bool CanExecuteMoreButtonCommand( IEnumerable<ButtonViewModel> textSnippets )
		{
			// Skipping the first nine items leaves only popup buttons, so "..." is enabled only
			// while at least one of them can run.
			return textSnippets.ToList().Skip( MaxNumberOfTextSnippetsOnFirstPage ).Any( buttonViewModel => buttonViewModel?.Command?.CanExecute( null ) ?? false );
		}

		private IEnumerable<IndicationText> GetRelevantTextTemplates( string classification )
		{
			// The checks run in this order with case-sensitive Contains, so the first matching
			// keyword wins; anything else gets the general templates.
			if ( classification.Contains( "Intraoral" ) )
			{
				return _repo.TextTemplatesForIntraoral;
			}

			if ( classification.Contains( "OPG" ) )
			{
				return _repo.TextTemplatesForPan;
			}

			if ( classification.Contains( "Ceph" ) )
			{
				return _repo.TextTemplatesForCeph;
			}

			if ( classification.Contains( "Volume" ) )
			{
				return _repo.TextTemplatesFor3D;
			}

			return _repo.TextTemplates;
		}
	}
}
