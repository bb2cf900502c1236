/*
 * Moves media share provisioning state between MediaShareProvisioningModel and
 * MediaShareProvisioningRestartDto in both directions, field by field. It also fills a model with
 * default values, merging the configured or built-in folder lists from the PopulateMediaShareStep
 * configuration section. PopulateBy merges the move-folder blacklist found by environment
 * detection, and GetStationSpecificConfigurationFileDeployment decides from the previously
 * installed version whether a layout file must be copied. InitWithDefaultValues should run before
 * PopulateBy so that detected entries are added to the defaults and not replaced by them.
 */
namespace Evvovik.Business.Provisioning.Extensions
{
	using System;
	using System.Collections.Generic;
	using System.Configuration;
	using System.Linq;
	using Global;
	using Model;
	using Evvovik.Business.Provisioning.Contracts;

	using VelnoLin.Business.Provisioning.Configuration;
	using VelnoLin.Business.Provisioning.Model;
	using VelnoLin.Business.Provisioning.ProvisioningSteps;
	using VelnoLin.Tools.Assertions;
using VelnoLin.Tools.IntegrationTesting;

	using PopulateMediaShareStepSection = VelnoLin.Business.Provisioning.Configuration.PopulateMediaShareStepSection;

	public static class MediaShareProvisioningModelExtensions
	{
		/// <summary>
		/// Overwrites every listed field of the target and returns that same instance for chaining.
		/// Media shares go through ToMediaShare, and both folder lists are copied into new arrays
		/// by ToArray, which throws if a DTO list is null.
		/// </summary>
		public static MediaShareProvisioningModel CopyTo

			(	this MediaShareProvisioningRestartDto	source
			,	MediaShareProvisioningModel				targetModel)
		{
			targetModel.PreviouslyInstalledS4VersionOrDefault	= source.PreviouslyInstalledS4VersionOrDefault;
			targetModel.ProvisioningMode						= source.ProvisioningMode;
			targetModel.PublicMediaShare						= source.PublicMediaShare							.ToMediaShare();
			targetModel.SecureMediaShare						= source.SecureMediaShare							.ToMediaShare();
			targetModel.PublicMediaShareWasLocatedOnRootOfDrive	= source.PublicMediaShareWasLocatedOnRootOfDrive;
			targetModel.SecureShareMandatoryFolderList			= source.SecureShareMandatoryFolderList				.ToArray();
			targetModel.SecureShareMoveFolderBlackList			= source.SecureShareMoveFolderBlackList				.ToArray();
			targetModel.ServerSetupSource						= source.ServerSetupSource;
			targetModel.WindowsServiceUserName					= source.WindowsServiceUserName;
			targetModel.WindowsServiceUserPassword				= source.WindowsServiceUserPassword;

			return targetModel;
		}

		public static IEnumerable<StationSpecificConfigurationDeploymentDescriptor> GetStationSpecificConfigurationFileDeployment

			(this MediaShareProvisioningModel mediaShareModel)
		{
			// The file descriptor is yielded only when a previous version is known and older than
			// Sidexis4V432. A null version, or an equal or newer one, gives an empty sequence.
			// Being an iterator, the check runs only when the result is enumerated.
			if (	mediaShareModel.PreviouslyInstalledS4VersionOrDefault !=	null
				&&	mediaShareModel.PreviouslyInstalledS4VersionOrDefault <
					Sidexis4ServiceVersionGlobalInfo.Sidexis4V432)
			{
				yield return new StationSpecificConfigurationDeploymentDescriptor
					(	"LayoutConfiguration.xml"
					,	StationSpecificConfigurationDeploymentAction.Copy);
			}
		}

		public static MediaShareProvisioningModel InitWithDefaultValues

			(this MediaShareProvisioningModel mediaShareModel)
		{
			// The blacklist helper reads the model's current blacklist, so entries already on the
			// model are kept and merged with the configured or default patterns.
			mediaShareModel.SecureShareMandatoryFolderList	= mediaShareModel.GetSecureShareMandatoryFolderList();
			mediaShareModel.SecureShareMoveFolderBlackList	= mediaShareModel.GetSecureShareMoveFolderBlackList();

			mediaShareModel.WindowsServiceUserName = "sidexis4service";

			mediaShareModel.PublicMediaShare = MediaShare.Empty;
			mediaShareModel.SecureMediaShare = MediaShare.Empty;

			// Null leaves it undecided whether the public share sat on a drive root.
			mediaShareModel.PublicMediaShareWasLocatedOnRootOfDrive = null;

			return mediaShareModel;
		}

		/// <summary>
		/// Mirror of CopyTo: shares go through ToMediaShareDto, and folder lists are copied into
		/// fresh arrays.
		/// </summary>
		public static MediaShareProvisioningRestartDto ToMediaShareProvisioningRestartDto

			(this MediaShareProvisioningModel sourceModel)
		{
			return new MediaShareProvisioningRestartDto
				{	PreviouslyInstalledS4VersionOrDefault				= sourceModel.PreviouslyInstalledS4VersionOrDefault
				,	ProvisioningMode									= sourceModel.ProvisioningMode
				,	PublicMediaShare									= sourceModel.PublicMediaShare					.ToMediaShareDto()
				,	SecureMediaShare									= sourceModel.SecureMediaShare					.ToMediaShareDto()
				,	PublicMediaShareWasLocatedOnRootOfDrive				= sourceModel.PublicMediaShareWasLocatedOnRootOfDrive
				,	SecureShareMandatoryFolderList						= sourceModel.SecureShareMandatoryFolderList	.ToArray()
				,	SecureShareMoveFolderBlackList						= sourceModel.SecureShareMoveFolderBlackList	.ToArray()
				,	ServerSetupSource									= sourceModel.ServerSetupSource
				,	WindowsServiceUserName								= sourceModel.WindowsServiceUserName
				,	WindowsServiceUserPassword							= sourceModel.WindowsServiceUserPassword
				};
		}

		public static MediaShareProvisioningModel PopulateBy

			(	this MediaShareProvisioningModel		mediaShareProvisioningModel
			,	InstallationEnvironmentDetectionInfo	environmentDetectionInfo)
		{
			Assert.AssertNotNull(mediaShareProvisioningModel, nameof(mediaShareProvisioningModel));
			Assert.AssertNotNull(environmentDetectionInfo, nameof(environmentDetectionInfo));

			// When both lists exist they are merged case-insensitively. For example, {"Metadata"}
			// and {"METADATA","Logs"} give {"Metadata","Logs"}, with the first spelling kept.
			if(		mediaShareProvisioningModel.SecureShareMoveFolderBlackList	!=	null
				&&	environmentDetectionInfo.SecureShareMoveFolderBlackList			!=	null)
			{
				mediaShareProvisioningModel.SecureShareMoveFolderBlackList =
					mediaShareProvisioningModel
						.SecureShareMoveFolderBlackList
						.Union(environmentDetectionInfo.SecureShareMoveFolderBlackList)
						.Distinct(StringComparer.OrdinalIgnoreCase)
						.ToArray();
			}
			else if(mediaShareProvisioningModel.SecureShareMoveFolderBlackList == null)
			{
				mediaShareProvisioningModel.SecureShareMoveFolderBlackList =
					environmentDetectionInfo.SecureShareMoveFolderBlackList?.ToArray();
			}

			return mediaShareProvisioningModel;
		}

		// ReSharper disable once ParameterHidesMember
		private static string[] GetSecureShareMandatoryFolderList(this MediaShareProvisioningModel mediaShareProvisioningModel)
		{
			// The section comes from the application configuration. If the section is missing, or
			// it has no mandatory folder list, the chain yields null and the built-in defaults are
			// returned.
			PopulateMediaShareStepSection sectionRegisteredWithDefaultValues =
				(PopulateMediaShareStepSection)ConfigurationManager.GetSection("PopulateMediaShareStep");

			string[] defaultValues = { "Configuration", "MediaDescriptors" };

			return
				sectionRegisteredWithDefaultValues?.SecureShareMandatoryFolderList?.MatchPatterns.ToArray()
				?? defaultValues;
		}

		// ReSharper disable once ParameterHidesMember
		private static string[] GetSecureShareMoveFolderBlackList(this MediaShareProvisioningModel mediaShareProvisioningModel)
		{
			PopulateMediaShareStepSection sectionRegisteredWithDefaultValues =
				(PopulateMediaShareStepSection)ConfigurationManager.GetSection("PopulateMediaShareStep");

			string[] defaultValues =
				{	"Configuration"
				,	"EntitySynchronisation"
				,	"MediaDescriptors"
				,	"MediaSession"
				,	"Metadata"
				,	"Metadata.KeyValueStore"
				,	"NetworkDevices"
				,	"PackageDeployment"
				,	"RawDataEraser"
				,	"Viewsets"
				,	"P_*"
				};

			// The configured patterns replace the built-in defaults entirely; the two are not
			// merged.
			string[] moveFolderBlackList =
					sectionRegisteredWithDefaultValues
						?.SecureShareMoveFolderBlackList
						?.MatchPatterns
						.ToArray()
				??	defaultValues;

			// The check is false for a null list as well as an empty one. Existing entries come
			// first; e.g. {"Foo","configuration"} plus the defaults gives "Foo", "configuration",
			// then the other defaults without a second "Configuration".
			if (mediaShareProvisioningModel.SecureShareMoveFolderBlackList?.Length > 0)
			{
				return mediaShareProvisioningModel
					.SecureShareMoveFolderBlackList
					.Union(moveFolderBlackList, StringComparer.OrdinalIgnoreCase)
					.Distinct(StringComparer.OrdinalIgnoreCase)
					.ToArray();
			}

			return moveFolderBlackList;
		}
	}
}
